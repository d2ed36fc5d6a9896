using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
namespace Pelvivel.UltraGraphics
{
    /// <summary>
	/// MyPolyLine class implements a polyline drawing functions.
	/// </summary>    
    public class MyPolyLine : MyLine
    {             
        /// <summary>
        /// Constructor of MyPolyLine class.
        /// </summary>
        /// <param name="AOwner">the AOwner param specifies the owner of MyPolyLine.</param>
        public MyPolyLine(MyCAD AOwner)
            : base(AOwner)
        {

        }

        /// <summary>
        /// Release the resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// This method confirm the shape if need to be finish.
        /// </summary>
        /// <param name="mb">the mb param specifies the pressed mouse button.</param>
        /// <param name="msMovePt">the msMovePt param specifies the mouse point.</param>
        /// <returns>True:need to be finished, False: not.</returns>
        public override bool IsDrawingFinished(MouseButtons mb, Point msMovePt)
        {
            bool aResult;

            // A double click adds the same point twice, so two equal last points mark the end;
            // this needs at least three points, and the duplicate is then dropped.
            aResult = (GetPointsCount() > 2) && (GetPointInZoom(GetPointsCount() - 2).X == GetPointInZoom(GetPointsCount() - 1).X) && (GetPointInZoom(GetPointsCount() - 2).Y == GetPointInZoom(GetPointsCount() - 1).Y);
            // Redim shrinks by one, so only the first of the two equal last points stays and the
            // finished polyline ends there.
            if (aResult) ThePoints = (PointF[])MyShape.Redim(ThePoints, (ThePoints.Length - 1));

            return aResult;
        }      
    }
    
    /// <summary>
	/// MyPolygon class implements the polygon drawing functions.
	/// </summary>
    public class MyPolygon : MyPolyLine
    {             
        /// <summary>
        /// Constructor of MyPolygon class.
        /// </summary>
        /// <param name="AOwner">the AOwner param specifies the owner of MyPolygon.</param>
        public MyPolygon(MyCAD AOwner)
            : base(AOwner)
        {

        }
        /// <summary>
        /// Release the resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
        /// <summary>
        /// Draw a polygon.
        /// </summary>
        /// <param name="grp">the grp param specifies the reference of Graphics.</param>
        public override void Draw(Graphics grp)
        {
            Point[] aPoints = new Point[0];
            aPoints = (Point[])MyShape.Redim(aPoints, GetPointsCount());

            Pen aPen;

            for (int i = 0; i < GetPointsCount(); i++) aPoints[i] = Point.Round(GetPointInZoom(i));
            
            if (_BrushShow)   
            {
                if (Brush is System.Drawing.Drawing2D.PathGradientBrush)
                {
                    // A path gradient brush is tied to the path it was made from, so a new one is
                    // built on the current zoomed points, copying only the colours of the stored
                    // brush.
                    System.Drawing.Drawing2D.PathGradientBrush aBrush = new System.Drawing.Drawing2D.PathGradientBrush(aPoints);

                    aBrush.CenterColor = (Brush as System.Drawing.Drawing2D.PathGradientBrush).CenterColor;
                    aBrush.SurroundColors = (Brush as System.Drawing.Drawing2D.PathGradientBrush).SurroundColors;
                    
                    grp.FillPolygon(aBrush, aPoints);
                    aBrush.Dispose();
                }
                else if (Brush is System.Drawing.SolidBrush)
                {
                    // The stored brush is cloned so applying _Alpha here does not change the
                    // shape's own colour.
                    System.Drawing.SolidBrush aBrush = (System.Drawing.SolidBrush)Brush.Clone();

                    aBrush.Color = Color.FromArgb(_Alpha, aBrush.Color);
                    grp.FillPolygon(aBrush, aPoints);
                    aBrush.Dispose();
                }
                else
                {
                    // Other brush types are used as they are, so _Alpha does not apply to their
                    // fill.
                    grp.FillPolygon(Brush, aPoints);                    
                }
            }              
            
            // The pen is cloned for the same reason: _Alpha is applied to the copy only.
            aPen = (Pen)Pen.Clone();
            aPen.Color = Color.FromArgb(_Alpha, aPen.Color);
            grp.DrawPolygon(aPen, aPoints);
            aPen.Dispose();

            aPoints = (Point[])MyShape.Redim(aPoints, 0);

            DrawInfo(grp);
        }

