/*
 * Draws a line as a smooth wave whose crest spacing and height come from WaveWidth and WaveHeight,
 * adding those two bytes to MyLine's saved and assigned state. Draw rotates points 0 and 1 back by
 * Angle around the zoomed center. When they then share a Y or an X, it builds a zigzag of baseline
 * and crest points for DrawCurve; otherwise it draws a straight line. Load, save and Assign run
 * MyLine's versions first, then handle the two wave fields.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using Pelvivel.UltraGraphics;

namespace Pelvivel.UltraGraphics
{
    public class MyWaveLine : MyLine
    {
        private byte _WaveWidth;
        private byte _WaveHeight;

        [Description("This property specifies the wave width")]
        public byte WaveWidth
        {
            get
            {
                return _WaveWidth;
            }
            set
            {
                // Zero is refused because Draw divides the line length by the width.
                if (value < 1)
                    throw new ArgumentOutOfRangeException("Wave wdith must be greater than or equal to 1");
                _WaveWidth = value;
                Owner.Invalidate();
            }
        }

        [Description("This property specifies the wave height")]
        public byte WaveHeight
        {
            get
            {
                return _WaveHeight;
            }
            set
            {
                if (value < 1)
                    throw new ArgumentOutOfRangeException("Wave height must be greater than or equal to 1");
                _WaveHeight = value;
                Owner.Invalidate();
            }
        }

        public MyWaveLine(MyCAD AOwner)
            : base(AOwner)
        {
            // Defaults apply after the base constructor has copied the owner's arrow settings.
            _WaveWidth = 20;
            _WaveHeight = 8;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Draw(Graphics grp)
        {
            Pen myPen = (Pen)Pen.Clone();
            myPen.Color = System.Drawing.Color.FromArgb(_Alpha, myPen.Color);
            myPen.LineJoin = LineJoin.MiterClipped;
            myPen.StartCap = LineCap.Round;
            myPen.EndCap = LineCap.Round;
            Point[] points = new Point[0];
            int lineLength;
            // Width and height are used as stored while the endpoints are zoomed, so the waves
            // keep their pixel size at any zoom.
            int waveHeight = _WaveHeight;
            int waveWidth = _WaveWidth;
            int t = 0;
            // Both endpoints are turned by -Angle about the zoomed center before the axis tests,
            // so the tests apply to the line with its Angle taken out.
            Point p1 = Point.Round(RotateAPoint(GetPointInZoom(0), GetCenterPointInZoom(), -1.0f * this.Angle));
            Point p2 = Point.Round(RotateAPoint(GetPointInZoom(1), GetCenterPointInZoom(), -1.0f * this.Angle));
            Point wavePt = p1;
            if (p1.Y == p2.Y)
            {
                // The endpoints are swapped so the wave is always built toward increasing X,
                // starting from wavePt at the left end.
                if (p1.X > p2.X)
                {
                    wavePt = p2;
                    p2 = p1;
                    p1 = wavePt;
                };
                lineLength = Convert.ToInt32(p2.X - p1.X);
                t = 0;
                // Each full wave adds its start and its peak at half width. With p1 (0,0), p2
                // (50,0), width 20 and height 8 this gives (0,0), (10,-8), (20,0), (30,-8), then
                // (40,0) for the partial wave and (50,0). waveWidth / 2 is integer division, so width 21
                // puts the peak at 10.
                while (t < lineLength / waveWidth)
                {
                    points = (Point[])Redim(points, points.Length + 2);
                    points[points.Length - 2] = wavePt;
                    points[points.Length - 1] = new Point((wavePt.X + waveWidth / 2), wavePt.Y - waveHeight);
                    wavePt = new Point(wavePt.X + waveWidth, wavePt.Y);
                    t = t + 1;
                };
                // A leftover shorter than one width adds only a baseline point, with no crest,
                // before p2 closes the list.
                if (wavePt.X < p2.X)
                {
                    points = (Point[])Redim(points, points.Length + 1);
                    points[points.Length - 1] = wavePt;
                };
                points = (Point[])Redim(points, points.Length + 1);
                points[points.Length - 1] = p2;
            }
            else if (p1.X == p2.X)
            {
                // Swaps so the wave runs toward increasing Y, then builds it as the horizontal
                // case does, with crests waveHeight to the right. For p1 (0,0), p2 (0,45) and
                // width 20, the points are (0,0), (8,10), (0,20), (8,30), (0,40), (0,45).
                if (p1.Y > p2.Y)
                {
                    wavePt = p2;
                    p2 = p1;
                    p1 = wavePt;
                };
                lineLength = Convert.ToInt32(p2.Y - p1.Y);
                t = 0;
                while (t < lineLength / waveWidth)
                {
                    points = (Point[])Redim(points, points.Length + 2);
                    points[points.Length - 2] = wavePt;
                    points[points.Length - 1] = new Point((wavePt.X + waveHeight), wavePt.Y + waveWidth / 2);
                    wavePt = new Point(wavePt.X, wavePt.Y + waveWidth);
                    t = t + 1;
                };
                if (wavePt.Y < p2.Y)
                {
                    points = (Point[])Redim(points, points.Length + 1);
                    points[points.Length - 1] = wavePt;
                };
                points = (Point[])Redim(points, points.Length + 1);
                points[points.Length - 1] = p2;
            };
            // AntiAlias is set on the caller's Graphics and not restored, so later drawing on grp
            // also antialiases.
            grp.SmoothingMode = SmoothingMode.AntiAlias;
            // DrawCurve needs two points; with no length or ends off both axes a plain line is drawn.
            if (points.Length > 1)
                grp.DrawCurve(myPen, points);
            else
                grp.DrawLine(myPen, p1, p2);
            DrawInfo(grp);
            myPen.Dispose();
        }

        /// <summary>
        /// Reads the wave fields by element name. Missing elements keep their current values, text
        /// outside 0 to 255 throws on conversion, and loaded values skip the setters' checks.
        /// </summary>
        public override void LoadFromDoc(XmlNode shape)
        {
            base.LoadFromDoc(shape);
            XmlNodeList paras = shape.ChildNodes;
            for (int i = 0; i < paras.Count; i++)
            {
                if (paras.Item(i).Name == "WaveHeight")
                {
                    _WaveHeight = Convert.ToByte(paras.Item(i).InnerText);
                }
                if (paras.Item(i).Name == "WaveWidth")
                {
                    _WaveWidth = Convert.ToByte(paras.Item(i).InnerText);
                }
            }
        }

        /// <summary>
        /// Reads width then height right after MyLine's seven arrow bytes, matching SaveToStream's
        /// write order.
        /// </summary>
        public override void LoadFromStream(Stream fileStream)
        {
            base.LoadFromStream(fileStream);
            BinaryReader aReader = new BinaryReader(fileStream);
            _WaveWidth = aReader.ReadByte();
            _WaveHeight = aReader.ReadByte();
        }

        /// <summary>
        /// Writes height before width, which LoadFromDoc handles because it matches elements by
        /// name.
        /// </summary>
        public override void SaveToDoc(XmlDocument document, XmlElement shape)
        {
            base.SaveToDoc(document, shape);
            XmlElement waveHeightElement = document.CreateElement("WaveHeight");
            waveHeightElement.InnerText = this.WaveHeight.ToString();
            shape.AppendChild(waveHeightElement);
            XmlElement waveWidthElement = document.CreateElement("WaveWidth");
            waveWidthElement.InnerText = this.WaveWidth.ToString();
            shape.AppendChild(waveWidthElement);
        }

        /// <summary>
        /// Appends width then height as one byte each after the base data and flushes without
        /// closing the stream.
        /// </summary>
        public override void SaveToStream(Stream fileStream)
        {
            base.SaveToStream(fileStream);
            BinaryWriter aWriter = new BinaryWriter(fileStream);
            aWriter.Write(this.WaveWidth);
            aWriter.Write(this.WaveHeight);
            aWriter.Flush();
        }

        /// <summary>
        /// The base Assign copies the line and arrow state first. The wave fields are copied only
        /// from another shape, and an aShape that is not a MyWaveLine makes the as-cast null and
        /// throws.
        /// </summary>
        public override void Assign(MyShape aShape)
        {
            base.Assign(aShape);
            if (this != aShape)
            {
                _WaveWidth = (aShape as MyWaveLine).WaveWidth;
                _WaveHeight = (aShape as MyWaveLine).WaveHeight;
            }
        }
}
}
