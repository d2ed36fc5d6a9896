/*
 * Drives Form1 through its buttons against a copy of the files under stubs/NETConfig, then checks
 * the message boxes, the version list, the text box and the security.config files it writes. The
 * static constructor copies the registry once and points Mono at it; each test then calls
 * FreshWindows for its own Windows folder, named by SystemRoot, opens the form with Open and
 * presses buttons with Click. Click reaches Form1's private controls and Mono's message-box form
 * by reflection, so it depends on those private names. Every copy lives under Run, which is
 * deleted when the domain unloads or the process exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using NETConfig;
using Xunit;

// Clicks Form1's own buttons on a fresh copy of the stand-in Windows machine in stubs/NETConfig.
public class NETConfigTests
{
    /// <summary>
    /// Form1's controls and the message box's text are private instance fields, so lookups need
    /// NonPublic.
    /// </summary>
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
    static readonly string Stub = FindStub();
    /// <summary>
    /// One temporary root per process; every copy the tests make lives under it.
    /// </summary>
    static readonly string Run = Path.Combine(Path.GetTempPath(), "netconfig-" + Guid.NewGuid().ToString("N"));

    // Mono reads MONO_REGISTRY_PATH once, at the process's first registry access, so the registry
    // is copied once per run (Form1 only reads it); the Windows folder is copied for every test.
    static NETConfigTests()
    {
        Copy(Path.Combine(Stub, "registry"), Path.Combine(Run, "registry"));
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Run, "registry"));
        // Hooked to both events so the copies are removed whichever one the host raises.
        EventHandler clean = delegate { if (Directory.Exists(Run)) Directory.Delete(Run, true); };
        AppDomain.CurrentDomain.DomainUnload += clean;
        AppDomain.CurrentDomain.ProcessExit += clean;
    }

    static string FindStub()
    {
        // Walks up from the test binary's folder until a parent holds stubs/NETConfig, and throws
        // once past the root.
        for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "stubs/NETConfig")))
                return Path.Combine(dir.FullName, "stubs/NETConfig");
        throw new DirectoryNotFoundException("stubs/NETConfig");
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        // File.Copy does not overwrite; the destination folders are freshly named, so they start
        // empty.
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    // A fresh Windows folder as SystemRoot.
    static string FreshWindows()
    {
        // A GUID folder per call keeps each test's policy files apart from every other test's.
        string windows = Path.Combine(Run, Guid.NewGuid().ToString("N"), "Windows");
        Copy(Path.Combine(Stub, "Windows"), windows);
        // The environment variable is process-wide; each test sets it before opening Form1.
        Environment.SetEnvironmentVariable("SystemRoot", windows);
        return windows;
    }

    /// <summary>
    /// If Form1 has no field of that name, GetField returns null and the call throws a
    /// NullReferenceException.
    /// </summary>
    static T Field<T>(Form1 form, string name) => (T)typeof(Form1).GetField(name, Private).GetValue(form);

    // Clicks the button and closes every message box it shows (a timer ticks inside the box's
    // modal loop); returns the boxes' texts.
    static List<string> Click(Form1 form, string button)
    {
        var texts = new List<string>();
        var closed = new HashSet<Form>();
        using (var timer = new Timer { Interval = 50 })
        {
            // Runs on the UI thread inside each box's modal loop; closed skips boxes already
            // handled, since a box can still be listed in OpenForms on the next tick.
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    if (closed.Add(box))
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", Private).GetValue(box));
                        box.Close();
                    }
            };
            timer.Start();
            // PerformClick returns only after the handler and every box it showed have finished;
            // the timer is disposed right after, so it ticks into no later code.
            Field<Button>(form, button).PerformClick();
        }
        return texts;
    }

    static Form1 Open()
    {
        var form = new Form1();
        form.Show();
        // Processes the messages Show queued so the form is fully up before any button is clicked.
        Application.DoEvents();
        return form;
    }

    static string Policy(string windows, string version) =>
        Path.Combine(windows, "Microsoft.NET", "Framework", version, "config", "security.config");

    static void AssertExtendedOnce(string file)
    {
        var doc = new XmlDocument();
        doc.Load(file);
        const string level = "/configuration/mscorlib/security/policy/PolicyLevel/";
        // Exactly one permission set and one code group of these names, so a repeated Search adds
        // no copies.
        Assert.Equal(1, doc.SelectNodes(level + "NamedPermissionSets/PermissionSet[@Name='Extended Permissions']").Count);
        Assert.Equal(1, doc.SelectNodes(level + "CodeGroup/CodeGroup[@Name='Extended_Zone']").Count);
    }

    [Fact]
    public void SearchListsVersionsAndExtendsBothPoliciesOnce()
    {
        string windows = FreshWindows();
        using (var form = Open())
        {
            // The first Search extends the 1.1 and 2.0 policies, one box each, then reports
            // Finished; 3.0 and 3.5 are listed but get no box.
            Assert.Equal(new[] { ".NET 1.1 Configure Success!", ".NET 2.0 Configure Success!", "Finished." }, Click(form, "btnSearch"));
            Assert.Equal(new[] { ".NET v1.1.4322", ".NET v2.0.50727", ".NET v3.0", ".NET v3.5" }, Field<ListBox>(form, "listBox1").Items.Cast<string>());
            string text = Field<RichTextBox>(form, "richTextBox1").Text;
            Assert.Contains("Name=\"Extended_Zone\"", text);
            // The text box shows the 2.0 policy exactly as written to disk.
            Assert.Equal(File.ReadAllText(Policy(windows, "v2.0.50727")), text);
            // the 1.1 policy's writer is closed: the file opens for sole use
            File.Open(Policy(windows, "v1.1.4322"), FileMode.Open, FileAccess.Read, FileShare.None).Dispose();

            // The second run finds both policies already extended and only reports Finished.
            Assert.Equal(new[] { "Finished." }, Click(form, "btnSearch"));
            AssertExtendedOnce(Policy(windows, "v1.1.4322"));
            AssertExtendedOnce(Policy(windows, "v2.0.50727"));
        }
    }

    [Fact]
    public void ClearEmptiesTheListAndKeepsTheText()
    {
        FreshWindows();
        using (var form = Open())
        {
            Click(form, "btnSearch");
            string text = Field<RichTextBox>(form, "richTextBox1").Text;
            // Clear shows no message box.
            Assert.Empty(Click(form, "btnClear"));
            Assert.Empty(Field<ListBox>(form, "listBox1").Items);
            Assert.Equal(text, Field<RichTextBox>(form, "richTextBox1").Text);
        }
    }

    [Fact]
    public void Button1ShowsSystemFolderAndSystemRoot()
    {
        string windows = FreshWindows();
        // The first box shows Environment.SystemDirectory and the second the Windows folder
        // FreshWindows set as SystemRoot.
        using (var form = Open())
            Assert.Equal(new[] { Environment.SystemDirectory, windows }, Click(form, "button1"));
    }
}
