/*
 * Keeps a chain of cubic Bézier segments as one point list. The first segment takes four points
 * and each later one adds three, so anchors sit at indices 0, 3, 6 and so on, with two control
 * points between each pair. AddPointByMouse turns the end anchor of each finished segment into the
 * midpoint of its neighbours, and IsDrawingFinished trims and pads the list to a length of 3k+1.
 * Draw and IsClickedMe build a GDI+ path from the zoomed points, while Drawing, Dragging, Rotating
 * and Sizing draw previews through PolyBezier on a device context. InWhichHot stores
 * SelectedHotId, which Sizing and SizeChangeValue read to decide which neighbouring points move
 * with the handle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics;

public class MyPolyBezier : MyShape
{
    private PointF LineCenterPoint(PointF fromP, PointF toP)
    {
        return new PointF
        {
            X = fromP.X + (toP.X-fromP.X)/2,
            Y = fromP.Y + (toP.Y-fromP.Y)/2,
        };
    }

    /// <summary>
    /// Integer halving truncates, so going from (1,1) to (4,4) gives (2,2), not (2.5,2.5).
    /// </summary>
    private Point LineCenterPoint(Point fromP, Point toP)
    {
        return new Point
        {
            X = fromP.X + (toP.X-fromP.X)/2,
            Y = fromP.Y + (toP.Y-fromP.Y)/2,
        };
    }

    public MyPolyBezier(MyCAD AOwner) : base(AOwner)
    {
    }

    public override void Dispose()
    {
        base.Dispose();
    }


    public override void Draw(Graphics grp)
    {
        var aPointArr = new Point[0];

        aPointArr = (Point[])Redim(aPointArr, GetPointsCount());
        // Rounds each zoomed point to a whole pixel for the path.
        for (var i = 0; i < GetPointsCount(); i++) aPointArr[i] = Point.Round(GetPointInZoom(i));

        var path = new GraphicsPath();
        // AddBeziers reads the first four points as one curve and each further three as the next,
        // each curve starting at the previous end point.
        path.AddBeziers(aPointArr);
        // The pen is cloned so that _Alpha changes only this copy, which is disposed below, and
        // the shape's own Pen keeps its color.
        var tPen = (Pen)Pen.Clone();
        tPen.Color = Color.FromArgb(_Alpha, tPen.Color);

        grp.SmoothingMode = SmoothingMode.AntiAlias;
        grp.DrawPath(tPen, path);

        tPen.Dispose();
        path.Dispose();
        aPointArr = (Point[])Redim(aPointArr, 0L);
    }

    public override bool IsDrawingFinished(MouseButtons mb, Point msMovePt)
    {
        var ok = false;

        // Two equal last points, compared in zoomed coordinates, end the input, but only once at
        // least four points exist.
        if (GetPointsCount() >= 4 &&
            GetPointInZoom(GetPointsCount() - 2).X == GetPointInZoom(GetPointsCount() - 1).X &&
            GetPointInZoom(GetPointsCount() - 2).Y == GetPointInZoom(GetPointsCount() - 1).Y)
        {
            // Drops the duplicate. If only three points remain, no case sets ok, so false is
            // returned with the list already one point shorter.
            ThePoints = (PointF[])Redim(ThePoints, ThePoints.Length - 1);

            var n = GetPointsCount();
            switch (n)
            {
                case 4:
                    ok = true;
                    break;
                default:
                {
                    if (n > 4)
                    {
                        // Pads with the mouse point until the count is 3k+1. For example, n=5
                        // gives rem 1 and adds two points to reach 7, n=6 gives rem 2 and adds
                        // one, and n=7 gives rem 0 and adds none.
                        var rem = (n - 1) % 3;
                        if (rem != 0)
                            for (var j = rem; j < 3; j++)
                                AddPoint(msMovePt);

                        ok = true;
                    }

                    break;
                }
            }
        }

        return ok;
    }

    public override void Drawing(IntPtr hdc, Point fromPt, Point toPt)
    {
        var aPointArr = new Point[0];
        var count = GetPointsCount();
        // Sizes the preview for the placed points plus the segment in progress. For example, count
        // 5 gives nBezier 1/3+1 = 1 and countArr 7, so indices 5 and 6 take toPt, and count 7
        // gives nBezier 2 and countArr 10.
        var nBezier = (count - 4) / 3 + 1;
        var countArr = 4 + nBezier * 3;

        aPointArr = (Point[])Redim(aPointArr, countArr);

        int i;
        for (i = 0; i < count; i++)
        {
            aPointArr[i].X = Convert.ToInt32(GetPointInZoom(i).X);
            aPointArr[i].Y = Convert.ToInt32(GetPointInZoom(i).Y);
        }

        // Every slot past the placed points is set to toPt, so the unfinished segment bends toward
        // it.
        for (i = count; i < countArr; i++)
        {
            aPointArr[i].X = toPt.X;
            aPointArr[i].Y = toPt.Y;
        }

        PolyBezier(hdc, aPointArr, aPointArr.Length);

        aPointArr = (Point[])Redim(aPointArr, 0L);
    }

    public override void AddPointByMouse(Point aPoint)
    {
        AddPoint(aPoint);
        var n = GetPointsCount();

        // True at counts 4, 7, 10 and so on, when a segment's end anchor has just been placed.
        if (n == 4 || n > 4 && (n - 4) % 3 == 0)
        {
            // The preview is drawn in SetDragResizeRotateMode once before the points change and
            // again after them at 137, each time on a context taken from Owner.g and released
            // right away.
            var hdc1 = Owner.g.GetHdc();
            SetDragResizeRotateMode(hdc1);
            Drawing(hdc1, new Point(0, 0), aPoint);
            Owner.g.ReleaseHdc(hdc1);

            // Appends a copy of the point just placed, then moves index n-1 to the midpoint
            // between it and the control before it. With P0..P3, P3 becomes mid(P2, P3) and the
            // old P3 becomes P4, so P2, P3 and P4 lie on one line and the next segment joins
            // smoothly.
            AddPoint(GetPointInZoom(n - 1));
            SetPoint(n - 1, LineCenterPoint(GetPoint(n - 2), GetPoint(n - 1)));

            var hdc2 = Owner.g.GetHdc();
            SetDragResizeRotateMode(hdc2);
            Drawing(hdc2, new Point(0, 0), aPoint);
            Owner.g.ReleaseHdc(hdc2);
        }
    }

    public override void DrawHot(Graphics grp)
    {
        if (Owner.HotShow)
        {
            // A square marks every point.
            for (var i = 0; i < GetPointsCount(); i++) Owner.DrawSquare(grp, this, GetPointInZoom(i));

            if (GetPointsCount() > 4)
            {
                // Joins the two controls on either side of each interior anchor. For 10 points,
                // i=2 draws 2 to 4 and i=5 draws 5 to 7, then i=8 is not below 8 and the loop
                // stops.
                var i = 2;
                while (i < GetPointsCount() - 2)
                {
                    grp.DrawLine(Pens.Gray, GetPointInZoom(i), GetPointInZoom(i + 2));
                    i += 3;
                }
            }

            Owner.DrawDiamond(grp, this, ZoomedValuePt(TextOutPoint), false);
        }
    }

    public override bool IsClickedMe(Point aPoint)
    {
        var ok = false;
        var aPoints = new Point[0];
        PointF[] pPoints = new PointF[0];

        aPoints = (Point[])Redim(aPoints, GetPointsCount());

        for (var i = 0; i < GetPointsCount(); i++) aPoints[i] = Point.Round(GetPointInZoom(i));

        var gp = new GraphicsPath();
        gp.AddBeziers(aPoints);
        // Flatten replaces the curves with straight pieces, so PathPoints becomes a polyline along
        // the curve.
        gp.Flatten();
        var n = gp.PathPoints.Length;

        pPoints = (PointF[])Redim(pPoints, n);

        for (var i = 0; i < n; i++) pPoints[i] = gp.PathPoints[i];

        // Only vertices are tested, not the spans between them, so a click counts when it lies
        // within 10 pixels of some vertex.
        for (var i = 0; i < n; i++)
        {
            if (GetLengthInPixel(aPoint, pPoints[i]) < 10)
            {
                ok = true;
                break;
            }
        }

        pPoints = (PointF[])Redim(pPoints, 0L);

        gp.Dispose();
        aPoints = (Point[])Redim(aPoints, 0L);

        return ok;
    }

    public override void Dragging(IntPtr hdc, Point fromPt, Point toPt)
    {
        var aPointArr = new Point[0];


        aPointArr = (Point[])Redim(aPointArr, GetPointsCount());
        for (var i = 0; i < GetPointsCount(); i++)
        {
            // Shifts every point by the mouse offset for the preview, leaving the stored points
            // unchanged.
            aPointArr[i].X = Convert.ToInt32(GetPointInZoom(i).X + toPt.X - fromPt.X);
            aPointArr[i].Y = Convert.ToInt32(GetPointInZoom(i).Y + toPt.Y - fromPt.Y);
        }

        PolyBezier(hdc, aPointArr, aPointArr.Length);
        aPointArr = (Point[])Redim(aPointArr, 0L);
    }

    public override void Rotating(IntPtr hdc, PointF centerPt, float angle)
    {
        var aPointArr = new Point[0];

        aPointArr = (Point[])Redim(aPointArr, GetPointsCount());
        // Rotates each zoomed point about centerPt, for the preview only.
        for (var i = 0; i < GetPointsCount(); i++) aPointArr[i] = Point.Round(RotateAPoint(GetPointInZoom(i), centerPt, angle));

        PolyBezier(hdc, aPointArr, aPointArr.Length);

        aPointArr = (Point[])Redim(aPointArr, 0L);
    }

    public override int InWhichHot(Point aPoint)
    {
        SelectedHotId = -1;
        // There is no break, so where hot squares overlap the highest index wins, and -1 stays if
        // none contains the point.
        for (var i = 0; i < GetPointsCount(); i++)
        {
            // The hot area is a square of side 2 * HotSize centred on the point.
            var r = new Rectangle(Convert.ToInt32(GetPointInZoom(i).X - Owner.HotSize),
                Convert.ToInt32(GetPointInZoom(i).Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
            if (r.Contains(aPoint)) SelectedHotId = i;
        }

        return SelectedHotId;
    }

    public override void Sizing(IntPtr hdc, Point fromPt, Point toPt)
    {
        var aPointArr = new PointF[0];

        aPointArr = (PointF[])Redim(aPointArr, GetPointsCount());
        for (var i = 0; i < GetPointsCount(); i++) aPointArr[i] = GetPointInZoom(i);

        int dx = 0, dy = 0;
        GetDxDy(fromPt, toPt, ref dx, ref dy);

        var j = SelectedHotId;
        // Interior handles are 2 through count-3. For count 7 that is 2, 3 and 4, and handles 0,
        // 1, 5 and 6 take the else branch.
        if (j >= 2 && j < GetPointsCount() - 2)
        {
            // This handle is the control just before anchor j+1. The opposite control j+2 is
            // turned about that anchor by the angle GetRotatedAngle returns for the mouse move, so
            // the two controls keep their line through the anchor.
            if (j % 3 == 2)
            {
                aPointArr[j].X = aPointArr[j].X + dx;
                aPointArr[j].Y = aPointArr[j].Y + dy;
                var angle = GetRotatedAngle(fromPt, toPt, aPointArr[j + 1]);
                aPointArr[j + 2] = RotateAPoint(aPointArr[j + 2], aPointArr[j + 1], angle);
                // Draws the handle line from the moved control to its partner as part of the
                // preview.
                MoveToEx(hdc, Convert.ToInt32(aPointArr[j].X), Convert.ToInt32(aPointArr[j].Y), 0);
                LineTo(hdc, Convert.ToInt32(aPointArr[j + 2].X), Convert.ToInt32(aPointArr[j + 2].Y));
            }

            // This is the mirror case, a control just after anchor j-1 whose partner is j-2.
            if (j % 3 == 1)
            {
                aPointArr[j].X = aPointArr[j].X + dx;
                aPointArr[j].Y = aPointArr[j].Y + dy;
                var angle = GetRotatedAngle(fromPt, toPt, aPointArr[j - 1]);
                aPointArr[j - 2] = RotateAPoint(aPointArr[j - 2], aPointArr[j - 1], angle);
                MoveToEx(hdc, Convert.ToInt32(aPointArr[j].X), Convert.ToInt32(aPointArr[j].Y), 0);
                LineTo(hdc, Convert.ToInt32(aPointArr[j - 2].X), Convert.ToInt32(aPointArr[j - 2].Y));
            }

            // This handle is an anchor, so both neighbouring controls move by the same offset and
            // the tangents keep their direction.
            if (j % 3 == 0)
            {
                aPointArr[j].X = aPointArr[j].X + dx;
                aPointArr[j].Y = aPointArr[j].Y + dy;
                aPointArr[j - 1].X = aPointArr[j - 1].X + dx;
                aPointArr[j - 1].Y = aPointArr[j - 1].Y + dy;
                aPointArr[j + 1].X = aPointArr[j + 1].X + dx;
                aPointArr[j + 1].Y = aPointArr[j + 1].Y + dy;
                MoveToEx(hdc, Convert.ToInt32(aPointArr[j - 1].X), Convert.ToInt32(aPointArr[j - 1].Y), 0);
                LineTo(hdc, Convert.ToInt32(aPointArr[j + 1].X), Convert.ToInt32(aPointArr[j + 1].Y));
            }
        }
        else
        {
            // End anchors and their first controls have no partner, so the point moves alone.
            aPointArr[j].X = aPointArr[j].X + dx;
            aPointArr[j].Y = aPointArr[j].Y + dy;
        }


        Point[] bArr = new Point[0];
        bArr = (Point[])Redim(bArr, GetPointsCount());
        for (var i = 0; i < GetPointsCount(); i++) bArr[i] = Point.Round(aPointArr[i]);

        PolyBezier(hdc, bArr, bArr.Length);
        bArr = (Point[])Redim(bArr, 0L);
        aPointArr = (PointF[])Redim(aPointArr, 0L);
    }

    /// <summary>
    /// Makes the same moves as Sizing, with the offset taken as dPoint minus oPoint, and writes
    /// only the changed indices back through SetPointInZoom.
    /// </summary>
    public override void SizeChangeValue(PointF oPoint, PointF dPoint)
    {
        var aPointArr = new PointF[0];

        aPointArr = (PointF[])Redim(aPointArr, GetPointsCount());
        for (var i = 0; i < GetPointsCount(); i++) aPointArr[i] = GetPointInZoom(i);

        var j = SelectedHotId;
        if (j >= 2 && j < GetPointsCount() - 2)
        {
            if (j % 3 == 2)
            {
                aPointArr[j].X = aPointArr[j].X + dPoint.X - oPoint.X;
                aPointArr[j].Y = aPointArr[j].Y + dPoint.Y - oPoint.Y;
                var angle = GetRotatedAngle(oPoint, dPoint, aPointArr[j + 1]);
                aPointArr[j + 2] = RotateAPoint(aPointArr[j + 2], aPointArr[j + 1], angle);
                SetPointInZoom(j, aPointArr[j]);
                SetPointInZoom(j + 2, aPointArr[j + 2]);
            }

            if (j % 3 == 1)
            {
                aPointArr[j].X = aPointArr[j].X + dPoint.X - oPoint.X;
                aPointArr[j].Y = aPointArr[j].Y + dPoint.Y - oPoint.Y;
                var angle = GetRotatedAngle(oPoint, dPoint, aPointArr[j - 1]);
                aPointArr[j - 2] = RotateAPoint(aPointArr[j - 2], aPointArr[j - 1], angle);
                SetPointInZoom(j, aPointArr[j]);
                SetPointInZoom(j - 2, aPointArr[j - 2]);
            }

            if (j % 3 == 0)
            {
                aPointArr[j].X = aPointArr[j].X + dPoint.X - oPoint.X;
                aPointArr[j].Y = aPointArr[j].Y + dPoint.Y - oPoint.Y;
                aPointArr[j - 1].X = aPointArr[j - 1].X + dPoint.X - oPoint.X;
                aPointArr[j - 1].Y = aPointArr[j - 1].Y + dPoint.Y - oPoint.Y;
                aPointArr[j + 1].X = aPointArr[j + 1].X + dPoint.X - oPoint.X;
                aPointArr[j + 1].Y = aPointArr[j + 1].Y + dPoint.Y - oPoint.Y;
                SetPointInZoom(j + 1, aPointArr[j + 1]);
                SetPointInZoom(j - 1, aPointArr[j - 1]);
                SetPointInZoom(j, aPointArr[j]);
            }
        }
        else
        {
            aPointArr[j].X = aPointArr[j].X + dPoint.X - oPoint.X;
            aPointArr[j].Y = aPointArr[j].Y + dPoint.Y - oPoint.Y;
            SetPointInZoom(j, aPointArr[j]);
        }

        aPointArr = (PointF[])Redim(aPointArr, 0L);
        // CenterPoint is recomputed after the points change, so it follows the edited shape.
        CenterPoint = ComputeCenterPoint();
    }
}
