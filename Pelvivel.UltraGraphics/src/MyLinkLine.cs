/*
 * Implements a connector line on the owner's CAD canvas whose two ends can each be attached to a
 * numbered link point of another shape, or left free (shape number and point id both -1).
 * Attaching an end through CreateSrcLink or CreateDestLink calls Owner.AddLinklineShape and
 * re-routes the line through Owner.GetPath. The line is drawn either as a free polyline or as a
 * horizontal/vertical route. Before each draw, MergePoints removes duplicate points and nearly
 * straight bends, and when the owner's CrossLine is on, horizontal segments hop over vertical
 * segments of other link lines. Editing uses hot ids, where 0..count-1 are points and count+i is
 * the midpoint of segment i: InWhichHot sets SelectedHotId, Sizing previews a drag with GDI calls,
 * and SizeChangeValue commits it. The attachment fields are written after the base shape data and
 * read back in the same order.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace Pelvivel.UltraGraphics
{
    /// <summary>
    /// Reuses MyLine's point list (ThePoints), its zoom conversions and its Owner, and adds
    /// attachment state for both ends plus a draw style that decides between free and orthogonal
    /// editing.
    /// </summary>
    public class MyLinkLine : MyLine
    {
        public MyLinkLine(MyCAD AOwner)
            : base(AOwner) 
        {
            // Writes the backing field instead of the property, so the setter's style conversion
            // and re-routing do not run while the line is still being constructed.
            this._LinklineDrawStyle = Owner.LinklineDrawStyle;
        }
        public override void Dispose()
        {
            base.Dispose();
        }
        public override void Assign(MyShape aShape)
        {
            // The base copies the shared shape data first, so the property assignments below act
            // on points already copied from aShape.
            base.Assign(aShape);
            // Self-assignment is skipped. aShape must be a MyLinkLine, because each "as" cast
            // below yields null for any other shape and the member access would then throw.
            if (this != aShape)
            {
                EndSpNo = (aShape as MyLinkLine).EndSpNo;
                EndSpPtId = (aShape as MyLinkLine).EndSpPtId;
                StartSpNo = (aShape as MyLinkLine).StartSpNo;
                StartSpPtId = (aShape as MyLinkLine).StartSpPtId;
                // Goes through the property setter, so if the two styles differ, the
                // Free/HorizontalVertical conversion runs on the copied points.
                LinklineDrawStyle = (aShape as MyLinkLine).LinklineDrawStyle;
            }
        }
        /// <summary>This function create a dest link</summary>
        public bool CreateDestLink(int aShapeId, int aShapeLinkPtId)
        {
            // Returns true only when the end was attached and re-routed. An invalid link point id
            // returns false and leaves everything unchanged.
            bool result = false;
            try
            {
                // The caller passes a shape id, but the link is stored by the shape's ShapeNo,
                // which is the index used later into Owner.MyShapes.
                MyShape aShape = Owner.GetShapeById(aShapeId);
                if (aShapeLinkPtId >= 0 && aShapeLinkPtId < aShape.GetLinkPointsCount())
                {
                    // An existing end attachment is unregistered from its old shape first, so the
                    // old shape no longer lists this line once the new end is set.
                    if (this._EndSpNo > -1) Owner.RemoveLinklineShape(Owner.GetShapeByNo(this._EndSpNo), this.ShapeNo);
                    this._EndSpNo = aShape.ShapeNo;
                    this._EndSpPtId = aShapeLinkPtId;
                    Owner.AddLinklineShape(aShape, this.ShapeNo);
                    // GetPath needs a device context from the owner's Graphics. The handle is
                    // released right after, because the Graphics object cannot be used for drawing
                    // while the HDC is held.
                    IntPtr hdc = Owner.g.GetHdc();
                    // The route runs from the current start, which is a linked shape or the free
                    // first point, to the new end link point converted to zoomed coordinates.
                    // GetPath receives the line by ref and rewrites its points.
                    MyLinkLine aLine = this; Owner.GetPath(hdc, ref aLine, GetStartShape(), GetStartPoint(), aShape, aShape.ZoomedValuePt(aShape.LinkPoints[aShapeLinkPtId]), MyCAD.MyDirection.None);
                    Owner.g.ReleaseHdc(hdc);
                    result = true;
                    // Triggers a repaint so the re-routed line is drawn.
                    Owner.Invalidate();
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
        /// <summary>This function create a source link</summary>
        public bool CreateSrcLink(int aShapeId, int aShapeLinkPtId)
        {
            // Mirrors CreateDestLink for the start end. The existing end (shape or free last
            // point) stays fixed, and the route is rebuilt from the new start link point.
            bool result = false;
            try
            {
                MyShape aShape = Owner.GetShapeById(aShapeId);
                if (aShapeLinkPtId >= 0 && aShapeLinkPtId < aShape.GetLinkPointsCount())
                {
                    if (this._StartSpNo > -1) Owner.RemoveLinklineShape(Owner.GetShapeByNo(this._StartSpNo), this.ShapeNo);
                    this._StartSpNo = aShape.ShapeNo;
                    this._StartSpPtId = aShapeLinkPtId;
                    Owner.AddLinklineShape(aShape, this.ShapeNo);
                    IntPtr hdc = Owner.g.GetHdc();
                    MyLinkLine aLine = this; Owner.GetPath(hdc, ref aLine, aShape, aShape.ZoomedValuePt(aShape.LinkPoints[aShapeLinkPtId]), GetEndShape(), GetEndPoint(), MyCAD.MyDirection.None);
                    Owner.g.ReleaseHdc(hdc);
                    result = true;
                    Owner.Invalidate();
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
        /// <summary>This function remove the dest link</summary>
        public void RemoveDestLink()
        {
            // Only resets the end fields to -1 (free). The point list, the drawing and the owner's
            // link registration are not touched here.
            this._EndSpNo = -1;
            this._EndSpPtId = -1;
        }
        /// <summary>This function remove the source link</summary>
        public void RemoveSrcLink()
        {
            // Only resets the start fields to -1, with the same limits as RemoveDestLink.
            this._StartSpNo = -1;
            this._StartSpPtId = -1;
        }
        /// <summary>This function remove all the link</summary>
        public void RemoveAllLink()
        {
            RemoveDestLink();
            RemoveSrcLink();
        }
        public PointF GetEndPoint()
        {
            PointF result;
            // A free end falls back to the last stored point. A linked end asks the attached
            // shape, looked up by shape number, for its link point in zoomed coordinates, so the
            // result follows that shape when it moves.
            if (_EndSpNo == -1) result = GetPointInZoom(GetPointsCount() - 1); else result = Owner.MyShapes[_EndSpNo].GetLinkPointInZoom(_EndSpPtId);
            return result;
        }
        public MyShape GetEndShape()
        {
            MyShape result;
            // Returns null for a free end. Callers such as Drawing and GetPath use null to mean
            // "route to a bare point".
            if (_EndSpNo == -1) result = null; else result = Owner.MyShapes[_EndSpNo];
            return result;
        }
        public PointF GetStartPoint()
        {
            PointF result;
            // Same rule as GetEndPoint, applied to the first point and the start attachment.
            if (_StartSpNo == -1) result = GetPointInZoom(0); else result = Owner.MyShapes[_StartSpNo].GetLinkPointInZoom(_StartSpPtId);
            return result;
        }
        public MyShape GetStartShape()
        {
            MyShape result;
            if (_StartSpNo == -1) result = null; else result = Owner.MyShapes[_StartSpNo];
            return result;
        }
        public override bool IsDrawingFinished(MouseButtons mb, Point msMovePt)
        {
            // Creation is complete once two points exist, whichever mouse button or position is
            // reported.
            return GetPointsCount() >= 2;
        }
        public override void Draw(Graphics grp)
        {
            int index;
            PointF[] centerPts = new PointF[0];
            PointF startPt = new PointF(0, 0);
            PointF endPt = new PointF(0, 0);
            PointF drawnToPt;
            PointF P1, P2, P3;
            PointF APt = new PointF(0, 0);
            // A clone of the shape's pen is used so that applying the alpha does not change the
            // shared Pen. The clone is disposed at the end of Draw.
            Pen TempPen = (Pen)(Pen).Clone();
            TempPen.Color = Color.FromArgb(_Alpha, TempPen.Color);
            // Drawing first normalises the stored route, so ThePoints can change as a side effect
            // of every repaint.
            MergePoints();
            // The plain polyline is used when crossings are switched off or the line is free-form.
            // Hops are only drawn for orthogonal link lines.
            if (!Owner.CrossLine || LinklineDrawStyle == MyLinklineDrawStyle.Free)
            {
                for (index = 0; index < GetPointsCount() - 1; index++) grp.DrawLine(TempPen, GetPointInZoom(index), GetPointInZoom(index + 1));
            }
            else
            {
                for (index = 0; index < GetPointsCount() - 1; index++)
                {
                    // GetCrossPt returns false for segments it does not treat as horizontal, and
                    // for horizontal segments with no crossing. Both cases go to the plain
                    // DrawLine in the else branch.
                    if (GetCrossPt(ref centerPts, this, GetPointInZoom(index), GetPointInZoom(index + 1)))
                    {
                        // The endpoints are ordered left to right, so the hop loop can walk the
                        // segment with increasing X whichever way the segment was stored.
                        if (GetPointInZoom(index).X > GetPointInZoom(index + 1).X)  
                        {
                            startPt = GetPointInZoom(index + 1);
                            endPt = GetPointInZoom(index);
                        }
                        else 
                        {
                            startPt = GetPointInZoom(index);
                            endPt = GetPointInZoom(index + 1);
                        }
                        drawnToPt = startPt;
                        // Crossings come out in ascending X order. drawnToPt marks how far the
                        // segment has been drawn so far.
                        while (PopSmallestCrossPt(ref centerPts, ref APt))
                        {
                            // The gap around a crossing is R*Zoom rounded, on each side. With R =
                            // 8 and Zoom 1, a crossing at X = 100 leaves a gap from 92 to 108.
                            // Both gap ends take the Y of the part already drawn.
                            P1 = new PointF(Convert.ToSingle(APt.X - Math.Round(R * Owner.Zoom)), drawnToPt.Y);  
                            P2 = new PointF(Convert.ToSingle(APt.X + Math.Round(R * Owner.Zoom)), drawnToPt.Y);  
                            // A hop is drawn only if the whole gap lies past what is already drawn
                            // and before the segment end. A crossing too close to an end or to the
                            // previous hop is passed by with a straight line.
                            if (endPt.X > P2.X && P1.X > drawnToPt.X)
                            {
                                grp.DrawLine(TempPen, drawnToPt, P1);
                                DrawHalfCircle(grp, APt, TempPen);
                                drawnToPt = P2;
                            }
                        }
                        // Draws the rest of the segment after the last hop, or the whole segment
                        // if no hop fit.
                        grp.DrawLine(TempPen, drawnToPt, endPt);
                    }
                    else
                        grp.DrawLine(TempPen, GetPointInZoom(index), GetPointInZoom(index + 1));
                }
            }
            // Right puts the arrowhead at the first point, aiming from point 1. Left puts it at
            // the last point, aiming from the next-to-last. Double draws both.
            switch (ArrowStyle)
            {
                case MyArrowStyle.Double:
                    DrawTriangle(grp, GetPointInZoom(GetPointsCount() - 1), GetPointInZoom(GetPointsCount() - 2), TempPen);
                    DrawTriangle(grp, GetPointInZoom(0), GetPointInZoom(1), TempPen);
                    break;
                case MyArrowStyle.Right:
                    DrawTriangle(grp, GetPointInZoom(0), GetPointInZoom(1), TempPen);
                    break;
                case MyArrowStyle.None:
                    break;
                case MyArrowStyle.Left:
                    DrawTriangle(grp, GetPointInZoom(GetPointsCount() - 1), GetPointInZoom(GetPointsCount() - 2), TempPen);
                    break;
            }

            DrawInfo(grp);
            TempPen.Dispose();
        }
        public override void Drawing(IntPtr hdc, Point fromPt, Point toPt)
        {
            MyShape startShape, endShape;
            PointF p1, p2;
            MyLinkLine aLine = this;
            startShape = GetStartShape();
            if (startShape == null) { p1 = (PointF)fromPt; } else p1 = GetStartPoint();
            endShape = GetEndShape();
            if (endShape == null) { p2 = (PointF)toPt; } else p2 = GetEndPoint();
            // In HorizontalVertical style, the preview is routed by Owner.GetPath. Otherwise a
            // single straight GDI line is drawn, with coordinates rounded to integers.
            if (_LinklineDrawStyle == MyLinklineDrawStyle.HorizontalVertical) 
            { Owner.GetPath(hdc, ref aLine, startShape, p1, endShape, p2, MyCAD.MyDirection.None); } 
            else 
            { MoveToEx(hdc, Convert.ToInt32(p1.X), Convert.ToInt32(p1.Y), 0); LineTo(hdc, Convert.ToInt32(p2.X), Convert.ToInt32(p2.Y)); }
        }
        public override int InWhichHot(Point aPoint)
        {
            // Returns -1 in rotate-selecting mode without touching SelectedHotId. Otherwise it
            // returns and stores the hot id found, which Sizing and SizeChangeValue read later.
            int result = -1;
            int i;
            PointF p = new PointF(0, 0);
            if (Owner.DrawType == MyDrawType.RotateSelecting) 
                return result;
            else
            {
                SelectedHotId = -1;
                // Each point has a square hit box of 2*HotSize centred on it. If boxes overlap,
                // the last matching point wins.
                for (i = 0; i < GetPointsCount(); i++)
                {
                    Rectangle r = new Rectangle(Convert.ToInt32(GetPointInZoom(i).X - Owner.HotSize), Convert.ToInt32(GetPointInZoom(i).Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
                    if (r.Contains(aPoint)) SelectedHotId = i;
                }
                // Segment midpoints are checked after the points and use ids offset by the point
                // count. With 3 points, a click on the middle of segment 1 gives 3+1 = 4, and a
                // midpoint hit overrides an overlapping point hit.
                for (i = 0; i < GetPointsCount() - 1; i++)
                {
                    p.X = GetPointInZoom(i).X + (GetPointInZoom(i + 1).X - GetPointInZoom(i).X) / 2;
                    p.Y = GetPointInZoom(i).Y + (GetPointInZoom(i + 1).Y - GetPointInZoom(i).Y) / 2;
                    Rectangle r = new Rectangle(Convert.ToInt32(p.X - Owner.HotSize), Convert.ToInt32(p.Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
                    if (r.Contains(aPoint)) SelectedHotId = GetPointsCount() + i;
                }
                result = SelectedHotId;
                return result;
            }
        }
        public override void DrawHot(Graphics grp)
        {
            int index;
            PointF p = new PointF(0, 0);
            // Free lines show a square handle on every point. Orthogonal lines show diamonds at
            // inner corners, squares at segment midpoints and squares at both ends, matching the
            // hot ids that InWhichHot reports.
            if (_LinklineDrawStyle == MyLinklineDrawStyle.Free)
            {
                for (index = 0; index < GetPointsCount(); index++)
                    { 
                    DrawStartEnd(grp, GetPointInZoom(index));
                }
            }
            else
            {
                for (index = 0; index < GetPointsCount(); index++)
                {
                    if (index > 0 && index < GetPointsCount() - 1) DrawCorner(grp, GetPointInZoom(index));
                    if (index >= 0 && index < GetPointsCount() - 1)
                    {
                        p.X = GetPointInZoom(index).X + (GetPointInZoom(index + 1).X - GetPointInZoom(index).X) / 2;
                        p.Y = GetPointInZoom(index).Y + (GetPointInZoom(index + 1).Y - GetPointInZoom(index).Y) / 2;
                        DrawCenter(grp, p);
                    }
                    if (index == 0 || index == GetPointsCount() - 1) DrawStartEnd(grp, GetPointInZoom(index));
                }
            }
            // The text anchor handle is drawn for both styles.
            Owner.DrawDiamond(grp, this, ZoomedValuePt(TextOutPoint), false);
        }
        public override void Drawed(Point fromP, Point toP)
        {
            MyLinkLine aLine = this;
            // The base finishes the creation drag first. The final mouse point is then passed to
            // Owner.GetMainShape as the end of this line.
            base.Drawed(fromP, toP);
            PointF p = (PointF)toP;
            Owner.GetMainShape(ref aLine, MyLinklineEndPoint.End, ref p);
            // When an end is attached, its stored point is overwritten with the exact link point,
            // so the line starts and ends on the shape and not at the raw mouse position.
            if (GetStartShape() != null) SetPointInZoom(0, GetStartPoint());
            if (GetEndShape() != null) SetPointInZoom(GetPointsCount() - 1, GetEndPoint());
        }
        /// <summary>
        /// Commits a handle drag by the offset dPoint - oPoint. It works on a zoomed copy p of the
        /// points and writes the result back at the end.
        /// </summary>
        public override void SizeChangeValue(PointF oPoint, PointF dPoint)
        {
            PointF[] p = new PointF[0];
            int i;
            int SelectedId;
            PointF connectPoint;
            bool OverNodes = false;
            PointF centerPoint = new PointF(0, 0);
            MyLinkLine aLine = this;
            p = (PointF[])Redim(p, GetPointsCount());
            for (i = 0; i < GetPointsCount(); i++) p[i] = GetPointInZoom(i);
            SelectedId = SelectedHotId;
            // Dragging the first or last point passes the moved position to Owner.GetMainShape for
            // that end, before the point list itself is edited.
            if (SelectedId == 0)
            {
                connectPoint = GetPointInZoom(0);
                connectPoint.X = connectPoint.X + dPoint.X - oPoint.X;
                connectPoint.Y = connectPoint.Y + dPoint.Y - oPoint.Y;
                Owner.GetMainShape(ref aLine, MyLinklineEndPoint.Start, ref connectPoint);
            }
            if (SelectedId == GetPointsCount() - 1)
            {
                connectPoint = GetPointInZoom(GetPointsCount() - 1);
                connectPoint.X = connectPoint.X + dPoint.X - oPoint.X;
                connectPoint.Y = connectPoint.Y + dPoint.Y - oPoint.Y;
                Owner.GetMainShape(ref aLine, MyLinklineEndPoint.End, ref connectPoint);
            }
            // In free style, only the selected point is shifted by the drag offset.
            if (_LinklineDrawStyle == MyLinklineDrawStyle.Free)
            {
                PointAddXY(SelectedId, dPoint.X - oPoint.X, dPoint.Y - oPoint.Y);
            }
            else
            {
                // Moving an inner handle switches off automatic routing, so the hand-edited bends
                // are kept.
                if (SelectedId != 0 && SelectedId != GetPointsCount() - 1 && (dPoint.X - oPoint.X != 0 || dPoint.Y - oPoint.Y != 0)) IsAutoMode = false;
                // Decodes the hot id. Ids at or above the point count name a segment (id minus
                // count), and lower ids name a point (OverNodes).
                if (SelectedId > GetPointsCount() - 1)
                {
                    SelectedId -= GetPointsCount();
                    OverNodes = false;
                }
                else
                {
                    OverNodes = true;
                }
                if (OverNodes)
                {
                    // When point 1 is dragged and the start is attached, two copies of the
                    // midpoint of segment 0 are inserted ahead of it, so a short stub stays on the
                    // start shape. With [A,B,C], M is the midpoint of A-B, the list becomes
                    // [A,M,M,B,C], and the selection moves to 3 so it still names B.
                    if (StartSpNo > -1 && SelectedId == 1)
                    {
                        SplitALine(p[SelectedId - 1], p[SelectedId], ref centerPoint);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId, ref p);
                        SelectedId = 2;
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId, ref p);
                        SelectedId = 3;
                    }
                    // The mirror case for the next-to-last point with an attached end. Two copies
                    // of the last segment's midpoint are inserted before the last point, so the
                    // selected index is unchanged.
                    if (EndSpNo > -1 && SelectedId == p.Length - 2)
                    {
                        SplitALine(p[SelectedId], p[SelectedId + 1], ref centerPoint);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                    }
                }
                else
                {
                    // Dragging segment 0 with an attached start inserts two copies of its quarter
                    // point (the midpoint of the start and the segment midpoint) right after the
                    // start. With [A,B], Q is the quarter point, the list becomes [A,Q,Q,B], and
                    // the selection becomes segment 2 (Q-B). Moving that segment leaves A-Q fixed
                    // and Q-Q as the connector.
                    if (StartSpNo > -1 && SelectedId == 0)
                    {
                        SplitALine(p[SelectedId], p[SelectedId + 1], ref centerPoint);
                        SplitALine(p[SelectedId], centerPoint, ref centerPoint);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                        SelectedId = 1;
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                        SelectedId = 2;
                    }
                    // The mirror case for the last segment with an attached end. The three-quarter
                    // point is duplicated before the last point, so the dragged segment ends at
                    // the first copy and the second copy keeps a stub on the end shape.
                    if (EndSpNo > -1 && SelectedId == p.Length - 2)
                    {
                        SplitALine(p[SelectedId], p[SelectedId + 1], ref centerPoint);
                        SplitALine(p[SelectedId + 1], centerPoint, ref centerPoint);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                    }
                }

                // Moving a point keeps its neighbours orthogonal. A neighbour joined by a
                // horizontal segment takes the Y offset, and one joined by a vertical segment
                // takes the X offset. For example, point (100,50) with next point (200,50),
                // dragged by (10,5), becomes (110,55) with next point (200,55).
                if (OverNodes)
                {
                    if (IsExistPt(SelectedId + 1, p))
                    {
                        if (IsLineHV(p[SelectedId], p[SelectedId + 1]) == MyLinklineStyle.Horizontal)
                        {
                            p[SelectedId + 1].Y = p[SelectedId + 1].Y + dPoint.Y - oPoint.Y;
                        }
                        else
                            if (IsLineHV(p[SelectedId], p[SelectedId + 1]) == MyLinklineStyle.Vertical)
                        {
                            p[SelectedId + 1].X = p[SelectedId + 1].X + dPoint.X - oPoint.X;
                        }
                    }
                    if (IsExistPt(SelectedId - 1, p))
                    {
                        if (IsLineHV(p[SelectedId], p[SelectedId - 1]) == MyLinklineStyle.Horizontal)
                        {
                            p[SelectedId - 1].Y = p[SelectedId - 1].Y + dPoint.Y - oPoint.Y;
                        }
                        else
                            if (IsLineHV(p[SelectedId], p[SelectedId - 1]) == MyLinklineStyle.Vertical)
                        {
                            p[SelectedId - 1].X = p[SelectedId - 1].X + dPoint.X - oPoint.X;
                        }
                    }
                    p[SelectedId].Y = p[SelectedId].Y + dPoint.Y - oPoint.Y;
                    p[SelectedId].X = p[SelectedId].X + dPoint.X - oPoint.X;
                }
                else
                {
                    // A segment moves only across its direction. A horizontal segment shifts both
                    // ends by the Y offset, and a vertical one by the X offset. The classification
                    // is checked again after the first branch has already shifted the points.
                    if (IsLineHV(p[SelectedId], p[SelectedId + 1]) == MyLinklineStyle.Horizontal) //determain is it horizontal or vertical
                    {
                        p[SelectedId].Y = p[SelectedId].Y + dPoint.Y - oPoint.Y;
                        if (IsExistPt(SelectedId + 1, p)) p[SelectedId + 1].Y = p[SelectedId + 1].Y + dPoint.Y - oPoint.Y;
                    }
                    if (IsLineHV(p[SelectedId], p[SelectedId + 1]) == MyLinklineStyle.Vertical) //determain is it horizontal or vertical
                    {
                        p[SelectedId].X = p[SelectedId].X + dPoint.X - oPoint.X;
                        if (IsExistPt(SelectedId + 1, p)) p[SelectedId + 1].X = p[SelectedId + 1].X + dPoint.X - oPoint.X;
                    }
                }

                // The stored list is emptied and resized to the new length, then filled through
                // SetPointInZoom, which converts the zoomed values back into stored coordinates.
                ThePoints = (PointF[])Redim(ThePoints, 0);
                ThePoints = (PointF[])Redim(ThePoints, p.Length);
                for (i = 0; i < p.Length; i++) SetPointInZoom(i, p[i]);
                p = (PointF[])Redim(p, 0);
                // The centre is recomputed because the points, and possibly their number, changed.
                CenterPoint = ComputeCenterPoint();
            }
        }
        /// <summary>
        /// Puts centerPoint halfway along the dominant axis and keeps A's other coordinate, so the
        /// new point lies on A's horizontal or vertical line. For example, A(0,10) and B(40,12)
        /// give (20,10). IsLineHV always returns one of the two styles, so centerPoint is always
        /// set.
        /// </summary>
        private void SplitALine(PointF APoint, PointF BPoint, ref PointF centerPoint)
        {
            if (IsLineHV(APoint, BPoint) == MyLinklineStyle.Horizontal) 
            {
                centerPoint.X = APoint.X + (BPoint.X - APoint.X) / 2;
                centerPoint.Y = APoint.Y;
            }
            if (IsLineHV(APoint, BPoint) == MyLinklineStyle.Vertical)
            {
                centerPoint.X = APoint.X;
                centerPoint.Y = APoint.Y + (BPoint.Y - APoint.Y) / 2;
            }
        }
        /// <summary>
        /// Bounds check, so neighbour lookups at the ends of the array are skipped.
        /// </summary>
        private bool IsExistPt(int Id, PointF[] ArrPt)
        {
            bool result = false;
            if (Id >= 0 && Id < ArrPt.Length) result = true;
            return result;
        }
        /// <summary>
        /// Live preview of the same edit that SizeChangeValue commits. It makes the same stub
        /// insertions on a local copy only, and draws the moved parts with GDI calls on hdc without
        /// changing the stored points.
        /// </summary>
        public override void Sizing(IntPtr hdc, Point fromPt, Point toPt)
        {
            PointF[] p = new PointF[0];
            int i;
            int SelectedId;
            bool OverNodes = false;
            PointF centerPoint = new PointF(0, 0);
            int dx = 0;
            int dy = 0;
            if (_LinklineDrawStyle == MyLinklineDrawStyle.Free)
            {
                base.Sizing(hdc, fromPt, toPt);
            }
            else
            {
                p = (PointF[])Redim(p, GetPointsCount());
                for (i = 0; i < GetPointsCount(); i++) p[i] = GetPointInZoom(i);
                // The preview offset is the integer dx, dy between the mouse points, as computed
                // by GetDxDy.
                GetDxDy(fromPt, toPt, ref dx, ref dy);
                SelectedId = SelectedHotId;
                if (SelectedId > GetPointsCount() - 1)
                {
                    SelectedId -= GetPointsCount();
                    OverNodes = false;
                }
                else
                {
                    OverNodes = true;
                }
                if (OverNodes)
                {
                    if (StartSpNo > -1 && SelectedId == 1)
                    {
                        SplitALine(p[SelectedId - 1], p[SelectedId], ref centerPoint);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId, ref p);
                        SelectedId = 2;
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId, ref p);
                        SelectedId = 3;
                    }
                    if (EndSpNo > -1 && SelectedId == p.Length - 2)
                    {
                        SplitALine(p[SelectedId], p[SelectedId + 1], ref centerPoint);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                    }
                }
                else
                {
                    if (StartSpNo > -1 && SelectedId == 0)
                    {
                        SplitALine(p[SelectedId], p[SelectedId + 1], ref centerPoint);
                        SplitALine(p[SelectedId], centerPoint, ref centerPoint);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                        SelectedId = 1;
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                        SelectedId = 2;
                    }
                    if (EndSpNo > -1 && SelectedId == p.Length - 2)
                    {
                        SplitALine(p[SelectedId], p[SelectedId + 1], ref centerPoint);
                        SplitALine(p[SelectedId + 1], centerPoint, ref centerPoint);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                        Owner.InsertAPointBeforeId(centerPoint, SelectedId + 1, ref p);
                    }
                }

                // For a dragged point, each side is drawn from the moved point to the neighbour,
                // shifted along one axis as SizeChangeValue would shift it, and then on to the
                // unchanged point beyond.
                if (OverNodes)
                {
                    if (IsExistPt(SelectedId + 1, p))
                    {
                        MoveToEx(hdc, Convert.ToInt32(p[SelectedId].X + dx), Convert.ToInt32(p[SelectedId].Y + dy), 0);
                        if (IsLineHV(p[SelectedId], p[SelectedId + 1]) == MyLinklineStyle.Horizontal)
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId + 1].X), Convert.ToInt32(p[SelectedId + 1].Y + dy));
                        }
                        if (IsLineHV(p[SelectedId], p[SelectedId + 1]) == MyLinklineStyle.Vertical)
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId + 1].X + dx), Convert.ToInt32(p[SelectedId + 1].Y));
                        }
                        if (IsExistPt(SelectedId + 2, p))
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId + 2].X), Convert.ToInt32(p[SelectedId + 2].Y));
                        }
                    }
                    if (IsExistPt(SelectedId - 1, p))
                    {
                        MoveToEx(hdc, Convert.ToInt32(p[SelectedId].X + dx), Convert.ToInt32(p[SelectedId].Y + dy), 0);
                        if (IsLineHV(p[SelectedId], p[SelectedId - 1]) == MyLinklineStyle.Horizontal)
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId - 1].X), Convert.ToInt32(p[SelectedId - 1].Y + dy));
                        }
                        if (IsLineHV(p[SelectedId], p[SelectedId - 1]) == MyLinklineStyle.Vertical)
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId - 1].X + dx), Convert.ToInt32(p[SelectedId - 1].Y));
                        }
                        if (IsExistPt(SelectedId - 2, p))
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId - 2].X), Convert.ToInt32(p[SelectedId - 2].Y));
                        }
                    }
                }
                else
                {
                    // For a dragged segment, the shifted segment is drawn, and then each end is
                    // joined back to the unchanged points two steps away on that side.
                    if (IsLineHV(p[SelectedId], p[SelectedId + 1]) == MyLinklineStyle.Horizontal) //determain is it horizontal or vertical
                    {
                        MoveToEx(hdc, Convert.ToInt32(p[SelectedId].X), Convert.ToInt32(p[SelectedId].Y + dy), 0);
                        if (IsExistPt(SelectedId + 1, p))
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId + 1].X), Convert.ToInt32(p[SelectedId + 1].Y + dy));
                        }
                        if (IsExistPt(SelectedId + 2, p))
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId + 2].X), Convert.ToInt32(p[SelectedId + 2].Y));
                        }
                        MoveToEx(hdc, Convert.ToInt32(p[SelectedId].X), Convert.ToInt32(p[SelectedId].Y + dy), 0);
                        if (IsExistPt(SelectedId - 1, p))
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId - 1].X), Convert.ToInt32(p[SelectedId - 1].Y));
                        }
                        if (IsExistPt(SelectedId - 2, p))
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId - 2].X), Convert.ToInt32(p[SelectedId - 2].Y));
                        }
                    }
                    if (IsLineHV(p[SelectedId], p[SelectedId + 1]) == MyLinklineStyle.Vertical) //determain is it horizontal or vertical
                    {
                        MoveToEx(hdc, Convert.ToInt32(p[SelectedId].X + dx), Convert.ToInt32(p[SelectedId].Y), 0);
                        if (IsExistPt(SelectedId + 1, p))
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId + 1].X + dx), Convert.ToInt32(p[SelectedId + 1].Y));
                        }
                        if (IsExistPt(SelectedId + 2, p))
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId + 2].X), Convert.ToInt32(p[SelectedId + 2].Y));
                        }
                        MoveToEx(hdc, Convert.ToInt32(p[SelectedId].X + dx), Convert.ToInt32(p[SelectedId].Y), 0);
                        if (IsExistPt(SelectedId - 1, p))
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId - 1].X), Convert.ToInt32(p[SelectedId - 1].Y));
                        }
                        if (IsExistPt(SelectedId - 2, p))
                        {
                            LineTo(hdc, Convert.ToInt32(p[SelectedId - 2].X), Convert.ToInt32(p[SelectedId - 2].Y));
                        }
                    }
                }

                p = (PointF[])Redim(p, 0);
            }
        }
        public override void DragChangeValuedxdy(Point fromP, Point toP)
        {
            // The base moves the whole line first. The reattachment offers below are made only
            // when this line is the single working shape, so a group drag keeps its existing
            // links.
            base.DragChangeValuedxdy(fromP, toP);
            PointF startPos, endPos;
            MyLinkLine aLine = this;
            if (Owner.GetWorkingShapesCount() > 1) return;
            startPos = GetPointInZoom(0);
            endPos = GetPointInZoom(GetPointsCount() - 1);
            // Both end positions after the move are passed to Owner.GetMainShape, start first.
            Owner.GetMainShape(ref aLine, MyLinklineEndPoint.Start, ref startPos);
            Owner.GetMainShape(ref aLine, MyLinklineEndPoint.End, ref endPos);
        }
        public override void SaveToStream(Stream fileStream)
        {
            // Appends four Int32 values (start shape number, start point id, end shape number, end
            // point id) and one byte for the draw style after the base data. LoadFromStream reads
            // the same order, so any change must be made in both places. The writer is flushed but
            // not disposed, because disposing a BinaryWriter closes fileStream.
            base.SaveToStream(fileStream);
            BinaryWriter bw = new BinaryWriter(fileStream);
            bw.Write(StartSpNo);
            bw.Write(StartSpPtId);
            bw.Write(EndSpNo);
            bw.Write(EndSpPtId);
            bw.Write(Convert.ToByte(LinklineDrawStyle));
            bw.Flush();
        }
        public override void SaveToVclStream(Stream fileStream)
        {
            // Uses the same attachment layout as SaveToStream, placed after the base VCL-format
            // data.
            base.SaveToVclStream(fileStream);
            BinaryWriter bw = new BinaryWriter(fileStream);
            bw.Write(StartSpNo);
            bw.Write(StartSpPtId);
            bw.Write(EndSpNo);
            bw.Write(EndSpPtId);
            bw.Write(Convert.ToByte(LinklineDrawStyle));
            bw.Flush();
        }
        public override void LoadFromStream(Stream fileStream)
        {
            // Reads the fields SaveToStream wrote, in the same order. They are assigned directly,
            // so the draw style setter does not convert or re-route the loaded points.
            base.LoadFromStream(fileStream);
            BinaryReader br = new BinaryReader(fileStream);
            _StartSpNo = br.ReadInt32();
            _StartSpPtId = br.ReadInt32();
            _EndSpNo = br.ReadInt32();
            _EndSpPtId = br.ReadInt32();
            _LinklineDrawStyle = (MyLinklineDrawStyle)br.ReadByte();
        }
        public override void LoadFromOldStream(Stream fileStream,string encoding)
        {
            // Reads the same attachment layout after the base's old-format data. The encoding only
            // reaches the base reader.
            base.LoadFromOldStream(fileStream, encoding);
            BinaryReader br = new BinaryReader(fileStream);
            _StartSpNo = br.ReadInt32();
            _StartSpPtId = br.ReadInt32();
            _EndSpNo = br.ReadInt32();
            _EndSpPtId = br.ReadInt32();
            _LinklineDrawStyle = (MyLinklineDrawStyle)br.ReadByte();
        }
        private int _EndSpNo = -1;
        /// <summary>
        /// The shape number of the attached end shape, used as an index into Owner.MyShapes. -1
        /// means the end is free.
        /// </summary>
        [Browsable(false), Description("This property specifies the link line end shape no")] public int EndSpNo { get { return _EndSpNo; } set { _EndSpNo = value; } }
        private int _EndSpPtId = -1;
        /// <summary>
        /// The index of the link point on the end shape. It is meaningful only while EndSpNo is not
        /// -1.
        /// </summary>
        [Browsable(false), Description("This property specifies the link line shape no's end point")] public int EndSpPtId { get { return _EndSpPtId; } set { _EndSpPtId = value; } }
        private MyLinklineDrawStyle _LinklineDrawStyle;
        [Description("This property specifies the link line draw style")]
        public MyLinklineDrawStyle LinklineDrawStyle
        {
            get { return _LinklineDrawStyle; }
            set
            {
                // Setting the current value again does nothing. Only Free/HorizontalVertical
                // transitions reshape the points, and every real change repaints.
                if (_LinklineDrawStyle != value)
                {
                    // Orthogonal to free: the list is cut to one entry and the saved last point is
                    // appended, leaving a straight two-point line between the old ends.
                    if (_LinklineDrawStyle == MyLinklineDrawStyle.HorizontalVertical && value == MyLinklineDrawStyle.Free)
                    {
                        PointF tempP = GetPointInZoom(GetPointsCount() - 1);
                        ThePoints = (PointF[])Redim(ThePoints, 1);
                        AddPoint(tempP);
                        _LinklineDrawStyle = value;
                    }
                    else
                        if (_LinklineDrawStyle == MyLinklineDrawStyle.Free && value == MyLinklineDrawStyle.HorizontalVertical)
                    {
                        // Free to orthogonal: automatic mode is switched back on, and if there are
                        // at least two points, the route is rebuilt by GetPath between the
                        // attached link points or the free end points.
                        IsAutoMode = true;
                        _LinklineDrawStyle = value;
                        MyLinkLine aLine = this;
                        if (GetPointsCount() >= 2)
                        {
                            MyShape startShape, endShape;
                            PointF startP, endP;
                            if (_StartSpNo > -1)
                            {
                                startShape = Owner.MyShapes[_StartSpNo];
                                startP = ZoomedValuePt(startShape.LinkPoints[_StartSpPtId]);
                            }
                            else
                            {
                                startShape = null;
                                startP = GetPointInZoom(0);
                            }
                            if (_EndSpNo > -1)
                            {
                                endShape = Owner.MyShapes[_EndSpNo];
                                endP = ZoomedValuePt(endShape.LinkPoints[_EndSpPtId]);
                            }
                            else
                            {
                                endShape = null;
                                endP = GetPointInZoom(GetPointsCount() - 1);
                            }
                            // The device context is put into drag/resize/rotate mode before
                            // GetPath uses it, and it is released afterwards.
                            IntPtr hdc = Owner.g.GetHdc();
                            SetDragResizeRotateMode(hdc);
                            Owner.GetPath(hdc, ref aLine, startShape, startP, endShape, endP, MyCAD.MyDirection.None);
                            Owner.g.ReleaseHdc(hdc);
                        }
                    }
                    Owner.Invalidate();
                }
            }
        }
        private int _StartSpNo = -1;
        /// <summary>
        /// The shape number of the attached start shape, used as an index into Owner.MyShapes. -1
        /// means the start is free.
        /// </summary>
        [Browsable(false), Description("This property specifies the link line start shape no")] public int StartSpNo { get { return _StartSpNo; } set { _StartSpNo = value; } }
        private int _StartSpPtId = -1;
        /// <summary>
        /// The index of the link point on the start shape. It is meaningful only while StartSpNo is
        /// not -1.
        /// </summary>
        [Browsable(false), Description("This property specifies the link line shape no's start point")] public int StartSpPtId { get { return _StartSpPtId; } set { _StartSpPtId = value; } }
        /// <summary>
        /// Set back to true when switching to orthogonal style. SizeChangeValue sets it to false
        /// when an inner handle is actually moved.
        /// </summary>
        public bool IsAutoMode = true;
        /// <summary>
        /// True when the two values differ by at most 10, inclusive. For example, 100 and 110
        /// match, and 100 and 110.5 do not.
        /// </summary>
        public bool IsSmartEuqal(double v1, double v2, byte sr)
        {
            bool result = false;
            if (Math.Abs(v1 - v2) <= 10) result = true;
            return result;
        }
        private void MergePoints()
        {
            // Lines with fewer than two points are left as they are.
            if (GetPointsCount() < 2) return;
            int FoundId = -1;
            bool IsFound = true;
            int i, j;
            // First pass: removes one exact consecutive duplicate per scan and rescans until none
            // remain. For example, [P,P,P,Q] becomes [P,Q].
            while (IsFound)
            {
                FoundId = -1;
                IsFound = false;
                for (i = 1; i < GetPointsCount(); i++)
                {
                    if (GetPoint(i).X == GetPoint(i - 1).X && GetPoint(i).Y == GetPoint(i - 1).Y)
                    {
                        IsFound = true;
                        FoundId = i;
                        break;
                    }
                }
                if (FoundId > -1) RemovePoint(FoundId, ref ThePoints);
            }
            // Short routes (four points or fewer) attached at both ends skip the straightening
            // pass, so their basic shape is kept.
            if (GetPointsCount() <= 4 && _StartSpNo > -1 && _EndSpNo > -1)
            {
            }
            else
            {
                IsFound = true;
                // Second pass: finds an inner point whose X (or Y) is within 10 of both
                // neighbours, aligns one neighbour to the other on that axis, and removes the
                // inner point. It repeats until nothing matches. For example, (0,0),(5,50),(3,100)
                // becomes (0,0),(0,100).
                while (IsFound)
                {
                    j = GetPointsCount();
                    FoundId = -1;
                    IsFound = false;
                    for (i = 1; i < j - 1; i++)
                    {
                        if (IsSmartEuqal(GetPoint(i).X, GetPoint(i - 1).X, 10) && IsSmartEuqal(GetPoint(i).X, GetPoint(i + 1).X, 10))
                        {
                            IsFound = true;
                            FoundId = i;
                            // When the next point is the last one and the end is attached, the
                            // previous point is adjusted instead, so the point on the end shape is
                            // not moved.
                            if (_EndSpNo > -1 && i + 1 == j - 1)
                            {
                                SetPointX(i - 1, GetPoint(i + 1).X);
                            }
                            else
                            {
                                SetPointX(i + 1, GetPoint(i - 1).X);
                            }
                            break;
                        }
                        if (IsSmartEuqal(GetPoint(i).Y, GetPoint(i - 1).Y, 10) && IsSmartEuqal(GetPoint(i).Y, GetPoint(i + 1).Y, 10))
                        {
                            IsFound = true;
                            FoundId = i;
                            if (_EndSpNo > -1 && i + 1 == j - 1)
                            {
                                SetPointY(i - 1, GetPoint(i + 1).Y);
                            }
                            else
                            {
                                SetPointY(i + 1, GetPoint(i - 1).Y);
                            }
                            break;
                        }
                    }
                    if (FoundId > -1)
                    {
                        // Only inner points are removed, so the first and last points always stay.
                        if (FoundId > 0 && FoundId < j - 1) RemovePoint(FoundId, ref ThePoints);
                    }
                }
                // If straightening left two or fewer points on a line attached at both ends, and
                // the ends no longer coincide with the link points, the line is rebuilt as a
                // four-point route. The bends sit halfway along the larger spread. For start (0,0)
                // and end (100,40), dx 100 exceeds dy 40, so the bends are (50,0) and (50,40).
                if (GetPointsCount() <= 2)
                {
                    if (_StartSpNo > -1 && _EndSpNo > -1)
                    {
                        if (GetPoint(0).X != GetStartShape().GetLinkPoint(StartSpPtId).X || GetPoint(0).Y != GetStartShape().GetLinkPoint(StartSpPtId).Y ||
                            (GetPoint(GetPointsCount() - 1).X != GetEndShape().GetLinkPoint(EndSpPtId).X || GetPoint(GetPointsCount() - 1).Y != GetEndShape().GetLinkPoint(EndSpPtId).Y))
                        {
                            ThePoints = (PointF[])Redim(ThePoints, 0);
                            PointF startP = GetStartShape().GetLinkPoint(StartSpPtId);
                            PointF endP = GetEndShape().GetLinkPoint(EndSpPtId);
                            AddPoint(ZoomedValuePt(startP));
                            PointF tempP = new PointF(0, 0);
                            if (Math.Abs(startP.X - endP.X) > Math.Abs(startP.Y - endP.Y))
                            {
                                tempP.X = Math.Min(startP.X, endP.X) + Math.Abs(endP.X - startP.X) / 2;
                                tempP.Y = GetStartShape().GetLinkPoint(StartSpPtId).Y;
                                Owner.AppendAPoint(tempP, ref ThePoints);
                                tempP.Y = endP.Y;
                                Owner.AppendAPoint(tempP, ref ThePoints);
                            }
                            else
                            {
                                tempP.Y = Math.Min(startP.Y, endP.Y) + Math.Abs(endP.Y - startP.Y) / 2;
                                tempP.X = GetStartShape().GetLinkPoint(StartSpPtId).X;
                                Owner.AppendAPoint(tempP, ref ThePoints);
                                tempP.X = endP.X;
                                Owner.AppendAPoint(tempP, ref ThePoints);
                            }
                            AddPoint(ZoomedValuePt(endP));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects the points where horizontal segment p1-p2 crosses vertical segments of link
        /// lines in Owner.WillDrawShapesNo. The array is cleared first, so it holds only this
        /// segment's crossings.
        /// </summary>
        private bool GetCrossPt(ref PointF[] CenterPts, MyShape AShape, PointF p1, PointF p2)
        {
            bool result = false;
            CenterPts = (PointF[])Redim(CenterPts, 0);
            if (IsLineHV(p1, p2) == MyLinklineStyle.Horizontal)
            {
                MyShape aShape;
                for (int i = 0; i < Owner.WillDrawShapesNo.Length; i++)
                {
                    aShape = Owner.GetShapeByNo(Owner.WillDrawShapesNo[i]);
                    if (aShape is MyLinkLine)
                    {
                        for (int index = 0; index < aShape.GetPointsCount() - 1; index++)
                        {
                            if (IsLineHV(aShape.GetPointInZoom(index), aShape.GetPointInZoom(index + 1)) == MyLinklineStyle.Vertical)
                            {
                                // A crossing counts only when p1.Y is strictly between the
                                // vertical segment's ends and its X is strictly between p1.X and
                                // p2.X, so touching at an endpoint does not count. The crossing is
                                // recorded at that X and at p1.Y.
                                if (((p1.Y > aShape.GetPointInZoom(index).Y && p1.Y < aShape.GetPointInZoom(index + 1).Y) || (p1.Y < aShape.GetPointInZoom(index).Y && p1.Y > aShape.GetPointInZoom(index + 1).Y)) &&
                                    (aShape.GetPointInZoom(index).X > p1.X && aShape.GetPointInZoom(index).X < p2.X || aShape.GetPointInZoom(index).X < p1.X && aShape.GetPointInZoom(index).X > p2.X))
                                {
                                    result = true;
                                    CenterPts = (PointF[])Redim(CenterPts, CenterPts.Length + 1);
                                    CenterPts[CenterPts.Length - 1] = new PointF(aShape.GetPointInZoom(index).X, p1.Y);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Removes and returns the entry with the smallest X, and returns false once the array is
        /// empty. APt.Y comes from the first entry, because all entries from GetCrossPt share the
        /// segment's Y.
        /// </summary>
        private bool PopSmallestCrossPt(ref PointF[] CenterPts, ref PointF APt)
        {
            bool result = false;
            if (CenterPts.Length != 0)
            {
                result = true;
                APt.X = CenterPts[0].X;
                APt.Y = CenterPts[0].Y;
                int aId = 0;
                for (int i = 1; i < CenterPts.Length; i++) if (CenterPts[i].X < APt.X)
                    {
                        APt.X = CenterPts[i].X;
                        aId = i;
                    }
                RemovePoint(aId, ref CenterPts);
            }
            return result;
        }
        /// <summary>
        /// Classifies by the larger spread. Only a strictly larger Y spread gives Vertical, so
        /// ties, including zero-length segments, count as Horizontal. For example, (0,0)-(3,10) is
        /// vertical and (0,0)-(5,5) is horizontal.
        /// </summary>
        public MyLinklineStyle IsLineHV(PointF APoint, PointF BPoint)
        {
            MyLinklineStyle result;
            if (Math.Abs(APoint.X - BPoint.X) < Math.Abs(APoint.Y - BPoint.Y)) result = MyLinklineStyle.Vertical; else result = MyLinklineStyle.Horizontal;
            return result;
        }
        /// <summary>
        /// The radius of the crossing hops in unzoomed units. Both the gap in Draw and the arc in
        /// DrawHalfCircle scale it by Owner.Zoom.
        /// </summary>
        private int R = 8;
        private void DrawHalfCircle(Graphics grp, PointF center, Pen aPen)
        {
            // The arc starts at 180 degrees and sweeps 180 degrees, which is the upper half of the
            // circle in screen coordinates, so the hop bulges above the line.
            int CircleR = Convert.ToInt32(R * Owner.Zoom);
            grp.DrawArc(aPen, Convert.ToSingle(center.X - CircleR), Convert.ToSingle(center.Y - CircleR), 2 * CircleR, 2 * CircleR, 180, 180);
        }
        private void DrawStartEnd(Graphics grp, PointF aPoint)
        {
            // Square end handle of size 2*HotSize, filled with HotColor or with gray when the
            // shape is locked, and outlined in black. Both the brush and the pen are disposed
            // after use.
            Brush a;
            if (!Lock)
            {
                a = new SolidBrush(Owner.HotColor);
            }
            else
            {
                a = new SolidBrush(Color.Gray);
            }
            Rectangle p = new Rectangle(Convert.ToInt32(aPoint.X - Owner.HotSize), Convert.ToInt32(aPoint.Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
            grp.FillRectangle(a, p);
            grp.DrawRectangle(Pens.Black, p);
            a.Dispose();
        }
        private void DrawCenter(Graphics grp, PointF aPoint)
        {
            // Square midpoint handle like DrawStartEnd, but outlined in HotColor, so it can be
            // told apart from the end handles.
            Brush a;
            if (!Lock)
            { a = new SolidBrush(Owner.HotColor); } else { a = new SolidBrush(Color.Gray); }
            Rectangle p = new Rectangle(Convert.ToInt32(aPoint.X - Owner.HotSize), Convert.ToInt32(aPoint.Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
            grp.FillRectangle(a, p);
            Pen pen = new Pen(Owner.HotColor);
            grp.DrawRectangle(pen, p);
            pen.Dispose();
            a.Dispose();
        }
        private void DrawCorner(Graphics grp, PointF aPoint)
        {
            // A diamond with its four tips HotSize away from the corner point, filled like the
            // other handles and outlined in HotColor.
            PointF[] P = new PointF[4];
            P[0].X = aPoint.X - Owner.HotSize;
            P[0].Y = aPoint.Y;
            P[1].X = aPoint.X;
            P[1].Y = aPoint.Y - Owner.HotSize;
            P[2].X = aPoint.X + Owner.HotSize;
            P[2].Y = aPoint.Y;
            P[3].X = aPoint.X;
            P[3].Y = aPoint.Y + Owner.HotSize;
            Brush a;
            if (!Lock)
            { a = new SolidBrush(Owner.HotColor); } else { a = new SolidBrush(Color.Gray); }
            grp.FillPolygon(a, P);
            Pen pen = new Pen(Owner.HotColor);
            grp.DrawPolygon(pen, P);
            pen.Dispose();
            a.Dispose();
        }
    }
}