        /// <summary>
        /// Draw the hot points.
        /// </summary>
        /// <param name="grp">the grp param specifies the reference of Graphics.</param>
        public override void DrawHot(Graphics grp)
        {
            if (Owner.HotShow)
            {
                // The last point equals the first on a closed polygon, so it is skipped to avoid a
                // second handle on the same corner.
                for (int i = 0; i < GetPointsCount() - 1; i++)
                {
                    Owner.DrawSquare(grp, this, GetPointInZoom(i));
                }
                Owner.DrawDiamond(grp, this, ZoomedValuePt(this.TextOutPoint), false);
            }
        }

        /// <summary>
        /// This method confirm the shape if need to be finish.
        /// </summary>
        /// <param name="mb">the mb param specifies the pressed mouse button.</param>
        /// <param name="msMovePt">the msMovePt param specifies the mouse point.</param>
        /// <returns>True:need to be finished, False: not.</returns>
        public override bool IsDrawingFinished(MouseButtons mb, Point msMovePt)
        {
            bool aResult = false;

            if (GetPointsCount() > 2)
            {
                // Drawing ends when the mouse is within HotSize of the first point on both axes,
                // so the user closes the shape by returning to where it began.
                if (Math.Abs(msMovePt.X - GetPointInZoom(0).X) < Owner.HotSize && Math.Abs(msMovePt.Y - GetPointInZoom(0).Y) < Owner.HotSize)
                {
                    aResult = true;
                }
                // With more than four points, a repeated last point (double click) also closes the
                // polygon, even away from the first point.
                if (GetPointsCount() > 4 && GetPointInZoom(GetPointsCount() - 2).X == GetPointInZoom(GetPointsCount() - 1).X && GetPointInZoom(GetPointsCount() - 2).Y == GetPointInZoom(GetPointsCount() - 1).Y)
                {
                    aResult = true;
                }
                // With four points or fewer, a repeated last point is dropped and drawing goes on,
                // so a closed polygon never ends up with too few distinct corners.
                if (GetPointsCount() <=4  && GetPointInZoom(GetPointsCount() - 2).X == GetPointInZoom(GetPointsCount() - 1).X && GetPointInZoom(GetPointsCount() - 2).Y == GetPointInZoom(GetPointsCount() - 1).Y)
                {
                   ThePoints = (PointF[])MyShape.Redim(ThePoints, (ThePoints.Length - 1));
                }                
            }
            // On finish the last point is set onto the first, so the stored point list is closed;
            // DrawHot, Sizing and SizeChangeValue rely on the first and last points being the same
            // corner.
            if (aResult) SetPoint(GetPointsCount() - 1, GetPoint(0));

            return aResult;
        }

        /// <summary>
        /// This method only draw the shape border when the shape be sizing.
        /// </summary>
        /// <param name="hdc">the hdc param uses for GDI'L drawing methods paramter.</param>
        /// <param name="fromPt">the fromPt param specifies the start point.</param>
        /// <param name="toPt">the toPt param specifies the end point.</param>
        public override void Sizing(IntPtr hdc, Point fromPt, Point toPt)
        {
            int nX = 0, nY = 0;

                GetDxDy(fromPt, toPt, ref nX, ref nY);

                // Only draws the edge to the previous point when there is one; point 0 has none.
                if (SelectedHotId - 1>=0)
			    {
                    MyShape.MoveToEx(hdc, Convert.ToInt32(GetPointInZoom(SelectedHotId).X + nX), Convert.ToInt32(GetPointInZoom(SelectedHotId).Y + nY), 0);
				
				    MyShape.LineTo(hdc, Convert.ToInt32(GetPointInZoom(SelectedHotId - 1).X), Convert.ToInt32(GetPointInZoom(SelectedHotId - 1).Y));
                    // The last point shares its corner with point 0, so the edge from point 0 to
                    // point 1 also moves and gets its rubber-band line.
                    if (SelectedHotId == GetPointsCount()-1)
                    {
                        MyShape.MoveToEx(hdc, Convert.ToInt32(GetPointInZoom(0).X + nX), Convert.ToInt32(GetPointInZoom(0).Y + nY), 0);

                        MyShape.LineTo(hdc, Convert.ToInt32(GetPointInZoom(1).X), Convert.ToInt32(GetPointInZoom(1).Y));
                    }
			    }
                
                if (SelectedHotId + 1 < GetPointsCount())
                {
                    MyShape.MoveToEx(hdc, Convert.ToInt32(GetPointInZoom(SelectedHotId).X + nX), Convert.ToInt32(GetPointInZoom(SelectedHotId).Y + nY), 0);
				
				    MyShape.LineTo(hdc, Convert.ToInt32(GetPointInZoom(SelectedHotId + 1).X), Convert.ToInt32(GetPointInZoom(SelectedHotId + 1).Y));
                    // Point 0 shares its corner with the last point, so the edge from the
                    // second-to-last point to the last one is drawn too.
                    if (SelectedHotId == 0)
                    {
                        MyShape.MoveToEx(hdc, Convert.ToInt32(GetPointInZoom(GetPointsCount()-1).X + nX), Convert.ToInt32(GetPointInZoom(GetPointsCount()-1).Y + nY), 0);
                    
                        MyShape.LineTo(hdc, Convert.ToInt32(GetPointInZoom(GetPointsCount()-2).X), Convert.ToInt32(GetPointInZoom(GetPointsCount() - 2).Y));
                    }
                }
        }

