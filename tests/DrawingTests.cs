/*
 * xUnit tests that drive a MyCAD control hosted on a form by CadHost with simulated clicks, drags,
 * hovers and dialog answers, then check the shapes stored, their points, ids and names, and the
 * events raised. Each test body runs through Run, which shows the form, records the first
 * exception routed to Application.ThreadException while the body runs and queued messages are
 * pumped, and closes the form afterwards. The helpers turn flat coordinate lists into click
 * sequences and point arrays, and Lines builds the answer for the text dialog. The tests cover
 * mouse drawing, link lines, snapping, adding shapes by code, point-count checks, XY modes, adding
 * and removing nodes, and drawing edge cases.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;
using Xunit;

/// <summary>Jobs 1, 2 and 5: drawing with the mouse, adding by code, adding/removing polyline points.</summary>
public class DrawingTests
{
    /// <summary>
    /// Hosts one test body: shows the form, runs the body, then pumps messages so pending paints
    /// and handlers run while the exception hook is still attached.
    /// </summary>
    static void Run(Action<MyCAD> test)
    {
        Form form;
        MyCAD cad = CadHost.Show(out form);
        Exception painted = null;
        // The ?? keeps only the first exception, so a later failure cannot hide the one that
        // started a chain.
        System.Threading.ThreadExceptionEventHandler h = (s, e) => painted = painted ?? e.Exception;
        Application.ThreadException += h;
        // The finally unhooks the handler and closes and disposes the form even when the body
        // throws, so no later test inherits the hook or the window.
        try { test(cad); Application.DoEvents(); } finally { Application.ThreadException -= h; form.Close(); form.Dispose(); }
        // This is reached only when the body itself passed, so a failure during painting or in an
        // event handler still fails the test.
        Assert.Null(painted); // an event handler or a paint failed
    }

    /// <summary>
    /// Reads xy as x,y pairs and clicks each in turn; a repeated pair gives two clicks on one spot,
    /// which the tests use as a double click. An odd-length array throws at xy[i + 1].
    /// </summary>
    static void Clicks(MyCAD cad, params int[] xy)
    {
        for (int i = 0; i < xy.Length; i += 2) CadHost.Click(cad, xy[i], xy[i + 1]);
    }

    // Answers LinesEditForm: types the text and presses the named button.
    static Action<Form> Lines(string text, string button)
    {
        // The cast throws if the dialog shown is not a LinesEditForm, and First throws if no
        // button carries the given text, so a wrong dialog fails the test instead of hanging it.
        return f => { ((LinesEditForm)f).richLines.Text = text; f.Controls.OfType<Button>().First(b => b.Text == button).PerformClick(); };
    }

    /// <summary>
    /// Pairs the values into points; integer division drops an odd trailing value, so Pts(1, 2, 3)
    /// gives only (1, 2).
    /// </summary>
    static PointF[] Pts(params float[] xy)
    {
        return Enumerable.Range(0, xy.Length / 2).Select(i => new PointF(xy[2 * i], xy[2 * i + 1])).ToArray();
    }

    [Fact]
    public void EveryDrawTypeIsDrawnWithTheMouse()
    {
        // type, class, stored points, clicks (FreeLine is a drag)
        int[] two = { 100, 100, 200, 160 };
        // n is the stored point count the test expects. PolyLine repeats its last click to end
        // with 3 points. Polygon's last click at 101,101 ends it and stores the first point again
        // as point 3 (checked below). PolyBezier gets 7 points from 5 clicks. LinkPoint and
        // LineLinkLine get 4 points from one click. FreeLine's null means a drag instead of
        // clicks.
        var cases = new (MyDrawType t, Type cls, int n, int[] xy)[]
        {
            (MyDrawType.Line, typeof(MyLine), 2, two),
            (MyDrawType.FreeLine, typeof(MyFreeLine), 3, null),
            (MyDrawType.WaveLine, typeof(MyWaveLine), 2, new[] { 100, 100, 200, 130 }),
            (MyDrawType.RuleLine, typeof(MyRuleLine), 2, two),
            (MyDrawType.PolyLine, typeof(MyPolyLine), 3, new[] { 100, 100, 200, 160, 300, 100, 300, 100 }),
            (MyDrawType.Polygon, typeof(MyPolygon), 4, new[] { 100, 100, 200, 160, 300, 100, 101, 101 }),
            (MyDrawType.Rectangle, typeof(MyRectangle), 4, two),
            (MyDrawType.RoundRectangle, typeof(MyRoundRectangle), 4, two),
            (MyDrawType.Image, typeof(MyImage), 4, two),
            (MyDrawType.Ellipse, typeof(MyEllipse), 4, two),
            (MyDrawType.ElliArc, typeof(MyElliArc), 3, new[] { 100, 100, 200, 160, 300, 100 }),
            (MyDrawType.PolyBezier, typeof(MyPolyBezier), 7, new[] { 100, 100, 140, 160, 220, 160, 300, 100, 300, 100 }),
            (MyDrawType.Text, typeof(MyText), 4, two),
            (MyDrawType.LinkPoint, typeof(MyLinkPoint), 4, new[] { 100, 100 }),
            (MyDrawType.LineLinkLine, typeof(MyLineLinkLine), 4, new[] { 100, 100 }),
        };
        Run(cad =>
        {
            // added starts at -1 so a missing ShapeAdded event cannot pass as a count of 1.
            int added = -1, toSelecting = 0;
            cad.ShapeAdded += (s, e) => added = e.ShapesCount;
            cad.DrawTypeToSelecting += s => toSelecting++;
            foreach (var c in cases)
            {
                // The id is read before drawing because the new shape must take exactly this id
                // and the name built from it.
                int id = cad.NextShapeId;
                added = -1; toSelecting = 0;
                cad.DrawType = c.t;
                // The dialog answer puts two lines, a and b, into the text form; the Text case
                // checks them further down.
                CadHost.WithDialogs(Lines("a\nb", "OK"), () =>
                {
                    if (c.xy == null) CadHost.Drag(cad, 100, 100, 160, 140); else Clicks(cad, c.xy);
                });
                // The previous case's shape was undone at the end of its loop pass, so each case
                // starts from an empty canvas and its shape is number 0.
                Assert.Equal(1, cad.GetShapesCount());
                MyShape s1 = cad.GetShapeByNo(0);
                Assert.Equal(c.cls, s1.GetType());
                Assert.Equal(c.n, s1.GetPointsCount());
                Assert.Equal(id, s1.ShapeId);
                Assert.Equal("Shape" + id, s1.Name);
                Assert.Equal(1, added);
                Assert.Equal(1, toSelecting);
                Assert.Equal(MyDrawType.Selecting, cad.DrawType);
                // The click ended at y 130, yet the wave line is stored with both ends at the
                // start's Y.
                if (c.t == MyDrawType.WaveLine) Assert.Equal(s1.ThePoints[0].Y, s1.ThePoints[1].Y);
                if (c.t == MyDrawType.Polygon) Assert.Equal(s1.ThePoints[0], s1.ThePoints[3]);
                if (c.t == MyDrawType.LineLinkLine) Assert.Equal(new PointF(100, 100), s1.LinkPoints.Single());
                if (c.t == MyDrawType.Text) Assert.Equal(new[] { "a", "b" }, ((MyText)s1).Lines);
                Application.DoEvents(); // paints the new shape
                // the add was recorded: undo takes it away again
                cad.PopfromUndoRedoShapeList();
                Assert.Equal(0, cad.GetShapesCount());
            }
        });
    }

    [Fact]
    public void DrawnLinkLineJoinsTheLinkPointsOfTwoShapes()
    {
        Run(cad =>
        {
            // Each shape is an 8x8 square centred on (100,100) and (300,200); those centres are
            // where the link line is expected to start and end.
            int a = cad.AddShapeByCode(cad, "a", MyDrawType.LineLinkLine, Pts(96, 96, 104, 96, 104, 104, 96, 104), 0, "");
            int b = cad.AddShapeByCode(cad, "b", MyDrawType.LineLinkLine, Pts(296, 196, 304, 196, 304, 204, 296, 204), 0, "");
            cad.DrawType = MyDrawType.LinkLine;
            Clicks(cad, 101, 99);
            // A hover with no button pressed reaches the end shape before the click, as a real
            // mouse would.
            CadHost.Move(cad, 302, 201, MouseButtons.None);
            Clicks(cad, 302, 201);
            // Index 2 follows the two shapes added by code; StartSpNo and EndSpNo hold the shape
            // numbers 0 and 1.
            MyLinkLine line = Assert.IsType<MyLinkLine>(cad.GetShapeByNo(2));
            Assert.Equal("Shape2", line.Name);
            Assert.Equal(0, line.StartSpNo);
            Assert.Equal(1, line.EndSpNo);
            Assert.Equal(new PointF(100, 100), line.ThePoints[0]);
            Assert.Equal(new PointF(300, 200), line.ThePoints[line.GetPointsCount() - 1]);
            // The route is laid to the end shape's link point, not to the click beside it: every leg stays horizontal or vertical.
            for (int i = 0; i < line.GetPointsCount() - 1; i++)
                Assert.True(line.ThePoints[i].X == line.ThePoints[i + 1].X || line.ThePoints[i].Y == line.ThePoints[i + 1].Y, string.Join(";", line.ThePoints));
            // Each joined shape lists the new line's shape number, 2.
            Assert.Equal(new[] { 2 }, cad.GetShapeById(a).LinkShapesNo);
            Assert.Equal(new[] { 2 }, cad.GetShapeById(b).LinkShapesNo);
            Assert.Equal(MyDrawType.Selecting, cad.DrawType);
        });
    }

    [Fact]
    public void DrawingEndsWhereIsDrawingFinishedSaysAndCanStayInDrawing()
    {
        Run(cad =>
        {
            int toSelecting = 0;
            cad.DrawTypeToSelecting += s => toSelecting++;
            // With ReturnToSelecting off, finishing a shape keeps the current draw type, which the
            // last checks of this test confirm.
            cad.ReturnToSelecting = false;
            // polyline: a double click ends it only from 3 stored points on
            cad.DrawType = MyDrawType.PolyLine;
            // A double click on the second point leaves only two stored points, so nothing is
            // added yet.
            Clicks(cad, 100, 100, 100, 100);
            Assert.Equal(0, cad.GetShapesCount());
            // The next double click stores 200,200 and ends the line; 100,100 stays in twice,
            // since both clicks of the first double click were kept.
            Clicks(cad, 200, 200, 200, 200);
            Assert.Equal(Pts(100, 100, 100, 100, 200, 200), cad.GetShapeByNo(0).ThePoints);
            // polygon: a double click with 4 points or fewer drops the copy and goes on; with more it ends
            cad.DrawType = MyDrawType.Polygon;
            Clicks(cad, 100, 300, 200, 300, 200, 300);
            // The count is still 1, the polyline alone: the polygon goes on after its double click
            // at 200,300.
            Assert.Equal(1, cad.GetShapesCount());
            Clicks(cad, 200, 400, 300, 400, 300, 400);
            // The dropped duplicate is gone, the double click at 300,400 ends the polygon with 4
            // corners, and the closing copy of 100,300 is appended.
            Assert.Equal(Pts(100, 300, 200, 300, 200, 400, 300, 400, 100, 300), cad.GetShapeByNo(1).ThePoints);
            // stays in drawing: the next clicks draw the next shape at once
            Assert.Equal(MyDrawType.Polygon, cad.DrawType);
            cad.DrawType = MyDrawType.Text;
            // The button text must match the dialog's button exactly. Cancelling the dialog still
            // adds the Text shape, but with no lines.
            CadHost.WithDialogs(Lines("x", "Cancle"), () => Clicks(cad, 400, 100, 500, 160));
            Assert.Empty(((MyText)cad.GetShapeByNo(2)).Lines);
            Assert.Equal(0, toSelecting);
            Assert.Equal(MyDrawType.Text, cad.DrawType);
        });
    }

    [Fact]
    public void DrawnPointsSnapToTheGridOrElseToShapeEdges()
    {
        Run(cad =>
        {
            // The rectangle's left edge lies at x 207 from y 200 to 260, within the snap reach of
            // the x 209 clicks below.
            cad.AddShapeByCode(cad, "r", MyDrawType.Rectangle, Pts(207, 200, 300, 200, 300, 260, 207, 260), 0, "");
            cad.ReturnToSelecting = false;
            cad.DrawType = MyDrawType.Line;
            // grid 20, snap 4: 103,57 -> 100,60, while 150,150 is out of reach
            Clicks(cad, 103, 57, 150, 150);
            // a grid snap on one axis (y 222 -> 220) skips the shape edges (x 209 stays off edge 207)
            cad.SnapShape = true;
            // Each Clicks call draws one Line from two clicks, so the lines are shapes 1 to 5
            // after the rectangle at 0.
            Clicks(cad, 209, 222, 150, 150);
            // with no grid, x 209 goes onto the rectangle's left edge
            cad.Snap = false;
            Clicks(cad, 209, 245, 150, 150);
            cad.SnapShape = false;
            // With both snaps off the click is stored unchanged at 103,57.
            Clicks(cad, 103, 57, 150, 150);
            cad.Snap = true;
            cad.SnapPixel = 2;
            // With reach 2, x 101 is 1 from the grid line at 100 and snaps; y 57 is 3 from 60 and
            // stays.
            Clicks(cad, 101, 57, 150, 150);
            Func<int, PointF[]> p = i => cad.GetShapeByNo(i).ThePoints;
            Assert.Equal(Pts(100, 60, 150, 150), p(1));
            Assert.Equal(new PointF(209, 220), p(2)[0]);
            Assert.Equal(new PointF(207, 245), p(3)[0]);
            Assert.Equal(new PointF(103, 57), p(4)[0]);
            Assert.Equal(new PointF(100, 57), p(5)[0]);
        });
    }

    [Fact]
    public void ShapesAreAddedByCodeAndByClassName()
    {
        Run(cad =>
        {
            int added = 0;
            cad.ShapeAdded += (s, e) => added = e.ShapesCount;
            int r = cad.AddShapeByCode(cad, "box", MyDrawType.Rectangle, Pts(10, 10, 60, 10, 60, 40, 10, 40), 0, "");
            // The canvas is fresh, so the first shape added by code gets id 0.
            Assert.Equal(0, r);
            Assert.IsType<MyRectangle>(cad.GetShapeByName("box"));
            Assert.Equal(1, added);
            // The image frame takes the bitmap's size from the given corner: 100 + 30 and 50 + 20
            // give the opposite corner (130,70).
            int im = cad.AddImageShapeByCode("pic", new Point(100, 50), new Bitmap(30, 20));
            MyShape img = cad.GetShapeById(im);
            Assert.IsType<MyImage>(img);
            Assert.Equal(new PointF(130, 70), img.ThePoints[2]);
            Assert.Equal(2, added);
            // CreateShapeByName takes the "TMyEllipse" name and builds the shape without adding
            // it; the count stays 2 until AddShape.
            MyShape el = cad.CreateShapeByName("TMyEllipse");
            Assert.IsType<MyEllipse>(el);
            foreach (PointF p in Pts(200, 10, 260, 10, 260, 40, 200, 40)) el.AddPoint(p);
            // ShapeNo is set to the current count, 2, so the shape's number matches the index
            // where AddShape stores it.
            el.ShapeNo = cad.GetShapesCount();
            Assert.True(cad.AddShape(el, false, false));
            Assert.Same(el, cad.GetShapeByNo(2));
            // CreateAddShapeByName adds its shape with the next id and the default "Shape" + id
            // name, so the id is read first.
            int id = cad.NextShapeId;
            MyShape ln = cad.CreateAddShapeByName("Pelvivel.UltraGraphics.MyLine", null);
            Assert.IsType<MyLine>(ln);
            Assert.Same(ln, cad.GetShapeById(id));
            Assert.Equal("Shape" + id, ln.Name);
            Assert.Equal(4, cad.GetShapesCount());
            // Deleting by id removes only that shape; the rectangle named box remains.
            cad.DeleteShapeById(id, true);
            Assert.Null(cad.GetShapeById(id));
            Assert.NotNull(cad.GetShapeByName("box"));
        });
    }

    [Fact]
    public void AddShapeByCodeChecksThePointCountAndAppliesXYMode()
    {
        Run(cad =>
        {
            int added = 0;
            cad.ShapeAdded += (s, e) => added++;
            // Each call gives a point count that the type does not take, so each returns -1, and
            // the checks below show nothing was added and no event fired.
            Assert.Equal(-1, cad.AddShapeByCode(cad, "l", MyDrawType.Line, Pts(0, 0, 1, 1, 2, 2), 0, ""));
            Assert.Equal(-1, cad.AddShapeByCode(cad, "r", MyDrawType.Text, Pts(0, 0, 1, 1, 2, 2), 0, "t"));
            Assert.Equal(-1, cad.AddShapeByCode(cad, "p", MyDrawType.PolyLine, Pts(0, 0), 0, ""));
            Assert.Equal(-1, cad.AddShapeByCode(cad, "a", MyDrawType.ElliArc, Pts(0, 0, 1, 1), 0, ""));
            Assert.Equal(-1, cad.AddShapeByCode(cad, "b", MyDrawType.PolyBezier, Pts(0, 0, 1, 1, 2, 2, 3, 3, 4, 4), 0, ""));
            Assert.Equal(0, cad.GetShapesCount());
            Assert.Equal(0, added);
            // Seven points are accepted for a PolyBezier where five were refused.
            int b = cad.AddShapeByCode(cad, "b", MyDrawType.PolyBezier, Pts(0, 0, 10, 10, 20, 10, 30, 0, 40, 10, 50, 10, 60, 0), 0, "");
            Assert.Equal(7, cad.GetShapeById(b).GetPointsCount());
            int g = cad.AddShapeByCode(cad, "g", MyDrawType.Polygon, Pts(10, 10, 50, 10, 50, 50), 0, "");
            // A polygon given three corners is closed by appending a copy of the first.
            Assert.Equal(Pts(10, 10, 50, 10, 50, 50, 10, 10), cad.GetShapeById(g).ThePoints);
            cad.XYMode = MyXYMode.Mode1;
            int m1 = cad.AddShapeByCode(cad, "m1", MyDrawType.Line, Pts(10, 20, 30, 40), 0, "");
            // Mode1 flips Y against the control's height: y 20 is stored as Height - 20, while X
            // is unchanged.
            Assert.Equal(Pts(10, cad.Height - 20, 30, cad.Height - 40), cad.GetShapeById(m1).ThePoints);
            cad.XYMode = MyXYMode.Mode2;
            int m2 = cad.AddShapeByCode(cad, "m2", MyDrawType.Line, Pts(10, 20, 30, 40), 0, "");
            // Mode2 flips both axes, Mode3 only X.
            Assert.Equal(Pts(cad.Width - 10, cad.Height - 20, cad.Width - 30, cad.Height - 40), cad.GetShapeById(m2).ThePoints);
            cad.XYMode = MyXYMode.Mode3;
            int m3 = cad.AddShapeByCode(cad, "m3", MyDrawType.Line, Pts(10, 20, 30, 40), 0, "");
            Assert.Equal(Pts(cad.Width - 10, 20, cad.Width - 30, 40), cad.GetShapeById(m3).ThePoints);
            // Five adds succeeded: b, g, m1, m2 and m3.
            Assert.Equal(5, added);
        });
    }

    [Fact]
    public void ClickAddsAndRemovesPolylinePoints()
    {
        Run(cad =>
        {
            string log = "";
            cad.NodeAdded += (s, e) => log += "+" + e.PointId;
            cad.NodeDeleted += (s, e) => log += "-" + e.PointId;
            cad.DrawType = MyDrawType.PolyLine;
            // The repeated last click ends the polyline with nodes 100,100, 200,100 and 200,200.
            Clicks(cad, 100, 100, 200, 100, 200, 200, 200, 200);
            MyShape pl = cad.GetShapeByNo(0);
            cad.DrawType = MyDrawType.PolylinePolygonPointAdding;
            // The click lies 3 pixels off the first segment, so the new node goes between nodes 0
            // and 1 and gets point id 1.
            CadHost.Click(cad, 150, 103);
            Assert.Equal(Pts(100, 100, 150, 103, 200, 100, 200, 200), pl.ThePoints);
            cad.DrawType = MyDrawType.PolylinePolygonPointRemoving;
            // After the insert, 200,100 is node 2; the click 1 pixel away removes it, so the log
            // reads +1-2.
            CadHost.Click(cad, 200, 101);
            Assert.Equal(Pts(100, 100, 150, 103, 200, 200), pl.ThePoints);
            Assert.Equal("+1-2", log);
        });
    }

    [Fact]
    public void PointRemovingKeepsEnoughNodesAndTheClosingNode()
    {
        Run(cad =>
        {
            string log = "";
            cad.NodeDeleted += (s, e) => log += e.PointId + ",";
            // Polygons get their closing point appended, so t stores 4 points and q stores 5.
            int l = cad.AddShapeByCode(cad, "l", MyDrawType.PolyLine, Pts(100, 100, 200, 100), 0, "");
            int t = cad.AddShapeByCode(cad, "t", MyDrawType.Polygon, Pts(100, 300, 200, 300, 200, 400), 0, "");
            int q = cad.AddShapeByCode(cad, "q", MyDrawType.Polygon, Pts(400, 300, 500, 300, 500, 400, 400, 400), 0, "");
            cad.DrawType = MyDrawType.PolylinePolygonPointRemoving;
            // The second argument true makes the shape the only one selected; with false it is
            // added to the selection, as at 288.
            cad.SelectShapeByCode(l, true);
            CadHost.Click(cad, 100, 100);          // an open polyline keeps 2 nodes
            cad.SelectShapeByCode(t, true);
            CadHost.Click(cad, 200, 300);          // a polygon keeps 3 corners
            cad.SelectShapeByCode(q, true);
            CadHost.Click(cad, 400, 300);          // the first node is also the closing node: kept
            CadHost.Click(cad, 600, 600);          // nothing hit: no event
            cad.SelectShapeByCode(t, false);
            CadHost.Click(cad, 500, 300);          // two shapes selected: nothing removed
            cad.SelectShapeByCode(q, true);
            CadHost.Click(cad, 500, 300);
            // Refused removals still fire NodeDeleted, with negative ids; the empty click and the
            // click with two shapes selected fire nothing. The one removal reports index 1, the
            // node at 500,300.
            Assert.Equal("-8,-8,-7,1,", log);
            Assert.Equal(2, cad.GetShapeById(l).GetPointsCount());
            Assert.Equal(4, cad.GetShapeById(t).GetPointsCount());
            Assert.Equal(Pts(400, 300, 500, 400, 400, 400, 400, 300), cad.GetShapeById(q).ThePoints);
        });
    }

    [Fact]
    public void LongArrowIsDrawnWhenZoomedIn()
    {
        Run(cad =>
        {
            MyLine line = (MyLine)cad.GetShapeById(cad.AddShapeByCode(cad, "l", MyDrawType.Line, Pts(10, 10, 200, 10), 0, ""));
            line.ArrowStyle = MyArrowStyle.Double;
            line.ArrowLength = 100;
            // The test passes when Draw completes without throwing.
            cad.Zoom = 3; // the zoomed length, 300, does not fit in a byte
            using (Bitmap bmp = new Bitmap(700, 100))
            using (Graphics g = Graphics.FromImage(bmp)) line.Draw(g);
        });
    }

    [Fact]
    public void ShapeAreasWaveLinesOffAxisAndImageFramesWithoutBitmap()
    {
        Run(cad =>
        {
            cad.Snap = false;
            cad.UnitType = MyUnitType.Pixel;
            cad.DrawType = MyDrawType.Rectangle;
            // Snap is off, so the rectangle is exactly 96 by 96.
            Clicks(cad, 100, 100, 196, 196);
            cad.DrawType = MyDrawType.Ellipse;
            Clicks(cad, 300, 100, 396, 196);
            cad.DrawType = MyDrawType.Image;
            Clicks(cad, 500, 100, 600, 160);
            Bitmap bmp = new Bitmap(10, 10);
            Graphics g = Graphics.FromImage(bmp);
            cad.Zoom = 2;
            // The area, 96 × 96 = 9216, is reported in stored units: zoom 2 does not change it.
            Assert.EndsWith("9216Pixel(s)2", cad.GetShapeByNo(0).GetInfo(g));
            // The point passed is the rectangle's centre, (148,148); the area is unchanged after
            // the rotation.
            cad.GetShapeByNo(0).RotateChangeValueByAngle(new PointF(148, 148), 0.5f);
            Assert.EndsWith("9216Pixel(s)2", cad.GetShapeByNo(0).GetInfo(g));
            // The ellipse with 48-pixel radii has area π × 48 × 48 ≈ 7238.23.
            Assert.EndsWith("7238.23Pixel(s)2", cad.GetShapeByNo(1).GetInfo(g));
            MyImage img = (MyImage)cad.GetShapeByNo(2);
            PointF[] before = (PointF[])img.ThePoints.Clone();
            img.OriginSize = true;                 // no bitmap yet: the frame keeps its corners
            Assert.Equal(before, img.ThePoints);
            // A wave line whose ends share neither X nor Y, or no length at all, is drawn as a plain line.
            cad.GetShapeById(cad.AddShapeByCode(cad, "d", MyDrawType.WaveLine, Pts(100, 300, 200, 340), 0, "")).Draw(g);
            cad.GetShapeById(cad.AddShapeByCode(cad, "z", MyDrawType.WaveLine, Pts(100, 400, 100, 400), 0, "")).Draw(g);
            g.Dispose();
            bmp.Dispose();
        });
    }
}
