/*
 * Checks how the drawing control writes and reads files: its native binary format and an older
 * fixed-width layout, block import, XML in a fixed folder, the legacy stream export, raster
 * images, and DXF export and import. Build fills a control with many kinds of shape and setting.
 * Describe turns the whole control into text, so a round trip passes when the text taken before
 * saving equals the text after loading. Each test goes through Run, which shows a control, gives
 * it a fresh temporary folder and counts the message boxes raised, then closes the form and
 * deletes the folder.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;
using Xunit;

public class FileTests
{
    /// <summary>
    /// Pairs a flat list into points, so P(10, 20, 30, 40) gives (10,20) and (30,40); the integer
    /// division drops an odd last value.
    /// </summary>
    static PointF[] P(params float[] v) { return Enumerable.Range(0, v.Length / 2).Select(i => new PointF(v[2 * i], v[2 * i + 1])).ToArray(); }
    /// <summary>
    /// Adds a shape through the control's own API, naming it after its draw type and passing 0 and
    /// an empty string for the last two arguments; the returned value is used by the tests as the
    /// shape id.
    /// </summary>
    static int Add(MyCAD c, MyDrawType t, params float[] v) { return c.AddShapeByCode(c, t.ToString(), t, P(v), 0, ""); }
    /// <summary>
    /// Renders a shape's points as rounded "x,y;x,y" text so comparisons ignore fractions;
    /// Math.Round rounds halves to even, so 22.5 gives 22.
    /// </summary>
    static string Pts(MyShape s) { return string.Join(";", s.ThePoints.Select(p => Math.Round(p.X) + "," + Math.Round(p.Y))); }

    // The shape's protected Pen, Brush and _Alpha: no public way reads them.
    static object Get(MyShape s, string n) { var f = BindingFlags.Instance | BindingFlags.NonPublic; return typeof(MyShape).GetProperty(n, f)?.GetValue(s) ?? typeof(MyShape).GetField(n, f).GetValue(s); }

    // Every shape type, pen, brush, font, alpha, text, info, caption, user data, a link, a group and two layers.
    static void Build(MyCAD cad)
    {
        // These settings are made before any shape is added, so the shapes pick them up and
        // Describe can check that they come back from the file.
        cad.Pen = new Pen(Color.Red, 3) { DashStyle = DashStyle.Dash }; cad.Brush = new SolidBrush(Color.Blue); cad.Alpha = 200;
        cad.Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold);
        cad.BackgroundColor = Color.Khaki; cad.BackgroundBitmap = new Bitmap(6, 5);
        // Added directly rather than through Add so that a non-zero value, 30, goes into the fifth
        // argument and must survive the file.
        int a = cad.AddShapeByCode(cad, "rect", MyDrawType.Rectangle, P(10, 10, 60, 10, 60, 50, 10, 50), 30, "");
        int b = Add(cad, MyDrawType.Ellipse, 200, 10, 260, 10, 260, 50, 200, 50);
        // Link point 0 of each box sits on the facing edge midpoint, (60,30) on the rectangle's
        // right side and (200,30) on the ellipse's left, and CreateLink joins those two points.
        cad.GetShapeById(a).AddLinkPoint(new PointF(60, 30));
        cad.GetShapeById(b).AddLinkPoint(new PointF(200, 30));
        cad.CreateLink("link", cad.GetShapeById(a), 0, cad.GetShapeById(b), 0);
        Add(cad, MyDrawType.Line, 10, 100, 80, 120); Add(cad, MyDrawType.WaveLine, 10, 140, 80, 140); Add(cad, MyDrawType.RuleLine, 10, 160, 80, 160);
        Add(cad, MyDrawType.PolyLine, 100, 100, 150, 120, 120, 150);
        int pg = Add(cad, MyDrawType.Polygon, 160, 100, 210, 120, 180, 150);
        Add(cad, MyDrawType.PolyBezier, 220, 100, 240, 80, 260, 120, 280, 100); Add(cad, MyDrawType.RoundRectangle, 300, 10, 360, 10, 360, 50, 300, 50);
        Add(cad, MyDrawType.FreeLine, 300, 100, 310, 105, 320, 103);
        ((MyElliArc)cad.GetShapeById(Add(cad, MyDrawType.ElliArc, 400, 100, 440, 60, 480, 100))).ArcMode = MyArcMode.Ellipse;
        cad.AddImageShapeByCode("img", new Point(400, 200), new Bitmap(20, 10));
        // A bitmap one pixel wide is saved beside a normal one to cover the narrowest image.
        cad.AddImageShapeByCode("strip", new Point(450, 200), new Bitmap(1, 10));
        int g1 = Add(cad, MyDrawType.Line, 10, 300, 50, 300), g2 = Add(cad, MyDrawType.Line, 10, 320, 50, 320);
        // Selects the two lines, the first with true and the second with false, then groups them
        // so the file must keep parent and child numbers.
        cad.SelectShapeByCode(g1, true); cad.SelectShapeByCode(g2, false); cad.GroupWorkingShapes();
        cad.NewLayer("second", false);
        int t = cad.AddShapeByCode(cad, "text", MyDrawType.Text, P(100, 300, 200, 300, 200, 340, 100, 340), 0, "hello");
        MyShape s = cad.GetShapeById(t);
        s.Info = "info"; s.Caption = "cap"; s.UserData.AddKeyAndValue("k", "v");
        // Switching back to layer 0 means the saved current layer, and the polygon edited next,
        // both differ from the layer the text was added on.
        cad.CurrentLayerId = 0;
        // Info is changed after the shape exists, so the file must also hold edits made to
        // existing shapes.
        cad.GetShapeById(pg).Info = "polygon";
    }

    /// <summary>
    /// Flattens one shape into a single line covering ids, order number, layer, geometry, link and
    /// group numbers, pen, brush, alpha, font and user data, plus the extra fields of text,
    /// link-line, arc and image shapes. The brush is cast to SolidBrush, so every shape described
    /// here is expected to hold a solid brush.
    /// </summary>
    static string Describe(MyShape s)
    {
        Pen pen = (Pen)Get(s, "Pen");
        Brush br = (Brush)Get(s, "Brush");
        string r = $"{s.GetType().Name} id={s.ShapeId} no={s.ShapeNo} name={s.Name} layer={s.LayerId} angle={s.Angle} info={s.Info} cap={s.Caption}"
            + $" pts={string.Join(";", s.ThePoints)} lpts={string.Join(";", s.LinkPoints)} parent={s.ParentShapeNo} child={string.Join(",", s.ChildShapesNo)} links={string.Join(",", s.LinkShapesNo)}"
            + $" pen={pen.Color.ToArgb()}/{pen.Width}/{pen.DashStyle} brush={((SolidBrush)br).Color.ToArgb()} alpha={Get(s, "_Alpha")} font={s.Font.Name}/{s.Font.Size}/{s.Font.Style}";
        // User data is listed in stored order, so a reordering after loading also fails the
        // comparison.
        for (int i = 0; i < s.UserData.GetCount(); i++) r += " ud " + s.UserData.GetKeyByNo(i) + "=" + s.UserData.GetValueByKey(s.UserData.GetKeyByNo(i));
        if (s is MyText) r += " lines=" + string.Join("|", ((MyText)s).Lines);
        if (s is MyLinkLine) r += $" ends={((MyLinkLine)s).StartSpNo},{((MyLinkLine)s).EndSpNo}";
        if (s is MyElliArc) r += " arc=" + ((MyElliArc)s).ArcMode;
        if (s is MyImage) r += " bmp=" + ((MyImage)s).Bitmap.Size;
        return r;
    }

    /// <summary>
    /// Writes control-level state first (layer count, current layer, next shape id, background
    /// colour and bitmap size), then one line per layer and one per shape in list order; an absent
    /// background bitmap prints as an empty size.
    /// </summary>
    static string Describe(MyCAD cad)
    {
        string r = $"layers={cad.GetLayersCount()} current={cad.CurrentLayerId} next={cad.NextShapeId} bg={cad.BackgroundColor.ToArgb()} bmp={cad.BackgroundBitmap?.Size}\n";
        for (int i = 0; i < cad.GetLayersCount(); i++) r += $"layer {cad.GetLayerIdByNo(i)} {cad.GetLayerNameById(cad.GetLayerIdByNo(i))} {cad.IsVisibleLayerByID(cad.GetLayerIdByNo(i))}\n";
        for (int i = 0; i < cad.GetShapesCount(); i++) r += Describe(cad.GetShapeByNo(i)) + "\n";
        return r;
    }

    // Runs body on a shown control and a fresh temp folder; message boxes are closed and counted in dialogs.
    static int dialogs;
    static void Run(Action<MyCAD, string> body)
    {
        // A GUID in the folder name keeps repeated or parallel runs from sharing files.
        string dir = Path.Combine(Path.GetTempPath(), "filetests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Form form;
        MyCAD cad = CadHost.Show(out form);
        // dialogs is static, so it is reset before each body runs.
        dialogs = 0;
        // The finally block closes the form and removes the folder with all its contents even when
        // an assertion throws.
        try { CadHost.WithDialogs(f => { dialogs++; f.Close(); }, () => body(cad, dir)); }
        finally { form.Close(); Directory.Delete(dir, true); }
    }

    [Fact]
    public void NativeFileRoundTripsEveryShape()
    {
        Run((cad, dir) =>
        {
            Build(cad);
            // The description is taken before saving and compared after loading into the emptied
            // control.
            string before = Describe(cad);
            string file = Path.Combine(dir, "a.ucd");
            Assert.True(cad.SaveToFile(file));
            // Emptying the control first proves that the shapes come from the file and not from
            // what was left in memory.
            cad.DeleteAllShapes();
            Assert.True(cad.LoadFromFile(file, "utf-8"));
            Assert.Equal(before, Describe(cad));
            Assert.Equal("XP.NET200710", cad.DiskFileVersion);
            // A missing file makes LoadFromFile return false, and the next assertion checks that
            // the loaded drawing was left untouched.
            Assert.False(cad.LoadFromFile(Path.Combine(dir, "missing.ucd"), "utf-8"));
            Assert.Equal(before, Describe(cad));

            // An image frame drawn with the mouse has no bitmap; it is saved and read back all the same.
            cad.DrawType = MyDrawType.Image;
            // Two clicks with the Image draw type add a frame, which is then read back as the last
            // shape.
            CadHost.Click(cad, 100, 500);
            CadHost.Click(cad, 200, 560);
            Assert.True(cad.SaveToFile(file));
            Assert.True(cad.LoadFromFile(file, "utf-8"));
            Assert.Null(((MyImage)cad.GetShapeByNo(cad.GetShapesCount() - 1)).Bitmap);
            // The legacy export must also cope with that bitmap-less image.
            Assert.True(cad.SaveToVclFile(Path.Combine(dir, "a.vcl")));
        });
    }

    // Shapes only: XML keeps no layers, and MyLinkLine writes no XML of its own (its ends are left out).
    static string Shapes(MyCAD cad) { string d = Describe(cad); return System.Text.RegularExpressions.Regex.Replace(d.Substring(d.IndexOf("\nMy")), " ends=\\S+", ""); }

    [Fact]
    public void OldLayoutFileIsRead()
    {
        Run((cad, dir) =>
        {
            // The legacy layout LoadFromStream's else branch reads: fixed-width header, version at 128, TColor at 218.
            string file = Path.Combine(dir, "old.ucd");
            // Shapes are made by class name and filled by hand; both use layer 5, the only layer
            // the header declares.
            MyShape line = cad.CreateShapeByName("TMyLine"), text = cad.CreateShapeByName("TMyText");
            line.AddPoint(new PointF(10, 20)); line.AddPoint(new PointF(30, 40)); line.ShapeId = 7; line.LayerId = 5;
            foreach (PointF p in P(50, 50, 90, 50, 90, 70, 50, 70)) text.AddPoint(p);
            ((MyText)text).Lines = new[] { "abc" }; text.ShapeId = 3; text.ShapeNo = 1; text.LayerId = 5; text.Info = "i";
            using (FileStream fs = new FileStream(file, FileMode.Create))
            {
                BinaryWriter w = new BinaryWriter(fs);
                // BinaryWriter writes a char array as its encoded bytes, one per ASCII character,
                // so 128 spaces plus the version padded to 90 make a 218-byte header.
                w.Write(new string(' ', 128).ToCharArray()); w.Write("XP.h".PadRight(90).ToCharArray());
                // 0x0000FF has red in its low byte, and the assertion below expects pure red, so
                // the colour is read in BBGGRR order; width 500, height 400 and a one-byte unit
                // follow.
                w.Write(0x0000FF); w.Write(500); w.Write(400); w.Write((byte)0);
                // A zero bitmap length means no bitmap bytes follow; an int and the ratio 1.0 come
                // next.
                w.Write(0L); w.Write(0); w.Write(1.0);
                // Per the assertions, these ints declare one layer with id 5 and the
                // length-prefixed name "Old4", which comes back hidden, then current layer 5 and
                // two shapes.
                w.Write(1); w.Write(4); w.Write("Old4".ToCharArray()); w.Write(5); w.Write(2);
                w.Write(5); w.Write(2);
                // Each record is a class name padded to 16 characters followed by the shape's own
                // stream. Flush sends the writer's bytes on before the shape writes to the
                // FileStream directly, which keeps them in order.
                w.Write("TMyLine".PadRight(16).ToCharArray()); w.Flush(); line.SaveToVclStream(fs);
                w.Write("TMyText".PadRight(16).ToCharArray()); w.Flush(); text.SaveToVclStream(fs);
            }
            Assert.True(cad.LoadFromFile(file, "utf-8"));
            Assert.Equal("XP.h", cad.DiskFileVersion.Trim());
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), cad.BackgroundColor.ToArgb());
            // NextShapeId is expected to be 8, one past the larger loaded id 7; the text's id 3
            // does not lower it.
            Assert.Equal(new object[] { 1, 5, "Old4", false, 5, 2, 8 }, new object[] { cad.GetLayersCount(), cad.GetLayerIdByNo(0), cad.GetLayerNameById(5), cad.IsVisibleLayerByID(5), cad.CurrentLayerId, cad.GetShapesCount(), cad.NextShapeId });
            Assert.Equal("10,20;30,40", Pts(cad.GetShapeByNo(0)));
            MyText t = (MyText)cad.GetShapeByNo(1);
            Assert.Equal(new object[] { "abc", "i", 5, 4 }, new object[] { t.Lines[0], t.Info, t.LayerId, t.GetPointsCount() });
        });
    }

    [Fact]
    public void BlockFromFileMergesOrImports()
    {
        Run((cad, dir) =>
        {
            string file = Path.Combine(dir, "block.ucd");
            // The two shapes are saved on layer "blk", so the file carries that layer for Import
            // to recreate.
            cad.NewLayer("blk", true);
            Add(cad, MyDrawType.Line, 10, 10, 40, 40);
            Add(cad, MyDrawType.Rectangle, 50, 10, 90, 10, 90, 40, 50, 40);
            Assert.True(cad.SaveToFile(file));
            cad.DeleteAllShapes();
            // Both the shapes and layer "blk" are removed, leaving one line on layer 0 before the
            // block comes in.
            cad.DeleteLayerById(cad.GetLayerIdByName("blk"));
            Add(cad, MyDrawType.Line, 0, 0, 5, 5);
            // Merge appends the file's shapes after the existing line and puts them on the current
            // layer 0, giving 3 shapes.
            Assert.True(cad.AddBlockfromTCADFile(file, MyBlockMode.Merge));
            Assert.Equal(3, cad.GetShapesCount());
            Assert.Equal("10,10;40,40", Pts(cad.GetShapeByNo(1)));
            Assert.All(new[] { 1, 2 }, i => Assert.Equal(0, cad.GetShapeByNo(i).LayerId));
            // Import appends the same two shapes again, at positions 3 and 4, on a recreated "blk"
            // layer with a new positive id, and leaves the current layer at 0.
            Assert.True(cad.AddBlockfromTCADFile(file, MyBlockMode.Import));
            int blk = cad.GetLayerIdByName("blk");
            Assert.True(blk > 0);
            Assert.Equal(new object[] { 5, blk, blk, 0 }, new object[] { cad.GetShapesCount(), cad.GetShapeByNo(3).LayerId, cad.GetShapeByNo(4).LayerId, cad.CurrentLayerId });
            Assert.Equal("50,10;90,10;90,40;50,40", Pts(cad.GetShapeByNo(4)));
            // A missing file returns false and adds nothing, so the count stays 5.
            Assert.False(cad.AddBlockfromTCADFile(Path.Combine(dir, "none.ucd"), MyBlockMode.Merge));
            Assert.Equal(5, cad.GetShapesCount());
        });
    }

    /// <summary>
    /// Declares the C library's rmdir, which removes only an empty directory; it is used here on a
    /// folder whose name contains backslashes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libc")] static extern int rmdir(string path);

    [Fact]
    public void XmlFileRoundTripsInFixedFolder()
    {
        Run((cad, dir) =>
        {
            // Mono maps the files under C:\UltraGraphics\ to C:/UltraGraphics below the working folder, but
            // its Directory.CreateDirectory makes a literal "C:\UltraGraphics\" folder instead; the test makes the mapped one.
            bool existed = Directory.Exists("C:"), literal = Directory.Exists(@"C:\UltraGraphics\");
            // existed and literal record what was there before, so the finally block removes only
            // what this test created.
            Directory.CreateDirectory("C:/UltraGraphics");
            // A GUID file name avoids clashing with files already in the shared folder.
            string name = "filetests-" + Guid.NewGuid().ToString("N") + ".xml";
            try
            {
                Build(cad);
                // XML keeps no layers, so only the shape lines are compared, and NextShapeId is
                // checked separately.
                string before = Shapes(cad);
                int next = cad.NextShapeId;
                Assert.True(cad.SaveFile(name));
                Assert.True(File.Exists("C:/UltraGraphics/" + name));
                cad.DeleteAllShapes();
                Assert.True(cad.LoadFile(name));
                Assert.Equal(before, Shapes(cad));
                Assert.Equal(next, cad.NextShapeId);
                // A successful save and load raise no message box.
                Assert.Equal(0, dialogs);
                // Saving into a folder that does not exist returns false and raises two message
                // boxes, which WithDialogs closes and counts; loading a missing file raises two
                // more.
                Assert.False(cad.SaveFile("no-such-folder/" + name));
                Assert.Equal(2, dialogs);
                Assert.False(cad.LoadFile("missing-" + name));
                Assert.Equal(4, dialogs);
            }
            finally
            {
                // When the mapped C: folder was already there, only this test's file is deleted;
                // otherwise the whole folder made at the start goes.
                if (existed) File.Delete("C:/UltraGraphics/" + name); else Directory.Delete("C:", true);
                // The literal backslash folder is removed only if this run created it, and rmdir
                // leaves it in place unless it is empty.
                if (!literal) rmdir(@"C:\UltraGraphics\");
            }
        });
    }

    [Fact]
    public void VclFileWritesDelphiStream()
    {
        Run((cad, dir) =>
        {
            string file = Path.Combine(dir, "a.vcl");
            // Distinct colour bytes 0x12, 0x34 and 0x56 make the byte order visible in the file.
            cad.BackgroundColor = Color.FromArgb(0x12, 0x34, 0x56);
            cad.BackgroundBitmap = new Bitmap(4, 3);
            Add(cad, MyDrawType.Line, 10, 20, 30, 40);
            Add(cad, MyDrawType.ElliArc, 100, 100, 140, 60, 180, 100);
            cad.AddShapeByCode(cad, "t", MyDrawType.Text, P(50, 50, 90, 50, 90, 70, 50, 70), 0, "txt");
            Assert.True(cad.SaveToVclFile(file));
            using (FileStream fs = File.OpenRead(file))
            {
                BinaryReader r = new BinaryReader(fs);
                // The header is five space-padded fields of 64, 64, 16, 10 and 64 characters, 218
                // in all, read back as one string.
                Assert.Equal("Contoso Labs".PadRight(64) + "TCAD for Borland Delphi & C++ Builder".PadRight(64) + "XP.h".PadRight(16) + "20060508".PadRight(10) + new string(' ', 64), new string(r.ReadChars(218)));
                // The background colour is written in the Delphi order BBGGRR.
                Assert.Equal(new object[] { 0x563412, cad.Width, cad.Height, (byte)cad.UnitType }, new object[] { r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadByte() });
                // The background bitmap is stored as an Int64 byte count followed by that many
                // bytes of an image file, which opens again at its 4×3 size.
                Assert.Equal(new Size(4, 3), new Bitmap(new MemoryStream(r.ReadBytes((int)r.ReadInt64()))).Size);
                // Next come the bitmap mode and ratio, then the ints 0, 0 and 1 ahead of the first
                // layer's length-prefixed name.
                Assert.Equal(new object[] { (int)cad.BackgroundBitmapMode, cad.Ratio, 0, 0, 1 }, new object[] { r.ReadInt32(), r.ReadDouble(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32() });
                Assert.Equal(cad.GetLayerNameById(0), new string(r.ReadChars(r.ReadInt32())));
                // Four ints follow the name; the last one, 3, equals the number of shapes added.
                Assert.Equal(new[] { 0, 1, 0, 3 }, new[] { r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32() });
                // Each shape record is a 16-character class name and a body that LoadFromOldStream
                // reads back; its points must equal those of the control's shape with the same id.
                foreach (string n in new[] { "TMyLine", "TMyElliArc", "TMyText" })
                {
                    Assert.Equal(n.PadRight(16), new string(r.ReadChars(16)));
                    MyShape s = cad.CreateShapeByName(n);
                    s.LoadFromOldStream(fs, "utf-8");
                    Assert.Equal(Pts(cad.GetShapeById(s.ShapeId)), Pts(s));
                }
                // Reading the three records must end exactly at the end of the file, so nothing
                // extra is written.
                Assert.Equal(fs.Length, fs.Position);
            }
        });
    }

    [Fact]
    public void ImageHasBackgroundBitmapAndShapes()
    {
        Run((cad, dir) =>
        {
            // A yellow background, a red 30×30 bitmap at the top left and an opaque blue filled
            // rectangle give three areas with known colours.
            cad.BackgroundColor = Color.Yellow;
            Bitmap red = new Bitmap(30, 30);
            using (Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
            cad.BackgroundBitmap = red; cad.BackgroundBitmapMode = MyBackgroundBitmapMode.LeftTop;
            cad.Brush = new SolidBrush(Color.Blue); cad.BrushShow = true; cad.Alpha = 255;
            Add(cad, MyDrawType.Rectangle, 100, 100, 160, 100, 160, 160, 100, 160);
            cad.DeSelectedAllShapesByCode();
            foreach (ImageFormat f in new[] { ImageFormat.Png, ImageFormat.Bmp })
            {
                string file = Path.Combine(dir, "page." + f);
                // The RawFormat check confirms the requested format, and the image must match the
                // control's size.
                cad.SaveToImage(file, f);
                using (Bitmap b = new Bitmap(file))
                {
                    Assert.Equal(f.Guid, b.RawFormat.Guid);
                    Assert.Equal(cad.Size, b.Size);
                    // (10,10) lies in the bitmap, (60,60) outside both the bitmap and the
                    // rectangle, and (130,130) inside the rectangle, which spans 100 to 160.
                    Assert.Equal(new[] { Color.Red.ToArgb(), Color.Yellow.ToArgb(), Color.Blue.ToArgb() },
                        new[] { b.GetPixel(10, 10).ToArgb(), b.GetPixel(60, 60).ToArgb(), b.GetPixel(130, 130).ToArgb() });
                }
            }
        });
    }

    // Unique handles after a flat arc and a Bezier, text lines downward (the drawn lines, not Info; an empty text is skipped), '.' numbers under de-DE, and the arc keeps its centre.
    [Fact]
    public void DxfHandlesLinesAndNumbers()
    {
        Run((cad, dir) =>
        {
            string file = Path.Combine(dir, "h.dxf");
            // The arc through (300,100), (340,60) and (380,100) has its centre at (340,100) and
            // radius 40, which the ARC check below expects.
            MyShape arc = cad.GetShapeById(Add(cad, MyDrawType.ElliArc, 300, 100, 340, 60, 380, 100));
            ((MyElliArc)cad.GetShapeById(Add(cad, MyDrawType.ElliArc, 10, 100, 50, 60, 90, 100))).ArcMode = MyArcMode.Ellipse;
            Add(cad, MyDrawType.Line, 10, 20, 30, 40);
            Add(cad, MyDrawType.PolyBezier, 10, 10, 40, 80, 70, 10, 100, 10);
            // The fractional x of 10.5 must appear with a dot even though the save runs under
            // de-DE, whose decimal separator is a comma.
            Add(cad, MyDrawType.Line, 10.5f, 20, 30, 40);
            MyText text = (MyText)cad.GetShapeById(cad.AddShapeByCode(cad, "t", MyDrawType.Text, P(50, 50, 90, 50, 90, 90, 50, 90), 0, "a"));
            text.Lines = new[] { "a", "b" };
            text.Info = "hidden";
            ((MyText)cad.GetShapeById(cad.AddShapeByCode(cad, "e", MyDrawType.Text, P(50, 150, 90, 150, 90, 190, 50, 190), 0, ""))).Lines = new string[0];
            // The centre is read before saving so that the last check can show saving does not
            // move it.
            PointF c = arc.CenterPoint;
            var old = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The culture is switched only around SaveToDXF and restored in finally, so later code
            // keeps the thread's culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { cad.SaveToDXF(file); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = old; }
            string[] d = File.ReadAllLines(file);
            // The file is pairs of lines, a group code followed by its value; every value after
            // code 5 is a handle, and all handles must differ.
            var h = Enumerable.Range(0, d.Length / 2).Where(i => d[2 * i] == "5").Select(i => d[2 * i + 1]).ToList();
            Assert.Equal(h.Count, h.Distinct().Count());
            Assert.Contains("|10.5|", string.Join("|", d));
            // The ARC on Layer0 has centre x 340, y turned to Height − 100, z 0.0, radius 40, and
            // start and end angles 0 and 180.
            Assert.Contains("ARC|5|20|8|Layer0|10|340|20|" + (cad.Height - 100) + "|30|0.0|40|40|50|0|51|180|", string.Join("|", d));
            // For each text string, the value eight lines above it is compared; line "b" must hold
            // the smaller value.
            Assert.True(double.Parse(d[Array.IndexOf(d, "b") - 8]) < double.Parse(d[Array.IndexOf(d, "a") - 8]));
            Assert.Equal(c, arc.CenterPoint);
            // This is an exact-line match: no line of the file may equal the Info text.
            Assert.DoesNotContain("hidden", d);
        });
    }

    [Fact]
    public void DxfWritesAndReads()
    {
        Run((cad, dir) =>
        {
            string file = Path.Combine(dir, "out.dxf");
            Add(cad, MyDrawType.Line, 10, 20, 30, 40);
            Add(cad, MyDrawType.PolyLine, 10, 20, 30, 40, 50, 20);
            Add(cad, MyDrawType.Polygon, 10, 20, 30, 40, 50, 20);
            cad.NewLayer("L2", true);
            Add(cad, MyDrawType.Rectangle, 100, 100, 160, 100, 160, 140, 100, 140);
            Add(cad, MyDrawType.Ellipse, 200, 100, 240, 100, 240, 140, 200, 140);
            Add(cad, MyDrawType.Ellipse, 200, 200, 280, 200, 280, 240, 200, 240);
            Add(cad, MyDrawType.ElliArc, 300, 100, 340, 60, 380, 100);
            cad.GetShapeById(cad.AddShapeByCode(cad, "t", MyDrawType.Text, P(50, 50, 90, 50, 90, 70, 50, 70), 0, "txt")).Info = "hello";
            cad.SaveToDXF(file);
            string[] d = File.ReadAllLines(file);
            string ents = "", layer = "";
            // Builds a compact trace: each entity name after code 0 except VERTEX, plus "@layer"
            // whenever code 8 names a layer different from the previous one.
            for (int i = 0; i < d.Length - 1; i += 2)
                if (d[i] == "0" && d[i + 1] != "VERTEX") ents += " " + d[i + 1];
                else if (d[i] == "8" && d[i + 1] != layer) ents += "@" + (layer = d[i + 1]);
            // Read in shape order: the line gives LINE, the three-point polyline two LINEs, and
            // the polygon POLYLINE…SEQEND. On L2, the rectangle gives a POLYLINE, the 40×40
            // ellipse a CIRCLE and the 80×40 ellipse a POLYLINE, followed by ARC and TEXT.
            Assert.Equal(" SECTION LINE@Layer0 LINE LINE POLYLINE SEQEND POLYLINE@L2 SEQEND CIRCLE POLYLINE SEQEND ARC TEXT ENDSEC EOF", ents);
            // The first LINE's start point (10,20) is written with y turned to Height − 20.
            Assert.Contains("LINE|5|20|8|Layer0|10|10|20|" + (cad.Height - 20) + "|", string.Join("|", d));

            // R12 (AC1009) entities read into the control with the scale and offset set; the entity's layer is used when it exists.
            string r12 = Path.Combine(dir, "in.dxf");
            // Builds a file by splitting one space-separated string into lines, one group code or
            // value per line, inside a header that gives the version and ends with EOF.
            Func<string, string> dxf = body => string.Join("\n", ("0 SECTION 2 HEADER 9 $ACADVER 1 " + body + " 0 EOF").Split(' ')) + "\n";
            // The entities cover LINE, ARC, CIRCLE, TEXT, a closed three-vertex POLYLINE and a
            // four-point LWPOLYLINE, on layers L2 and Layer0, both of which exist in the control.
            File.WriteAllText(r12, dxf("AC1009 0 ENDSEC 0 SECTION 2 ENTITIES 0 LINE 8 L2 10 1 20 2 11 3 21 4 0 ARC 8 Layer0 10 50 20 50 40 10 50 0 51 180"
                + " 0 CIRCLE 8 Layer0 10 100 20 100 40 5 0 TEXT 8 L2 10 7 20 8 1 hi 0 POLYLINE 8 L2 66 1 70 1 0 VERTEX 10 1 20 1 0 VERTEX 10 5 20 1 0 VERTEX 10 5 20 5 0 SEQEND"
                + " 0 LWPOLYLINE 8 Layer0 90 4 10 0 20 0 10 1 20 0 10 1 20 1 10 0 20 1 0 ENDSEC"));
            cad.DeleteAllShapes();
            DXF2DImport imp = new DXF2DImport(r12, cad);
            // ReadFailed is already settled right after construction; scale and offset are set
            // before ReadDXF uses them.
            Assert.False(imp.ReadFailed);
            imp.ScaleX = 2; imp.ScaleY = 3; imp.OffsetX = 10;
            imp.ReadDXF();
            string got = "";
            for (int i = 0; i < cad.GetShapesCount(); i++)
            {
                MyShape s = cad.GetShapeByNo(i);
                got += s.GetType().Name + "@" + cad.GetLayerNameById(s.LayerId) + " " + Pts(s) + (s.Info != "" ? " " + s.Info : "") + "\n";
            }
            // y is turned with the control's height, as SaveToDXF writes it.
            string want = "MyLine@L2 22,6;26,12\nMyElliArc@Layer0 100,150;120,180;140,150\nMyEllipse@Layer0 210,285;230,285;230,315;210,315\n"
                + "MyText@L2 34,24;234,24;234,174;34,174 hi\nMyPolygon@L2 22,3;30,3;30,15;22,3\nMyPolyLine@Layer0 20,0;22,0;22,3;20,3\n";
            // Tracing the LINE: x is (1 + OffsetX) × ScaleX = 22 and (3 + 10) × 2 = 26, and y is 2
            // × 3 = 6 and 4 × 3 = 12. The regex then turns each y into Height − y. The closed
            // POLYLINE becomes a MyPolygon that repeats its first point, and the text string lands
            // in Info.
            Assert.Equal(System.Text.RegularExpressions.Regex.Replace(want, @"(\d+),(\d+)", m => m.Groups[1].Value + "," + (cad.Height - int.Parse(m.Groups[2].Value))), got);
            imp.Dispose();

            // With version AC1015 the constructor sets ReadFailed, and the test disposes its
            // DXFRead member directly.
            File.WriteAllText(r12, dxf("AC1015 0 ENDSEC"));
            imp = new DXF2DImport(r12, cad);
            Assert.True(imp.ReadFailed);
            imp.DXFRead.Dispose();
        });
    }

    [Fact]
    public void DxfReadsArcsDecimalsExtentsAndEnds()
    {
        Run((cad, dir) =>
        {
            string f = Path.Combine(dir, "in.dxf");
            // Unlike the helper in the previous test, this one appends no EOF, so a body can stop
            // in the middle of an entity.
            Func<string, string> dxf = body => string.Join("\n", ("0 SECTION 2 HEADER 9 $ACADVER 1 AC1009 " + body).Split(' ')) + "\n";
            // Extents that fit 1:1 keep y up; an arc from 270 to 90 degrees passes 0; '.' decimals read under a ',' culture.
            File.WriteAllText(f, dxf("9 $EXTMIN 10 0 20 0 9 $EXTMAX 10 " + cad.Width + " 20 " + cad.Height + " 0 ENDSEC 0 SECTION 2 ENTITIES"
                + " 0 ARC 8 Layer0 10 50 20 50 40 10 50 270 51 90 0 LINE 8 Layer0 10 10.25 20 20.25 11 30.25 21 40.25 0 ENDSEC 0 EOF"));
            cad.DeleteAllShapes();
            DXF2DImport imp = new DXF2DImport(f, cad);
            System.Globalization.CultureInfo c = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // ReadDXF runs under de-DE, and the culture is restored in finally.
            try { imp.ReadDXF(); } finally { System.Threading.Thread.CurrentThread.CurrentCulture = c; }
            imp.Dispose();
            int h = cad.Height;
            // The arc's middle point (60, h − 50) is the centre plus the radius at 0 degrees; the
            // line's quarter decimals round through Pts to 10, 20, 30 and 40.
            Assert.Equal("50," + (h - 60) + ";60," + (h - 50) + ";50," + (h - 40) + "|10," + (h - 20) + ";30," + (h - 40), Pts(cad.GetShapeByNo(0)) + "|" + Pts(cad.GetShapeByNo(1)));
            // A file cut off inside the entities ends the read; an importer of a file that is not R12 disposes.
            File.WriteAllText(f, dxf("0 ENDSEC 0 SECTION 2 ENTITIES 0 LINE 8 Layer0 10 1 20 2 11 3"));
            imp = new DXF2DImport(f, cad);
            // The read runs on a background thread, so a hang fails the 5-second Join instead of
            // blocking the test run.
            System.Threading.Thread t = new System.Threading.Thread(() => imp.ReadDXF()) { IsBackground = true };
            t.Start();
            Assert.True(t.Join(5000));
            imp.Dispose();
            File.WriteAllText(f, dxf("0 ENDSEC 0 EOF").Replace("AC1009", "AC1015"));
            // Constructing and disposing an importer for a non-R12 file must not throw.
            new DXF2DImport(f, cad).Dispose();
        });
    }
}
