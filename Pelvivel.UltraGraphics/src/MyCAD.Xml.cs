/*
 * Writes the drawing control's settings and shapes into an XmlDocument and reads them back, so a
 * drawing can be stored as XML text and restored later. SaveToDoc builds a fixed tree: an
 * UltraGraphics root, a MyCAD element with one child per setting, then a Shapes element with one
 * Shape element per shape, each filled by that shape's own SaveToDoc. LoadFromDoc looks up the
 * same element names by absolute XPath, writes the values back mostly into backing fields,
 * rebuilds the shape array and repaints. LoadFile opens a file from a fixed folder and hands the
 * parsed document to LoadFromDoc. Each public method reports failure with a message box and a
 * false return instead of throwing.
 */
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
            // The flag becomes true only after every step in the try block has run, so any
            // exception makes the method return false.
            bool isSuccess = false;

            try
            {
                XmlDeclaration declaration = document.CreateXmlDeclaration("1.0", "GB2312", null);
                // The declaration has to be appended first, while the document is still empty,
                // because XmlDocument accepts a declaration only as its first node; when the
                // document is later saved to a file or stream, the GB2312 encoding named here is
                // used for the bytes written.
                document.AppendChild(declaration);

                XmlElement rootElement = document.CreateElement("UltraGraphics");
                // The caller must pass an empty document: appending a root to a document that
                // already has one throws, which lands in the catch and returns false.
                document.AppendChild(rootElement);

                XmlElement nameElement = document.CreateElement("Name");
                nameElement.InnerText = "TCAD for Web";
                rootElement.AppendChild(nameElement);

                XmlElement versionElement = document.CreateElement("Version");
                versionElement.InnerText = "1.0";
                rootElement.AppendChild(versionElement);

                XmlElement dateElement = document.CreateElement("Date");
                dateElement.InnerText = "2009-01-01";
                rootElement.AppendChild(dateElement);

                // Every setting hangs off MyCAD, a sibling of the Shapes element appended at the
                // end; LoadFromDoc queries paths such as /UltraGraphics/MyCAD/Alpha, so renaming
                // an element here needs the same change in LoadFromDoc.
                XmlElement myCadElement = document.CreateElement("MyCAD");
                rootElement.AppendChild(myCadElement);

                XmlElement alphaElement = document.CreateElement("Alpha");
                // LoadFromDoc reads Alpha back with Convert.ToByte, so the stored text must be a
                // whole number from 0 to 255.
                alphaElement.InnerText = Alpha.ToString();
                myCadElement.AppendChild(alphaElement);

                XmlElement arrowAngleElement = document.CreateElement("ArrowAngle");
                arrowAngleElement.InnerText = ArrowAngle.ToString();
                myCadElement.AppendChild(arrowAngleElement);

                XmlElement arrowLengthElement = document.CreateElement("ArrowLength");
                arrowLengthElement.InnerText = ArrowLength.ToString();
                myCadElement.AppendChild(arrowLengthElement);

                XmlElement arrowOffsetElement = document.CreateElement("ArrowOffset");
                arrowOffsetElement.InnerText = ArrowOffset.ToString();
                myCadElement.AppendChild(arrowOffsetElement);

                XmlElement arrowStyleElement = document.CreateElement("ArrowStyle");
                // Enum settings are stored as their numeric value through Convert.ToByte and cast
                // back from a byte on load; this only works while each value lies in 0 to 255,
                // since Convert.ToByte throws OverflowException otherwise and the whole save then
                // reports failure.
                arrowStyleElement.InnerText = Convert.ToByte(ArrowStyle).ToString();
                myCadElement.AppendChild(arrowStyleElement);

                // With no background bitmap the element is left out entirely; LoadFromDoc then
                // finds no node and keeps whatever bitmap the control already holds rather than
                // clearing it.
                if (BackgroundBitmap != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    // The image is redrawn onto a new Bitmap of the same size, so the saved pixels
                    // come from a fresh 32-bit ARGB surface, whatever the source's pixel format
                    // was.
                    Bitmap bitmapCopy = new Bitmap(BackgroundBitmap.Width, BackgroundBitmap.Height);
                    Graphics bitmapGraphics = Graphics.FromImage(bitmapCopy);
                    // DrawImage takes the destination rectangle first and the source rectangle
                    // second; both cover the whole image here, so pixels map one to one with no
                    // scaling.
                    bitmapGraphics.DrawImage(BackgroundBitmap, new Rectangle(0, 0, BackgroundBitmap.Width, BackgroundBitmap.Height), new Rectangle(0, 0, bitmapCopy.Width, bitmapCopy.Height), GraphicsUnit.Pixel);
                    // BMP is uncompressed: a 100 by 100 image holds 40,000 bytes of pixel data at
                    // four bytes per pixel, and Base64 turns every 3 bytes into 4 characters, so
                    // the element text runs to roughly 53,000 characters.
                    bitmapCopy.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                    bitmapGraphics.Dispose();
                    bitmapCopy.Dispose();
                    // ToArray copies only the bytes actually written, not the stream's whole
                    // internal buffer, so the Base64 text has no trailing padding bytes.
                    string bitmapBase64 = Convert.ToBase64String(memoryStream.ToArray());
                    memoryStream.Close();
                    XmlElement backgroundBitmapElement = document.CreateElement("BackgroundBitmap");
                    backgroundBitmapElement.InnerText = bitmapBase64;
                    myCadElement.AppendChild(backgroundBitmapElement);
                }

                XmlElement backgroundBitmapModeElement = document.CreateElement("BackgroundBitmapMode");
                backgroundBitmapModeElement.InnerText = Convert.ToByte(BackgroundBitmapMode).ToString();
                myCadElement.AppendChild(backgroundBitmapModeElement);

                XmlElement backgroundColorElement = document.CreateElement("BackgroundColor");
                // Colors, font and pen settings are written by the Get helpers and read back by
                // the matching Set helpers in LoadFromDoc, so the text format of each is fixed by
                // that pair, not here.
                backgroundColorElement.InnerText = GetBackgroundColor();
                myCadElement.AppendChild(backgroundColorElement);

                XmlElement brushElement = document.CreateElement("Brush");
                // For a brush type that does not override ToString this is the full type name;
                // LoadFromDoc compares it with System.Drawing.SolidBrush and restores the color
                // only on an exact match.
                brushElement.SetAttribute("ClassName", Brush.ToString());
                myCadElement.AppendChild(brushElement);

                XmlElement brushColorElement = document.CreateElement("Color");
                brushColorElement.InnerText = GetBrushColor();
                // The color is a child of Brush rather than of MyCAD, so it is read back from
                // /UltraGraphics/MyCAD/Brush/Color.
                brushElement.AppendChild(brushColorElement);

                XmlElement brushShowElement = document.CreateElement("BrushShow");
                brushShowElement.InnerText = BrushShow.ToString();
                myCadElement.AppendChild(brushShowElement);

                XmlElement crossLineElement = document.CreateElement("CrossLine");
                crossLineElement.InnerText = CrossLine.ToString();
                myCadElement.AppendChild(crossLineElement);

                XmlElement currentLayerIdElement = document.CreateElement("CurrentLayerId");
                currentLayerIdElement.InnerText = CurrentLayerId.ToString();
                myCadElement.AppendChild(currentLayerIdElement);

                XmlElement dragModeElement = document.CreateElement("DragMode");
                dragModeElement.InnerText = Convert.ToByte(DragMode).ToString();
                myCadElement.AppendChild(dragModeElement);

                XmlElement drawTypeElement = document.CreateElement("DrawType");
                drawTypeElement.InnerText = Convert.ToByte(DrawType).ToString();
                myCadElement.AppendChild(drawTypeElement);

                XmlElement fontNameElement = document.CreateElement("FontName");
                fontNameElement.InnerText = GetFontName();
                myCadElement.AppendChild(fontNameElement);

                XmlElement fontSizeElement = document.CreateElement("FontSize");
                fontSizeElement.InnerText = GetFontSize().ToString();
                myCadElement.AppendChild(fontSizeElement);

                XmlElement fontStyleElement = document.CreateElement("FontStyle");
                fontStyleElement.InnerText = GetFontStyle().ToString();
                myCadElement.AppendChild(fontStyleElement);

                XmlElement fontStrikeoutElement = document.CreateElement("FontStrikeout");
                fontStrikeoutElement.InnerText = GetFontStrikeout().ToString();
                myCadElement.AppendChild(fontStrikeoutElement);

                XmlElement fontUnderlineElement = document.CreateElement("FontUnderline");
                fontUnderlineElement.InnerText = GetFontUnderline().ToString();
                myCadElement.AppendChild(fontUnderlineElement);

                XmlElement gridColorElement = document.CreateElement("GridColor");
                gridColorElement.InnerText = GetGridColor();
                myCadElement.AppendChild(gridColorElement);

                XmlElement gridHeightElement = document.CreateElement("GridHeight");
                gridHeightElement.InnerText = GridHeight.ToString();
                myCadElement.AppendChild(gridHeightElement);

                // This element name starts in lower case, unlike its neighbours; XML names are
                // case-sensitive and LoadFromDoc queries the same gridPenSize, so both spellings
                // must stay identical.
                XmlElement gridPenSizeElement = document.CreateElement("gridPenSize");
                gridPenSizeElement.InnerText = GridPenSize.ToString();
                myCadElement.AppendChild(gridPenSizeElement);

                XmlElement gridShowElement = document.CreateElement("GridShow");
                gridShowElement.InnerText = GridShow.ToString();
                myCadElement.AppendChild(gridShowElement);

                XmlElement gridTypeElement = document.CreateElement("GridType");
                gridTypeElement.InnerText = Convert.ToByte(GridType).ToString();
                myCadElement.AppendChild(gridTypeElement);

                XmlElement gridWidthElement = document.CreateElement("GridWidth");
                gridWidthElement.InnerText = GridWidth.ToString();
                myCadElement.AppendChild(gridWidthElement);

                XmlElement hotColorElement = document.CreateElement("HotColor");
                hotColorElement.InnerText = GetHotColor();
                myCadElement.AppendChild(hotColorElement);

                XmlElement hotShowElement = document.CreateElement("HotShow");
                hotShowElement.InnerText = HotShow.ToString();
                myCadElement.AppendChild(hotShowElement);

                XmlElement hotSizeElement = document.CreateElement("HotSize");
                hotSizeElement.InnerText = HotSize.ToString();
                myCadElement.AppendChild(hotSizeElement);

                XmlElement linklineAroundShapeElement = document.CreateElement("LinklineAroundShape");
                linklineAroundShapeElement.InnerText = LinklineAroundShape.ToString();
                myCadElement.AppendChild(linklineAroundShapeElement);

                XmlElement linklineDrawStyleElement = document.CreateElement("LinklineDrawStyle");
                linklineDrawStyleElement.InnerText = Convert.ToByte(LinklineDrawStyle).ToString();
                myCadElement.AppendChild(linklineDrawStyleElement);

                XmlElement operateAllLayerElement = document.CreateElement("OperateAllLayer");
                operateAllLayerElement.InnerText = OperateAllLayer.ToString();
                myCadElement.AppendChild(operateAllLayerElement);

                XmlElement pageFootElement = document.CreateElement("PageFoot");
                // PageFoot must not be null, because Length is read. An empty footer leaves the
                // element empty, and LoadFromDoc reads that back as an empty string.
                if (PageFoot.Length > 0)
                    pageFootElement.InnerText = PageFoot;
                myCadElement.AppendChild(pageFootElement);

                XmlElement pageFootAlignmentElement = document.CreateElement("PageFootAlignment");
                pageFootAlignmentElement.InnerText = Convert.ToByte(PageFootAlignment).ToString();
                myCadElement.AppendChild(pageFootAlignmentElement);

                XmlElement pageFootToBottomElement = document.CreateElement("PageFootToBottom");
                pageFootToBottomElement.InnerText = PageFootToBottom.ToString();
                myCadElement.AppendChild(pageFootToBottomElement);

                XmlElement pageHeadElement = document.CreateElement("PageHead");
                if (PageHead.Length > 0)
                    pageHeadElement.InnerText = PageHead;
                myCadElement.AppendChild(pageHeadElement);

                XmlElement pageHeadAlignmentElement = document.CreateElement("PageHeadAlignment");
                pageHeadAlignmentElement.InnerText = Convert.ToByte(PageHeadAlignment).ToString();
                myCadElement.AppendChild(pageHeadAlignmentElement);

                XmlElement pageHeadToBottomElement = document.CreateElement("PageHeadToBottom");
                // The element is named PageHeadToBottom but carries PageHeadToTop; LoadFromDoc
                // reads that same element name into _PageHeadToTop, so the two sides match and
                // must be renamed together.
                pageHeadToBottomElement.InnerText = PageHeadToTop.ToString();
                myCadElement.AppendChild(pageHeadToBottomElement);

                XmlElement pageHeightElement = document.CreateElement("PageHeight");
                pageHeightElement.InnerText = PageHeight.ToString();
                myCadElement.AppendChild(pageHeightElement);

                XmlElement pageOrientationElement = document.CreateElement("PageOrientation");
                pageOrientationElement.InnerText = Convert.ToByte(PageOrientation).ToString();
                myCadElement.AppendChild(pageOrientationElement);

                XmlElement pageStyleElement = document.CreateElement("PageStyle");
                pageStyleElement.InnerText = Convert.ToByte(PageStyle).ToString();
                myCadElement.AppendChild(pageStyleElement);

                XmlElement pageWidthElement = document.CreateElement("PageWidth");
                pageWidthElement.InnerText = PageWidth.ToString();
                myCadElement.AppendChild(pageWidthElement);

                XmlElement penColorElement = document.CreateElement("PenColor");
                penColorElement.InnerText = GetPenColor();
                myCadElement.AppendChild(penColorElement);

                XmlElement penStyleElement = document.CreateElement("PenStyle");
                penStyleElement.InnerText = GetPenStyle().ToString();
                myCadElement.AppendChild(penStyleElement);

                XmlElement penWidthElement = document.CreateElement("PenWidth");
                penWidthElement.InnerText = GetPenWidth().ToString();
                myCadElement.AppendChild(penWidthElement);

                XmlElement printBackgroundElement = document.CreateElement("PrintBackground");
                printBackgroundElement.InnerText = PrintBackground.ToString();
                myCadElement.AppendChild(printBackgroundElement);

                XmlElement printBorderElement = document.CreateElement("PrintBorder");
                printBorderElement.InnerText = PrintBorder.ToString();
                myCadElement.AppendChild(printBorderElement);

                XmlElement printBorderToBottomElement = document.CreateElement("PrintBorderToBottom");
                printBorderToBottomElement.InnerText = PrintBorderToBottom.ToString();
                myCadElement.AppendChild(printBorderToBottomElement);

                XmlElement printBorderToLeftElement = document.CreateElement("PrintBorderToLeft");
                printBorderToLeftElement.InnerText = PrintBorderToLeft.ToString();
                myCadElement.AppendChild(printBorderToLeftElement);

                XmlElement printBorderToRightElement = document.CreateElement("PrintBorderToRight");
                printBorderToRightElement.InnerText = PrintBorderToRight.ToString();
                myCadElement.AppendChild(printBorderToRightElement);

                XmlElement printBorderToTopElement = document.CreateElement("PrintBorderToTop");
                printBorderToTopElement.InnerText = PrintBorderToTop.ToString();
                myCadElement.AppendChild(printBorderToTopElement);

                XmlElement preZoomElement = document.CreateElement("PreZoom");
                // Numbers are written with ToString under the current culture, so PreZoom, Ratio
                // and Zoom come out as 1,5 rather than 1.5 where the comma is the decimal
                // separator.
                preZoomElement.InnerText = PreZoom.ToString();
                myCadElement.AppendChild(preZoomElement);

                XmlElement ratioElement = document.CreateElement("Ratio");
                ratioElement.InnerText = Ratio.ToString();
                myCadElement.AppendChild(ratioElement);

                XmlElement resizeEnableElement = document.CreateElement("ResizeEnable");
                resizeEnableElement.InnerText = ResizeEnable.ToString();
                myCadElement.AppendChild(resizeEnableElement);

                XmlElement returnToSelectingElement = document.CreateElement("ReturnToSelecting");
                returnToSelectingElement.InnerText = ReturnToSelecting.ToString();
                myCadElement.AppendChild(returnToSelectingElement);

                XmlElement rotateConstraintDegreeElement = document.CreateElement("RotateConstraintDegree");
                rotateConstraintDegreeElement.InnerText = RotateConstraintDegree.ToString();
                myCadElement.AppendChild(rotateConstraintDegreeElement);

                XmlElement rotateEnableElement = document.CreateElement("RotateEnable");
                rotateEnableElement.InnerText = RotateEnable.ToString();
                myCadElement.AppendChild(rotateEnableElement);

                XmlElement showHotLinkElement = document.CreateElement("ShowHotLink");
                showHotLinkElement.InnerText = ShowHotLink.ToString();
                myCadElement.AppendChild(showHotLinkElement);

                XmlElement snapElement = document.CreateElement("Snap");
                snapElement.InnerText = Snap.ToString();
                myCadElement.AppendChild(snapElement);

                XmlElement snapPixelElement = document.CreateElement("SnapPixel");
                snapPixelElement.InnerText = SnapPixel.ToString();
                myCadElement.AppendChild(snapPixelElement);

                XmlElement snapShapeElement = document.CreateElement("SnapShape");
                snapShapeElement.InnerText = SnapShape.ToString();
                myCadElement.AppendChild(snapShapeElement);

                XmlElement undoRedoSizeElement = document.CreateElement("UndoRedoSize");
                undoRedoSizeElement.InnerText = UndoRedoSize.ToString();
                myCadElement.AppendChild(undoRedoSizeElement);

                XmlElement unitTypeElement = document.CreateElement("UnitType");
                unitTypeElement.InnerText = Convert.ToByte(UnitType).ToString();
                myCadElement.AppendChild(unitTypeElement);

                XmlElement diskFileVersionElement = document.CreateElement("DiskFileVersion");
                // DiskFileVersion is written through ToString and read back as plain text, with no
                // parsing.
                diskFileVersionElement.InnerText = DiskFileVersion.ToString();
                myCadElement.AppendChild(diskFileVersionElement);

                XmlElement xyModeElement = document.CreateElement("XYMode");
                xyModeElement.InnerText = Convert.ToByte(XYMode).ToString();
                myCadElement.AppendChild(xyModeElement);

                XmlElement zoomElement = document.CreateElement("Zoom");
                zoomElement.InnerText = Zoom.ToString();
                myCadElement.AppendChild(zoomElement);

                // Shapes sits directly under the root, beside MyCAD; LoadFromDoc selects
                // /UltraGraphics/Shapes/Shape, so this position is part of the format.
                XmlElement shapesElement = document.CreateElement("Shapes");
                rootElement.AppendChild(shapesElement);

                // The loop runs to GetShapesCount() and indexes MyShapes up to that count, so the
                // array must hold at least that many entries.
                for (int i = 0; i < GetShapesCount(); i++)
                {
                    XmlElement shapeElement = document.CreateElement("Shape");
                    // LoadFromDoc passes this attribute to CreateShapeByName, so whatever a
                    // shape's ToString returns must be a name that call accepts, or loading the
                    // file fails.
                    shapeElement.SetAttribute("ClassName", MyShapes[i].ToString());
                    shapesElement.AppendChild(shapeElement);
                    // The shape writes its own children into the element using the same document,
                    // because a node can only be appended to the document that created it.
                    MyShapes[i].SaveToDoc(document, shapeElement);
                }

                isSuccess = true;
            }
            catch (Exception ex)
            {
                // Failures are shown to the user and swallowed; nodes appended before the failure
                // stay in the document, so a false return can come with a partly built tree.
                MessageBox.Show(ex.Message);
            }

            return isSuccess;
        }

        /// <summary>
        /// 从指定文件名的文本中加载属性，组件以及连线
        /// </summary>
        /// <param name="fileName">要加载的文件名</param>
        /// <returns>返回操作是否成功</returns>
        public bool LoadFile(string fileName)
        {
            bool isSuccess = false;
            // The file name is joined to this fixed folder by plain concatenation, so fileName is
            // taken as relative to it. The folder is created on first use even if the load that
            // follows then fails because the file is missing.
            string path = @"C:\UltraGraphics\";

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            try
            {
                XmlDocument document = new XmlDocument();
                // With XmlResolver set to null, Load does not fetch external resources such as a
                // referenced DTD or external entities while parsing.
                document.XmlResolver = null;
                // Load parses the whole file into memory; a missing file or malformed XML throws
                // here and reaches the catch below, which shows two message boxes.
                document.Load(path + fileName);
                // LoadFromDoc catches its own exceptions and returns false, so a document that
                // parses but holds bad values gives one message box from there and a false result,
                // without reaching this catch.
                isSuccess = LoadFromDoc(document);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                MessageBox.Show("Load from file failed!");
            }

            return isSuccess;
        }

        /// <summary>
        /// 从 document 指定的 XmlDocument 对象中加载属性，组件以及连线
        /// </summary>
        /// <param name="document">要加载的 XmlDocument 对象</param>
        /// <returns>返回操作是否成功</returns>
        public bool LoadFromDoc(XmlDocument document)
        {
            bool isSuccess = false;

            try
            {
                // Each setting is looked up by absolute path and applied only when its node
                // exists, so a missing element leaves the current value untouched; loading merges
                // onto the control's present state rather than resetting it first.
                XmlNode alphaNode = document.SelectSingleNode("/UltraGraphics/MyCAD/Alpha");

                if (alphaNode != null)
                    _Alpha = Convert.ToByte(alphaNode.InnerText);

                XmlNode arrowAngleNode = document.SelectSingleNode("/UltraGraphics/MyCAD/ArrowAngle");

                if (arrowAngleNode != null)
                    _ArrowAngle = Convert.ToInt32(arrowAngleNode.InnerText);

                XmlNode arrowLengthNode = document.SelectSingleNode("/UltraGraphics/MyCAD/ArrowLength");

                // Byte fields throw OverflowException on text outside 0 to 255, for example 300;
                // the throw ends the load at that point, and fields set before it stay changed.
                if (arrowLengthNode != null)
                    _ArrowLength = Convert.ToByte(arrowLengthNode.InnerText);

                XmlNode arrowOffsetNode = document.SelectSingleNode("/UltraGraphics/MyCAD/ArrowOffset");

                if (arrowOffsetNode != null)
                    _ArrowOffset = Convert.ToByte(arrowOffsetNode.InnerText);

                XmlNode arrowStyleNode = document.SelectSingleNode("/UltraGraphics/MyCAD/ArrowStyle");

                if (arrowStyleNode != null)
                    _ArrowStyle = (MyArrowStyle)Convert.ToByte(arrowStyleNode.InnerText);

                XmlNode backgroundBitmapNode = document.SelectSingleNode("/UltraGraphics/MyCAD/BackgroundBitmap");

                if (backgroundBitmapNode != null)
                {
                    // The Base64 text is decoded into a memory stream and the image is decoded
                    // from it. The stream is not closed, since an image created by
                    // Image.FromStream needs its stream for as long as the image is used.
                    Stream bitmapStream = new MemoryStream(Convert.FromBase64String(backgroundBitmapNode.InnerText));
                    // The as cast leaves the field null when the decoded image is not a Bitmap,
                    // rather than throwing.
                    _BackgroundBitmap = Image.FromStream(bitmapStream) as Bitmap;
                    bitmapStream = null;
                }

                XmlNode backgroundBitmapModeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/BackgroundBitmapMode");

                if (backgroundBitmapModeNode != null)
                    _BackgroundBitmapMode = (MyBackgroundBitmapMode)Convert.ToByte(backgroundBitmapModeNode.InnerText);

                XmlNode backgroundColorNode = document.SelectSingleNode("/UltraGraphics/MyCAD/BackgroundColor");

                if (backgroundColorNode != null)
                    SetBackgroundColor(backgroundColorNode.InnerText);

                XmlNode brushNode = document.SelectSingleNode("/UltraGraphics/MyCAD/Brush");
                if (brushNode != null)
                {
                    // GetNamedItem returns null when the attribute is absent, so a Brush element
                    // without ClassName makes Value throw and the load ends in the catch.
                    string brushClassName = brushNode.Attributes.GetNamedItem("ClassName").Value;
                    // Only a solid brush has its color restored; for any other class name the
                    // Color child is ignored and the current brush stays as it is.
                    if (brushClassName == "System.Drawing.SolidBrush")
                    {
                        XmlNode brushColorNode = document.SelectSingleNode("/UltraGraphics/MyCAD/Brush/Color");
                        if (brushColorNode != null)
                            SetBrushColor(brushColorNode.InnerText);
                    }
                }

                XmlNode brushShowNode = document.SelectSingleNode("/UltraGraphics/MyCAD/BrushShow");

                if (brushShowNode != null)
                    BrushShow = Convert.ToBoolean(brushShowNode.InnerText);

                XmlNode crossLineNode = document.SelectSingleNode("/UltraGraphics/MyCAD/CrossLine");

                if (crossLineNode != null)
                    _CrossLine = Convert.ToBoolean(crossLineNode.InnerText);

                XmlNode currentLayerIdNode = document.SelectSingleNode("/UltraGraphics/MyCAD/CurrentLayerId");

                if (currentLayerIdNode != null)
                    _CurrentLayerId =Convert.ToInt32(currentLayerIdNode.InnerText);

                XmlNode dragModeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/DragMode");

                if (dragModeNode != null)
                    _DragMode = (MyDragMode)Convert.ToByte(dragModeNode.InnerText);

                XmlNode drawTypeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/DrawType");

                if (drawTypeNode != null)
                    _DrawType = (MyDrawType)Convert.ToByte(drawTypeNode.InnerText);

                XmlNode fontNameNode = document.SelectSingleNode("/UltraGraphics/MyCAD/FontName");

                if (fontNameNode != null)
                    SetFontName(fontNameNode.InnerText);

                XmlNode fontSizeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/FontSize");

                // Font size is parsed with Convert.ToSingle under the current culture, matching
                // the ToString that wrote it.
                if (fontSizeNode != null)
                    SetFontSize(Convert.ToSingle(fontSizeNode.InnerText));

                XmlNode fontStyleNode = document.SelectSingleNode("/UltraGraphics/MyCAD/FontStyle");

                // The stored font style is parsed as a byte, so the text GetFontStyle produced on
                // save must be a number from 0 to 255.
                if (fontStyleNode != null)
                    SetFontStyle(Convert.ToByte(fontStyleNode.InnerText));

                XmlNode fontStrikeoutNode = document.SelectSingleNode("/UltraGraphics/MyCAD/FontStrikeout");

                if (fontStrikeoutNode != null)
                    SetFontStrikeout(Convert.ToBoolean(fontStrikeoutNode.InnerText));

                XmlNode fontUnderlineNode = document.SelectSingleNode("/UltraGraphics/MyCAD/FontUnderline");

                if (fontUnderlineNode != null)
                    SetFontUnderline(Convert.ToBoolean(fontUnderlineNode.InnerText));

                XmlNode gridColorNode = document.SelectSingleNode("/UltraGraphics/MyCAD/GridColor");

                if (gridColorNode != null)
                    SetGridColor(gridColorNode.InnerText);

                XmlNode gridHeightNode = document.SelectSingleNode("/UltraGraphics/MyCAD/GridHeight");

                if (gridHeightNode != null)
                    _GridHeight = Convert.ToSingle(gridHeightNode.InnerText);

                // Lower case here matches the element name that SaveToDoc writes.
                XmlNode gridPenSizeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/gridPenSize");

                if (gridPenSizeNode != null)
                    _GridPenSize = Convert.ToInt32(gridPenSizeNode.InnerText);

                XmlNode gridShowNode = document.SelectSingleNode("/UltraGraphics/MyCAD/GridShow");

                if (gridShowNode != null)
                    _GridShow = Convert.ToBoolean(gridShowNode.InnerText);

                XmlNode gridTypeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/GridType");

                if (gridTypeNode != null)
                    _GridType = (MyGridType)Convert.ToByte(gridTypeNode.InnerText);

                XmlNode gridWidthNode = document.SelectSingleNode("/UltraGraphics/MyCAD/GridWidth");

                if (gridWidthNode != null)
                    _GridWidth = Convert.ToSingle(gridWidthNode.InnerText);

                XmlNode hotColorNode = document.SelectSingleNode("/UltraGraphics/MyCAD/HotColor");

                if (hotColorNode != null)
                    SetHotColor(hotColorNode.InnerText);

                XmlNode hotShowNode = document.SelectSingleNode("/UltraGraphics/MyCAD/HotShow");

                if (hotShowNode != null)
                    _HotShow = Convert.ToBoolean(hotShowNode.InnerText);

                XmlNode hotSizeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/HotSize");

                if (hotSizeNode != null)
                    _HotSize = Convert.ToByte(hotSizeNode.InnerText);

                XmlNode linklineAroundShapeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/LinklineAroundShape");

                if (linklineAroundShapeNode != null)
                    _LinklineAroundShape = Convert.ToBoolean(linklineAroundShapeNode.InnerText);

                XmlNode linklineDrawStyleNode = document.SelectSingleNode("/UltraGraphics/MyCAD/LinklineDrawStyle");

                if (linklineDrawStyleNode != null)
                    _LinklineDrawStyle = (MyLinklineDrawStyle)Convert.ToByte(linklineDrawStyleNode.InnerText);

                XmlNode operateAllLayerNode = document.SelectSingleNode("/UltraGraphics/MyCAD/OperateAllLayer");

                if (operateAllLayerNode != null)
                    _OperateAllLayer = Convert.ToBoolean(operateAllLayerNode.InnerText);

                XmlNode pageFootNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PageFoot");

                // An empty PageFoot element yields an empty InnerText, so a saved empty footer
                // replaces any existing footer text instead of keeping it.
                if (pageFootNode != null)
                    _PageFoot = pageFootNode.InnerText;

                XmlNode pageFootAlignmentNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PageFootAlignment");

                if (pageFootAlignmentNode != null)
                    _PageFootAlignment = (MyAlignment)Convert.ToByte(pageFootAlignmentNode.InnerText);

                XmlNode pageFootToBottomNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PageFootToBottom");

                if (pageFootToBottomNode != null)
                    _PageFootToBottom = Convert.ToByte(pageFootToBottomNode.InnerText);

                XmlNode pageHeadNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PageHead");

                if (pageHeadNode != null)
                    _PageHead = pageHeadNode.InnerText;

                XmlNode pageHeadAlignmentNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PageHeadAlignment");

                if (pageHeadAlignmentNode != null)
                    _PageHeadAlignment = (MyAlignment)Convert.ToByte(pageHeadAlignmentNode.InnerText);

                XmlNode pageHeadToBottomNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PageHeadToBottom");

                // This reads the element that SaveToDoc fills from PageHeadToTop.
                if (pageHeadToBottomNode != null)
                    _PageHeadToTop = Convert.ToByte(pageHeadToBottomNode.InnerText);

                XmlNode pageHeightNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PageHeight");

                if (pageHeightNode != null)
                    _PageHeight = Convert.ToInt32(pageHeightNode.InnerText);

                XmlNode pageOrientationNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PageOrientation");

                if (pageOrientationNode != null)
                    _PageOrientation = (MyPageOrientation)Convert.ToByte(pageOrientationNode.InnerText);

                XmlNode pageStyleNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PageStyle");

                if (pageStyleNode != null)
                    _PageStyle = (MyPageStyle)Convert.ToByte(pageStyleNode.InnerText);

                XmlNode pageWidthNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PageWidth");

                if (pageWidthNode != null)
                    _PageWidth = Convert.ToInt32(pageWidthNode.InnerText);

                XmlNode penColorNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PenColor");

                if (penColorNode != null)
                    SetPenColor(penColorNode.InnerText);

                XmlNode penStyleNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PenStyle");

                if (penStyleNode != null)
                    SetPenStyle(Convert.ToByte(penStyleNode.InnerText));

                XmlNode penWidthNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PenWidth");

                if (penWidthNode != null)
                    SetPenWidth(Convert.ToSingle(penWidthNode.InnerText));

                XmlNode printBackgroundNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBackground");

                if (printBackgroundNode != null)
                    _PrintBackground = Convert.ToBoolean(printBackgroundNode.InnerText);

                XmlNode printBorderNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBorder");

                if (printBorderNode != null)
                    _PrintBorder = Convert.ToBoolean(printBorderNode.InnerText);

                XmlNode printBorderToBottomNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBorderToBottom");

                if (printBorderToBottomNode != null)
                    _PrintBorderToBottom = Convert.ToByte(printBorderToBottomNode.InnerText);

                XmlNode printBorderToLeftNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBorderToLeft");

                if (printBorderToLeftNode != null)
                    _PrintBorderToLeft = Convert.ToByte(printBorderToLeftNode.InnerText);

                XmlNode printBorderToRightNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBorderToRight");

                if (printBorderToRightNode != null)
                    _PrintBorderToRight = Convert.ToByte(printBorderToRightNode.InnerText);

                XmlNode printBorderToTopNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PrintBorderToTop");

                if (printBorderToTopNode != null)
                    _PrintBorderToTop = Convert.ToByte(printBorderToTopNode.InnerText);

                XmlNode preZoomNode = document.SelectSingleNode("/UltraGraphics/MyCAD/PreZoom");

                if (preZoomNode != null)
                    _PreZoom = Convert.ToDouble(preZoomNode.InnerText);

                XmlNode ratioNode = document.SelectSingleNode("/UltraGraphics/MyCAD/Ratio");

                if (ratioNode != null)
                    _Ratio = Convert.ToDouble(ratioNode.InnerText);

                XmlNode resizeEnableNode = document.SelectSingleNode("/UltraGraphics/MyCAD/ResizeEnable");

                if (resizeEnableNode != null)
                    _ResizeEnable = Convert.ToBoolean(resizeEnableNode.InnerText);

                XmlNode returnToSelectingNode = document.SelectSingleNode("/UltraGraphics/MyCAD/ReturnToSelecting");

                if (returnToSelectingNode != null)
                    _ReturnToSelecting = Convert.ToBoolean(returnToSelectingNode.InnerText);

                XmlNode rotateConstraintDegreeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/RotateConstraintDegree");

                if (rotateConstraintDegreeNode != null)
                    _RotateConstraintDegree = Convert.ToInt32(rotateConstraintDegreeNode.InnerText);

                XmlNode rotateEnableNode = document.SelectSingleNode("/UltraGraphics/MyCAD/RotateEnable");

                if (rotateEnableNode != null)
                    _RotateEnable = Convert.ToBoolean(rotateEnableNode.InnerText);

                XmlNode showHotLinkNode = document.SelectSingleNode("/UltraGraphics/MyCAD/ShowHotLink");

                if (showHotLinkNode != null)
                    _ShowHotLink = Convert.ToBoolean(showHotLinkNode.InnerText);

                XmlNode snapNode = document.SelectSingleNode("/UltraGraphics/MyCAD/Snap");

                if (snapNode != null)
                    _Snap = Convert.ToBoolean(snapNode.InnerText);

                XmlNode snapPixelNode = document.SelectSingleNode("/UltraGraphics/MyCAD/SnapPixel");

                if (snapPixelNode != null)
                    _SnapPixel = Convert.ToByte(snapPixelNode.InnerText);

                XmlNode snapShapeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/SnapShape");

                if (snapShapeNode != null)
                    _SnapShape =Convert.ToBoolean(snapShapeNode.InnerText);

                XmlNode undoRedoSizeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/UndoRedoSize");

                if (undoRedoSizeNode != null)
                    _UndoRedoSize = Convert.ToByte(undoRedoSizeNode.InnerText);

                XmlNode unitTypeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/UnitType");

                if (unitTypeNode != null)
                    _UnitType = (MyUnitType)Convert.ToByte(unitTypeNode.InnerText);

                XmlNode diskFileVersionNode = document.SelectSingleNode("/UltraGraphics/MyCAD/DiskFileVersion");

                // The version is kept as raw text and is not parsed or checked.
                if (diskFileVersionNode != null)
                    _DiskFileVersion = diskFileVersionNode.InnerText;

                XmlNode xyModeNode = document.SelectSingleNode("/UltraGraphics/MyCAD/XYMode");

                if (xyModeNode != null)
                    _XYMode = (MyXYMode)Convert.ToByte(xyModeNode.InnerText);

                XmlNode zoomNode = document.SelectSingleNode("/UltraGraphics/MyCAD/Zoom");

                if (zoomNode != null)
                    _Zoom = Convert.ToDouble(zoomNode.InnerText);

                // SelectNodes returns the Shape elements in document order, which is the order
                // SaveToDoc wrote them, so index i here matches the saved index.
                XmlNodeList shapeNodes = document.SelectNodes("/UltraGraphics/Shapes/Shape");
                // MyShapes is replaced by what Redim returns for the node count, cast back to
                // MyShape[].
                MyShapes = (MyShape[])Redim(MyShapes, shapeNodes.Count);
                // Starting at -1 makes NextShapeId 0 when the file has no shapes; with ids 3, 7
                // and 5, the maximum ends at 7 and NextShapeId becomes 8.
                int maxShapeId = -1;

                for (int i = 0; i < shapeNodes.Count; i++)
                {
                    // Each Shape element needs a ClassName attribute; if it is missing, Value
                    // throws and the load stops with only the shapes before this one handed over.
                    string shapeClassName = shapeNodes.Item(i).Attributes.GetNamedItem("ClassName").Value;
                    // The shape object is chosen from the class name that SaveToDoc stored from
                    // the shape's ToString.
                    MyShape shape = CreateShapeByName(shapeClassName);
                    // The shape reads its data before ShapeId is checked, so the id compared next
                    // is the one stored in the file.
                    shape.LoadFromDoc(shapeNodes.Item(i));
                    if (maxShapeId < shape.ShapeId)
                        maxShapeId = shape.ShapeId;
                    // Each shape is handed over with its position i, so the loaded order follows
                    // the saved order.
                    AddShapeforLoadFromStream(i, shape, true);
                }

                // The next ids continue one past the largest id read, as LoadFromFile sets them.
                this.NextShapeId = maxShapeId + 1;

                // A single Invalidate after all fields and shapes are set asks for one repaint
                // showing the new state.
                Invalidate();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                // Errors are shown and swallowed; settings and shapes applied before the failure
                // stay in place, so a false return can leave a partly loaded drawing.
                MessageBox.Show(ex.Message);
            }

            return isSuccess;
        }
#endregion
    }
}
