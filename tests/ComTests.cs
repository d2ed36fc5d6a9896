/*
 * Checks that a host can drive MyCAD through IMyCADCOMIncoming alone: it builds a one-rectangle
 * library file, confirms the COM event source and event signatures, then draws, inserts from the
 * library, selects, sets page head fonts and round-trips a saved file. Message boxes are closed by
 * CadHost.WithDialogs so the asserts report failures, and the temporary folders are removed in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;
using Xunit;

public class ComTests
{
    /// <summary>
    /// Removes an empty directory by its exact name, so the literal backslash-named folder can be
    /// deleted.
    /// </summary>
    [DllImport("libc")] static extern int rmdir(string path);

    // Job 24: a script host holds the control as IMyCADCOMIncoming and receives the
    // IMyCADCOMEvents events, which COM binds to MyCAD's events of the same name.
    [Fact]
    public void ScriptHostDrivesTheControlThroughItsInterface()
    {
        string dir = Path.Combine(Path.GetTempPath(), "comtests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // SaveFile/LoadFile use C:\UltraGraphics\: Mono opens its files under C:/UltraGraphics below the
        // working folder, but CreateDirectory makes a literal "C:\UltraGraphics\" (as in FileTests).
        bool existed = Directory.Exists("C:"), literal = Directory.Exists(@"C:\UltraGraphics\");
        // existed and literal record what was there before, so cleanup removes only what this test
        // made.
        Directory.CreateDirectory("C:/UltraGraphics");
        string name = "comtests-" + Guid.NewGuid().ToString("N") + ".xml";
        Form form;
        MyCAD control = CadHost.Show(out form);
        try
        {
          // A failing SaveFile/LoadFile shows message boxes; they are closed so the asserts report it.
          CadHost.WithDialogs(f => f.Close(), () =>
          {
            // A library file holding one rectangle, named "box".
            string libFile = Path.Combine(dir, "shapes.lib");
            MyCAD source = new MyCAD();
            PointF[] corners = { new PointF(0, 0), new PointF(100, 0), new PointF(100, 60), new PointF(0, 60) };
            MyShape box = source.GetShapeById(source.AddShapeByCode(source, "box", MyDrawType.Rectangle, corners, 0, ""));
            MyLibrary lib = new MyLibrary();
            lib.AppendNewShape("box", new[] { box }, new MyUserData(), 100, 60);
            lib.SaveToFile(libFile);
            lib.Dispose();
            source.Dispose();

            IMyCADCOMIncoming com = control;
            var source0 = (ComSourceInterfacesAttribute)Attribute.GetCustomAttribute(com.GetType(), typeof(ComSourceInterfacesAttribute));
            // Value can carry trailing null separators, which are trimmed before comparing with
            // the interface's full name.
            Assert.Equal(typeof(IMyCADCOMEvents).FullName, source0.Value.TrimEnd('\0'));
            foreach (MethodInfo m in typeof(IMyCADCOMEvents).GetMethods())
            {
                EventInfo ev = com.GetType().GetEvent(m.Name);
                Assert.True(ev != null, m.Name);
                // Each event's delegate Invoke must take the same parameter types, in the same
                // order, as the interface method.
                Assert.Equal(Array.ConvertAll(m.GetParameters(), p => p.ParameterType),
                    Array.ConvertAll(ev.EventHandlerType.GetMethod("Invoke").GetParameters(), p => p.ParameterType));
            }
            var added = new List<MyShape>();
            // The handler is attached by reflection and records each added shape in order.
            com.GetType().GetEvent("ShapeAdded").AddEventHandler(com, new ShapeAddedEventHandler((s, e) => added.Add(e.WorkingShape)));

            // The host picks the tool; the user draws with it and the control returns to selecting.
            com.DrawType = MyDrawType.Rectangle;
            // The two clicks give opposite corners, so exactly one ShapeAdded event is expected.
            CadHost.Click(control, 40, 40);
            CadHost.Click(control, 140, 100);
            Assert.IsType<MyRectangle>(Assert.Single(added));
            Assert.Equal(MyDrawType.Selecting, com.DrawType);
            int rectId = added[0].ShapeId;

            // The returned id is that of the new MyCombine, which is also left as the only
            // selected shape.
            int id = com.AddUserDefineShapeFromLib(libFile, "box", 400, 300);
            Assert.Equal(2, added.Count);
            Assert.IsType<MyCombine>(added[1]);
            Assert.Equal(id, added[1].ShapeId);
            Assert.Equal(id.ToString(), com.GetSelectedShapesIds());
            com.DeSelectedAllShapesByCode();
            Assert.Equal("", com.GetSelectedShapesIds());
            CadHost.Click(control, 400, 300);
            Assert.Equal(id, com.GetSelectedShape().ShapeId);
            Assert.Equal(id.ToString(), com.GetSelectedShapesIds());
            // A rubber band from (10,10) to (600,500) encloses both shapes; the ids come back
            // comma-joined, rectangle first.
            CadHost.Drag(control, 10, 10, 600, 500);
            Assert.Equal(rectId + "," + id, com.GetSelectedShapesIds());
            // An unknown shape name returns -1.
            Assert.Equal(-1, com.AddUserDefineShapeFromLib(libFile, "none", 400, 300));

            // The page head font is set and read on its own; the foot font stays as it was.
            string footBefore = com.GetPageFootFontName() + com.GetPageFootFontSize() + com.GetPageFootFontStyle();
            com.SetPageHeadFontName("DejaVu Serif");
            com.SetPageHeadFontSize(14);
            com.SetPageHeadFontStyle(1);
            com.SetPageHeadFontUnderline(true);
            com.SetPageHeadFontStrikeout(true);
            // Setting strikeout and then clearing it checks that the flag can be turned off.
            com.SetPageHeadFontStrikeout(false);
            Assert.Equal("DejaVu Serif", com.GetPageHeadFontName());
            Assert.Equal(14f, com.GetPageHeadFontSize());
            Assert.Equal(1, com.GetPageHeadFontStyle());
            Assert.True(com.GetPageHeadFontUnderline());
            Assert.False(com.GetPageHeadFontStrikeout());
            Assert.Equal(footBefore, com.GetPageFootFontName() + com.GetPageFootFontSize() + com.GetPageFootFontStyle());
            // Style 2 replaces style 1 rather than adding to it.
            com.SetPageHeadFontStyle(2);
            Assert.Equal(2, com.GetPageHeadFontStyle());

            com.PageHead = "head";
            Assert.True(com.SaveFile(name));
            com.PageHead = "";
            // Both shapes are selected, so Delete removes the combined shape as well.
            com.Delete();
            Assert.Null(com.GetShapeById(id));
            // Loading restores the head text and both shapes under their old ids.
            Assert.True(com.LoadFile(name));
            Assert.Equal("head", com.PageHead);
            Assert.IsType<MyRectangle>(com.GetShapeById(rectId));
            Assert.IsType<MyCombine>(com.GetShapeById(id));
          });
        }
        finally
        {
            form.Close();
            form.Dispose();
            Directory.Delete(dir, true);
            // If C: already existed only the saved file is removed; otherwise the whole tree this
            // test created is deleted.
            if (existed) File.Delete("C:/UltraGraphics/" + name); else Directory.Delete("C:", true);
            if (!literal) rmdir(@"C:\UltraGraphics\");
        }
    }
}
