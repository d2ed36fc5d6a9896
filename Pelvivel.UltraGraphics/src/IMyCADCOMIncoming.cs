/*
 * Declares the incoming surface a COM or script host uses to drive the drawing control: properties
 * for drawing, grids, pages, printing, snapping and zoom, plus methods that select, order, align,
 * edit, save and load shapes. Colors, pen and font settings go through paired Get/Set methods
 * using strings, bytes, floats and bools rather than drawing objects. Unlike the event interface,
 * it carries no GUID or COM attributes of its own.
 */
using System.Drawing;

namespace Pelvivel.UltraGraphics
{
    public interface IMyCADCOMIncoming
    {
        /// <summary>
        /// Byte-typed settings such as Alpha, ArrowLength and HotSize are limited to 0 through 255
        /// by their type.
        /// </summary>
        byte Alpha { set; get; }
        int ArrowAngle { set; get; }
        byte ArrowLength { set; get; }
        byte ArrowOffset { set; get; }
        /// <summary>
        /// Arrow settings are split across angle, length, offset and style, so a host sets each one
        /// separately.
        /// </summary>
        MyArrowStyle ArrowStyle { set; get; }
        /// <summary>
        /// The background can be given directly as a Bitmap here or by file name through
        /// SetBackgroundBitmap.
        /// </summary>
        Bitmap BackgroundBitmap { set; get; }
        MyBackgroundBitmapMode BackgroundBitmapMode { set; get; }
        bool BrushShow { set; get; }
        bool CrossLine { set; get; }
        int CurrentLayerId { set; get; }
        MyDragMode DragMode { set; get; }
        MyDrawType DrawType { set; get; }
        /// <summary>
        /// Grid geometry, pen size, visibility and type are independent properties; the grid color
        /// is read and written only as a string through GetGridColor and SetGridColor.
        /// </summary>
        int GridHeight { set; get; }
        int GridPenSize { set; get; }
        bool GridShow { set; get; }
        MyGridType GridType { set; get; }
        int GridWidth { set; get; }
        bool HotShow { set; get; }
        byte HotSize { set; get; }
        bool LinklineAroundShape { set; get; }
        MyLinklineDrawStyle LinklineDrawStyle { set; get; }
        bool OperateAllLayer { set; get; }
        /// <summary>
        /// Header and footer text, alignment and distance from the page edge are properties, while
        /// their fonts are set through the PageHead and PageFoot font methods further down.
        /// </summary>
        string PageFoot { set; get; }
        MyAlignment PageFootAlignment { set; get; }
        byte PageFootToBottom { set; get; }
        string PageHead { set; get; }
        MyAlignment PageHeadAlignment { set; get; }
        byte PageHeadToTop { set; get; }
        int PageHeight { set; get; }
        MyPageOrientation PageOrientation { set; get; }
        MyPageStyle PageStyle { set; get; }
        int PageWidth { set; get; }
        bool PrintBackground { set; get; }
        bool PrintBorder { set; get; }
        /// <summary>
        /// The four print border margins are bytes, so each margin is at most 255 in whatever unit
        /// the implementation uses.
        /// </summary>
        byte PrintBorderToBottom { set; get; }
        byte PrintBorderToLeft { set; get; }
        byte PrintBorderToRight { set; get; }
        byte PrintBorderToTop { set; get; }
        /// <summary>
        /// PreZoom, Ratio and Zoom are the only double-valued settings.
        /// </summary>
        double PreZoom { set; get; }
        double Ratio { set; get; }
        bool ResizeEnable { set; get; }
        bool ReturnToSelecting { set; get; }
        int RotateConstraintDegree { set; get; }
        bool RotateEnable { set; get; }
        bool ShowHotLink { set; get; }
        bool Snap { set; get; }
        byte SnapPixel { set; get; }
        bool SnapShape { set; get; }
        /// <summary>
        /// The undo and redo history size is a byte, so it can never be set above 255.
        /// </summary>
        byte UndoRedoSize { set; get; }
        MyUnitType UnitType { set; get; }
        string DiskFileVersion { set; get; }
        MyXYMode XYMode { set; get; }
        double Zoom { set; get; }
        /// <summary>
        /// Lookup by id returns a MyShape, while GetSelectedShapesIds returns all selected ids
        /// together as a single string.
        /// </summary>
        MyShape GetSelectedShape();
        MyShape GetShapeById(int aShapeId);
        void DeSelectedAllShapesByCode();
        int GroupWorkingShapes();
        /// <summary>
        /// The needSaved flag on the grouping and ordering methods lets a caller state whether the
        /// change should be recorded.
        /// </summary>
        void UngroupShape(MyShape tmpShape, bool needSaved);
        void SendToBack(MyShape tmpShape, bool needSaved);
        void SendToBackByStep(MyShape tmpShape, bool needSaved);
        void BringToFront(MyShape tmpShape, bool needSaved);
        void BringToFrontByStep(MyShape tmpShape, bool needSaved);
        void LockUnlockforShapes2(MyShape tmpShape, bool lockFlag);
        void FlipHorizontal(MyShape aShape);
        void FlipVertical(MyShape aShape);
        /// <summary>
        /// The align methods take no arguments, so the set of shapes they act on is held inside the
        /// implementation.
        /// </summary>
        void AlignLeft();
        void AlignRight();
        void AlignTop();
        void AlignBottom();
        void AlignHorizontalCenter();
        void AlignVerticalCenter();
        void Copy();
        void Cut();
        void Paste();
        /// <summary>
        /// Returns an int rather than the shape, unlike the lookup methods above.
        /// </summary>
        int PopfromUndoRedoShapeList();
        void Delete();
        /// <summary>
        /// Inserts a named user-defined shape from a library file centred on the given point and
        /// returns an int result.
        /// </summary>
        int AddUserDefineShapeFromLib(string myLibraryFile, string udShapeName, int centerX, int centerY);
        string GetSelectedShapesIds();
        /// <summary>
        /// Saving, loading and setting the background by file name report success or failure as a
        /// bool rather than by throwing through the interface.
        /// </summary>
        bool SaveFile(string fileName);
        bool LoadFile(string fileName);
        bool SetBackgroundBitmap(string fileName);
        /// <summary>
        /// Pen color is exchanged as a string, width as a float and style as a byte.
        /// </summary>
        string GetPenColor();
        void SetPenColor(string penColor);
        float GetPenWidth();
        void SetPenWidth(float penWidth);
        byte GetPenStyle();
        void SetPenStyle(byte penStyle);
        /// <summary>
        /// GetFontFamily has no matching setter; the font is changed through SetFontName.
        /// </summary>
        string GetFontFamily();
        void SetFontName(string name);
        string GetFontName();
        float GetFontSize();
        void SetFontSize(float fontSize);
        byte GetFontStyle();
        void SetFontStyle(byte fontStyle);
        bool GetFontStrikeout();
        void SetFontStrikeout(bool strikeout);
        bool GetFontUnderline();
        void SetFontUnderline(bool underline);
        /// <summary>
        /// The page footer and header fonts each repeat the main font's name, size, style,
        /// strikeout and underline accessors.
        /// </summary>
        void SetPageFootFontName(string name);
        string GetPageFootFontName();
        float GetPageFootFontSize();
        void SetPageFootFontSize(float fontSize);
        byte GetPageFootFontStyle();
        void SetPageFootFontStyle(byte fontStyle);
        bool GetPageFootFontStrikeout();
        void SetPageFootFontStrikeout(bool strikeout);
        bool GetPageFootFontUnderline();
        void SetPageFootFontUnderline(bool underline);
        void SetPageHeadFontName(string name);
        string GetPageHeadFontName();
        float GetPageHeadFontSize();
        void SetPageHeadFontSize(float fontSize);
        byte GetPageHeadFontStyle();
        void SetPageHeadFontStyle(byte fontStyle);
        bool GetPageHeadFontStrikeout();
        void SetPageHeadFontStrikeout(bool strikeout);
        bool GetPageHeadFontUnderline();
        void SetPageHeadFontUnderline(bool underline);
        string GetBackgroundColor();
        void SetBackgroundColor(string backgroundColor);
        string GetGridColor();
        void SetGridColor(string gridColor);
        string GetHotColor();
        void SetHotColor(string hotColor);
        /// <summary>
        /// Brush type can only be read here, while brush color has both a getter and a setter.
        /// </summary>
        string GetBrushType();
        string GetBrushColor();
        void SetBrushColor(string brushColor);
    }
}
