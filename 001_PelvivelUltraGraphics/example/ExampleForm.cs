using System;
using System.Drawing;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;

namespace Pelvivel.UltraGraphics.Example
{
    /// <summary>
    /// The library's example: a window that hosts a MyCAD with its page, a selector for its
    /// DrawType and the two labels the control writes to.
    /// </summary>
    public class ExampleForm : Form
    {
        public ExampleForm()
        {
            Text = "MyCAD example";
            ClientSize = new Size(900, 700);
            MyCAD cad = new MyCAD();
            Panel page = new Panel();
            page.Dock = DockStyle.Fill;
            page.AutoScroll = true;
            page.Controls.Add(cad);
            ComboBox drawType = new ComboBox();
            drawType.DropDownStyle = ComboBoxStyle.DropDownList;
            drawType.Items.AddRange(Array.ConvertAll((MyDrawType[])Enum.GetValues(typeof(MyDrawType)), t => (object)t));
            drawType.SelectedItem = cad.DrawType;
            drawType.SelectedIndexChanged += delegate { cad.DrawType = (MyDrawType)drawType.SelectedItem; };
            // raised just before the control goes back to Selecting
            cad.DrawTypeToSelecting += delegate { drawType.SelectedItem = MyDrawType.Selecting; };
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
            Controls.Add(page);
            Controls.Add(bar);
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
