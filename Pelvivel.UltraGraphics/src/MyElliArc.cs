using System;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics
{
    /// <summary>
    /// A circular arc through its 3 points: it starts at point 0, passes point 1 and ends at
    /// point 2. The points are placed with the mouse like a line's, one per click, and are its
    /// handles, so handles, sizing, dragging and rotating come from MyLine. ArcMode only chooses
    /// how SaveToDXF writes the arc (ARC or a POLYLINE).
    /// </summary>
    public class MyElliArc : MyLine
    {
        public MyElliArc(MyCAD AOwner) : base(AOwner)
        {
        }

        public MyArcMode ArcMode { get; set; }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Assign(MyShape aShape)
        {
            base.Assign(aShape);
            if (this != aShape)
                ArcMode = (aShape as MyElliArc).ArcMode;
        }

        /// <summary>
        /// The circle through p0, p1 and p2: its centre, radius, the angle of p0 and the sweep
        /// from p0 over p1 to p2, in degrees, clockwise on screen as Graphics.DrawArc takes them.
        /// Returns false when the points lie on one line.
        /// </summary>
        private static bool GetArc(PointF p0, PointF p1, PointF p2, out PointF center, out float radius, out float startAngle, out float sweepAngle)
        {
            center = new PointF(0, 0);
            radius = startAngle = sweepAngle = 0;
            double d = 2.0 * (p0.X * (p1.Y - p2.Y) + p1.X * (p2.Y - p0.Y) + p2.X * (p0.Y - p1.Y));
            if (Math.Abs(d) < 1e-6) return false;

            double s0 = p0.X * p0.X + p0.Y * p0.Y;
            double s1 = p1.X * p1.X + p1.Y * p1.Y;
            double s2 = p2.X * p2.X + p2.Y * p2.Y;
            double cx = (s0 * (p1.Y - p2.Y) + s1 * (p2.Y - p0.Y) + s2 * (p0.Y - p1.Y)) / d;
            double cy = (s0 * (p2.X - p1.X) + s1 * (p0.X - p2.X) + s2 * (p1.X - p0.X)) / d;
            center = new PointF((float)cx, (float)cy);
            radius = (float)Math.Sqrt((p0.X - cx) * (p0.X - cx) + (p0.Y - cy) * (p0.Y - cy));

            startAngle = AngleOf(p0, center);
            float a1 = Normalize(AngleOf(p1, center) - startAngle);
            float a2 = Normalize(AngleOf(p2, center) - startAngle);
            // Clockwise when point 1 comes before point 2 going clockwise from point 0, otherwise
            // counter-clockwise.
            sweepAngle = a1 < a2 ? a2 : a2 - 360;
            return true;
        }

        private static float AngleOf(PointF p, PointF center)
        {
            return (float)(Math.Atan2(p.Y - center.Y, p.X - center.X) * 180 / Math.PI);
        }

        private static float Normalize(float angle)
        {
            angle %= 360;
            return angle < 0 ? angle + 360 : angle;
        }

        public override void Draw(Graphics grp)
        {
            PointF c;
            float r, start, sweep;
            Pen aPen = (Pen)Pen.Clone();
            aPen.Color = Color.FromArgb(_Alpha, aPen.Color);
            grp.SmoothingMode = SmoothingMode.AntiAlias;

            if (GetArc(GetPointInZoom(0), GetPointInZoom(1), GetPointInZoom(2), out c, out r, out start, out sweep))
                grp.DrawArc(aPen, c.X - r, c.Y - r, 2 * r, 2 * r, start, sweep);
            else
                // Points on one line: the arc is flat, so it is drawn as the straight segments.
                grp.DrawLines(aPen, new PointF[] { GetPointInZoom(0), GetPointInZoom(1), GetPointInZoom(2) });

            aPen.Dispose();
            DrawInfo(grp);
        }

        public override bool IsDrawingFinished(MouseButtons mb, Point msMovePt)
        {
            return GetPointsCount() == 3;
        }

        /// <summary>
        /// Hit when the click is within 8 pixels of the circle and inside the arc's sweep. Flat
        /// arcs are tested as lines.
        /// </summary>
        public override bool IsClickedMe(Point aPoint)
        {
            PointF c;
            float r, start, sweep;
            if (!GetArc(GetPointInZoom(0), GetPointInZoom(1), GetPointInZoom(2), out c, out r, out start, out sweep))
                return base.IsClickedMe(aPoint);

            if (Math.Abs(GetLengthInPixel(aPoint, c) - r) > 8) return false;
            float a = Normalize(AngleOf(aPoint, c) - start);
            return sweep >= 0 ? a <= sweep : (a == 0 || a >= 360 + sweep);
        }

        /// <summary>
        /// The centre of the arc's circle, which SaveToDXF writes as the ARC's centre; a flat arc
        /// keeps the base centre.
        /// </summary>
        public override PointF GetCenterPoint()
        {
            PointF c;
            float r, start, sweep;
            if (GetArc(GetPoint(0), GetPoint(1), GetPoint(2), out c, out r, out start, out sweep))
                return c;
            return base.GetCenterPoint();
        }

        public override PointF GetCenterPointInZoom()
        {
            PointF c = GetCenterPoint();
            return new PointF(Convert.ToSingle(c.X * Owner.Zoom), Convert.ToSingle(c.Y * Owner.Zoom));
        }

        /// <summary>
        /// Binary layout after MyLine's data: ArcMode as one byte. SaveToStream and
        /// SaveToVclStream write it, LoadFromStream and LoadFromOldStream read it.
        /// </summary>
        public override void SaveToStream(Stream fileStream)
        {
            base.SaveToStream(fileStream);
            BinaryWriter aWriter = new BinaryWriter(fileStream);
            aWriter.Write(Convert.ToByte(ArcMode));
            aWriter.Flush();
        }

        public override void SaveToVclStream(Stream fileStream)
        {
            base.SaveToVclStream(fileStream);
            BinaryWriter aWriter = new BinaryWriter(fileStream);
            aWriter.Write(Convert.ToByte(ArcMode));
            aWriter.Flush();
        }

        public override void LoadFromStream(Stream fileStream)
        {
            base.LoadFromStream(fileStream);
            BinaryReader aReader = new BinaryReader(fileStream);
            ArcMode = (MyArcMode)aReader.ReadByte();
        }

        public override void LoadFromOldStream(Stream fileStream, string encoding)
        {
            base.LoadFromOldStream(fileStream, encoding);
            BinaryReader aReader = new BinaryReader(fileStream);
            ArcMode = (MyArcMode)aReader.ReadByte();
        }

        public override void SaveToDoc(XmlDocument document, XmlElement shape)
        {
            base.SaveToDoc(document, shape);
            XmlElement arcModeElement = document.CreateElement("ArcMode");
            arcModeElement.InnerText = Convert.ToByte(ArcMode).ToString();
            shape.AppendChild(arcModeElement);
        }

        public override void LoadFromDoc(XmlNode shape)
        {
            base.LoadFromDoc(shape);
            XmlNodeList paras = shape.ChildNodes;
            for (int i = 0; i < paras.Count; i++)
            {
                if (paras.Item(i).Name == "ArcMode")
                    ArcMode = (MyArcMode)Convert.ToByte(paras.Item(i).InnerText);
            }
        }
    }
}
