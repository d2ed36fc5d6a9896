/*
 * Drives a MyCAD in tests without a real user: Show puts it in a visible form, the mouse helpers
 * call its protected handlers, and WithDialogs polls for modal forms while an action runs.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;

/// <summary>Hosts a MyCAD in a shown Form and sends it mouse events; closes modal dialogs for a test.</summary>
static class CadHost
{
    public static MyCAD Show(out Form form)
    {
        form = new Form();
        form.ClientSize = new System.Drawing.Size(900, 700);
        MyCAD cad = new MyCAD();
        form.Controls.Add(cad);
        form.Show();
        // DoEvents pumps the messages pending from Show so the control is ready before mouse
        // events are sent.
        Application.DoEvents();
        return cad;
    }

    static void Send(MyCAD cad, string name, MouseButtons button, int clicks, int x, int y)
    {
        // Finds Control's protected handler by name and invokes it; because it is virtual, MyCAD's
        // override runs.
        typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(cad, new object[] { new MouseEventArgs(button, clicks, x, y, 0) });
    }

    public static void Down(MyCAD cad, int x, int y, int clicks = 1) { Send(cad, "OnMouseDown", MouseButtons.Left, clicks, x, y); }
    public static void Move(MyCAD cad, int x, int y, MouseButtons button = MouseButtons.Left) { Send(cad, "OnMouseMove", button, 0, x, y); }
    public static void Up(MyCAD cad, int x, int y) { Send(cad, "OnMouseUp", MouseButtons.Left, 1, x, y); }

    public static void Click(MyCAD cad, int x, int y)
    {
        Down(cad, x, y);
        Up(cad, x, y);
    }

    public static void Drag(MyCAD cad, int x1, int y1, int x2, int y2)
    {
        Down(cad, x1, y1);
        // For a drag from (10,10) to (600,500) the midpoint move goes to (305,255).
        Move(cad, (x1 + x2) / 2, (y1 + y2) / 2);
        Move(cad, x2, y2);
        Up(cad, x2, y2);
    }

    /// <summary>Runs act; every modal form that opens meanwhile is handed to onDialog (which closes it).</summary>
    public static void WithDialogs(Action<Form> onDialog, Action act)
    {
        Timer timer = new Timer();
        timer.Interval = 50;
        // Ticks run only while messages are pumped, as inside a modal dialog's loop; each tick
        // hands at most one visible modal form to onDialog.
        timer.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
                if (f.Modal && f.Visible) { onDialog(f); break; }
        };
        timer.Start();
        try { act(); }
        finally { timer.Stop(); timer.Dispose(); }
    }
}