        /// <summary>
        /// This method add the offset to the point values.
        /// </summary>
        /// <param name="oPoint">the oPoint param specifies the old point.</param>
        /// <param name="dPoint">the dPoint param specifies the new point.</param>
        public override void SizeChangeValue(PointF oPoint, PointF dPoint)
        {
            float dx, dy;

            dx = dPoint.X - oPoint.X;
            dy = dPoint.Y - oPoint.Y;
            PointAddXY(SelectedHotId, dx, dy);
            // Point 0 and the last point are the same corner, so moving either one moves the other
            // and keeps the polygon closed.
            if (SelectedHotId == 0) PointAddXY(GetPointsCount() - 1, dx, dy);
            if (SelectedHotId == GetPointsCount() - 1) PointAddXY(0, dx, dy);
        }

        /// <summary>
        /// This method confirm the shape if is clicked.
        /// </summary>
        /// <param name="aPoint">the aPoint param specifies the point.</param>
        /// <returns>True:clicked.</returns>
        public override bool IsClickedMe(Point aPoint)
        {
            bool aResult = false;
            IntPtr hRgn;
            Point[] aPoints=new Point[0];

            aPoints = (Point[])MyShape.Redim(aPoints, GetPointsCount());
            for (int i = 0; i < GetPointsCount(); i++)
            {
                aPoints[i].X = Convert.ToInt32(GetPointInZoom(i).X);
                aPoints[i].Y = Convert.ToInt32(GetPointInZoom(i).Y);
            }
            // Hit testing uses the filled area of the polygon, not just its outline, so a click
            // anywhere inside selects it.
            hRgn = MyShape.CreatePolygonRgn(aPoints, GetPointsCount(), ALTERNATE);// the default fill mode
            aResult = MyShape.PtInRegion(hRgn, aPoint.X, aPoint.Y) ;
            aPoints = (Point[])MyShape.Redim(aPoints, 0);
            // The region handle is a GDI object and must be deleted after each test, or every
            // click leaks one.
            MyShape.DeleteObject(hRgn);

            return aResult;
        }
    }   
    
    public class MyRuleLine : MyLine
    {
        private string _UserInfo = "";
        private bool _ShowUserInfo = false;
        private MyTickStyle _TickStyle = MyTickStyle.Line;

        /// <summary>
		/// This property specifies the shape info.
		/// </summary>
        [DefaultValue(""),
		Description("This property specifies the shape info")]
        public string UserInfo
        {
            get { return this._UserInfo; }

            set
            {
                _UserInfo = value;
                // Each setter repaints the owner so the change shows at once; Owner must be set
                // before these properties are used.
                Owner.Invalidate();
            }
        }

        /// <summary>
        /// This property confirm whether show rule line's info or not.
        /// </summary>
        [DefaultValue(true),
		Description("This property confirm whether show rule line's info or not")]
        public bool ShowUserInfo
        {
            get { return _ShowUserInfo; }

            set
            {
                _ShowUserInfo = value;
                Owner.Invalidate();
            }
        }

