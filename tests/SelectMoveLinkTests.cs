/*
 * Drives a fresh MyCAD with simulated clicks and drags through CadHost, and with its by-code
 * methods, to check which shape a click or band picks, how drags move, resize and rotate the
 * selection, and how link lines are routed, split and kept when shapes move. Each test gets its
 * own control from the constructor with snapping off, and Dispose tears it down after releasing
 * Shift. Rect adds an axis-aligned rectangle and clears the selection, so every test starts with
 * nothing selected. Shift presses or releases the key by writing Mono's keyboard state directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;
using Xunit;

// Jobs 3 (select), 4 (move, resize, rotate) and 6 (link) through MyCAD's mouse handlers and public methods.
public class SelectMoveLinkTests : IDisposable
{
    Form form;
    MyCAD cad;


    public SelectMoveLinkTests()
    {
        cad = CadHost.Show(out form);
        // Snapping is off so dragged points land exactly on the mouse coordinates the tests
        // compare; one test turns it back on.
        cad.Snap = false;
    }

    /// <summary>
    /// Shift is released first so a failing test cannot leave it down for the next one.
    /// </summary>
    public void Dispose() { Shift(false); form.Dispose(); }

    // Mono's X11 driver answers Control.ModifierKeys from its keyboard's key state table (VK_SHIFT = 0x10).
    static void Shift(bool down)
    {
        Type x11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
        object kb = x11.GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        byte[] keys = (byte[])kb.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kb);
        // The high bit 0x80 marks the key as down; zero releases it.
        keys[0x10] = (byte)(down ? 0x80 : 0);
    }

    MyShape Rect(float x, float y, float w, float h)
    {
        int id = cad.AddShapeByCode(cad, "r", MyDrawType.Rectangle, new[] { P(x, y), P(x + w, y), P(x + w, y + h), P(x, y + h) }, 0, "");
        // Whatever the add left selected is cleared, so callers start from an empty selection.
        cad.DeSelectedAllShapesByCode();
        return cad.GetShapeById(id);
    }

    MyShape[] Sel() { return cad.GetSelectedShapes(); }
    static PointF P(float x, float y) { return new PointF(x, y); }

    [Fact]
    public void ClickSelectsTopmostShiftTogglesBandSelectsEmptyClickClears()
    {
        MyShape a = Rect(100, 100, 100, 100), b = Rect(150, 150, 100, 100), c = Rect(400, 100, 50, 50);
        var events = new List<MyShape>();
        // Each event adds its previous and new selection as a pair.
        cad.ShapeSelected += (s, e) => events.AddRange(new[] { e.LastSelectedShape, e.SelectedShape });

        CadHost.Click(cad, 170, 170); // a and b overlap: b is on top
        Assert.Equal(new[] { b }, Sel());
        CadHost.Click(cad, 420, 120);
        Assert.Equal(new[] { c }, Sel());
        // Pairs: (null, b) for the first click; the click on c first clears b, giving (b, null),
        // then selects c, giving (b, c).
        Assert.Equal(new[] { null, b, b, null, b, c }, events);

        Shift(true);
        CadHost.Click(cad, 110, 110); // Shift adds a ...
        // Shift keeps the earlier selection first, so c stays ahead of a.
        Assert.Equal(new[] { c, a }, Sel());
        CadHost.Click(cad, 420, 120); // ... and removes c
        Assert.Equal(new[] { a }, Sel());
        Shift(false);

        CadHost.Click(cad, 600, 600); // empty page
        Assert.Empty(Sel());
        // The band from (90,90) to (300,300) holds a (100..200) and b (150..250) whole; c at x
        // 400..450 lies outside.
        CadHost.Drag(cad, 90, 90, 300, 300); // the band holds a and b, not c
        Assert.Equal(new[] { a, b }, Sel());
    }

    [Fact]
    public void LinkLineWinsOverBoxChildOfGroupAndBandOnCurrentLayer()
    {
        MyShape box = Rect(100, 100, 200, 100);
        box.AddLinkPoint(P(100, 150));
        MyShape other = Rect(500, 100, 100, 100);
        other.AddLinkPoint(P(500, 150));
        cad.LinklineDrawStyle = MyLinklineDrawStyle.Free;
        // Free style gives a straight line from the box's link point (100,150) to (500,150), so
        // its start lies under the box's left edge.
        MyShape line = cad.GetShapeById(cad.CreateLink("l", box, 0, other, 0));
        cad.BringToFront(box, false); // the box is drawn over the line's start
        // (102,150) is inside the box and on the line; the line is picked although the box is
        // drawn over it.
        CadHost.Click(cad, 102, 150);
        Assert.Equal(new[] { line }, Sel());

        int layer0 = cad.CurrentLayerId;
        // onTop is added on the new current layer; below is then moved back to layer 0.
        cad.NewLayer("top", true); // becomes current
        MyShape onTop = Rect(600, 400, 50, 50);
        MyShape below = Rect(600, 500, 50, 50);
        below.LayerId = layer0;
        cad.OperateAllLayer = false;
        // With OperateAllLayer off the band takes only shapes on the current layer.
        CadHost.Drag(cad, 590, 390, 700, 600);
        Assert.Equal(new[] { onTop }, Sel());
        cad.OperateAllLayer = true;
        CadHost.Drag(cad, 590, 390, 700, 600);
        Assert.Equal(new[] { onTop, below }, Sel());
        MyShape p = Rect(100, 300, 50, 50), q = Rect(200, 300, 50, 50);
        // p and q are selected together and grouped, becoming the group's children.
        cad.SelectShapeByCode(p.ShapeId, true);
        cad.SelectShapeByCode(q.ShapeId, false);
        MyShape group = cad.GetShapeById(cad.GroupWorkingShapes());
        bool accept = true;
        MyShape asked = null;
        // The handler records which child was asked about and answers with accept.
        cad.ChildShapeSelected += (s, e) => { asked = e.ChildShape; e.AcceptSelect = accept; };
        CadHost.Click(cad, 220, 320); // a click without moving on the selected group's child
        Assert.Equal(new[] { q }, Sel());
        CadHost.Click(cad, 120, 320); // a child is not picked directly: its group is
        Assert.Equal(new[] { group }, Sel());
        accept = false;
        CadHost.Click(cad, 120, 320); // refused: the group stays selected
        // asked held q after the first child click; it now holds p, so the handler ran for the
        // refused click.
        Assert.Equal(p, asked);
        Assert.Equal(new[] { group }, Sel());
    }

    [Fact]
    public void ByCodeSelectionAndHoverHint()
    {
        MyShape a = Rect(100, 100, 100, 100), b = Rect(300, 100, 100, 100);
        MyShape[] last = null;
        cad.ShapeSelected += (s, e) => last = new[] { e.LastSelectedShape, e.SelectedShape };
        // Selecting a from nothing returns true and fires ShapeSelected with (null, a).
        Assert.True(cad.SelectShapeByCode(a.ShapeId, true));
        Assert.Equal(new[] { null, a }, last);
        Assert.True(cad.SelectShapeByCode(b.ShapeId, false));
        Assert.Equal(new[] { a, b }, last);
        // An unknown id returns false.
        Assert.False(cad.SelectShapeByCode(999, true));
        cad.DeSelectedAllShapesByCode();
        Assert.Empty(Sel());
        cad.SelectAllShapes();
        Assert.Equal(new[] { a, b }, Sel());

        var seen = new List<string>();
        cad.EnterShape += (s, e) => seen.Add("enter " + e.WorkShape.Caption);
        cad.LeaveShape += (s, e) => seen.Add("leave " + e.WorkShape.Caption);
        a.Caption = "A"; b.Caption = "B";
        // The hint is read from MyCAD's private ToolTip field tp.
        ToolTip tip = (ToolTip)typeof(MyCAD).GetField("tp", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cad);
        CadHost.Move(cad, 150, 150, MouseButtons.None);
        Assert.Equal("A", tip.GetToolTip(cad));
        // Moving within A fires nothing new; crossing to B gives leave A then enter B, and the
        // empty page gives leave B.
        CadHost.Move(cad, 160, 160, MouseButtons.None);
        CadHost.Move(cad, 350, 150, MouseButtons.None);
        CadHost.Move(cad, 600, 600, MouseButtons.None);
        Assert.Equal(new[] { "enter A", "leave A", "enter B", "leave B" }, seen);
    }

    [Fact]
    public void DragMovesResizeAndRotateWithTheMouse()
    {
        MyShape r = Rect(100, 100, 100, 100);
        var fired = new List<string>();
        // Each handler only logs its name, so fired keeps the order of events across all the
        // drags.
        ShapeMouseDragResizeRotateEventHandler Log(string n) => (s, e) => fired.Add(n);
        cad.ShapeMouseDragging += Log("dragging"); cad.ShapeMouseDragged += Log("dragged");
        cad.ShapeMouseResizing += Log("resizing"); cad.ShapeMouseResized += Log("resized");
        cad.ShapeMouseRotating += Log("rotating"); cad.ShapeMouseRotated += Log("rotated");

        cad.SelectShapeByCode(r.ShapeId, true);
        // Dragging inside the selected shape moves it by (30, 20): (100,100) becomes (130,120) and
        // (200,200) becomes (230,220).
        CadHost.Drag(cad, 150, 150, 180, 170);
        Assert.Equal(P(130, 120), r.ThePoints[0]);
        Assert.Equal(P(230, 220), r.ThePoints[2]);

        CadHost.Drag(cad, 230, 220, 260, 250); // corner 2 is a hot point
        // Only corner 2 follows the mouse; corner 0 stays.
        Assert.Equal(P(130, 120), r.ThePoints[0]);
        Assert.Equal(P(260, 250), r.ThePoints[2]);
        CadHost.Drag(cad, 260, 185, 290, 185); // the right edge's middle handle (hot id 5) moves only that edge
        Assert.Equal(P(130, 120), r.ThePoints[0]);
        Assert.Equal(P(290, 250), r.ThePoints[2]);
        // Pulling the right edge back from 290 to 260 leaves the box (130,120)-(260,250), whose
        // centre is the (195,185) used for rotation.
        CadHost.Drag(cad, 290, 250, 260, 250);

        cad.DrawType = MyDrawType.RotateSelecting; // centre (195, 185)
        // From the centre, (260,250) is (65,65) and (130,250) is (-65,65), a turn of 90 degrees,
        // so corner 2 ends at (130,250).
        CadHost.Drag(cad, 260, 250, 130, 250); // corner 2 swept a quarter turn about the centre
        Assert.Equal(Math.PI / 2, r.Angle, 3);
        Assert.Equal(130, r.ThePoints[2].X, 1);
        Assert.Equal(250, r.ThePoints[2].Y, 1);
        // Each drag logs its in-progress event twice and its finished event once: one move, three
        // resizes and one rotation make fifteen entries.
        Assert.Equal(new[] { "dragging", "dragging", "dragged", "resizing", "resizing", "resized", "resizing", "resizing", "resized", "resizing", "resizing", "resized", "rotating", "rotating", "rotated" }, fired);

        // A wave line refuses to rotate, and the next click still selects.
        MyShape w = cad.GetShapeById(cad.AddShapeByCode(cad, "w", MyDrawType.WaveLine, new[] { P(400, 500), P(600, 500) }, 0, ""));
        MyShape e = Rect(400, 600, 100, 50);
        cad.SelectShapeByCode(w.ShapeId, true);
        // Still in rotate mode, dragging the wave line's end at (600,500) leaves its angle at 0.
        CadHost.Drag(cad, 600, 500, 600, 400);
        Assert.Equal(0, w.Angle);
        // Selection by click still works after the refused rotation.
        CadHost.Click(cad, 450, 625);
        Assert.Equal(new[] { e }, Sel());
    }

    [Fact]
    public void DragModeLockEnableFlagsConstraintAndGroupChildren()
    {
        MyShape r = Rect(100, 100, 100, 100);
        cad.DragMode = MyDragMode.Horizontal;
        CadHost.Click(cad, 150, 150);
        // Horizontal drag mode keeps dx 20 and drops dy 40, so corner 0 goes from (100,100) to
        // (120,100).
        CadHost.Drag(cad, 150, 150, 170, 190);
        Assert.Equal(P(120, 100), r.ThePoints[0]);
        cad.DragMode = MyDragMode.Both;

        cad.ResizeEnable = false; // the hot point neither resizes nor starts a drag
        // Corner 2 is at (220,200) after the move; with ResizeEnable off it stays there.
        CadHost.Drag(cad, 220, 200, 260, 260);
        Assert.Equal(P(220, 200), r.ThePoints[2]);
        cad.ResizeEnable = true;

        r.Lock = true;
        int resized = 0;
        cad.ShapeMouseResized += (s, e) => resized++;
        CadHost.Click(cad, 150, 150);
        // A locked shape does not move: corner 0 stays at (120,100).
        CadHost.Drag(cad, 150, 150, 190, 190);
        CadHost.Drag(cad, 220, 200, 260, 260); // a locked shape's handle: no resize, no event
        Assert.Equal(P(120, 100), r.ThePoints[0]);
        Assert.Equal(P(220, 200), r.ThePoints[2]);
        Assert.Equal(0, resized);
        r.Lock = false;

        cad.DrawType = MyDrawType.RotateSelecting;
        cad.RotateEnable = false;
        // In rotate mode a click inside still selects; the box's centre is (170,150).
        CadHost.Click(cad, 170, 150);
        // Corner (220,200) is (50,50) from the centre and (120,200) is (-50,50), a quarter turn
        // that is refused while RotateEnable is off.
        CadHost.Drag(cad, 220, 200, 120, 200);
        Assert.Equal(0, r.Angle);
        cad.RotateEnable = true;
        cad.RotateConstraintDegree = 45; // a sweep of about 86 degrees turns by 90
        // (128,198) is (-42,48) from the centre, about 131.2 degrees against the corner's 45, a
        // sweep of about 86.2 that the 45-degree constraint turns into 90.
        CadHost.Drag(cad, 220, 200, 128, 198);
        Assert.Equal(Math.PI / 2, r.Angle, 3);
        cad.DrawType = MyDrawType.Selecting;

        MyShape p = Rect(400, 400, 50, 50), q = Rect(500, 400, 50, 50);
        cad.SelectShapeByCode(p.ShapeId, true);
        cad.SelectShapeByCode(q.ShapeId, false);
        cad.GroupWorkingShapes();
        // Dragging inside child p moves the whole group by (20, 30), so q moves with it.
        CadHost.Drag(cad, 420, 420, 440, 450);
        Assert.Equal(P(420, 430), p.ThePoints[0]);
        Assert.Equal(P(520, 430), q.ThePoints[0]);
    }

    [Fact]
    public void ReleaseLandsWhereThePreviewShowed()
    {
        MyShape f = cad.GetShapeById(cad.AddShapeByCode(cad, "f", MyDrawType.FreeLine, new[] { P(400, 100), P(450, 120) }, 0, ""));
        MyShape r = Rect(100, 100, 100, 100);
        cad.SelectShapeByCode(f.ShapeId, true);
        cad.SelectShapeByCode(r.ShapeId, false);
        CadHost.Drag(cad, 200, 200, 240, 260); // a handle of the shape after a free line resizes it
        // Corner 0 stays and corner 2 follows the mouse from (200,200) to (240,260).
        Assert.Equal(P(100, 100), r.ThePoints[0]);
        Assert.Equal(P(240, 260), r.ThePoints[2]);

        cad.Snap = true; // grid 20, snap 4
        cad.DragMode = MyDragMode.Horizontal;
        cad.SelectShapeByCode(r.ShapeId, true);
        CadHost.Drag(cad, 150, 150, 173, 190); // snapped to +20, then kept horizontal
        Assert.Equal(P(120, 100), r.ThePoints[0]);
        cad.DragMode = MyDragMode.Both;
        cad.LinklineDrawStyle = MyLinklineDrawStyle.Free;
        MyShape l = cad.GetShapeById(cad.AddShapeByCode(cad, "l", MyDrawType.LinkLine, new[] { P(100, 500), P(300, 500) }, 0, ""));
        cad.SelectShapeByCode(l.ShapeId, true);
        CadHost.Drag(cad, 300, 500, 322, 541); // a link line end is not grid-snapped
        // Neither 322 nor 541 is a multiple of the grid 20, so the end was placed exactly where
        // the mouse let go.
        Assert.Equal(P(322, 541), l.ThePoints[1]);
    }

    [Fact]
    public void ByCodeMoveSizeRotateFireEventsAndLinksFollow()
    {
        MyShape a = Rect(100, 100, 100, 100), b = Rect(400, 300, 100, 100);
        a.AddLinkPoint(P(200, 150));
        b.AddLinkPoint(P(400, 350));
        MyLinkLine line = (MyLinkLine)cad.GetShapeById(cad.CreateLink("l", a, 0, b, 0));
        var fired = new List<string>();
        cad.ShapeCodeDragging += (s, e) => fired.Add("move " + e.WorkShape.ShapeId);
        cad.ShapeCodeRotating += (s, e) => fired.Add("rotate " + e.WorkShape.ShapeId);

        // Moving a by (10, -20) carries its link point (200,150) to (210,130) and the line's start
        // with it; the end at b's point stays.
        cad.ShapeMove(a, 10, -20);
        Assert.Equal(P(110, 80), a.ThePoints[0]);
        Assert.Equal(P(210, 130), line.ThePoints[0]);
        Assert.Equal(P(400, 350), line.ThePoints[line.GetPointsCount() - 1]);

        // SizeShape sets corner 2 directly and fires neither of the events logged here.
        cad.SizeShape(a, 2, P(260, 230));
        Assert.Equal(P(260, 230), a.ThePoints[2]);

        // A half turn about b's centre (450,350) takes its link point from (400,350) to (500,350),
        // and the line's end follows.
        cad.ShapeRotate(b, (float)Math.PI);
        Assert.Equal((float)Math.PI, b.Angle, 3);
        Assert.Equal(500, b.LinkPoints[0].X, 1);
        Assert.Equal(500, line.ThePoints[line.GetPointsCount() - 1].X, 1);
        Assert.Equal(new[] { "move " + a.ShapeId, "rotate " + b.ShapeId }, fired);
    }

    [Fact]
    public void CreateLinkRoutesHorizontalVerticalOrFreeAndIsLinked()
    {
        MyShape a = Rect(100, 100, 100, 100), b = Rect(400, 300, 100, 100), c = Rect(600, 100, 50, 50);
        a.AddLinkPoint(P(200, 150));
        b.AddLinkPoint(P(400, 350));
        // a has only link point 0, so index 1 fails and -1 comes back.
        Assert.Equal(-1, cad.CreateLink("bad", a, 1, b, 0));
        MyLinkLine line = (MyLinkLine)cad.GetShapeById(cad.CreateLink("l", a, 0, b, 0));
        // IsLinked gives the id of the line joining the two shapes, or -1 when none does.
        Assert.Equal(line.ShapeId, cad.IsLinked(a, b));
        Assert.Equal(-1, cad.IsLinked(a, c));
        // horizontal-vertical: every leg is horizontal or vertical
        for (int i = 0; i < line.GetPointsCount() - 1; i++)
            Assert.True(line.ThePoints[i].X == line.ThePoints[i + 1].X || line.ThePoints[i].Y == line.ThePoints[i + 1].Y);
        Assert.Equal(P(200, 150), line.ThePoints[0]);
        Assert.Equal(P(400, 350), line.ThePoints[line.GetPointsCount() - 1]);

        cad.LinklineDrawStyle = MyLinklineDrawStyle.Free;
        MyLinkLine free = (MyLinkLine)cad.GetShapeById(cad.CreateLink("f", a, 0, b, 0));
        // Free style joins the two link points with one straight leg.
        Assert.Equal(new[] { P(200, 150), P(400, 350) }, free.ThePoints);
    }

    [Fact]
    public void LinkLineGoesAroundACombinedShapeOnlyWhenAsked()
    {
        MyShape a = Rect(100, 100, 100, 100), b = Rect(500, 100, 100, 100);
        a.AddLinkPoint(P(200, 150));
        b.AddLinkPoint(P(500, 150));
        // The combined shape stands between a and b at x 300..400, y 100..200, across the straight
        // route at y 150.
        MyShape wall = cad.CreateShapeByName("Pelvivel.UltraGraphics.MyCombine");
        foreach (PointF pt in new[] { P(300, 100), P(400, 100), P(400, 200), P(300, 200) }) wall.AddPoint(pt);
        // ShapeNo is set to the current count, the number the next shape takes, before AddShape.
        wall.ShapeNo = cad.GetShapesCount();
        cad.AddShape(wall, false, false);
        float top = float.MaxValue;
        foreach (PointF pt in cad.GetShapeById(cad.CreateLink("around", a, 0, b, 0)).ThePoints) top = Math.Min(top, pt.Y);
        Assert.True(top < 100, "the route passes above the wall: " + top);
        cad.LinklineAroundShape = false;
        // With LinklineAroundShape off the line runs straight through at y 150.
        foreach (PointF pt in cad.GetShapeById(cad.CreateLink("through", a, 0, b, 0)).ThePoints) Assert.Equal(150, pt.Y);
    }

    [Fact]
    public void BreakLineSplitsAtAJunctionAndALinkPointDroppedOnALineBreaksIt()
    {
        // split runs right from (100,400) to (300,400) and then down to (300,600); joining comes
        // down and ends on split's first leg at (200,400).
        MyLinkLine split = (MyLinkLine)cad.GetShapeById(cad.AddShapeByCode(cad, "s", MyDrawType.LinkLine, new[] { P(100, 400), P(300, 400), P(300, 600) }, 0, ""));
        MyLinkLine joining = (MyLinkLine)cad.GetShapeById(cad.AddShapeByCode(cad, "w", MyDrawType.LinkLine, new[] { P(200, 300), P(200, 400) }, 0, ""));
        int count = cad.GetShapesCount();
        // Leg index -1 is refused and adds no shapes.
        Assert.False(cad.BreakLine(joining, P(200, 400), split, -1));
        Assert.Equal(count, cad.GetShapesCount());
        Assert.True(cad.BreakLine(joining, P(200, 400), split, 0));
        // The new shapes take the next numbers: the tail of split first, then the junction node.
        MyLinkLine tail = (MyLinkLine)cad.GetShapeByNo(count);
        MyShape node = cad.GetShapeByNo(count + 1);
        Assert.IsType<MyLineLinkLine>(node);
        // split is cut at (200,400), and the tail carries the rest of its route.
        Assert.Equal(new[] { P(100, 400), P(200, 400) }, split.ThePoints);
        Assert.Equal(new[] { P(200, 400), P(300, 400), P(300, 600) }, tail.ThePoints);
        Assert.Equal(new[] { node, node, node }, new[] { split.GetEndShape(), joining.GetEndShape(), tail.GetStartShape() });
        // The node lists the tail, split and joining, in that order.
        Assert.Equal(new[] { tail.ShapeNo, split.ShapeNo, joining.ShapeNo }, node.LinkShapesNo);

        cad.DrawType = MyDrawType.LineLinkLine; // a junction dropped beside the tail's vertical leg
        // (302,500) is 2 from the tail's vertical leg at x 300; the junction lands on the leg at
        // (300,500), and the part below it becomes a new line numbered after the junction.
        CadHost.Click(cad, 302, 500);
        MyLinkLine rest = (MyLinkLine)cad.GetShapeByNo(count + 3);
        MyShape dot = cad.GetShapeByNo(count + 2);
        Assert.Equal(new[] { P(300, 500), P(300, 600) }, rest.ThePoints);
        Assert.Equal(dot, rest.GetStartShape());
        Assert.Equal(P(300, 500), dot.GetCenterPoint());
        // The broken line now ends at the junction, which lists it.
        Assert.Equal(new[] { P(200, 400), P(300, 400), P(300, 500) }, tail.ThePoints);
        Assert.Equal(dot, tail.GetEndShape());
        Assert.Contains(tail.ShapeNo, dot.LinkShapesNo);
    }

    [Fact]
    public void IsClickedMeOnARotatedRectangleAndAConcavePolygon()
    {
        MyShape r = Rect(100, 100, 200, 20);
        // Rect(100,100,200,20) has centre (200,110); a quarter turn gives x 190..210 and y
        // 10..210, so (200,190) is inside and (120,110), inside before, is now out.
        cad.ShapeRotate(r, (float)(Math.PI / 2)); // now 20 wide and 200 high about (200, 110)
        Assert.True(r.IsClickedMe(new Point(200, 190)));
        Assert.False(r.IsClickedMe(new Point(120, 110)));
        // a U: the notch between the arms is outside
        MyShape u = cad.GetShapeById(cad.AddShapeByCode(cad, "u", MyDrawType.Polygon, new[] { P(400, 100), P(600, 100), P(600, 300), P(550, 300), P(550, 150), P(450, 150), P(450, 300), P(400, 300) }, 0, ""));
        // (420,250) is in the left arm, (500,120) in the bar across the top, (500,250) in the
        // notch, and (650,200) right of the shape.
        Assert.True(u.IsClickedMe(new Point(420, 250)));
        Assert.True(u.IsClickedMe(new Point(500, 120)));
        Assert.False(u.IsClickedMe(new Point(500, 250)));
        Assert.False(u.IsClickedMe(new Point(650, 200)));
    }

    [Fact]
    public void LinkLineGoesAroundACombinedShapeOnTheSideNearerItsEndHeadingEitherWay()
    {
        MyShape a = Rect(100, 100, 100, 100), b = Rect(500, 100, 100, 100);
        // Link point 0 of each shape is at y 110, near the top of the combined shape at 100..200;
        // point 1 is at y 190, near its bottom.
        foreach (float y in new float[] { 110, 190 }) { a.AddLinkPoint(P(200, y)); b.AddLinkPoint(P(500, y)); }
        MyShape wall = cad.CreateShapeByName("Pelvivel.UltraGraphics.MyCombine");
        foreach (PointF pt in new[] { P(300, 100), P(400, 100), P(400, 200), P(300, 200) }) wall.AddPoint(pt);
        wall.ShapeNo = cad.GetShapesCount();
        cad.AddShape(wall, false, false);
        Func<int, float> top = id => { float t = float.MaxValue; foreach (PointF pt in cad.GetShapeById(id).ThePoints) t = Math.Min(t, pt.Y); return t; };
        Func<int, float> bottom = id => { float t = 0; foreach (PointF pt in cad.GetShapeById(id).ThePoints) t = Math.Max(t, pt.Y); return t; };
        // right runs from a to b and ends at b's y 110; left runs from b to a and ends at a's y
        // 190.
        int right = cad.CreateLink("right", a, 0, b, 0), left = cad.CreateLink("left", b, 1, a, 1);
        Assert.True(top(right) < 100 && bottom(right) <= 200, "rightward, end near the top: above");
        Assert.True(bottom(left) > 200 && top(left) >= 100, "leftward, end near the bottom: below");
    }

    [Fact]
    public void LinkLineKeepsALegDraggedLeftWhenItsEndShapeMoves()
    {
        MyShape a = Rect(100, 300, 50, 50), b = Rect(400, 500, 50, 50);
        a.AddLinkPoint(P(150, 320));
        b.AddLinkPoint(P(400, 520));
        MyLinkLine line = (MyLinkLine)cad.GetShapeById(cad.CreateLink("l", a, 0, b, 0));
        // The route leaves a's point (150,320) to the right, turns down at x 380 and reaches b's
        // point (400,520).
        Assert.Equal(P(380, 320), line.ThePoints[2]);
        line.SelectedHotId = line.GetPointsCount() + 2; // the vertical leg down from (380, 320)
        // Dragging that leg from (380,400) to (300,400) moves it to x 300.
        line.SizeChangeValue(P(380, 400), P(300, 400));
        cad.ShapeMove(b, 0, 20);
        // Moving b down 20 re-routes the line but keeps the dragged leg at x 300.
        Assert.Equal(P(300, 320), line.ThePoints[2]);
    }
}
