/*
 * Draws a freehand stroke as a polyline with round joins and caps. Its hot outline, hit area and
 * drag preview all use the stroke's zoomed bounding rectangle, which the owner returns for a
 * one-element shape array. A stroke counts as finished once it holds two or more points. Drawing
 * works on a clone of Pen with the shape's alpha applied, so the shared pen is left unchanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Pelvivel.UltraGraphics;

namespace Pelvivel.UltraGraphics
{
    public class MyFreeLine : MyPolyLine
    {
        public MyFreeLine(MyCAD AOwner)
            : base(AOwner)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Ignores mb and msMovePt. Two or more collected points end drawing, so with three points
        /// this still returns true where MyLine's exact test would not.
        /// </summary>
        public override bool IsDrawingFinished(MouseButtons mb, Point msMovePt)
        {
            return GetPointsCount() >= 2;
        }

        public override void DrawHot(Graphics grp)
        {
            MyShape[] MyShapes = new MyShape[1];
            MyShapes[0] = this;
            Rectangle bounds = Owner.GetShapesRectangleInZoom(MyShapes);

            if (Owner.HotShow)
            {
                grp.DrawRectangle(System.Drawing.Pens.Red, bounds);
            }
        }

        public override bool IsClickedMe(Point aPoint)
        {
            bool result = false;
            MyShape[] MyShapes = new MyShape[1];
            MyShapes[0] = this;
            // A click anywhere inside the bounding box counts, even one far from the stroke
            // itself.
            if (Owner.GetShapesRectangleInZoom(MyShapes).Contains(aPoint))
            {
                result = true;
            }
            return result;
        }
        public override void Dragging(IntPtr hdc, Point fromPt, Point toPt)
        {
            int dx = 0;
            int dy = 0;
            Point[] pt = new Point[0];
            GetDxDy(fromPt, toPt, ref dx, ref dy);
            pt = (Point[])Redim(pt, 4);
            MyShape[] MyShapes = new MyShape[1];
            MyShapes[0] = this;
            Rectangle r = Owner.GetShapesRectangleInZoom(MyShapes);
            // Corners run clockwise from top-left: r at (10,20) sized 30 by 40 gives (10,20),
            // (40,20), (40,60), (10,60). Each corner is then shifted by dx and dy, and the outline
            // is joined back to the first corner.
            pt[0].X = r.Left; pt[0].Y = r.Top;
            pt[1].X = r.Left + r.Width; pt[1].Y = r.Top;
            pt[2].X = r.Left + r.Width; pt[2].Y = r.Top + r.Height;
            pt[3].X = r.Left; pt[3].Y = r.Top + r.Height;
            for (int i = 0; i < 4; i++)
            {
                pt[i].X = pt[i].X + dx;
                pt[i].Y = pt[i].Y + dy;
            }
            MoveToEx(hdc, pt[0].X, pt[0].Y, 0);
            LineTo(hdc, pt[1].X, pt[1].Y);
            LineTo(hdc, pt[2].X, pt[2].Y);
            LineTo(hdc, pt[3].X, pt[3].Y);
            LineTo(hdc, pt[0].X, pt[0].Y);
            pt = (Point[])Redim(pt, 0);
        }

        public override void Draw(Graphics grp)
        {
            Pen myPen = (Pen)Pen.Clone();
            myPen.Color = System.Drawing.Color.FromArgb(_Alpha, myPen.Color);
            myPen.LineJoin = LineJoin.Round;
            myPen.StartCap = LineCap.Round;
            myPen.EndCap = LineCap.Round;

            Point[] pt = new Point[0];
            pt = (Point[])Redim(pt, GetPointsCount());
            for (int i = 0; i < GetPointsCount(); i++) pt[i] = Point.Round(GetPointInZoom(i));

            // Graphics.DrawLines needs at least two points, the same count IsDrawingFinished waits
            // for.
            grp.DrawLines(myPen, pt);
            DrawInfo(grp);
            myPen.Dispose();
        }
    }
}
