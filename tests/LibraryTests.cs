/*
 * Exercises the library of combined shapes end to end: shapes drawn in a MyCAD are appended as
 * named records, saved, reloaded, edited, rendered as thumbnails and placed back into a drawing.
 * Shapes builds the input, Get turns GetCombineShape's ref parameters into a return value and
 * outs, and Names lists the records by index. A record stores coordinates relative to its box, so
 * the rectangle drawn at (100,100)-(300,200) comes back as (0,0)-(200,100). OldLibrary writes an
 * old-layout library byte by byte, and the conversion test shows it reads the same before and
 * after updating.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// The text encoding passed to every name, record and data call; the gb2312 names in the
    /// old-layout test need it to round-trip.
    /// </summary>
    const string Enc = "gb2312";

    /// <summary>
    /// Corners in the order top-left, top-right, bottom-right, bottom-left, the same order the
    /// tests compare ThePoints against.
    /// </summary>
    static PointF[] Rect(float l, float t, float r, float b)
    {
        return new[] { new PointF(l, t), new PointF(r, t), new PointF(r, b), new PointF(l, b) };
    }

    // A rectangle (100,100)-(300,200) and a link point centred on (150,150), as drawn in cad.
    static MyShape[] Shapes(MyCAD cad, MyDrawType type)
    {
        // The rectangle is added to cad and fetched back by id; the link point is only created and
        // given its corners, so it is not part of the drawing.
        MyShape r = cad.GetShapeById(cad.AddShapeByCode(cad, "r", type, Rect(100, 100, 300, 200), 0, "x"));
        MyShape lp = cad.CreateShapeByName("TMyLinkPoint");
        foreach (PointF p in Rect(145, 145, 155, 155)) lp.AddPoint(p);
        return new[] { r, lp };
    }

    static MyUserData Data(string key, string value)
    {
        MyUserData d = new MyUserData();
        d.AddKeyAndValue(key, value);
        return d;
    }

    /// <summary>
    /// Returns the shapes only when GetCombineShape reports a match and null on a miss. With toLink
    /// true the link-point shapes come back as points in links and drop out of the shapes: the
    /// point centred on (150,150) becomes (50,50) once the box corner (100,100) is taken off.
    /// </summary>
    static MyShape[] Get(MyLibrary lib, string name, bool toLink, out PointF[] links, out MyUserData data, out Size size)
    {
        links = new PointF[0];
        MyShape[] shapes = new MyShape[0];
        data = new MyUserData();
        int w = 0, h = 0;
        bool found = lib.GetCombineShape(name, ref links, ref shapes, ref data, ref w, ref h, toLink, Enc);
        size = new Size(w, h);
        return found ? shapes : null;
    }

    static string[] Names(MyLibrary lib)
    {
        // Indexes run from 0 to CombineShapesCount - 1; an index past the end gives an empty name,
        // as the first test checks.
        string[] n = new string[lib.CombineShapesCount];
        for (int i = 0; i < n.Length; i++) n[i] = lib.GetCombineShapeNameById(i, Enc);
        return n;
    }

    static string TempDir()
    {
        // A GUID in N format gives each call a folder of its own, which the tests delete in
        // finally.
        string d = Path.Combine(Path.GetTempPath(), "printlib-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    [Fact]
    public void AppendSaveLoadAndGetCombineShape()
    {
        Form form;
        MyCAD cad = CadHost.Show(out form);
        string dir = TempDir();
        try
        {
            MyLibrary lib = new MyLibrary();
            lib.Encoding = Enc;
            Assert.Equal(0, lib.CombineShapesCount);
            // A carries one user-data pair and B none, so the reload shows that data is stored per
            // record.
            lib.AppendNewShape("A", Shapes(cad, MyDrawType.Rectangle), Data("k", "v"), 200, 100);
            lib.AppendNewShape("B", Shapes(cad, MyDrawType.Ellipse), new MyUserData(), 200, 100);
            string file = Path.Combine(dir, "lib.lib");
            lib.SaveToFile(file);

            // The encoding is set after loading and before the first name lookup.
            MyLibrary back = new MyLibrary(file);
            back.Encoding = Enc;
            Assert.Equal(new[] { "A", "B" }, Names(back));
            Assert.Equal("", back.GetCombineShapeNameById(2, Enc));
            PointF[] links; MyUserData data; Size size;
            // With toLink true the record's link point becomes the one entry in links, leaving the
            // rectangle as the only shape.
            MyShape[] shapes = Get(back, "A", true, out links, out data, out size);
            Assert.IsType<MyRectangle>(Assert.Single(shapes));
            Assert.Equal(Rect(0, 0, 200, 100), shapes[0].ThePoints);
            Assert.Equal(new[] { new PointF(50, 50) }, links);
            Assert.Equal("v", data.GetValueByKey("k"));
            Assert.Equal(new Size(200, 100), size);
            // With toLink false the link point stays a MyLinkPoint after the ellipse, and links
            // stays empty.
            shapes = Get(back, "B", false, out links, out data, out size);
            Assert.Equal(2, shapes.Length);
            Assert.IsType<MyEllipse>(shapes[0]);
            Assert.IsType<MyLinkPoint>(shapes[1]);
            Assert.Empty(links);
            Assert.Null(Get(back, "C", false, out links, out data, out size));
            // an earlier current-format tag is no old layout, and the check leaves the file closed
            byte[] bytes = File.ReadAllBytes(file);
            // Offset 1 skips the length byte that BinaryWriter writes before a short string, so
            // only the tag's characters at the start of the file are replaced.
            Encoding.ASCII.GetBytes("TCADLIBXP.NET200704").CopyTo(bytes, 1);
            File.WriteAllBytes(file, bytes);
            // The return value is ignored; the checks after it show the records loaded earlier are
            // unchanged and a fresh load of the patched file still succeeds.
            back.IsOldLibraryFile(file);
            Assert.Equal(new[] { "A", "B" }, Names(back));
            Assert.True(back.LoadFromFile(file));
        }
        finally { form.Dispose(); Directory.Delete(dir, true); }
    }

    [Fact]
    public void ReplaceRenameAndDeleteChangeOnlyTheirRecord()
    {
        Form form;
        MyCAD cad = CadHost.Show(out form);
        try
        {
            MyLibrary lib = new MyLibrary();
            lib.Encoding = Enc;
            lib.AppendNewShape("A", Shapes(cad, MyDrawType.Rectangle), Data("k", "a"), 200, 100);
            lib.AppendNewShape("B", Shapes(cad, MyDrawType.Rectangle), Data("k", "b"), 200, 100);
            lib.AppendNewShape("C", Shapes(cad, MyDrawType.Rectangle), Data("k", "c"), 200, 100);
            // B is replaced with an ellipse, new data and a 400 x 50 box, and keeps its place
            // between A2 and C.
            Assert.True(lib.ReplaceExistShape("B", Shapes(cad, MyDrawType.Ellipse), Data("k", "b2"), 400, 50, Enc));
            Assert.True(lib.RenameCombineShapeName("A", "A2", Enc));
            // Renaming a name that is not in the library reports false and changes nothing.
            Assert.False(lib.RenameCombineShapeName("X", "Y", Enc));
            Assert.Equal(new[] { "A2", "B", "C" }, Names(lib));
            PointF[] links; MyUserData data; Size size;
            MyShape[] shapes = Get(lib, "B", true, out links, out data, out size);
            Assert.IsType<MyEllipse>(Assert.Single(shapes));
            Assert.Equal("b2", data.GetValueByKey("k"));
            Assert.Equal(new Size(400, 50), size);
            shapes = Get(lib, "A2", true, out links, out data, out size);
            Assert.IsType<MyRectangle>(Assert.Single(shapes));
            Assert.Equal(Rect(0, 0, 200, 100), shapes[0].ThePoints);
            Assert.Equal("a", data.GetValueByKey("k"));
            Assert.Equal(new[] { new PointF(50, 50) }, links);
            // Deleting an absent name is silent; the names afterwards show only B went.
            lib.DeleteShape("B", Enc);
            lib.DeleteShape("X", Enc);
            Assert.Equal(new[] { "A2", "C" }, Names(lib));
            // C, stored after B, still reads back whole once B is removed.
            shapes = Get(lib, "C", true, out links, out data, out size);
            Assert.Equal(Rect(0, 0, 200, 100), Assert.Single(shapes).ThePoints);
            Assert.Equal("c", data.GetValueByKey("k"));
        }
        finally { form.Dispose(); }
    }

    [Fact]
    public void CombineShapeImageDrawsAThumbnail()
    {
        Form form;
        MyCAD cad = CadHost.Show(out form);
        try
        {
            MyLibrary lib = new MyLibrary();
            lib.AppendNewShape("A", Shapes(cad, MyDrawType.Rectangle), new MyUserData(), 200, 100);
            Bitmap bmp = null;
            // bmp starts null and is filled by reference with a square of the requested side,
            // painted on the given background.
            lib.GetCombineShapeImage("A", 64, ref bmp, Color.Yellow, Enc);
            Assert.Equal(new Size(64, 64), bmp.Size);
            // A pixel counts as background only when it matches yellow exactly, alpha included.
            Func<int, int, bool> yellow = (x, y) => bmp.GetPixel(x, y).ToArgb() == Color.Yellow.ToArgb();
            // Scale 62 / 200: the 200 x 100 box becomes 62 x 31, centred: x 1..63, y 16..47.
            Assert.False(yellow(32, 16)); Assert.False(yellow(32, 47)); Assert.False(yellow(1, 32)); Assert.False(yellow(63, 32));
            // Yellow above the box, at its centre and below it shows the background is kept
            // outside the outline and the inside is not painted over.
            Assert.True(yellow(32, 10)); Assert.True(yellow(32, 32)); Assert.True(yellow(32, 52));
        }
        finally { form.Dispose(); }
    }

    // One old-layout record: a 10-char tag, then the name as a length byte and gb2312 bytes, the size,
    // width and height, user data as Int32-counted gb2312 bytes, and shapes as 16-char type names and
    // their VCL records, points as fractions of the box.
    static byte[] OldLibrary(MyCAD cad)
    {
        Encoding gb = Encoding.GetEncoding(Enc);
        MemoryStream body = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(body);
        // The third Int32 counts the one key and value pair written next, each as its byte count
        // followed by its bytes.
        bw.Write(200); bw.Write(100); bw.Write(1);
        foreach (string t in new[] { "颜色", "红" }) { bw.Write(gb.GetByteCount(t)); bw.Write(gb.GetBytes(t)); }
        // Number of shapes that follow.
        bw.Write(2);
        foreach (string type in new[] { "TMyRectangle", "TMyLinkPoint" })
        {
            // Type names are padded with spaces to 16 ASCII bytes. The Flush comes before
            // SaveToVclStream because that call writes to body directly, not through bw, so
            // anything bw still held would land after the shape's record.
            bw.Write(Encoding.ASCII.GetBytes(type.PadRight(16))); bw.Flush();
            MyShape s = cad.CreateShapeByName(type);
            // Corners from 0 to 1 are fractions of the record's box rather than coordinates.
            foreach (PointF p in Rect(0, 0, 1, 1)) s.AddPoint(p);
            s.SaveToVclStream(body);
        }
        MemoryStream lib = new MemoryStream();
        BinaryWriter lw = new BinaryWriter(lib);
        // The old tag is written as raw ASCII bytes with no length prefix, unlike the current tag,
        // which the conversion test reads back with ReadString.
        lw.Write(Encoding.ASCII.GetBytes(MyLibrary.OLD_TCAD_LIB_TAG));
        lw.Write((byte)gb.GetByteCount("矩形")); lw.Write(gb.GetBytes("矩形"));
        lw.Write((int)body.Length); lw.Write(body.ToArray());
        return lib.ToArray();
    }

    [Fact]
    public void OldLibraryIsReadInOldLayoutAndUpdatedToCurrent()
    {
        Form form;
        MyCAD cad = CadHost.Show(out form);
        string dir = TempDir();
        try
        {
            // file holds the hand-built old layout; file2 receives the library saved after
            // conversion.
            string file = Path.Combine(dir, "old.lib"), file2 = Path.Combine(dir, "new.lib");
            File.WriteAllBytes(file, OldLibrary(cad));
            MyLibrary lib = new MyLibrary(file);
            lib.Encoding = Enc;
            // Pass 0 reads the old-layout file; pass 1 runs the same checks on the library saved
            // in the current layout and stops before converting again.
            for (int pass = 0; pass < 2; pass++)
            {
                Assert.Equal(new[] { "矩形" }, Names(lib));
                PointF[] links; MyUserData data; Size size;
                MyShape[] shapes = Get(lib, "矩形", true, out links, out data, out size);
                // The fractional corners scale to the 200 x 100 box, giving (0,0)-(200,100), and
                // the link point's centre at 0.5, 0.5 becomes (100,50).
                Assert.Equal(Rect(0, 0, 200, 100), Assert.IsType<MyRectangle>(Assert.Single(shapes)).ThePoints);
                Assert.Equal(new[] { new PointF(100, 50) }, links);
                Assert.Equal("红", data.GetValueByKey("颜色"));
                Assert.Equal(new Size(200, 100), size);
                if (pass == 1) break;
                lib.UpdateToCurrent(file);
                lib.SaveToFile(file2);
                // The saved file opens with the current tag as a BinaryWriter string, so the save
                // used the current layout.
                using (BinaryReader r = new BinaryReader(File.OpenRead(file2))) Assert.Equal(MyLibrary.TCAD_LIB_TAG, r.ReadString());
                lib = new MyLibrary(file2);
                lib.Encoding = Enc;
            }
        }
        finally { form.Dispose(); Directory.Delete(dir, true); }
    }

    [Fact]
    public void AddUserDefineShapeFromLibPlacesACombineUndoably()
    {
        Form form;
        MyCAD cad = CadHost.Show(out form);
        try
        {
            MyLibrary lib = new MyLibrary();
            lib.AppendNewShape("A", Shapes(cad, MyDrawType.Rectangle), Data("k", "v"), 200, 100);
            // The drawing is emptied so the counts below see only what the placement adds.
            cad.DeleteAllShapes();
            int added = 0;
            // Subscribed after the library was filled, so only the placement is counted.
            cad.ShapeAdded += (s, e) => added++;
            // An unknown name places nothing and returns -1.
            Assert.Equal(-1, cad.AddUserDefineShapeFromLib(lib, "X", 400, 300, cad, Enc));
            // A is centred on (400,300): its 200 x 100 box spans (300,250)-(500,350), and the
            // stored link point (50,50) lands at (350,300).
            int id = cad.AddUserDefineShapeFromLib(lib, "A", 400, 300, cad, Enc);
            MyCombine combine = Assert.IsType<MyCombine>(cad.GetShapeById(id));
            // One ShapeAdded event but two shapes: the combine and its rectangle child, which
            // point at each other through ChildShapesNo and ParentShapeNo.
            Assert.Equal(1, added);
            Assert.Equal(2, cad.GetShapesCount());
            Assert.Equal(Rect(300, 250, 500, 350), combine.ThePoints);
            Assert.Equal(new[] { new PointF(350, 300) }, combine.LinkPoints);
            Assert.Equal("v", combine.UserData.GetValueByKey("k"));
            MyShape child = cad.GetShapeByNo(Assert.Single(combine.ChildShapesNo));
            Assert.IsType<MyRectangle>(child);
            Assert.Equal(combine.ShapeNo, child.ParentShapeNo);
            Assert.Equal(Rect(300, 250, 500, 350), child.ThePoints);
            // One undo removes both the combine and its child, so the placement was recorded as a
            // single step.
            cad.PopfromUndoRedoShapeList();
            Assert.Equal(0, cad.GetShapesCount());
        }
        finally { form.Dispose(); }
    }
}
