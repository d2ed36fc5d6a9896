/*
 * Defines a small square marker shape built around a clicked point and drawn as an X across its
 * diagonals. Its byte Size sets the square's side before zoom and is stored as one byte after the
 * base shape's data in the XML and both binary layouts. MyLineLinkLine derives from it and draws
 * the marker as a filled circle. It also exposes the square's centre as its single link point.
 * After placement, it asks the owner whether that centre lies on a link line, splits the line
 * there and rebuilds its corners around the point.
 */
using System;
using System.IO;
using System.Drawing;

namespace Pelvivel.UltraGraphics
{
    public class MyLinkPoint : MyRectangle
    {
        [System.ComponentModel.DefaultValue((byte)8)]
        [System.ComponentModel.Description("This property specifies the link point size")]
        public byte Size
        {
            get { return _Size; }
            // Zero throws, so values set through this property stay within 1 to 255. The load
            // methods write _Size directly and skip this check and the repaint.
            set { if (value < 1) throw new System.ArgumentOutOfRangeException("Arrow length must be greater than or equal to 1"); _Size = value; Owner.Invalidate(); }
        }
        private byte _Size = 8;

        public MyLinkPoint(MyCAD AOwner)
            : base(AOwner)
        {
            
        }
        
        public override void Dispose()
        {
            base.Dispose();
        }

        //Adding By Mouse
        public override void AddPointByMouse(Point aPoint)
        {
            Point pt = new Point(0, 0);
            // Only the first call builds the square; later calls find four points and add nothing.
            if(GetPointsCount() == 0)
            {
                // The corners run top-left, top-right, bottom-right, bottom-left around aPoint.
                // For example, Size 8 at Zoom 1 clicked at (100, 50) gives (96, 46), (104, 46),
                // (104, 54) and (96, 54). Convert.ToInt32 rounds halves to even.
                pt.X = System.Convert.ToInt32(aPoint.X - Size * Owner.Zoom / 2);
                pt.Y = System.Convert.ToInt32(aPoint.Y - Size * Owner.Zoom / 2);
                AddPoint(pt);
                pt.X = System.Convert.ToInt32(aPoint.X + Size * Owner.Zoom / 2);
                pt.Y = System.Convert.ToInt32(aPoint.Y - Size * Owner.Zoom / 2);
                AddPoint(pt);
                pt.X = System.Convert.ToInt32(aPoint.X + Size * Owner.Zoom / 2);
                pt.Y = System.Convert.ToInt32(aPoint.Y + Size * Owner.Zoom / 2);
                AddPoint(pt);
                pt.X = System.Convert.ToInt32(aPoint.X - Size * Owner.Zoom / 2);
                pt.Y = System.Convert.ToInt32(aPoint.Y + Size * Owner.Zoom / 2);
                AddPoint(pt);
            }
        }
        
        //Drawing
        public override void Drawing(IntPtr hdc, Point fromPt, Point toPt)
        {
            // The preview circle's box starts at fromPt and is _Size wide and high; toPt plays no
            // part.
            MyShape.Ellipse(hdc, fromPt.X, fromPt.Y, fromPt.X + _Size, fromPt.Y + _Size);
        }

        public override void Draw(Graphics grp)
        {
            // The diagonals from corner 0 to 2 and from corner 1 to 3 form the X.
            grp.DrawLine(this.Pen, this.GetPointInZoom(0), this.GetPointInZoom(2));
            grp.DrawLine(this.Pen, this.GetPointInZoom(1), this.GetPointInZoom(3));
        }
        
        //Hot
        public override int InWhichHot(Point aPoint)
        {
            // Returns -1 for every point, whatever its position.
            return -1;
        }

        //Save & Load
        public override void SaveToDoc(System.Xml.XmlDocument document, System.Xml.XmlElement shape)
        {
            base.SaveToDoc(document, shape);
            System.Xml.XmlElement Size = document.CreateElement("Size");
            Size.InnerText = this.Size.ToString();
            shape.AppendChild(Size);
        }

