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
    /// <summary>
    /// Base of every shape. ThePoints, LinkPoints, CenterPoint and TextOutPoint are stored
    /// unzoomed; the ...InZoom methods and ZoomedValuePt give them as shown at Owner.Zoom, and
    /// AddPoint, SetPointInZoom and PointAddXY take screen (zoomed) values and divide by the zoom.
    /// Angles are in radians, positive clockwise on the screen.
    /// </summary>
    public class MyShape
    {
        /// <summary>
        /// A new shape takes the owner's current pen, brush, font, alpha, brush flag and layer. Pen
        /// and brush are cloned, because the owner's string API changes its own objects in place.
        /// </summary>
        public MyShape(MyCAD AOwner)
        {
            Owner = AOwner;
            ThePoints = new PointF[0];
            LinkPoints = new PointF[0];
            ChildShapesNo = new int[0];
            LinkShapesNo = new int[0];
            ParentShapeNo = -1;
            SelectedHotId = -1;
            Name = "";
            Caption = "";
            _Info = "";
            CaptionShow = true;
            HotShow = true;
            Visible = true;
            _Alpha = AOwner.Alpha;
            _BrushShow = AOwner.BrushShow;
            Pen = (Pen)AOwner.Pen.Clone();
            _Brush = (Brush)AOwner.Brush.Clone();
            Font = AOwner.Font;
            LayerId = AOwner.CurrentLayerId;
            UserData = new MyUserData();
        }

        public virtual void Dispose()
        {
            Pen.Dispose();
            _Brush.Dispose();
        }

        /// <summary>
        /// Default look: the points joined in order, then the info text. Every shape class draws
        /// itself, so this is only reached by a shape that does not.
        /// </summary>
        public virtual void Draw(Graphics grp)
        {
            for (int i = 0; i < GetPointsCount() - 1; i++)
                grp.DrawLine(Pen, GetPointInZoom(i), GetPointInZoom(i + 1));
            DrawInfo(grp);
        }

        /// <summary>
        /// A handle on every point and the diamond of the text position.
        /// </summary>
        public virtual void DrawHot(Graphics grp)
        {
            if (Owner.HotShow)
            {
                for (int i = 0; i < GetPointsCount(); i++)
                    Owner.DrawSquare(grp, this, GetPointInZoom(i));
                Owner.DrawDiamond(grp, this, ZoomedValuePt(TextOutPoint), false);
            }
        }

        /// <summary>
        /// Rubber band while placing the shape: one line from the press point to the mouse.
        /// </summary>
        public virtual void Drawing(IntPtr hdc, Point fromPt, Point toPt)
        {
            MoveToEx(hdc, fromPt.X, fromPt.Y, 0);
            LineTo(hdc, toPt.X, toPt.Y);
        }

        /// <summary>
        /// Called once the shape is finished with the mouse and added: the centre is worked out
        /// from the new points and the text position is put 10 below it.
        /// </summary>
        public virtual void Drawed(Point fromP, Point toP)
        {
            CenterPoint = ComputeCenterPoint();
            TextOutPoint.X = CenterPoint.X;
            TextOutPoint.Y = CenterPoint.Y + 10;
        }

        /// <summary>
        /// Move preview: the points joined in order, shifted by the mouse offset.
        /// </summary>
        public virtual void Dragging(IntPtr hdc, Point fromPt, Point toPt)
        {
            int dx = 0, dy = 0;
            GetDxDy(fromPt, toPt, ref dx, ref dy);
            for (int i = 0; i < GetPointsCount() - 1; i++)
            {
                MoveToEx(hdc, Convert.ToInt32(GetPointInZoom(i).X + dx), Convert.ToInt32(GetPointInZoom(i).Y + dy), 0);
                LineTo(hdc, Convert.ToInt32(GetPointInZoom(i + 1).X + dx), Convert.ToInt32(GetPointInZoom(i + 1).Y + dy));
            }
        }

        /// <summary>
        /// Commits a move. fromP and toP are mouse points, so the offset is divided by the zoom
        /// before it is added to the points, the link points, the centre and the text position.
        /// For example, a drag of 30 pixels at zoom 1.5 moves everything by 20.
        /// </summary>
        public virtual void DragChangeValuedxdy(Point fromP, Point toP)
        {
            float dx = 0, dy = 0;
            GetDxDy(fromP, toP, ref dx, ref dy);
            Owner.OffsetAllPoints(this, Convert.ToSingle(dx / Owner.Zoom), Convert.ToSingle(dy / Owner.Zoom));
        }//public virtual void DragChangeValuedxdy(Point fromP, Point toP) end

        /// <summary>
        /// Nothing is shared here: each shape draws its own handle preview, and MyRectangle calls
        /// this before drawing its outline.
        /// </summary>
        public virtual void Sizing(IntPtr hdc, Point fromPt, Point toPt)
        {
        }

        /// <summary>
        /// Nothing is shared here: each shape moves its own handle points, and MyLine calls this
        /// before moving the selected one.
        /// </summary>
        public virtual void SizeChangeValue(PointF oPoint, PointF dPoint)
        {
        }

        /// <summary>
        /// Rotate preview: the zoomed points, rotated about centerPt, joined in order.
        /// </summary>
        public virtual void Rotating(IntPtr hdc, PointF centerPt, float angle)
        {
            for (int i = 0; i < GetPointsCount() - 1; i++)
            {
                Point p1 = Point.Round(RotateAPoint(GetPointInZoom(i), centerPt, angle));
                Point p2 = Point.Round(RotateAPoint(GetPointInZoom(i + 1), centerPt, angle));
                MoveToEx(hdc, p1.X, p1.Y, 0);
                LineTo(hdc, p2.X, p2.Y);
            }
        }

        /// <summary>
        /// A click adds the mouse point; AddPoint takes it back to unzoomed units.
        /// </summary>
        public virtual void AddPointByMouse(Point aPoint)
        {
            AddPoint(aPoint);
        }

        public virtual bool IsDrawingFinished(MouseButtons mb, Point msMovePt)
        {
            return GetPointsCount() >= 2;
        }

        /// <summary>
        /// A click anywhere in the zoomed bounding box of the points hits the shape.
        /// </summary>
        public virtual bool IsClickedMe(Point aPoint)
        {
            PointF lt = ZoomedValuePt(GetLeftTop());
            PointF rb = ZoomedValuePt(GetRightBottom());
            return aPoint.X >= lt.X && aPoint.X <= rb.X && aPoint.Y >= lt.Y && aPoint.Y <= rb.Y;
        }

        /// <summary>
        /// Each point has a handle, a square of side 2 * HotSize centred on it. The highest index
        /// that contains aPoint wins; -1 means none. The result is kept in SelectedHotId.
        /// </summary>
        public virtual int InWhichHot(Point aPoint)
        {
            SelectedHotId = -1;
            for (int i = 0; i < GetPointsCount(); i++)
            {
                Rectangle r = new Rectangle(Convert.ToInt32(GetPointInZoom(i).X - Owner.HotSize), Convert.ToInt32(GetPointInZoom(i).Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
                if (r.Contains(aPoint))
                    SelectedHotId = i;
            }
            return SelectedHotId;
        }

        public virtual string GetInfo(Graphics grp)
        {
            return Info;
        }

        /// <summary>
        /// Unzoomed centre; the base uses the centre of the points' bounding box.
        /// </summary>
        public virtual PointF GetCenterPoint()
        {
            return ComputeCenterPoint();
        }

        public virtual PointF GetCenterPointInZoom()
        {
            return ZoomedValuePt(GetCenterPoint());
        }

        /// <summary>
        /// Over a handle (which InWhichHot records in SelectedHotId) the cursor is SizeAll;
        /// anywhere else it is the cross the owner shows by default.
        /// </summary>
        public virtual Cursor GetMouseCursor(int x, int y)
        {
            if (InWhichHot(new Point(x, y)) > -1)
                return Cursors.SizeAll;
            return Cursors.Cross;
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

        protected Brush Brush { get { return _Brush; } set { _Brush = value; } }

        protected Pen Pen { get; set; }

        public Font Font { get; set; }

        public float Angle { get; set; }

        public bool Lock { get; set; }

        public string Info { get { return _Info; } set { _Info = value; } }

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

        /// <summary>
        /// Appends a point given as shown on screen; it is stored divided by the zoom.
        /// </summary>
        public void AddPoint(PointF aPoint)
        {
            ThePoints = (PointF[])Redim(ThePoints, ThePoints.Length + 1);
            SetPointInZoom(ThePoints.Length - 1, aPoint);
        }

        /// <summary>
        /// Appends a link point, given and stored unzoomed.
        /// </summary>
        public void AddLinkPoint(PointF aPoint)
        {
            LinkPoints = (PointF[])Redim(LinkPoints, LinkPoints.Length + 1);
            LinkPoints[LinkPoints.Length - 1] = aPoint;
        }

        /// <summary>
        /// The centre of the bounding box of the stored points, unzoomed; (0,0) with no points.
        /// </summary>
        public PointF ComputeCenterPoint()
        {
            if (GetPointsCount() == 0) return new PointF(0, 0);
            PointF lt = GetLeftTop();
            PointF rb = GetRightBottom();
            return new PointF(lt.X + (rb.X - lt.X) / 2, lt.Y + (rb.Y - lt.Y) / 2);
        }

        /// <summary>
        /// Draws Info at the zoomed TextOutPoint, centred across it, with the shape's font scaled
        /// by the zoom. As with the diamond handle (MyCAD.DrawDiamond), nothing is drawn for a
        /// MyText, which shows Info inside itself, for an empty Info or when CaptionShow is off.
        /// </summary>
        protected void DrawInfo(Graphics grp)
        {
            if ((!(this is MyText)) && Info.Length > 0 && CaptionShow)
            {
                PointF pt = ZoomedValuePt(TextOutPoint);
                Font aFont = new Font(Font.FontFamily, Convert.ToSingle(Font.Size * Owner.Zoom), Font.Style);
                SizeF size = grp.MeasureString(Info, aFont);
                grp.DrawString(Info, aFont, Brushes.Black, pt.X - size.Width / 2, pt.Y);
                aFont.Dispose();
            }
        }//protected void DrawInfo(Graphics grp) end

        protected void GetDxDy(PointF fromPt, PointF toPt, ref int dx, ref int dy)
        {
            dx = Convert.ToInt32(toPt.X - fromPt.X);
            dy = Convert.ToInt32(toPt.Y - fromPt.Y);
        }

        protected void GetDxDy(PointF fromPt, PointF toPt, ref float dx, ref float dy)
        {
            dx = toPt.X - fromPt.X;
            dy = toPt.Y - fromPt.Y;
        }

        /// <summary>
        /// Where line p1-p3 crosses line p2-p4: the diagonals of the four corners p1 to p4, so for
        /// a rectangle its centre. Parallel lines give the midpoint of p1 and p3.
        /// </summary>
        protected PointF GetIntersection(PointF p1, PointF p2, PointF p3, PointF p4)
        {
            float d = (p3.X - p1.X) * (p4.Y - p2.Y) - (p3.Y - p1.Y) * (p4.X - p2.X);
            if (d == 0) return new PointF(p1.X + (p3.X - p1.X) / 2, p1.Y + (p3.Y - p1.Y) / 2);
            float t = ((p2.X - p1.X) * (p4.Y - p2.Y) - (p2.Y - p1.Y) * (p4.X - p2.X)) / d;
            return new PointF(p1.X + t * (p3.X - p1.X), p1.Y + t * (p3.Y - p1.Y));
        }

        /// <summary>
        /// Corners of the bounding box of the stored points, unzoomed.
        /// </summary>
        protected PointF GetLeftTop()
        {
            PointF p = ThePoints[0];
            for (int i = 1; i < GetPointsCount(); i++)
            {
                p.X = Math.Min(p.X, ThePoints[i].X);
                p.Y = Math.Min(p.Y, ThePoints[i].Y);
            }
            return p;
        }

        protected PointF GetLeftBottom()
        {
            return new PointF(GetLeftTop().X, GetRightBottom().Y);
        }

        protected PointF GetRightTop()
        {
            return new PointF(GetRightBottom().X, GetLeftTop().Y);
        }

        public PointF GetRightBottom()
        {
            PointF p = ThePoints[0];
            for (int i = 1; i < GetPointsCount(); i++)
            {
                p.X = Math.Max(p.X, ThePoints[i].X);
                p.Y = Math.Max(p.Y, ThePoints[i].Y);
            }
            return p;
        }

        /// <summary>
        /// The distance between two screen points in Owner.UnitType, as shown in LabelValue and by
        /// a rule line. It is taken back to unzoomed pixels, scaled by Owner.Ratio and turned into
        /// inches by the horizontal DPI of grp. For example, 96 pixels at zoom 1, ratio 1 and 96
        /// DPI give "25.4MM".
        /// </summary>
        public string GetLengthByUnit(Graphics grp, Point fromPt, Point toPt)
        {
            double len = GetLengthInPixel(fromPt, toPt) / Owner.Zoom * Owner.Ratio;
            double inch = len / grp.DpiX;
            string result = "";
            switch (Owner.UnitType)
            {
                case MyUnitType.Pixel:
                    result = Math.Round(len, 2).ToString() + "Pixel(s)";
                    break;
                case MyUnitType.Millimeter:
                    result = Math.Round(inch * 25.4, 2).ToString() + "MM";
                    break;
                case MyUnitType.Centimeter:
                    result = Math.Round(inch * 25.4 / 10.0, 2).ToString() + "CM";
                    break;
                case MyUnitType.Decimeter:
                    result = Math.Round(inch * 25.4 / 100.0, 2).ToString() + "DM";
                    break;
                case MyUnitType.Meter:
                    result = Math.Round(inch * 25.4 / 1000.0, 2).ToString() + "M";
                    break;
                case MyUnitType.Inch:
                    result = Math.Round(inch, 2).ToString() + "Inch";
                    break;
            }//switch (Owner.UnitType) end
            return result;
        }

        protected float GetLengthInPixel(PointF fromPt, PointF toPt)
        {
            return Convert.ToSingle(Math.Sqrt((toPt.X - fromPt.X) * (toPt.X - fromPt.X) + (toPt.Y - fromPt.Y) * (toPt.Y - fromPt.Y)));
        }

        /// <summary>
        /// Width and height of the shape along its own axes, unzoomed: the points are turned back
        /// by Angle about the centre before the bounding box is measured.
        /// </summary>
        protected float GetMyWidth()
        {
            PointF c = GetCenterPoint();
            float min = float.MaxValue, max = float.MinValue;
            for (int i = 0; i < GetPointsCount(); i++)
            {
                float x = RotateAPoint(ThePoints[i], c, -Angle).X;
                min = Math.Min(min, x);
                max = Math.Max(max, x);
            }
            return max - min;
        }

        protected float GetMyHeight()
        {
            PointF c = GetCenterPoint();
            float min = float.MaxValue, max = float.MinValue;
            for (int i = 0; i < GetPointsCount(); i++)
            {
                float y = RotateAPoint(ThePoints[i], c, -Angle).Y;
                min = Math.Min(min, y);
                max = Math.Max(max, y);
            }
            return max - min;
        }

        public PointF GetPoint(int aId)
        {
            return ThePoints[aId];
        }

        public PointF GetPointInZoom(int aId)
        {
            return ZoomedValuePt(ThePoints[aId]);
        }

        public int GetPointsCount()
        {
            return ThePoints.Length;
        }

        public PointF GetLinkPoint(int aId)
        {
            return LinkPoints[aId];
        }

        public PointF GetLinkPointInZoom(int aId)
        {
            return ZoomedValuePt(LinkPoints[aId]);
        }

        public int GetLinkPointsCount()
        {
            return LinkPoints.Length;
        }

        /// <summary>
        /// The first bend of a routed link line: the link point aPoint (zoomed) carried straight
        /// out of aShape, past the side of its zoomed bounds that it is nearest to, by the same 20
        /// units that MyCAD.AroundAShape keeps around a shape.
        /// </summary>
        public PointF GetMagicPoint(MyShape aShape, PointF aPoint)
        {
            Rectangle r = Owner.GetShapesRectangleInZoom(new MyShape[] { aShape });
            float distLeft = Math.Abs(aPoint.X - r.Left), distRight = Math.Abs(r.Right - aPoint.X);
            float distTop = Math.Abs(aPoint.Y - r.Top), distBottom = Math.Abs(r.Bottom - aPoint.Y);
            float nearest = Math.Min(Math.Min(distLeft, distRight), Math.Min(distTop, distBottom));
            if (nearest == distLeft) return new PointF(r.Left - 20, aPoint.Y);
            if (nearest == distRight) return new PointF(r.Right + 20, aPoint.Y);
            if (nearest == distTop) return new PointF(aPoint.X, r.Top - 20);
            return new PointF(aPoint.X, r.Bottom + 20);
        }//public PointF GetMagicPoint(MyShape aShape, PointF aPoint) end

        /// <summary>
        /// The angle in radians swept about centerPt from fromPt to toPt, in the sense RotateAPoint
        /// uses: rotating fromPt by it about centerPt puts it on the ray through toPt. When the
        /// owner rotates shapes (RotateSelecting) with a RotateConstraintDegree above 0, the angle
        /// is rounded to the nearest multiple of that many degrees.
        /// </summary>
        public float GetRotatedAngle(PointF fromPt, PointF toPt, PointF centerPt)
        {
            double a = Math.Atan2(toPt.Y - centerPt.Y, toPt.X - centerPt.X) - Math.Atan2(fromPt.Y - centerPt.Y, fromPt.X - centerPt.X);
            if (Owner.RotateConstraintDegree > 0 && Owner.DrawType == MyDrawType.RotateSelecting)
            {
                double step = Owner.RotateConstraintDegree * Math.PI / 180;
                a = Math.Round(a / step) * step;
            }
            return Convert.ToSingle(a);
        }

        /// <summary>
        /// The size of text on screen: measured with the shape's font scaled by the zoom, as MyText
        /// draws it.
        /// </summary>
        protected SizeF GetTextWidthHeight(Graphics grp, string text)
        {
            Font aFont = new Font(Font.FontFamily, Convert.ToSingle(Font.Size * Owner.Zoom), Font.Style);
            SizeF size = grp.MeasureString(text, aFont);
            aFont.Dispose();
            return size;
        }

        public bool HasChildShapes()
        {
            return ChildShapesNo.Length > 0;
        }

        public bool HasLinkShapes()
        {
            return LinkShapesNo.Length > 0;
        }

        public bool HasParentShape()
        {
            return ParentShapeNo != -1;
        }

        /// <summary>
        /// True when aPoint lies on the handle of the text position: a square of side 2 * HotSize
        /// centred on the zoomed TextOutPoint.
        /// </summary>
        public bool InTextPointHot(Point aPoint)
        {
            PointF pt = ZoomedValuePt(TextOutPoint);
            Rectangle r = new Rectangle(Convert.ToInt32(pt.X - Owner.HotSize), Convert.ToInt32(pt.Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
            return r.Contains(aPoint);
        }

        /// <summary>
        /// The link point whose handle (side 2 * HotSize, centred on it when zoomed) holds aPoint,
        /// the highest index winning, or -1. When the owner shows hot links, the handle found is
        /// drawn on grp.
        /// </summary>
        public int InWhichLinkHot(Graphics grp, Point aPoint)
        {
            int result = -1;
            for (int i = 0; i < GetLinkPointsCount(); i++)
            {
                Rectangle r = new Rectangle(Convert.ToInt32(GetLinkPointInZoom(i).X - Owner.HotSize), Convert.ToInt32(GetLinkPointInZoom(i).Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
                if (r.Contains(aPoint))
                    result = i;
            }
            if (result > -1 && Owner.ShowHotLink)
                Owner.DrawSquare(grp, this, GetLinkPointInZoom(result));
            return result;
        }

        /// <summary>
        /// Moves point aId by a screen offset, which is divided by the zoom first.
        /// </summary>
        protected void PointAddXY(int aId, float dx, float dy)
        {
            ThePoints[aId].X = Convert.ToSingle(ThePoints[aId].X + dx / Owner.Zoom);
            ThePoints[aId].Y = Convert.ToSingle(ThePoints[aId].Y + dy / Owner.Zoom);
        }

        /// <summary>
        /// The side of cp that fp lies on along X (and along Y in PointInQuadrantY): 1 when fp
        /// is greater, -1 when it is smaller, 0 when equal. Screen Y grows downwards.
        /// </summary>
        protected int PointInQuadrantX(PointF fp, PointF cp)
        {
            return Math.Sign(fp.X - cp.X);
        }

        protected int PointInQuadrantY(PointF fp, PointF cp)
        {
            return Math.Sign(fp.Y - cp.Y);
        }

        /// <summary>
        /// Brings a line's angle into [0, PI). A line has the same direction both ways, so for
        /// example 4.0 rad becomes about 0.86 rad.
        /// </summary>
        protected void RecaclinRad(ref float fR)
        {
            while (fR >= Math.PI) fR = Convert.ToSingle(fR - Math.PI);
            while (fR < 0) fR = Convert.ToSingle(fR + Math.PI);
        }

        /// <summary>
        /// Removes element aId from aPoints; the later elements move down one place.
        /// </summary>
        public void RemovePoint(int aId, ref PointF[] aPoints)
        {
            for (int i = aId; i < aPoints.Length - 1; i++)
                aPoints[i] = aPoints[i + 1];
            aPoints = (PointF[])Redim(aPoints, aPoints.Length - 1);
        }

        /// <summary>
        /// aPoint turned by angle radians about centerPt, clockwise on the screen. For example,
        /// (10,0) about (0,0) by PI/2 gives (0,10).
        /// </summary>
        protected PointF RotateAPoint(PointF aPoint, PointF centerPt, float angle)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            double x = aPoint.X - centerPt.X, y = aPoint.Y - centerPt.Y;
            return new PointF(Convert.ToSingle(centerPt.X + x * cos - y * sin), Convert.ToSingle(centerPt.Y + x * sin + y * cos));
        }

        /// <summary>
        /// Commits a rotation by aAngle about cPoint (unzoomed): the points, link points and text
        /// position turn, the centre is worked out again and aAngle is added to Angle.
        /// </summary>
        public void RotateChangeValueByAngle(PointF cPoint, float aAngle)
        {
            for (int i = 0; i < GetPointsCount(); i++)
                ThePoints[i] = RotateAPoint(ThePoints[i], cPoint, aAngle);
            for (int i = 0; i < GetLinkPointsCount(); i++)
                LinkPoints[i] = RotateAPoint(LinkPoints[i], cPoint, aAngle);
            TextOutPoint = RotateAPoint(TextOutPoint, cPoint, aAngle);
            CenterPoint = ComputeCenterPoint();
            Angle = Angle + aAngle;
        }

        /// <summary>
        /// Drawing mode for the XOR previews drawn straight on hdc, set by the owner the same way
        /// as for its own previews. MyCAD's method is internal, so it is called directly.
        /// </summary>
        protected void SetDragResizeRotateMode(IntPtr hdc)
        {
            Owner.SetDragResizeRotateMode(hdc);
        }

        public void SetPoint(int aId, PointF aPoint)
        {
            ThePoints[aId] = aPoint;
        }

        protected void SetPointInZoom(int aId, PointF aPoint)
        {
            ThePoints[aId] = new PointF(Convert.ToSingle(aPoint.X / Owner.Zoom), Convert.ToSingle(aPoint.Y / Owner.Zoom));
        }

        protected void SetPointX(int aId, float x)
        {
            ThePoints[aId].X = x;
        }

        protected void SetPointY(int aId, float y)
        {
            ThePoints[aId].Y = y;
        }

        /// <summary>
        /// Sets the absolute angle: the shape is turned about its own centre by the difference
        /// from its current Angle.
        /// </summary>
        public void SetShapeAngle(float angle)
        {
            RotateChangeValueByAngle(GetCenterPoint(), angle - Angle);
        }

        /// <summary>
        /// An unzoomed point as shown at Owner.Zoom.
        /// </summary>
        public PointF ZoomedValuePt(PointF aPoint)
        {
            return new PointF(Convert.ToSingle(aPoint.X * Owner.Zoom), Convert.ToSingle(aPoint.Y * Owner.Zoom));
        }

        /// <summary>
        /// Returns a new array of the same element type and the requested length, with the old
        /// elements copied up to the shorter of the two lengths.
        /// </summary>
        protected static Array Redim(Array origArray, long desiredSize)
        {
            System.Type t = origArray.GetType().GetElementType();
            System.Array newArray = System.Array.CreateInstance(t, desiredSize);
            System.Array.Copy(origArray, 0, newArray, 0, System.Math.Min(origArray.Length, desiredSize));
            return newArray;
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

        /// <summary>
        /// Base record of the Delphi VCL format, read back by LoadFromOldStream in the same order:
        /// ShapeId, ShapeNo, ParentShapeNo, LayerId (Int32); Name, Caption, Info as an Int32 byte
        /// count and the bytes in the system code page; CaptionShow, HotShow, Visible, Lock as one
        /// byte each; Angle (Double); Alpha and BrushShow bytes; pen colour (TColor, 0x00BBGGRR),
        /// pen width (Int32), pen style byte; brush colour (TColor); font name, font size (Int32),
        /// font style byte; points and link points as an Int32 count and Double X, Y pairs (a shape
        /// library keeps them as fractions of its box); centre and text point as Double X, Y; child and link shape numbers as a count and Int32s; user
        /// data as a count and key, value strings.
        /// </summary>
        public virtual void SaveToVclStream(Stream fileStream)
        {
            BinaryWriter bw = new BinaryWriter(fileStream);
            bw.Write(ShapeId);
            bw.Write(ShapeNo);
            bw.Write(ParentShapeNo);
            bw.Write(LayerId);
            WriteVclString(bw, Name);
            WriteVclString(bw, Caption);
            WriteVclString(bw, Info);
            bw.Write(Convert.ToByte(CaptionShow));
            bw.Write(Convert.ToByte(HotShow));
            bw.Write(Convert.ToByte(Visible));
            bw.Write(Convert.ToByte(Lock));
            bw.Write((double)Angle);
            bw.Write(_Alpha);
            bw.Write(Convert.ToByte(_BrushShow));
            bw.Write(ColorTranslator.ToWin32(Pen.Color));
            bw.Write((int)Math.Round(Pen.Width));
            bw.Write(Convert.ToByte(Pen.DashStyle));
            // Only a solid brush has a single colour; any other brush is written as black.
            bw.Write(Brush is SolidBrush ? ColorTranslator.ToWin32(((SolidBrush)Brush).Color) : 0);
            WriteVclString(bw, Font.Name);
            bw.Write((int)Math.Round(Font.Size));
            bw.Write(Convert.ToByte(Font.Style));
            bw.Write(ThePoints.Length);
            for (int i = 0; i < ThePoints.Length; i++) WriteVclPoint(bw, ThePoints[i]);
            bw.Write(LinkPoints.Length);
            for (int i = 0; i < LinkPoints.Length; i++) WriteVclPoint(bw, LinkPoints[i]);
            WriteVclPoint(bw, CenterPoint);
            WriteVclPoint(bw, TextOutPoint);
            WriteShapesNo(bw, ChildShapesNo);
            WriteShapesNo(bw, LinkShapesNo);
            bw.Write(UserData.GetCount());
            for (int i = 0; i < UserData.GetCount(); i++)
            {
                WriteVclString(bw, UserData.GetKeyByNo(i));
                WriteVclString(bw, UserData.GetValueByKey(UserData.GetKeyByNo(i)));
            }
            bw.Flush();
        }

        /// <summary>
        /// Base record of the current format, read back by LoadFromStream in the same order:
        /// ShapeId, ShapeNo, ParentShapeNo, LayerId (Int32); Name, Caption, Info (strings);
        /// CaptionShow, HotShow, Visible, Lock (bools); Angle (Single); Alpha (byte), BrushShow;
        /// pen ARGB (Int32), width (Single), DashStyle (byte); brush type name and its ARGB (0 for
        /// a brush that is not solid); font name, size (Single), style (byte); points and link
        /// points as an Int32 count and Single X, Y pairs; centre and text point; child and link
        /// shape numbers as a count and Int32s; user data as a count and key, value strings.
        /// </summary>
        public virtual void SaveToStream(Stream fileStream)
        {
            BinaryWriter bw = new BinaryWriter(fileStream);
            bw.Write(ShapeId);
            bw.Write(ShapeNo);
            bw.Write(ParentShapeNo);
            bw.Write(LayerId);
            bw.Write(Name);
            bw.Write(Caption);
            bw.Write(Info);
            bw.Write(CaptionShow);
            bw.Write(HotShow);
            bw.Write(Visible);
            bw.Write(Lock);
            bw.Write(Angle);
            bw.Write(_Alpha);
            bw.Write(_BrushShow);
            bw.Write(Pen.Color.ToArgb());
            bw.Write(Pen.Width);
            bw.Write(Convert.ToByte(Pen.DashStyle));
            bw.Write(Brush.ToString());
            bw.Write(Brush is SolidBrush ? ((SolidBrush)Brush).Color.ToArgb() : 0);
            bw.Write(Font.Name);
            bw.Write(Font.Size);
            bw.Write(Convert.ToByte(Font.Style));
            bw.Write(ThePoints.Length);
            for (int i = 0; i < ThePoints.Length; i++) WritePoint(bw, ThePoints[i]);
            bw.Write(LinkPoints.Length);
            for (int i = 0; i < LinkPoints.Length; i++) WritePoint(bw, LinkPoints[i]);
            WritePoint(bw, CenterPoint);
            WritePoint(bw, TextOutPoint);
            WriteShapesNo(bw, ChildShapesNo);
            WriteShapesNo(bw, LinkShapesNo);
            bw.Write(UserData.GetCount());
            for (int i = 0; i < UserData.GetCount(); i++)
            {
                bw.Write(UserData.GetKeyByNo(i));
                bw.Write(UserData.GetValueByKey(UserData.GetKeyByNo(i)));
            }
            bw.Flush();
        }

        /// <summary>
        /// One child element per field, in the conventions of MyCAD.SaveToDoc: enums as numbers,
        /// bools as True/False, colours as "#rrggbb", the brush as a Brush element with a ClassName
        /// attribute and, for a solid brush, a Color child. Floats use the round-trip format. Points
        /// are Point elements with X and Y attributes under Points and LinkPoints; shape numbers are
        /// ShapeNo elements with a Value attribute; user data are Record elements with Key and
        /// Value attributes.
        /// </summary>
        public virtual void SaveToDoc(XmlDocument document, XmlElement shape)
        {
            AddTextElement(document, shape, "ShapeId", ShapeId.ToString());
            AddTextElement(document, shape, "ShapeNo", ShapeNo.ToString());
            AddTextElement(document, shape, "ParentShapeNo", ParentShapeNo.ToString());
            AddTextElement(document, shape, "LayerId", LayerId.ToString());
            AddTextElement(document, shape, "Name", Name);
            AddTextElement(document, shape, "Caption", Caption);
            AddTextElement(document, shape, "CaptionShow", CaptionShow.ToString());
            AddTextElement(document, shape, "Info", Info);
            AddTextElement(document, shape, "HotShow", HotShow.ToString());
            AddTextElement(document, shape, "Visible", Visible.ToString());
            AddTextElement(document, shape, "Lock", Lock.ToString());
            AddTextElement(document, shape, "Angle", Angle.ToString("R"));
            AddTextElement(document, shape, "Alpha", _Alpha.ToString());
            AddTextElement(document, shape, "BrushShow", _BrushShow.ToString());
            AddTextElement(document, shape, "PenColor", ColorToHtml(Pen.Color));
            AddTextElement(document, shape, "PenWidth", Pen.Width.ToString("R"));
            AddTextElement(document, shape, "PenStyle", Convert.ToByte(Pen.DashStyle).ToString());
            XmlElement brush = document.CreateElement("Brush");
            brush.SetAttribute("ClassName", Brush.ToString());
            shape.AppendChild(brush);
            if (Brush is SolidBrush)
                AddTextElement(document, brush, "Color", ColorToHtml(((SolidBrush)Brush).Color));
            AddTextElement(document, shape, "FontName", Font.Name);
            AddTextElement(document, shape, "FontSize", Font.Size.ToString("R"));
            AddTextElement(document, shape, "FontStyle", Convert.ToByte(Font.Style).ToString());
            AddPointsElement(document, shape, "Points", ThePoints);
            AddPointsElement(document, shape, "LinkPoints", LinkPoints);
            AddPointElement(document, shape, "CenterPoint", CenterPoint);
            AddPointElement(document, shape, "TextOutPoint", TextOutPoint);
            AddShapesNoElement(document, shape, "ChildShapesNo", ChildShapesNo);
            AddShapesNoElement(document, shape, "LinkShapesNo", LinkShapesNo);
            XmlElement userData = document.CreateElement("UserData");
            shape.AppendChild(userData);
            for (int i = 0; i < UserData.GetCount(); i++)
            {
                XmlElement record = document.CreateElement("Record");
                record.SetAttribute("Key", UserData.GetKeyByNo(i));
                record.SetAttribute("Value", UserData.GetValueByKey(UserData.GetKeyByNo(i)));
                userData.AppendChild(record);
            }
        }

        /// <summary>
        /// Reads the record SaveToStream writes. New Pen, Brush and Font objects are made, so an
        /// object shared with the owner is never changed.
        /// </summary>
        public virtual void LoadFromStream(Stream fileStream)
        {
            BinaryReader br = new BinaryReader(fileStream);
            ShapeId = br.ReadInt32();
            ShapeNo = br.ReadInt32();
            ParentShapeNo = br.ReadInt32();
            LayerId = br.ReadInt32();
            Name = br.ReadString();
            Caption = br.ReadString();
            Info = br.ReadString();
            CaptionShow = br.ReadBoolean();
            HotShow = br.ReadBoolean();
            Visible = br.ReadBoolean();
            Lock = br.ReadBoolean();
            Angle = br.ReadSingle();
            _Alpha = br.ReadByte();
            _BrushShow = br.ReadBoolean();
            Pen = new Pen(Color.FromArgb(br.ReadInt32()), br.ReadSingle());
            Pen.DashStyle = (DashStyle)br.ReadByte();
            // Only a solid brush is restored; for any other type the current brush is kept.
            string brushName = br.ReadString();
            int brushColor = br.ReadInt32();
            if (brushName == "System.Drawing.SolidBrush") Brush = new SolidBrush(Color.FromArgb(brushColor));
            Font = new Font(br.ReadString(), br.ReadSingle(), (FontStyle)br.ReadByte());
            ThePoints = new PointF[br.ReadInt32()];
            for (int i = 0; i < ThePoints.Length; i++) ThePoints[i] = ReadPoint(br);
            LinkPoints = new PointF[br.ReadInt32()];
            for (int i = 0; i < LinkPoints.Length; i++) LinkPoints[i] = ReadPoint(br);
            CenterPoint = ReadPoint(br);
            TextOutPoint = ReadPoint(br);
            ChildShapesNo = ReadShapesNo(br);
            LinkShapesNo = ReadShapesNo(br);
            UserData.ClearAll();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++) UserData.AddKeyAndValue(br.ReadString(), br.ReadString());
        }

        /// <summary>
        /// Reads the record SaveToVclStream writes. Strings are decoded with the given encoding
        /// (a code page name such as "gb2312") and colours are Delphi TColor values.
        /// </summary>
        public virtual void LoadFromOldStream(Stream fileStream, string encoding)
        {
            BinaryReader br = new BinaryReader(fileStream);
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding(encoding);
            ShapeId = br.ReadInt32();
            ShapeNo = br.ReadInt32();
            ParentShapeNo = br.ReadInt32();
            LayerId = br.ReadInt32();
            Name = ReadVclString(br, enc);
            Caption = ReadVclString(br, enc);
            Info = ReadVclString(br, enc);
            CaptionShow = br.ReadByte() != 0;
            HotShow = br.ReadByte() != 0;
            Visible = br.ReadByte() != 0;
            Lock = br.ReadByte() != 0;
            Angle = (float)br.ReadDouble();
            _Alpha = br.ReadByte();
            _BrushShow = br.ReadByte() != 0;
            Pen = new Pen(ColorTranslator.FromWin32(br.ReadInt32()), br.ReadInt32());
            Pen.DashStyle = (DashStyle)br.ReadByte();
            Brush = new SolidBrush(ColorTranslator.FromWin32(br.ReadInt32()));
            Font = new Font(ReadVclString(br, enc), br.ReadInt32(), (FontStyle)br.ReadByte());
            ThePoints = new PointF[br.ReadInt32()];
            for (int i = 0; i < ThePoints.Length; i++) ThePoints[i] = ReadVclPoint(br);
            LinkPoints = new PointF[br.ReadInt32()];
            for (int i = 0; i < LinkPoints.Length; i++) LinkPoints[i] = ReadVclPoint(br);
            CenterPoint = ReadVclPoint(br);
            TextOutPoint = ReadVclPoint(br);
            ChildShapesNo = ReadShapesNo(br);
            LinkShapesNo = ReadShapesNo(br);
            UserData.ClearAll();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++) UserData.AddKeyAndValue(ReadVclString(br, enc), ReadVclString(br, enc));
        }

        /// <summary>
        /// Reads the elements SaveToDoc writes, by name and in any order. A missing element keeps
        /// the current value; elements of the shape classes are skipped here.
        /// </summary>
        public virtual void LoadFromDoc(XmlNode shape)
        {
            string fontName = Font.Name;
            float fontSize = Font.Size;
            FontStyle fontStyle = Font.Style;
            Pen = (Pen)Pen.Clone();
            XmlNodeList shapeChild = shape.ChildNodes;
            for (int j = 0; j < shapeChild.Count; j++)
            {
                XmlNode node = shapeChild.Item(j);
                string text = node.InnerText;
                XmlNodeList items = node.ChildNodes;
                switch (node.Name)
                {
                    case "ShapeId":
                        ShapeId = Convert.ToInt32(text);
                        break;
                    case "ShapeNo":
                        ShapeNo = Convert.ToInt32(text);
                        break;
                    case "ParentShapeNo":
                        ParentShapeNo = Convert.ToInt32(text);
                        break;
                    case "LayerId":
                        LayerId = Convert.ToInt32(text);
                        break;
                    case "Name":
                        Name = text;
                        break;
                    case "Caption":
                        Caption = text;
                        break;
                    case "CaptionShow":
                        CaptionShow = Convert.ToBoolean(text);
                        break;
                    case "Info":
                        Info = text;
                        break;
                    case "HotShow":
                        HotShow = Convert.ToBoolean(text);
                        break;
                    case "Visible":
                        Visible = Convert.ToBoolean(text);
                        break;
                    case "Lock":
                        Lock = Convert.ToBoolean(text);
                        break;
                    case "Angle":
                        Angle = Convert.ToSingle(text);
                        break;
                    case "Alpha":
                        _Alpha = Convert.ToByte(text);
                        break;
                    case "BrushShow":
                        _BrushShow = Convert.ToBoolean(text);
                        break;
                    case "PenColor":
                        Pen.Color = ColorTranslator.FromHtml(text);
                        break;
                    case "PenWidth":
                        Pen.Width = Convert.ToSingle(text);
                        break;
                    case "PenStyle":
                        Pen.DashStyle = (DashStyle)Convert.ToByte(text);
                        break;
                    case "Brush":
                        if (node.Attributes["ClassName"].Value == "System.Drawing.SolidBrush" && node["Color"] != null)
                            Brush = new SolidBrush(ColorTranslator.FromHtml(node["Color"].InnerText));
                        break;
                    case "FontName":
                        fontName = text;
                        break;
                    case "FontSize":
                        fontSize = Convert.ToSingle(text);
                        break;
                    case "FontStyle":
                        fontStyle = (FontStyle)Convert.ToByte(text);
                        break;
                    case "Points":
                        ThePoints = ReadPoints(items);
                        break;
                    case "LinkPoints":
                        LinkPoints = ReadPoints(items);
                        break;
                    case "CenterPoint":
                        CenterPoint = ReadPoint(node);
                        break;
                    case "TextOutPoint":
                        TextOutPoint = ReadPoint(node);
                        break;
                    case "ChildShapesNo":
                        ChildShapesNo = ReadShapesNo(items);
                        break;
                    case "LinkShapesNo":
                        LinkShapesNo = ReadShapesNo(items);
                        break;
                    case "UserData":
                        UserData.ClearAll();
                        for (int i = 0; i < items.Count; i++) UserData.AddKeyAndValue(items[i].Attributes["Key"].Value, items[i].Attributes["Value"].Value);
                        break;
                }
            }
            Font = new Font(fontName, fontSize, fontStyle);
        }

        /// <summary>
        /// Helpers of the save and load methods. A VCL string is an Int32 byte count and the bytes
        /// in the system code page; a VCL point is two Doubles, a point of the current format two
        /// Singles; shape numbers are an Int32 count and the Int32s.
        /// </summary>
        private void WriteVclString(BinaryWriter bw, string text)
        {
            byte[] bytes = System.Text.Encoding.Default.GetBytes(text);
            bw.Write(bytes.Length);
            bw.Write(bytes);
        }

        private void WriteVclPoint(BinaryWriter bw, PointF aPoint)
        {
            bw.Write((double)aPoint.X);
            bw.Write((double)aPoint.Y);
        }

        private void WritePoint(BinaryWriter bw, PointF aPoint)
        {
            bw.Write(aPoint.X);
            bw.Write(aPoint.Y);
        }

        private void WriteShapesNo(BinaryWriter bw, int[] shapesNo)
        {
            bw.Write(shapesNo.Length);
            for (int i = 0; i < shapesNo.Length; i++) bw.Write(shapesNo[i]);
        }

        private string ReadVclString(BinaryReader br, System.Text.Encoding enc)
        {
            int count = br.ReadInt32();
            return enc.GetString(br.ReadBytes(count));
        }

        private PointF ReadVclPoint(BinaryReader br)
        {
            double x = br.ReadDouble();
            double y = br.ReadDouble();
            return new PointF((float)x, (float)y);
        }

        private PointF ReadPoint(BinaryReader br)
        {
            float x = br.ReadSingle();
            float y = br.ReadSingle();
            return new PointF(x, y);
        }

        private int[] ReadShapesNo(BinaryReader br)
        {
            int[] shapesNo = new int[br.ReadInt32()];
            for (int i = 0; i < shapesNo.Length; i++) shapesNo[i] = br.ReadInt32();
            return shapesNo;
        }

        /// <summary>
        /// Helpers of SaveToDoc and LoadFromDoc: a field as the text of its own element, a colour
        /// as "#rrggbb", a point as X and Y attributes, points as Point children and shape numbers
        /// as ShapeNo children with a Value attribute.
        /// </summary>
        private void AddTextElement(XmlDocument document, XmlElement parent, string name, string text)
        {
            XmlElement element = document.CreateElement(name);
            element.InnerText = text;
            parent.AppendChild(element);
        }

        private string ColorToHtml(Color aColor)
        {
            return "#" + (aColor.ToArgb() & 0xFFFFFF).ToString("x6");
        }

        private void AddPointElement(XmlDocument document, XmlElement parent, string name, PointF aPoint)
        {
            XmlElement element = document.CreateElement(name);
            element.SetAttribute("X", aPoint.X.ToString("R"));
            element.SetAttribute("Y", aPoint.Y.ToString("R"));
            parent.AppendChild(element);
        }

        private void AddPointsElement(XmlDocument document, XmlElement parent, string name, PointF[] points)
        {
            XmlElement element = document.CreateElement(name);
            parent.AppendChild(element);
            for (int i = 0; i < points.Length; i++) AddPointElement(document, element, "Point", points[i]);
        }

        private void AddShapesNoElement(XmlDocument document, XmlElement parent, string name, int[] shapesNo)
        {
            XmlElement element = document.CreateElement(name);
            parent.AppendChild(element);
            for (int i = 0; i < shapesNo.Length; i++)
            {
                XmlElement shapeNo = document.CreateElement("ShapeNo");
                shapeNo.SetAttribute("Value", shapesNo[i].ToString());
                element.AppendChild(shapeNo);
            }
        }

        private PointF ReadPoint(XmlNode node)
        {
            float x = Convert.ToSingle(node.Attributes["X"].Value);
            float y = Convert.ToSingle(node.Attributes["Y"].Value);
            return new PointF(x, y);
        }

        private PointF[] ReadPoints(XmlNodeList items)
        {
            PointF[] points = new PointF[items.Count];
            for (int i = 0; i < items.Count; i++) points[i] = ReadPoint(items[i]);
            return points;
        }

        private int[] ReadShapesNo(XmlNodeList items)
        {
            int[] shapesNo = new int[items.Count];
            for (int i = 0; i < items.Count; i++) shapesNo[i] = Convert.ToInt32(items[i].Attributes["Value"].Value);
            return shapesNo;
        }

        /// <summary>
        /// Copies all base data of aShape, with arrays, Pen, Brush, Font and user data copied, so
        /// nothing is shared with aShape. Owner and SelectedHotId are not copied.
        /// </summary>
        public virtual void Assign(MyShape aShape)
        {
            AssignWithoutRelation(aShape);
            ParentShapeNo = aShape.ParentShapeNo;
            ChildShapesNo = (int[])aShape.ChildShapesNo.Clone();
            LinkShapesNo = (int[])aShape.LinkShapesNo.Clone();
        }

        /// <summary>
        /// As Assign but keeps this shape's parent, children and links, and copies only the base
        /// data; undo uses it to put back a changed shape's geometry and look.
        /// </summary>
        public void AssignWithoutRelation(MyShape aShape)
        {
            ShapeId = aShape.ShapeId;
            ShapeNo = aShape.ShapeNo;
            LayerId = aShape.LayerId;
            Name = aShape.Name;
            Caption = aShape.Caption;
            CaptionShow = aShape.CaptionShow;
            Info = aShape.Info;
            HotShow = aShape.HotShow;
            Visible = aShape.Visible;
            Lock = aShape.Lock;
            Angle = aShape.Angle;
            _Alpha = aShape._Alpha;
            _BrushShow = aShape._BrushShow;
            Pen = (Pen)aShape.Pen.Clone();
            Brush = (Brush)aShape.Brush.Clone();
            Font = (Font)aShape.Font.Clone();
            ThePoints = (PointF[])aShape.ThePoints.Clone();
            LinkPoints = (PointF[])aShape.LinkPoints.Clone();
            CenterPoint = aShape.CenterPoint;
            TextOutPoint = aShape.TextOutPoint;
            UserData.Assign(aShape.UserData);
        }
    }
}
