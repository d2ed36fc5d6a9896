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
        /// <summary>
        /// Adds one entry to the undo list. The entry holds a copy of the shape (Assign copies its
        /// ShapeNo and ShapeId too), so later changes do not reach it; PopfromUndoRedoShapeList
        /// finds the shape again through them and disposes the copy when the entry is undone.
        /// </summary>
        private void AddShapeToUndoRedo(int aRedoId, MyShape aShape, string action)
        {
            MyShape lShp = CreateShapeByName(aShape.ToString());
            lShp.Assign(aShape);
            UndoRedoShapes = (MySavedShape[])Redim(UndoRedoShapes, UndoRedoShapes.Length + 1);
            UndoRedoShapes[UndoRedoShapes.Length - 1].SavedUndoRedoId = aRedoId;
            UndoRedoShapes[UndoRedoShapes.Length - 1].SavedShapeName = aShape.ToString();
            UndoRedoShapes[UndoRedoShapes.Length - 1].SavedShape = lShp;
            UndoRedoShapes[UndoRedoShapes.Length - 1].SavedAction = action;
        }

        /// <summary>
        /// Records the direct children of an ungrouped shape; undo groups them again. They are
        /// pushed last first, because undo reads the entries back newest first.
        /// </summary>
        private void PushChildShapesOnly(int aRedoId, MyShape aShape, string action)
        {
            for (int i = aShape.ChildShapesNo.Length - 1; i >= 0; i--)
                AddShapeToUndoRedo(aRedoId, MyShapes[aShape.ChildShapesNo[i]], action);
        }

        /// <summary>
        /// Records the shape and then all its descendants, children last first, so that undo,
        /// reading newest first, restores the children before their group.
        /// </summary>
        private void PushShapeWithChildShapes(int aRedoId, MyShape aShape, string action)
        {
            AddShapeToUndoRedo(aRedoId, aShape, action);
            if (aShape.HasChildShapes())
                for (int i = aShape.ChildShapesNo.Length - 1; i >= 0; i--)
                    PushShapeWithChildShapes(aRedoId, MyShapes[aShape.ChildShapesNo[i]], action);
        }

        /// <summary>
        /// The loaders size MyShapes to the file's shape count first, so a shape read from a file
        /// goes straight into its own slot. With keepLayer set the shape keeps the layer read from the
        /// file, otherwise it goes to the current layer.
        /// </summary>
        private void AddShapeforLoadFromStream(int aShapeNo, MyShape aShape, bool keepLayer)
        {
            aShape.ShapeNo = aShapeNo;
            if (!keepLayer)
                aShape.LayerId = _CurrentLayerId;
            MyShapes[aShapeNo] = aShape;
        }

        /// <summary>
        /// Routes again every link line attached to the shape or to one of its descendants, between
        /// the link points its ends are attached to. A horizontal-vertical line whose bends were
        /// edited by hand (IsAutoMode off) keeps its bends: only its ends follow, and the next point
        /// moves with each end so that the end leg stays straight.
        /// </summary>
        private void ChangeLinkShapes(MyShape aShape)
        {
            for (int i = 0; i < aShape.LinkShapesNo.Length; i++)
            {
                MyLinkLine aLine = MyShapes[aShape.LinkShapesNo[i]] as MyLinkLine;
                if (aLine == null) continue;
                int n = aLine.GetPointsCount() - 1;
                if (aLine.LinklineDrawStyle == MyLinklineDrawStyle.HorizontalVertical && !aLine.IsAutoMode && n > 1)
                {
                    PointF[] p = aLine.ThePoints;
                    for (int k = 0; k < 2; k++)
                    {
                        MyShape endShape = k == 0 ? aLine.GetStartShape() : aLine.GetEndShape();
                        if (endShape == null) continue;
                        int endId = k == 0 ? 0 : n, nextId = k == 0 ? 1 : n - 1;
                        PointF lp = endShape.GetLinkPoint(k == 0 ? aLine.StartSpPtId : aLine.EndSpPtId);
                        if (aLine.IsLineHV(p[endId], p[nextId]) == MyLinklineStyle.Horizontal)
                            p[nextId].Y = lp.Y;
                        else
                            p[nextId].X = lp.X;
                        p[endId] = lp;
                    }
                    aLine.CenterPoint = aLine.ComputeCenterPoint();
                }
                else
                {
                    // GetPath draws on the device context as it routes, as in CreateLink.
                    IntPtr hdc = g.GetHdc();
                    SetDragResizeRotateMode(hdc);
                    GetPath(hdc, ref aLine, aLine.GetStartShape(), aLine.GetStartPoint(), aLine.GetEndShape(), aLine.GetEndPoint(), MyDirection.None);
                    g.ReleaseHdc(hdc);
                }
            }
            if (aShape.HasChildShapes())
                for (int i = 0; i < aShape.ChildShapesNo.Length; i++)
                    ChangeLinkShapes(MyShapes[aShape.ChildShapesNo[i]]);
        }

        private void ClearAllLinkHot()
        {
            LastHotShapeNo = -1;
            LastHotLinkId = -1;
        }

        /// <summary>
        /// Puts a copy of the shape and of all its descendants into MemShapes for Paste. The copies
        /// keep the original ShapeNo, parent, child and link numbers, which Paste maps to new ones.
        /// </summary>
        private void CloneAllShapes(MyShape aShape)
        {
            MyShape lShp = CreateShapeByName(aShape.ToString());
            lShp.Assign(aShape);
            MemShapes = (MyShape[])Redim(MemShapes, MemShapes.Length + 1);
            MemShapes[MemShapes.Length - 1] = lShp;
            if (aShape.HasChildShapes())
                for (int i = 0; i < aShape.ChildShapesNo.Length; i++)
                    CloneAllShapes(MyShapes[aShape.ChildShapesNo[i]]);
        }

        /// <summary>
        /// Moves the shape and its descendants. As in RotateChangeValueforShapes, a locked shape
        /// keeps its own geometry, but its children still move.
        /// </summary>
        private void DragChangeValueDxDyforShapes(MyShape aShape, Point fromP, Point toP)
        {
            if (!aShape.Lock)
                aShape.DragChangeValuedxdy(fromP, toP);
            if (aShape.HasChildShapes())
                for (int i = 0; i < aShape.ChildShapesNo.Length; i++)
                    DragChangeValueDxDyforShapes(MyShapes[aShape.ChildShapesNo[i]], fromP, toP);
        }

        /// <summary>
        /// Move preview of the shape and its descendants, for exactly the shapes that
        /// DragChangeValueDxDyforShapes moves.
        /// </summary>
        private void DraggingforShapes(IntPtr hdc, MyShape aShape, Point fromP, Point toP)
        {
            if (!aShape.Lock)
                aShape.Dragging(hdc, fromP, toP);
            if (aShape.HasChildShapes())
                for (int i = 0; i < aShape.ChildShapesNo.Length; i++)
                    DraggingforShapes(hdc, MyShapes[aShape.ChildShapesNo[i]], fromP, toP);
        }

        /// <summary>
        /// Mirrors the shape and its descendants about the vertical line through the middle of the
        /// shape's points. Rectangle-based shapes swap their corners 0/1 and 2/3 and negate their
        /// angle, so point 0 stays the top-left corner. Locked shapes are left as they are.
        /// </summary>
        private void FlipHorizontalIt(MyShape aShape)
        {
            FlipIt(aShape, false);
        }

        /// <summary>
        /// As FlipHorizontalIt, about the horizontal middle line; corners 0/3 and 1/2 swap.
        /// </summary>
        private void FlipVerticalIt(MyShape aShape)
        {
            FlipIt(aShape, true);
        }

        private void FlipIt(MyShape aShape, bool vertical)
        {
            float min = vertical ? aShape.ThePoints[0].Y : aShape.ThePoints[0].X;
            float max = min;
            for (int i = 1; i < aShape.GetPointsCount(); i++)
            {
                float v = vertical ? aShape.ThePoints[i].Y : aShape.ThePoints[i].X;
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            FlipShapes(aShape, vertical, min, max);
            ChangeLinkShapes(aShape);
            Invalidate();
        }

        /// <summary>
        /// Mirrors the shape and its descendants between min and max, along y when vertical and
        /// along x otherwise. A locked shape stays, but its children are flipped.
        /// </summary>
        private void FlipShapes(MyShape aShape, bool vertical, float min, float max)
        {
            if (!aShape.Lock)
            {
                for (int i = 0; i < aShape.GetPointsCount(); i++) aShape.ThePoints[i] = FlipPoint(aShape.ThePoints[i], vertical, min, max);
                for (int i = 0; i < aShape.GetLinkPointsCount(); i++) aShape.LinkPoints[i] = FlipPoint(aShape.LinkPoints[i], vertical, min, max);
                aShape.TextOutPoint = FlipPoint(aShape.TextOutPoint, vertical, min, max);
                if (aShape is MyRectangle && aShape.GetPointsCount() == 4)
                {
                    int a = vertical ? 3 : 1;
                    int b = vertical ? 1 : 3;
                    PointF t = aShape.ThePoints[0];
                    aShape.ThePoints[0] = aShape.ThePoints[a];
                    aShape.ThePoints[a] = t;
                    t = aShape.ThePoints[b];
                    aShape.ThePoints[b] = aShape.ThePoints[2];
                    aShape.ThePoints[2] = t;
                    aShape.Angle = -aShape.Angle;
                }
                aShape.CenterPoint = aShape.ComputeCenterPoint();
            }
            if (aShape.HasChildShapes())
                for (int i = 0; i < aShape.ChildShapesNo.Length; i++)
                    FlipShapes(MyShapes[aShape.ChildShapesNo[i]], vertical, min, max);
        }

        private PointF FlipPoint(PointF aPoint, bool vertical, float min, float max)
        {
            if (vertical)
                return new PointF(aPoint.X, min + max - aPoint.Y);
            return new PointF(min + max - aPoint.X, aPoint.Y);
        }

        /// <summary>
        /// Looks oldNo up in oldNos and returns the number at the same place in newNos. A number
        /// not found stays as it was.
        /// </summary>
        private int GetNewNoByOldNo(int oldNo, int[] oldNos, int[] newNos)
        {
            for (int i = 0; i < oldNos.Length; i++)
                if (oldNos[i] == oldNo)
                    return newNos[i];
            return oldNo;
        }

        /// <summary>
        /// The first top-level shape (one without a parent) after aShapeNo in the drawing order, or
        /// null when there is none.
        /// </summary>
        private MyShape GetNextSingleorRootShape(int aShapeNo)
        {
            for (int i = aShapeNo + 1; i < GetShapesCount(); i++)
                if (!MyShapes[i].HasParentShape())
                    return MyShapes[i];
            return null;
        }

        /// <summary>
        /// The last top-level shape before aShapeNo in the drawing order, or null.
        /// </summary>
        private MyShape GetPrevSingleorRootShape(int aShapeNo)
        {
            for (int i = aShapeNo - 1; i >= 0; i--)
                if (!MyShapes[i].HasParentShape())
                    return MyShapes[i];
            return null;
        }

        /// <summary>
        /// Radius and start and end angles of the arc that starts at p1, passes p2 and ends at p3,
        /// for a DXF ARC. SaveToDXF passes the points as drawn (y down) and the centre already
        /// flipped to y up (Height - y); the points get the same flip here. A DXF arc runs
        /// counter-clockwise from a1 to a2, in degrees from the x axis.
        /// </summary>
        private void GetRA1A2By3Points(PointF p1, PointF p2, PointF p3, PointF center, ref double r, ref double a1, ref double a2)
        {
            r = Math.Sqrt((p1.X - center.X) * (p1.X - center.X) + (Height - p1.Y - center.Y) * (Height - p1.Y - center.Y));
            double s = GetDXFAngle(p1, center);
            double m = GetDXFAngle(p2, center);
            double e = GetDXFAngle(p3, center);
            // Going counter-clockwise from p1, the arc reaches p2 before p3; otherwise it runs
            // counter-clockwise from p3 to p1.
            if ((m - s + 360) % 360 < (e - s + 360) % 360)
            {
                a1 = s;
                a2 = e;
            }
            else
            {
                a1 = e;
                a2 = s;
            }
        }

        /// <summary>
        /// The angle of p about center as GetRA1A2By3Points needs it: p flipped to y up, in
        /// degrees from the x axis, from 0 up to 360.
        /// </summary>
        private double GetDXFAngle(PointF p, PointF center)
        {
            double a = Math.Atan2(Height - p.Y - center.Y, p.X - center.X) * 180 / Math.PI;
            return a < 0 ? a + 360 : a;
        }

        /// <summary>
        /// The legs GetPath walks from startPoint to endPoint: a horizontal leg to endPoint's x and
        /// then a vertical one, or the vertical leg first when the guide direction is horizontal.
        /// After a detour around a shape (guide Top or Bottom) the route goes on horizontally, past
        /// the shape. Each entry is the direction of a leg and the point where it ends.
        /// </summary>
        private void GetReferDir(PointF startPoint, PointF endPoint, ref MyDirAndPoint[] legs, MyDirection guideDirection)
        {
            MyDirAndPoint h, v;
            h.Dir = endPoint.X < startPoint.X ? MyDirection.Left : MyDirection.Right;
            v.Dir = endPoint.Y < startPoint.Y ? MyDirection.Top : MyDirection.Bottom;
            legs = (MyDirAndPoint[])Redim(legs, 2);
            if (guideDirection == MyDirection.Left || guideDirection == MyDirection.Right)
            {
                v.APoint = new PointF(startPoint.X, endPoint.Y);
                h.APoint = endPoint;
                legs[0] = v;
                legs[1] = h;
            }
            else
            {
                h.APoint = new PointF(endPoint.X, startPoint.Y);
                v.APoint = endPoint;
                legs[0] = h;
                legs[1] = v;
            }
        }

        private SizeF GetTextWidthHeight(Graphics grp, string text)
        {
            return grp.MeasureString(text, this.Font);
        }

        /// <summary>
        /// Makes a new group of the shapes and returns its ShapeId, or -1 for fewer than two
        /// shapes. The shapes are looked up by ShapeId, so the saved copies that undo passes work
        /// as well as the shapes themselves. The group's box encloses them; it goes to the end of
        /// the drawing order and becomes the selection. With needSaved the grouping is recorded
        /// for undo.
        /// </summary>
        private int GroupShapes(MyShape[] shapes, bool needSaved)
        {
            if (shapes.Length < 2) return -1;
            MyShape[] members = new MyShape[shapes.Length];
            for (int i = 0; i < shapes.Length; i++)
                members[i] = GetShapeById(shapes[i].ShapeId);
            Rectangle r = GetShapesRectangle(members);
            MyGroup aGroup = new MyGroup(this);
            aGroup.ThePoints = new PointF[] { new PointF(r.Left, r.Top), new PointF(r.Right, r.Top), new PointF(r.Right, r.Bottom), new PointF(r.Left, r.Bottom) };
            aGroup.ShapeId = NextShapeId;
            aGroup.ShapeNo = GetShapesCount();
            aGroup.Name = "Shape" + aGroup.ShapeId.ToString();
            aGroup.CenterPoint = aGroup.ComputeCenterPoint();
            aGroup.TextOutPoint = aGroup.CenterPoint;
            if (!AddShape(aGroup, false, false)) return -1;
            aGroup.ChildShapesNo = new int[members.Length];
            for (int i = 0; i < members.Length; i++)
            {
                members[i].ParentShapeNo = aGroup.ShapeNo;
                aGroup.ChildShapesNo[i] = members[i].ShapeNo;
            }
            // The children are drawn in ChildShapesNo order, so they keep their drawing order.
            SortChildShapes(aGroup, 0, aGroup.ChildShapesNo.Length - 1);
            RemoveAllWorkingShapes();
            AddWorkingShapes(aGroup);
            if (needSaved)
                PushtoUndoRedoShapeList(new MyShape[] { aGroup }, "ACT_GROUP");
            Invalidate();
            return aGroup.ShapeId;
        }

        private bool IsInMem(int aShapeNo)
        {
            for (int i = 0; i < MemShapes.Length; i++)
                if (MemShapes[i].ShapeNo == aShapeNo)
                    return true;
            return false;
        }

        /// <summary>
        /// Reads a drawing written by SaveToStream into MemShapes, as LoadFromStream reads it, but
        /// leaves this drawing's settings alone; only the current format is read. In Merge mode
        /// every shape goes to the current layer. In Import mode the block's layers are added as
        /// new layers (a layer of the same name is reused) and each shape keeps its own layer.
        /// </summary>
        private bool LoadFromStreamforBlock(Stream f, MyBlockMode blockMode)
        {
            for (int i = 0; i < MemShapes.Length; i++)
                MemShapes[i].Dispose();
            MemShapes = (MyShape[])Redim(MemShapes, 0);
            try
            {
                BinaryReader br = new BinaryReader(f);
                br.ReadString();
                if (br.ReadString() != "TCAD for dotNET") return false;
                br.ReadString();
                br.ReadString();
                // Background colour, width, height, ratio, unit type, background bitmap mode.
                br.ReadInt32();
                br.ReadInt32();
                br.ReadInt32();
                br.ReadDouble();
                br.ReadByte();
                br.ReadByte();
                Bitmap bkgBitmap = null;
                ReadBitmap(f, ref bkgBitmap);
                if (bkgBitmap != null) bkgBitmap.Dispose();

                int currentLayerId = _CurrentLayerId;
                int n = br.ReadInt32();
                int[] oldIds = new int[n], newIds = new int[n];
                for (int i = 0; i < n; i++)
                {
                    oldIds[i] = br.ReadInt32();
                    string layerName = br.ReadString();
                    bool layerVisible = br.ReadBoolean();
                    newIds[i] = currentLayerId;
                    if (blockMode == MyBlockMode.Import)
                    {
                        newIds[i] = NewLayer(layerName, layerVisible);
                        if (newIds[i] == -1) newIds[i] = GetLayerIdByName(layerName);
                    }
                }
                // NewLayer makes each new layer current; the current layer stays as it was.
                _CurrentLayerId = currentLayerId;
                br.ReadInt32();

                MyShape[] lShapes = new MyShape[br.ReadInt32()];
                for (int i = 0; i < lShapes.Length; i++)
                {
                    lShapes[i] = CreateShapeByName(br.ReadString());
                    lShapes[i].LoadFromStream(f);
                    lShapes[i].CenterPoint = lShapes[i].ComputeCenterPoint();
                    lShapes[i].ShapeNo = i;
                    lShapes[i].LayerId = GetNewNoByOldNo(lShapes[i].LayerId, oldIds, newIds);
                }
                MemShapes = lShapes;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shifts every point, link point, the text anchor and the centre of one shape (not its
        /// children) by dx, dy in unzoomed units.
        /// </summary>
        internal void OffsetAllPoints(MyShape aShape, float dx, float dy)
        {
            int i;
            for (i = 0; i < aShape.GetPointsCount(); i++)
            {
                aShape.ThePoints[i].X = aShape.ThePoints[i].X + dx;
                aShape.ThePoints[i].Y = aShape.ThePoints[i].Y + dy;
            }
            for (i = 0; i < aShape.GetLinkPointsCount(); i++)
            {
                aShape.LinkPoints[i].X = aShape.LinkPoints[i].X + dx;
                aShape.LinkPoints[i].Y = aShape.LinkPoints[i].Y + dy;
            }
            aShape.TextOutPoint.X = aShape.TextOutPoint.X + dx;
            aShape.TextOutPoint.Y = aShape.TextOutPoint.Y + dy;
            aShape.CenterPoint.X = aShape.CenterPoint.X + dx;
            aShape.CenterPoint.Y = aShape.CenterPoint.Y + dy;
        }

        /// <summary>
        /// Pastes the block read by LoadFromStreamforBlock through Paste. Paste puts a copy 4 units
        /// off its source, while a block goes where it was drawn, so the shapes are shifted back
        /// first. Paste appends one shape per MemShapes entry in order; each then gets back the
        /// layer LoadFromStreamforBlock chose, which AddShape replaced with the current one.
        /// </summary>
        private void PasteforBlock()
        {
            int first = GetShapesCount();
            for (int i = 0; i < MemShapes.Length; i++)
                OffsetAllPoints(MemShapes[i], -4F, -4F);
            Paste();
            for (int i = 0; i < MemShapes.Length && first + i < GetShapesCount(); i++)
                MyShapes[first + i].LayerId = MemShapes[i].LayerId;
        }

        /// <summary>
        /// Rotate preview of the shape and its descendants; as in RotateChangeValueforShapes, a
        /// locked shape is skipped but its children are not.
        /// </summary>
        private void RotatingforShapes(IntPtr hdc, MyShape aShape, PointF centerPt, float angle)
        {
            if (!aShape.Lock)
                aShape.Rotating(hdc, centerPt, angle);
            if (aShape.HasChildShapes())
                for (int i = 0; i < aShape.ChildShapesNo.Length; i++)
                    RotatingforShapes(hdc, MyShapes[aShape.ChildShapesNo[i]], centerPt, angle);
        }

        /// <summary>
        /// Applies a handle drag to the shape; a locked shape is not resized. The descendants of a
        /// group follow its box: each of their points keeps its place relative to the box's
        /// corners 0, 1 and 3, before and after (locked ones stay).
        /// </summary>
        private void SizeChangeValueforShapes(MyShape aShape, PointF fromP, PointF toP)
        {
            if (aShape.Lock) return;
            PointF[] o = (PointF[])aShape.ThePoints.Clone();
            aShape.SizeChangeValue(fromP, toP);
            if (!aShape.HasChildShapes() || o.Length != 4) return;
            PointF[] n = aShape.ThePoints;
            float ux = o[1].X - o[0].X, uy = o[1].Y - o[0].Y, vx = o[3].X - o[0].X, vy = o[3].Y - o[0].Y;
            float det = ux * vy - uy * vx;
            if (det == 0) return;
            SizeChangeValueforChildShapes(aShape, o, n);
        }

        /// <summary>
        /// Moves the descendants of aShape (locked ones stay) from the box of corners o to the box
        /// of corners n, as SizeChangeValueforShapes describes.
        /// </summary>
        private void SizeChangeValueforChildShapes(MyShape aShape, PointF[] o, PointF[] n)
        {
            for (int i = 0; i < aShape.ChildShapesNo.Length; i++)
            {
                MyShape c = MyShapes[aShape.ChildShapesNo[i]];
                if (!c.Lock)
                {
                    for (int j = 0; j < c.GetPointsCount(); j++) c.ThePoints[j] = GetPointInNewBox(c.ThePoints[j], o, n);
                    for (int j = 0; j < c.GetLinkPointsCount(); j++) c.LinkPoints[j] = GetPointInNewBox(c.LinkPoints[j], o, n);
                    c.TextOutPoint = GetPointInNewBox(c.TextOutPoint, o, n);
                    c.CenterPoint = c.ComputeCenterPoint();
                }
                SizeChangeValueforChildShapes(c, o, n);
            }
        }

        /// <summary>
        /// p has the same place relative to corners 0, 1 and 3 of box n as it has in box o.
        /// </summary>
        private PointF GetPointInNewBox(PointF p, PointF[] o, PointF[] n)
        {
            float ux = o[1].X - o[0].X, uy = o[1].Y - o[0].Y, vx = o[3].X - o[0].X, vy = o[3].Y - o[0].Y;
            float det = ux * vy - uy * vx;
            float a = ((p.X - o[0].X) * vy - (p.Y - o[0].Y) * vx) / det;
            float b = (ux * (p.Y - o[0].Y) - uy * (p.X - o[0].X)) / det;
            return new PointF(n[0].X + a * (n[1].X - n[0].X) + b * (n[3].X - n[0].X), n[0].Y + a * (n[1].Y - n[0].Y) + b * (n[3].Y - n[0].Y));
        }
    }
}
