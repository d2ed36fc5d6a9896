using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// Four-point shape stored in ThePoints in click order. Index 0 is the first click and index 2
	/// the opposite corner. Index 1 shares row 0 and column 2, and index 3 shares column 0 and row
	/// 2. Subclasses reuse this order for hit-testing and resizing.
	/// </summary>
	public class MyRectangle : MyShape 
	{
		#region -[GetIntersection]

        private bool IsAtLeftTop(PointF CtPoint, PointF BPoint)
		{
			bool result = false;
			if (BPoint.X <= CtPoint.X && BPoint.Y <= CtPoint.Y)
				result = true;//BPoint가 CtPoint의 왼쪽 위에 있다.
			return result;
		}

		private bool IsAtRightTop(PointF CtPoint, PointF BPoint)
        {
			bool result = false;
			if (BPoint.X >= CtPoint.X && BPoint.Y <= CtPoint.Y)
				result = true;//BPoint가 CtPoint의 오른쪽 위에 있다.
			return result;
		}

		private bool IsAtLeftBottom(PointF CtPoint, PointF BPoint)
		{
			bool result = false;
			if (BPoint.X <= CtPoint.X && BPoint.Y >= CtPoint.Y)
				result = true;//BPoint가 CtPoint의 왼쪽 아래에 있다.
			return result;
		}

		private bool IsAtRightBottom(PointF CtPoint, PointF BPoint)
		{
			bool result = false;
			if (BPoint.X >= CtPoint.X && BPoint.Y >= CtPoint.Y)
				result = true;//BPoint가 CtPoint의 오른쪽 아래에 있다.
			return result;
		}

		#endregion
		
		#region -[Constructor]

		public MyRectangle( MyCAD AOwner ) : base( AOwner )
		{
		}

		#endregion

		#region -[public method]

		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// The first click stores one point. The second click adds the other three, so the count
		/// goes from 1 to 4. IsDrawingFinished depends on that count.
		/// </summary>
		public override void AddPointByMouse(Point aPoint)
		{
			if (GetPointsCount() == 0)
            {
				AddPoint(aPoint);
            }
            else
            {
				// The new corners are built from the zoomed first point, so the row of index 1 and
				// the column of index 3 line up with what was seen on screen.
				PointF firstPoint = GetPointInZoom(0);
				AddPoint(new PointF(aPoint.X, firstPoint.Y));//3번
				AddPoint((PointF)aPoint);//2번
				AddPoint(new PointF(firstPoint.X, aPoint.Y));//1번
			}//if (GetPointsCount() == 0) else end
		}//public override void AddPointByMouse(Point aPoint) end

        /// <summary>
        /// Rubber-band preview of a move. The stored points are not changed. It needs at least four
        /// points because indices 0 to 3 are read directly.
        /// </summary>
        public override void Dragging(IntPtr hdc, Point fromPt, Point toPt)
        {
			int DiffX = 0, DiffY = 0;
			Point[] PointsInt = new Point[0];

			GetDxDy(fromPt, toPt, ref DiffX, ref DiffY);//차이를 구한다.

			// Every point is shifted by the same mouse delta, so the outline keeps its shape and
			// rotation.
			PointsInt = (Point[])Redim(PointsInt, GetPointsCount());//구해진 차이만큼 더해서 다시 그릴 좌표를 구한다.
			for (int i = 0; i < GetPointsCount(); i++)
			{
				PointsInt[i] = Point.Round(GetPointInZoom(i));
				PointsInt[i].X += DiffX;
				PointsInt[i].Y += DiffY;
			}//for (int i = 0; i < GetPointsCount(); i++) end

			//구해진 좌표대로 점을 찍고 선을 그린다.
			MyShape.MoveToEx(hdc, PointsInt[0].X, PointsInt[0].Y, 0);
			MyShape.LineTo(hdc, PointsInt[1].X, PointsInt[1].Y);
			MyShape.LineTo(hdc, PointsInt[2].X, PointsInt[2].Y);
			MyShape.LineTo(hdc, PointsInt[3].X, PointsInt[3].Y);
			MyShape.LineTo(hdc, PointsInt[0].X, PointsInt[0].Y);
			PointsInt = (Point[])Redim(PointsInt, 0);
		}//public override void Dragging(IntPtr hdc, Point fromPt, Point toPt) end


        /// <summary>
        /// The brush and pen are cloned before alpha is applied, so the shared Brush and Pen keep
        /// their own colours.
        /// </summary>
        public override void Draw(Graphics grp)
		{
			Point[] PointsInt = new Point[0];
			PointsInt = (Point[])Redim(PointsInt, GetPointsCount());
			for (int i = 0; i < GetPointsCount(); i++)
				PointsInt[i] = Point.Round(GetPointInZoom(i));

			//##Filling
			if (_BrushShow)
			{
				if (this.Brush is System.Drawing.Drawing2D.PathGradientBrush)
				{
					// The gradient brush is rebuilt on the current polygon so the gradient follows
					// the shape. Only the centre and surround colours are copied from the
					// configured brush.
					System.Drawing.Drawing2D.PathGradientBrush lB = new System.Drawing.Drawing2D.PathGradientBrush(PointsInt);
					lB.CenterColor = (this.Brush as System.Drawing.Drawing2D.PathGradientBrush).CenterColor;
					lB.SurroundColors = (this.Brush as System.Drawing.Drawing2D.PathGradientBrush).SurroundColors;
					grp.FillPolygon(lB, PointsInt);
					lB.Dispose();
				}//if (this.Brush is System.Drawing.Drawing2D.PathGradientBrush) end
				else if (this.Brush is System.Drawing.SolidBrush)
				{
					System.Drawing.SolidBrush lB = (System.Drawing.SolidBrush)this.Brush.Clone();
					lB.Color = Color.FromArgb(this._Alpha, lB.Color);
					grp.FillPolygon(lB, PointsInt);
					lB.Dispose();
				}//if (this.Brush is System.Drawing.SolidBrush) end
				else
				{
					grp.FillPolygon(this.Brush, PointsInt);
				}//if (this.Brush is System.Drawing.Drawing2D.PathGradientBrush) else end
			}//if (_BrushShow) end

			//##Line
            Pen lPen = (Pen)this.Pen.Clone();
			lPen.Color = Color.FromArgb(this._Alpha, lPen.Color);
			grp.DrawPolygon(lPen, PointsInt);

            //##Free
			lPen.Dispose();
			PointsInt = (Point[])Redim(PointsInt, 0);

			//##Draw Info
			DrawInfo(grp);
		}//public override void Draw(Graphics grp) end


        /// <summary>
        /// Handles 0 to 3 are the corners. Handle 4 is the middle of edge 0-1, 5 the middle of edge
        /// 1-2, 6 the middle of edge 3-2, and 7 the middle of edge 0-3. Midpoints are taken on the
        /// unrotated box, then every handle is rotated back by Angle.
        /// </summary>
        public override void DrawHot(Graphics grp)
		{
			int i;
			PointF[] hotPoints = new PointF[8];

			for (i = 0; i < 4; i++)
				hotPoints[i] = RotateAPoint(GetPointInZoom(i), GetCenterPoint(), 0 - Angle);//일단 원위치로 회전 복귀하고

			hotPoints[4] = new PointF(hotPoints[0].X + (hotPoints[1].X - hotPoints[0].X) / 2.0f, hotPoints[0].Y);
			hotPoints[5] = new PointF(hotPoints[1].X, hotPoints[1].Y + (hotPoints[2].Y - hotPoints[1].Y) / 2.0f);
			hotPoints[6] = new PointF(hotPoints[3].X + (hotPoints[2].X - hotPoints[3].X) / 2.0f, hotPoints[2].Y); 
			hotPoints[7] = new PointF(hotPoints[0].X, hotPoints[1].Y + (hotPoints[2].Y - hotPoints[1].Y) / 2.0f);

			if (Owner.HotShow)
			{
				// Rotation mode shows only the four corner handles, matching the indices
				// InWhichHot accepts in that mode.
				if (Owner.DrawType == MyDrawType.RotateSelecting)
				{
					for (i = 0; i < 4; i++)
                    {
						hotPoints[i] = RotateAPoint(hotPoints[i], GetCenterPoint(), this.Angle);
						Owner.DrawSquare(grp, this, hotPoints[i]);
					}//for (i = 0; i < 4; i++) end
				}
				else //Scaling, Resizing, Dragging
                {
					for (i = 0; i < 8; i++)
					{
						hotPoints[i] = RotateAPoint(hotPoints[i], GetCenterPoint(), this.Angle);
						Owner.DrawSquare(grp, this, hotPoints[i]);
					}//for (i = 0; i < 8; i++) end
				}	

				//Text out point
				Owner.DrawDiamond(grp, this, ZoomedValuePt(TextOutPoint), false);
			}//if (Owner.HotShow) end

			hotPoints = (PointF[])Redim(hotPoints, 0);
		}//public override void DrawHot(Graphics grp) end


        public override void Drawing(IntPtr hdc, Point fromPt, Point toPt)
        {
            MyShape.Rectangle(hdc, fromPt.X, fromPt.Y, toPt.X, toPt.Y);
        }//public override void Drawing(IntPtr hdc, Point fromPt, Point toPt) end


		/// <summary>
		/// Works in model coordinates, not zoomed ones. Use GetCenterPointInZoom for screen
		/// positions.
		/// </summary>
		public override PointF GetCenterPoint()
		{
			return GetIntersection(this.ThePoints[0], this.ThePoints[1], this.ThePoints[2], this.ThePoints[3]);
		}//public override PointF GetCenterPoint() end


		public override PointF GetCenterPointInZoom()
		{
			return new PointF(0, 0)
			{
				X = Convert.ToSingle(this.GetCenterPoint().X * Owner.Zoom),
				Y = Convert.ToSingle(this.GetCenterPoint().Y * Owner.Zoom)
			};
		}


        /// <summary>
        /// Width and height are the sides 0-1 and 1-2, so they hold when the shape is rotated. Worked
        /// example at 96 dpi with Ratio 1: a 96 by 96 px box gives 9216 Pixel(s)2, 1 Inch2, 645.16
        /// MM2 and 6.45 CM2.
        /// </summary>
        public override string GetInfo(Graphics grp)
		{
			//##Area
			string ResultString = "Area=";
			PointF sharedCorner = new PointF(0, 0);
			
			sharedCorner.X = this.ThePoints[1].X;
			sharedCorner.Y = this.ThePoints[1].Y;

        	double WidthValue = GetLengthInPixel(this.ThePoints[0], sharedCorner);
			double HeightValue = GetLengthInPixel(sharedCorner, this.ThePoints[2]);

			// Ratio and dpi are both squared because the value is an area. Dividing by dpi squared
			// gives square inches, and multiplying by 25.4 squared gives square millimetres.
			double ratioSquared = Owner.Ratio * Owner.Ratio;
			double dpiSquared = grp.DpiX * grp.DpiX;
			double AreaValue;

			switch (Owner.UnitType)
			{
				case MyUnitType.Pixel:
					AreaValue = System.Math.Round(ratioSquared * WidthValue * HeightValue, 2);
					ResultString += AreaValue.ToString() + "Pixel(s)2";
					break;

				case MyUnitType.Millimeter:
					AreaValue = System.Math.Round((ratioSquared / dpiSquared) * WidthValue * HeightValue * 25.4 * 25.4, 2);
					ResultString += AreaValue.ToString() + "MM2";
					break;

				case MyUnitType.Centimeter:
					AreaValue = System.Math.Round(((ratioSquared / dpiSquared) * WidthValue * HeightValue * 25.4 * 25.4) / 100.0, 2);
					ResultString += AreaValue.ToString() + "CM2";
					break;

				case MyUnitType.Decimeter:
					AreaValue = System.Math.Round(((ratioSquared / dpiSquared) * WidthValue * HeightValue * 25.4 * 25.4) / 10000.0, 2);
					ResultString += AreaValue.ToString() + "DM2";
					break;

				case MyUnitType.Meter:
					AreaValue = System.Math.Round(((ratioSquared / dpiSquared) * WidthValue * HeightValue * 25.4 * 25.4) / 1000000.0, 2);
					ResultString += AreaValue.ToString() + "M2";
					break;

				case MyUnitType.Inch:
					AreaValue = System.Math.Round((ratioSquared / dpiSquared) * WidthValue * HeightValue, 2);
					ResultString += AreaValue.ToString() + "Inch2";
					break;
			}//switch (Owner.UnitType) end
			return ResultString;
		}//public override string GetInfo(Graphics grp) end


        /// <summary>
        /// Uses the same handle layout as DrawHot. Each handle is a square of side 2 * HotSize
        /// centred on the handle. Later indices overwrite earlier ones, so the highest matching
        /// index wins, and -1 means no handle was hit. The result is also kept in SelectedHotId for
        /// the sizing methods.
        /// </summary>
        public override int InWhichHot(Point aPoint)
		{
            PointF[] hotPoints = new PointF[8];
			Rectangle aRectangle;

			int i;

			for (i = 0; i < 4; i++)
				hotPoints[i] = RotateAPoint(GetPointInZoom(i), GetCenterPoint(), 0 - Angle);//일단 원위치로 회전 복귀하고

			hotPoints[4] = new PointF(hotPoints[0].X + (hotPoints[1].X - hotPoints[0].X) / 2.0f, hotPoints[0].Y);
			hotPoints[5] = new PointF(hotPoints[1].X, hotPoints[1].Y + (hotPoints[2].Y - hotPoints[1].Y) / 2.0f);
			hotPoints[6] = new PointF(hotPoints[3].X + (hotPoints[2].X - hotPoints[3].X) / 2.0f, hotPoints[2].Y);
			hotPoints[7] = new PointF(hotPoints[0].X, hotPoints[1].Y + (hotPoints[2].Y - hotPoints[1].Y) / 2.0f);

			//각 히트포인트를 회전한만큼 회전한다.
			for (i = 0; i < 8; i++)
            {
				hotPoints[i] = RotateAPoint(hotPoints[i], GetCenterPoint(), this.Angle);
			}//for (i = 0; i < 8; i++) end

			SelectedHotId = -1;
						
			if (Owner.DrawType == MyDrawType.RotateSelecting)
			{
				for (i = 0; i < 4; i++)
				{
					aRectangle = new Rectangle(Convert.ToInt32(hotPoints[i].X - Owner.HotSize), Convert.ToInt32(hotPoints[i].Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
					if (aRectangle.Contains(aPoint))
						SelectedHotId = i;
				}//for (i = 0; i < 4; i++) end
			}
			else
			{
				for (i = 0; i < 8; i++)
				{
					aRectangle = new Rectangle(Convert.ToInt32(hotPoints[i].X - Owner.HotSize), Convert.ToInt32(hotPoints[i].Y - Owner.HotSize), Owner.HotSize * 2, Owner.HotSize * 2);
					if (aRectangle.Contains(aPoint))
						SelectedHotId = i;
				}//for (i = 0; i < 8; i++) end
			}//if (Owner.DrawType == MyDrawType.RotateSelecting) else end

			hotPoints = (PointF[])Redim(hotPoints, 0);
			return SelectedHotId;
		}//public override int InWhichHot(Point aPoint) end


        /// <summary>
        /// Builds a GDI polygon region from the zoomed points and tests the click inside it. The
        /// region handle is deleted before returning so no GDI object is left behind.
        /// </summary>
        public override bool IsClickedMe(Point aPoint)
		{
			bool result = false;
			IntPtr hRgn;
			int i;
			Point[] PointsInt = new Point[0];
			PointsInt = (Point[])Redim(PointsInt, GetPointsCount());
			for (i = 0; i < GetPointsCount(); i++)
			{
				PointsInt[i].X = Convert.ToInt32(GetPointInZoom(i).X);
				PointsInt[i].Y = Convert.ToInt32(GetPointInZoom(i).Y);
			}//for (i = 0; i < GetPointsCount(); i++) end

			hRgn = CreatePolygonRgn(PointsInt, GetPointsCount(), ALTERNATE);
			result = PtInRegion(hRgn, aPoint.X, aPoint.Y);
			PointsInt = (Point[])Redim(PointsInt, 0);
			DeleteObject(hRgn);
			return result;
		}//public override bool IsClickedMe(Point aPoint) end


        public override bool IsDrawingFinished(MouseButtons mb, Point msMovePt)
        {
			return GetPointsCount() == 4;
        }//public override bool IsDrawingFinished(MouseButtons mb, Point msMovePt) end

        /// <summary>
        /// Preview only: it draws the outline rotated by angle around centerPt without changing
        /// ThePoints.
        /// </summary>
        public override void Rotating(IntPtr hdc, PointF centerPt, float angle)
        {
			Point[] PointsInt = new Point[0];
			PointsInt = (Point[])Redim(PointsInt, GetPointsCount());

			for (int i = 0; i < GetPointsCount(); i++)
			{
				PointsInt[i] = Point.Round(RotateAPoint(GetPointInZoom(i), centerPt, angle));
			}//for (int i = 0; i < GetPointsCount(); i++) end

			MyShape.MoveToEx(hdc, PointsInt[0].X, PointsInt[0].Y, 0);
			MyShape.LineTo(hdc, PointsInt[1].X, PointsInt[1].Y);
			MyShape.LineTo(hdc, PointsInt[2].X, PointsInt[2].Y);
			MyShape.LineTo(hdc, PointsInt[3].X, PointsInt[3].Y);
			MyShape.LineTo(hdc, PointsInt[0].X, PointsInt[0].Y);
			PointsInt = (Point[])Redim(PointsInt, 0);
		}//public override void Rotating(IntPtr hdc, PointF centerPt, float angle) end


        /// <summary>
        /// Commits a handle drag into ThePoints. dPoint arrives in zoomed coordinates and is
        /// divided by Zoom first. Worked example: at Zoom 2, a mouse position of (200,100) becomes
        /// (100,50). Ctp is captured before any point moves, so every rotation here uses the same
        /// pivot.
        /// </summary>
        public override void SizeChangeValue(PointF oPoint, PointF dPoint)
        {
			PointF[] PointsInt = new PointF[0];
			PointsInt = (PointF[])Redim(PointsInt, 4);

			for (int i = 0; i < 4; i++)
				PointsInt[i] = GetPointInZoom(i);
			
			PointF Ctp = GetCenterPoint();

			//Zoom, Scroll해서 조정된 Hotpoint위치를 비율로 계산함.
			dPoint.X = Convert.ToSingle(dPoint.X / Owner.Zoom);
			dPoint.Y = Convert.ToSingle(dPoint.Y / Owner.Zoom);

			int movingIndex = 0;
			int Post1 = 0;
			int Post2 = 0;
			// For a corner handle, movingIndex is the corner itself. Post1 shares its row and takes
			// only the Y change, and Post2 shares its column and takes only the X change. For an
			// edge handle, Post1 and Post2 are the two ends of that edge.
			switch (SelectedHotId)
			{
				case 0:
					movingIndex = 0;
					Post1 = 1;
					Post2 = 3;
					break;
				case 1:
					movingIndex = 1;
					Post1 = 0;
					Post2 = 2;
					break;
				case 2:
					movingIndex = 2;
					Post1 = 3;
					Post2 = 1;
					break;
				case 3:
					movingIndex = 3;
					Post1 = 2;
					Post2 = 0;
					break;
				case 4:
					movingIndex = 0;
					Post1 = 0;
					Post2 = 1;
					break;
				case 5:
					movingIndex = 1;
					Post1 = 1;
					Post2 = 2;
					break;
				case 6:
					movingIndex = 2;
					Post1 = 2;
					Post2 = 3;
					break;
				case 7:
					movingIndex = 3;
					Post1 = 3;
					Post2 = 0;
					break;
			}//switch (SelectedHotId) end

			//회전하기 전의 값을 구한다.
			float TempAngle = this.Angle;
			SetShapeAngle(0 - TempAngle);
			PointF osLt = ZoomedValuePt(GetLeftTop());
			PointF osRb = ZoomedValuePt(GetRightBottom());
			PointF osRt = ZoomedValuePt(GetRightTop());
			PointF osLb = ZoomedValuePt(GetLeftBottom());
			SetShapeAngle(TempAngle);

			//회전했을 때 움직일 점을 기준점을 중심으로 회전 시킨다.
			PointF unrotatedFrom = RotateAPoint(ThePoints[movingIndex], Ctp, TempAngle * -1);
			//움직일 점을 기준점을 중심으로 회전 시키고 Zoom을 적용한 점
			PointF unrotatedTo = RotateAPoint(dPoint, Ctp, TempAngle * -1);

			float DiffX = unrotatedTo.X - unrotatedFrom.X;
			float DiffY = unrotatedTo.Y - unrotatedFrom.Y;

			// An edge handle may move only across its edge. Handles 4 and 6 lose the X change, and
			// handles 5 and 7 lose the Y change.
			if (SelectedHotId > 3)
			{//중간 점을 움직일 때는 움직이는 방향의 이동값을 0으로 만든다.
				if (movingIndex == 0 || movingIndex == 2)
					DiffX = 0;
				if (movingIndex == 1 || movingIndex == 3)
					DiffY = 0;
			}//if (SelectedHotId > 3) end

			//x값과 y값을 변경하여 짝을 이루는 x,y값을 맞춰줌
			//이 아래 부분은 최종 결과값이다.

			//움직이는 점 이동: 점을 옮기고 회전
			if (SelectedHotId < 4)
			{//기준점을 거꾸로 회전시킨 상태에서 차이값을 적용한 후 원위치로 복귀
				ThePoints[movingIndex] = RotateAPoint(unrotatedTo, Ctp, TempAngle);
			}

			//후속 점 이동: 회전 먼저 시키고 좌표를 옮김
			ThePoints[Post1] = RotateAPoint(ThePoints[Post1], Ctp, TempAngle * -1);//원 위치로 복귀
			ThePoints[Post1].Y = ThePoints[Post1].Y + DiffY;//y값만 이동
			if (SelectedHotId > 3) ThePoints[Post1].X = ThePoints[Post1].X + DiffX;//Scaling일때만 x 값 이동
			ThePoints[Post1] = RotateAPoint(ThePoints[Post1], Ctp, TempAngle);//다시 기울임

			ThePoints[Post2] = RotateAPoint(ThePoints[Post2], Ctp, TempAngle * -1);//원 위치로 복귀
			ThePoints[Post2].X = ThePoints[Post2].X + DiffX;//x값만 이동
			if (SelectedHotId > 3) ThePoints[Post2].Y = ThePoints[Post2].Y + DiffY;
			ThePoints[Post2] = RotateAPoint(ThePoints[Post2], Ctp, TempAngle);//다시 기울임

			PointsInt = (PointF[])Redim(PointsInt, 0);
			// The corners have changed, so the cached centre is recomputed for the next draw and
			// hit-test.
			CenterPoint = ComputeCenterPoint();
		}//public override void SizeChangeValue(PointF oPoint, PointF dPoint) end


		/// <summary>
		/// Live preview of SizeChangeValue in zoomed coordinates. It works on a copy and leaves
		/// ThePoints unchanged. SelectedHotId must be 0 to 7, otherwise the indices stay at -1.
		/// </summary>
		public override void Sizing(IntPtr hdc, Point fromPt, Point toPt)
		{
			PointF[] PointsInt = new PointF[0];
			base.Sizing(hdc, fromPt, toPt);
			PointsInt = (PointF[])Redim(PointsInt, 4);
			for (int i = 0; i < 4; i++)
				PointsInt[i] = GetPointInZoom(i);

			PointF Ctp = GetCenterPointInZoom();
			int movingIndex = -1;
			int Post1 = -1;
			int Post2 = -1;

			switch (SelectedHotId)
			{
				case 0:
					movingIndex = 0;
					Post1 = 1;
					Post2 = 3;
					break;
				case 1:
					movingIndex = 1;
					Post1 = 0;
					Post2 = 2;
					break;
				case 2:
					movingIndex = 2;
					Post1 = 3;
					Post2 = 1;
					break;
				case 3:
					movingIndex = 3;
					Post1 = 2;
					Post2 = 0;
					break;
				case 4:
					movingIndex = 0;
					Post1 = 0;
					Post2 = 1;
					break;
				case 5:
					movingIndex = 1;
					Post1 = 1;
					Post2 = 2;
					break;
				case 6:
					movingIndex = 2;
					Post1 = 2;
					Post2 = 3;
					break;
				case 7:
					movingIndex = 3;
					Post1 = 3;
					Post2 = 0;
					break;
			}//switch (SelectedHotId) end

			float TempAngle = this.Angle;//회전하기 전의 값을 구한다.
			SetShapeAngle(0 - TempAngle);
			PointF osLt = ZoomedValuePt(GetLeftTop());
			PointF osRb = ZoomedValuePt(GetRightBottom());
			PointF osRt = ZoomedValuePt(GetRightTop());
			PointF osLb = ZoomedValuePt(GetLeftBottom());
			SetShapeAngle(TempAngle);

			PointF unrotatedFrom = RotateAPoint(PointsInt[movingIndex], Ctp, 0 - TempAngle);//회전했을 때 움직일 점을 기준점을 중심으로 회전 시킨다.
			PointF unrotatedTo = RotateAPoint((PointF)toPt, Ctp, 0 - TempAngle);//움직일 점을 기준점을 중심으로 회전 시키고 Zoom을 적용한 점

			float DiffX = 0;
			float DiffY = 0;

			// Same corner and edge rules as SizeChangeValue, but the delta comes from GetDxDy on
			// the unrotated points.
			GetDxDy(unrotatedFrom, unrotatedTo, ref DiffX, ref DiffY);
			if (SelectedHotId > 3)
			{//중간 점을 움직일 때는 움직이는 방향의 이동값을 0으로 만든다.
				if (movingIndex == 0 || movingIndex == 2)
					DiffX = 0;
				if (movingIndex == 1 || movingIndex == 3)
					DiffY = 0;
			}//if (SelectedHotId > 3) end

			//x값과 y값을 변경하여 짝을 이루는 x,y값을 맞춰줌
			if (SelectedHotId < 4)
			{//움직이는 점 이동
				unrotatedFrom.X = unrotatedFrom.X + DiffX;
				unrotatedFrom.Y = unrotatedFrom.Y + DiffY;
			}

			PointsInt[movingIndex] = RotateAPoint(unrotatedFrom, Ctp, TempAngle);//움직이는 점을 원위치로 복귀
			PointsInt[Post1] = RotateAPoint(PointsInt[Post1], Ctp, 0 - TempAngle);//원 위치로 복귀
			PointsInt[Post1].Y = PointsInt[Post1].Y + DiffY;//y값만 이동
			if (SelectedHotId > 3) PointsInt[Post1].X = PointsInt[Post1].X + DiffX;//Scaling일때만 x 값 이동
			PointsInt[Post1] = RotateAPoint(PointsInt[Post1], Ctp, TempAngle);//다시 기울임
			PointsInt[Post2] = RotateAPoint(PointsInt[Post2], Ctp, 0 - TempAngle);//원 위치로 복귀
			PointsInt[Post2].X = PointsInt[Post2].X + DiffX;//x값만 이동
			if (SelectedHotId > 3) PointsInt[Post2].Y = PointsInt[Post2].Y + DiffY;//Scaling일때만 y값 이동
			PointsInt[Post2] = RotateAPoint(PointsInt[Post2], Ctp, TempAngle);//다시 기울임

			MyShape.MoveToEx(hdc, Convert.ToInt32(PointsInt[0].X), Convert.ToInt32(PointsInt[0].Y), 0);
			MyShape.LineTo(hdc, Convert.ToInt32(PointsInt[1].X), Convert.ToInt32(PointsInt[1].Y));
			MyShape.LineTo(hdc, Convert.ToInt32(PointsInt[2].X), Convert.ToInt32(PointsInt[2].Y));
			MyShape.LineTo(hdc, Convert.ToInt32(PointsInt[3].X), Convert.ToInt32(PointsInt[3].Y));
			MyShape.LineTo(hdc, Convert.ToInt32(PointsInt[0].X), Convert.ToInt32(PointsInt[0].Y));

			PointsInt = (PointF[])Redim(PointsInt, 0);
		}//public override void Sizing(IntPtr hdc, Point fromPt, Point toPt) end
		#endregion
	}
}
