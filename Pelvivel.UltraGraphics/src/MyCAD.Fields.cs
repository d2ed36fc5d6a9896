/*
 * Holds the settings and working state of the MyCAD drawing control: page-size constants, grid,
 * hot-spot, print, arrow, snap and zoom properties, the shape and layer arrays, the control's
 * events, and Win32 GDI and user32 imports. Many setters store a backing field and call Invalidate
 * so the control repaints with the new value. The page and zoom setters also resize the control,
 * turning millimetres into pixels through the dpi of the Graphics held in g, and raise processing
 * while they do. Reset and ShouldSerialize pairs tell the Windows Forms designer when a colour,
 * font, label or bitmap differs from its default.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
namespace Pelvivel.UltraGraphics{
    public partial class MyCAD : Control {
        //A0 page width and height
        public const int PageA0Width = 841;
        /// <summary>
        /// The page constants are millimetres in portrait orientation, with height as the longer
        /// side. The PageStyle setter copies these pairs, and the pixel conversion divides them by
        /// 25.4, the number of millimetres in an inch.
        /// </summary>
        public const int PageA0Height = 1189;

        //A1 page width and height
        public const int PageA1Width = 594;
        public const int PageA1Height = 841;

        //A2 page width and height
        public const int PageA2Width = 420;
        public const int PageA2Height = 594;

        //A3 page width and height
        public const int PageA3Width = 297;
        public const int PageA3Height = 420;

        //A4 page width and height
        public const int PageA4Width = 210;
        public const int PageA4Height = 297;

        //A5 page width and height
        public const int PageA5Width = 148;
        public const int PageA5Height = 210;

        //B3 page width and height
        public const int PageB3Width = 353;
        public const int PageB3Height = 500;

        //B4 page width and height
        public const int PageB4Width = 257;
        public const int PageB4Height = 364;

        //B5 page width and height
        public const int PageB5Width = 182;
        public const int PageB5Height = 257;

        /// <summary>
        /// Starts null, so ShouldSerializeBackgroundBitmap reports false until a bitmap is
        /// assigned.
        /// </summary>
        Bitmap _BackgroundBitmap = null;
        Brush _Brush;
        /// <summary>
        /// Stores the mode only; no repaint is requested.
        /// </summary>
        [DefaultValue(MyDragMode.Both), Description("This property specifies the drag mode")]
        public MyDragMode DragMode {
            get { return _DragMode; }
            set {
                _DragMode = value;
            }
        }
        /// <summary>
        /// Besides storing the draw type, the setter moves actionType to the matching action and
        /// always repaints.
        /// </summary>
        [DefaultValue(MyDrawType.Selecting), Description("This property specifies the draw type")]
        public MyDrawType DrawType {
            get { return _DrawType; }
            set {
                _DrawType = value;
                
                // Close and the selecting and point-editing tools each map one-to-one onto an
                // action type of the same name.
                if (_DrawType == MyDrawType.Close) actionType = MyActionType.Close;
                
                if (_DrawType == MyDrawType.Selecting) actionType = MyActionType.Selecting;
                if (_DrawType == MyDrawType.RotateSelecting) actionType = MyActionType.RotateSelecting;
                if (_DrawType == MyDrawType.PolylinePolygonPointAdding) actionType = MyActionType.PolylinePolygonPointAdding;
                if (_DrawType == MyDrawType.PolylinePolygonPointRemoving) actionType = MyActionType.PolylinePolygonPointRemoving;
                // Every shape-creating tool maps to the single Drawing action. A draw type named
                // in none of these branches leaves actionType at its previous value.
                if (_DrawType == MyDrawType.Line ||
                    _DrawType == MyDrawType.LinkLine ||
                    _DrawType == MyDrawType.RuleLine ||
                    _DrawType == MyDrawType.PolyLine ||
                    _DrawType == MyDrawType.Polygon ||
                    _DrawType == MyDrawType.Rectangle ||
                    _DrawType == MyDrawType.Image ||
                    _DrawType == MyDrawType.Ellipse ||
                    _DrawType == MyDrawType.Text ||
                    _DrawType == MyDrawType.LinkPoint ||
                    _DrawType == MyDrawType.LineLinkLine ||
                    _DrawType == MyDrawType.PolyBezier ||
                    _DrawType == MyDrawType.ElliArc ||
                    _DrawType == MyDrawType.FreeLine ||
                    _DrawType == MyDrawType.RoundRectangle ||
                    _DrawType == MyDrawType.WaveLine ) {
                        actionType = MyActionType.Drawing;
                        // Dropping the working shape and clearing link highlights means a new
                        // drawing starts with nothing selected and no hot links shown.
                        WorkingShape = null;
                        ClearAllLinkHot();
                }
                // Runs for every assignment, even when the value is unchanged.
                Invalidate();
            }
        }
        [Category("GridOptions"), Description("This property specifies the grid color")]
        public Color GridColor {
            get { return _GridColor; }
            set {
                _GridColor = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Follows the Windows Forms designer Reset/ShouldSerialize convention, with Silver as the
        /// default. Unlike the property setter, it does not call Invalidate.
        /// </summary>
        public void ResetGridColor() {
            _GridColor = Color.Silver;
        }
        public bool ShouldSerializeGridColor() {
            return _GridColor != Color.Silver;
        }
        [Category("GridOptions"), DefaultValue(20), Description("This property specifies the grid height")]
        public float GridHeight {
            get { return _GridHeight; }
            set {
                _GridHeight = value;
                Invalidate();
            }
        }
        [Category("GridOptions"), DefaultValue(1), Description("This property specifies the grid pen size")]
        public int GridPenSize {
            get { return _GridPenSize; }
            set {
                // Zero and negative widths are rejected before the field changes, so a failed
                // assignment leaves the old size in place.
                if (value < 1) throw new ArgumentOutOfRangeException("Grid pen size must be greater than or equal to 1");
                _GridPenSize = value;
                Invalidate();
            }
        }
        [Category("GridOptions"), DefaultValue(true), Description("This property confirm whether show grid or not")]
        public bool GridShow {
            get { return _GridShow; }
            set {
                _GridShow = value;
                Invalidate();
            }
        }
        [Category("GridOptions"), DefaultValue(MyGridType.Line), Description("This property specifies the grid type")]
        public MyGridType GridType {
            get { return _GridType; }
            set {
                _GridType = value;
                Invalidate();
            }
        }
        [Category("GridOptions"), DefaultValue(20), Description("This property specifies the grid width")]
        public float GridWidth {
            get { return _GridWidth; }
            set {
                _GridWidth = value;
                Invalidate();
            }
        }
        /// <summary>
        /// No Invalidate here, so a new colour shows only on the next repaint.
        /// </summary>
        [Description("This property specifies the hot color")]
        public Color HotColor {
            get { return _HotColor; }
            set { _HotColor = value; }
        }
        public void ResetHotColor() {
            _HotColor = Color.Cyan;
        }
        public bool ShouldSerializeHotColor() {
            return _HotColor != Color.Cyan;
        }
        [DefaultValue(true), Description("This property confirm whether hot show or not")]
        public bool HotShow {
            get { return _HotShow; }
            set { _HotShow = value; }
        }
        [DefaultValue((byte)4), Description("This property specifies the hot size")]
        public byte HotSize {
            get { return _HotSize; }
            set {
                // Since the type is byte, zero is the only value this check rejects.
                if (value < 1) throw new ArgumentOutOfRangeException("Hot size must be greater than or equal to 1");
                _HotSize = value;
            }
        }
        /// <summary>
        /// Refers to an external Label supplied by the host form rather than one owned by the
        /// control. It stays null unless assigned.
        /// </summary>
        [Description("This property specifies the drawing shape size")]
        public Label LabelValue {
            get { return _LabelValue; }
            set { _LabelValue = value; }
        }
        public void ResetLabelValue() {
            _LabelValue = null;
        }
        /// <summary>
        /// Serialized only when a label is attached, so a null value is treated as the default.
        /// </summary>
        public bool ShouldSerializeLabelValue() {
            return _LabelValue != null;
        }
        [Description("This property specifies the drawing XY coordinate")]
        public Label LabelXY {
            get { return _LabelXY; }
            set { _LabelXY = value; }
        }
        public void ResetLabelXY() {
            _LabelXY = null;
        }
        public bool ShouldSerializeLabelXY() {
            return _LabelXY != null;
        }
        [DefaultValue(true), Description("This property confirm whether link line around shape or not")]
        public bool LinklineAroundShape {
            get { return _LinklineAroundShape; }
            set { _LinklineAroundShape = value; }
        }
        [DefaultValue(MyLinklineDrawStyle.HorizontalVertical), Description("This property specifies the link line draw style")]
        public MyLinklineDrawStyle LinklineDrawStyle {
            get { return _LinklineDrawStyle; }
            set { _LinklineDrawStyle = value; }
        }
        [DefaultValue(true), Description("This property confirm whether operate all layer or not")]
        public bool OperateAllLayer {
            get { return _OperateAllLayer; }
            set { _OperateAllLayer = value; }
        }
        [Category("PrintOptions"), DefaultValue(""), Description("This property specifies the page foot")]
        public string PageFoot {
            get { return _PageFoot; }
            set { _PageFoot = value; }
        }
        [Category("PrintOptions"), DefaultValue(MyAlignment.Center), Description("This property specifies the page foot alignment")]
        public MyAlignment PageFootAlignment {
            get { return _PageFootAlignment; }
            set { _PageFootAlignment = value; }
        }
        [Category("PrintOptions"), Description("This property specifies the page foot font")]
        public Font PageFootFont {
            get { return _PageFootFont; }
            set { _PageFootFont = value; }
        }
        /// <summary>
        /// The default font is the control's own Font at the time of the reset, not a fixed font.
        /// </summary>
        public void ResetPageFootFont() {
            _PageFootFont = Font;
        }
        public bool ShouldSerializePageFootFont() {
            return _PageFootFont != Font;
        }
        [Category("PrintOptions"), DefaultValue((byte)15), Description("This property specifies the size of foot to bottom")]
        public byte PageFootToBottom {
            get { return _PageFootToBottom; }
            set { _PageFootToBottom = value; }
        }
        [Category("PrintOptions"), DefaultValue(""), Description("This property specifies the page head")]
        public string PageHead {
            get { return _PageHead; }
            set { _PageHead = value; }
        }
        [Category("PrintOptions"), DefaultValue(MyAlignment.Center), Description("This property specifies the page head alignment")]
        public MyAlignment PageHeadAlignment {
            get { return _PageHeadAlignment; }
            set { _PageHeadAlignment = value; }
        }
        [Category("PrintOptions"), Description("This property specifies the page head font")]
        public Font PageHeadFont {
            get { return _PageHeadFont; }
            set { _PageHeadFont = value; }
        }
        public void ResetPageHeadFont() {
            _PageHeadFont = Font;
        }
        public bool ShouldSerializePageHeadFont() {
            return _PageHeadFont != Font;
        }
        [Category("PrintOptions"), DefaultValue((byte)15), Description("This property specifies the size of head to top")]
        public byte PageHeadToTop {
            get { return _PageHeadToTop; }
            set { _PageHeadToTop = value; }
        }
        [Category("PrintOptions"), Description("This property specifies the page height")]
        public int PageHeight {
            get { return _PageHeight; }
            set {
                if (value < 1) throw new ArgumentOutOfRangeException("Page height must be greater than or equal to 1");
                // processing is true only while this setter changes the control's size, and it is
                // false again once Height is assigned.
                processing = true;
                _PageHeight = value;
                // Millimetres times dpi over 25.4 gives pixels. For example, at zoom 1 and 96 dpi,
                // 297 mm gives 28512 / 25.4 = 1122.5, which rounds to 1123 pixels.
                Height = Convert.ToInt32(Math.Round(_Zoom * _PageHeight * g.DpiY / 25.4));
                // The style is reclassified from the new width and height. It is written to the
                // field, not the PageStyle property, so the size is not recomputed a second time.
                _PageStyle = GetPageStyleByWH(_PageWidth, _PageHeight);
                processing = false;
            }
        }
        [Category("PrintOptions"), DefaultValue(MyPageOrientation.Portrait), Description("This property specifies the page direction"), RefreshProperties(RefreshProperties.Repaint)]
        public MyPageOrientation PageOrientation {
            get { return _PageOrientation; }
            set {
                // Only a real change reapplies the current style through SetPageStyle, so
                // assigning the same orientation leaves the size alone.
                if (_PageOrientation != value) {
                    _PageOrientation = value;
                    SetPageStyle(_PageStyle);
                }
            }
        }
        [Category("PrintOptions"), DefaultValue(MyPageStyle.Custom), Description("This property specifies the page style"), RefreshProperties(RefreshProperties.Repaint)]
        public MyPageStyle PageStyle {
            get { return _PageStyle; }
            set {
                // Sets the page width and height from the chosen style, swaps them for landscape,
                // then resizes the control to match at the current zoom.
                processing = true;
                _PageStyle = value;
                // Custom and any value without a case leave _PageWidth and _PageHeight as they
                // were before the landscape check.
                switch (_PageStyle) {
                    case MyPageStyle.A0:
                        _PageWidth = PageA0Width;
                        _PageHeight = PageA0Height;
                        break;
                    case MyPageStyle.A1:
                        _PageWidth = PageA1Width;
                        _PageHeight = PageA1Height;
                        break;
                    case MyPageStyle.A2:
                        _PageWidth = PageA2Width;
                        _PageHeight = PageA2Height;
                        break;
                    case MyPageStyle.A3:
                        _PageWidth = PageA3Width;
                        _PageHeight = PageA3Height;
                        break;
                    case MyPageStyle.A4:
                        _PageWidth = PageA4Width;
                        _PageHeight = PageA4Height;
                        break;
                    case MyPageStyle.A5:
                        _PageWidth = PageA5Width;
                        _PageHeight = PageA5Height;
                        break;
                    case MyPageStyle.B3:
                        _PageWidth = PageB3Width;
                        _PageHeight = PageB3Height;
                        break;
                    case MyPageStyle.B4:
                        _PageWidth = PageB4Width;
                        _PageHeight = PageB4Height;
                        break;
                    case MyPageStyle.B5:
                        _PageWidth = PageB5Width;
                        _PageHeight = PageB5Height;
                        break;
                }
                // Landscape swaps the portrait pair, so A4 becomes 297 by 210.
                if (_PageOrientation == MyPageOrientation.Landscape) {
                    int a = _PageWidth;
                    _PageWidth = _PageHeight;
                    _PageHeight = a;
                }
                // At zoom 1 and 96 dpi, a 210 mm portrait A4 width gives 20160 / 25.4 = 793.7,
                // which rounds to 794 pixels.
                Width = Convert.ToInt32(Math.Round(_Zoom * _PageWidth * g.DpiX / 25.4));
                Height = Convert.ToInt32(Math.Round(_Zoom * _PageHeight * g.DpiY / 25.4));
                processing = false;
            }
        }
        [Category("PrintOptions"), Description("This property specifies the page width")]
        public int PageWidth {
            get { return _PageWidth; }
            set {
                // Mirrors PageHeight on the horizontal axis, using DpiX for the conversion.
                if (value < 1) throw new ArgumentOutOfRangeException("Page width must be greater than or equal to 1");
                processing = true;
                _PageWidth = value;
                Width = Convert.ToInt32(Math.Round(_Zoom * _PageWidth * g.DpiX / 25.4));
                // A width and height that match none of the named sizes leave the style to
                // whatever GetPageStyleByWH returns for that pair.
                _PageStyle = GetPageStyleByWH(_PageWidth, _PageHeight);
                processing = false;
            }
        }
        [Description("This property specifies tcad pen")]
        public Pen Pen {
            get { return _Pen; }
            set {
                _Pen = value;
                Invalidate();
            }
        }
        [Category("PrintOptions"), DefaultValue(false), Description("This property confirm whether print background or not")]
        public bool PrintBackground {
            get { return _PrintBackground; }
            set { _PrintBackground = value; }
        }
        [Category("PrintOptions"), DefaultValue(true), Description("This property confirm whether print a border or not")]
        public bool PrintBorder {
            get { return _PrintBorder; }
            set { _PrintBorder = value; }
        }
        [Category("PrintOptions"), DefaultValue((byte)20), Description("This property specifies the size of border to bottom")]
        public byte PrintBorderToBottom {
            get { return _PrintBorderToBottom; }
            set { _PrintBorderToBottom = value; }
        }
        [Category("PrintOptions"), DefaultValue((byte)20), Description("This property specifies the size of border to left")]
        public byte PrintBorderToLeft {
            get { return _PrintBorderToLeft; }
            set { _PrintBorderToLeft = value; }
        }
        [Category("PrintOptions"), DefaultValue((byte)20), Description("This property specifies the size of border to right")]
        public byte PrintBorderToRight {
            get { return _PrintBorderToRight; }
            set { _PrintBorderToRight = value; }
        }
        [Category("PrintOptions"), DefaultValue((byte)20), Description("This property specifies the size of border to top")]
        public byte PrintBorderToTop {
            get { return _PrintBorderToTop; }
            set { _PrintBorderToTop = value; }
        }
        /// <summary>
        /// Hidden from the property grid. The Zoom setter fills it with the zoom that was in effect
        /// before the last change.
        /// </summary>
        [Browsable(false), DefaultValue(1d), Description("This property specifies the size of border to top")]
        public double PreZoom {
            get { return _PreZoom; }
            set { _PreZoom = value; }
        }
        [DefaultValue(1d), Description("This property specifies the cad ratio")]
        public double Ratio {
            get { return _Ratio; }
            set {
                _Ratio = value;
                Invalidate();
            }
        }
        [DefaultValue(true), Description("This property confirm whether the shape can resize or not")]
        public bool ResizeEnable {
            get { return _ResizeEnable; }
            set { _ResizeEnable = value; }
        }
        [DefaultValue(true), Description("This property confirm whether the shape drawed return to selecting or not")]
        public bool ReturnToSelecting {
            get { return _ReturnToSelecting; }
            set { _ReturnToSelecting = value; }
        }
        [DefaultValue(0), Description("This property specifies the rotate constraint degree")]
        public int RotateConstraintDegree {
            get { return _RotateConstraintDegree; }
            set {
                // Only negative values are rejected, so zero, which is the default, is accepted.
                if (value < 0) throw new ArgumentOutOfRangeException("Rotate constraint degree must be greater than or equal to 1");
                _RotateConstraintDegree = value;
            }
        }
        [DefaultValue(true), Description("This property confirm whether the shape can rotate or not")]
        public bool RotateEnable {
            get { return _RotateEnable; }
            set { _RotateEnable = value; }
        }
        [DefaultValue(true), Description("This property confirm show hint or not.")]
        public bool ShowHint {
            get { return _ShowHint; }
            set { _ShowHint = value; }
        }
        [DefaultValue(true), Description("This property confirm whether hot link show or not")]
        public bool ShowHotLink {
            get { return _ShowHotLink; }
            set { _ShowHotLink = value; }
        }
        [DefaultValue(true), Description("This property confirm whether snap grid or not")]
        public bool Snap {
            get { return _Snap; }
            set { _Snap = value; }
        }
        [DefaultValue((byte)4), Description("This property specifies the snap pixel")]
        public byte SnapPixel {
            get { return _SnapPixel; }
            set {
                // The snap distance must be at least 1 and strictly below both grid spacings. With
                // the default 20 by 20 grid, values 1 to 19 pass. The check uses the grid sizes in
                // place when this setter runs.
                if (value < 1 || value >= _GridWidth || value >= _GridHeight) throw new ArgumentOutOfRangeException("Snap pixel must be greater than or equal to 1 and smaller than grid width and grid height");
                _SnapPixel = value;
            }
        }
        [DefaultValue(false), Description("This property confirm whether snap shape or not")]
        public bool SnapShape {
            get { return _SnapShape; }
            set { _SnapShape = value; }
        }
        [DefaultValue((byte)10), Description("This property specifies the undo redo size")]
        public byte UndoRedoSize {
            get { return _UndoRedoSize; }
            set {
                if (value < 0) throw new ArgumentOutOfRangeException("Undo redo size must be greater than or equal to 0");
                _UndoRedoSize = value;
            }
        }
        [DefaultValue(MyUnitType.Millimeter), Description("This property specifies the unit type")]
        public MyUnitType UnitType {
            get { return _UnitType; }
            set {
                _UnitType = value;
                Invalidate();
            }
        }
        [DefaultValue("XP.NET200704"), Description("This property specifies the tcad version")]
        public string DiskFileVersion {
            get { return _DiskFileVersion; }
            set { _DiskFileVersion = value; }
        }
        [DefaultValue(MyXYMode.Mode0), Description("This property specifies the cad mode")]
        public MyXYMode XYMode {
            get { return _XYMode; }
            set { _XYMode = value; }
        }
        [DefaultValue(1d), Description("This property specifies the cad zoom")]
        public double Zoom {
            get { return _Zoom; }
            set {
                // Records the old zoom, resizes the control to the page at the new zoom, then
                // repaints.
                processing = true;
                // The old zoom has to be saved before _Zoom is overwritten. Going from 1 to 2
                // leaves PreZoom at 1.
                _PreZoom = _Zoom;
                _Zoom = value;
                // Convert.ToInt32 rounds to the nearest integer, with ties going to even. At zoom
                // 2 and 96 dpi, A4 width gives 1587.4, which becomes 1587 pixels.
                Width = Convert.ToInt32(_Zoom * _PageWidth * g.DpiX / 25.4);
                Height = Convert.ToInt32(_Zoom * _PageHeight * g.DpiY / 25.4);
                processing = false;
                // Invalidate runs after processing is cleared, so the repaint is requested once
                // the resize is complete.
                Invalidate();
            }
        }
        /// <summary>
        /// These fields start null or zero. Page width and height stay zero until a page property
        /// is set.
        /// </summary>
        Label _LabelValue = null;
        Label _LabelXY = null;
        Font _PageFootFont = null;
        Font _PageHeadFont = null;
        int _PageHeight = 0;
        int _PageWidth = 0;
        Pen _Pen = null;
        /// <summary>
        /// g supplies DpiX and DpiY to the page and zoom setters, so it must be assigned before
        /// those setters run, or they throw NullReferenceException.
        /// </summary>
        public Graphics g;
        /// <summary>
        /// processing is raised only while a page or zoom setter is assigning Width and Height.
        /// </summary>
        bool processing;
        Bitmap memoryBitmap;
        Point originPosition;
        Point dragPosition;
        bool flagMouseDown;
        [DefaultValue((byte)255), Description("This property specifies the alpha of the color")]
        public byte Alpha {
            get { return _Alpha; }
            set {
                // The value is a byte, so it cannot exceed 255, and zero is the only value
                // rejected.
                if (value < 1 || value > 255) throw new ArgumentOutOfRangeException("Alpha length must be greater than 0 and less than 256");
                _Alpha = value;
            }
        }
        /// <summary>
        /// Accepts only an id that belongs to an existing layer. An unknown id is ignored without
        /// an error.
        /// </summary>
        [Browsable(false), DefaultValue(0), Description("This property specifies the current layer id")]
        public int CurrentLayerId {
            get { return _CurrentLayerId; }
            set {
                // Linear scan over the layer array, which starts with a single slot.
                for (int a = 0; a < MyLayers.Length; a++) {
                    if (MyLayers[a].Id == value) {
                        _CurrentLayerId = value;
                        // Switching layers discards every working shape, so no selection carries
                        // over from the previous layer.
                        RemoveAllWorkingShapes();
                    }
                }
            }
        }
        [DefaultValue(10), Description("This property specifies the arrow angle")]
        public int ArrowAngle {
            get { return _ArrowAngle; }
            set {
                if (value < 1 || value > 360) throw new ArgumentOutOfRangeException("Arrow angle must be greater than or equal to 1 and be smaller than or equal to 359");
                _ArrowAngle = value;
            }
        }
        [DefaultValue((byte)20), Description("This property specifies the arrow length")]
        public byte ArrowLength {
            get { return _ArrowLength; }
            set {
                if (value < 1) throw new ArgumentOutOfRangeException("Arrow length must be greater than or equal to 1");
                _ArrowLength = value;
            }
        }
        [DefaultValue((byte)0), Description("This property specifies the arrow offset")]
        public byte ArrowOffset {
            get { return _ArrowOffset; }
            set {
                // The value is a byte, so only values above 80 are rejected.
                if (value < 0 || value > 80) throw new ArgumentOutOfRangeException("Arrow offset must be greater than or equal to 1 and be smaller than or equal 80");
                _ArrowOffset = value;
            }
        }
        [DefaultValue(MyArrowStyle.None), Description("This property specifies the arrow style")]
        public MyArrowStyle ArrowStyle {
            get { return _ArrowStyle; }
            set { _ArrowStyle = value; }
        }
        [Description("This property specifies the background bitmap")]
        public Bitmap BackgroundBitmap {
            get { return _BackgroundBitmap; }
            set {
                _BackgroundBitmap = value;
                Invalidate();
            }
        }
        /// <summary>
        /// A reset returns to having no background bitmap, and no repaint is requested.
        /// </summary>
        public void ResetBackgroundBitmap() {
            _BackgroundBitmap = null;
        }
        public bool ShouldSerializeBackgroundBitmap() {
            return _BackgroundBitmap != null;
        }
        [DefaultValue(MyBackgroundBitmapMode.Center), Description("This property specifies the background bitmap mode")]
        public MyBackgroundBitmapMode BackgroundBitmapMode {
            get { return _BackgroundBitmapMode; }
            set {
                _BackgroundBitmapMode = value;
                Invalidate();
            }
        }
        [Description("This property specifies the background color")]
        public Color BackgroundColor {
            get { return _BackgroundColor; }
            set {
                _BackgroundColor = value;
                Invalidate();
            }
        }
        public void ResetBackgroundColor() {
            _BackgroundColor = Color.White;
        }
        public bool ShouldSerializeBackgroundColor() {
            return _BackgroundColor != Color.White;
        }
        [Description("This property specifies the brush")]
        public Brush Brush {
            get { return _Brush; }
            set {
                _Brush = value;
                Invalidate();
            }
        }
        [DefaultValue(false), Description("This property confirm whether show brush color or not")]
        public bool BrushShow {
            get { return _BrushShow; }
            set {
                _BrushShow = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Stored without calling Invalidate.
        /// </summary>
        [DefaultValue(false), Description("This property confirm whether show cross line or not")]
        public bool CrossLine {
            get { return _CrossLine; }
            set {
                _CrossLine = value;
            }
        }
        /// <summary>
        /// The action type before the current one.
        /// </summary>
        MyCAD.MyActionType lastAction;
        MyShape WorkingShape;
        MyShape ChildWorkingShape;
        MyShape melShape;// melShape, middle end line shape
        /// <summary>
        /// Public array of shape numbers. This file neither fills nor reads it.
        /// </summary>
        public int[] WillDrawShapesNo;
        /// <summary>
        /// The layer table starts with one slot, and NextLayerId starts at 1.
        /// </summary>
        MyCAD.MyLayerRecord[] MyLayers = new MyCAD.MyLayerRecord[1];
        int NextLayerId = 1;
        MyShape[] MemShapes = null;
        /// <summary>
        /// Both start at -1, which is not a valid array index.
        /// </summary>
        int LastHotLinkId = -1;
        int LastHotShapeNo = -1;
        /// <summary>
        /// One ToolTip instance is created for each control.
        /// </summary>
        ToolTip tp = new ToolTip();
        public bool Global_Changed;
        public bool IsLoading;
        /// <summary>
        /// The shape array, the working-shape array and the next shape id are public, so code
        /// outside the control can read and replace them directly.
        /// </summary>
        public MyShape[] MyShapes;
        public MyShape[] WorkingShapes;
        public int NextShapeId;
        /// <summary>
        /// Native GDI calls take a device-context handle, usually from Graphics.GetHdc, which must
        /// be released with ReleaseHdc.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern int Polygon(IntPtr hdc, Point[] lpPoint, int nCount);
        /// <summary>
        /// lpPoint is declared as an int, so passing 0 amounts to a null pointer and the previous
        /// position is not returned.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern void MoveToEx(IntPtr hdc, int X1, int Y1, int lpPoint);
        [DllImport("gdi32.dll")]
        static extern void LineTo(IntPtr hdc, int X1, int Y1);
        /// <summary>
        /// SetROP2 changes the mix mode used by later GDI line and fill calls on that device
        /// context, until it is set again.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern int SetROP2(IntPtr hdc, int enDrawMode);
        /// <summary>
        /// Win32 pen style flags. A pen value combines one style, one end cap, one join and one
        /// type.
        /// </summary>
        enum PenStyles {
            PS_SOLID = 0,
            PS_DASH,                       /* -------  */
            PS_DOT,                        /* .......  */
            PS_DASHDOT,                    /* _._._._  */
            PS_DASHDOTDOT,                 /* _.._.._  */
            PS_NULL,
            PS_INSIDEFRAME,
            PS_USERSTYLE,
            PS_ALTERNATE,
            /// <summary>
            /// Several members are zero, including solid, round end cap, round join and cosmetic. A
            /// field can only be tested by applying its mask and comparing the result.
            /// </summary>
            PS_STYLE_MASK = 0x0000000F,
            PS_ENDCAP_ROUND = 0x00000000,
            PS_ENDCAP_SQUARE = 0x00000100,
            PS_ENDCAP_FLAT = 0x00000200,
            PS_ENDCAP_MASK = 0x00000F00,
            PS_JOIN_ROUND = 0x00000000,
            PS_JOIN_BEVEL = 0x00001000,
            PS_JOIN_MITER = 0x00002000,
            PS_JOIN_MASK = 0x0000F000,
            PS_COSMETIC = 0x00000000,
            PS_GEOMETRIC = 0x00010000,
            PS_TYPE_MASK = 0x000F0000,
            PS_PHGOYS_LINE = 0x00100000,
        }
        /// <summary>
        /// Every pen handle created here holds a GDI object until DeleteObject is called. It should
        /// be deselected first.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern IntPtr CreatePen(PenStyles enPenStyle, int nWidth, int crColor);
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// SelectObject returns the object that was previously selected, which should be selected
        /// again before the new one is deleted.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);
        [DllImport("gdi32.dll")]
        static extern void Rectangle(IntPtr hdc, int X1, int Y1, int X2, int Y2);
        /// <summary>
        /// Stock objects are owned by the system and do not need DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern IntPtr GetStockObject(int brStyle);
        //eventDelegate MyCAD's event.
        #region eventDelegate
        public event ChildShapeSelectedEventHandler ChildShapeSelected;
        public event DrawTypeToSelectingEventHandler DrawTypeToSelecting;
        public event EnterLeaveShapeEventHandler EnterShape;
        public event EnterLeaveShapeEventHandler LeaveShape;
        public event NodeAddDeleteEventHandler NodeAdded;
        public event NodeAddDeleteEventHandler NodeDeleted;
        public event LayerOperationEventHandler OnDeleteLayer;
        public event LayerOperationEventHandler OnNewLayer;
        public event ShapeAddedEventHandler ShapeAdded;
        public event ShapeCodeDragResizeEventHandler ShapeCodeDragging;
        public event ShapeCodeRotateEventHandler ShapeCodeRotating;
        public event ShapeDeletedEventHandler ShapeDeleted;
        public event ShapeMouseDragResizeRotateEventHandler ShapeMouseDragged;
        public event ShapeMouseDragResizeRotateEventHandler ShapeMouseDragging;
        public event ShapeMouseDragResizeRotateEventHandler ShapeMouseResized;
        public event ShapeMouseDragResizeRotateEventHandler ShapeMouseResizing;
        public event ShapeMouseDragResizeRotateEventHandler ShapeMouseRotated;
        public event ShapeMouseDragResizeRotateEventHandler ShapeMouseRotating;
        public event ShapeSelectedEventHandler ShapeSelected;
        //Determine whether the control is in the design mode.
        protected bool DesignMode {
            // Reports true when the control is sited with an IDesignerHost service, or when
            // LicenseManager says the usage mode is design time.
            get {
                return ((GetService(typeof(IDesignerHost)) != null) ||
                       (LicenseManager.UsageMode == LicenseUsageMode.Designtime));
            }
        }
        #endregion

        // limit the mouse and window area
        [DllImport("user32")]
        public static extern int ClipCursor(ref Rect lpRect);
        /// <summary>
        /// ClipCursor confines the mouse pointer to a screen rectangle, such as the window
        /// rectangle from GetWindowRect. The confinement holds until ClipCursor is called again.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        public static extern int GetWindowRect(int hwnd, ref Rect lpRect);
        /// <summary>
        /// InflateRect grows the rectangle by x and y on each side, or shrinks it when they are
        /// negative.
        /// </summary>
        [DllImport("user32.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool InflateRect(ref Rect lpRect, int x, int y);

        /// <summary>
        /// Returns a new array of the same element type with the requested length, so callers must
        /// cast the result back. A null origArray throws, and a negative size makes CreateInstance
        /// throw.
        /// </summary>
        public static System.Array Redim(System.Array origArray,long desiredSize){
          System.Type t=origArray.GetType().GetElementType();
          System.Array newArray = System.Array.CreateInstance(t,desiredSize );//this is C#
          // Copies only the overlap. Growing an array of 3 to 5 copies 3 elements and leaves 2
          // default entries, while shrinking it to 2 keeps the first 2.
          System.Array.Copy(origArray,0,newArray,0, System.Math.Min(origArray.Length,desiredSize));
          return newArray;
        }
    }
}
