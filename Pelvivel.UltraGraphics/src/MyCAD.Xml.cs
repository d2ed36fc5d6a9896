using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Pelvivel.UltraGraphics
{

    public partial class MyCAD : Control
    {
#region Methods

        /// <summary>
        /// 保存属性，组件以及连线到 document 指定的 XmlDocument 对象中
        /// </summary>
        /// <param name="document">要保存到的 XmlDocument 对象</param>
        /// <returns>返回操作是否成功</returns>
        public bool SaveToDoc(XmlDocument document)
        {
            // SaveToDoc reports failure by returning false after showing the exception message, so
            // a caller only sees the bool; on failure the document may already hold a partial
            // tree.
            bool flag = false;

            try
            {
                // The declaration and root are appended straight to the document, so it must be
                // empty; a document that already has a root element makes the second AppendChild
                // throw, which lands in the catch and returns false.
                XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "GB2312", null);
                document.AppendChild(newChild);

                // Settings go under UltraGraphics/MyCAD and shapes under UltraGraphics/Shapes;
                // LoadFromDoc reads exactly these absolute paths, so renaming any element here
                // breaks loading of both old and new files.
                XmlElement element1 = document.CreateElement("UltraGraphics");
                document.AppendChild(element1);

                // Name, Version and Date are fixed text written on every save; LoadFromDoc never
                // reads them back.
                XmlElement element2 = document.CreateElement("Name");
                element2.InnerText = "TCAD for Web";
                element1.AppendChild(element2);

                XmlElement element3 = document.CreateElement("Version");
                element3.InnerText = "1.0";
                element1.AppendChild(element3);

                XmlElement element4 = document.CreateElement("Date");
                element4.InnerText = "2009-01-01";
                element1.AppendChild(element4);

                XmlElement element5 = document.CreateElement("MyCAD");
                element1.AppendChild(element5);

                XmlElement element6 = document.CreateElement("Alpha");
                element6.InnerText = Alpha.ToString();
                element5.AppendChild(element6);

                // ArrowAngle is read back with Convert.ToInt32, while ArrowLength and ArrowOffset
                // are read with Convert.ToByte, so those two must stay within 0 to 255 or loading
                // throws.
                XmlElement element6a = document.CreateElement("ArrowAngle");
                element6a.InnerText = ArrowAngle.ToString();
                element5.AppendChild(element6a);

                XmlElement element6b = document.CreateElement("ArrowLength");
                element6b.InnerText = ArrowLength.ToString();
                element5.AppendChild(element6b);

                XmlElement element6c = document.CreateElement("ArrowOffset");
                element6c.InnerText = ArrowOffset.ToString();
                element5.AppendChild(element6c);

                // Enums are stored as their byte value and cast back on load, so every enum
                // written this way must have underlying values in 0 to 255; Convert.ToByte throws
                // for a larger value, and reordering enum members changes the meaning of saved
                // files.
                XmlElement element6d = document.CreateElement("ArrowStyle");
                element6d.InnerText = Convert.ToByte(ArrowStyle).ToString();
                element5.AppendChild(element6d);

                // The element is written only when a background bitmap exists; on load a missing
                // element leaves the current bitmap in place rather than clearing it.
                if (BackgroundBitmap != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    // The bitmap is redrawn onto a new Bitmap of the same size before saving, so
                    // the stored image is a plain BMP regardless of the source format, then
                    // Base64-encoded into the element text.
                    Bitmap image1 = new Bitmap(BackgroundBitmap.Width, BackgroundBitmap.Height);
                    Graphics graphics1 = Graphics.FromImage(image1);
                    graphics1.DrawImage(BackgroundBitmap, new Rectangle(0, 0, BackgroundBitmap.Width, BackgroundBitmap.Height), new Rectangle(0, 0, image1.Width, image1.Height), GraphicsUnit.Pixel);
                    image1.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                    graphics1.Dispose();
                    image1.Dispose();
                    string string1 = Convert.ToBase64String(memoryStream.ToArray());
                    memoryStream.Close();
                    XmlElement element7 = document.CreateElement("BackgroundBitmap");
                    element7.InnerText = string1;
                    element5.AppendChild(element7);
                }

                XmlElement element11 = document.CreateElement("BackgroundBitmapMode");
                element11.InnerText = Convert.ToByte(BackgroundBitmapMode).ToString();
                element5.AppendChild(element11);

                XmlElement element12 = document.CreateElement("BackgroundColor");
                element12.InnerText = GetBackgroundColor();
                element5.AppendChild(element12);

                // For the brush, ClassName holds the brush's type name and the colour sits in a
                // child Color element; LoadFromDoc restores the colour only when ClassName is
                // exactly System.Drawing.SolidBrush.
                XmlElement element13 = document.CreateElement("Brush");
                element13.SetAttribute("ClassName", Brush.ToString());
                element5.AppendChild(element13);

                XmlElement element14 = document.CreateElement("Color");
                element14.InnerText = GetBrushColor();
                element13.AppendChild(element14);

                XmlElement element16 = document.CreateElement("BrushShow");
                element16.InnerText = BrushShow.ToString();
                element5.AppendChild(element16);

                XmlElement element17 = document.CreateElement("CrossLine");
                element17.InnerText = CrossLine.ToString();
                element5.AppendChild(element17);

                XmlElement element18 = document.CreateElement("CurrentLayerId");
                element18.InnerText = CurrentLayerId.ToString();
                element5.AppendChild(element18);

                XmlElement element19 = document.CreateElement("DragMode");
                element19.InnerText = Convert.ToByte(DragMode).ToString();
                element5.AppendChild(element19);

                XmlElement element20 = document.CreateElement("DrawType");
                element20.InnerText = Convert.ToByte(DrawType).ToString();
                element5.AppendChild(element20);

                XmlElement element24 = document.CreateElement("FontName");
                element24.InnerText = GetFontName();
                element5.AppendChild(element24);

                // Numbers are written with the current culture's ToString and read back with the
                // current culture's Convert, so a file saved where the decimal separator is a
                // comma (for example "1,5") may fail or misread on a machine that uses a point.
                XmlElement element25 = document.CreateElement("FontSize");
                element25.InnerText = GetFontSize().ToString();
                element5.AppendChild(element25);

                // FontStyle is written from GetFontStyle and read back with Convert.ToByte, so its
                // value must fit in a byte.
                XmlElement element26 = document.CreateElement("FontStyle");
                element26.InnerText = GetFontStyle().ToString();
                element5.AppendChild(element26);

                XmlElement element27 = document.CreateElement("FontStrikeout");
                element27.InnerText = GetFontStrikeout().ToString();
                element5.AppendChild(element27);

                XmlElement element28 = document.CreateElement("FontUnderline");
                element28.InnerText = GetFontUnderline().ToString();
                element5.AppendChild(element28);

                XmlElement element32 = document.CreateElement("GridColor");
                element32.InnerText = GetGridColor();
                element5.AppendChild(element32);

                XmlElement element33 = document.CreateElement("GridHeight");
                element33.InnerText = GridHeight.ToString();
                element5.AppendChild(element33);

                // The element name starts with a lowercase g, and LoadFromDoc asks for the same
                // spelling; both sides must change together.
                XmlElement element34 = document.CreateElement("gridPenSize");
                element34.InnerText = GridPenSize.ToString();
                element5.AppendChild(element34);

                XmlElement element35 = document.CreateElement("GridShow");
                element35.InnerText = GridShow.ToString();
                element5.AppendChild(element35);

                XmlElement element36 = document.CreateElement("GridType");
                element36.InnerText = Convert.ToByte(GridType).ToString();
                element5.AppendChild(element36);

                XmlElement element37 = document.CreateElement("GridWidth");
                element37.InnerText = GridWidth.ToString();
                element5.AppendChild(element37);

                XmlElement element57 = document.CreateElement("HotColor");
                element57.InnerText = GetHotColor();
                element5.AppendChild(element57);

                XmlElement element58 = document.CreateElement("HotShow");
                element58.InnerText = HotShow.ToString();
                element5.AppendChild(element58);

                XmlElement element59 = document.CreateElement("HotSize");
                element59.InnerText = HotSize.ToString();
                element5.AppendChild(element59);

                XmlElement element60 = document.CreateElement("LinklineAroundShape");
                element60.InnerText = LinklineAroundShape.ToString();
                element5.AppendChild(element60);

                XmlElement element61 = document.CreateElement("LinklineDrawStyle");
                element61.InnerText = Convert.ToByte(LinklineDrawStyle).ToString();
                element5.AppendChild(element61);

                XmlElement element62 = document.CreateElement("OperateAllLayer");
                element62.InnerText = OperateAllLayer.ToString();
                element5.AppendChild(element62);

                // An empty footer leaves the element with no text; on load an empty element reads
                // back as an empty string.
                XmlElement element63 = document.CreateElement("PageFoot");
                if (PageFoot.Length > 0)
                    element63.InnerText = PageFoot;
                element5.AppendChild(element63);

                XmlElement element64 = document.CreateElement("PageFootAlignment");
                element64.InnerText = Convert.ToByte(PageFootAlignment).ToString();
                element5.AppendChild(element64);

                XmlElement element65 = document.CreateElement("PageFootToBottom");
                element65.InnerText = PageFootToBottom.ToString();
                element5.AppendChild(element65);

                XmlElement element66 = document.CreateElement("PageHead");
                if (PageHead.Length > 0)
                    element66.InnerText = PageHead;
                element5.AppendChild(element66);

                XmlElement element67 = document.CreateElement("PageHeadAlignment");
                element67.InnerText = Convert.ToByte(PageHeadAlignment).ToString();
                element5.AppendChild(element67);

                // The element is named PageHeadToBottom but holds PageHeadToTop; LoadFromDoc reads
                // the same element name into _PageHeadToTop, so the name must stay paired with the
                // loader.
                XmlElement element68 = document.CreateElement("PageHeadToBottom");
                element68.InnerText = PageHeadToTop.ToString();
                element5.AppendChild(element68);

                XmlElement element69 = document.CreateElement("PageHeight");
                element69.InnerText = PageHeight.ToString();
                element5.AppendChild(element69);

                XmlElement element70 = document.CreateElement("PageOrientation");
                element70.InnerText = Convert.ToByte(PageOrientation).ToString();
                element5.AppendChild(element70);

                XmlElement element71 = document.CreateElement("PageStyle");
                element71.InnerText = Convert.ToByte(PageStyle).ToString();
                element5.AppendChild(element71);

                XmlElement element72 = document.CreateElement("PageWidth");
                element72.InnerText = PageWidth.ToString();
                element5.AppendChild(element72);

                XmlElement element73 = document.CreateElement("PenColor");
                element73.InnerText = GetPenColor();
                element5.AppendChild(element73);

                XmlElement element74 = document.CreateElement("PenStyle");
                element74.InnerText = GetPenStyle().ToString();
                element5.AppendChild(element74);

                XmlElement element75 = document.CreateElement("PenWidth");
                element75.InnerText = GetPenWidth().ToString();
                element5.AppendChild(element75);

                XmlElement element76 = document.CreateElement("PrintBackground");
                element76.InnerText = PrintBackground.ToString();
                element5.AppendChild(element76);

                XmlElement element77 = document.CreateElement("PrintBorder");
                element77.InnerText = PrintBorder.ToString();
                element5.AppendChild(element77);

                XmlElement element78 = document.CreateElement("PrintBorderToBottom");
                element78.InnerText = PrintBorderToBottom.ToString();
                element5.AppendChild(element78);

                XmlElement element79 = document.CreateElement("PrintBorderToLeft");
                element79.InnerText = PrintBorderToLeft.ToString();
                element5.AppendChild(element79);

                XmlElement element80 = document.CreateElement("PrintBorderToRight");
                element80.InnerText = PrintBorderToRight.ToString();
                element5.AppendChild(element80);

                XmlElement element81 = document.CreateElement("PrintBorderToTop");
                element81.InnerText = PrintBorderToTop.ToString();
                element5.AppendChild(element81);

                XmlElement element82 = document.CreateElement("PreZoom");
                element82.InnerText = PreZoom.ToString();
                element5.AppendChild(element82);

                XmlElement element83 = document.CreateElement("Ratio");
                element83.InnerText = Ratio.ToString();
                element5.AppendChild(element83);

                XmlElement element84 = document.CreateElement("ResizeEnable");
                element84.InnerText = ResizeEnable.ToString();
                element5.AppendChild(element84);

                XmlElement element85 = document.CreateElement("ReturnToSelecting");
                element85.InnerText = ReturnToSelecting.ToString();
                element5.AppendChild(element85);

                XmlElement element86 = document.CreateElement("RotateConstraintDegree");
                element86.InnerText = RotateConstraintDegree.ToString();
                element5.AppendChild(element86);

                XmlElement element87 = document.CreateElement("RotateEnable");
                element87.InnerText = RotateEnable.ToString();
                element5.AppendChild(element87);

                XmlElement element88 = document.CreateElement("ShowHotLink");
                element88.InnerText = ShowHotLink.ToString();
                element5.AppendChild(element88);

                XmlElement element89 = document.CreateElement("Snap");
                element89.InnerText = Snap.ToString();
                element5.AppendChild(element89);

                XmlElement element90 = document.CreateElement("SnapPixel");
                element90.InnerText = SnapPixel.ToString();
                element5.AppendChild(element90);

                XmlElement element91 = document.CreateElement("SnapShape");
                element91.InnerText = SnapShape.ToString();
                element5.AppendChild(element91);

                XmlElement element92 = document.CreateElement("UndoRedoSize");
                element92.InnerText = UndoRedoSize.ToString();
                element5.AppendChild(element92);

                XmlElement element93 = document.CreateElement("UnitType");
                element93.InnerText = Convert.ToByte(UnitType).ToString();
                element5.AppendChild(element93);

                // DiskFileVersion is loaded back as a raw string without conversion.
                XmlElement element94 = document.CreateElement("DiskFileVersion");
                element94.InnerText = DiskFileVersion.ToString();
                element5.AppendChild(element94);

                XmlElement element95 = document.CreateElement("XYMode");
                element95.InnerText = Convert.ToByte(XYMode).ToString();
                element5.AppendChild(element95);

                XmlElement element96 = document.CreateElement("Zoom");
                element96.InnerText = Zoom.ToString();
                element5.AppendChild(element96);

                XmlElement element97 = document.CreateElement("Shapes");
                element1.AppendChild(element97);

                // Each shape gets its own Shape element whose ClassName is the shape's ToString
                // result; LoadFromDoc passes that name to CreateShapeByName, so it must be a name
                // that method accepts. The shape then writes its own content under that element.
                for (int i = 0; i < GetShapesCount(); i++)
                {
                    XmlElement element98 = document.CreateElement("Shape");
                    element98.SetAttribute("ClassName", MyShapes[i].ToString());
                    element97.AppendChild(element98);
                    MyShapes[i].SaveToDoc(document, element98);
                }

                flag = true;
            }
            catch (Exception exception1)
            {
                MessageBox.Show(exception1.Message);
            }

            return flag;
        }

        /// <summary>
        /// 从指定文件名的文本中加载属性，组件以及连线
        /// </summary>
        /// <param name="fileName">要加载的文件名</param>
        /// <returns>返回操作是否成功</returns>
        public bool LoadFile(string fileName)
        {
            // Files are always read from this fixed folder; fileName is appended as is, so it is
            // expected to be a bare file name or a path relative to the folder.
            bool flag = false;
            string path = @"C:\UltraGraphics\";

            // The folder is created if absent, so a first run fails in Load with a file-not-found
            // message rather than a directory error.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, external entities and DTDs that point elsewhere are not
                // fetched while loading.
                document.XmlResolver = null;
                document.Load(path + fileName);
                flag = LoadFromDoc(document);
            }
            catch (Exception exception1)
            {
                // A failure shows two message boxes, the exception text and then a fixed notice,
                // and returns false.
                MessageBox.Show(exception1.Message);
                MessageBox.Show("Load from file failed!");
            }

            return flag;
        }

        /// <summary>
        /// 从 document 指定的 XmlDocument 对象中加载属性，组件以及连线
        /// </summary>
        /// <param name="document">要加载的 XmlDocument 对象</param>
        /// <returns>返回操作是否成功</returns>
        public bool LoadFromDoc(XmlDocument document)
        {
            // Every element is optional: a missing one leaves the current value unchanged, so
            // loading a file written with fewer settings keeps the control's present values for
            // the rest. An element whose text does not convert throws, stopping the load midway
            // with the values read so far already applied.
            bool flag = false;

            try
            {
                XmlNode node1 = document.SelectSingleNode("/UltraGraphics/MyCAD/Alpha");

                // Most settings are written to the backing fields directly, skipping any property
                // setter logic; BrushShow is the exception and goes through its property.
                if (node1 != null)
                    _Alpha = Convert.ToByte(node1.InnerText);

                XmlNode node1a = document.SelectSingleNode("/UltraGraphics/MyCAD/ArrowAngle");

                if (node1a != null)
                    _ArrowAngle = Convert.ToInt32(node1a.InnerText);

                XmlNode node1b = document.SelectSingleNode("/UltraGraphics/MyCAD/ArrowLength");

                if (node1b != null)
                    _ArrowLength = Convert.ToByte(node1b.InnerText);

                XmlNode node1c = document.SelectSingleNode("/UltraGraphics/MyCAD/ArrowOffset");

                if (node1c != null)
                    _ArrowOffset = Convert.ToByte(node1c.InnerText);

                XmlNode node1d = document.SelectSingleNode("/UltraGraphics/MyCAD/ArrowStyle");

                if (node1d != null)
                    _ArrowStyle = (MyArrowStyle)Convert.ToByte(node1d.InnerText);

                XmlNode node2 = document.SelectSingleNode("/UltraGraphics/MyCAD/BackgroundBitmap");

                if (node2 != null)
                {
                    // The stored Base64 BMP is decoded into a new image; if the data is not a
                    // Bitmap the as-cast gives null and the background is cleared.
                    Stream stream2 = new MemoryStream(Convert.FromBase64String(node2.InnerText));
                    Bitmap image1 = Image.FromStream(stream2) as Bitmap;
                    _BackgroundBitmap = image1;
                    image1 = null;
                    stream2 = null;
                }

                XmlNode node3 = document.SelectSingleNode("/UltraGraphics/MyCAD/BackgroundBitmapMode");

                if (node3 != null)
                    _BackgroundBitmapMode = (MyBackgroundBitmapMode)Convert.ToByte(node3.InnerText);

                XmlNode node4 = document.SelectSingleNode("/UltraGraphics/MyCAD/BackgroundColor");

                if (node4 != null)
                    SetBackgroundColor(node4.InnerText);

                XmlNode node5 = document.SelectSingleNode("/UltraGraphics/MyCAD/Brush");
                if (node5 != null)
                {
                    // GetNamedItem returns null when the Brush element lacks a ClassName
                    // attribute, and reading Value then throws, ending the load.
                    string text1 = node5.Attributes.GetNamedItem("ClassName").Value;
                    if (text1 == "System.Drawing.SolidBrush")
                    {
                        XmlNode node2_ = document.SelectSingleNode("/UltraGraphics/MyCAD/Brush/Color");
                        if (node2_ != null)
                            SetBrushColor(node2_.InnerText);
                    }
                }

                XmlNode node7 = document.SelectSingleNode("/UltraGraphics/MyCAD/BrushShow");

                // This one goes through the BrushShow property rather than its field, so whatever
                // that setter does also runs during loading.
                if (node7 != null)
                    BrushShow = Convert.ToBoolean(node7.InnerText);

                XmlNode node8 = document.SelectSingleNode("/UltraGraphics/MyCAD/CrossLine");

                if (node8 != null)
                    _CrossLine = Convert.ToBoolean(node8.InnerText);

                XmlNode node9 = document.SelectSingleNode("/UltraGraphics/MyCAD/CurrentLayerId");

                if (node9 != null)
                    _CurrentLayerId =Convert.ToInt32(node9.InnerText);

                XmlNode node10 = document.SelectSingleNode("/UltraGraphics/MyCAD/DragMode");

                if (node10 != null)
                    _DragMode = (MyDragMode)Convert.ToByte(node10.InnerText);

                XmlNode node11 = document.SelectSingleNode("/UltraGraphics/MyCAD/DrawType");

                if (node11 != null)
                    _DrawType = (MyDrawType)Convert.ToByte(node11.InnerText);

                XmlNode node15 = document.SelectSingleNode("/UltraGraphics/MyCAD/FontName");

                if (node15 != null)
                    SetFontName(node15.InnerText);

                XmlNode node16 = document.SelectSingleNode("/UltraGraphics/MyCAD/FontSize");

                if (node16 != null)
                    SetFontSize(Convert.ToSingle(node16.InnerText));

                XmlNode node17 = document.SelectSingleNode("/UltraGraphics/MyCAD/FontStyle");

                if (node17 != null)
                    SetFontStyle(Convert.ToByte(node17.InnerText));

                XmlNode node18 = document.SelectSingleNode("/UltraGraphics/MyCAD/FontStrikeout");

                if (node18 != null)
                    SetFontStrikeout(Convert.ToBoolean(node18.InnerText));

                XmlNode node19 = document.SelectSingleNode("/UltraGraphics/MyCAD/FontUnderline");

                if (node19 != null)
                    SetFontUnderline(Convert.ToBoolean(node19.InnerText));

                XmlNode node23 = document.SelectSingleNode("/UltraGraphics/MyCAD/GridColor");

                if (node23 != null)
                    SetGridColor(node23.InnerText);

                XmlNode node24 = document.SelectSingleNode("/UltraGraphics/MyCAD/GridHeight");

                if (node24 != null)
                    _GridHeight = Convert.ToSingle(node24.InnerText);

                XmlNode node25 = document.SelectSingleNode("/UltraGraphics/MyCAD/gridPenSize");

                if (node25 != null)
                    _GridPenSize = Convert.ToInt32(node25.InnerText);

                XmlNode node26 = document.SelectSingleNode("/UltraGraphics/MyCAD/GridShow");

                if (node26 != null)
                    _GridShow = Convert.ToBoolean(node26.InnerText);

                XmlNode node27 = document.SelectSingleNode("/UltraGraphics/MyCAD/GridType");

                if (node27 != null)
                    _GridType = (MyGridType)Convert.ToByte(node27.InnerText);

                XmlNode node28 = document.SelectSingleNode("/UltraGraphics/MyCAD/GridWidth");

                if (node28 != null)
                    _GridWidth = Convert.ToSingle(node28.InnerText);

                XmlNode node40 = document.SelectSingleNode("/UltraGraphics/MyCAD/HotColor");

                if (node40 != null)
                    SetHotColor(node40.InnerText);

                XmlNode node41 = document.SelectSingleNode("/UltraGraphics/MyCAD/HotShow");

                if (node41 != null)
                    _HotShow = Convert.ToBoolean(node41.InnerText);

                XmlNode node42 = document.SelectSingleNode("/UltraGraphics/MyCAD/HotSize");

                if (node42 != null)
                    _HotSize = Convert.ToByte(node42.InnerText);

                XmlNode node43 = document.SelectSingleNode("/UltraGraphics/MyCAD/LinklineAroundShape");

                if (node43 != null)
                    _LinklineAroundShape = Convert.ToBoolean(node43.InnerText);

                XmlNode node44 = document.SelectSingleNode("/UltraGraphics/MyCAD/LinklineDrawStyle");

                if (node44 != null)
                    _LinklineDrawStyle = (MyLinklineDrawStyle)Convert.ToByte(node44.InnerText);

                XmlNode node45 = document.SelectSingleNode("/UltraGraphics/MyCAD/OperateAllLayer");

                if (node45 != null)
                    _OperateAllLayer = Convert.ToBoolean(node45.InnerText);

                XmlNode node46 = document.SelectSingleNode("/UltraGraphics/MyCAD/PageFoot");

                // InnerText of an empty element is an empty string, so an empty header or footer
                // saved earlier loads back as empty.
                if (node46 != null)
                    _PageFoot = node46.InnerText;

                XmlNode node47 = document.SelectSingleNode("/UltraGraphics/MyCAD/PageFootAlignment");

                if (node47 != null)
                    _PageFootAlignment = (MyAlignment)Convert.ToByte(node47.InnerText);

                XmlNode node48 = document.SelectSingleNode("/UltraGraphics/MyCAD/PageFootToBottom");

                if (node48 != null)
                    _PageFootToBottom = Convert.ToByte(node48.InnerText);

                XmlNode node49 = document.SelectSingleNode("/UltraGraphics/MyCAD/PageHead");

                if (node49 != null)
                    _PageHead = node49.InnerText;

                XmlNode node50 = document.SelectSingleNode("/UltraGraphics/MyCAD/PageHeadAlignment");

                if (node50 != null)
                    _PageHeadAlignment = (MyAlignment)Convert.ToByte(node50.InnerText);

                XmlNode node51 = document.SelectSingleNode("/UltraGraphics/MyCAD/PageHeadToBottom");

                if (node51 != null)
                    _PageHeadToTop = Convert.ToByte(node51.InnerText);

                XmlNode node52 = document.SelectSingleNode("/UltraGraphics/MyCAD/PageHeight");

                if (node52 != null)
                    _PageHeight = Convert.ToInt32(node52.InnerText);

                XmlNode node53 = document.SelectSingleNode("/UltraGraphics/MyCAD/PageOrientation");

                if (node53 != null)
                    _PageOrientation = (MyPageOrientation)Convert.ToByte(node53.InnerText);

                XmlNode node54 = document.SelectSingleNode("/UltraGraphics/MyCAD/PageStyle");

                if (node54 != null)
                    _PageStyle = (MyPageStyle)Convert.ToByte(node54.InnerText);

                XmlNode node55 = document.SelectSingleNode("/UltraGraphics/MyCAD/PageWidth");

                if (node55 != null)
                    _PageWidth = Convert.ToInt32(node55.InnerText);

                XmlNode node56 = document.SelectSingleNode("/UltraGraphics/MyCAD/PenColor");

                if (node56 != null)
                    SetPenColor(node56.InnerText);

                XmlNode node57 = document.SelectSingleNode("/UltraGraphics/MyCAD/PenStyle");

                if (node57 != null)
                    SetPenStyle(Convert.ToByte(node57.InnerText));

                XmlNode node58 = document.SelectSingleNode("/UltraGraphics/MyCAD/PenWidth");

                if (node58 != null)
                    SetPenWidth(Convert.ToSingle(node58.InnerText));

                XmlNode node59 = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBackground");

                if (node59 != null)
                    _PrintBackground = Convert.ToBoolean(node59.InnerText);

                XmlNode node60 = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBorder");

                if (node60 != null)
                    _PrintBorder = Convert.ToBoolean(node60.InnerText);

                XmlNode node61 = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBorderToBottom");

                if (node61 != null)
                    _PrintBorderToBottom = Convert.ToByte(node61.InnerText);

                XmlNode node62 = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBorderToLeft");

                if (node62 != null)
                    _PrintBorderToLeft = Convert.ToByte(node62.InnerText);

                XmlNode node63 = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBorderToRight");

                if (node63 != null)
                    _PrintBorderToRight = Convert.ToByte(node63.InnerText);

                XmlNode node64 = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBorderToTop");

                if (node64 != null)
                    _PrintBorderToTop = Convert.ToByte(node64.InnerText);

                XmlNode node65 = document.SelectSingleNode("/UltraGraphics/MyCAD/PreZoom");

                if (node65 != null)
                    _PreZoom = Convert.ToDouble(node65.InnerText);

                XmlNode node66 = document.SelectSingleNode("/UltraGraphics/MyCAD/Ratio");

                if (node66 != null)
                    _Ratio = Convert.ToDouble(node66.InnerText);

                XmlNode node67 = document.SelectSingleNode("/UltraGraphics/MyCAD/ResizeEnable");

                if (node67 != null)
                    _ResizeEnable = Convert.ToBoolean(node67.InnerText);

                XmlNode node68 = document.SelectSingleNode("/UltraGraphics/MyCAD/ReturnToSelecting");

                if (node68 != null)
                    _ReturnToSelecting = Convert.ToBoolean(node68.InnerText);

                XmlNode node69 = document.SelectSingleNode("/UltraGraphics/MyCAD/RotateConstraintDegree");

                if (node69 != null)
                    _RotateConstraintDegree = Convert.ToInt32(node69.InnerText);

                XmlNode node70 = document.SelectSingleNode("/UltraGraphics/MyCAD/RotateEnable");

                if (node70 != null)
                    _RotateEnable = Convert.ToBoolean(node70.InnerText);

                XmlNode node71 = document.SelectSingleNode("/UltraGraphics/MyCAD/ShowHotLink");

                if (node71 != null)
                    _ShowHotLink = Convert.ToBoolean(node71.InnerText);

                XmlNode node72 = document.SelectSingleNode("/UltraGraphics/MyCAD/Snap");

                if (node72 != null)
                    _Snap = Convert.ToBoolean(node72.InnerText);

                XmlNode node73 = document.SelectSingleNode("/UltraGraphics/MyCAD/SnapPixel");

                if (node73 != null)
                    _SnapPixel = Convert.ToByte(node73.InnerText);

                XmlNode node74 = document.SelectSingleNode("/UltraGraphics/MyCAD/SnapShape");

                if (node74 != null)
                    _SnapShape =Convert.ToBoolean(node74.InnerText);

                XmlNode node75 = document.SelectSingleNode("/UltraGraphics/MyCAD/UndoRedoSize");

                if (node75 != null)
                    _UndoRedoSize = Convert.ToByte(node75.InnerText);

                XmlNode node76 = document.SelectSingleNode("/UltraGraphics/MyCAD/UnitType");

                if (node76 != null)
                    _UnitType = (MyUnitType)Convert.ToByte(node76.InnerText);

                XmlNode node77 = document.SelectSingleNode("/UltraGraphics/MyCAD/DiskFileVersion");

                if (node77 != null)
                    _DiskFileVersion = node77.InnerText;

                XmlNode node78 = document.SelectSingleNode("/UltraGraphics/MyCAD/XYMode");

                if (node78 != null)
                    _XYMode = (MyXYMode)Convert.ToByte(node78.InnerText);

                XmlNode node79 = document.SelectSingleNode("/UltraGraphics/MyCAD/Zoom");

                if (node79 != null)
                    _Zoom = Convert.ToDouble(node79.InnerText);

                // The shape array is resized to the number of Shape elements before filling, so
                // index i in the loop matches the slot passed to AddShapeforLoadFromStream.
                XmlNodeList node80 = document.SelectNodes("/UltraGraphics/Shapes/Shape");
                MyShapes = (MyShape[])Redim(MyShapes, node80.Count);
                int maxShapeId = -1;

                for (int i = 0; i < node80.Count; i++)
                {
                    // A Shape element without a ClassName attribute throws here and stops the load
                    // with only earlier shapes added.
                    string text1b = node80.Item(i).Attributes.GetNamedItem("ClassName").Value;
                    // The shape's own LoadFromDoc reads from its element after the instance is
                    // created from the class name.
                    MyShape shape1 = CreateShapeByName(text1b);
                    shape1.LoadFromDoc(node80.Item(i));
                    if (maxShapeId < shape1.ShapeId)
                        maxShapeId = shape1.ShapeId;
                    AddShapeforLoadFromStream(i, shape1, true);
                }

                // The next ids continue one past the largest id read, as LoadFromFile sets them.
                this.NextShapeId = maxShapeId + 1;

                // Invalidate is called once after all settings and shapes are in place, so the
                // control redraws only after the whole load succeeds.
                Invalidate();
                flag = true;
            }
            catch (Exception exception1)
            {
                MessageBox.Show(exception1.Message);
            }

            return flag;
        }
#endregion
    }
}
