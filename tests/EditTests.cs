/*
 * Tests of the editing operations called through MyCAD's public methods: grouping, stacking order,
 * align and flip, locking, copy, cut and paste with links, the undo list and its size bound, and
 * deletes that take attached lines with them. Run turns grid snapping off, so every coordinate
 * asserted is exactly what was added or moved. Rect adds a rectangle by its corners and returns
 * its id; Box reads a single shape's bounding box; Order lists ids in drawing order; Select
 * replaces the selection. Each test builds its shapes, acts, then asserts positions, parent and
 * child numbers and order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;
using Xunit;

// Jobs 7-13: group, order, align/flip, lock, clipboard, undo and delete, through MyCAD's public methods.
public class EditTests
{
    static void Run(Action<MyCAD> act)
    {
        Form form;
        MyCAD cad = CadHost.Show(out form);
        cad.Snap = false;
        // The form is closed and disposed in finally even when an assertion throws.
        try { act(cad); } finally { form.Close(); form.Dispose(); }
    }

    static int Rect(MyCAD cad, float x, float y, float w, float h)
    {
        // Corners run clockwise from the top-left; the return value is the id, or -1 if the add is
        // refused.
        return cad.AddShapeByCode(cad, "r", MyDrawType.Rectangle,
            new[] { new PointF(x, y), new PointF(x + w, y), new PointF(x + w, y + h), new PointF(x, y + h) }, 0, "");
    }

    static MyShape S(MyCAD cad, int id) { return cad.GetShapeById(id); }
    static Rectangle Box(MyCAD cad, int id) { return cad.GetShapesRectangle(new[] { S(cad, id) }); }
    /// <summary>
    /// Lists ids by shape number, so the string shows the drawing order; for example "1,2,0" means
    /// shape id 0 is now drawn last.
    /// </summary>
    static string Order(MyCAD cad) { return string.Join(",", Enumerable.Range(0, cad.GetShapesCount()).Select(i => cad.GetShapeByNo(i).ShapeId)); }
    /// <summary>
    /// Clears the selection first, then adds each id in the given order, so the result is exactly
    /// these shapes.
    /// </summary>
    static void Select(MyCAD cad, params int[] ids) { cad.DeSelectedAllShapesByCode(); foreach (int id in ids) cad.SelectShapeByCode(id, false); }

    [Fact]
    public void GroupWorkingShapes_GroupsTheSelection_AndUngroupShapeGivesItBack()
    {
        Run(cad =>
        {
            int a = Rect(cad, 10, 10, 50, 40), b = Rect(cad, 100, 20, 30, 30), c = Rect(cad, 200, 50, 20, 20);
            Select(cad, b, a);
            int g = cad.GroupWorkingShapes();
            MyShape grp = S(cad, g);
            Assert.IsType<MyGroup>(grp);
            // Children in drawing order, whatever order they were selected in.
            Assert.Equal(new[] { S(cad, a).ShapeNo, S(cad, b).ShapeNo }, grp.ChildShapesNo);
            // The two members take the group's shape number as parent; c keeps -1, meaning no
            // parent.
            Assert.Equal(new[] { grp.ShapeNo, grp.ShapeNo, -1 }, new[] { a, b, c }.Select(id => S(cad, id).ParentShapeNo));
            // The union of a (10..60, 10..50) and b (100..130, 20..50) is 10..130 by 10..50, so
            // 120 wide and 40 high.
            Assert.Equal(new Rectangle(10, 10, 120, 40), Box(cad, g));
            // The new group replaces its members in the selection.
            Assert.Same(grp, cad.GetSelectedShapes().Single());
            // One shape alone is no group.
            Select(cad, c);
            Assert.Equal(-1, cad.GroupWorkingShapes());

            // The group shape is removed and the count falls back to the three rectangles.
            cad.UngroupShape(grp, true);
            Assert.Null(S(cad, g));
            Assert.Equal(3, cad.GetShapesCount());
            Assert.True(new[] { a, b, c }.All(id => S(cad, id).ParentShapeNo == -1));
        });
    }

    [Fact]
    public void BringToFront_SendToBack_AndTheirSteps_ReorderTheShapes_GroupWithItsChildren()
    {
        Run(cad =>
        {
            int a = Rect(cad, 10, 10, 20, 20), b = Rect(cad, 40, 10, 20, 20), c = Rect(cad, 70, 10, 20, 20);
            cad.BringToFront(S(cad, a), true);
            Assert.Equal($"{b},{c},{a}", Order(cad));
            cad.SendToBack(S(cad, a), true);
            Assert.Equal($"{a},{b},{c}", Order(cad));
            // A step moves a shape by one place only: a goes from first to second.
            cad.BringToFrontByStep(S(cad, a), true);
            Assert.Equal($"{b},{a},{c}", Order(cad));
            cad.SendToBackByStep(S(cad, a), true);
            Assert.Equal($"{a},{b},{c}", Order(cad));

            Select(cad, a, b);
            int g = cad.GroupWorkingShapes();
            cad.SendToBack(S(cad, g), true);
            // The group now comes before c; its children still belong to it.
            Assert.True(S(cad, g).ShapeNo < S(cad, c).ShapeNo);
            Assert.Equal(new[] { S(cad, a).ShapeNo, S(cad, b).ShapeNo }, S(cad, g).ChildShapesNo);
            Assert.Equal(S(cad, g).ShapeNo, S(cad, a).ParentShapeNo);
            // Bringing the group to the front again keeps its children's parent number in step
            // with its new shape number.
            cad.BringToFront(S(cad, g), true);
            Assert.True(S(cad, g).ShapeNo > S(cad, c).ShapeNo);
            Assert.Equal(S(cad, g).ShapeNo, S(cad, b).ParentShapeNo);
        });
    }

    [Fact]
    public void Align_LinesUpTheSelection_AndFlipMirrorsAShape()
    {
        Run(cad =>
        {
            int a = Rect(cad, 10, 10, 50, 40), b = Rect(cad, 100, 20, 30, 30);
            Select(cad, a, b);
            // After AlignRight, b (30 wide) spans 30..60; the centre checks below then move b to
            // 20..50 and 15..45, as the box check confirms.
            cad.AlignLeft(); Assert.Equal(10, Box(cad, b).Left); Assert.Equal(10, Box(cad, a).Left);
            cad.AlignRight(); Assert.Equal(60, Box(cad, b).Right); Assert.Equal(60, Box(cad, a).Right);
            cad.AlignTop(); Assert.Equal(10, Box(cad, b).Top);
            cad.AlignBottom(); Assert.Equal(50, Box(cad, b).Bottom); Assert.Equal(50, Box(cad, a).Bottom);
            cad.AlignHorizontalCenter(); Assert.Equal(35, S(cad, b).CenterPoint.X); Assert.Equal(35, S(cad, a).CenterPoint.X);
            cad.AlignVerticalCenter(); Assert.Equal(30, S(cad, b).CenterPoint.Y); Assert.Equal(30, S(cad, a).CenterPoint.Y);
            Assert.Equal(new Rectangle(20, 15, 30, 30), Box(cad, b));
            int im = cad.AddImageShapeByCode("img", new Point(600, 100), new Bitmap(40, 30)), r = Rect(cad, 120, 80, 100, 70);
            // The image's centre is its corner plus half the bitmap: 600 + 20 and 100 + 15.
            Assert.Equal(new PointF(620, 115), S(cad, im).CenterPoint);
            Select(cad, im, r);
            cad.AlignHorizontalCenter();
            // Comparing left + right sums checks that the two box centres match without halving.
            Assert.Equal(Box(cad, r).Left + Box(cad, r).Right, Box(cad, im).Left + Box(cad, im).Right);

            int l = cad.AddShapeByCode(cad, "l", MyDrawType.Line, new[] { new PointF(10, 100), new PointF(50, 130) }, 0, "");
            cad.FlipHorizontal(S(cad, l));
            // A horizontal flip mirrors each X about the line's middle, so 10 and 50 trade places
            // while Y stays.
            Assert.Equal(new[] { new PointF(50, 100), new PointF(10, 130) }, S(cad, l).ThePoints);
            cad.FlipVertical(S(cad, l));
            Assert.Equal(new[] { new PointF(50, 130), new PointF(10, 100) }, S(cad, l).ThePoints);
            // A group's children are mirrored about the group's middle; a rectangle keeps its box.
            Select(cad, a, b);
            int g = cad.GroupWorkingShapes();
            Rectangle ra = Box(cad, a), rb = Box(cad, b), rg = Box(cad, g);
            cad.FlipHorizontal(S(cad, g));
            Assert.Equal(rg, Box(cad, g));
            // A mirrored box's new left is the group's left + right minus the old right.
            Assert.Equal(rg.Left + rg.Right - ra.Right, Box(cad, a).Left);
            Assert.Equal(rg.Left + rg.Right - rb.Right, Box(cad, b).Left);
            // Point 1 stays the top-right corner: its X is the mirror of the old left edge.
            Assert.Equal(new PointF(rg.Left + rg.Right - ra.Left, ra.Top), S(cad, a).ThePoints[1]);
        });
    }

    [Fact]
    public void LockUnlockforShapes_LocksAGroupsChildren_WhichThenDoNotMoveResizeOrRotate()
    {
        Run(cad =>
        {
            int a = Rect(cad, 10, 10, 50, 40), b = Rect(cad, 100, 20, 30, 30);
            Select(cad, a, b);
            MyShape g = S(cad, cad.GroupWorkingShapes());
            // Locking through the group locks the children but not the group shape itself.
            cad.LockUnlockforShapes(g, true);
            Assert.True(S(cad, a).Lock && S(cad, b).Lock);
            Assert.False(g.Lock);
            cad.ShapeMove(g, 20, 5);
            // The group's own box still moves by 20,5 while its locked child a stays put.
            Assert.Equal(new Rectangle(30, 15, 120, 40), cad.GetShapesRectangle(new[] { g }));
            Assert.Equal(new Rectangle(10, 10, 50, 40), Box(cad, a));
            cad.SizeShape(S(cad, a), 1, new PointF(90, 10));
            cad.RotateChangeValueforShapes(S(cad, b), new PointF(0, 0), 1f);
            Assert.Equal(new Rectangle(10, 10, 50, 40), Box(cad, a));
            Assert.Equal(new Rectangle(100, 20, 30, 30), Box(cad, b));

            cad.LockUnlockforShapes(g, false);
            cad.ShapeMove(g, 20, 5);
            // a moves only once, so the earlier move never reached it.
            Assert.Equal(new Rectangle(30, 15, 50, 40), Box(cad, a));
        });
    }

    [Fact]
    public void CopyPaste_AddsSelectedOffsetCopies_AndCutRemovesTheOriginals()
    {
        Run(cad =>
        {
            int a = Rect(cad, 10, 10, 50, 40), b = Rect(cad, 100, 20, 30, 30), c = Rect(cad, 200, 20, 10, 10);
            Select(cad, a, b);
            MyShape g = S(cad, cad.GroupWorkingShapes());
            Select(cad, g.ShapeId, c);
            cad.Copy();
            // Copy leaves the canvas unchanged: a, b, c and the group.
            Assert.Equal(4, cad.GetShapesCount());
            // The clipboard holds copies: later changes to the originals do not reach the paste.
            cad.ShapeMove(S(cad, c), 50, 0);
            cad.Paste();
            // The paste adds four shapes: the group, its two children and c.
            Assert.Equal(8, cad.GetShapesCount());
            MyShape[] pasted = cad.GetSelectedShapes();
            Assert.Equal(2, pasted.Length);
            MyShape g2 = pasted.Single(s => s is MyGroup), c2 = pasted.Single(s => !(s is MyGroup));
            // Copies land 4 pixels right of and below the copied position: c at 200,20 goes to
            // 204,24, not to where it was moved.
            Assert.Equal(new Rectangle(204, 24, 10, 10), cad.GetShapesRectangle(new[] { c2 }));
            Assert.Equal(new Rectangle(14, 14, 120, 40), cad.GetShapesRectangle(new[] { g2 }));
            // The pasted group holds the pasted children, not the originals.
            MyShape[] kids = g2.ChildShapesNo.Select(n => cad.GetShapeByNo(n)).ToArray();
            Assert.Equal(new[] { new Rectangle(14, 14, 50, 40), new Rectangle(104, 24, 30, 30) }, kids.Select(k => cad.GetShapesRectangle(new[] { k })));
            Assert.True(kids.All(k => k.ParentShapeNo == g2.ShapeNo && k.ShapeId != a && k.ShapeId != b));

            Select(cad, c);
            cad.Cut();
            Assert.Null(S(cad, c));
            cad.Paste();
            // Cut removed c, leaving 7, and the paste brings the count back to 8; the copy is made
            // from c's moved place, 250,20.
            Assert.Equal(8, cad.GetShapesCount());
            Assert.Equal(new Rectangle(254, 24, 10, 10), cad.GetShapesRectangle(cad.GetSelectedShapes()));
            // Undo takes the paste away, then brings back what Cut deleted.
            cad.PopfromUndoRedoShapeList();
            Assert.Equal(7, cad.GetShapesCount());
            cad.PopfromUndoRedoShapeList();
            Assert.Equal(new Rectangle(250, 20, 10, 10), Box(cad, c));

            // Links among the copied shapes are kept for the copies; links to shapes not copied are dropped.
            MyShape p = S(cad, Rect(cad, 400, 400, 40, 40)), q = S(cad, Rect(cad, 600, 400, 40, 40));
            p.AddLinkPoint(new PointF(440, 420));
            q.AddLinkPoint(new PointF(600, 420));
            // The link points sit at p's right middle and q's left middle; n is the count before
            // the copy, so the pasted p, q and line take numbers n to n + 2.
            int link = cad.CreateLink("l", p, 0, q, 0), n = cad.GetShapesCount();
            Select(cad, p.ShapeId, q.ShapeId, link);
            cad.Copy();
            cad.Paste();
            MyShape p2 = cad.GetShapeByNo(n), q2 = cad.GetShapeByNo(n + 1), line2 = cad.GetShapeByNo(n + 2);
            Assert.Equal(line2.ShapeId, cad.IsLinked(p2, q2));
            cad.ShapeMove(p2, 0, 30);
            // The pasted link point is 440,420 moved by 4,4, then 30 down by the move, giving
            // 444,454.
            Assert.Equal(new PointF(444, 454), line2.ThePoints[0]);
            // p alone, with two links to shapes not copied: the copy lists neither.
            MyShape r = S(cad, Rect(cad, 400, 600, 40, 40));
            p.AddLinkPoint(new PointF(420, 440));
            r.AddLinkPoint(new PointF(420, 600));
            // p now has two links: l to q and m to r, neither of them copied this time.
            cad.CreateLink("m", p, 1, r, 0);
            n = cad.GetShapesCount();
            Select(cad, p.ShapeId);
            cad.Copy();
            cad.Paste();
            Assert.Empty(cad.GetShapeByNo(n).LinkShapesNo);
        });
    }

    [Fact]
    public void PopfromUndoRedoShapeList_UndoesEachRecordedChange_NewestFirst()
    {
        Run(cad =>
        {
            int a = Rect(cad, 10, 10, 50, 40), b = Rect(cad, 100, 20, 30, 30), c = Rect(cad, 200, 20, 10, 10);
            Select(cad, a, b);
            int g = cad.GroupWorkingShapes();
            cad.DeSelectedAllShapesByCode();
            CadHost.Drag(cad, 30, 30, 60, 50);
            // The drag starts inside a and moves it by 30,20; its grouped sibling moves too, as
            // the group box shows.
            Assert.Equal(new Rectangle(40, 30, 50, 40), Box(cad, a));
            Assert.Equal(new Rectangle(40, 30, 120, 40), Box(cad, g));
            cad.SendToBack(S(cad, g), true);
            // Sending the group back puts it before c, but still after its children.
            Assert.Equal($"{a},{b},{g},{c}", Order(cad));
            Select(cad, c);
            cad.Delete();
            Assert.Null(S(cad, c));

            // Undo restores c with its place in the order as well as its box.
            Assert.Equal(5, cad.PopfromUndoRedoShapeList());
            Assert.Equal($"{a},{b},{g},{c}", Order(cad));
            Assert.Equal(new Rectangle(200, 20, 10, 10), Box(cad, c));
            Assert.Equal(4, cad.PopfromUndoRedoShapeList());
            Assert.Equal($"{a},{b},{c},{g}", Order(cad));
            Assert.Equal(3, cad.PopfromUndoRedoShapeList());
            Assert.Equal(new Rectangle(10, 10, 50, 40), Box(cad, a));
            Assert.Equal(new Rectangle(10, 10, 120, 40), Box(cad, g));
            // Undoing the group removes the group shape and clears the parent number on its
            // children.
            Assert.Equal(2, cad.PopfromUndoRedoShapeList());
            Assert.Null(S(cad, g));
            Assert.Equal(-1, S(cad, a).ParentShapeNo);
            Assert.Equal(1, cad.PopfromUndoRedoShapeList());
            Assert.Equal($"{a},{b}", Order(cad));
            // The two remaining adds are undone, and after that the list is empty and the pop
            // returns -1.
            cad.PopfromUndoRedoShapeList();
            Assert.Equal(-1, cad.PopfromUndoRedoShapeList());
            Assert.Equal(0, cad.GetShapesCount());
        });
    }

    [Fact]
    public void UndoRedoSize_BoundsTheSteps_ClearAllUndoStuffEmptiesThem_AndUngroupIsUndone()
    {
        Run(cad =>
        {
            cad.UndoRedoSize = 2;
            int a = Rect(cad, 10, 10, 20, 20), b = Rect(cad, 40, 10, 20, 20);
            Select(cad, a, b);
            cad.GroupWorkingShapes();
            // Delete takes the group together with both children.
            cad.Delete();
            // Two more steps push out the oldest ones, the last being the delete's three entries.
            Rect(cad, 70, 10, 20, 20); Rect(cad, 100, 10, 20, 20);
            // Only the two newest steps, the last two rectangles, are still on the list; after
            // them the pops return -1, and the deleted group does not come back.
            Assert.Equal(0, cad.PopfromUndoRedoShapeList());
            Assert.Equal(-1, cad.PopfromUndoRedoShapeList());
            Assert.Equal(-1, cad.PopfromUndoRedoShapeList());
            Assert.Equal(0, cad.GetShapesCount());

            a = Rect(cad, 10, 10, 20, 20); b = Rect(cad, 40, 10, 20, 20);
            Select(cad, a, b);
            int g = cad.GroupWorkingShapes();
            cad.ClearAllUndoStuff();
            // Clearing the undo list removes nothing from the canvas: the group and both
            // rectangles remain.
            Assert.Equal(-1, cad.PopfromUndoRedoShapeList());
            Assert.Equal(3, cad.GetShapesCount());

            cad.UngroupShape(S(cad, g), true);
            // Undoing the ungroup brings a group back, selected, with the same children in drawing
            // order.
            cad.PopfromUndoRedoShapeList();
            MyShape g2 = cad.GetSelectedShapes().Single();
            Assert.IsType<MyGroup>(g2);
            Assert.Equal(new[] { S(cad, a).ShapeNo, S(cad, b).ShapeNo }, g2.ChildShapesNo);
            Assert.Equal(g2.ShapeNo, S(cad, b).ParentShapeNo);

            // With a size of 0 no step is kept, so the new rectangle cannot be undone and stays.
            cad.UndoRedoSize = 0;
            Rect(cad, 100, 10, 5, 5);
            Assert.Equal(-1, cad.PopfromUndoRedoShapeList());
            Assert.Equal(4, cad.GetShapesCount());
        });
    }

    [Fact]
    public void Delete_TakesTheLinesOfASelectedJunction_FiresShapeDeleted_AndUndoBringsThemBack()
    {
        Run(cad =>
        {
            var deleted = new List<int>();
            cad.ShapeDeleted += (s, e) => deleted.Add(e.DeletedShape.ShapeId);
            int l1 = cad.AddShapeByCode(cad, "l1", MyDrawType.LinkLine, new[] { new PointF(0, 100), new PointF(200, 100) }, 0, "");
            int l2 = cad.AddShapeByCode(cad, "l2", MyDrawType.LinkLine, new[] { new PointF(100, 0), new PointF(100, 100) }, 0, "");
            int r = Rect(cad, 300, 300, 10, 10);
            // Breaking l1 where l2 ends adds a junction node as the last shape, and the count
            // rises from 3 to 5.
            Assert.True(cad.BreakLine((MyLinkLine)S(cad, l2), new PointF(100, 100), (MyLinkLine)S(cad, l1), 0));
            MyShape node = cad.GetShapeByNo(cad.GetShapesCount() - 1);
            Assert.IsType<MyLineLinkLine>(node);
            Assert.Equal(5, cad.GetShapesCount());
            Select(cad, node.ShapeId);
            cad.Delete();
            // Deleting the junction takes every line joined to it, leaving only r; four
            // ShapeDeleted events fire.
            Assert.Equal(r.ToString(), Order(cad));
            Assert.Equal(4, deleted.Count);
            cad.PopfromUndoRedoShapeList();
            Assert.Equal(5, cad.GetShapesCount());
            Assert.NotNull(S(cad, l1)); Assert.NotNull(S(cad, l2)); Assert.NotNull(S(cad, node.ShapeId));
        });
    }

    [Fact]
    public void DeleteSelectedShapes_TakesAttachedLines_DeleteShapeByIdAndDeleteAllShapes_LockedSelectionStays()
    {
        Run(cad =>
        {
            MyShape a = S(cad, Rect(cad, 10, 10, 50, 40)), b = S(cad, Rect(cad, 200, 100, 30, 30));
            int c = Rect(cad, 300, 300, 10, 10);
            a.AddLinkPoint(new PointF(60, 30)); b.AddLinkPoint(new PointF(200, 115));
            int l = cad.CreateLink("l", a, 0, b, 0);
            Select(cad, a.ShapeId);
            a.Lock = true;
            // a is locked, so Delete removes nothing and DeleteSelectedShapes reports false; a, b,
            // c and the line all remain.
            cad.Delete();
            Assert.False(cad.DeleteSelectedShapes());
            Assert.Equal(4, cad.GetShapesCount());
            a.Lock = false;
            Assert.True(cad.DeleteSelectedShapes());
            Assert.Equal($"{b.ShapeId},{c}", Order(cad));
            // Deleting a takes its line and clears b's record of that link.
            Assert.Empty(b.LinkShapesNo);
            cad.PopfromUndoRedoShapeList();
            Assert.NotNull(S(cad, l)); Assert.NotNull(S(cad, a.ShapeId));

            // The true argument records the delete, so the next pop restores c in its old box.
            cad.DeleteShapeById(c, true);
            Assert.Null(S(cad, c));
            cad.PopfromUndoRedoShapeList();
            Assert.Equal(new Rectangle(300, 300, 10, 10), Box(cad, c));

            cad.DeleteAllShapes();
            // After DeleteAllShapes a pop brings nothing back, and the next rectangle gets id 0
            // again.
            cad.PopfromUndoRedoShapeList();
            Assert.Equal(0, cad.GetShapesCount());
            Assert.Equal(0, Rect(cad, 1, 1, 5, 5));

            // Two selected shapes that share a line list it once.
            a = S(cad, Rect(cad, 10, 10, 50, 40)); b = S(cad, Rect(cad, 200, 100, 30, 30));
            a.AddLinkPoint(new PointF(60, 30)); b.AddLinkPoint(new PointF(200, 115));
            cad.CreateLink("l", a, 0, b, 0);
            Select(cad, a.ShapeId, b.ShapeId);
            // The shared line goes only once, so deleting both ends succeeds and only rectangle 0
            // is left.
            Assert.True(cad.DeleteSelectedShapes());
            Assert.Equal("0", Order(cad));
        });
    }
}