        /// <summary>
        /// This property specifies the rule line tick style.
        /// </summary>
        [DefaultValue(MyTickStyle.Line),
		Description("This property specifies the rule line tick style")]
        public MyTickStyle TickStyle
        {
            get { return this._TickStyle; }

            set
            {
                _TickStyle = value;
                Owner.Invalidate();
            }
        }
        /// <summary>
        /// This method returns the width and height of text.

        /// </summary>
        /// <param name="grp">the grp param specifies the reference of Graphics.</param>
        /// <param name="s">the s param specifies the string.</param>
        /// <returns>The width and height of text.</returns>
        private SizeF GetRuleTextWidthHeight(Graphics grp, string s)
        {
            SizeF aSize = new SizeF(0, 0);
            // The font is scaled by the zoom so the measured size matches text drawn by Draw at
            // the same zoom.
            Font aFont = new Font(Font.FontFamily, Convert.ToSingle(Font.Size * Owner.Zoom));
            aSize = grp.MeasureString(s, aFont);
            aFont.Dispose();
            return aSize;
        }
        /// <summary>
        /// This method return the angle between line and x-axis.
        /// </summary>
        /// <param name="fromPt">the fromPt param specifies the from point.</param>
        /// <param name="toPt">the toPt param specifies the to point.</param>
        /// <returns>the angle</returns>
        private double GetSlopeAngle(PointF fromPt, PointF toPt)
        {
            double dR;

            // A vertical line has no finite slope, so it is set to a right angle instead of
            // dividing by zero.
            if (fromPt.X - toPt.X == 0)
                dR = Math.PI / 2;
            else
                dR = Math.Atan((fromPt.Y - toPt.Y) / (fromPt.X - toPt.X));

            // Atan only gives results between -PI/2 and PI/2; these checks move the angle into the
            // right quadrant so the result covers the full circle, from 0 to 2*PI.
            if (PointInQuadrantX(fromPt, toPt) > 0 && PointInQuadrantY(fromPt, toPt) < 0) dR = Math.PI + dR;
            if (PointInQuadrantX(fromPt, toPt) > 0 && PointInQuadrantY(fromPt, toPt) > 0) dR = Math.PI + Math.Abs(dR);
            if (PointInQuadrantX(fromPt, toPt) < 0 && PointInQuadrantY(fromPt, toPt) > 0) dR = Math.PI * 2 - Math.Abs(dR);
            
            return dR;
        }

        public override void  Assign(MyShape aShape)
        {
            base.Assign(aShape);

            if (this != aShape)
            {
                // The cast assumes aShape is a MyRuleLine.
                this._UserInfo = (aShape as MyRuleLine).UserInfo;
                this._ShowUserInfo = (aShape as MyRuleLine).ShowUserInfo;
                this._TickStyle = (aShape as MyRuleLine).TickStyle;
            }
        }

        /// <summary>
		/// Constructor of MyRuleLine class.
		/// </summary>
		/// <param name="AOwner">the AOwner param specifies the owner of MyRuleLine.</param>
        public MyRuleLine(MyCAD AOwner)
            : base(AOwner)
        {
            // A new ruler starts with a small font and arrows at both ends.
            Font = new Font("Times New Roman", 8);
            ArrowStyle = MyArrowStyle.Double;
        }

        /// <summary>
        /// Release the resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
        /// <summary>
        /// Save to file as stream.
        /// </summary>
        /// <param name="fileStream">the fileStream param specifies the stream.</param>
        public override void SaveToStream(System.IO.Stream fileStream)
        {
            System.IO.BinaryWriter aStream;

            // The base shape data is written first and the ruler fields follow, so LoadFromStream
            // must read them in the same order after the base data.
            base.SaveToStream(fileStream);

            aStream = new System.IO.BinaryWriter(fileStream);

            bool bShowUserInfo = ShowUserInfo;
            // Layout after the base data: one bool for ShowUserInfo, then one byte for TickStyle;
            // UserInfo is not part of this format.
            aStream.Write(bShowUserInfo);

            byte eTickStyle = Convert.ToByte(TickStyle);
            aStream.Write(eTickStyle);

            aStream.Flush();
        }

