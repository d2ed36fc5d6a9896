using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// The script-facing surface: the members of IMyCADCOMIncoming that the other MyCAD files do
	/// not already provide, and the event source for IMyCADCOMEvents.
	/// </summary>
	[ComSourceInterfaces(typeof(IMyCADCOMEvents))]
	public partial class MyCAD : IMyCADCOMIncoming
	{
		int IMyCADCOMIncoming.GridHeight
		{
			get { return Convert.ToInt32(this.GridHeight); }
			set { this.GridHeight = value; }
		}

		int IMyCADCOMIncoming.GridWidth
		{
			get { return Convert.ToInt32(this.GridWidth); }
			set { this.GridWidth = value; }
		}

		/// <summary>
		/// Loads the library file and places its shape as the MyLibrary overload does; old-format
		/// libraries are read with gb2312, as MyLibrary.UpdateToCurrent does.
		/// </summary>
		public int AddUserDefineShapeFromLib(string myLibraryFile, string udShapeName, int centerX, int centerY)
		{
			MyLibrary myLibrary = new MyLibrary(myLibraryFile);
			int result = AddUserDefineShapeFromLib(myLibrary, udShapeName, centerX, centerY, this, "gb2312");
			myLibrary.Dispose();
			return result;
		}

		/// <summary>
		/// The ShapeIds of the selected shapes, separated by ",", e.g. "3,7"; "" when none.
		/// </summary>
		public string GetSelectedShapesIds()
		{
			string ids = "";
			for (int i = 0; i < this.GetWorkingShapesCount(); i++)
			{
				if (i > 0)
					ids = ids + ",";
				ids = ids + this.WorkingShapes[i].ShapeId.ToString();
			}
			return ids;
		}

		public bool SetBackgroundBitmap(string fileName)
		{
			bool ret = true;
			try
			{
				this.BackgroundBitmap = new Bitmap(fileName);
			}
			catch
			{
				ret = false;
			}
			return ret;
		}

		public void LockUnlockforShapes2(MyShape tmpShape, bool lockFlag)
		{
			// Unlike LockUnlockforShapes, the shape itself is locked or unlocked too.
			tmpShape.Lock = lockFlag;
			LockUnlockforShapes(tmpShape, lockFlag);
		}

		public string GetFontFamily()
		{
			return this.Font.FontFamily.Name;
		}

		/// <summary>
		/// The brush class name, as SaveToDoc writes it, e.g. "System.Drawing.SolidBrush".
		/// </summary>
		public string GetBrushType()
		{
			return this.Brush.ToString();
		}

		public string GetPageHeadFontName()
		{
			return this.PageHeadFont.Name;
		}
		public void SetPageHeadFontName(string name)
		{
			this.PageHeadFont = new Font(name, this.PageHeadFont.Size, this.PageHeadFont.Style);
		}

		public float GetPageHeadFontSize()
		{
			return this.PageHeadFont.Size;
		}
		public void SetPageHeadFontSize(float fontSize)
		{
			this.PageHeadFont = new Font(this.PageHeadFont.Name, fontSize, this.PageHeadFont.Style);
		}

		/// <summary>
		/// 0: Regular,  1: Bold, 2: Italic, 3: BoldItalic
		/// </summary>
		public byte GetPageHeadFontStyle()
		{
			return GetStyleCode(this.PageHeadFont);
		}
		public void SetPageHeadFontStyle(byte fontStyle)
		{
			this.PageHeadFont = SetStyleCode(this.PageHeadFont, fontStyle);
		}

		public bool GetPageHeadFontStrikeout()
		{
			return this.PageHeadFont.Strikeout;
		}
		public void SetPageHeadFontStrikeout(bool strikeout)
		{
			this.PageHeadFont = SetStyleFlag(this.PageHeadFont, FontStyle.Strikeout, strikeout);
		}

		public bool GetPageHeadFontUnderline()
		{
			return this.PageHeadFont.Underline;
		}
		public void SetPageHeadFontUnderline(bool underline)
		{
			this.PageHeadFont = SetStyleFlag(this.PageHeadFont, FontStyle.Underline, underline);
		}

		public string GetPageFootFontName()
		{
			return this.PageFootFont.Name;
		}
		public void SetPageFootFontName(string name)
		{
			this.PageFootFont = new Font(name, this.PageFootFont.Size, this.PageFootFont.Style);
		}

		public float GetPageFootFontSize()
		{
			return this.PageFootFont.Size;
		}
		public void SetPageFootFontSize(float fontSize)
		{
			this.PageFootFont = new Font(this.PageFootFont.Name, fontSize, this.PageFootFont.Style);
		}

		/// <summary>
		/// 0: Regular,  1: Bold, 2: Italic, 3: BoldItalic
		/// </summary>
		public byte GetPageFootFontStyle()
		{
			return GetStyleCode(this.PageFootFont);
		}
		public void SetPageFootFontStyle(byte fontStyle)
		{
			this.PageFootFont = SetStyleCode(this.PageFootFont, fontStyle);
		}

		public bool GetPageFootFontStrikeout()
		{
			return this.PageFootFont.Strikeout;
		}
		public void SetPageFootFontStrikeout(bool strikeout)
		{
			this.PageFootFont = SetStyleFlag(this.PageFootFont, FontStyle.Strikeout, strikeout);
		}

		public bool GetPageFootFontUnderline()
		{
			return this.PageFootFont.Underline;
		}
		public void SetPageFootFontUnderline(bool underline)
		{
			this.PageFootFont = SetStyleFlag(this.PageFootFont, FontStyle.Underline, underline);
		}

		// The three helpers below do for a page font what GetFontStyle, SetFontStyle and
		// SetFontStrikeout/SetFontUnderline do for Font.
		private static byte GetStyleCode(Font aFont)
		{
			byte lFontStyle = 0;
			if (aFont.Bold)
				lFontStyle = 1;
			if (aFont.Italic)
				lFontStyle = 2;
			if (aFont.Bold && aFont.Italic)
				lFontStyle = 3;
			return lFontStyle;
		}

		private static Font SetStyleCode(Font aFont, byte fontStyle)
		{
			// As SetFontStyle: each code replaces the style, others do nothing.
			switch (fontStyle)
			{
				case 0: return new Font(aFont.FontFamily, aFont.Size, FontStyle.Regular);
				case 1: return new Font(aFont.FontFamily, aFont.Size, FontStyle.Bold);
				case 2: return new Font(aFont.FontFamily, aFont.Size, FontStyle.Italic);
				case 3: return new Font(aFont.FontFamily, aFont.Size, FontStyle.Bold | FontStyle.Italic);
			}
			return aFont;
		}

		private static Font SetStyleFlag(Font aFont, FontStyle flag, bool on)
		{
			FontStyle tmpFontStyle = on ? aFont.Style | flag : aFont.Style & ~flag;
			return new Font(aFont, tmpFontStyle);
		}
	}
}
