/*
 * Draws text lines inside a four-corner shape that can be rotated, optionally with the base
 * outline. The layout is worked out in the shape's un-rotated frame and then turned to the shape's
 * angle. Text comes from Lines, or from Info when Lines is empty. With WordWrap on, any line wider
 * than the box is split character by character. Setters store their value and repaint through
 * Owner.Invalidate, while Assign and the load methods set fields directly. Each save method writes
 * its fields after the base shape's data, and each load reads them back in the same order.
 * CheckCount rejects impossible counts before arrays are allocated.
 */
using System;
using System.IO;
using System.Drawing;

namespace Pelvivel.UltraGraphics
{
    public class MyText : MyRectangle
    {
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("This property confirm whether show border or not")]
        public bool Border
        {
            get { return this._Border; }
            set { this._Border = value; Owner.Invalidate(); }
        }
        private bool _Border = true;

        [System.ComponentModel.DefaultValue("MyAlignment.Center")]
        [System.ComponentModel.Description("This property specifies the lines horizontal alignment")]
        public MyAlignment HAlginment
        {
            get { return _HAlignment; }
            set { _HAlignment = value; Owner.Invalidate(); }
        }
        private MyAlignment _HAlignment = MyAlignment.Center;

        [System.ComponentModel.Description("This property specifies the lines")]
        public string[] Lines
        {
            get { return _Lines; }
            // The array reference itself is stored, not a copy. LoadFromDoc relies on this: it
            // assigns a resized array here and then fills _Lines element by element.
            set { _Lines = value; Owner.Invalidate(); }
        }
        private string[] _Lines = new string[0];