        /// <summary>
        /// Save to file as stream a format can read by vcl version.
        /// </summary>
        /// <param name="fileStream">the fileStream param specifies the stream.</param>
        public override void SaveToVclStream(System.IO.Stream fileStream)
        {
            System.IO.BinaryWriter aStream;
            base.SaveToVclStream(fileStream);
            aStream = new System.IO.BinaryWriter(fileStream);
            bool bShowUserInfo = this.ShowUserInfo;
            aStream.Write(bShowUserInfo);
            byte eTickStyle = Convert.ToByte(TickStyle);
            aStream.Write(eTickStyle);
            // This format adds UserInfo as an Int32 length followed by that many chars, each
            // written by BinaryWriter in its encoding.
            int nInfoCount = UserInfo.Length;
            aStream.Write(nInfoCount);
            for (int i = 0; i < nInfoCount; i++) aStream.Write(UserInfo[i]);
            aStream.Flush();
        }

        /// <summary>
        /// Load from file as stream.
        /// </summary>
        /// <param name="fileStream">the fileStream param specifies the stream.</param>
        public override void LoadFromStream(System.IO.Stream fileStream)
        {
            System.IO.BinaryReader aStream;

            base.LoadFromStream(fileStream);

            aStream = new System.IO.BinaryReader(fileStream);

            this._ShowUserInfo = aStream.ReadBoolean();

            // The byte is cast straight to the enum; a byte that matches no member still loads as
            // a number.
            this._TickStyle = (MyTickStyle)aStream.ReadByte();

        }

