/*
 * Drives a shown drawing control through layers, page sizing, painting, the cursor labels, the
 * string-based style API and per-shape user data. Most tests paint the control into a bitmap and
 * read single pixels, so a layer, grid or background setting is judged by the colour it leaves at
 * chosen coordinates. Tests run through Run, which disposes the form afterwards; the user-data
 * test sets up its own control and temporary folder because it also saves and reloads a file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;
using Xunit;

public class LayerPageTests
{
    static Bitmap Paint(MyCAD cad)
    {
        // The bitmap takes the control's current size, so it follows page and zoom changes.
        Bitmap b = new Bitmap(cad.Width, cad.Height);
        cad.DrawToBitmap(b, new Rectangle(0, 0, cad.Width, cad.Height));
        return b;
    }

    static void Run(Action<MyCAD> act)
    {
        MyCAD cad = CadHost.Show(out Form form);
        try { act(cad); } finally { form.Dispose(); }
    }

    /// <summary>
    /// Masks off alpha so that colours compare as 0xRRGGBB, with black as 0.
    /// </summary>
    static int Rgb(Bitmap b, int x, int y) { return b.GetPixel(x, y).ToArgb() & 0xFFFFFF; }

    /// <summary>
    /// Adds a rectangle with top-left corner (x, y) and size w × h, listing corners clockwise, and
    /// returns the value AddShapeByCode gives back.
    /// </summary>
    static int Rect(MyCAD cad, int x, int y, int w, int h)
    {
        return cad.AddShapeByCode(cad, "r", MyDrawType.Rectangle, new PointF[] {
            new PointF(x, y), new PointF(x + w, y), new PointF(x + w, y + h), new PointF(x, y + h) }, 0, "");
    }

    [Fact]
    public void Layers_NewHideRenameMergeDelete()
    {
        Run(cad =>
        {
            // The grid is hidden so that pixel checks see only shapes and the white page.
            cad.GridShow = false;
            Assert.Equal(1, cad.GetLayersCount());
            Assert.Equal(0, cad.GetLayerIdByNo(0));
            Assert.True(cad.IsVisibleLayerByID(0));
            List<string> events = new List<string>();
            cad.OnNewLayer += (s, e) => events.Add("new " + e.LayerId + " " + e.LayerName);
            cad.OnDeleteLayer += (s, e) => events.Add("del " + e.LayerId + " " + e.LayerName);

            // The first new layer gets id 1 and becomes current; a second layer with the same name
            // is refused with -1.
            Assert.Equal(1, cad.NewLayer("L1", true));
            Assert.Equal(1, cad.CurrentLayerId);
            Assert.Equal(-1, cad.NewLayer("L1", true));
            Assert.Equal(2, cad.GetLayersCount());
            // The rectangle spans 105 to 205, so (105,150) lies on its left edge and (150,150)
            // inside it.
            MyShape shape = cad.GetShapeById(Rect(cad, 105, 105, 100, 100));
            Assert.Equal(1, shape.LayerId);

            // Hiding L1 leaves that edge pixel white and makes a click inside select nothing;
            // showing it again restores black, and the click selects the shape.
            cad.InVisibleLayerByName("L1");
            cad.DeSelectedAllShapesByCode();
            Assert.Equal(0xFFFFFF, Rgb(Paint(cad), 105, 150));
            CadHost.Click(cad, 150, 150);
            Assert.Equal(0, cad.GetSelectedShapesCount());
            cad.VisibleLayerByName("L1");
            Assert.Equal(0, Rgb(Paint(cad), 105, 150));
            CadHost.Click(cad, 150, 150);
            Assert.Same(shape, cad.GetSelectedShape());

            cad.SetLayerNameById("Top", 1);
            cad.SetLayerNameByName("Top", "Upper");
            Assert.Equal(1, cad.GetLayerIdByName("Upper"));
            // Merging moves layer 1's shape onto layer 0 and removes layer 1, which raises the
            // delete event under its latest name, "Upper".
            Assert.True(cad.MergeLayers(0, 1));
            Assert.Equal(0, shape.LayerId);
            Assert.Equal(1, cad.GetLayersCount());
            // Deleting the last remaining layer takes its shapes with it, and popping the undo
            // list brings back neither shapes nor the layer.
            Assert.True(cad.DeleteLayerByName("Layer0"));
            Assert.Equal(0, cad.GetShapesCount());
            cad.PopfromUndoRedoShapeList();
            Assert.Equal(0, cad.GetShapesCount());
            Assert.Equal(0, cad.GetLayersCount());
            // The two renames add nothing to this list; the merge shows up only as the delete of
            // layer 1.
            Assert.Equal(new[] { "new 1 L1", "del 1 Upper", "del 0 Layer0" }, events);
        });
    }

    [Fact]
    public void Layers_UnknownIdsOperateAllLayerAndDeleteAll()
    {
        Run(cad =>
        {
            MyShape a = cad.GetShapeById(Rect(cad, 105, 105, 100, 100));
            cad.NewLayer("L1", true);
            MyShape b = cad.GetShapeById(Rect(cad, 305, 105, 100, 100));
            // An unknown id is ignored, so the current layer stays 1. Merging a layer into itself,
            // merging with an unknown id and deleting one all return false and leave both layers.
            cad.CurrentLayerId = 99;
            Assert.Equal(1, cad.CurrentLayerId);
            Assert.False(cad.MergeLayers(1, 1));
            Assert.False(cad.MergeLayers(0, 99));
            Assert.False(cad.DeleteLayerById(99));
            Assert.Equal(2, cad.GetLayersCount());

            // With OperateAllLayer off, only the current layer 1 reacts: a click on shape a (layer
            // 0) selects nothing, and a drag over both rectangles selects only b.
            cad.OperateAllLayer = false;
            cad.DeSelectedAllShapesByCode();
            CadHost.Click(cad, 150, 150);
            Assert.Equal(0, cad.GetSelectedShapesCount());
            CadHost.Drag(cad, 50, 50, 500, 300);
            Assert.Same(b, Assert.Single(cad.GetSelectedShapes()));
            // Once layer 1 is hidden, even its own shape b cannot be clicked.
            cad.InVisibleLayerById(1);
            cad.DeSelectedAllShapesByCode();
            CadHost.Click(cad, 350, 150);
            Assert.Equal(0, cad.GetSelectedShapesCount());
            cad.InVisibleLayerById(0);
            cad.VisibleAllLayer();
            Assert.True(cad.IsVisibleLayerByID(0) && cad.IsVisibleLayerByID(1));
            // With OperateAllLayer on, a shape on a non-current layer can be clicked, and changing
            // CurrentLayerId afterwards clears the selection.
            cad.OperateAllLayer = true;
            cad.DeSelectedAllShapesByCode();
            CadHost.Click(cad, 150, 150);
            Assert.Same(a, cad.GetSelectedShape());
            cad.CurrentLayerId = 0;
            Assert.Equal(0, cad.GetSelectedShapesCount());

            // Deleting every layer leaves no shapes and current layer -1, and the next new layer
            // gets id 0.
            Assert.True(cad.DeleteAllLayers());
            Assert.Equal(0, cad.GetLayersCount() + cad.GetShapesCount());
            Assert.Equal(-1, cad.CurrentLayerId);
            Assert.Equal(0, cad.NewLayer("again", true));
        });
    }

    [Fact]
    public void Page_SizesControlFromMillimetres()
    {
        Run(cad =>
        {
            Assert.Equal(MyPageStyle.A4, cad.PageStyle);
            // The sizes match millimetres × 96 / 25.4, rounded: A4's 210 mm gives 794 and its 297
            // mm gives 1123.
            Assert.Equal(new Size(794, 1123), cad.Size);
            cad.PageOrientation = MyPageOrientation.Landscape;
            Assert.Equal(new Size(1123, 794), cad.Size);
            Assert.Equal(297, cad.PageWidth);
            // A5 in landscape is 210 × 148 mm, which gives 794 × 559 pixels.
            cad.PageStyle = MyPageStyle.A5;
            Assert.Equal(new Size(794, 559), cad.Size);
            cad.PageOrientation = MyPageOrientation.Portrait;
            // Zoom scales the pixel size: portrait A5 at zoom 2 gives 148 × 2 → 1119 and 210 × 2 →
            // 1587.
            cad.Zoom = 2;
            Assert.Equal(new Size(1119, 1587), cad.Size);
            cad.Zoom = 1;
            // A width that matches no standard page turns the style to Custom; 100 mm gives 378
            // pixels.
            cad.PageWidth = 100;
            Assert.Equal(MyPageStyle.Custom, cad.PageStyle);
            Assert.Equal(378, cad.Width);
            // Setting 257 × 364 mm, the B4 size, switches the style back to B4 by itself;
            // landscape keeps B4 while swapping the sides to 1376 × 971.
            cad.PageHeight = 364;
            cad.PageWidth = 257;
            Assert.Equal(MyPageStyle.B4, cad.PageStyle);
            cad.PageOrientation = MyPageOrientation.Landscape;
            Assert.Equal(new Size(1376, 971), cad.Size);
            Assert.Equal(MyPageStyle.B4, cad.PageStyle);
        });
    }

    [Fact]
    public void Page_SettersRejectOutOfRange()
    {
        Run(cad =>
        {
            // Zero is refused for page width and height, grid pen size and hot size, and the
            // refused setters leave the A4 size and the white page unchanged.
            Assert.Throws<ArgumentOutOfRangeException>(() => cad.PageWidth = 0);
            Assert.Throws<ArgumentOutOfRangeException>(() => cad.PageHeight = 0);
            Assert.Throws<ArgumentOutOfRangeException>(() => cad.GridPenSize = 0);
            Assert.Throws<ArgumentOutOfRangeException>(() => cad.HotSize = 0);
            Assert.Equal(new Size(794, 1123), cad.Size);
            Assert.Equal(0xFFFFFF, Rgb(Paint(cad), 5, 5));
            // One millimetre is still accepted and rounds 3.78 up to 4 pixels.
            cad.PageWidth = 1;
            Assert.Equal(4, cad.Width);
        });
    }

    [Fact]
    public void Paint_GridBackgroundAndBitmapModes()
    {
        Run(cad =>
        {
            Bitmap b = Paint(cad);
            Assert.Equal(0xC0C0C0, Rgb(b, 40, 10));
            Assert.Equal(0xFFFFFF, Rgb(b, 30, 10));
            cad.SetGridColor("#ff0000");
            // With a 30 × 50 grid and a 3-pixel red pen, the columns at x 30 and about 60 and the
            // row at about y 50 are red, while x 40 is white.
            cad.GridWidth = 30; cad.GridHeight = 50; cad.GridPenSize = 3;
            b = Paint(cad);
            Assert.Equal(new[] { 0xFF0000, 0xFF0000, 0xFF0000, 0xFFFFFF }, new[] { Rgb(b, 61, 10), Rgb(b, 45, 51), Rgb(b, 30, 10), Rgb(b, 40, 10) });
            // In Pixel mode, (62,52) near a crossing of the 30 and 50 spacings is red, while
            // (60,10) on a former line but away from any crossing is white.
            cad.GridType = MyGridType.Pixel;
            b = Paint(cad);
            Assert.Equal(new[] { 0xFF0000, 0xFFFFFF }, new[] { Rgb(b, 62, 52), Rgb(b, 60, 10) });
            cad.GridShow = false;
            // With the grid off, the background colour fills the page.
            cad.SetBackgroundColor("#0000ff");
            Assert.Equal(0x0000FF, Rgb(Paint(cad), 62, 52));

            // A 10 × 10 bitmap, lime in its left 5 columns and red in the right 5, over a blue
            // background.
            Bitmap bmp = new Bitmap(10, 10);
            using (Graphics gr = Graphics.FromImage(bmp)) { gr.Clear(Color.Red); gr.FillRectangle(Brushes.Lime, 0, 0, 5, 10); }
            cad.BackgroundBitmap = bmp;
            Func<MyBackgroundBitmapMode, int[], int[]> at = (mode, xy) =>
            {
                cad.BackgroundBitmapMode = mode;
                Bitmap p = Paint(cad);
                int[] r = new int[xy.Length / 2];
                for (int i = 0; i < r.Length; i++) r[i] = Rgb(p, xy[2 * i], xy[2 * i + 1]);
                return r;
            };
            int G = 0x00FF00, R = 0xFF0000, B = 0x0000FF;
            // LeftTop puts the bitmap at the origin, so x 12 is already past it. Tiled repeats it
            // every 10 pixels, giving lime at 12 and red at 17 even at y 1000.
            Assert.Equal(new[] { G, R, B }, at(MyBackgroundBitmapMode.LeftTop, new[] { 2, 2, 7, 2, 12, 2 }));
            Assert.Equal(new[] { G, R, G, R }, at(MyBackgroundBitmapMode.Tiled, new[] { 2, 2, 7, 2, 12, 1000, 17, 1000 }));
            // Center places it at about ((794 − 10) / 2, (1123 − 10) / 2) = (392, 556), so x 394
            // is lime, 399 red and 380 background; Stretch spreads it over the page, putting x 100
            // in the lime half and x 600 in the red half.
            Assert.Equal(new[] { G, R, B }, at(MyBackgroundBitmapMode.Center, new[] { 394, 560, 399, 560, 380, 560 }));
            Assert.Equal(new[] { G, R }, at(MyBackgroundBitmapMode.Stretch, new[] { 100, 500, 600, 500 }));
        });
    }

    [Fact]
    public void Paint_HotPointsAndCrossLine()
    {
        Run(cad =>
        {
            cad.GridShow = false;
            Rect(cad, 105, 105, 100, 100);
            // The green hot colour shows at (107,107) beside the corner (105,105) but not at
            // (99,99) with the default size. HotSize 8 reaches (99,99), and HotShow off removes
            // it.
            cad.SetHotColor("#00ff00");
            Assert.Equal(new[] { 0x00FF00, 0xFFFFFF }, new[] { Rgb(Paint(cad), 107, 107), Rgb(Paint(cad), 99, 99) });
            cad.HotSize = 8;
            Assert.Equal(0x00FF00, Rgb(Paint(cad), 99, 99));
            cad.HotShow = false;
            Assert.Equal(0xFFFFFF, Rgb(Paint(cad), 99, 99));

            // The two link lines cross at (250,600), and (245,600) is on the horizontal one, so it
            // is drawn black.
            cad.AddShapeByCode(cad, "h", MyDrawType.LinkLine, new[] { new PointF(100, 600), new PointF(400, 600) }, 0, "");
            cad.AddShapeByCode(cad, "v", MyDrawType.LinkLine, new[] { new PointF(250, 500), new PointF(250, 700) }, 0, "");
            cad.DeSelectedAllShapesByCode();
            Assert.Equal(0, Rgb(Paint(cad), 245, 600));
            // With CrossLine on, the horizontal line is expected white at x 245 near the crossing
            // but still black at x 200, while the vertical line stays black at y 550.
            cad.CrossLine = true;
            Bitmap b = Paint(cad);
            Assert.Equal(new[] { 0xFFFFFF, 0, 0 }, new[] { Rgb(b, 245, 600), Rgb(b, 200, 600), Rgb(b, 250, 550) });
        });
    }

    [Fact]
    public void Labels_ShowPositionAndLengthInUnitType()
    {
        Run(cad =>
        {
            // Fresh labels receive the position and length text that the control writes while a
            // shape is being drawn.
            cad.LabelXY = new Label(); cad.LabelValue = new Label();
            cad.Snap = false;
            cad.UnitType = MyUnitType.Centimeter;
            cad.DrawType = MyDrawType.Line;
            // The line from (100,100) to (196,100) is 96 pixels long and shows as 2.54 cm; after
            // switching to inches, 192 pixels gives 2.
            CadHost.Down(cad, 100, 100);
            CadHost.Move(cad, 196, 100);
            Assert.Equal("(196,100)", cad.LabelXY.Text);
            Assert.Equal("2.54CM", cad.LabelValue.Text);
            cad.UnitType = MyUnitType.Inch;
            CadHost.Move(cad, 292, 100);
            Assert.Equal("2Inch", cad.LabelValue.Text);
            cad.UnitType = MyUnitType.Pixel;
            // At zoom 2, the mouse at (292,196) reports (146,98), and the length from the start
            // point, now (50,50), is √(96² + 48²) ≈ 107.33 pixels.
            cad.Zoom = 2;
            CadHost.Move(cad, 292, 196);
            Assert.Equal("(146,98)", cad.LabelXY.Text);
            Assert.Equal("107.33Pixel(s)", cad.LabelValue.Text);
        });
    }

    [Fact]
    public void StringApi_ColoursPenAndFont()
    {
        Run(cad =>
        {
            // Colours are set and read as lowercase "#rrggbb" strings; the grid and hot colours
            // keep their defaults of #c0c0c0 and #00ffff.
            cad.SetPenColor("#ff0800"); cad.SetPenWidth(3); cad.SetPenStyle(1);
            cad.SetBrushColor("#0a0b0c"); cad.SetBackgroundColor("#010203");
            Assert.Equal(Color.FromArgb(255, 8, 0), cad.Pen.Color);
            Assert.Equal(new object[] { "#ff0800", 3f, (byte)1, "#0a0b0c", "#010203", "#c0c0c0", "#00ffff" },
                new object[] { cad.GetPenColor(), cad.GetPenWidth(), cad.GetPenStyle(), cad.GetBrushColor(), cad.GetBackgroundColor(), cad.GetGridColor(), cad.GetHotColor() });
            // A string too short to hold a colour throws ArgumentException or a subclass of it.
            Assert.ThrowsAny<ArgumentException>(() => cad.SetPenColor("#12"));

            string family = FontFamily.GenericSerif.Name;
            cad.SetFontName(family); cad.SetFontSize(14);
            // Each SetFontStyle call replaces the style, so 1 then 2 leaves 2 rather than both.
            cad.SetFontStyle(1); cad.SetFontStyle(2);
            Assert.Equal(new object[] { family, 14f, (byte)2 }, new object[] { cad.GetFontName(), cad.GetFontSize(), cad.GetFontStyle() });
            cad.SetFontStyle(0);
            Assert.Equal((byte)0, cad.GetFontStyle());
            // Underline and strikeout switch independently, and a later SetFontStyle(3) clears the
            // underline.
            cad.SetFontUnderline(true); cad.SetFontStrikeout(true); cad.SetFontStrikeout(false);
            Assert.Equal(new[] { true, false }, new[] { cad.GetFontUnderline(), cad.GetFontStrikeout() });
            cad.SetFontStyle(3);
            Assert.False(cad.GetFontUnderline());
        });
    }

    [Fact]
    public void UserData_EditsAndRoundTrip()
    {
        // This test needs its own folder and control because it saves a file and reloads it into a
        // second control.
        string dir = Path.Combine(Path.GetTempPath(), "layer-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        MyCAD cad = CadHost.Show(out Form form);
        try
        {
            MyUserData u = cad.GetShapeById(Rect(cad, 105, 105, 100, 100)).UserData;
            Assert.True(u.AddKeyAndValue("a", "1"));
            // A duplicate key is refused, so a keeps the value 1.
            Assert.False(u.AddKeyAndValue("a", "2"));
            u.AddKeyAndValue("c", "3");
            // The last argument picks the side. b with true goes before index 1, giving a,b,c. d
            // with false goes after index 2, giving a,b,c,d. z with true at 0 goes first.
            Assert.True(u.InsertKeyAndValue("b", "2", 1, true));
            u.InsertKeyAndValue("d", "4", 2, false);
            u.InsertKeyAndValue("z", "0", 0, true);
            Assert.True(u.ChangeValueByKey("b", "20"));
            Assert.True(u.RenameKey("c", "cc"));
            Assert.True(u.DeleteRecordByKey("a"));
            // Once a is deleted, changing, renaming and deleting it all return false.
            Assert.False(u.ChangeValueByKey("a", "x") || u.RenameKey("a", "x") || u.DeleteRecordByKey("a"));
            // An index past the end and a missing key both read as an empty string.
            Assert.Equal("", u.GetKeyByNo(4) + u.GetValueByKey("a"));
            Func<MyUserData, string> dump = d => string.Join(",", Enumerable.Range(0, d.GetCount()).Select(i => d.GetKeyByNo(i) + "=" + d.GetValueByKey(d.GetKeyByNo(i))));
            Assert.Equal("z=0,b=20,cc=3,d=4", dump(u));

            string file = Path.Combine(dir, "u.dat");
            Assert.True(cad.SaveToFile(file));
            // A separate control that was never shown loads the file and must see the same keys in
            // the same order.
            MyCAD other = new MyCAD();
            Assert.True(other.LoadFromFile(file, "utf-8"));
            Assert.Equal("z=0,b=20,cc=3,d=4", dump(other.GetShapeByNo(0).UserData));
            other.Dispose();
        }
        finally { form.Dispose(); Directory.Delete(dir, true); }
    }
}
