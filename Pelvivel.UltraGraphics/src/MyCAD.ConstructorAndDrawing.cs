using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Pelvivel.UltraGraphics
{
    public partial class MyCAD
    {
        private byte _Alpha = 255;
        private int _ArrowAngle = 10;
        private byte _ArrowLength = 20;
        private byte _ArrowOffset = 0;
        private MyArrowStyle _ArrowStyle = MyArrowStyle.None;
        private MyBackgroundBitmapMode _BackgroundBitmapMode = MyBackgroundBitmapMode.Center;
        private Color _BackgroundColor = Color.White;
        private bool _BrushShow = false;
        private bool _CrossLine = false;
        private int _CurrentLayerId = 0;
        private string _DiskFileVersion = "XP.NET200704";
        private MyDragMode _DragMode = MyDragMode.Both;
        private MyDrawType _DrawType = MyDrawType.Selecting;
        private Color _GridColor = Color.Silver;
        private float _GridHeight = 20;
        private int _GridPenSize = 1;
        private bool _GridShow = true;
        private MyGridType _GridType = MyGridType.Line;
        private float _GridWidth = 20;
        private Color _HotColor = Color.Cyan;
        private bool _HotShow = true;
        private byte _HotSize = 4;
        private bool _LinklineAroundShape = true;
        private MyLinklineDrawStyle _LinklineDrawStyle = MyLinklineDrawStyle.HorizontalVertical;
        private bool _OperateAllLayer = true;
        private string _PageFoot = "";
        private MyAlignment _PageFootAlignment = MyAlignment.Center;
        private byte _PageFootToBottom = 15;
        private string _PageHead = "";
        private MyAlignment _PageHeadAlignment = MyAlignment.Center;
        private byte _PageHeadToTop = 15;
        private MyPageOrientation _PageOrientation = MyPageOrientation.Portrait;
        private MyPageStyle _PageStyle = MyPageStyle.Custom;
        private double _PreZoom = 1d;
        private bool _PrintBackground = false;
        private bool _PrintBorder = true;
        private byte _PrintBorderToBottom = 20;
        private byte _PrintBorderToLeft = 20;
        private byte _PrintBorderToRight = 20;
        private byte _PrintBorderToTop = 20;
        private double _Ratio = 1d;
        private bool _ResizeEnable = true;
        private bool _ReturnToSelecting = true;
        private int _RotateConstraintDegree = 0;
        private bool _RotateEnable = true;
        private bool _ShowHint = true;
        private bool _ShowHotLink = true;
        private bool _Snap = true;
        private byte _SnapPixel = 4;
        private bool _SnapShape = false;
        private byte _UndoRedoSize = 10;
        private MyUnitType _UnitType = MyUnitType.Millimeter;
        private MyXYMode _XYMode = MyXYMode.Mode0;
        private double _Zoom = 1d;
        private MyActionType actionType = MyActionType.Selecting;
        private PenStyles penStyle;
        private const int BLACK_PEN = 7;
        private const int R2_XORPEN = 7;
        private MyShape SmallShape;
        private MySavedShape[] UndoRedoShapes = new MySavedShape[0];
        private int[] printLayer;
        /// <summary>
        /// The shape the mouse is over, so that EnterShape and LeaveShape fire once per crossing.
        /// </summary>
        private MyShape hintShape;

        public MyCAD()
        {
            // OnPaint builds the whole clip area in memoryBitmap and copies it at once, so the
            // control paints itself, skips the background erase and repaints when it is resized.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw, true);
            // Creating the handle already resizes the control; OnResize must wait for g and the page.
            processing = true;
            g = CreateGraphics();
            // The first layer takes id 0 (CurrentLayerId's default); NextLayerId already starts at 1.
            MyLayers[0].Id = 0;
            MyLayers[0].Name = "Layer0";
            MyLayers[0].Visible = true;
            MyShapes = new MyShape[0];
            WorkingShapes = new MyShape[0];
            MemShapes = new MyShape[0];
            WillDrawShapesNo = new int[0];
            _Pen = new Pen(Color.Black, 1);
            // Black: unfilled MyText and MyRuleLine write their text in the brush colour.
            _Brush = new SolidBrush(Color.Black);
            ResetPageHeadFont();
            ResetPageFootFont();
            // The page starts as A4 portrait; the PageStyle setter sizes the control and clears
            // processing.
            PageStyle = MyPageStyle.A4;
        }

        private void AddWorkingShapes(MyShape aShape)
        {
            if (aShape == null || IsInWorkingShape(aShape) > -1) return;
            WorkingShapes = (MyShape[])Redim(WorkingShapes, WorkingShapes.Length + 1);
            WorkingShapes[WorkingShapes.Length - 1] = aShape;
        }

        private MyShape CreateShapeByDtTool(MyDrawType aDrawType)
        {
            switch (aDrawType)
            {
                case MyDrawType.Line: return new MyLine(this);
                case MyDrawType.FreeLine: return new MyFreeLine(this);
                case MyDrawType.WaveLine: return new MyWaveLine(this);
                case MyDrawType.RuleLine: return new MyRuleLine(this);
                case MyDrawType.LinkLine: return new MyLinkLine(this);
                case MyDrawType.PolyLine: return new MyPolyLine(this);
                case MyDrawType.Polygon: return new MyPolygon(this);
                case MyDrawType.Rectangle: return new MyRectangle(this);
                case MyDrawType.RoundRectangle: return new MyRoundRectangle(this);
                case MyDrawType.Image: return new MyImage(this);
                case MyDrawType.Ellipse: return new MyEllipse(this);
                case MyDrawType.Text: return new MyText(this);
                case MyDrawType.LinkPoint: return new MyLinkPoint(this);
                case MyDrawType.LineLinkLine: return new MyLineLinkLine(this);
                case MyDrawType.PolyBezier: return new MyPolyBezier(this);
                case MyDrawType.ElliArc: return new MyElliArc(this);
                default: return null;
            }
        }

        /// <summary>
        /// Builds memoryBitmap for the clip rectangle only: background colour, background bitmap,
        /// grid, then the shapes. The grid is in screen pixels, the same units SnapXY snaps to.
        /// </summary>
        private void DrawAll(Rectangle clipRect)
        {
            memoryBitmap = new Bitmap(clipRect.Width, clipRect.Height);
            Graphics grp = Graphics.FromImage(memoryBitmap);
            grp.TranslateTransform(-clipRect.X, -clipRect.Y);
            FillBackground(grp, clipRect);
            DrawBackgroundBitmap(grp, 0, 0);
            if (_GridShow && _GridType != MyGridType.None && _GridWidth > 0 && _GridHeight > 0)
            {
                // One grid step more on each side, so a wide grid pen is not cut at the clip edges.
                int x1 = (int)Math.Floor(clipRect.Left / _GridWidth), x2 = (int)Math.Ceiling(clipRect.Right / _GridWidth);
                int y1 = (int)Math.Floor(clipRect.Top / _GridHeight), y2 = (int)Math.Ceiling(clipRect.Bottom / _GridHeight);
                if (_GridType == MyGridType.Line)
                {
                    Pen gridPen = new Pen(_GridColor, _GridPenSize);
                    for (int i = x1; i <= x2; i++) grp.DrawLine(gridPen, i * _GridWidth, clipRect.Top, i * _GridWidth, clipRect.Bottom);
                    for (int j = y1; j <= y2; j++) grp.DrawLine(gridPen, clipRect.Left, j * _GridHeight, clipRect.Right, j * _GridHeight);
                    gridPen.Dispose();
                }
                else
                {
                    // Pixel grid: a dot of GridPenSize pixels at every grid crossing.
                    Brush gridBrush = new SolidBrush(_GridColor);
                    for (int i = x1; i <= x2; i++)
                        for (int j = y1; j <= y2; j++)
                            grp.FillRectangle(gridBrush, i * _GridWidth, j * _GridHeight, _GridPenSize, _GridPenSize);
                    gridBrush.Dispose();
                }
            }
            DrawAllShape(grp, clipRect);
            grp.Dispose();
        }

        /// <summary>
        /// Draws the visible top-level shapes of the visible layers in list order, each followed by
        /// its children and its link points, as Preview does. WillDrawShapesNo lists them first,
        /// because link lines look there for the lines they cross.
        /// </summary>
        private void DrawAllShape(Graphics grp, Rectangle clipRect)
        {
            int i, j;
            int[] nos = new int[0];
            for (i = 0; i < GetShapesCount(); i++)
            {
                if (MyShapes[i].HasParentShape() || !MyShapes[i].Visible || !IsVisibleLayerByID(MyShapes[i].LayerId)) continue;
                nos = (int[])Redim(nos, nos.Length + 1);
                nos[nos.Length - 1] = i;
                if (MyShapes[i].HasChildShapes())
                    for (j = 0; j < MyShapes[i].ChildShapesNo.Length; j++)
                    {
                        nos = (int[])Redim(nos, nos.Length + 1);
                        nos[nos.Length - 1] = MyShapes[i].ChildShapesNo[j];
                    }
            }
            WillDrawShapesNo = nos;
            grp.SetClip(clipRect);
            for (i = 0; i < nos.Length; i++)
            {
                MyShape aShape = MyShapes[nos[i]];
                if (aShape.HasParentShape()) continue;
                aShape.Draw(grp);
                if (aShape.HasChildShapes())
                    for (j = 0; j < aShape.ChildShapesNo.Length; j++)
                        MyShapes[aShape.ChildShapesNo[j]].Draw(grp);
                DrawShapeLink(grp, aShape);
            }
        }

        /// <summary>
        /// Fills the page for printing: the background colour when PrintBackground is set,
        /// otherwise white paper.
        /// </summary>
        private void DrawBackground(Graphics grp)
        {
            Brush b = new SolidBrush(_PrintBackground ? _BackgroundColor : Color.White);
            grp.FillRectangle(b, 0, 0, (float)(_Zoom * _PageWidth * g.DpiX / 25.4), (float)(_Zoom * _PageHeight * g.DpiY / 25.4));
            b.Dispose();
        }

        /// <summary>
        /// Draws the background bitmap on the page whose top-left corner is (x, y). The bitmap is
        /// scaled by the zoom like the shapes; Stretch fits it to the page.
        /// </summary>
        private void DrawBackgroundBitmap(Graphics grp, int x, int y)
        {
            if (_BackgroundBitmap == null) return;
            int w = Convert.ToInt32(_Zoom * _PageWidth * g.DpiX / 25.4), h = Convert.ToInt32(_Zoom * _PageHeight * g.DpiY / 25.4);
            int bw = Math.Max(1, Convert.ToInt32(_BackgroundBitmap.Width * _Zoom)), bh = Math.Max(1, Convert.ToInt32(_BackgroundBitmap.Height * _Zoom));
            switch (_BackgroundBitmapMode)
            {
                case MyBackgroundBitmapMode.Tiled:
                    for (int bx = x; bx < x + w; bx += bw)
                        for (int by = y; by < y + h; by += bh)
                            grp.DrawImage(_BackgroundBitmap, new Rectangle(bx, by, bw, bh));
                    break;
                case MyBackgroundBitmapMode.Stretch:
                    grp.DrawImage(_BackgroundBitmap, new Rectangle(x, y, w, h));
                    break;
                case MyBackgroundBitmapMode.Center:
                    grp.DrawImage(_BackgroundBitmap, new Rectangle(x + (w - bw) / 2, y + (h - bh) / 2, bw, bh));
                    break;
                case MyBackgroundBitmapMode.LeftTop:
                    grp.DrawImage(_BackgroundBitmap, new Rectangle(x, y, bw, bh));
                    break;
            }
        }

        /// <summary>
        /// The print border lies PrintBorderTo* millimetres inside the page edges.
        /// </summary>
        private void DrawBorder(Graphics grp)
        {
            if (!_PrintBorder) return;
            float kx = (float)(_Zoom * g.DpiX / 25.4), ky = (float)(_Zoom * g.DpiY / 25.4);
            grp.DrawRectangle(Pens.Black, _PrintBorderToLeft * kx, _PrintBorderToTop * ky,
                (_PageWidth - _PrintBorderToLeft - _PrintBorderToRight) * kx, (_PageHeight - _PrintBorderToTop - _PrintBorderToBottom) * ky);
        }

        /// <summary>
        /// The head's top is PageHeadToTop millimetres below the page top and the foot's bottom
        /// PageFootToBottom millimetres above the page bottom, so with the defaults both sit between
        /// the page edge and the border. Left and Right align with the border's sides.
        /// </summary>
        private void DrawHeadFoot(Graphics grp)
        {
            float kx = (float)(_Zoom * g.DpiX / 25.4), ky = (float)(_Zoom * g.DpiY / 25.4);
            string[] texts = { _PageHead, _PageFoot };
            Font[] fonts = { _PageHeadFont, _PageFootFont };
            MyAlignment[] aligns = { _PageHeadAlignment, _PageFootAlignment };
            for (int i = 0; i < 2; i++)
            {
                if (string.IsNullOrEmpty(texts[i])) continue;
                if (fonts[i] == null)
                    fonts[i] = Font;
                Font f = new Font(fonts[i].FontFamily, (float)(fonts[i].SizeInPoints * _Zoom), fonts[i].Style, GraphicsUnit.Point);
                SizeF size = grp.MeasureString(texts[i], f);
                float x = (_PageWidth * kx - size.Width) / 2;
                if (aligns[i] == MyAlignment.Left) x = _PrintBorderToLeft * kx;
                if (aligns[i] == MyAlignment.Right) x = (_PageWidth - _PrintBorderToRight) * kx - size.Width;
                float y = (i == 0) ? _PageHeadToTop * ky : (_PageHeight - _PageFootToBottom) * ky - size.Height;
                grp.DrawString(texts[i], f, Brushes.Black, x, y);
                f.Dispose();
            }
        }

        /// <summary>
        /// With Shift held, a rectangle-like shape becomes a square on the larger side and a line
        /// becomes horizontal or vertical, both measured from fromP. A wave line is always
        /// horizontal or vertical: MyWaveLine.Draw builds its wave only along one axis.
        /// </summary>
        private void DrawMakeSquareorHV(MyShape aShape, Point fromP, ref Point toP)
        {
            if (ModifierKeys != Keys.Shift && !(aShape is MyWaveLine)) return;
            int dx = toP.X - fromP.X, dy = toP.Y - fromP.Y;
            if (aShape is MyRectangle)
            {
                int d = Math.Max(Math.Abs(dx), Math.Abs(dy));
                toP = new Point(fromP.X + (dx < 0 ? -d : d), fromP.Y + (dy < 0 ? -d : d));
            }
            else if (aShape is MyLine && !(aShape is MyLinkLine) && !(aShape is MyFreeLine))
            {
                if (Math.Abs(dx) >= Math.Abs(dy))
                    toP.Y = fromP.Y;
                else
                    toP.X = fromP.X;
            }
        }

        /// <summary>
        /// Draws the shape's link points as small crosses in the hot colour when ShowHotLink is on.
        /// </summary>
        private void DrawShapeLink(Graphics grp, MyShape aShape)
        {
            if (!_ShowHotLink) return;
            Pen p = new Pen(_HotColor);
            for (int i = 0; i < aShape.GetLinkPointsCount(); i++)
            {
                PointF pt = aShape.GetLinkPointInZoom(i);
                grp.DrawLine(p, pt.X - _HotSize, pt.Y - _HotSize, pt.X + _HotSize, pt.Y + _HotSize);
                grp.DrawLine(p, pt.X - _HotSize, pt.Y + _HotSize, pt.X + _HotSize, pt.Y - _HotSize);
            }
            p.Dispose();
        }

        private void FillBackground(Graphics grp, Rectangle rect)
        {
            Brush b = new SolidBrush(_BackgroundColor);
            grp.FillRectangle(b, rect);
            b.Dispose();
        }

        private void GetMousePointbyDragMode(Point fromP, ref Point toP)
        {
            if (_DragMode == MyDragMode.Horizontal) toP.Y = fromP.Y;
            if (_DragMode == MyDragMode.Vertical) toP.X = fromP.X;
        }

        /// <summary>
        /// Names the standard page with these millimetre sizes in the current orientation, or
        /// Custom. The size constants hold portrait sizes and the enum lists the pages in the same
        /// order.
        /// </summary>
        private MyPageStyle GetPageStyleByWH(int width, int height)
        {
            int[,] sizes = { { PageA0Width, PageA0Height }, { PageA1Width, PageA1Height }, { PageA2Width, PageA2Height },
                { PageA3Width, PageA3Height }, { PageA4Width, PageA4Height }, { PageA5Width, PageA5Height },
                { PageB3Width, PageB3Height }, { PageB4Width, PageB4Height }, { PageB5Width, PageB5Height } };
            if (_PageOrientation == MyPageOrientation.Landscape)
            {
                int a = width;
                width = height;
                height = a;
            }
            for (int i = 0; i < sizes.GetLength(0); i++)
                if (sizes[i, 0] == width && sizes[i, 1] == height) return (MyPageStyle)i;
            return MyPageStyle.Custom;
        }

        /// <summary>
        /// Turns a control pixel into the point the user works in: the origin moves to the corner
        /// XYMode names (as AddShapeByCode reads its points) and the zoom is taken out.
        /// </summary>
        private Point GetPointByMode(Point aPoint)
        {
            int x = aPoint.X, y = aPoint.Y;
            if (_XYMode == MyXYMode.Mode1 || _XYMode == MyXYMode.Mode2) y = Height - y;
            if (_XYMode == MyXYMode.Mode2 || _XYMode == MyXYMode.Mode3) x = Width - x;
            return new Point(Convert.ToInt32(x / _Zoom), Convert.ToInt32(y / _Zoom));
        }

        /// <summary>
        /// The topmost combined shape whose zoomed bounds grown by tolerance pixels contain the
        /// point; null when there is none. GetPath treats the result as an obstacle, and
        /// AroundAShape can lead a link line only around combined shapes.
        /// </summary>
        private MyShape InWhichShape(Point aPoint, int tolerance)
        {
            for (int i = GetShapesCount() - 1; i >= 0; i--)
            {
                if (MyShapes[i].HasParentShape() || !(MyShapes[i] is MyCombine)) continue;
                Rectangle r = GetShapesRectangleInZoom(new MyShape[] { MyShapes[i] });
                r.Inflate(tolerance, tolerance);
                if (r.Contains(aPoint)) return MyShapes[i];
            }
            return null;
        }

        private bool IsClickedMeForShape(MyShape aShape, Point aPoint)
        {
            if (aShape.IsClickedMe(aPoint)) return true;
            if (aShape.HasChildShapes())
                for (int i = 0; i < aShape.ChildShapesNo.Length; i++)
                    if (IsClickedMeForShape(MyShapes[aShape.ChildShapesNo[i]], aPoint)) return true;
            return false;
        }

        /// <summary>
        /// True when the rectangle spanned by fromP and toP, in either order, holds the shape's
        /// whole zoomed bounds.
        /// </summary>
        private bool IsInRegion(Point fromP, Point toP, MyShape aShape)
        {
            Rectangle region = System.Drawing.Rectangle.FromLTRB(Math.Min(fromP.X, toP.X), Math.Min(fromP.Y, toP.Y), Math.Max(fromP.X, toP.X), Math.Max(fromP.Y, toP.Y));
            return region.Contains(GetShapesRectangleInZoom(new MyShape[] { aShape }));
        }

        private int IsInWorkingShape(MyShape aShape)
        {
            for (int i = 0; i < WorkingShapes.Length; i++)
                if (WorkingShapes[i] == aShape) return i;
            return -1;
        }

        /// <summary>
        /// Keeps the cursor inside the control while a button is held; UnlockCursor frees it.
        /// </summary>
        private void LockCursor()
        {
            Rect r = new Rect();
            GetWindowRect(Handle.ToInt32(), ref r);
            ClipCursor(ref r);
        }

        /// <summary>
        /// Prints what Preview draws: the page, border, head and foot, then the visible top-level
        /// shapes of the layers in printLayer (all when it is empty) with children and links.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics grp = e.Graphics;
            // The page is drawn in screen pixels at g's DPI; the printer counts in 1/100 inch.
            grp.ScaleTransform(100f / g.DpiX, 100f / g.DpiY);
            DrawBackground(grp);
            DrawBackgroundBitmap(grp, 0, 0);
            DrawBorder(grp);
            DrawHeadFoot(grp);
            for (int i = 0; i < GetShapesCount(); i++)
            {
                MyShape aShape = MyShapes[i];
                if (!aShape.Visible || aShape.HasParentShape()) continue;
                if (printLayer != null && printLayer.Length != 0 && Array.IndexOf(printLayer, aShape.LayerId) < 0) continue;
                aShape.Draw(grp);
                if (aShape.HasChildShapes())
                    for (int j = 0; j < aShape.ChildShapesNo.Length; j++)
                        MyShapes[aShape.ChildShapesNo[j]].Draw(grp);
                DrawShapeLink(grp, aShape);
            }
            e.HasMorePages = false;
        }

        private void RemoveAllWorkingShapes()
        {
            WorkingShapes = (MyShape[])Redim(WorkingShapes, 0);
        }

        private void RemoveWorkingShape(MyShape aShape)
        {
            int k = IsInWorkingShape(aShape);
            if (k == -1) return;
            for (int i = k; i < WorkingShapes.Length - 1; i++)
                WorkingShapes[i] = WorkingShapes[i + 1];
            WorkingShapes = (MyShape[])Redim(WorkingShapes, WorkingShapes.Length - 1);
        }

        /// <summary>
        /// Shift while resizing: a rectangle corner makes a square with the opposite corner, and a
        /// line point goes horizontal or vertical from its neighbour point.
        /// </summary>
        private void ResizeMakeSquareorHV(MyShape aShape, Point fromP, ref Point toP)
        {
            int id = aShape.SelectedHotId;
            if (aShape is MyRectangle && id >= 0 && id < 4)
                DrawMakeSquareorHV(aShape, Point.Round(aShape.GetPointInZoom((id + 2) % 4)), ref toP);
            else if (aShape is MyLine && id >= 0 && id < aShape.GetPointsCount())
                DrawMakeSquareorHV(aShape, Point.Round(aShape.GetPointInZoom(id > 0 ? id - 1 : 1)), ref toP);
        }

        /// <summary>
        /// Draws the hot points of every selected shape whose layer is shown.
        /// </summary>
        private void SelectAllWorkingShapes(Graphics grp)
        {
            for (int i = 0; i < GetWorkingShapesCount(); i++)
                if (IsVisibleLayerByID(WorkingShapes[i].LayerId))
                    WorkingShapes[i].DrawHot(grp);
        }

        /// <summary>
        /// The caller has set the XOR mix; this selects its pen, and a hollow brush so that
        /// Rectangle draws an outline only.
        /// </summary>
        private void SetDragResizeRotateMode(IntPtr hdc, IntPtr hPen)
        {
            SelectObject(hdc, hPen);
            SelectObject(hdc, GetStockObject(5)); // NULL_BRUSH
        }

        /// <summary>
        /// XOR mix with the stock black pen, so drawing the same outline twice erases it.
        /// </summary>
        internal void SetDragResizeRotateMode(IntPtr hdc)
        {
            SetROP2(hdc, R2_XORPEN);
            SetDragResizeRotateMode(hdc, GetStockObject(BLACK_PEN));
        }

        /// <summary>
        /// Lays the page out again after an orientation change. A named page gets its sizes in the
        /// new orientation from the PageStyle setter; a custom page swaps its width and height,
        /// which the setter does only when turning to landscape.
        /// </summary>
        private void SetPageStyle(MyPageStyle aPageStyle)
        {
            if (aPageStyle == MyPageStyle.Custom && _PageOrientation == MyPageOrientation.Portrait)
            {
                int a = _PageWidth;
                _PageWidth = _PageHeight;
                _PageHeight = a;
            }
            PageStyle = aPageStyle;
        }

        /// <summary>
        /// Called on every mouse move while selecting, with the top-level shape under the mouse
        /// (enter) or none (leave). The events fire only when the shape under the mouse changes.
        /// </summary>
        private void ShowHintEnterLeaveShape(MyShape aShape, bool enter, Point aPoint)
        {
            if (!enter) aShape = null;
            if (aShape == hintShape) return;
            if (hintShape != null && LeaveShape != null)
                LeaveShape(this, new EnterLeaveShapeEventArgs(hintShape));
            hintShape = aShape;
            if (aShape != null && EnterShape != null)
                EnterShape(this, new EnterLeaveShapeEventArgs(aShape));
            if (_ShowHint)
                tp.SetToolTip(this, aShape != null ? aShape.Caption : this.Name);
        }
    }
}
