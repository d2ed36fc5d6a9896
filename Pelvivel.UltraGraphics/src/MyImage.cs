/*
 * Places a bitmap on the canvas as a four-corner shape that can be rotated. When a bitmap is set,
 * the picture is stretched into the shape's un-rotated box and drawn at the shape's angle and
 * opacity; otherwise a gray box with both diagonals is drawn. Property setters store the value and
 * call Owner.Invalidate to repaint, while Assign and the load methods write fields directly and do
 * not. Each save method appends its own fields after the base shape's data, and each load method
 * must read them back in exactly the order written. In the binary layouts the bitmap bytes go
 * through the owner's WriteBitmap, WriteBitmapVcl and ReadBitmap helpers.
 */
using System;
using System.IO;
using System.Drawing;

namespace Pelvivel.UltraGraphics
{
    public class MyImage : MyRectangle
    {
        [System.ComponentModel.Description("This property specifies the bitmap")]
        public Bitmap Bitmap
        {
            get { return _Bitmap; }
            // Replacing the bitmap leaves the corner points unchanged; only setting OriginSize to
            // true resizes the shape to the bitmap's pixel size.
            set { _Bitmap = value; Owner.Invalidate(); }
        }

        /// <summary>
        /// Clears the field directly, so unlike the setter it requests no repaint.
        /// </summary>
        public void ResetBitmapp() { _Bitmap = null; }
        /// <summary>
        /// By the component-model ShouldSerialize naming convention, designer serialization
        /// persists Bitmap only while one is set.
        /// </summary>
        public bool ShouldSerializeBitmap() { return _Bitmap != null; }
        