        /// <summary>
        /// Load from file as stream.
        /// </summary>
        /// <param name="fileStream">the fileStream param specifies the stream.</param>
        public override void LoadFromOldStream(System.IO.Stream fileStream, string encoding)
        {
            System.IO.BinaryReader aStream;

            base.LoadFromOldStream(fileStream, encoding);

            aStream = new System.IO.BinaryReader(fileStream);

            // The old format keeps the flag as a byte, so any nonzero value reads as true.
            this._ShowUserInfo = Convert.ToBoolean(aStream.ReadByte());

            this._TickStyle = (MyTickStyle)aStream.ReadByte();

            // The info text is read through, so the next shape is read from the right spot.
            int nInfoCount = aStream.ReadInt32();
            char[] chrTemp = new char[nInfoCount];
            for (int i = 0; i < nInfoCount; i++) chrTemp[i] = aStream.ReadChar();
            this._UserInfo = new string(chrTemp);
        }
        /// <summary>
        /// Draw the shape.
        /// </summary>
        /// <param name="grp"></param>
        public override void Draw(Graphics grp)
        {
            int i;
            PointF startPt, endPt;
            float fR;

            Point startTickTop = new Point(0, 0);
            Point startTickBottom = new Point(0, 0);
            Point endTickTop = new Point(0, 0);
            Point endTickBottom = new Point(0, 0);
            PointF ptInfo = new PointF(0, 0);
            Pen aPen;

            aPen = (Pen)Pen.Clone();
            aPen.Color = Color.FromArgb(_Alpha, aPen.Color);

            // Every segment is drawn, but arrows, ticks and the length use only the first two
            // points.
            for (i = 0; i < GetPointsCount() - 1; i++)
                grp.DrawLine(aPen, GetPointInZoom(i), GetPointInZoom(i + 1));
            switch (ArrowStyle)
            {
                case MyArrowStyle.Double:
                    DrawTriangle(grp, GetPointInZoom(0), GetPointInZoom(1), aPen);
                    DrawTriangle(grp, GetPointInZoom(1), GetPointInZoom(0), aPen);
                    break;
                case MyArrowStyle.Right:
                    DrawTriangle(grp, GetPointInZoom(0), GetPointInZoom(1), aPen);
                    break;
                case MyArrowStyle.None:
                    break;
                case MyArrowStyle.Left:
                    DrawTriangle(grp, GetPointInZoom(1), GetPointInZoom(0), aPen);
                    break;
            }

            startPt = GetPointInZoom(0);
            endPt = GetPointInZoom(1);

            // The arguments are passed as (endPt, startPt), so the angle is measured from the second point
            // toward the first.
            fR = Convert.ToSingle(GetSlopeAngle(endPt, startPt));

            RecaclinRad(ref fR);

            // Angles between PI/2 and PI are turned by half a circle so the text is not drawn
            // upside down; for example 2.0 rad becomes about 5.14 rad.
            if (fR < Math.PI && fR > Math.PI / 2) fR = Convert.ToSingle(fR + Math.PI);

            // Both ends are rotated by the opposite angle around the centre so the ruler lies
            // flat; the ticks and text position can then be worked out along plain X and Y before
            // rotating back.
            startPt = RotateAPoint(startPt, GetCenterPointInZoom(), -1 * fR);
            endPt = RotateAPoint(endPt, GetCenterPointInZoom(), -1 * fR);


            startTickTop.X = Convert.ToInt32(startPt.X);
            // In the flat frame each tick is a vertical line 20 pixels long, 10 above and 10 below
            // the end point; rotating it back makes it stand at right angles to the ruler.
            startTickTop.Y = Convert.ToInt32(startPt.Y - 10);
            startTickBottom.X = Convert.ToInt32(startPt.X);
            startTickBottom.Y = Convert.ToInt32(startPt.Y + 10);
            startTickTop = Point.Round(RotateAPoint(startTickTop, GetCenterPointInZoom(), fR));
            startTickBottom = Point.Round(RotateAPoint(startTickBottom, GetCenterPointInZoom(), fR));
            endTickTop.X = Convert.ToInt32(endPt.X);
            endTickTop.Y = Convert.ToInt32(endPt.Y - 10);
            endTickBottom.X = Convert.ToInt32(endPt.X);
            endTickBottom.Y = Convert.ToInt32(endPt.Y + 10);
            endTickTop = Point.Round(RotateAPoint(endTickTop, GetCenterPointInZoom(), fR));
            endTickBottom = Point.Round(RotateAPoint(endTickBottom, GetCenterPointInZoom(), fR));
            if (_TickStyle == MyTickStyle.Line)
            {
                grp.DrawLine(aPen, startTickTop, startTickBottom);
                grp.DrawLine(aPen, endTickTop, endTickBottom);
            }
            String s = "";
            if (_ShowUserInfo)
            {
                s = _UserInfo;
            }
            else
            {
                s = GetLengthByUnit(grp, Point.Round(startPt), Point.Round(endPt));
                // The measured text is kept in _Info only when it is measured; a custom label
                // leaves _Info unchanged.
                _Info = s;
            }
            //如果填写了信息内容则只显示信息内容，否则显示距离信息
            ptInfo.X = Math.Min(startPt.X, endPt.X)+(GetLengthInPixel(startPt,endPt)-GetRuleTextWidthHeight(grp, s).Width)/2;
            // The text sits 3 pixels above the ruler, on the lower end's Y in the flat frame.
            ptInfo.Y = Math.Max(startPt.Y, endPt.Y) - GetRuleTextWidthHeight(grp, s).Height -3;
            ptInfo = RotateAPoint(ptInfo, GetCenterPointInZoom(), fR);
            // The transform is backed up because translate and rotate change the shared Graphics
            // for all shapes drawn after this one.
            System.Drawing.Drawing2D.Matrix aMatrix = grp.Transform;   //备份矩阵
            grp.TranslateTransform(ptInfo.X, ptInfo.Y);
            grp.RotateTransform(Convert.ToSingle(fR * 180 / Math.PI));
            //文本颜色
            Font infoFont = new Font(Font.FontFamily, Convert.ToSingle(Font.Size * Owner.Zoom), Font.Style);
            SolidBrush aBrush = new SolidBrush(Color.Black);
            if (Brush is System.Drawing.SolidBrush)
            {
                aBrush.Dispose();
                aBrush = (System.Drawing.SolidBrush)Brush.Clone();
                aBrush.Color = Color.FromArgb(_Alpha, aBrush.Color);
            }
            else
            {
                aBrush.Color = Color.FromArgb(_Alpha, Color.Black);
            }
            // Drawn at 0,0 because the translate already moved the origin to ptInfo.
            grp.DrawString(s, infoFont, aBrush, 0, 0);
            aBrush.Dispose();
            infoFont.Dispose();
            grp.Transform = aMatrix; //还原矩阵
            aMatrix.Dispose();
            aPen.Dispose();
        }


    }
}
