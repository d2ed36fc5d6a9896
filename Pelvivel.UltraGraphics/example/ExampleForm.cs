/*
 * Shows a MyCAD control inside a scrolling panel, under a top bar holding a draw-type drop-down
 * and the two labels the control is given for output. The drop-down and the control's DrawType
 * follow each other both ways: picking an item sets DrawType, and the control's
 * DrawTypeToSelecting event selects Selecting in the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics.Example
{
    /// <summary>
    /// The library's example: a window that hosts a MyCAD with its page, a selector for its
    /// DrawType and the two labels the control writes to.
    /// </summary>
    public class ExampleForm : Form
    {
        private MyCAD cad;
        private ComboBox drawType;

        public ExampleForm()
        {
            Text = "MyCAD example";
            ClientSize = new Size(900, 700);
            cad = new MyCAD();
            Panel page = new Panel();
            page.Dock = DockStyle.Fill;
            page.AutoScroll = true;
            page.Controls.Add(cad);
            drawType = new ComboBox();
            drawType.DropDownStyle = ComboBoxStyle.DropDownList;
            MyDrawType[] drawTypes = (MyDrawType[])Enum.GetValues(typeof(MyDrawType));
            for (int i = 0; i < drawTypes.Length; i++)
                drawType.Items.Add(drawTypes[i]);
            // This is set before the handler is attached, so the first selection does not write
            // DrawType back to the control.
            drawType.SelectedItem = cad.DrawType;
            drawType.SelectedIndexChanged += new EventHandler(drawType_SelectedIndexChanged);
            // raised just before the control goes back to Selecting
            cad.DrawTypeToSelecting += new DrawTypeToSelectingEventHandler(cad_DrawTypeToSelecting);
            Label labelXY = new Label();
            labelXY.AutoSize = true;
            Label labelValue = new Label();
            labelValue.AutoSize = true;
            cad.LabelXY = labelXY;
            cad.LabelValue = labelValue;
            FlowLayoutPanel bar = new FlowLayoutPanel();
            bar.Dock = DockStyle.Top;
            bar.Height = 30;
            bar.Controls.AddRange(new Control[] { drawType, labelXY, labelValue });
            // The bar is added last so that it docks first and takes the top, and the filling page
            // gets only the area left.
            Controls.Add(page);
            Controls.Add(bar);
        }

        private void drawType_SelectedIndexChanged(object sender, EventArgs e)
        {
            cad.DrawType = (MyDrawType)drawType.SelectedItem;
        }

        private void cad_DrawTypeToSelecting(object sender)
        {
            // When the list shows another type, this raises SelectedIndexChanged, so
            // drawType_SelectedIndexChanged also sets the control's DrawType to Selecting.
            drawType.SelectedItem = MyDrawType.Selecting;
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
