/*
 * Represents a line through a list of points, drawn segment by segment, with optional triangular
 * arrowheads at point 0 or point 1. Arrow settings start from the owner's values, are
 * range-checked and trigger a repaint when set through properties, and are written in the order
 * angle, length, offset, style. Draw strokes the zoomed segments; for each requested head,
 * SplitLine pulls the tip ArrowOffset toward the other point and GetTriangle finds the two base
 * corners. Hit tests use an 8-pixel band around each segment. InWhichHot sets SelectedHotId, which
 * Sizing and SizeChangeValue then use to move one point.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;

namespace Pelvivel.UltraGraphics
{
    public class MyLine : MyShape
    {
        /// <summary>
        /// Fields are set directly, so the owner's values skip the range checks and Invalidate
        /// calls of the properties below.
        /// </summary>
        public MyLine(MyCAD AOwner) : base(AOwner)
        {
            _ArrowAngle = AOwner.ArrowAngle;
            _ArrowLength = AOwner.ArrowLength;
            _ArrowOffset = AOwner.ArrowOffset;
            _ArrowStyle = AOwner.ArrowStyle;
        }

        private int _ArrowAngle;

        [Description("This property specifies the shape arrow angle")]
        public int ArrowAngle
        {
            get
            {
                return _ArrowAngle;
            }
            set
            {
                // Allows 1 through 360 inclusive. An out-of-range value throws before the field
                // changes or a repaint is requested.
                if (value < 1 || value > 360)
                    throw new ArgumentOutOfRangeException("Arrow angle must be greater than or equal to 1 and be smaller than or equal to 359");
                _ArrowAngle = value;
                Owner.Invalidate();
            }
        }

        private byte _ArrowLength;

        [Description("This property specifies the shape arrow length")]
        public byte ArrowLength
        {
            get
            {
                return _ArrowLength;
            }
            set
            {
                // A byte cannot be negative, so only 0 is rejected and 1 through 255 is accepted.
                if (value < 1)
                    throw new ArgumentOutOfRangeException("Arrow length must be greater than or equal to 1");
                _ArrowLength = value;
                Owner.Invalidate();
            }
        }

        private byte _ArrowOffset=0;
        [Description("This property specifies the shape arrow offset")]
        public byte ArrowOffset
        {
            get
            {
                return _ArrowOffset;
            }
            set
            {
                // For a byte the first test is never true, so 0 through 80 is accepted and only
                // values above 80 throw.
                if (value < 0 || value > 80)
                    throw new ArgumentOutOfRangeException("Arrow offset must be greater than or equal to 1 and be smaller than or equal 80");
                _ArrowOffset = value;
                Owner.Invalidate();
            }
        }

        private MyArrowStyle _ArrowStyle;

        [Description("This property specifies the shape arrow style")]
        public MyArrowStyle ArrowStyle
        {
            get
            {
                return _ArrowStyle;
            }
            set
            {
                // Any enum value is stored without a check; Draw ignores values its switch does
                // not list.
                _ArrowStyle = value;
                Owner.Invalidate();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Copies the base state first, then the arrow fields; assigning a shape to itself skips
        /// the copy. If aShape is not a MyLine, the as-cast yields null and the first property read
        /// throws NullReferenceException.
        /// </summary>
        public override void Assign(MyShape aShape)
        {
            base.Assign(aShape);
            if (this != aShape)
            {
                _ArrowAngle = (aShape as MyLine).ArrowAngle;
                _ArrowLength = (aShape as MyLine).ArrowLength;
                _ArrowOffset = (aShape as MyLine).ArrowOffset;
                _ArrowStyle = (aShape as MyLine).ArrowStyle;
            }
        }

        /// <summary>
        /// Previews a move by drawing every segment, shifted by the drag offset, directly on the
        /// device context. Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public override void Dragging(IntPtr hdc, Point fromPt, Point toPt)
        {
            int dx = 0;
            int dy = 0;
            GetDxDy(fromPt, toPt, ref dx, ref dy);
            for (int i = 0; i < GetPointsCount() - 1; i++)
            {
                MoveToEx(hdc, Convert.ToInt32(GetPointInZoom(i).X + dx), Convert.ToInt32(GetPointInZoom(i).Y + dy), 0);
                LineTo(hdc, Convert.ToInt32(GetPointInZoom(i + 1).X + dx), Convert.ToInt32(GetPointInZoom(i + 1).Y + dy));
            }
        }

        public override void Draw(Graphics grp)
        {

            // The pen is cloned so the alpha change does not alter the shape's shared Pen; the
            // clone is disposed at the end.
            Pen myPen = (Pen)Pen.Clone();
            myPen.Color = System.Drawing.Color.FromArgb(_Alpha, myPen.Color);
            for (int i = 0; i < GetPointsCount() - 1; i++)
                grp.DrawLine(myPen, GetPointInZoom(i), GetPointInZoom(i + 1));
            // Arrowheads use only points 0 and 1, whatever the point count. DrawTriangle puts the
            // tip at its first argument, so Right draws the head at point 0, Left at point 1, and
            // Double at both.
            switch (_ArrowStyle)
            {
                case MyArrowStyle.Double:
                    DrawTriangle(grp, GetPointInZoom(0), GetPointInZoom(1), myPen);
                    DrawTriangle(grp, GetPointInZoom(1), GetPointInZoom(0), myPen);
                    break;
                case MyArrowStyle.Right:
                    DrawTriangle(grp, GetPointInZoom(0), GetPointInZoom(1), myPen);
                    break;
                case MyArrowStyle.None:
                    break;
                case MyArrowStyle.Left:
                    DrawTriangle(grp, GetPointInZoom(1), GetPointInZoom(0), myPen);
                    break;
            }
            DrawInfo(grp);
            myPen.Dispose();
        }

        /// <summary>
        /// Handles appear only when the owner's HotShow is on: one square per point and a diamond
        /// at the zoomed TextOutPoint.
        /// </summary>
        public override void DrawHot(Graphics grp)
        {
            if (Owner.HotShow)
            {
                for (int i = 0; i < GetPointsCount(); i++)
                {
                    Owner.DrawSquare(grp, this, GetPointInZoom(i));
                }
                Owner.DrawDiamond(grp, this, ZoomedValuePt(TextOutPoint), false);
            }
        }

        /// <summary>
        /// Rubber-band preview while the line is placed: a straight segment from the press point to
        /// the current mouse point.
        /// </summary>
        public override void Drawing(IntPtr hdc, Point fromPt, Point toPt)
        {
            MoveToEx(hdc, fromPt.X, fromPt.Y, 0);
            LineTo(hdc, toPt.X, toPt.Y);
        }

        public override Cursor GetMouseCursor(int x, int y)
        {
            return base.GetMouseCursor(x, y);
        }

        /// <summary>
        /// Only a MyRuleLine gets text, its length from GetLengthByUnit between the rounded points
        /// 0 and 1; any other line returns null.
        /// </summary>
        public override string GetInfo(Graphics grp)
        {
            string result = null;
            if (this is MyRuleLine)
                result = GetLengthByUnit(grp, Point.Round((GetPointInZoom(0))), Point.Round(GetPointInZoom(1)));
            return result;
        }

        /// <summary>
        /// Tests every segment and stays true once any segment hits. There is no early exit, so the
        /// cost grows with the point count.
        /// </summary>
        public override bool IsClickedMe(Point aPoint)
        {
            bool result = false;
            Point pt1 = new Point(0, 0);
            Point pt2 = new Point(0, 0);
            for (int i = 0; i < GetPointsCount() - 1; i++)
            {
                pt1 = Point.Round(GetPointInZoom(i));
                pt2 = Point.Round(GetPointInZoom(i + 1));
                Rectangle r;
                // A vertical segment gets a 16-pixel-wide box starting 8 pixels left of its X; a
                // horizontal one gets a 16-pixel-tall box starting 8 above its Y.
                // Rectangle.Contains excludes the right and bottom edges.
                if (pt1.X == pt2.X)
                {
                    r = new Rectangle(Math.Min(pt1.X, pt2.X) - 8, Math.Min(pt1.Y, pt2.Y), 16, Math.Abs(pt2.Y - pt1.Y));
                    if (r.Contains(aPoint))
                        result = true;
                }
                else if (pt1.Y == pt2.Y)
                {
                    r = new Rectangle(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y) - 8, Math.Abs(pt2.X - pt1.X), 16);
                    if (r.Contains(aPoint))
                        result = true;
                }
                else
                {
                    // A slanted segment first needs the click inside its exact bounding box, with
                    // no 8-pixel margin. The click must then lie within 8 pixels of the line,
                    // measured along Y for shallow segments or along X for steep ones. For pt1
                    // (0,0), pt2 (100,50) and a click at (40,25), the line is at y 20 and 12 <= 25
                    // <= 28, so it hits.
                    r = new Rectangle(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y), Math.Abs(pt2.X - pt1.X), Math.Abs(pt2.Y - pt1.Y));
                    if (r.Contains(aPoint))
                    {
                        if (Math.Abs(pt2.X - pt1.X) > Math.Abs(pt2.Y - pt1.Y))
                        {
                            if ((aPoint.Y <= (float)(pt2.Y - pt1.Y) / (pt2.X - pt1.X) * (aPoint.X - pt1.X) + pt1.Y + 8) &&
                                ((aPoint.Y >= ((float)(pt2.Y - pt1.Y) / (pt2.X - pt1.X) * (aPoint.X - pt1.X) + pt1.Y - 8))))
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            if ((aPoint.X <= (float)(pt2.X - pt1.X) / (pt2.Y - pt1.Y) * (aPoint.Y - pt1.Y) + pt1.X + 8) &&
                                ((aPoint.X >= ((float)(pt2.X - pt1.X) / (pt2.Y - pt1.Y) * (aPoint.Y - pt1.Y) + pt1.X - 8))))
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same band test as IsClickedMe but stops at the first segment hit and reports
        /// the index of that segment's later point, so a hit between points 2 and 3 returns 3.
        /// beforeWhichPointId is -1 when nothing is hit, including when fewer than two points
        /// exist.
        /// </summary>
        public bool IsClickedMeBeforeWhichPoint(ref int beforeWhichPointId, Point aPoint)
        {
            bool bResult = false;
            beforeWhichPointId = -1;
            for (int i = 0; i < GetPointsCount() - 1; i++)
            {
                Point pt1 = Point.Round(GetPointInZoom(i));
                Point pt2 = Point.Round(GetPointInZoom(i + 1));
                beforeWhichPointId = i + 1;
                Rectangle r;
                if (pt1.X == pt2.X)
                {
                    r = new Rectangle(Math.Min(pt1.X, pt2.X) - 8, Math.Min(pt1.Y, pt2.Y), 16, Math.Abs(pt2.Y - pt1.Y));
                    if (r.Contains(aPoint)) { bResult = true; break; }
                }
                else if (pt1.Y == pt2.Y)
                {
                    r = new Rectangle(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y) - 8, Math.Abs(pt2.X - pt1.X), 16);
                    if (r.Contains(aPoint)) { bResult = true; break; }
                }
                else
                {
                    r = new Rectangle(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y), Math.Abs(pt2.X - pt1.X), Math.Abs(pt2.Y - pt1.Y));
                    if (r.Contains(aPoint))
                    {
                        if (Math.Abs(pt2.X - pt1.X) > Math.Abs(pt2.Y - pt1.Y))
                        {
                            if ((aPoint.Y <= (double)(pt2.Y - pt1.Y) / (pt2.X - pt1.X) * (aPoint.X - pt1.X) + pt1.Y + 8) &&
                                ((aPoint.Y >= ((double)(pt2.Y - pt1.Y) / (pt2.X - pt1.X) * (aPoint.X - pt1.X) + pt1.Y - 8))))
                            {
                                bResult = true;
                                break;
                            }
                        }
                        else
                        {
                            if ((aPoint.X <= (float)(pt2.X - pt1.X) / (pt2.Y - pt1.Y) * (aPoint.Y - pt1.Y) + pt1.X + 8) &&
                                ((aPoint.X >= ((float)(pt2.X - pt1.X) / (pt2.Y - pt1.Y) * (aPoint.Y - pt1.Y) + pt1.X - 8))))
                            {
                                bResult = true;
                                break;
                            }
                        }
                    }
                }
            }
            if (!bResult) beforeWhichPointId = -1;
            return bResult;
        }

        public override bool IsDrawingFinished(MouseButtons mb, Point msMovePt)
        {
            // Drawing ends when exactly two points exist, regardless of button or mouse position.
            return this.GetPointsCount() == 2;
        }

        /// <summary>
        /// Each point has a hot square of side 2 * HotSize centered on it; with HotSize 4, a point
        /// at (50,50) covers 46 through 53 on each axis. The loop does not stop early, so where
        /// squares overlap the highest index wins. The result is also stored in SelectedHotId.
        /// </summary>
        public override int InWhichHot(Point aPoint)
        {
            SelectedHotId = -1;
            for (int i = 0; i < GetPointsCount(); i++)
            {
                Rectangle r = new Rectangle(Convert.ToInt32(GetPointInZoom(i).X - Owner.HotSize), Convert.ToInt32(GetPointInZoom(i).Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
                if (r.Contains(aPoint))
                    SelectedHotId = i;
            }
            return SelectedHotId;
        }

        /// <summary>
        /// Moves only the point picked by the last InWhichHot call, by the drag delta: oPoint
        /// (10,10) and dPoint (15,7) shift it by (5,-3). CenterPoint is then recomputed from the
        /// moved points.
        /// </summary>
        public override void SizeChangeValue(PointF oPoint, PointF dPoint)
        {
            base.SizeChangeValue(oPoint, dPoint);
            float oX;
            float oY;
            oX = dPoint.X - oPoint.X;
            oY = dPoint.Y - oPoint.Y;
            this.PointAddXY(SelectedHotId, oX, oY);
            CenterPoint = ComputeCenterPoint();
        }

        /// <summary>
        /// Previews resizing by drawing from the selected point, shifted by the drag offset, to
        /// each neighbour, which stays put. An end point has only one neighbour and so gets one
        /// segment.
        /// </summary>
        public override void Sizing(IntPtr hdc, Point fromPt, Point toPt)
        {
            int dx = 0;
            int dy = 0;
            GetDxDy(fromPt, toPt, ref dx, ref dy);
            if (SelectedHotId - 1 >= 0)
            {
                MoveToEx(hdc, Convert.ToInt32(GetPointInZoom(SelectedHotId).X + dx), Convert.ToInt32(GetPointInZoom(SelectedHotId).Y + dy), 0);
                LineTo(hdc, Convert.ToInt32(GetPointInZoom(SelectedHotId - 1).X), Convert.ToInt32(GetPointInZoom(SelectedHotId - 1).Y));
            }
            if (SelectedHotId + 1 < GetPointsCount())
            {
                MoveToEx(hdc, Convert.ToInt32(GetPointInZoom(SelectedHotId).X + dx), Convert.ToInt32(GetPointInZoom(SelectedHotId).Y + dy), 0);
                LineTo(hdc, Convert.ToInt32(GetPointInZoom(SelectedHotId + 1).X), Convert.ToInt32(GetPointInZoom(SelectedHotId + 1).Y));
            }
        }

        /// <summary>
        /// Rotates every zoomed point about centerPt by angle and joins each rotated point to the
        /// previous one, previewing the whole rotated line.
        /// </summary>
        public override void Rotating(IntPtr hdc, PointF centerPt, float angle)
        {
            Point[] rotatedPoints = new Point[0];
            rotatedPoints = (Point[])Redim(rotatedPoints, GetPointsCount());
            for (int i = 0; i < GetPointsCount(); i++)
            {
                rotatedPoints[i] = Point.Round(RotateAPoint(GetPointInZoom(i), centerPt, angle));
                if (i >= 1)
                {
                    MoveToEx(hdc, rotatedPoints[i].X, rotatedPoints[i].Y, 0);
                    LineTo(hdc, rotatedPoints[i - 1].X, rotatedPoints[i - 1].Y);
                }
            }
            rotatedPoints = (Point[])Redim(rotatedPoints, 0);
        }

        /// <summary>
        /// Reads the arrow fields after the base data in the fixed order Int32 angle, then one byte
        /// each for length, offset and style, seven bytes in all. Loaded values bypass the property
        /// checks.
        /// </summary>
        public override void LoadFromOldStream(Stream fileStream, string encoding)
        {
            base.LoadFromOldStream(fileStream, encoding);
            BinaryReader aReader = new BinaryReader(fileStream);
            _ArrowAngle = aReader.ReadInt32();
            _ArrowLength = aReader.ReadByte();
            _ArrowOffset = aReader.ReadByte();
            _ArrowStyle = (MyArrowStyle)aReader.ReadByte();
        }

        /// <summary>
        /// Scans the child nodes by name, so element order does not matter and a missing element
        /// leaves its field unchanged. Text that does not parse throws; for example, "300"
        /// overflows a byte field. ArrowStyle is read as its numeric byte value.
        /// </summary>
        public override void LoadFromDoc(XmlNode shape)
        {
            base.LoadFromDoc(shape);
            XmlNodeList paras = shape.ChildNodes;
            for (int i = 0; i < paras.Count; i++)
            {
                if (paras.Item(i).Name == "ArrowAngle")
                {
                    _ArrowAngle = Convert.ToInt32(paras.Item(i).InnerText);
                }
                if (paras.Item(i).Name == "ArrowLength")
                {
                    _ArrowLength = Convert.ToByte(paras.Item(i).InnerText);
                }
                if (paras.Item(i).Name == "ArrowOffset")
                {
                    _ArrowOffset = Convert.ToByte(paras.Item(i).InnerText);
                }
                if (paras.Item(i).Name == "ArrowStyle")
                {
                    _ArrowStyle = (MyArrowStyle)Convert.ToByte(paras.Item(i).InnerText);
                }
            }
        }

        public override void LoadFromStream(Stream fileStream)
        {
            base.LoadFromStream(fileStream);
            // The reader is not disposed because disposing a BinaryReader closes the stream, which
            // MyWaveLine keeps reading after this returns.
            BinaryReader aReader = new BinaryReader(fileStream);
            _ArrowAngle = aReader.ReadInt32();
            _ArrowLength = aReader.ReadByte();
            _ArrowOffset = aReader.ReadByte();
            _ArrowStyle = (MyArrowStyle)aReader.ReadByte();
        }

        /// <summary>
        /// Appends the four arrow elements after the base's. ArrowStyle is written as its byte
        /// number, which LoadFromDoc casts back.
        /// </summary>
        public override void SaveToDoc(XmlDocument document, XmlElement shape)
        {
            base.SaveToDoc(document, shape);
            XmlElement arrowAngleElement = document.CreateElement("ArrowAngle");
            arrowAngleElement.InnerText = this.ArrowAngle.ToString();
            shape.AppendChild(arrowAngleElement);
            XmlElement arrowLengthElement = document.CreateElement("ArrowLength");
            arrowLengthElement.InnerText = this.ArrowLength.ToString();
            shape.AppendChild(arrowLengthElement);
            XmlElement arrowOffsetElement = document.CreateElement("ArrowOffset");
            arrowOffsetElement.InnerText = this.ArrowOffset.ToString();
            shape.AppendChild(arrowOffsetElement);
            XmlElement arrowStyleElement = document.CreateElement("ArrowStyle");
            arrowStyleElement.InnerText = Convert.ToByte(this.ArrowStyle).ToString();
            shape.AppendChild(arrowStyleElement);
        }

        /// <summary>
        /// Writes the seven-byte layout the stream loaders read: a 4-byte int angle, then one byte
        /// each for length, offset and style. Flush pushes the bytes into fileStream without
        /// closing it, so MyWaveLine can keep writing.
        /// </summary>
        public override void SaveToStream(Stream fileStream)
        {
            base.SaveToStream(fileStream);

            BinaryWriter aWriter = new BinaryWriter(fileStream);

            aWriter.Write(this.ArrowAngle);
            aWriter.Write(this.ArrowLength);
            aWriter.Write(this.ArrowOffset);
            aWriter.Write(Convert.ToByte(this.ArrowStyle));
            
            aWriter.Flush();
        }

        public override void SaveToVclStream(Stream fileStream)
        {
            base.SaveToVclStream(fileStream);
            BinaryWriter aWriter = new BinaryWriter(fileStream);
            aWriter.Write(this.ArrowAngle);
            aWriter.Write(this.ArrowLength);
            aWriter.Write(this.ArrowOffset);
            aWriter.Write(Convert.ToByte(this.ArrowStyle));
            aWriter.Flush();
        }

        /// <summary>
        /// Pair of points returned by the geometry helpers: the two arrow base corners from
        /// GetTriangle, or two equal copies of the shifted point from SplitLine.
        /// </summary>
        struct TwoPoint
        {
            public PointF m;
            public PointF n;
        }

        /// <summary>
        /// Returns the two base corners of an arrowhead whose tip is at a. Each corner lies l from
        /// a, turned angle radians to either side of the direction toward b, so angle is the
        /// half-opening. For a (0,0), b (0,100), a 30-degree angle and l 20, u is -30 degrees and
        /// the corners are (-10, 17.32) and (10, 17.32).
        /// </summary>
        private TwoPoint GetTriangle(PointF a, PointF b, float angle, int l)
        {
            TwoPoint Temp;
            PointF Temp1 = new PointF(0, 0);
            PointF Temp2 = new PointF(0, 0);

            float g = angle;
            float u;
            // u is the line's angle from the Y axis minus angle, and a horizontal line is 90
            // degrees from that axis. The sign branches below point both corners toward b.
            if (a.Y == b.Y)
                u = Convert.ToSingle(Math.PI / 2 - g);
            else
            {
                try
                {
                    u = Convert.ToSingle(Math.Abs(Math.Atan((double)(a.X - b.X) / (a.Y - b.Y))) - g);
                }
                catch
                {
                    u = Convert.ToSingle(System.Math.PI / 2 - g);
                }
            }

            if (a.X > b.X)
            {
                Temp1.X = Convert.ToSingle(a.X - System.Math.Sin((double)u) * l);
                Temp2.X = Convert.ToSingle(a.X - System.Math.Sin((double)(u + 2 * g)) * l);
            }
            else
            {
                Temp1.X = Convert.ToSingle(a.X + System.Math.Sin((double)u) * l);
                Temp2.X = Convert.ToSingle(a.X + System.Math.Sin((double)(u + 2 * g)) * l);
            }

            if (a.Y > b.Y)
            {
                Temp1.Y = Convert.ToSingle(a.Y - Math.Cos((double)u) * l);
                Temp2.Y = Convert.ToSingle(a.Y - Math.Cos((double)(u + 2 * g)) * l);
            }

            else
            {
                Temp1.Y = Convert.ToSingle(a.Y + Math.Cos((double)u) * l);
                Temp2.Y = Convert.ToSingle(a.Y + Math.Cos((double)(u + 2 * g)) * l);
            }
            Temp.m = Temp1;
            Temp.n = Temp2;
            return Temp;
        }

        /// <summary>
        /// Returns the point space units from a along the line toward b, stored in both m and n;
        /// with g fixed at 0, both offsets are equal. For a (0,0), b (30,40) and space 5, u is
        /// atan(0.75) and the point is (3,4).
        /// </summary>
        private TwoPoint SplitLine(PointF a, PointF b, int space) //箭咀的中心位置坐標
        {
            TwoPoint Temp;
            PointF Temp1 = new PointF(0, 0);
            PointF Temp2 = new PointF(0, 0);
            float g, u;
            int l = space;
            g = 0;
            if (a.Y == b.Y)
                u = Convert.ToSingle(Math.PI / 2 - g);
            else
            {
                try
                {
                    u = Convert.ToSingle(Math.Abs(Math.Atan((double)(a.X - b.X) / (a.Y - b.Y))) - g);
                }
                catch
                {
               
                    u = Convert.ToSingle(System.Math.PI / 2 - g);
                }
            }

            if (a.X > b.X)
            {
                Temp1.X = Convert.ToSingle(a.X - System.Math.Sin((double)u) * l);
                Temp2.X = Convert.ToSingle(a.X - System.Math.Sin((double)(u + 2 * g)) * l);
            }
            else
            {
                Temp1.X = Convert.ToSingle(a.X + System.Math.Sin((double)u) * l);
                Temp2.X = Convert.ToSingle(a.X + System.Math.Sin((double)(u + 2 * g)) * l);
            }

            if (a.Y > b.Y)
            {
                Temp1.Y = Convert.ToSingle(a.Y - Math.Cos((double)u) * l);
                Temp2.Y = Convert.ToSingle(a.Y - Math.Cos((double)(u + 2 * g)) * l);
            }

            else
            {
                Temp1.Y = Convert.ToSingle(a.Y + Math.Cos((double)u) * l);
                Temp2.Y = Convert.ToSingle(a.Y + Math.Cos((double)(u + 2 * g)) * l);
            }

            Temp.m = Temp1;
            Temp.n = Temp2;

            return Temp;
        }

        /// <summary>
        /// Pulls the tip ArrowOffset pixels toward b, a distance not scaled by zoom. It then fills
        /// the triangle with a solid brush in the pen's color, alpha included, and outlines it with
        /// the pen so the edge matches the line width.
        /// </summary>
        protected void DrawTriangle(Graphics grp, PointF a, PointF b, Pen DrawPen)
        {
            PointF[] tr = new PointF[3];
            TwoPoint pt;
            a = SplitLine(a, b, this._ArrowOffset).m;
            // ArrowAngle goes to radians. Convert.ToInt32 rounds the zoomed length, so length 100
            // at zoom 3 gives 300.
            pt = GetTriangle(a, b, Convert.ToSingle(ArrowAngle * Math.PI / 180), Convert.ToInt32(_ArrowLength * Owner.Zoom));
            tr[0] = a;
            tr[1] = pt.m;
            tr[2] = pt.n;
            System.Drawing.Brush myBrush = new SolidBrush(DrawPen.Color);
            grp.FillPolygon(myBrush, tr);
            myBrush.Dispose();
                grp.DrawPolygon(DrawPen, tr);
        }
    }
}