        [System.ComponentModel.DefaultValue("MyVAlignment.Middle")]
        [System.ComponentModel.Description("This property specifies the lines vertical alignment")]
        public MyVAlignment VAlginment
        {
            get { return _VAlignment; }
            set { _VAlignment = value; Owner.Invalidate(); }
        }
        private MyVAlignment _VAlignment = MyVAlignment.Middle;

        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("This property confirm whether word wrap or not")]
        public bool WordWrap
        {
            get { return _WordWrap; }
            set { _WordWrap = value; Owner.Invalidate(); }
        }
        private bool _WordWrap = false;
        
        public MyText(MyCAD AOwner)
            : base(AOwner)
        {
            
        }
        
        public override void Dispose()
        {
            base.Dispose();
            // Dispose leaves the shape with an empty line list.
            _Lines = (string[])MyShape.Redim(_Lines, 0);
        }

        //Draw
        public override void Draw(Graphics grp)
        {
            int i;
            Point[] pts = new Point[4];
            string[] lines = new string[0]; string[] textLines = new string[0];
            // The outline is drawn first so the text paints over it.
            if (_Border) base.Draw(grp);
            // With no Lines, a non-empty Info is drawn as a single line. If both are empty,
            // nothing is drawn beyond the border.
            if (_Lines.Length == 0)
            {
                if (this.Info != "")
                {
                    lines = (string[])MyShape.Redim(lines, 1);
                    lines[0] = this.Info;
                }
            }
            else
            {
                lines = this._Lines;
            }
            Point aPoint = new Point(0, 0);
            for (i = 0; i < pts.Length; i++)
            {
                // Corners are un-rotated about the zoomed centre so sizes can be measured along
                // the axes. Corner 0 to 1 is used as the top edge (width) and corner 1 to 2 as the
                // right edge (height).
                pts[i] = Point.Round(this.RotateAPoint(this.GetPointInZoom(i), this.GetCenterPointInZoom(), -1f * this.Angle));
            }
            if (lines.Length != 0 && _WordWrap)
            {
                for (i = 0; i < lines.Length; i++)
                {
                    // Only a line measured wider than the box width is split; narrower lines are
                    // copied through unchanged.
                    if (GetTextWidthHeight(grp, lines[i]).Width > pts[1].X - pts[0].X)
                    {
                        string strText = lines[i];
                        // Prefixes grow one character at a time until one is too wide. For
                        // example, with width 50, 12-pixel characters and "ABCDEFG": "ABCD" (48)
                        // fits but "ABCDE" (60) doesn't, so "ABCD" is emitted. Scanning restarts
                        // on "EFG", which fits and is appended after the loop.
                        for (int j = 1; j <= strText.Length; j++)
                        {
                            string strTemp = "";
                            strTemp = strText.Substring(0, j);
                            // If even a single character is too wide, it goes on its own line
                            // while more text remains. For example, "AB" in a 10-pixel box with
                            // 12-pixel characters yields "A" and then "B". The last character ends
                            // the loop instead of repeating.
                            if (GetTextWidthHeight(grp, strTemp).Width > pts[1].X - pts[0].X && strTemp.Length == 1)
                            {
                                if (strText.Length > 1)
                                {
                                    textLines = (string[])MyShape.Redim(textLines, textLines.Length + 1);
                                    textLines[textLines.Length - 1] = strTemp;
                                    strText = strText.Substring(1, strText.Length - 1);
                                    j = 0;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else if (GetTextWidthHeight(grp, strTemp).Width > pts[1].X - pts[0].X)
                            {
                                textLines = (string[])MyShape.Redim(textLines, textLines.Length + 1);
                                // The prefix minus its last character is the widest part that
                                // fits. The rest becomes the new text, and j restarts at 0 so the
                                // loop's increment begins again at 1.
                                textLines[textLines.Length - 1] = strText.Substring(0, j - 1);
                                strText = strText.Substring(j - 1, strText.Length - (j - 1));
                                j = 0;
                            }
                        }
                        // Whatever is left after splitting, which is always at least one
                        // character, becomes the final line for this input line.
                        textLines = (string[])MyShape.Redim(textLines, textLines.Length + 1);
                        textLines[textLines.Length - 1] = strText;
                    }
                    else
                    {
                        textLines = (string[])MyShape.Redim(textLines, textLines.Length + 1);
                        textLines[textLines.Length - 1] = lines[i];
                    }
                }
            }
            else
            {
                // Without wrapping, or with no text, lines are used unchanged.
                textLines = lines;
            }
            for (i = 0; i < textLines.Length; i++)
            {
                switch (_HAlignment)
                {
                    case MyAlignment.Center:
                        // Each line is centred by its own width. For example, left 10, box width
                        // 100 and text width 40 give x = 10 + 60 / 2 = 40. Left and Right keep a
                        // 2-pixel margin from the edges.
                        aPoint.X = System.Convert.ToInt32((pts[0].X + (pts[1].X - pts[0].X - GetTextWidthHeight(grp, textLines[i]).Width) / 2));
                        break;
                    case MyAlignment.Left:
                        aPoint.X = System.Convert.ToInt32(pts[0].X) + 2;
                        break;
                    case MyAlignment.Right:
                        aPoint.X = System.Convert.ToInt32(pts[1].X - GetTextWidthHeight(grp, textLines[i]).Width - 2);
                        break;
                    default:
                        break;
                }
                switch (_VAlignment)
                {
                    case MyVAlignment.Bottom:
                        // Lines are stacked upward so the last one sits 2 pixels above the bottom
                        // edge. For example, bottom 100, height 20 and three lines give y = 38,
                        // 58, 78.
                        aPoint.Y = System.Convert.ToInt32(pts[2].Y - GetTextWidthHeight(grp, textLines[i]).Height - 2 - GetTextWidthHeight(grp, textLines[i]).Height * (textLines.Length - 1) + GetTextWidthHeight(grp, textLines[i]).Height * i);
                        break;
                    case MyVAlignment.Middle:
                        // The whole block is centred vertically. For example, top 0, box height
                        // 100, line height 20 and three lines give (100 − 60) / 2 = 20, so the
                        // lines start at 20, 40 and 60.
                        aPoint.Y = System.Convert.ToInt32(pts[0].Y + (pts[2].Y - pts[1].Y - GetTextWidthHeight(grp, textLines[i]).Height * textLines.Length) / 2 + GetTextWidthHeight(grp, textLines[i]).Height * i);
                        break;
                    case MyVAlignment.Top:
                        aPoint.Y = System.Convert.ToInt32(pts[0].Y + 2 + GetTextWidthHeight(grp, textLines[i]).Height * i);
                        break;
                    default:
                        break;
                }
                // The position found in the un-rotated frame is turned back by Angle about the
                // zoomed centre. The rotated graphics then draws the string along the shape's
                // angle.
                aPoint = Point.Round(this.RotateAPoint(aPoint, this.GetCenterPointInZoom(), this.Angle));
                // The Transform getter returns a copy. That copy restores the original state after
                // each line and is then disposed.
                System.Drawing.Drawing2D.Matrix transform = grp.Transform;
                grp.TranslateTransform(aPoint.X, aPoint.Y);
                grp.RotateTransform(System.Convert.ToSingle((this.Angle * 180 / Math.PI)));
                // Font size is scaled by zoom; for example, 10 at Zoom 1.5 becomes 15.
                Font aFont = new Font(Font.FontFamily, System.Convert.ToSingle(Font.Size * Owner.Zoom), Font.Style);
                // When _BrushShow is true the text is black; otherwise a clone of the shape's
                // brush is recoloured with _Alpha, leaving _Brush itself unchanged.
                if (_BrushShow)
                {
                    grp.DrawString(textLines[i], aFont, Brushes.Black, 0, 0);
                }
                else
                {
                    SolidBrush br = (SolidBrush)this._Brush.Clone();
                    br.Color = Color.FromArgb(_Alpha, br.Color);
                    grp.DrawString(textLines[i], aFont, br, 0, 0);
                    br.Dispose();
                }
                
                aFont.Dispose();
                grp.Transform = transform;
                transform.Dispose();
            }
            lines = (string[])MyShape.Redim(lines, 0);
            textLines = (string[])MyShape.Redim(textLines, 0);
            pts = (Point[])MyShape.Redim(pts, 0);
        }

        //Assign
        public override void Assign(MyShape aShape)
        {
            base.Assign(aShape);
            // Fields are copied only when aShape's ToString() returns this exact type name. The
            // Lines array reference is shared, so changing an element in one shape also changes it
            // in the other.
            if (aShape.ToString() == "Pelvivel.UltraGraphics.MyText")
            {
                _Border = (aShape as MyText).Border;
                _HAlignment = (aShape as MyText).HAlginment;
                _Lines = (aShape as MyText).Lines;
                _VAlignment = (aShape as MyText).VAlginment;
                _WordWrap = (aShape as MyText).WordWrap;
            }
        }
        
        //Save & Load
        public override void SaveToDoc(System.Xml.XmlDocument document, System.Xml.XmlElement shape)
        {
            base.SaveToDoc(document, shape);
            System.Xml.XmlElement Border = document.CreateElement("Border");
            Border.InnerText = this.Border.ToString();
            shape.AppendChild(Border);
            System.Xml.XmlElement HAlignment = document.CreateElement("HAlignment");
            // Alignments are written as integer text; LoadFromDoc parses them with Convert.ToByte
            // and casts them back.
            HAlignment.InnerText = System.Convert.ToInt32(this.HAlginment).ToString();
            shape.AppendChild(HAlignment);
            System.Xml.XmlElement LinesNode = document.CreateElement("Lines");
            shape.AppendChild(LinesNode);
            for (int i = 0; i < this.Lines.Length; i++)
            {
                System.Xml.XmlElement Line = document.CreateElement("Line");
                // Each line becomes the Value attribute of a Line element under a single Lines
                // element.
                Line.SetAttribute("Value", this.Lines[i].ToString());
                LinesNode.AppendChild(Line);
            }
            System.Xml.XmlElement VAlginment = document.CreateElement("VAlignment");
            VAlginment.InnerText = System.Convert.ToInt32(this.VAlginment).ToString();
            shape.AppendChild(VAlginment);
            System.Xml.XmlElement WordWrap = document.CreateElement("WordWrap");
            WordWrap.InnerText = this.WordWrap.ToString();
            shape.AppendChild(WordWrap);
        }

        public override void SaveToStream(Stream fileStream)
        {
            base.SaveToStream(fileStream);
            BinaryWriter bw = new BinaryWriter(fileStream);
            
            bool Border = this.Border;
            bw.Write(Border);

            byte HAlginment = System.Convert.ToByte(this.HAlginment);
            bw.Write(HAlginment);

            int LinesCount = this.Lines.Length;
            bw.Write(LinesCount);
            // BinaryWriter.Write(string) writes a length prefix followed by the UTF-8 bytes, which
            // ReadString reads back.
            for(int i = 0; i < LinesCount; i++) bw.Write(this.Lines[i]);

            byte VAlginment = System.Convert.ToByte(this.VAlginment);
            bw.Write(VAlginment);

            bool WordWrap = this.WordWrap;
            bw.Write(WordWrap);
            bw.Flush();
        }

        public override void SaveToVclStream(Stream fileStream)
        {
            base.SaveToVclStream(fileStream);
            BinaryWriter bw = new BinaryWriter(fileStream);
            byte Border = System.Convert.ToByte(this.Border);
            bw.Write(Border);
            // This constant 1 byte sits between Border and the line count; LoadFromOldStream reads
            // one byte at that position and discards it.
            byte UnKnown = 1;
            bw.Write(UnKnown);
            int LinesCount = this.Lines.Length;
            bw.Write(LinesCount);
            for (int i = 0; i < LinesCount; i++)
            {
                string textBuffer = this.Lines[i];
                // The length counts characters, not bytes. Each char is written through the
                // writer's UTF-8 encoding, and LoadFromOldStream reads exactly that many chars
                // back with ReadChar.
                bw.Write(textBuffer.Length);
                for (int j = 0; j < textBuffer.Length; j++) bw.Write(textBuffer[j]);
            }
            // In this layout VAlignment comes before HAlignment, the order LoadFromOldStream reads
            // them in.
            byte VAlginment = System.Convert.ToByte(this.VAlginment);
            bw.Write(VAlginment);
            byte HAlginment = System.Convert.ToByte(this.HAlginment);
            bw.Write(HAlginment);
            byte WordWrap = System.Convert.ToByte(this.WordWrap);
            bw.Write(WordWrap);
            bw.Flush();
        }

        public override void LoadFromDoc(System.Xml.XmlNode shape)
        {
            base.LoadFromDoc(shape);
            System.Xml.XmlNodeList shapeChild = shape.ChildNodes;
            for (int i = 0; i < shapeChild.Count; i++)
            {
                if (shapeChild.Item(i).Name == "Border")
                {
                    _Border = System.Convert.ToBoolean(shapeChild.Item(i).InnerText);
                }
                if (shapeChild.Item(i).Name == "HAlignment")
                {
                    _HAlignment = ((MyAlignment)System.Convert.ToByte(shapeChild.Item(i).InnerText));
                }
                if (shapeChild.Item(i).Name == "Lines")
                {
                    System.Xml.XmlNodeList itemLinesChild = shapeChild.Item(i).ChildNodes;
                    // The line count equals the number of child nodes, and each child must carry a
                    // Value attribute. Without one, GetNamedItem returns null and the read throws.
                    this.Lines = (string[])MyShape.Redim(Lines, itemLinesChild.Count);
                    for (int j = 0; j < itemLinesChild.Count; j++)
                    {
                        _Lines[j] = itemLinesChild.Item(j).Attributes.GetNamedItem("Value").Value;
                    }
                }
                if (shapeChild.Item(i).Name == "VAlignment")
                {
                    _VAlignment = ((MyVAlignment)System.Convert.ToByte(shapeChild.Item(i).InnerText));
                }
                if (shapeChild.Item(i).Name == "WordWrap")
                {
                    _WordWrap = System.Convert.ToBoolean(shapeChild.Item(i).InnerText);
                }
            }
        }

        public override void LoadFromStream(Stream fileStream)
        {
            base.LoadFromStream(fileStream);
            BinaryReader br = new BinaryReader(fileStream);
            this._Border = br.ReadBoolean();
            // Reads mirror SaveToStream. Enum bytes are cast without range checks.
            this._HAlignment = ((MyAlignment)br.ReadByte());
            int linesCount = br.ReadInt32();
            // Each length-prefixed string takes at least one byte, so a count larger than the
            // bytes remaining is rejected before the array is sized.
            CheckCount(fileStream, linesCount, 1);
            this._Lines = (string[])MyShape.Redim(_Lines, linesCount);
            for (int i = 0; i < linesCount; i++) this._Lines[i] = br.ReadString();
            this._VAlignment = ((MyVAlignment)br.ReadByte());
            this._WordWrap = br.ReadBoolean();
        }

        public override void LoadFromOldStream(Stream fileStream, string encoding)
        {
            // encoding goes only to the base class. This reader uses BinaryReader's default UTF-8
            // for ReadChar.
            base.LoadFromOldStream(fileStream, encoding);
            BinaryReader br = new BinaryReader(fileStream);
            this._Border = System.Convert.ToBoolean(br.ReadByte());
            br.ReadByte();
            int linesCount = br.ReadInt32();
            // Each line needs at least its 4-byte length, hence 4 bytes per item in this check.
            CheckCount(fileStream, linesCount, 4);
            this._Lines = (string[])MyShape.Redim(_Lines, linesCount);
            for (int i = 0; i < linesCount; i++)
            {
                int stringSize = br.ReadInt32();
                // Each char needs at least one byte.
                CheckCount(fileStream, stringSize, 1);
                char[] theChars = new char[stringSize];
                for (int j = 0; j < stringSize; j++) theChars[j] = br.ReadChar();
                _Lines[i] = new string(theChars);
            }
            this._VAlignment = ((MyVAlignment)br.ReadByte());
            this._HAlignment = ((MyAlignment)br.ReadByte());
            this._WordWrap = System.Convert.ToBoolean(br.ReadByte());
        }

        private static void CheckCount(Stream stream, int count, int minBytesPerItem)
        {
            // Negative counts always fail. For seekable streams, the count times the minimum item
            // size must fit in the bytes left. The long cast keeps the product exact: 600,000,000
            // × 4 is 2,400,000,000, which would overflow an int. Non-seekable streams get only the
            // negative check.
            if (count < 0 || (stream.CanSeek && (long)count * minBytesPerItem > stream.Length - stream.Position))
                throw new InvalidDataException("Invalid item count in drawing file");
        }
    }
}
