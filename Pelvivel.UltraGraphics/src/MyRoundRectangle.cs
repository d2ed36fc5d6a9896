using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// Rectangle drawn with rounded corners. Points, handles, hit-testing and area are inherited
	/// from MyRectangle.
	/// </summary>
	public class MyRoundRectangle : MyRectangle
	{
		/// <summary>
		/// Outline path of rect whose corner arcs have diameter cornerRadius * 2.
		/// </summary>
		GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
        {
			GraphicsPath roundedRect = new GraphicsPath();
			roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
			roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - cornerRadius * 2, rect.Y);
			roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
			roundedRect.AddLine(rect.Right, rect.Y + cornerRadius * 2, rect.Right, rect.Y + rect.Height - cornerRadius * 2);
			roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y + rect.Height - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 0, 90);
			roundedRect.AddLine(rect.Right - cornerRadius * 2, rect.Bottom, rect.X + cornerRadius * 2, rect.Bottom);
			roundedRect.AddArc(rect.X, rect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 90, 90);
			roundedRect.AddLine(rect.X, rect.Bottom - cornerRadius * 2, rect.X, rect.Y + cornerRadius * 2);
			roundedRect.CloseFigure();

			return roundedRect;
		}//GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius) end


		public MyRoundRectangle(MyCAD AOwner) : base(AOwner)
        {
		}//public MyRoundRectangle(MyCAD AOwner) : base(AOwner) end


        public override void Dispose()
        {
            base.Dispose();
        }


        /// <summary>
        /// The path is built on the unrotated box moved to the origin. The graphics transform then
        /// places it at the rotated position of corner 0 and applies Angle.
        /// </summary>
        public override void Draw(Graphics grp)
		{
			Point[] PointsInt = new Point[0];
			PointsInt = (Point[])Redim(PointsInt, GetPointsCount());

			for (int i = 0; i < GetPointsCount(); i++)
            {
				//회전되지 않은 좌표
				PointsInt[i] = Point.Round(RotateAPoint(GetPointInZoom(i), GetCenterPointInZoom(), -1*Angle));
			}//for (int i = 0; i < GetPointsCount(); i++) end

			//##Move Ctp to old location
			Point DiffPt = new Point();
			DiffPt.X = PointsInt[0].X;
			DiffPt.Y = PointsInt[0].Y;

			//centerPt 회전에 따른 필요한 점을 구함
			Point diffOrigin = Point.Round(RotateAPoint(PointsInt[0], GetCenterPointInZoom(), Angle));

			//회전되지 않은 좌표를 0,0으로 이동시킴
			for (int i = 0; i < 4; i++)
			{
				PointsInt[i].X += -1 * DiffPt.X;
				PointsInt[i].Y += -1 * DiffPt.Y;
			}//for (int i = 0; i < 4; i++) end

			//0,0으로 이동된 좌표를 가지고 원을 구함
			Rectangle lR = new System.Drawing.Rectangle(PointsInt[0].X, PointsInt[0].Y, PointsInt[1].X - PointsInt[0].X, PointsInt[2].Y - PointsInt[1].Y);
			System.Drawing.Drawing2D.GraphicsPath lPath = null;

			// When zoomed out, the radius scales with zoom but never goes below 1. Worked example:
			// zoom 0.5 gives 8, and zoom 0.05 gives 0.8, which becomes 1. At zoom 1 or more, the
			// radius stays at 16 unless a side is under 48 px, where integer division by 16 gives
			// less than 3 and the radius drops to 1.
			if (Owner.Zoom < 1.0)
            {
				if (16 * Owner.Zoom < 1.0)
					lPath = CreateRoundedRectanglePath(lR, 1);
				else
                  	lPath = CreateRoundedRectanglePath(lR, Convert.ToInt32(16 * Owner.Zoom));
			}//if (Owner.Zoom < 1.0) end
			else
			{
				if (lR.Size.Width / 16 < 3 || lR.Size.Height / 16 < 3)
				{
					lPath = CreateRoundedRectanglePath(lR, 1);
				}
				else
                {
					lPath = CreateRoundedRectanglePath(lR, 16);
				}
			}//if (Owner.Zoom < 1.0) else end

			Pen lPen = (Pen)Pen.Clone();
			lPen.Color = Color.FromArgb(_Alpha, lPen.Color);

			System.Drawing.Drawing2D.Matrix lOldTransform = grp.Transform;
			grp.TranslateTransform(diffOrigin.X, diffOrigin.Y);
			// Angle is in radians, while RotateTransform takes degrees.
			grp.RotateTransform(Convert.ToSingle(Angle * 180.0 / Math.PI));
			
			grp.DrawPath(lPen, lPath);

			//##Filling
			if (_BrushShow)
			{
				if (Brush is System.Drawing.Drawing2D.PathGradientBrush)
				{
					System.Drawing.Drawing2D.PathGradientBrush lB = new System.Drawing.Drawing2D.PathGradientBrush(PointsInt);
					lB.CenterColor = (Brush as System.Drawing.Drawing2D.PathGradientBrush).CenterColor;
					lB.SurroundColors = (Brush as System.Drawing.Drawing2D.PathGradientBrush).SurroundColors;
					grp.FillPath(lB, lPath);
					lB.Dispose();
				}//if (this.Brush is System.Drawing.Drawing2D.PathGradientBrush) end
				else if (Brush is System.Drawing.SolidBrush)
				{
					System.Drawing.SolidBrush lB = (System.Drawing.SolidBrush)Brush.Clone();
					lB.Color = Color.FromArgb(_Alpha, lB.Color);
					grp.FillPath(lB, lPath);
					lB.Dispose();
				}//if (this.Brush is System.Drawing.SolidBrush) end
				else
				{
					grp.FillPath(Brush, lPath);
				}//if (this.Brush is System.Drawing.Drawing2D.PathGradientBrush) else end
			}//if (_BrushShow) end

			// Restores the matrix so that DrawInfo and later shapes are drawn untransformed.
			grp.Transform = lOldTransform;//Matrix 복원
			lOldTransform.Dispose();
			lPath.Dispose();
			lPen.Dispose();
            
			PointsInt = (Point[])Redim(PointsInt, 0);
			DrawInfo(grp);
		}//public override void Draw(Graphics grp) end
    }
}
