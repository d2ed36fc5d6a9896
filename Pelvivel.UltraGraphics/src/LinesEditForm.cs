/*
 * A dialog for editing text in a rich text box, with a live line count and Clear, OK and Cancel
 * buttons. OK sets result to 1 before closing; Cancel or closing the window leaves result as it
 * was. Callers read the text from the public richLines.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// Summary description for LinesEditForm.
	/// </summary>
	public class LinesEditForm : Form
	{
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		public System.Windows.Forms.RichTextBox richLines;
		private System.Windows.Forms.Label lblLines;

		public int result=0;
		private System.ComponentModel.Container components = null;

		public LinesEditForm()
		{			
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			richLines=new RichTextBox();
			btnClear=new Button();
			btnOK=new Button();
			btnCancel=new Button();
			lblLines=new Label();
			this.SuspendLayout();
			// 
			// richLines
			// 
			richLines.Location=new System.Drawing.Point(8, 32);
			richLines.Name="richLines";
			richLines.Size=new System.Drawing.Size(408, 216);
			richLines.TabIndex=0;
			richLines.Tag="";
			richLines.Text="";
			richLines.TextChanged+=new System.EventHandler(this.richLines_TextChanged);
			// 
			// btnClear
			// 
			btnClear.Location=new System.Drawing.Point(176, 256);
			btnClear.Name="btnClear";
			btnClear.TabIndex=1;
			btnClear.Text="Clear";
			btnClear.Click+=new System.EventHandler(this.btnClear_Click);
			// 
			// btnOK
			// 
			btnOK.Location=new System.Drawing.Point(256, 256);
			btnOK.Name="btnOK";
			btnOK.TabIndex=2;
			btnOK.Text="OK";
			btnOK.Click+=new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			btnCancel.Location=new System.Drawing.Point(336, 256);
			btnCancel.Name="btnCancel";
			btnCancel.TabIndex=3;
			btnCancel.Text="Cancle";
			btnCancel.Click+=new System.EventHandler(this.btnCancel_Click);
			// 
			// lblLines
			// 
			lblLines.AutoSize=true;
			lblLines.Location=new System.Drawing.Point(16, 8);
			lblLines.Name="lblLines";
			lblLines.Size=new System.Drawing.Size(48, 17);
			lblLines.TabIndex=4;
			lblLines.Text="0 lines";
			// 
			// LinesEditForm
			// 
			this.AutoScaleBaseSize=new System.Drawing.Size(6, 14);
			this.ClientSize=new System.Drawing.Size(426, 290);
			this.Controls.Add(lblLines);
			this.Controls.Add(btnCancel);
			this.Controls.Add(btnOK);
			this.Controls.Add(btnClear);
			this.Controls.Add(richLines);
			this.FormBorderStyle=System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name="LinesEditForm";
			this.StartPosition=System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text="Lines editor";

			this.ResumeLayout(false);

		}

		private void btnClear_Click(object sender, System.EventArgs e)
		{
			richLines.Clear();
		}

		private void richLines_TextChanged(object sender, System.EventArgs e)
		{
			
			// The plural is used only above one line, so an empty box shows "0 line".
			if ( richLines.Lines.Length>1 )
			{
				lblLines.Text=richLines.Lines.Length.ToString() + " lines";
			}
			else
			{
				lblLines.Text=richLines.Lines.Length.ToString() + " line";
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			result=1;
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

	}
}
