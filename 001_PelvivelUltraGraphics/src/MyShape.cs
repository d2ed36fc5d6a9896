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
    public partial class MyShape
    {
        public MyShape(MyCAD AOwner)
        {
        }

        public virtual void Dispose()
        {
            throw new NotImplementedException();
        }

        public virtual void Draw(Graphics grp)
        {
            throw new NotImplementedException();
        }

        public virtual void DrawHot(Graphics grp)
        {
            throw new NotImplementedException();
        }

        public virtual void Drawing(IntPtr hdc, Point fromPt, Point toPt)
        {
            throw new NotImplementedException();
        }

        public virtual void Drawed(Point fromP, Point toP)
        {
            throw new NotImplementedException();
        }

        public virtual void Dragging(IntPtr hdc, Point fromPt, Point toPt)
        {
            throw new NotImplementedException();
        }

        public virtual void DragChangeValuedxdy(Point fromP, Point toP)
        {
            throw new NotImplementedException();
        }

        public virtual void Sizing(IntPtr hdc, Point fromPt, Point toPt)
        {
            throw new NotImplementedException();
        }

        public virtual void SizeChangeValue(PointF oPoint, PointF dPoint)
        {
            throw new NotImplementedException();
        }

        public virtual void Rotating(IntPtr hdc, PointF centerPt, float angle)
        {
            throw new NotImplementedException();
        }

        public virtual void AddPointByMouse(Point aPoint)
        {
            throw new NotImplementedException();
        }

        public virtual bool IsDrawingFinished(MouseButtons mb, Point msMovePt)
        {
            throw new NotImplementedException();
        }

        public virtual bool IsClickedMe(Point aPoint)
        {
            throw new NotImplementedException();
        }

        public virtual int InWhichHot(Point aPoint)
        {
            throw new NotImplementedException();
        }

        public virtual string GetInfo(Graphics grp)
        {
            throw new NotImplementedException();
        }

        public virtual PointF GetCenterPoint()
        {
            throw new NotImplementedException();
        }

        public virtual PointF GetCenterPointInZoom()
        {
            throw new NotImplementedException();
        }

        public virtual Cursor GetMouseCursor(int x, int y)
        {
            throw new NotImplementedException();
        }

        public PointF[] ThePoints;

        public PointF TextOutPoint;

        public PointF CenterPoint;

        protected MyCAD Owner;

        public PointF[] LinkPoints;

        public int SelectedHotId;

        protected byte _Alpha;

        protected bool _BrushShow;

        protected Brush _Brush;

        protected string _Info;

        protected Brush Brush { get; set; }

        protected Pen Pen { get; set; }

        public Font Font { get; set; }

        public float Angle { get; set; }

        public bool Lock { get; set; }

        public string Info { get; set; }

        public string Name { get; set; }

        public string Caption { get; set; }

        public bool CaptionShow { get; set; }

        public bool HotShow { get; set; }

        public bool Visible { get; set; }

        public int LayerId { get; set; }

        public int ShapeId { get; set; }

        public int ShapeNo { get; set; }

        public int ParentShapeNo { get; set; }

        public int[] ChildShapesNo { get; set; }

        public int[] LinkShapesNo { get; set; }

        public MyUserData UserData { get; set; }

        protected const int ALTERNATE = 1;

        public void AddPoint(PointF aPoint)
        {
            throw new NotImplementedException();
        }

        public void AddLinkPoint(PointF aPoint)
        {
            throw new NotImplementedException();
        }

        public PointF ComputeCenterPoint()
        {
            throw new NotImplementedException();
        }

        protected void DrawInfo(Graphics grp)
        {
            throw new NotImplementedException();
        }

        protected void GetDxDy(PointF fromPt, PointF toPt, ref int dx, ref int dy)
        {
            throw new NotImplementedException();
        }

        protected void GetDxDy(PointF fromPt, PointF toPt, ref float dx, ref float dy)
        {
            throw new NotImplementedException();
        }

        protected PointF GetIntersection(PointF p1, PointF p2, PointF p3, PointF p4)
        {
            throw new NotImplementedException();
        }

        protected PointF GetLeftTop()
        {
            throw new NotImplementedException();
        }

        protected PointF GetLeftBottom()
        {
            throw new NotImplementedException();
        }

        protected PointF GetRightTop()
        {
            throw new NotImplementedException();
        }

        public PointF GetRightBottom()
        {
            throw new NotImplementedException();
        }

        public string GetLengthByUnit(Graphics grp, Point fromPt, Point toPt)
        {
            throw new NotImplementedException();
        }

        protected float GetLengthInPixel(PointF fromPt, PointF toPt)
        {
            throw new NotImplementedException();
        }

        protected float GetMyWidth()
        {
            throw new NotImplementedException();
        }

        protected float GetMyHeight()
        {
            throw new NotImplementedException();
        }

        public PointF GetPoint(int aId)
        {
            throw new NotImplementedException();
        }

        public PointF GetPointInZoom(int aId)
        {
            throw new NotImplementedException();
        }

        public int GetPointsCount()
        {
            throw new NotImplementedException();
        }

        public PointF GetLinkPoint(int aId)
        {
            throw new NotImplementedException();
        }

        public PointF GetLinkPointInZoom(int aId)
        {
            throw new NotImplementedException();
        }

        public int GetLinkPointsCount()
        {
            throw new NotImplementedException();
        }

        public PointF GetMagicPoint(MyShape aShape, PointF aPoint)
        {
            throw new NotImplementedException();
        }

        public float GetRotatedAngle(PointF fromPt, PointF toPt, PointF centerPt)
        {
            throw new NotImplementedException();
        }

        protected SizeF GetTextWidthHeight(Graphics grp, string text)
        {
            throw new NotImplementedException();
        }

        public bool HasChildShapes()
        {
            throw new NotImplementedException();
        }

        public bool HasLinkShapes()
        {
            throw new NotImplementedException();
        }

        public bool HasParentShape()
        {
            throw new NotImplementedException();
        }

        public bool InTextPointHot(Point aPoint)
        {
            throw new NotImplementedException();
        }

        public int InWhichLinkHot(Graphics grp, Point aPoint)
        {
            throw new NotImplementedException();
        }

        protected void PointAddXY(int aId, float dx, float dy)
        {
            throw new NotImplementedException();
        }

        protected int PointInQuadrantX(PointF fp, PointF cp)
        {
            throw new NotImplementedException();
        }

        protected int PointInQuadrantY(PointF fp, PointF cp)
        {
            throw new NotImplementedException();
        }

        protected void RecaclinRad(ref float fR)
        {
            throw new NotImplementedException();
        }

        public void RemovePoint(int aId, ref PointF[] aPoints)
        {
            throw new NotImplementedException();
        }

        protected PointF RotateAPoint(PointF aPoint, PointF centerPt, float angle)
        {
            throw new NotImplementedException();
        }

        public void RotateChangeValueByAngle(PointF cPoint, float aAngle)
        {
            throw new NotImplementedException();
        }

        protected void SetDragResizeRotateMode(IntPtr hdc)
        {
            throw new NotImplementedException();
        }

        public void SetPoint(int aId, PointF aPoint)
        {
            throw new NotImplementedException();
        }

        protected void SetPointInZoom(int aId, PointF aPoint)
        {
            throw new NotImplementedException();
        }

        protected void SetPointX(int aId, float x)
        {
            throw new NotImplementedException();
        }

        protected void SetPointY(int aId, float y)
        {
            throw new NotImplementedException();
        }

        public void SetShapeAngle(float angle)
        {
            throw new NotImplementedException();
        }

        public PointF ZoomedValuePt(PointF aPoint)
        {
            throw new NotImplementedException();
        }

        protected static Array Redim(Array origArray, long desiredSize)
        {
            throw new NotImplementedException();
        }

        [DllImport("gdi32.dll")] protected static extern void MoveToEx(IntPtr hdc, int X, int Y, int lpPoint);

        [DllImport("gdi32.dll")] protected static extern void LineTo(IntPtr hdc, int X, int Y);

        [DllImport("gdi32.dll")] protected static extern void Rectangle(IntPtr hdc, int X1, int Y1, int X2, int Y2);

        [DllImport("gdi32.dll")] protected static extern bool Ellipse(IntPtr hdc, int X1, int Y1, int X2, int Y2);

        [DllImport("gdi32.dll")] protected static extern int Polygon(IntPtr hdc, Point[] lpPoint, int nCount);

        [DllImport("gdi32.dll")] protected static extern bool PolyBezier(IntPtr hdc, Point[] lppt, int cPoints);

        [DllImport("gdi32.dll")] protected static extern IntPtr CreatePolygonRgn(Point[] lppt, int cPoints, int fnPolyFillMode);

        [DllImport("gdi32.dll")] protected static extern bool PtInRegion(IntPtr hrgn, int X, int Y);

        [DllImport("gdi32.dll")] protected static extern bool DeleteObject(IntPtr hObject);
    }
}
