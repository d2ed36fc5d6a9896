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
        private MyActionType actionType;
        private PenStyles penStyle;
        private const int BLACK_PEN = 7;
        private const int R2_XORPEN = 7;
        private MyShape SmallShape;
        private MySavedShape[] UndoRedoShapes = new MySavedShape[0];
        private int[] printLayer;

        public MyCAD()
        {
        }

        private void AddWorkingShapes(MyShape aShape)
        {
            throw new NotImplementedException();
        }

        private MyShape CreateShapeByDtTool(MyDrawType aDrawType)
        {
            throw new NotImplementedException();
        }

        private void DrawAll(Rectangle clipRect)
        {
            throw new NotImplementedException();
        }

        private void DrawAllShape(Graphics grp, Rectangle clipRect)
        {
            throw new NotImplementedException();
        }

        private void DrawBackground(Graphics grp)
        {
            throw new NotImplementedException();
        }

        private void DrawBackgroundBitmap(Graphics grp, int x, int y)
        {
            throw new NotImplementedException();
        }

        private void DrawBorder(Graphics grp)
        {
            throw new NotImplementedException();
        }

        private void DrawHeadFoot(Graphics grp)
        {
            throw new NotImplementedException();
        }

        private void DrawMakeSquareorHV(MyShape aShape, Point fromP, ref Point toP)
        {
            throw new NotImplementedException();
        }

        private void DrawShapeLink(Graphics grp, MyShape aShape)
        {
            throw new NotImplementedException();
        }

        private void FillBackground(Graphics grp, Rectangle rect)
        {
            throw new NotImplementedException();
        }

        private void GetMousePointbyDragMode(Point fromP, ref Point toP)
        {
            throw new NotImplementedException();
        }

        private MyPageStyle GetPageStyleByWH(int width, int height)
        {
            throw new NotImplementedException();
        }

        private Point GetPointByMode(Point aPoint)
        {
            throw new NotImplementedException();
        }

        private MyShape InWhichShape(Point aPoint, int tolerance)
        {
            throw new NotImplementedException();
        }

        private bool IsClickedMeForShape(MyShape aShape, Point aPoint)
        {
            throw new NotImplementedException();
        }

        private bool IsInRegion(Point fromP, Point toP, MyShape aShape)
        {
            throw new NotImplementedException();
        }

        private int IsInWorkingShape(MyShape aShape)
        {
            throw new NotImplementedException();
        }

        private void LockCursor()
        {
            throw new NotImplementedException();
        }

        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            throw new NotImplementedException();
        }

        private void RemoveAllWorkingShapes()
        {
            throw new NotImplementedException();
        }

        private void RemoveWorkingShape(MyShape aShape)
        {
            throw new NotImplementedException();
        }

        private void ResizeMakeSquareorHV(MyShape aShape, Point fromP, ref Point toP)
        {
            throw new NotImplementedException();
        }

        private void SelectAllWorkingShapes(Graphics grp)
        {
            throw new NotImplementedException();
        }

        private void SetDragResizeRotateMode(IntPtr hdc, IntPtr hPen)
        {
            throw new NotImplementedException();
        }

        private void SetDragResizeRotateMode(IntPtr hdc)
        {
            throw new NotImplementedException();
        }

        private void SetPageStyle(MyPageStyle aPageStyle)
        {
            throw new NotImplementedException();
        }

        private void ShowHintEnterLeaveShape(MyShape aShape, bool enter, Point aPoint)
        {
            throw new NotImplementedException();
        }
    }
}