        public override void SaveToStream(Stream fileStream)
        {
            base.SaveToStream(fileStream);
            BinaryWriter bw = new BinaryWriter(fileStream);
            byte Size = this.Size;
            // One byte after the base data, which LoadFromStream reads back with ReadByte.
            bw.Write(Size);
            bw.Flush();
        }

        public override void SaveToVclStream(Stream fileStream)
        {
            base.SaveToVclStream(fileStream);
            BinaryWriter bw = new BinaryWriter(fileStream);
            byte Size = this.Size;
            bw.Write(Size);
            bw.Flush();
        }

        public override void LoadFromDoc(System.Xml.XmlNode shape)
        {
            base.LoadFromDoc(shape);
            System.Xml.XmlNodeList shapeChild = shape.ChildNodes;
            for (int i = 0; i < shapeChild.Count; i++)
            {
                if (shapeChild.Item(i).Name == "Size")
                {
                    // Convert.ToByte throws on text that is not a number or lies outside 0 to 255.
                    _Size = System.Convert.ToByte(shapeChild.Item(i).InnerText);
                }
            }
        }

        public override void LoadFromStream(Stream fileStream)
        {
            base.LoadFromStream(fileStream);
            BinaryReader br = new BinaryReader(fileStream);
            this._Size = br.ReadByte();
        }

        public override void LoadFromOldStream(Stream fileStream, string encoding)
        {
            base.LoadFromOldStream(fileStream, encoding);
            BinaryReader br = new BinaryReader(fileStream);
            this._Size = br.ReadByte();
        }
    }

    public class MyLineLinkLine : MyLinkPoint
    {
        public MyLineLinkLine(MyCAD AOwner)
            : base(AOwner)
        {
            
        }
        
        public override void Dispose()
        {
            base.Dispose();
        }

        //Drawing
        public override void Draw(Graphics grp)
        {
            Brush br = new SolidBrush(this.Pen.Color);
            // The circle's box starts at zoomed corner 0 and is Size by Size. It is filled with
            // the pen colour and then outlined with the pen.
            grp.FillEllipse(br, this.GetPointInZoom(0).X, this.GetPointInZoom(0).Y, this.Size, this.Size);
            br.Dispose();
            grp.DrawEllipse(this.Pen, this.GetPointInZoom(0).X, this.GetPointInZoom(0).Y, this.Size, this.Size);
        }
        
        //Adding By Mouse
        public override void AddPointByMouse(Point aPoint)
        {
            base.AddPointByMouse(aPoint);
            // After the base call the square has four corners. The single link point is set to its
            // centre, and it is set again to the same centre on any later click.
            if (GetPointsCount() == 4)
            {
                LinkPoints = (PointF[])MyShape.Redim(LinkPoints, 1);
                LinkPoints[0] = GetCenterPoint();
            }
        }

        public override void DrawHot(Graphics grp)
        {
            Brush br = new SolidBrush(this.Owner.HotColor);
            // Same circle as Draw, but filled with the owner's HotColor and outlined in black.
            grp.FillEllipse(br, this.GetPointInZoom(0).X, this.GetPointInZoom(0).Y, this.Size, this.Size);
            br.Dispose();
            grp.DrawEllipse(Pens.Black, this.GetPointInZoom(0).X, this.GetPointInZoom(0).Y, this.Size, this.Size);
        }
        
        //Drawed
        public override void Drawed(Point fromP, Point toP)
        {
            PointF pt;
            int pointIndex; MyLinkLine aLine = null;
            pt = GetCenterPoint();
            // pt and aLine are passed by reference, and the returned index is above -1 only when a
            // line was found at the point.
            pointIndex = Owner.IsBreakLineByAPoint(ref pt, ref aLine, null);
            if (pointIndex > -1)
            {
                Owner.BreakLineByAPoint(pt, aLine, pointIndex, this);
                // Points are cleared first because AddPointByMouse builds the square only when the
                // shape has no points. The square is then rebuilt around pt, and the override
                // resets the link point to the new centre.
                ThePoints = (PointF[])MyShape.Redim(ThePoints, 0);
                AddPointByMouse(Point.Round(ZoomedValuePt(pt)));
            }
        }
    }
}
