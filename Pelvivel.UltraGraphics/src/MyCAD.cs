/*
 * Handles cursor snapping, shape-list bookkeeping and the left-button press logic of the drawing
 * control. SnapXY pulls a point onto the grid and, failing that, onto the edges of top-level
 * shapes. SnapRect applies that pull to the four corners of a rectangle and moves a point by the
 * smallest correction found. Deleting and reordering work on positions in MyShapes: SUB_LoopDelete
 * gathers ids depth-first and detaches link lines, SUB_RemoveShapeAndMoveOthers removes one shape
 * and shifts every stored position above it, and SwapShape exchanges two positions. OnMouseDown
 * reads and changes the shared state actionType, WorkingShape, WorkingShapes, originPosition and
 * dragPosition, choosing between resizing, rotating, text dragging, selection and adding a point
 * to the shape being drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics
{
    public partial class MyCAD : Control
    {
        /// <summary>
        /// Snaps each corner of ARect separately with SnapXY and records the corner minus its
        /// snapped position. The smallest non-zero offset on each axis is then subtracted from x
        /// and y, so the point moves by the amount of the corner that aligns most cheaply. Example:
        /// X offsets 0, 2, -1, 0 give m = -1, and x grows by 1. A corner that is already aligned
        /// gives 0 and is ignored; if no corner moves on an axis, that coordinate stays unchanged.
        /// </summary>
        private void SnapRect(Rect ARect, ref int x, ref int y)//使游標對齊網格及圖形端點
        {
            int i = 0;
            // Slot 0 is Left/Top, 1 is Left/Bottom, 2 is Right/Top and 3 is Right/Bottom.
            Point[] snapOffsets = new Point[4];
            for (i = 0; i < 4; i++)
            {
                snapOffsets[i].X = 0;
                snapOffsets[i].Y = 0;
            }

            // Rect is a value type here, since it is built with default(Rect) and then assigned
            // field by field. So r1 keeps the untouched rectangle, and each r2 = ARect restarts
            // from the original before the next corner is snapped.
            Rect r1 = ARect;
            Rect r2 = ARect;

            SnapXY(ref r2.Left, ref r2.Top);
            snapOffsets[0].X = r1.Left - r2.Left;
            snapOffsets[0].Y = r1.Top - r2.Top;

            r2 = ARect;
            SnapXY(ref r2.Left, ref r2.Bottom);
            snapOffsets[1].X = r1.Left - r2.Left;
            snapOffsets[1].Y = r1.Bottom - r2.Bottom;

            r2 = ARect;
            SnapXY(ref r2.Right, ref r2.Top);
            snapOffsets[2].X = r1.Right - r2.Right;
            snapOffsets[2].Y = r1.Top - r2.Top;

            r2 = ARect;
            SnapXY(ref r2.Right, ref r2.Bottom);
            snapOffsets[3].X = r1.Right - r2.Right;
            snapOffsets[3].Y = r1.Bottom - r2.Bottom;

            // 1000 marks that no offset was found. Any non-zero offset of smaller size replaces
            // it, so offsets of 1000 pixels or more are never applied.
            int m = 1000;
            int n = 1000;
            for (i = 0; i < 4; i++)
            {
                if (snapOffsets[i].X != 0)
                    if (Math.Abs(snapOffsets[i].X) < Math.Abs(m))
                        m = snapOffsets[i].X;

                if (snapOffsets[i].Y != 0)
                    if (Math.Abs(snapOffsets[i].Y) < Math.Abs(n))
                        n = snapOffsets[i].Y;
            }

            if (m != 1000)
                x = x - m;
            if (n != 1000)
                y = y - n;
        }

        /// <summary>
        /// Grid snapping runs first when _Snap is set: on each axis, a coordinate within _SnapPixel
        /// of the grid multiple below or above it moves onto that multiple. With grid width 10 and
        /// _SnapPixel 3, x = 42 becomes 40 and x = 48 becomes 50, while x = 45 is left alone.
        /// Shape-edge snapping is tried only when neither axis hit the grid.
        /// </summary>
        private void SnapXY(ref int x, ref int y)//使游標對齊網格及圖形端點
        {
            bool flag = false;

            if (_Snap)//使游標對齊網格
            {
                if (Math.Abs(x - Convert.ToInt32(x / _GridWidth) * _GridWidth) < _SnapPixel)
                {
                    x = Convert.ToInt32(Convert.ToInt32(x / _GridWidth) * _GridWidth);
                    flag = true;
                }
                else
                {
                    if (x - Convert.ToInt32(x / _GridWidth) * _GridWidth > _GridWidth - _SnapPixel)
                    {
                        x = Convert.ToInt32(Convert.ToInt32(x / _GridWidth + 1) * _GridWidth);
                        flag = true;
                    }
                }

                if (Math.Abs(y - Convert.ToInt32(y / _GridHeight) * _GridHeight) < _SnapPixel)
                {
                    y = Convert.ToInt32(Convert.ToInt32(y / _GridHeight) * _GridHeight);
                    flag = true;
                }
                else
                {
                    if (y - Convert.ToInt32(y / _GridHeight) * _GridHeight > _GridHeight - _SnapPixel)
                    {
                        y = Convert.ToInt32(Convert.ToInt32(y / _GridHeight + 1) * _GridHeight);
                        flag = true;
                    }
                }
            }

            // A grid hit on one axis ends the method here, so the other axis is not pulled to a
            // shape edge even when it missed the grid.
            if (flag)
                return;

            bool shapeAlignX = false;
            bool shapeAlignY = false;

            // Slot 0 holds the offset to a left or top edge and slot 1 the offset to a right or
            // bottom edge. Each later matching shape overwrites the slot, so the last match in
            // MyShapes order wins for each slot.
            Point[] snapOffsets = new Point[2];
            MyShape[] lstMyShapes = new MyShape[0];

            // Compares the point with the zoomed bounding box of every top-level shape except
            // WorkingShape, so a shape being edited never snaps to itself. An edge counts when the
            // point is within _SnapPixel of it and the other coordinate lies between 0.8 times the
            // box's near side and 1.2 times its far side.
            if (_SnapShape)//使游標對齊圖形端點
            {
                flag = false;
                shapeAlignX = false;
                shapeAlignY = false;

                int i = 0;
                for (i = 0; i < 2; i++)
                {
                    snapOffsets[i].X = 0;
                    snapOffsets[i].Y = 0;
                }

                Rectangle AShapeRect;
                for (i = 0; i < GetShapesCount(); i++)
                {
                    if (MyShapes[i].HasParentShape() == false && MyShapes[i] != WorkingShape)
                    {
                        // The bounding-box helper takes an array, so a one-element array is built
                        // for the shape and emptied again right after.
                        lstMyShapes = (MyShape[])Redim(lstMyShapes, 1);
                        lstMyShapes[0] = MyShapes[i];
                        AShapeRect = GetShapesRectangleInZoom(lstMyShapes);
                        lstMyShapes = (MyShape[])Redim(lstMyShapes, 0);

                        if (x > AShapeRect.Left - _SnapPixel && x < AShapeRect.Left + _SnapPixel &&
                            y > AShapeRect.Top * 0.8 && y < AShapeRect.Bottom * 1.2)
                        {
                            shapeAlignX = true;
                            snapOffsets[0].X = Convert.ToInt32(x - AShapeRect.Left);
                        }

                        if (x > AShapeRect.Right - _SnapPixel && x < AShapeRect.Right + _SnapPixel &&
                            y > AShapeRect.Top * 0.8 && y < AShapeRect.Bottom * 1.2)
                        {
                            shapeAlignX = true;
                            snapOffsets[1].X = Convert.ToInt32(x - AShapeRect.Right);
                        }

                        if (y > AShapeRect.Top - _SnapPixel && y < AShapeRect.Top + _SnapPixel &&
                            x > AShapeRect.Left * 0.8 && x < AShapeRect.Right * 1.2)
                        {
                            shapeAlignY = true;
                            snapOffsets[0].Y = Convert.ToInt32(y - AShapeRect.Top);
                        }

                        if (y > AShapeRect.Bottom - _SnapPixel && y < AShapeRect.Bottom + _SnapPixel &&
                            x > AShapeRect.Left * 0.8 && x < AShapeRect.Right * 1.2)
                        {
                            shapeAlignY = true;
                            snapOffsets[1].Y = Convert.ToInt32(y - AShapeRect.Bottom);
                        }
                    }
                }

                // Uses the same choice as SnapRect: the smallest non-zero offset per axis is
                // subtracted, which puts the coordinate exactly on that edge. An exact hit gives 0
                // and leaves the point where it is.
                int m = 1000;
                int n = 1000;
                if (shapeAlignX)
                {
                    for (i = 0; i < 2; i++)
                    {
                        if (snapOffsets[i].X != 0)
                        {
                            if (Math.Abs(snapOffsets[i].X) < Math.Abs(m))
                                m = snapOffsets[i].X;
                        }
                    }
                }

                if (shapeAlignY)
                {
                    for (i = 0; i < 2; i++)
                    {
                        if (snapOffsets[i].Y != 0)
                        {
                            if (Math.Abs(snapOffsets[i].Y) < Math.Abs(n))
                                n = snapOffsets[i].Y;
                        }
                    }
                }

                if (m != 1000)
                    x = x - m;
                if (n != 1000)
                    y = y - n;
            }
        }

        /// <summary>
        /// Sorts groupShape.ChildShapesNo in place, ascending, between indices l and r inclusive,
        /// by quicksort. The value of the middle element is the pivot. The two scans swap
        /// out-of-place pairs until the indices cross, and then each side that still has more than
        /// one element is sorted recursively. l and r must be valid indices of the array.
        /// </summary>
        private void SortChildShapes(MyGroup groupShape, int l, int r)
        {
            int i = l;
            int j = r;
            int index = groupShape.ChildShapesNo[(l + r) / 2];
            do
            {
                while (groupShape.ChildShapesNo[i] < index) i++;
                while (index < groupShape.ChildShapesNo[j]) j--;
                // Using i <= j also swaps values equal to the pivot and steps past them, which
                // keeps both scans moving when duplicates are present.
                if (i <= j)
                {
                    int t = groupShape.ChildShapesNo[j];
                    groupShape.ChildShapesNo[j] = groupShape.ChildShapesNo[i];
                    groupShape.ChildShapesNo[i] = t;
                    i++;
                    j--;
                }
            } while (!(i > j));

            if (l < j)
                SortChildShapes(groupShape, l, j);
            if (i < r)
                SortChildShapes(groupShape, i, r);
        }

        /// <summary>
        /// Walks a shape and its descendants depth-first, children before the parent. For each
        /// unlocked shape it detaches the link-line relations and appends the ShapeId to
        /// lstShapeId. A locked shape is not listed, but its children are still visited and may be.
        /// Ids are gathered rather than positions because SUB_RemoveShapeAndMoveOthers renumbers
        /// positions on every removal.
        /// </summary>
        private void SUB_LoopDelete(int aShapeNo, ref int[] lstShapeId)
        {
            int i;
            MyShape aShape = MyShapes[aShapeNo];

            if (aShape.HasChildShapes())
            {
                for (i = 0; i < aShape.ChildShapesNo.Length; i++)
                {
                    SUB_LoopDelete(aShape.ChildShapesNo[i], ref lstShapeId);
                }
            }

            if (!aShape.Lock)
            {
                SUB_LoopDelete_RemoveRelation(aShape.ShapeNo);
                // The list grows by one element for each unlocked shape, in visiting order.
                lstShapeId = (int[])Redim(lstShapeId, lstShapeId.Length + 1);
                lstShapeId[lstShapeId.Length - 1] = aShape.ShapeId;
            }
        }

        /// <summary>
        /// Breaks the link-line connections of the shape at aShapeNo. Each entry of its
        /// LinkShapesNo must index a MyLinkLine. Any end of that line attached to this shape has
        /// both its shape number and its attach-point id set to -1. If the shape is itself a link
        /// line, it is taken out of the link lists of the shapes at its ends that are still
        /// attached.
        /// </summary>
        private void SUB_LoopDelete_RemoveRelation(int aShapeNo)
        {
            int i = 0;
            MyLinkLine aLine;

            for (i = 0; i < MyShapes[aShapeNo].LinkShapesNo.Length; i++)
            {
                aLine = MyShapes[MyShapes[aShapeNo].LinkShapesNo[i]] as MyLinkLine;
                if (aLine.StartSpNo == aShapeNo)
                {
                    aLine.StartSpNo = -1;
                    aLine.StartSpPtId = -1;
                }

                if (aLine.EndSpNo == aShapeNo)
                {
                    aLine.EndSpNo = -1;
                    aLine.EndSpPtId = -1;
                }
            }

            // End numbers of -1 mean the end is not attached, so those ends are skipped.
            if (MyShapes[aShapeNo] is MyLinkLine)
            {
                aLine = MyShapes[aShapeNo] as MyLinkLine;
                if (aLine.StartSpNo > -1)
                    RemoveLinklineShape(MyShapes[aLine.StartSpNo], aShapeNo);

                if (aLine.EndSpNo > -1)
                    RemoveLinklineShape(MyShapes[aLine.EndSpNo], aShapeNo);
            }
        }

        /// <summary>
        /// Removes the shape with id aShapeId from MyShapes while keeping every stored position
        /// pointing at the same shape. First, every parent, child, link and line-end position above
        /// the removed one is lowered by one. Then the array is shifted down, ShapeNo is renumbered
        /// and the array shrinks by one. Example: removing position 3 of 6 turns a stored 5 into 4
        /// and leaves 2 unchanged. Stored values equal to the removed position are not changed
        /// here.
        /// </summary>
        private void SUB_RemoveShapeAndMoveOthers(int aShapeId)
        {
            int aShapeNo = GetShapeNoById(aShapeId);

            int i = 0;
            for (i = 0; i < GetShapesCount(); i++)
            {
                if (MyShapes[i].ParentShapeNo > aShapeNo)
                    MyShapes[i].ParentShapeNo = MyShapes[i].ParentShapeNo - 1;

                int j = 0;
                for (j = 0; j < MyShapes[i].ChildShapesNo.Length; j++)
                {
                    if (MyShapes[i].ChildShapesNo[j] > aShapeNo)
                        MyShapes[i].ChildShapesNo[j] = MyShapes[i].ChildShapesNo[j] - 1;
                }

                for (j = 0; j < MyShapes[i].LinkShapesNo.Length; j++)
                {
                    if (MyShapes[i].LinkShapesNo[j] > aShapeNo)
                        MyShapes[i].LinkShapesNo[j] = MyShapes[i].LinkShapesNo[j] - 1;
                }

                if (MyShapes[i] is MyLinkLine)
                {
                    MyLinkLine aLine = MyShapes[i] as MyLinkLine;
                    if (aLine.StartSpNo > aShapeNo)
                        aLine.StartSpNo = aLine.StartSpNo - 1;
                    if (aLine.EndSpNo > aShapeNo)
                        aLine.EndSpNo = aLine.EndSpNo - 1;
                }
            }

            // The shape is kept in aShape before the shift overwrites its slot, so it can still be
            // disposed after the array has shrunk.
            int shapesCount = GetShapesCount();
            MyShape aShape = MyShapes[aShapeNo];

            i = aShapeNo;
            // Each moved shape's ShapeNo must match its new index, because the other methods find
            // shapes by position.
            for (i = aShapeNo; i < shapesCount - 1; i++)
            {
                MyShapes[i] = MyShapes[i + 1];
                MyShapes[i].ShapeNo = i;
            }

            MyShapes = (MyShape[])Redim(MyShapes, shapesCount - 1);
            aShape.Dispose();
        }

        /// <summary>
        /// Exchanges the positions of two shapes in MyShapes. Every stored reference to either
        /// position is swapped first: line ends, parents, links and children. Then the shapes are
        /// placed in each other's slots with matching ShapeNo. Swapping a shape with itself returns
        /// at once.
        /// </summary>
        private void SwapShape(MyShape srcShape, MyShape destShape)
        {
            if (srcShape == destShape)
                return;
            int srcNo = srcShape.ShapeNo;
            int destNo = destShape.ShapeNo;

            for (int i = 0; i < GetShapesCount(); i++)
            {
                MyShape shape = this.MyShapes[i];
                if (shape is MyLinkLine)
                {
                    MyLinkLine line = (MyLinkLine)shape;
                    // The else branch stops a value that was just changed from srcNo to destNo
                    // from being flipped back in the same step.
                    if (line.StartSpNo == srcNo)
                        line.StartSpNo = destNo;
                    else if (line.StartSpNo == destNo)
                        line.StartSpNo = srcNo;

                    if (line.EndSpNo == srcNo)
                        line.EndSpNo = destNo;
                    else if (line.EndSpNo == destNo)
                        line.EndSpNo = srcNo;
                }

                if (shape.ParentShapeNo == srcNo)
                    shape.ParentShapeNo = destNo;
                else if (shape.ParentShapeNo == destNo)
                    shape.ParentShapeNo = srcNo;

                for (int j = 0; j < shape.LinkShapesNo.Length; j++)
                {
                    if (shape.LinkShapesNo[j] == srcNo)
                        shape.LinkShapesNo[j] = destNo;
                    else if (shape.LinkShapesNo[j] == destNo)
                        shape.LinkShapesNo[j] = srcNo;
                }

                for (int j = 0; j < shape.ChildShapesNo.Length; j++)
                {
                    if (shape.ChildShapesNo[j] == srcNo)
                        shape.ChildShapesNo[j] = destNo;
                    else if (shape.ChildShapesNo[j] == destNo)
                        shape.ChildShapesNo[j] = srcNo;
                }
            }

            // srcNo and destNo were read into locals beforehand because the ShapeNo assignments
            // below change the shapes' own numbers partway through the swap.
            MyShapes[destNo] = srcShape;
            MyShapes[destNo].ShapeNo = destNo;

            MyShapes[srcNo] = destShape;
            MyShapes[srcNo].ShapeNo = srcNo;
        }


        /// <summary>
        /// Passes a clip rectangle from the origin to Int32.MaxValue on both axes to ClipCursor.
        /// This widens any earlier cursor limit to that whole range.
        /// </summary>
        private void UnlockCursor()//解除鎖定游標的範圍
        {
            Rect r1;
            r1 = default(Rect);
            r1.Top = 0;
            r1.Left = 0;
            r1.Bottom = Int32.MaxValue;
            r1.Right = Int32.MaxValue;

            ClipCursor(ref r1);
        }

        /// <summary>
        /// Writes to the value label only when one has been assigned; with no label set, the text
        /// is dropped.
        /// </summary>
        private void UpdateLabelValue(string astring)
        {
            if (_LabelValue != null)
                _LabelValue.Text = astring;
        }

        /// <summary>
        /// Converts the control point through GetPointByMode before display, so the label shows
        /// that mode's coordinates as (x,y) rather than raw mouse pixels. Nothing happens when no
        /// label is assigned.
        /// </summary>
        private void UpdateLabelXY(int x, int y)
        {
            Point thePos = new Point(0, 0);
            Point theRealPos = new Point(0, 0);

            if (_LabelXY != null)
            {
                thePos.X = x;
                thePos.Y = y;
                theRealPos = GetPointByMode(thePos);
                _LabelXY.Text = "(" + theRealPos.X.ToString() + "," + theRealPos.Y.ToString() + ")";
            }
        }

        /// <summary>
        /// Only the left button acts, and nothing happens while actionType is Close. In Selecting
        /// or RotateSelecting, the press is tested in this order: hot points and text points of the
        /// selected shapes, then the selected shapes themselves, then unselected shapes from the
        /// top down. The first hit sets actionType and returns. In Drawing, the snapped press point
        /// is added to WorkingShape, which is created from DrawType when none exists.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int i, j;
            MyShape[] arraySelected = new MyShape[0];
            Rectangle r1;
            Point thePoint = new Point(0, 0);

            if (actionType == MyActionType.Close) return;

            if (e.Button == MouseButtons.Left)
            {
                // Both positions start at the raw press point and may be replaced below by a hot
                // point, a text point or a snapped point. ChildWorkingShape and SmallShape are
                // cleared so that no value from an earlier press remains.
                originPosition = new Point(e.X, e.Y);
                dragPosition = originPosition;
                flagMouseDown = true;
                ChildWorkingShape = null;
                SmallShape = null;

                switch (actionType)
                {
                    case MyActionType.Selecting:
                    case MyActionType.RotateSelecting:
                        lastAction = actionType;
                        for (i = 0; i < GetWorkingShapesCount(); i++)
                        {
                            // A selected free line has its hot-point and text checks skipped;
                            // the other selected shapes are still tested.
                            if (WorkingShapes[i] is MyFreeLine)
                                continue;

                            WorkingShape = WorkingShapes[i];
                            // If several children are hit, the last one in ChildShapesNo becomes
                            // ChildWorkingShape.
                            for (j = 0; j < WorkingShape.ChildShapesNo.Length; j++)
                                if (MyShapes[WorkingShape.ChildShapesNo[j]].IsClickedMe(originPosition))
                                    ChildWorkingShape = MyShapes[WorkingShape.ChildShapesNo[j]];

                            //判斷目前所挑選的圖形的端點是否有被選中
                            if (WorkingShape.InWhichHot(originPosition) > -1)//判斷目前所挑選的圖形的端點是否有被選中
                            {
                                // For shapes other than link lines, originPosition moves to the
                                // position of the hit hot point, so resizing or rotating starts
                                // from it. On a MyRectangle, hot ids above 3 use the point id
                                // minus 4; for example, id 5 uses point 1.
                                if (!(WorkingShape is MyLinkLine))
                                    originPosition = Point.Round(WorkingShape.GetPointInZoom(WorkingShape is MyRectangle && WorkingShape.SelectedHotId > 3 ? WorkingShape.SelectedHotId - 4 : WorkingShape.SelectedHotId));

                                // When resizing or rotating is disabled, the mode stays as it is,
                                // but the press still returns here and no other selection test is
                                // made.
                                if (actionType == MyActionType.Selecting)
                                    if (_ResizeEnable)
                                        actionType = MyActionType.Resizing;

                                if (actionType == MyActionType.RotateSelecting)
                                    if (_RotateEnable)
                                        actionType = MyActionType.Rotating;
                                return;
                            }

                            //判斷目前所挑選的圖形的註解是否是 文字相關之控制點是否有被選中 
                            if (WorkingShape.Info.Length > 0)
                            {
                                // Text points are tested only for shapes with non-empty Info. A
                                // hit moves originPosition to TextOutPoint, and only the Selecting
                                // mode switches to text dragging, so in RotateSelecting the press
                                // simply returns.
                                if (WorkingShape.InTextPointHot(originPosition))
                                {
                                    originPosition = Point.Round(WorkingShape.TextOutPoint);
                                    if (actionType == MyActionType.Selecting)
                                        actionType = MyActionType.DraggingTextoutPoint;
                                    return;
                                }
                            }
                        }

                        //判斷目前所挑選的圖形是否有被選中
                        for (i = 0; i < GetWorkingShapesCount(); i++)
                        {
                            WorkingShape = WorkingShapes[i];
                            // A press inside a shape that is already selected keeps the selection
                            // and decides between deselecting it, adding a shape beneath it, or
                            // dragging.
                            if (IsClickedMeForShape(WorkingShapes[i], originPosition))
                            {
                                // ModifierKeys must equal Shift exactly, so Shift combined with
                                // another modifier takes the other branch. With Shift, a shape
                                // that is also under the cursor and inside this shape's zoomed
                                // bounds is added; if there is none, the clicked shape is removed
                                // from the selection. Without _OperateAllLayer, only shapes on
                                // CurrentLayerId count.
                                if (ModifierKeys == Keys.Shift)
                                {
                                    SmallShape = null;
                                    arraySelected = (MyShape[])Redim(arraySelected, 1);
                                    arraySelected[0] = WorkingShapes[i];
                                    r1 = GetShapesRectangleInZoom(arraySelected);

                                    for (j = 0; j < GetShapesCount(); j++)
                                    {
                                        if (_OperateAllLayer)
                                        {
                                            thePoint = new Point(r1.Location.X + r1.Width, r1.Location.Y + r1.Height);
                                            if (MyShapes[j] != WorkingShapes[i] && IsClickedMeForShape(MyShapes[j], originPosition) &&
                                                IsInRegion(r1.Location, thePoint, MyShapes[j]))
                                            {
                                                AddWorkingShapes(MyShapes[j]);
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            thePoint = new Point(r1.Location.X + r1.Width, r1.Location.Y + r1.Height);
                                            if (MyShapes[j].LayerId == CurrentLayerId && MyShapes[j] != WorkingShapes[i] &&
                                                IsClickedMeForShape(MyShapes[j], originPosition) &&
                                                IsInRegion(r1.Location, thePoint, MyShapes[j]))
                                            {
                                                AddWorkingShapes(MyShapes[j]);
                                                return;
                                            }
                                        }
                                    }

                                    RemoveWorkingShape(WorkingShapes[i]);
                                    return;
                                }
                                else
                                {
                                    // Without Shift, the first such inner shape in MyShapes order
                                    // is kept in SmallShape and actionType becomes Dragging.
                                    // ShapeSelected receives the clicked shape as both the old and
                                    // the new selection.
                                    SmallShape = null;
                                    arraySelected = (MyShape[])Redim(arraySelected, 1);
                                    arraySelected[0] = WorkingShapes[i];
                                    r1 = GetShapesRectangleInZoom(arraySelected);

                                    for (j = 0; j < GetShapesCount(); j++)
                                    {
                                        if (_OperateAllLayer)
                                        {
                                            thePoint = new Point(r1.Location.X + r1.Width, r1.Location.Y + r1.Height);
                                            if (MyShapes[j] != WorkingShapes[i] && IsClickedMeForShape(MyShapes[j], originPosition) &&
                                                IsInRegion(r1.Location, thePoint, MyShapes[j]))
                                            {
                                                SmallShape = MyShapes[j];
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            thePoint = new Point(r1.Location.X + r1.Width, r1.Location.Y + r1.Height);
                                            if (MyShapes[j].LayerId == CurrentLayerId && MyShapes[j] != WorkingShapes[i] &&
                                                IsClickedMeForShape(MyShapes[j], originPosition) &&
                                                IsInRegion(r1.Location, thePoint, MyShapes[j]))
                                            {
                                                SmallShape = MyShapes[j];
                                                break;
                                            }
                                        }
                                    }

                                    actionType = MyActionType.Dragging;
                                    if (ShapeSelected != null)
                                    {
                                        ShapeSelectedEventArgs e2 = new ShapeSelectedEventArgs(WorkingShapes[i], WorkingShapes[i]);
                                        ShapeSelected(this, e2);
                                    }
                                    return;
                                }
                            }
                        }

                        // Reached when the press missed every selected shape. The event reports
                        // the first selected shape as old and null as new before the selection may
                        // be replaced.
                        if (WorkingShapes.Length > 0)
                        {
                            if (ShapeSelected != null)
                            {
                                ShapeSelectedEventArgs e2 = new ShapeSelectedEventArgs(WorkingShapes[0], null);
                                ShapeSelected(this, e2);
                            }
                        }

                        //指標所指到的圖形當做目前所挑選的圖形(子件不算在內)
                        arraySelected = (MyShape[])Redim(arraySelected, 0);
                        for (i = GetShapesCount() - 1; i >= 0; i--)//每次只能選最上層的圖形
                        {

                            // Candidates must be on a visible layer, be hit by the press, and get
                            // -1 from IsInWorkingShape. Because the scan runs from the last index
                            // down, arraySelected lists the topmost shape first. Without
                            // _OperateAllLayer, only the current layer is searched.
                            if (_OperateAllLayer)
                            {
                                if (MyLayers[GetLayerNoById(MyShapes[i].LayerId)].Visible && IsClickedMeForShape(MyShapes[i], originPosition) && IsInWorkingShape(MyShapes[i]) == -1)
                                {
                                    arraySelected = (MyShape[])Redim(arraySelected, arraySelected.Length + 1);
                                    arraySelected[arraySelected.Length - 1] = MyShapes[i];
                                }
                            }
                            else
                            {
                                if (MyShapes[i].LayerId == _CurrentLayerId && MyLayers[GetLayerNoById(_CurrentLayerId)].Visible && IsInWorkingShape(MyShapes[i]) == -1 && IsClickedMeForShape(MyShapes[i], originPosition))
                                {
                                    arraySelected = (MyShape[])Redim(arraySelected, arraySelected.Length + 1);
                                    arraySelected[arraySelected.Length - 1] = MyShapes[i];
                                }
                            }
                        }

                        //優先選取線屬性的圖形
                        for (i = 0; i < arraySelected.Length; i++)
                        {
                            // The topmost link line without a parent wins over every other
                            // candidate. Shapes with a parent are not picked by either pass.
                            if (arraySelected[i] is MyLinkLine && !arraySelected[i].HasParentShape())
                            {
                                WorkingShape = arraySelected[i];
                                arraySelected = (MyShape[])Redim(arraySelected, 0);
                                // With Shift, the line is added, and ShapeSelected fires only when
                                // the selection now holds more than one shape.
                                if (ModifierKeys == Keys.Shift)//按下Shift時是累加所選到的圖形
                                {
                                    AddWorkingShapes(WorkingShape);//將所選到的圖形加入至目前所挑選的圖形集合中(按shift時累加所選到的圖形)
                                    if (ShapeSelected != null && GetWorkingShapesCount() > 1)
                                        ShapeSelected(this, new ShapeSelectedEventArgs(WorkingShapes[0], WorkingShape));
                                    return;
                                }
                                else
                                {
                                    // Otherwise the selection is replaced by this shape alone. The
                                    // event carries the previously first selected shape as the old
                                    // value, or null when nothing was selected.
                                    if (GetWorkingShapesCount() == 0)
                                    {
                                        AddWorkingShapes(WorkingShape);
                                        //此為自定義之事件
                                        if (ShapeSelected != null)
                                        {
                                            ShapeSelectedEventArgs e2 = new ShapeSelectedEventArgs(null, WorkingShape);
                                            ShapeSelected(this, e2);
                                        }//end of custmize event
                                    }
                                    else
                                    {
                                        MyShape shape = this.WorkingShapes[0];
                                        RemoveAllWorkingShapes();
                                        AddWorkingShapes(WorkingShape);
                                        //此為自定義之事件
                                        if (ShapeSelected != null)
                                        {
                                            ShapeSelectedEventArgs e2 = new ShapeSelectedEventArgs(shape, WorkingShape);
                                            ShapeSelected(this, e2);
                                        }//end of custmize event
                                    }
                                }

                                actionType = MyActionType.Dragging;//預設為拖曳
                                return;
                            }
                        }//end of For

                        // This second pass applies the same Shift and event rules to the topmost
                        // candidate that is neither a link line nor a child.
                        for (i = 0; i < arraySelected.Length; i++)
                        {
                            if (!(arraySelected[i] is MyLinkLine) && !arraySelected[i].HasParentShape())
                            {
                                WorkingShape = arraySelected[i];
                                arraySelected = (MyShape[])Redim(arraySelected, 0);//清空所選到的圖形
                                if (ModifierKeys == Keys.Shift)//按下Shift時是累加所選到的圖形
                                {
                                    AddWorkingShapes(WorkingShape);//將所選到的圖形加入至目前所挑選的圖形集合中(按shift時累加所選到的圖形)
                                    if (ShapeSelected != null && GetWorkingShapesCount() > 1)
                                        ShapeSelected(this, new ShapeSelectedEventArgs(WorkingShapes[0], WorkingShape));
                                    return;
                                }
                                else
                                {
                                    if (GetWorkingShapesCount() == 0)
                                    {
                                        AddWorkingShapes(WorkingShape);
                                        //此為自定義之事件
                                        if (ShapeSelected != null)
                                        {
                                            ShapeSelectedEventArgs e2 = new ShapeSelectedEventArgs(null, WorkingShape);
                                            ShapeSelected(this, e2);
                                        }//end of custmize event
                                    }
                                    else
                                    {
                                        MyShape shape = this.WorkingShapes[0];
                                        RemoveAllWorkingShapes();
                                        AddWorkingShapes(WorkingShape);
                                        //此為自定義之事件
                                        if (ShapeSelected != null)
                                        {
                                            ShapeSelectedEventArgs e2 = new ShapeSelectedEventArgs(shape, WorkingShape);
                                            ShapeSelected(this, e2);
                                        }//end of custmize event
                                    }
                                }

                                actionType = MyActionType.Dragging;//預設為拖曳
                                return;
                            }
                        }//end of For

                        // A press that hit no selectable shape clears the selection, and
                        // actionType stays in its selecting mode.
                        arraySelected = (MyShape[])Redim(arraySelected, 0);//清空所選到的圖形
                        RemoveAllWorkingShapes();//clear目前所挑選的圖形集合
                        break;
                    case MyActionType.Drawing:
                        RemoveAllWorkingShapes();//按下游標時，目前所挑選的圖形會改變為畫圖模式
                        if (_ReturnToSelecting)
                            lastAction = MyActionType.Selecting;
                        else
                            lastAction = MyActionType.Drawing;

                        int tempX = e.X;
                        int tempY = e.Y;
                        // The press point is snapped to the grid or to shape edges before it
                        // becomes a vertex. tempX and tempY keep that snapped value for use after
                        // the point is constrained.
                        SnapXY(ref tempX, ref tempY);
                        dragPosition = new Point(tempX, tempY);
                        originPosition = dragPosition;
                        if (WorkingShape == null)
                        {
                            WorkingShape = CreateShapeByDtTool(DrawType);
                            // ShapeNo is set to the current count, which is the position just past
                            // the last shape in MyShapes.
                            WorkingShape.ShapeNo = GetShapesCount();
                            if (WorkingShape is MyLinkLine)//線條
                            {
                                MyLinkLine aLine = WorkingShape as MyLinkLine;
                                PointF theStartPoint = dragPosition;
                                // A new link line is passed to GetMainShape by reference, with the
                                // press point as its start end, so both the line and the point can
                                // be updated there.
                                GetMainShape(ref aLine, MyLinklineEndPoint.Start, ref theStartPoint);
                            }
                        }

                        // DrawMakeSquareorHV may adjust dragPosition relative to an anchor. For a
                        // polyline the anchor is the last point, so each segment is constrained
                        // from the previous vertex; for any other shape it is the first point.
                        if (WorkingShape is MyPolyLine)//polyline
                        {
                            if (WorkingShape.GetPointsCount() > 0)
                                DrawMakeSquareorHV(WorkingShape, Point.Round(WorkingShape.GetPointInZoom(WorkingShape.GetPointsCount() - 1)), ref dragPosition);
                        }
                        else
                        {
                            if (WorkingShape.GetPointsCount() > 0)
                                DrawMakeSquareorHV(WorkingShape, Point.Round(WorkingShape.GetPointInZoom(0)), ref dragPosition);
                        }

                        // After the point is added, dragPosition returns to the snapped press
                        // point, while originPosition takes the last stored point in zoomed
                        // coordinates. The two can differ when the point was constrained.
                        WorkingShape.AddPointByMouse(dragPosition);
                        dragPosition = new Point(tempX, tempY);
                        originPosition = Point.Round(WorkingShape.GetPointInZoom(WorkingShape.GetPointsCount() - 1));

                        break;
                }
            }
        }
    }
}
