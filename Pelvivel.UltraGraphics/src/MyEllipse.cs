using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// Ellipse inscribed in the rectangle's four points. Handles and sizing come from MyRectangle.
	/// </summary>
	public class MyEllipse : MyRectangle
	{
		#region -[Constructor]

		public MyEllipse(MyCAD AOwner) : base(AOwner)
		{
		}//public MyEllipse(MyCAD AOwner) : base(AOwner) end

		#endregion

		#region -[Public Method]

		public override void Dispose()
		{
			base.Dispose();
		}//public override void Dispose() end

		/// <summary>
		/// The outline is drawn as a 73-point polygon around the zoomed centre, using half the
		/// width and height. The points are 5 degrees apart (PI/36), so point 72 falls back on
		/// point 0.
		/// </summary>
		public override void Draw(Graphics grp)
		{
			PointF Ctp = GetCenterPointInZoom();

			double Theta = Angle;
			double WidthValue = GetMyWidth() * Owner.Zoom / 2;
			double HeightValue = GetMyHeight() * Owner.Zoom / 2;
			double cosA = Math.Cos(Theta);
			double sinA = Math.Sin(Theta);

			Point[] PointsInt = new Point[0];
			PointsInt = (Point[])Redim(PointsInt, 73);

			for (int i = 0; i < 73; i++)
			{
				double RoundX = WidthValue * Math.Sin(i * Math.PI / 36);
				double RoundY = HeightValue * Math.Cos(i * Math.PI / 36);

				int Xp = Convert.ToInt32((RoundX * cosA) - (RoundY * sinA) + Ctp.X);
				int Yp = Convert.ToInt32((RoundX * sinA) + (RoundY * cosA) + Ctp.Y);

				PointsInt[i].X = Xp;
				PointsInt[i].Y = Yp;
			}//for (int i = 0; i < 73; i++) end
			//1개의 점을 추가하는 이유는 filling을 하려면 폐곡선이 되어야 하기 때문이다.

			//##Filling
			if (_BrushShow)
			{
				if (Brush is System.Drawing.Drawing2D.PathGradientBrush)
				{
					System.Drawing.Drawing2D.PathGradientBrush lB = new System.Drawing.Drawing2D.PathGradientBrush(PointsInt);
					lB.CenterColor = (Brush as System.Drawing.Drawing2D.PathGradientBrush).CenterColor;
					lB.SurroundColors = (Brush as System.Drawing.Drawing2D.PathGradientBrush).SurroundColors;
					grp.FillPolygon(lB, PointsInt);
					lB.Dispose();
				}//if (this.Brush is System.Drawing.Drawing2D.PathGradientBrush) end
				else if (Brush is System.Drawing.SolidBrush)
				{
					System.Drawing.SolidBrush lB = (System.Drawing.SolidBrush)Brush.Clone();
					lB.Color = Color.FromArgb(_Alpha, lB.Color);
					grp.FillPolygon(lB, PointsInt);
					lB.Dispose();
				}//if (this.Brush is System.Drawing.SolidBrush) end
				else
				{
					grp.FillPolygon(Brush, PointsInt);
				}//if (this.Brush is System.Drawing.Drawing2D.PathGradientBrush) else end
			}//if (_BrushShow) end

			//##Line
			Pen lPen = (Pen)Pen.Clone();
			lPen.Color = Color.FromArgb(_Alpha, lPen.Color);
			// Antialiasing stays set on grp after this call and affects whatever is drawn next.
			grp.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			grp.DrawPolygon(lPen, PointsInt);

			//##Free
			lPen.Dispose();
			PointsInt = (Point[])Redim(PointsInt, 0);

			//##Draw Info
			DrawInfo(grp);
		}//public override void Draw(Graphics grp) end

		public override void Drawing(IntPtr hdc, Point fromPt, Point toPt)
		{
			MyShape.Ellipse(hdc, fromPt.X, fromPt.Y, toPt.X, toPt.Y);
		}//public override void Drawing(IntPtr hdc, Point fromPt, Point toPt) end
        /// <summary>
        /// Moves the centre by the mouse delta and redraws the polygon without changing the stored
        /// points.
        /// </summary>
        public override void Dragging(IntPtr hdc, Point fromPt, Point toPt)
        {
			PointF Ctp = new PointF(0, 0);
			Ctp.X = GetCenterPointInZoom().X + toPt.X - fromPt.X;
			Ctp.Y = GetCenterPointInZoom().Y + toPt.Y - fromPt.Y;

			double Theta = Angle;
			double WidthValue = GetMyWidth() * Owner.Zoom / 2;
			double HeightValue = GetMyHeight() * Owner.Zoom / 2;
			double cosA = Math.Cos(Theta);
			double sinA = Math.Sin(Theta);

			Point[] PointsInt = new Point[0];
			PointsInt = (Point[])Redim(PointsInt, 73);

			for (int i = 0; i < 73; i++)
			{
				double RoundX = WidthValue * Math.Sin(i * Math.PI / 36);
				double RoundY = HeightValue * Math.Cos(i * Math.PI / 36);

				int Xp = Convert.ToInt32((RoundX * cosA) - (RoundY * sinA) + Ctp.X);
				int Yp = Convert.ToInt32((RoundX * sinA) + (RoundY * cosA) + Ctp.Y);

				PointsInt[i].X = Xp;
				PointsInt[i].Y = Yp;
			}//for (int i = 0; i < 73; i++) end
			//1개의 점을 추가하는 이유는 filling을 하려면 폐곡선이 되어야 하기 때문이다.

			MyShape.Polygon(hdc, PointsInt, 72);
			PointsInt = (Point[])Redim(PointsInt, 0);
        }//public override void Dragging(IntPtr hdc, Point fromPt, Point toPt) end

        /// <summary>
        /// Takes half of the unzoomed edge lengths 0-1 and 1-2 as the semi-axes, so they are
        /// measured even when the shape is rotated. The area is PI times their product.
        /// </summary>
        public override string GetInfo(Graphics grp)
		{
			//##Area
			string ResultString = "Area=";
			double WidthValue = GetLengthInPixel(this.ThePoints[0], this.ThePoints[1]) / 2.0f;
			double HeightValue = GetLengthInPixel(this.ThePoints[1], this.ThePoints[2]) / 2.0f;

			double piRatioSquared = Math.PI * Owner.Ratio * Owner.Ratio;
			double dpiSquared = grp.DpiX * grp.DpiX;
			double AreaValue;


			switch (Owner.UnitType)
			{
				case MyUnitType.Pixel:
					AreaValue = System.Math.Round(piRatioSquared * WidthValue * HeightValue, 2);
					ResultString += AreaValue.ToString() + "Pixel(s)2";
					break;

				case MyUnitType.Millimeter:
					AreaValue = System.Math.Round((piRatioSquared / dpiSquared) * WidthValue * HeightValue * 25.4 * 25.4, 2);
					ResultString += AreaValue.ToString() + "MM2";
					break;

				case MyUnitType.Centimeter:
					AreaValue = System.Math.Round(((piRatioSquared / dpiSquared) * WidthValue * HeightValue * 25.4 * 25.4) / 100.0, 2);
					ResultString += AreaValue.ToString() + "CM2";
					break;

				case MyUnitType.Decimeter:
					AreaValue = System.Math.Round(((piRatioSquared / dpiSquared) * WidthValue * HeightValue * 25.4 * 25.4) / 10000.0, 2);
					ResultString += AreaValue.ToString() + "DM2";
					break;

				case MyUnitType.Meter:
					AreaValue = System.Math.Round(((piRatioSquared / dpiSquared) * WidthValue * HeightValue * 25.4 * 25.4) / 1000000.0, 2);
					ResultString += AreaValue.ToString() + "M2";
					break;

				case MyUnitType.Inch:
					AreaValue = System.Math.Round((piRatioSquared / dpiSquared) * WidthValue * HeightValue, 2);
					ResultString += AreaValue.ToString() + "Inch2";
					break;
			}//switch (Owner.UnitType) end

			return ResultString;
		}//public override string GetInfo(Graphics grp) end

		public override void Rotating(IntPtr hdc, PointF centerPt, float angle)
		{
			base.Rotating(hdc, centerPt, angle);
		}//public override void Rotating(IntPtr hdc, PointF centerPt, float angle) end

		#endregion
	}
}