        private Bitmap _Bitmap = null;

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("This property confirm whether show border or not")]
        public bool Border
        {
            get { return this._Border; }
            set { this._Border = value; Owner.Invalidate(); }
        }
        private bool _Border = false;

        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Description("This property specifies the brightness value")]
        public int Brightness
        {
            get { return _Brightness; }
            // Zero is accepted and is the default. A negative value throws before the field
            // changes, so no repaint is requested.
            set { if (value < 0) throw new System.ArgumentOutOfRangeException("Brightness value must be greater than or equal to 0"); _Brightness = value; Owner.Invalidate(); }
        }
        private int _Brightness = 0;

        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Description("This property specifies the contrast value")]
        public int Contrast
        {
            get { return _Contrast; }
            // Same rule as Brightness: negative throws, zero and above is stored and repainted.
            set { if (value < 0) throw new System.ArgumentOutOfRangeException("Contrast value must be greater than or equal to 0"); _Contrast = value; Owner.Invalidate(); }
        }
        private int _Contrast = 0;

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("This property confirm whether show gray scale or not")]
        public bool GrayScale
        {
            get { return _GrayScale; }
            set { _GrayScale = value; Owner.Invalidate(); }
        }
        private bool _GrayScale = false;

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("This property confirm whether show origin size")]
        public bool OriginSize
        {
            get { return _OriginSize; }
            // Setting false only stores the flag; the corners keep whatever size they have.
            set { _OriginSize = value;
            if (_OriginSize && _Bitmap != null)
            {
                // The corners are un-rotated about the centre so the bitmap's pixel size can be
                // applied along the axes. Corner 0 stays fixed, then the shape is rotated back by
                // Angle. With no bitmap the corners are left as they are.
                for (int i = 0; i < GetPointsCount(); i++) ThePoints[i] = RotateAPoint(ThePoints[i], GetCenterPoint(), -1f * this.Angle);
                // With a 200x100 bitmap and un-rotated corner 0 at (10, 20), corners 1, 2 and 3
                // become (210, 20), (210, 120) and (10, 120).
                ThePoints[1].X = ThePoints[0].X + _Bitmap.Width; ThePoints[1].Y = ThePoints[0].Y;
                ThePoints[2].X = ThePoints[0].X + _Bitmap.Width; ThePoints[2].Y = ThePoints[0].Y + _Bitmap.Height;
                ThePoints[3].X = ThePoints[0].X; ThePoints[3].Y = ThePoints[0].Y + _Bitmap.Height;
                for (int i = 0; i < GetPointsCount(); i++) ThePoints[i] = RotateAPoint(ThePoints[i], GetCenterPoint(), this.Angle);
            }
            Owner.Invalidate();
            }
        }
        private bool _OriginSize = false;

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("This property confirm whether show transparent or not")]
        public bool Transparent
        {
            get { return _Transparent; }
            set { _Transparent = value; Owner.Invalidate(); }
        }
        private bool _Transparent = false;
        
        public MyImage(MyCAD AOwner)
            : base(AOwner)
        {
            // The constructor body runs after the field initializer, so every new image starts
            // with Transparent set to true.
            _Transparent = true;
        }
        
        public override void Dispose()
        {
            base.Dispose();
        }

        //Assign
        public override void Assign(MyShape aShape)
        {
            base.Assign(aShape);
            // Image fields are copied only when aShape's ToString() returns this exact type name;
            // any other shape gets base.Assign alone. The Bitmap reference is shared, so both
            // shapes then hold the same Bitmap object.
            if (aShape.ToString() == "Pelvivel.UltraGraphics.MyImage")
            {
                _Bitmap = (aShape as MyImage).Bitmap;
                _Border = (aShape as MyImage).Border;
                _Brightness = (aShape as MyImage).Brightness;
                _Contrast = (aShape as MyImage).Contrast;
                _GrayScale = (aShape as MyImage).GrayScale;
                _Transparent = (aShape as MyImage).Transparent;
            }
        }
        
        //Draw
        public override void Draw(Graphics grp)
        {
            Point[] points = new Point[0];
            int i; Bitmap aImage = null;
            points = (Point[])MyShape.Redim(points, this.GetPointsCount());
            // Corners are taken in zoomed coordinates and rounded to whole pixels; both branches
            // below draw from these points.
            for(i = 0; i < this.GetPointsCount(); i++) points[i] = Point.Round(this.GetPointInZoom(i));
            // With no bitmap, a gray outline plus both diagonals marks where the image would go.
            if (_Bitmap == null)
            {
                Pen pen = new Pen(Color.Gray, 1);
                grp.DrawLine(pen, points[0], points[1]);
                grp.DrawLine(pen, points[1], points[2]);
                grp.DrawLine(pen, points[2], points[3]);
                grp.DrawLine(pen, points[3], points[0]);
                grp.DrawLine(pen, points[0], points[2]);
                grp.DrawLine(pen, points[1], points[3]);
                pen.Dispose();
            }
            else
            {
                // Corner 0 is kept before un-rotating. After the graphics is translated and
                // rotated, it becomes the point where the picture's top-left lands.
                Point ptTranslate = points[0];
                for (i = 0; i < points.Length; i++)
                {
                    points[i] = Point.Round(RotateAPoint(points[i], GetCenterPointInZoom(), -1f * this.Angle));
                }
                // Width is corner 0 to 1 and height is corner 1 to 2 in the un-rotated frame. The
                // rectangle starts at the origin because the transform supplies the position.
                Rectangle r = new Rectangle(0, 0, points[1].X - points[0].X, points[2].Y - points[1].Y);
                // The caller's transform is cloned here and restored afterwards. Without that,
                // every later drawing on grp would stay translated and rotated.
                System.Drawing.Drawing2D.Matrix transform = grp.Transform.Clone();
                grp.TranslateTransform(ptTranslate.X, ptTranslate.Y);
                // Angle is in radians and RotateTransform takes degrees, so Angle π/2 becomes 90.
                grp.RotateTransform(System.Convert.ToSingle((this.Angle * 180 / Math.PI)));
                grp.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                // The colour matrix scales only the alpha channel. For example, _Alpha 255 gives
                // full opacity and 128 gives about 0.5, while RGB is left as it is.
                float alpha = _Alpha / 255f;
                float[][] matrixItems ={ new float[]{1, 0, 0, 0, 0},
                    new float[]{0, 1, 0, 0, 0},
                    new float[]{0, 0, 1, 0, 0},
                    new float[]{0, 0, 0, alpha, 0},
                    new float[]{0, 0, 0, 0, 1}};
                System.Drawing.Imaging.ColorMatrix clrMatrix = new System.Drawing.Imaging.ColorMatrix(matrixItems);
                System.Drawing.Imaging.ImageAttributes imgAttributes = new System.Drawing.Imaging.ImageAttributes();
                imgAttributes.SetColorMatrix(clrMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                // MakeTransparent works on a clone, so the stored bitmap keeps its pixels; the
                // clone is disposed right after drawing.
                aImage = _Bitmap.Clone() as Bitmap;
                if (_Transparent) aImage.MakeTransparent();
                // The whole source image is stretched into r, so the bitmap's pixel size need not
                // match the shape's size.
                grp.DrawImage(aImage, r, 0, 0, aImage.Width, aImage.Height, GraphicsUnit.Pixel, imgAttributes);
                imgAttributes.Dispose(); aImage.Dispose();
                grp.Transform = transform;
                // The border is drawn after the transform is restored, so the base shape outlines
                // its own zoomed corners without the translation.
                if (_Border) base.Draw(grp);
            }
        }

        //Save & Load
        public override void SaveToDoc(System.Xml.XmlDocument document, System.Xml.XmlElement shape)
        {
            base.SaveToDoc(document, shape);
            if (this.Bitmap != null)
            {
                MemoryStream ms = new MemoryStream();
                // The bitmap is redrawn onto a new bitmap of the same size. That copy is saved as
                // BMP bytes, Base64-encoded and stored as the text of a Bitmap element.
                Bitmap aImage = new Bitmap(Bitmap.Width, Bitmap.Height);
                Graphics aGraphics = Graphics.FromImage(aImage);
                aGraphics.DrawImage(this.Bitmap, new Rectangle(0, 0, Bitmap.Width, Bitmap.Height), new Rectangle(0, 0, aImage.Width, aImage.Height), GraphicsUnit.Pixel);
                aImage.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                aGraphics.Dispose(); aImage.Dispose();
                string bitmapString = System.Convert.ToBase64String(ms.ToArray());
                ms.Close();
                System.Xml.XmlElement aXmlElement = document.CreateElement("Bitmap");
                aXmlElement.InnerText = bitmapString;
                shape.AppendChild(aXmlElement);
            }
            // LoadFromDoc matches these elements by name, so their order among the shape's
            // children doesn't matter.
            System.Xml.XmlElement Border = document.CreateElement("Border");
            Border.InnerText = this.Border.ToString();
            shape.AppendChild(Border);
            System.Xml.XmlElement OriginSize = document.CreateElement("OriginSize");
            OriginSize.InnerText = this.OriginSize.ToString();
            shape.AppendChild(OriginSize);
            System.Xml.XmlElement Transparent = document.CreateElement("Transparent");
            Transparent.InnerText = this.Transparent.ToString();
            shape.AppendChild(Transparent);
        }

        public override void SaveToStream(Stream fileStream)
        {
            base.SaveToStream(fileStream);
            // The writer is not disposed, because disposing a BinaryWriter would also close
            // fileStream.
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fileStream);
            // With no bitmap set, WriteBitmap writes only a length of 0, which the owner's
            // ReadBitmap reads as no bitmap.
            Bitmap aImage = null;
            if (this.Bitmap != null)
            {
                aImage = new Bitmap(this.Bitmap);
            }
            this.Owner.WriteBitmap(fileStream, aImage);
            if (aImage != null) aImage.Dispose();

            // After the bitmap come Border, Brightness, Contrast, GrayScale and Transparent, in
            // the order LoadFromStream reads them. Each bool takes one byte and each int four.
            bool Border = this.Border;
            bw.Write(Border);

            int Brightness = this.Brightness;
            bw.Write(Brightness);

            int Contrast = this.Contrast;
            bw.Write(Contrast);

            bool GrayScale = this.GrayScale;
            bw.Write(GrayScale);

            bool Transparent = this.Transparent;
            bw.Write(Transparent);

            bw.Flush();
        }

        public override void SaveToVclStream(Stream fileStream)
        {
            base.SaveToVclStream(fileStream);
            BinaryWriter bw = new BinaryWriter(fileStream);
            Bitmap aImage = null;
            if (this.Bitmap != null)
                aImage = new Bitmap(this.Bitmap);
            this.Owner.WriteBitmapVcl(fileStream, aImage);
            if (aImage != null) aImage.Dispose();
            // Convert.ToByte maps true to 1 and false to 0. The flags go first here (Transparent,
            // Border, GrayScale), then Brightness and Contrast, matching the field order
            // LoadFromOldStream reads after its bitmap.
            byte Transparent = System.Convert.ToByte(this.Transparent);
            bw.Write(Transparent);
            byte Border = System.Convert.ToByte(this.Border);
            bw.Write(Border);
            byte GrayScale = System.Convert.ToByte(this.GrayScale);
            bw.Write(GrayScale);
            int Brightness = this.Brightness;
            bw.Write(Brightness);
            int Contrast = this.Contrast;
            bw.Write(Contrast);
            bw.Flush();
        }

        public override void LoadFromDoc(System.Xml.XmlNode shape)
        {
            base.LoadFromDoc(shape);
            System.Xml.XmlNodeList shapeChild = shape.ChildNodes;
            for (int i = 0; i < shapeChild.Count; i++)
            {
                // Children are matched by name. A missing element leaves the current value, and
                // unknown elements are ignored.
                if (shapeChild.Item(i).Name == "Bitmap")
                {
                    // Convert.FromBase64String throws FormatException on malformed text. The
                    // MemoryStream is not closed, since an Image made by FromStream needs its
                    // stream for as long as the image lives.
                    MemoryStream ms = new MemoryStream(System.Convert.FromBase64String(shapeChild.Item(i).InnerText));
                    _Bitmap = (System.Drawing.Image.FromStream(ms) as Bitmap);
                    ms = null;
                }
                if (shapeChild.Item(i).Name == "Border")
                {
                    _Border = System.Convert.ToBoolean(shapeChild.Item(i).InnerText);
                }
                if (shapeChild.Item(i).Name == "OriginSize")
                {
                    // Only the flag is stored, so the setter's corner resizing does not run on
                    // load.
                    _OriginSize = System.Convert.ToBoolean(shapeChild.Item(i).InnerText);
                }
                if (shapeChild.Item(i).Name == "Transparent")
                {
                    _Transparent = System.Convert.ToBoolean(shapeChild.Item(i).InnerText);
                }
            }
        }

        public override void LoadFromStream(System.IO.Stream fileStream)
        {
            base.LoadFromStream(fileStream);
            BinaryReader br = new BinaryReader(fileStream);
            // A 1x1 placeholder is passed by ref. The result is kept unless it is still 1x1;
            // then it is disposed and the current bitmap stays.
            Bitmap aImage = new Bitmap(1, 1); this.Owner.ReadBitmap(fileStream, ref aImage);
            if (aImage.Width != 1 || aImage.Height != 1) this._Bitmap = aImage; else aImage.Dispose();
            // Reads mirror SaveToStream field by field. ReadBoolean and ReadInt32 throw
            // EndOfStreamException if the stream ends early.
            this._Border = br.ReadBoolean();
            this._Brightness = br.ReadInt32();
            this._Contrast = br.ReadInt32();
            this._GrayScale = br.ReadBoolean();
            this._Transparent = br.ReadBoolean();
        }

        public override void LoadFromOldStream(System.IO.Stream fileStream, string encoding)
        {
            base.LoadFromOldStream(fileStream, encoding);
            BinaryReader br = new BinaryReader(fileStream);
            // Same 1x1 placeholder check as LoadFromStream.
            Bitmap aImage = new Bitmap(1, 1); this.Owner.ReadBitmap(fileStream, ref aImage);
            if (aImage.Width != 1 || aImage.Height != 1) _Bitmap = aImage; else aImage.Dispose();
            // Flags arrive as single bytes, and Convert.ToBoolean maps any nonzero byte to true.
            _Transparent = System.Convert.ToBoolean(br.ReadByte());
            _Border = System.Convert.ToBoolean(br.ReadByte());
            _GrayScale = System.Convert.ToBoolean(br.ReadByte());
            _Brightness = br.ReadInt32();
            _Contrast = br.ReadInt32();
        }
    }
}
