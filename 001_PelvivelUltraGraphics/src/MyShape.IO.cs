using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Pelvivel.UltraGraphics
{
    public partial class MyShape
    {
        /// <summary>
        /// Base record of the Delphi VCL format, read back by LoadFromOldStream in the same order:
        /// ShapeId, ShapeNo, ParentShapeNo, LayerId (Int32); Name, Caption, Info as an Int32 byte
        /// count and the bytes in the system code page; CaptionShow, HotShow, Visible, Lock as one
        /// byte each; Angle (Double); Alpha and BrushShow bytes; pen colour (TColor, 0x00BBGGRR),
        /// pen width (Int32), pen style byte; brush colour (TColor); font name, font size (Int32),
        /// font style byte; points and link points as an Int32 count and Double X, Y pairs (a shape
        /// library keeps them as fractions of its box); centre and text point as Double X, Y; child and link shape numbers as a count and Int32s; user
        /// data as a count and key, value strings.
        /// </summary>
        public virtual void SaveToVclStream(Stream fileStream)
        {
            BinaryWriter bw = new BinaryWriter(fileStream);
            Action<string> ws = s => { byte[] b = System.Text.Encoding.Default.GetBytes(s); bw.Write(b.Length); bw.Write(b); };
            Action<PointF> wp = p => { bw.Write((double)p.X); bw.Write((double)p.Y); };
            Action<int[]> wn = a => { bw.Write(a.Length); foreach (int n in a) bw.Write(n); };
            bw.Write(ShapeId); bw.Write(ShapeNo); bw.Write(ParentShapeNo); bw.Write(LayerId);
            ws(Name); ws(Caption); ws(Info);
            bw.Write(Convert.ToByte(CaptionShow)); bw.Write(Convert.ToByte(HotShow));
            bw.Write(Convert.ToByte(Visible)); bw.Write(Convert.ToByte(Lock));
            bw.Write((double)Angle);
            bw.Write(_Alpha); bw.Write(Convert.ToByte(_BrushShow));
            bw.Write(ColorTranslator.ToWin32(Pen.Color)); bw.Write((int)Math.Round(Pen.Width)); bw.Write(Convert.ToByte(Pen.DashStyle));
            // Only a solid brush has a single colour; any other brush is written as black.
            bw.Write(Brush is SolidBrush ? ColorTranslator.ToWin32(((SolidBrush)Brush).Color) : 0);
            ws(Font.Name); bw.Write((int)Math.Round(Font.Size)); bw.Write(Convert.ToByte(Font.Style));
            bw.Write(ThePoints.Length);
            foreach (PointF p in ThePoints) wp(p);
            bw.Write(LinkPoints.Length);
            foreach (PointF p in LinkPoints) wp(p);
            wp(CenterPoint); wp(TextOutPoint);
            wn(ChildShapesNo); wn(LinkShapesNo);
            bw.Write(UserData.GetCount());
            for (int i = 0; i < UserData.GetCount(); i++) { ws(UserData.GetKeyByNo(i)); ws(UserData.GetValueByKey(UserData.GetKeyByNo(i))); }
            bw.Flush();
        }

        /// <summary>
        /// Base record of the current format, read back by LoadFromStream in the same order:
        /// ShapeId, ShapeNo, ParentShapeNo, LayerId (Int32); Name, Caption, Info (strings);
        /// CaptionShow, HotShow, Visible, Lock (bools); Angle (Single); Alpha (byte), BrushShow;
        /// pen ARGB (Int32), width (Single), DashStyle (byte); brush type name and its ARGB (0 for
        /// a brush that is not solid); font name, size (Single), style (byte); points and link
        /// points as an Int32 count and Single X, Y pairs; centre and text point; child and link
        /// shape numbers as a count and Int32s; user data as a count and key, value strings.
        /// </summary>
        public virtual void SaveToStream(Stream fileStream)
        {
            BinaryWriter bw = new BinaryWriter(fileStream);
            Action<PointF> wp = p => { bw.Write(p.X); bw.Write(p.Y); };
            Action<int[]> wn = a => { bw.Write(a.Length); foreach (int n in a) bw.Write(n); };
            bw.Write(ShapeId); bw.Write(ShapeNo); bw.Write(ParentShapeNo); bw.Write(LayerId);
            bw.Write(Name); bw.Write(Caption); bw.Write(Info);
            bw.Write(CaptionShow); bw.Write(HotShow); bw.Write(Visible); bw.Write(Lock);
            bw.Write(Angle);
            bw.Write(_Alpha); bw.Write(_BrushShow);
            bw.Write(Pen.Color.ToArgb()); bw.Write(Pen.Width); bw.Write(Convert.ToByte(Pen.DashStyle));
            bw.Write(Brush.ToString()); bw.Write(Brush is SolidBrush ? ((SolidBrush)Brush).Color.ToArgb() : 0);
            bw.Write(Font.Name); bw.Write(Font.Size); bw.Write(Convert.ToByte(Font.Style));
            bw.Write(ThePoints.Length);
            foreach (PointF p in ThePoints) wp(p);
            bw.Write(LinkPoints.Length);
            foreach (PointF p in LinkPoints) wp(p);
            wp(CenterPoint); wp(TextOutPoint);
            wn(ChildShapesNo); wn(LinkShapesNo);
            bw.Write(UserData.GetCount());
            for (int i = 0; i < UserData.GetCount(); i++) { bw.Write(UserData.GetKeyByNo(i)); bw.Write(UserData.GetValueByKey(UserData.GetKeyByNo(i))); }
            bw.Flush();
        }

        /// <summary>
        /// One child element per field, in the conventions of MyCAD.SaveToDoc: enums as numbers,
        /// bools as True/False, colours as "#rrggbb", the brush as a Brush element with a ClassName
        /// attribute and, for a solid brush, a Color child. Floats use the round-trip format. Points
        /// are Point elements with X and Y attributes under Points and LinkPoints; shape numbers are
        /// ShapeNo elements with a Value attribute; user data are Record elements with Key and
        /// Value attributes.
        /// </summary>
        public virtual void SaveToDoc(XmlDocument document, XmlElement shape)
        {
            Func<string, XmlElement, XmlElement> add = (n, parent) => { XmlElement e = document.CreateElement(n); parent.AppendChild(e); return e; };
            Action<string, string> txt = (n, v) => add(n, shape).InnerText = v;
            Func<Color, string> col = c => "#" + (c.ToArgb() & 0xFFFFFF).ToString("x6");
            Action<XmlElement, PointF> pt = (e, p) => { e.SetAttribute("X", p.X.ToString("R")); e.SetAttribute("Y", p.Y.ToString("R")); };
            txt("ShapeId", ShapeId.ToString());
            txt("ShapeNo", ShapeNo.ToString());
            txt("ParentShapeNo", ParentShapeNo.ToString());
            txt("LayerId", LayerId.ToString());
            txt("Name", Name);
            txt("Caption", Caption);
            txt("CaptionShow", CaptionShow.ToString());
            txt("Info", Info);
            txt("HotShow", HotShow.ToString());
            txt("Visible", Visible.ToString());
            txt("Lock", Lock.ToString());
            txt("Angle", Angle.ToString("R"));
            txt("Alpha", _Alpha.ToString());
            txt("BrushShow", _BrushShow.ToString());
            txt("PenColor", col(Pen.Color));
            txt("PenWidth", Pen.Width.ToString("R"));
            txt("PenStyle", Convert.ToByte(Pen.DashStyle).ToString());
            XmlElement brush = add("Brush", shape);
            brush.SetAttribute("ClassName", Brush.ToString());
            if (Brush is SolidBrush) add("Color", brush).InnerText = col(((SolidBrush)Brush).Color);
            txt("FontName", Font.Name);
            txt("FontSize", Font.Size.ToString("R"));
            txt("FontStyle", Convert.ToByte(Font.Style).ToString());
            XmlElement points = add("Points", shape);
            foreach (PointF p in ThePoints) pt(add("Point", points), p);
            XmlElement linkPoints = add("LinkPoints", shape);
            foreach (PointF p in LinkPoints) pt(add("Point", linkPoints), p);
            pt(add("CenterPoint", shape), CenterPoint);
            pt(add("TextOutPoint", shape), TextOutPoint);
            XmlElement childs = add("ChildShapesNo", shape);
            foreach (int n in ChildShapesNo) add("ShapeNo", childs).SetAttribute("Value", n.ToString());
            XmlElement links = add("LinkShapesNo", shape);
            foreach (int n in LinkShapesNo) add("ShapeNo", links).SetAttribute("Value", n.ToString());
            XmlElement userData = add("UserData", shape);
            for (int i = 0; i < UserData.GetCount(); i++)
            {
                XmlElement record = add("Record", userData);
                record.SetAttribute("Key", UserData.GetKeyByNo(i));
                record.SetAttribute("Value", UserData.GetValueByKey(UserData.GetKeyByNo(i)));
            }
        }

        /// <summary>
        /// Reads the record SaveToStream writes. New Pen, Brush and Font objects are made, so an
        /// object shared with the owner is never changed.
        /// </summary>
        public virtual void LoadFromStream(Stream fileStream)
        {
            BinaryReader br = new BinaryReader(fileStream);
            Func<PointF> rp = () => new PointF(br.ReadSingle(), br.ReadSingle());
            Func<int[]> rn = () => { int[] a = new int[br.ReadInt32()]; for (int i = 0; i < a.Length; i++) a[i] = br.ReadInt32(); return a; };
            ShapeId = br.ReadInt32(); ShapeNo = br.ReadInt32(); ParentShapeNo = br.ReadInt32(); LayerId = br.ReadInt32();
            Name = br.ReadString(); Caption = br.ReadString(); Info = br.ReadString();
            CaptionShow = br.ReadBoolean(); HotShow = br.ReadBoolean(); Visible = br.ReadBoolean(); Lock = br.ReadBoolean();
            Angle = br.ReadSingle();
            _Alpha = br.ReadByte(); _BrushShow = br.ReadBoolean();
            Pen = new Pen(Color.FromArgb(br.ReadInt32()), br.ReadSingle());
            Pen.DashStyle = (DashStyle)br.ReadByte();
            // Only a solid brush is restored; for any other type the current brush is kept.
            string brushName = br.ReadString();
            int brushColor = br.ReadInt32();
            if (brushName == "System.Drawing.SolidBrush") Brush = new SolidBrush(Color.FromArgb(brushColor));
            Font = new Font(br.ReadString(), br.ReadSingle(), (FontStyle)br.ReadByte());
            ThePoints = new PointF[br.ReadInt32()];
            for (int i = 0; i < ThePoints.Length; i++) ThePoints[i] = rp();
            LinkPoints = new PointF[br.ReadInt32()];
            for (int i = 0; i < LinkPoints.Length; i++) LinkPoints[i] = rp();
            CenterPoint = rp(); TextOutPoint = rp();
            ChildShapesNo = rn(); LinkShapesNo = rn();
            UserData.ClearAll();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++) UserData.AddKeyAndValue(br.ReadString(), br.ReadString());
        }

        /// <summary>
        /// Reads the record SaveToVclStream writes. Strings are decoded with the given encoding
        /// (a code page name such as "gb2312") and colours are Delphi TColor values.
        /// </summary>
        public virtual void LoadFromOldStream(Stream fileStream, string encoding)
        {
            BinaryReader br = new BinaryReader(fileStream);
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding(encoding);
            Func<string> rs = () => enc.GetString(br.ReadBytes(br.ReadInt32()));
            Func<PointF> rp = () => new PointF((float)br.ReadDouble(), (float)br.ReadDouble());
            Func<int[]> rn = () => { int[] a = new int[br.ReadInt32()]; for (int i = 0; i < a.Length; i++) a[i] = br.ReadInt32(); return a; };
            ShapeId = br.ReadInt32(); ShapeNo = br.ReadInt32(); ParentShapeNo = br.ReadInt32(); LayerId = br.ReadInt32();
            Name = rs(); Caption = rs(); Info = rs();
            CaptionShow = br.ReadByte() != 0; HotShow = br.ReadByte() != 0; Visible = br.ReadByte() != 0; Lock = br.ReadByte() != 0;
            Angle = (float)br.ReadDouble();
            _Alpha = br.ReadByte(); _BrushShow = br.ReadByte() != 0;
            Pen = new Pen(ColorTranslator.FromWin32(br.ReadInt32()), br.ReadInt32());
            Pen.DashStyle = (DashStyle)br.ReadByte();
            Brush = new SolidBrush(ColorTranslator.FromWin32(br.ReadInt32()));
            Font = new Font(rs(), br.ReadInt32(), (FontStyle)br.ReadByte());
            ThePoints = new PointF[br.ReadInt32()];
            for (int i = 0; i < ThePoints.Length; i++) ThePoints[i] = rp();
            LinkPoints = new PointF[br.ReadInt32()];
            for (int i = 0; i < LinkPoints.Length; i++) LinkPoints[i] = rp();
            CenterPoint = rp(); TextOutPoint = rp();
            ChildShapesNo = rn(); LinkShapesNo = rn();
            UserData.ClearAll();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++) UserData.AddKeyAndValue(rs(), rs());
        }

        /// <summary>
        /// Reads the elements SaveToDoc writes, by name and in any order. A missing element keeps
        /// the current value; elements of the shape classes are skipped here.
        /// </summary>
        public virtual void LoadFromDoc(XmlNode shape)
        {
            Func<XmlNode, PointF> rp = n => new PointF(Convert.ToSingle(n.Attributes["X"].Value), Convert.ToSingle(n.Attributes["Y"].Value));
            string fontName = Font.Name;
            float fontSize = Font.Size;
            FontStyle fontStyle = Font.Style;
            Pen = (Pen)Pen.Clone();
            foreach (XmlNode node in shape.ChildNodes)
            {
                string text = node.InnerText;
                XmlNodeList items = node.ChildNodes;
                switch (node.Name)
                {
                    case "ShapeId": ShapeId = Convert.ToInt32(text); break;
                    case "ShapeNo": ShapeNo = Convert.ToInt32(text); break;
                    case "ParentShapeNo": ParentShapeNo = Convert.ToInt32(text); break;
                    case "LayerId": LayerId = Convert.ToInt32(text); break;
                    case "Name": Name = text; break;
                    case "Caption": Caption = text; break;
                    case "CaptionShow": CaptionShow = Convert.ToBoolean(text); break;
                    case "Info": Info = text; break;
                    case "HotShow": HotShow = Convert.ToBoolean(text); break;
                    case "Visible": Visible = Convert.ToBoolean(text); break;
                    case "Lock": Lock = Convert.ToBoolean(text); break;
                    case "Angle": Angle = Convert.ToSingle(text); break;
                    case "Alpha": _Alpha = Convert.ToByte(text); break;
                    case "BrushShow": _BrushShow = Convert.ToBoolean(text); break;
                    case "PenColor": Pen.Color = ColorTranslator.FromHtml(text); break;
                    case "PenWidth": Pen.Width = Convert.ToSingle(text); break;
                    case "PenStyle": Pen.DashStyle = (DashStyle)Convert.ToByte(text); break;
                    case "Brush":
                        if (node.Attributes["ClassName"].Value == "System.Drawing.SolidBrush" && node["Color"] != null)
                            Brush = new SolidBrush(ColorTranslator.FromHtml(node["Color"].InnerText));
                        break;
                    case "FontName": fontName = text; break;
                    case "FontSize": fontSize = Convert.ToSingle(text); break;
                    case "FontStyle": fontStyle = (FontStyle)Convert.ToByte(text); break;
                    case "Points":
                        ThePoints = new PointF[items.Count];
                        for (int i = 0; i < items.Count; i++) ThePoints[i] = rp(items[i]);
                        break;
                    case "LinkPoints":
                        LinkPoints = new PointF[items.Count];
                        for (int i = 0; i < items.Count; i++) LinkPoints[i] = rp(items[i]);
                        break;
                    case "CenterPoint": CenterPoint = rp(node); break;
                    case "TextOutPoint": TextOutPoint = rp(node); break;
                    case "ChildShapesNo":
                        ChildShapesNo = new int[items.Count];
                        for (int i = 0; i < items.Count; i++) ChildShapesNo[i] = Convert.ToInt32(items[i].Attributes["Value"].Value);
                        break;
                    case "LinkShapesNo":
                        LinkShapesNo = new int[items.Count];
                        for (int i = 0; i < items.Count; i++) LinkShapesNo[i] = Convert.ToInt32(items[i].Attributes["Value"].Value);
                        break;
                    case "UserData":
                        UserData.ClearAll();
                        foreach (XmlNode record in items) UserData.AddKeyAndValue(record.Attributes["Key"].Value, record.Attributes["Value"].Value);
                        break;
                }
            }
            Font = new Font(fontName, fontSize, fontStyle);
        }

        /// <summary>
        /// Copies all base data of aShape, with arrays, Pen, Brush, Font and user data copied, so
        /// nothing is shared with aShape. Owner and SelectedHotId are not copied.
        /// </summary>
        public virtual void Assign(MyShape aShape)
        {
            AssignWithoutRelation(aShape);
            ParentShapeNo = aShape.ParentShapeNo;
            ChildShapesNo = (int[])aShape.ChildShapesNo.Clone();
            LinkShapesNo = (int[])aShape.LinkShapesNo.Clone();
        }

        /// <summary>
        /// As Assign but keeps this shape's parent, children and links, and copies only the base
        /// data; undo uses it to put back a changed shape's geometry and look.
        /// </summary>
        public void AssignWithoutRelation(MyShape aShape)
        {
            ShapeId = aShape.ShapeId; ShapeNo = aShape.ShapeNo; LayerId = aShape.LayerId;
            Name = aShape.Name; Caption = aShape.Caption; CaptionShow = aShape.CaptionShow; Info = aShape.Info;
            HotShow = aShape.HotShow; Visible = aShape.Visible; Lock = aShape.Lock; Angle = aShape.Angle;
            _Alpha = aShape._Alpha; _BrushShow = aShape._BrushShow;
            Pen = (Pen)aShape.Pen.Clone(); Brush = (Brush)aShape.Brush.Clone(); Font = (Font)aShape.Font.Clone();
            ThePoints = (PointF[])aShape.ThePoints.Clone();
            LinkPoints = (PointF[])aShape.LinkPoints.Clone();
            CenterPoint = aShape.CenterPoint; TextOutPoint = aShape.TextOutPoint;
            UserData.Assign(aShape.UserData);
        }
    }
}
