/*
 * Editing operations for the MyCAD control: adding shapes from code or from a library, creating
 * and splitting link lines, aligning, reordering, copying and deleting shapes and layers. Most
 * operations that change the drawing follow one pattern. They build or pick shapes and give each a
 * ShapeId from NextShapeId and a ShapeNo equal to the shape count read beforehand. They then pass
 * the shapes to AddShape or DeleteShapeById, record the change with PushtoUndoRedoShapeList, and
 * call Invalidate to repaint. The selection lives in WorkingShapes and the shape being built in
 * WorkingShape, and many methods reset both when done. Link lines and the shapes they join refer
 * to each other by ShapeNo, through StartSpNo/EndSpNo on the line and
 * AddLinklineShape/RemoveLinklineShape on the shape, so both sides are updated together.
 */
using System;
using System.Drawing;
using System.Management;
using System.Threading;
using System.Windows.Forms;

namespace Pelvivel.UltraGraphics
{
	public partial class MyCAD : Control
	{
		#region 代码类
		/// <summary>
		/// Builds one shape of drawType from caller-given points and adds it with an undo step. It
		/// returns the new ShapeId, or -1 when the point count does not fit the type or AddShape
		/// refuses the shape. On success the new shape becomes the only selected shape.
		/// </summary>
		public int AddShapeByCode(MyCAD owner, string shapeName, MyDrawType drawType, PointF[] thePoints, float angle, string text)
		{
			int result = -1;
			int i;
			switch (drawType)
			{
				case MyDrawType.Line:
				case MyDrawType.WaveLine:
				case MyDrawType.RuleLine:
					if (thePoints.Length != 2) return result;
					break;
				case MyDrawType.Rectangle:
				case MyDrawType.Ellipse:
				case MyDrawType.Text:
					if (thePoints.Length != 4) return result;
					break;
				case MyDrawType.PolyLine:
				case MyDrawType.Polygon:
					if (thePoints.Length < 2) return result;
					break;
				case MyDrawType.ElliArc:
					if (thePoints.Length != 3) return result;
					break;
				case MyDrawType.PolyBezier:
					if (thePoints.Length % 3 != 1) return result;
					break;
				default: break;
			}
			//根据坐标系模式对坐标进行修正
			if (_XYMode == MyXYMode.Mode1)
			{ for (i = 0; i < thePoints.Length; i++) { thePoints[i].Y = Height - thePoints[i].Y; } }
			// The flips are made in place on the caller's array, so thePoints holds the changed
			// values after the call. Mode1 mirrors Y only, Mode2 both axes, Mode3 X only; with
			// Height 300, a Mode1 point (10, 50) becomes (10, 250).
			if (_XYMode == MyXYMode.Mode2)
			{ for (i = 0; i < thePoints.Length; i++) { thePoints[i].X = Width - thePoints[i].X; thePoints[i].Y = Height - thePoints[i].Y; } }
			if (_XYMode == MyXYMode.Mode3)
			{ for (i = 0; i < thePoints.Length; i++) { thePoints[i].X = Width - thePoints[i].X; } }
			switch (drawType)//形状类型
			{
				case MyDrawType.Line: WorkingShape = new MyLine(this); break;
				case MyDrawType.LinkLine: WorkingShape = new MyLinkLine(this); break;
				case MyDrawType.PolyLine: WorkingShape = new MyPolyLine(this); break;
				case MyDrawType.Polygon: WorkingShape = new MyPolygon(this); break;
				case MyDrawType.RuleLine: WorkingShape = new MyRuleLine(this); break;
				case MyDrawType.Rectangle: WorkingShape = new MyRectangle(this); break;
				case MyDrawType.Ellipse: WorkingShape = new MyEllipse(this); break;
				case MyDrawType.LineLinkLine: WorkingShape = new MyLineLinkLine(this); break;
				case MyDrawType.Text: WorkingShape = new MyText(this); break;
				case MyDrawType.ElliArc: WorkingShape = new MyElliArc(this); break;
				case MyDrawType.PolyBezier: WorkingShape = new MyPolyBezier(this); break;
				case MyDrawType.RoundRectangle: WorkingShape = new MyRoundRectangle(this); break;
				case MyDrawType.WaveLine: WorkingShape = new MyWaveLine(this); break;
				case MyDrawType.FreeLine: WorkingShape = new MyFreeLine(this); break;
				default:
					break;
			}
			
			for (i = 0; i < thePoints.Length; i++) WorkingShape.AddPoint(thePoints[i]);
			// LinkPoints is emptied after the points are added, so the shape starts with no
			// connection points.
			WorkingShape.LinkPoints = (PointF[])Redim(WorkingShape.LinkPoints, 0);
			// A polygon is closed by repeating its first point at the end, so four given points
			// are stored as five.
			if (drawType == MyDrawType.Polygon)
				WorkingShape.AddPoint(thePoints[0]);
			// A junction (LineLinkLine) is placed at the first point, rounded to whole pixels.
			if (drawType == MyDrawType.LineLinkLine)
				WorkingShape.AddPointByMouse(Point.Round(thePoints[0]));
			// Text shapes take the whole text as a single line.
			if (drawType == MyDrawType.Text)
				(WorkingShape as MyText).Lines = new string[] { text };
			WorkingShape.Name = shapeName;
			WorkingShape.ShapeId = NextShapeId;
			// ShapeNo is set to the shape count read before AddShape, as in every adding method
			// here.
			WorkingShape.ShapeNo = GetShapesCount();
			WorkingShape.SetShapeAngle(angle);
			
			// The event, the undo step and the selection change happen only when AddShape accepts
			// the shape.
			if (AddShape(WorkingShape, false, false))
			{
				if (ShapeAdded != null)
				{
					ShapeAddedEventArgs e = new ShapeAddedEventArgs(WorkingShape, GetShapesCount());
					ShapeAdded(this, e);
				}
				// The undo list takes an array, so the single new shape is wrapped in a
				// one-element array that is emptied after the push.
				MyShape[] refreshedShape = new MyShape[] { };
				refreshedShape = (MyShape[])Redim(refreshedShape, 1);
				refreshedShape[0] = WorkingShape;
				PushtoUndoRedoShapeList(refreshedShape, "ACT_ADD");
				refreshedShape = (MyShape[])Redim(refreshedShape, 0);
				result = WorkingShape.ShapeId;
				RemoveAllWorkingShapes();
				AddWorkingShapes(WorkingShape);
				Invalidate();
			}
			return result;
		}

		/// <summary>
		/// Places a combined shape stored in myLibrary under udShapeName so that its bounding box
		/// is centred on (centerX, centerY). It adds a MyCombine frame plus a copy of each stored
		/// member as the frame's children and records one undo step. Returns the new combine's
		/// ShapeId, or -1 if the library lookup or AddShape fails.
		/// </summary>
		public int AddUserDefineShapeFromLib(MyLibrary myLibrary, string udShapeName, int centerX, int centerY, MyCAD myCAD, string encoding)
		{
			int result = -1;
			int i, j;
			MyUserData tmpUserData = new MyUserData();
			//获取库中的元素
			PointF[] tmpUdCLinkPoints = new PointF[] { };
			MyShape[] tmpUdMyShapes = new MyShape[] { };
			int tmpUdLayerId = 0;
			int tmpUdLayerVisible = 0;
			// The library fills the member shapes, link points, user data and layer fields through
			// the ref arguments; a false result ends the call at once.
			if (!myLibrary.GetCombineShape(udShapeName, ref tmpUdCLinkPoints, ref tmpUdMyShapes, ref tmpUserData, ref tmpUdLayerId, ref tmpUdLayerVisible, true, encoding)) return result;
			// The frame's four corners run clockwise from top-left around the centre, using the
			// members' zoomed size. With centre (100, 50), w 40 and h 20 they are (80, 40), (120,
			// 40), (120, 60), (80, 60). Halving is done in double, so an odd width of 41 gives
			// 79.5.
			Rectangle tmpZoomRect = GetShapesRectangleInZoom(tmpUdMyShapes);
			int w = tmpZoomRect.Width;
			int h = tmpZoomRect.Height;
			PointF[] tmpPoints = new PointF[4];
			tmpPoints[0].X = Convert.ToSingle(centerX - w / 2d);
			tmpPoints[0].Y = Convert.ToSingle(centerY - h / 2d);
			tmpPoints[1].X = Convert.ToSingle(centerX + w / 2d);
			tmpPoints[1].Y = Convert.ToSingle(centerY - h / 2d);
			tmpPoints[2].X = Convert.ToSingle(centerX + w / 2d);
			tmpPoints[2].Y = Convert.ToSingle(centerY + h / 2d);
			tmpPoints[3].X = Convert.ToSingle(centerX - w / 2d);
			tmpPoints[3].Y = Convert.ToSingle(centerY + h / 2d);
			// Every member point is shifted by the top-left corner divided by _Zoom; at zoom 2 a
			// corner at (80, 40) shifts each point by (40, 20).
			for (i = 0; i < tmpUdMyShapes.Length; i++)
				for (j = 0; j < tmpUdMyShapes[i].ThePoints.Length; j++)
				{ tmpUdMyShapes[i].ThePoints[j].X = Convert.ToSingle(tmpUdMyShapes[i].ThePoints[j].X + (tmpPoints[0].X / _Zoom)); tmpUdMyShapes[i].ThePoints[j].Y = Convert.ToSingle(tmpUdMyShapes[i].ThePoints[j].Y + (tmpPoints[0].Y / _Zoom)); }
			for (i = 0; i < tmpUdMyShapes.Length; i++)
			{
				// Text anchors get the same shift, so labels stay with their shapes.
				tmpUdMyShapes[i].TextOutPoint.X = Convert.ToSingle(tmpUdMyShapes[i].TextOutPoint.X + tmpPoints[0].X / _Zoom);
				tmpUdMyShapes[i].TextOutPoint.Y = Convert.ToSingle(tmpUdMyShapes[i].TextOutPoint.Y + tmpPoints[0].Y / _Zoom);
			}

			//创建组合节点
			for (i = 0; i < tmpUdCLinkPoints.Length; i++)
			{
				// Link points get the same shift before they are handed to the combine frame.
				tmpUdCLinkPoints[i].X = Convert.ToSingle(tmpUdCLinkPoints[i].X + tmpPoints[0].X / _Zoom);
				tmpUdCLinkPoints[i].Y = Convert.ToSingle(tmpUdCLinkPoints[i].Y + tmpPoints[0].Y / _Zoom);
			}

			// The combine holds only the four frame corners as points; the members are added
			// afterwards as separate shapes that point back to it.
			WorkingShape = new MyCombine(this);
			for (i = 0; i < tmpPoints.Length; i++) WorkingShape.AddPoint(tmpPoints[i]);
			for (i = 0; i < tmpUdCLinkPoints.Length; i++) WorkingShape.AddLinkPoint(tmpUdCLinkPoints[i]);
			WorkingShape.ShapeNo = GetShapesCount();
			WorkingShape.ShapeId = NextShapeId;
			WorkingShape.LayerId = _CurrentLayerId;
			WorkingShape.Name = "Shape" + WorkingShape.ShapeId.ToString();
			WorkingShape.CenterPoint = WorkingShape.ComputeCenterPoint();
			WorkingShape.TextOutPoint.X = WorkingShape.CenterPoint.X;
			// The label anchor sits 10 units below the frame's centre.
			WorkingShape.TextOutPoint.Y = WorkingShape.CenterPoint.Y + 10;
			WorkingShape.UserData.Assign(tmpUserData);
			// Members are added only after the frame is accepted, so each child's ParentShapeNo
			// can name the frame's ShapeNo.
			if (AddShape(WorkingShape, false, false))
			{
				//创建组合节点的子节点
				for (i = 0; i < tmpUdMyShapes.Length; i++)
				{
					// Group entries from the library are skipped and get no copy.
					if (tmpUdMyShapes[i] is MyGroup) { }
					else
					{
						// A fresh shape of the same kind is made from the stored shape's
						// ToString() text, which CreateShapeByName matches against type names, and
						// is then filled by Assign; the stored shape itself is not added.
						MyShape tmpMyShape = CreateShapeByName(tmpUdMyShapes[i].ToString());
						tmpMyShape.Assign(tmpUdMyShapes[i]);
						tmpMyShape.Name = "Shape" + NextShapeId.ToString();
						tmpMyShape.ShapeNo = GetShapesCount();
						tmpMyShape.ShapeId = NextShapeId;
						tmpMyShape.ParentShapeNo = WorkingShape.ShapeNo;
						tmpMyShape.Info = tmpUdMyShapes[i].Info;
						tmpMyShape.CenterPoint = tmpMyShape.ComputeCenterPoint();
						AddShape(tmpMyShape, false, false);
						// The frame records each child by ShapeNo, grown one slot at a time.
						WorkingShape.ChildShapesNo = (int[])Redim(WorkingShape.ChildShapesNo, WorkingShape.ChildShapesNo.Length + 1);
						WorkingShape.ChildShapesNo[WorkingShape.ChildShapesNo.Length - 1] = tmpMyShape.ShapeNo;
					}
				}

				if (ShapeAdded != null) { ShapeAddedEventArgs e = new ShapeAddedEventArgs(WorkingShape, GetShapesCount()); ShapeAdded(this, e); }
				MyShape[] refreshedShape = new MyShape[] { };

				refreshedShape = (MyShape[])Redim(refreshedShape, 1);
				refreshedShape[0] = WorkingShape;
				PushtoUndoRedoShapeList(refreshedShape, "ACT_ADD");
				refreshedShape = (MyShape[])Redim(refreshedShape, 0);
				RemoveAllWorkingShapes();
				AddWorkingShapes(WorkingShape);
				result = WorkingShape.ShapeId;
			}
			// WorkingShape is cleared whether or not the frame was added; the new shape stays
			// reachable through the selection.
			WorkingShape = null;
			
			Invalidate();

			// The library copies are disposed here, since only their Assign copies went into the
			// drawing.
			for (i = 0; i < tmpUdMyShapes.Length; i++) tmpUdMyShapes[i].Dispose();
			tmpUdCLinkPoints = (PointF[])Redim(tmpUdCLinkPoints, 0);
			tmpUdMyShapes = (MyShape[])Redim(tmpUdMyShapes, 0);
			tmpUserData = null;
			return result;
		}

		/// <summary>
		/// Appends APoint to the array; because ArrPoint is passed by ref, the caller's variable
		/// receives the resized array.
		/// </summary>
		public void AppendAPoint(PointF APoint, ref PointF[] ArrPoint)
		{
			ArrPoint = (PointF[])Redim(ArrPoint, ArrPoint.Length + 1);
			ArrPoint[ArrPoint.Length - 1] = APoint;
		}

		/// <summary>
		/// Moves each selected shape vertically so its bottom edge meets the bottom of the
		/// selection's bounding box. With exactly one selected shape nothing happens; otherwise the
		/// old positions are pushed as one undo step before anything moves.
		/// </summary>
		public void AlignBottom()//底部对齐
		{
			int i;
			MyShape tmpChild;
			MyShape[] tmpChildShapes = new MyShape[] { null }; ;
			if (GetWorkingShapesCount() == 1) return;
			else
			{
				PushtoUndoRedoShapeList(WorkingShapes, "ACT_CHANGE");
				Rectangle tmpT = GetShapesRectangle(WorkingShapes);
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					tmpChildShapes[0] = tmpChild;
					Rectangle tmpR = GetShapesRectangle(tmpChildShapes);
					// Only Y changes, since both points use 0 for X. Values are multiplied by
					// _Zoom, so a shape whose bottom is 80 in a box with bottom 100 at zoom 2 is
					// dragged from 160 to 200.
					DragChangeValueDxDyforShapes(tmpChild, new Point(0, Convert.ToInt32(tmpR.Bottom * _Zoom)), new Point(0, Convert.ToInt32(tmpT.Bottom * _Zoom)));
				}
				// Link lines are rerouted in a second pass after every shape has moved, so a line
				// joining two selected shapes is routed against both final positions.
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					ChangeLinkShapes(tmpChild);
				}
				Invalidate(); return;
			}
		}

		/// <summary>
		/// Moves each selected shape horizontally so its CenterPoint.X meets the middle of the
		/// selection's bounding box, with the same one-shape rule, undo step and second rerouting
		/// pass as AlignBottom.
		/// </summary>
		public void AlignHorizontalCenter()//水平居中对齐
		{
			if (GetWorkingShapesCount() == 1) return;
			else
			{
				PushtoUndoRedoShapeList(WorkingShapes, "ACT_CHANGE");
				float tmpCenter;
				int i;
				MyShape tmpChild;
				Rectangle tmpT = GetShapesRectangle(WorkingShapes);
				// Rectangle values are ints, so the halving truncates before the float is stored:
				// Left 10 and Right 25 give 15 / 2 = 7, so the centre is 17.
				tmpCenter = (tmpT.Right - tmpT.Left) / 2 + tmpT.Left;
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					DragChangeValueDxDyforShapes(tmpChild, new Point(Convert.ToInt32(tmpChild.CenterPoint.X * _Zoom), 0), new Point(Convert.ToInt32(tmpCenter * _Zoom), 0));
				}
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					ChangeLinkShapes(tmpChild);
				}
				Invalidate(); return;
			}
		}

		/// <summary>
		/// Moves each selected shape horizontally so its left edge meets the selection's left edge.
		/// </summary>
		public void AlignLeft()//左对齐
		{
			int i;
			MyShape tmpChild;
			MyShape[] tmpChildShapes = new MyShape[] { null };
			if (GetWorkingShapesCount() == 1) return;
			else
			{
				PushtoUndoRedoShapeList(WorkingShapes, "ACT_CHANGE");
				Rectangle tmpT = GetShapesRectangle(WorkingShapes);
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					tmpChildShapes[0] = tmpChild;
					Rectangle tmpR = GetShapesRectangle(tmpChildShapes);
					// Example: selection left 10, shape left 30, zoom 2; the shape is dragged from
					// 60 to 20.
					DragChangeValueDxDyforShapes(tmpChild, new Point(Convert.ToInt32(tmpR.Left * _Zoom), 0), new Point(Convert.ToInt32(tmpT.Left * _Zoom), 0));
				}
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					ChangeLinkShapes(tmpChild);
				}
				Invalidate(); return;
			}
		}

		/// <summary>
		/// Moves each selected shape horizontally so its right edge meets the selection's right
		/// edge.
		/// </summary>
		public void AlignRight()//右对齐
		{
			int i;
			MyShape tmpChild;
			MyShape[] tmpChildShapes = new MyShape[] { null }; ;

			if (GetWorkingShapesCount() == 1) return;
			else
			{
				PushtoUndoRedoShapeList(WorkingShapes, "ACT_CHANGE");
				Rectangle tmpT = GetShapesRectangle(WorkingShapes);
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					tmpChildShapes[0] = tmpChild;
					Rectangle tmpR = GetShapesRectangle(tmpChildShapes);
					DragChangeValueDxDyforShapes(tmpChild, new Point(Convert.ToInt32(tmpR.Right * _Zoom), 0), new Point(Convert.ToInt32(tmpT.Right * _Zoom), 0));
				}
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					ChangeLinkShapes(tmpChild);
				}
				Invalidate(); return;
			}
		}

		/// <summary>
		/// Moves each selected shape vertically so its top edge meets the selection's top edge.
		/// </summary>
		public void AlignTop()//顶部对齐
		{
			int i;
			MyShape tmpChild;
			MyShape[] tmpChildShapes = new MyShape[] { null };

			if (GetWorkingShapesCount() == 1) return;
			else
			{
				PushtoUndoRedoShapeList(WorkingShapes, "ACT_CHANGE");
				Rectangle tmpT = GetShapesRectangle(WorkingShapes);
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					tmpChildShapes[0] = tmpChild;
					Rectangle tmpR = GetShapesRectangle(tmpChildShapes);
					DragChangeValueDxDyforShapes(tmpChild, new Point(0, Convert.ToInt32(tmpR.Top * _Zoom)), new Point(0, Convert.ToInt32(tmpT.Top * _Zoom)));
				}
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					ChangeLinkShapes(tmpChild);
				}
				Invalidate(); return;
			}
		}

		/// <summary>
		/// Moves each selected shape vertically so its CenterPoint.Y meets the middle of the
		/// selection's bounding box.
		/// </summary>
		public void AlignVerticalCenter()//垂直居中对齐
		{
			if (GetWorkingShapesCount() == 1) return;
			else
			{
				PushtoUndoRedoShapeList(WorkingShapes, "ACT_CHANGE");
				float tmpCenter;
				int i;
				MyShape tmpChild;
				Rectangle tmpT = GetShapesRectangle(WorkingShapes);
				// The halving truncates as in AlignHorizontalCenter: Top 0 and Bottom 9 give a
				// centre of 4.
				tmpCenter = (tmpT.Bottom - tmpT.Top) / 2 + tmpT.Top;
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					DragChangeValueDxDyforShapes(tmpChild, new Point(0, Convert.ToInt32(tmpChild.CenterPoint.Y * _Zoom)), new Point(0, Convert.ToInt32(tmpCenter * _Zoom)));
				}
				for (i = 0; i < GetWorkingShapesCount(); i++)
				{
					tmpChild = WorkingShapes[i];
					ChangeLinkShapes(tmpChild);
				}
				Invalidate(); return;
			}
		}

		/// <summary>
		/// Splits WillSplitShape at APoint, which lies after its point AfterId, and joins both
		/// halves and WorkingLinkLine at a new junction shape placed at APoint. Returns false and
		/// changes nothing when AfterId is -1 or less.
		/// </summary>
		public bool BreakLine(MyLinkLine WorkingLinkLine, PointF APoint, MyLinkLine WillSplitShape, int AfterId)
		{
			int i;
			MyLinkLine tmpMyLinkLine;
			MyLineLinkLine tmpMyLineLinkLine;

			bool result = false;
			if (AfterId > -1)
			{
				result = true;
				// The new line starts at APoint and carries on through the points after AfterId;
				// with points P0..P4 and AfterId 1 it gets APoint, P2, P3, P4.
				tmpMyLinkLine = new MyLinkLine(this);
				tmpMyLinkLine.ShapeId = NextShapeId;
				tmpMyLinkLine.ShapeNo = GetShapesCount();
				tmpMyLinkLine.ThePoints = (PointF[])Redim(tmpMyLinkLine.ThePoints, 0);
				tmpMyLinkLine.AddPoint(APoint);
				for (i = AfterId + 1; i < WillSplitShape.GetPointsCount(); i++)
					tmpMyLinkLine.AddPoint(WillSplitShape.GetPointInZoom(i));
				// The new line takes over the far end, so the shape at that end swaps the old
				// line's number for the new one in its link list.
				tmpMyLinkLine.EndSpNo = WillSplitShape.EndSpNo;
				tmpMyLinkLine.EndSpPtId = WillSplitShape.EndSpPtId;
				if (tmpMyLinkLine.GetEndShape() != null)
				{
					RemoveLinklineShape(tmpMyLinkLine.GetEndShape(), WillSplitShape.ShapeNo);
					AddLinklineShape(tmpMyLinkLine.GetEndShape(), tmpMyLinkLine.ShapeNo);
				}
				AddShape(tmpMyLinkLine, false, false);
				// The junction is a new LineLinkLine at APoint rounded to whole pixels, and
				// WorkingLinkLine now ends on its point 0.
				tmpMyLineLinkLine = new MyLineLinkLine(this);
				tmpMyLineLinkLine.ShapeId = NextShapeId;
				tmpMyLineLinkLine.ShapeNo = GetShapesCount();
				tmpMyLineLinkLine.AddPointByMouse(Point.Round(APoint));
				WorkingLinkLine.EndSpNo = tmpMyLineLinkLine.ShapeNo;
				WorkingLinkLine.EndSpPtId = 0;
				AddShape(tmpMyLineLinkLine, false, false);
				AddLinklineShape(tmpMyLineLinkLine, tmpMyLinkLine.ShapeNo);
				tmpMyLinkLine.StartSpNo = tmpMyLineLinkLine.ShapeNo;
				tmpMyLinkLine.StartSpPtId = 0;
				// The split line is resized to AfterId + 1 points and then ends at APoint on the
				// junction; in the example it becomes P0, P1, APoint.
				WillSplitShape.ThePoints = (PointF[])Redim(WillSplitShape.ThePoints, AfterId + 1);
				WillSplitShape.AddPoint(APoint);
				WillSplitShape.EndSpNo = tmpMyLineLinkLine.ShapeNo;
				WillSplitShape.EndSpPtId = 0;
				// The junction ends up listing three lines: the new tail, the shortened line and
				// WorkingLinkLine.
				AddLinklineShape(tmpMyLineLinkLine, WillSplitShape.ShapeNo);
				AddLinklineShape(tmpMyLineLinkLine, WorkingLinkLine.ShapeNo);
			}
			return result;
		}
		/// <summary>
		/// Attaches the tail of LinkLineShape after AfterId to an existing junction node as a new
		/// line, and ends LinkLineShape on that node. It always returns true.
		/// </summary>
		public bool BreakLineByAPoint(PointF APoint, MyLinkLine LinkLineShape, int AfterId, MyLineLinkLine LineLinkLineShape)
		{
			bool result = true;
			// Unlike BreakLine, APoint is passed through LinkLineShape.ZoomedValuePt before use,
			// and no junction is created here.
			APoint = LinkLineShape.ZoomedValuePt(APoint);
			MyLinkLine tmpMyLinkLine = new MyLinkLine(this);
			tmpMyLinkLine.ShapeId = NextShapeId;
			tmpMyLinkLine.ShapeNo = GetShapesCount();

			tmpMyLinkLine.ThePoints = (PointF[])Redim(tmpMyLinkLine.ThePoints, 0);
			tmpMyLinkLine.AddPoint(APoint);
			// This builds the same tail as BreakLine: APoint followed by the points after AfterId.
			for (int i = AfterId + 1; i < LinkLineShape.GetPointsCount(); i++)
				tmpMyLinkLine.AddPoint(LinkLineShape.GetPointInZoom(i));
			tmpMyLinkLine.StartSpNo = LineLinkLineShape.ShapeNo;
			tmpMyLinkLine.StartSpPtId = 0;
			AddLinklineShape(LineLinkLineShape, tmpMyLinkLine.ShapeNo);
			tmpMyLinkLine.EndSpNo = LinkLineShape.EndSpNo;
			tmpMyLinkLine.EndSpPtId = LinkLineShape.EndSpPtId;
			if (tmpMyLinkLine.GetEndShape() != null)
			{
				RemoveLinklineShape(tmpMyLinkLine.GetEndShape(), LinkLineShape.ShapeNo);
				AddLinklineShape(tmpMyLinkLine.GetEndShape(), tmpMyLinkLine.ShapeNo);
			}
			AddShape(tmpMyLinkLine, false, false);
			// The original line is cut after AfterId, ends at APoint on point 0 of the junction,
			// and is added to the junction's list.
			LinkLineShape.ThePoints = (PointF[])Redim(LinkLineShape.ThePoints, AfterId + 1);
			LinkLineShape.AddPoint(APoint);
			LinkLineShape.EndSpNo = LineLinkLineShape.ShapeNo;
			LinkLineShape.EndSpPtId = 0;
			AddLinklineShape(LineLinkLineShape, LinkLineShape.ShapeNo);
			return result;
		}



		/// <summary>
		/// Moves tmpShape to the top of the drawing order by swapping it with the next single or
		/// root shape until GetNextSingleorRootShape returns null. A null shape does nothing, and
		/// the undo step is pushed only when needSaved is true.
		/// </summary>
		public void BringToFront(MyShape tmpShape, bool needSaved)
		{
			MyShape tmpMyShape;
			MyShape[] tmpShapes = new MyShape[] { };
			if (tmpShape != null)
			{
				tmpMyShape = GetNextSingleorRootShape(tmpShape.ShapeNo);
				while (tmpMyShape != null)
				{
					SwapShape(tmpShape, tmpMyShape);
					tmpMyShape = GetNextSingleorRootShape(tmpShape.ShapeNo);
				}
				Invalidate();
				if (needSaved)
				{
					tmpShapes = (MyShape[])Redim(tmpShapes, 1);
					tmpShapes[0] = tmpShape;
					PushtoUndoRedoShapeList(tmpShapes, "ACT_BRINGTOFRONT");
					tmpShapes = (MyShape[])Redim(tmpShapes, 0);
				}
			}
		}

		/// <summary>
		/// Moves tmpShape up one place with a single swap. When no next shape is found, it neither
		/// repaints nor records an undo step.
		/// </summary>
		public void BringToFrontByStep(MyShape tmpShape, bool needSaved)
		{
			MyShape tmpMyShape;
			MyShape[] tmpShapes = new MyShape[] { };
			if (tmpShape != null)
			{
				tmpMyShape = GetNextSingleorRootShape(tmpShape.ShapeNo);
				if (tmpMyShape != null)
				{
					SwapShape(tmpShape, tmpMyShape);
					Invalidate();
					if (needSaved)
					{
						tmpShapes = (MyShape[])Redim(tmpShapes, 1);
						tmpShapes[0] = tmpShape;
						PushtoUndoRedoShapeList(tmpShapes, "ACT_BRINGTOFRONTBYSTEP");
						tmpShapes = (MyShape[])Redim(tmpShapes, 0);
					}
				}
			}
		}

		/// <summary>
		/// Disposes the saved shape copy held by every undo record, then empties the list.
		/// DeleteAllShapes and DeleteLayerById call it when shapes go without an undo step.
		/// </summary>
		public void ClearAllUndoStuff()
		{
			for (int i = 0; i < UndoRedoShapes.Length; i++)
			{
				UndoRedoShapes[i].SavedShape.Dispose();
			}
			UndoRedoShapes = (MySavedShape[])Redim(UndoRedoShapes, 0);
		}

		/// <summary>
		/// Replaces MemShapes with clones of the selected shapes, disposing the old clones first
		/// and then calling CloneAllShapes for each selected shape. With nothing selected,
		/// MemShapes keeps its old content.
		/// </summary>
		public void Copy()
		{
			if (GetWorkingShapesCount() > 0)
			{
				try
				{
					for (int i = 0; i < MemShapes.Length; i++) MemShapes[i].Dispose();
					MemShapes = (MyShape[])Redim(MemShapes, 0);
					for (int i = 0; i < GetWorkingShapesCount(); i++)
					{
						CloneAllShapes(WorkingShapes[i]);
					}
				}
				finally
				{ }
			}
		}

		/// <summary>
		/// Creates a shape by type name, copies sourceShape into it when one is given, adds it, and
		/// then advances NextShapeId by one. The name and ShapeId both use the value read before
		/// the increment, so id 7 gives the name Shape7.
		/// </summary>
		public MyShape CreateAddShapeByName(string className, MyShape sourceShape)
		{
			MyShape result = null;
			result = CreateShapeByName(className);
			if (sourceShape != null)
				result.Assign(sourceShape);
			result.ShapeId = NextShapeId;
			result.Name = "Shape" + NextShapeId.ToString();
			result.ShapeNo = GetShapesCount();
			AddShape(result, false, false);
			NextShapeId++;
			return result;
		}

		/// <summary>
		/// Maps a type name to a new shape owned by this control. Full names are accepted for every
		/// kind, and a short form with a T prefix is accepted too, except for MyFreeLine,
		/// MyRoundRectangle and MyWaveLine. Any other name returns null.
		/// </summary>
		public MyShape CreateShapeByName(string aName)
		{
			if (aName == "Pelvivel.UltraGraphics.MyFreeLine") return new MyFreeLine(this);
			else if (aName == "Pelvivel.UltraGraphics.MyRoundRectangle") return new MyRoundRectangle(this);
			else if (aName == "Pelvivel.UltraGraphics.MyWaveLine") return new MyWaveLine(this);
			else if (aName == "Pelvivel.UltraGraphics.MyLine" || aName == "TMyLine") return new MyLine(this);
			else if (aName == "Pelvivel.UltraGraphics.MyLinkLine" || aName == "TMyLinkLine") return new MyLinkLine(this);
			else if (aName == "Pelvivel.UltraGraphics.MyPolyLine" || aName == "TMyPolyLine") return new MyPolyLine(this);
			else if (aName == "Pelvivel.UltraGraphics.MyPolygon" || aName == "TMyPolygon") return new MyPolygon(this);
			else if (aName == "Pelvivel.UltraGraphics.MyRuleLine" || aName == "TMyRuleLine") return new MyRuleLine(this);
			else if (aName == "Pelvivel.UltraGraphics.MyRectangle" || aName == "TMyRectangle") return new MyRectangle(this);
			else if (aName == "Pelvivel.UltraGraphics.MyEllipse" || aName == "TMyEllipse") return new MyEllipse(this);
			else if (aName == "Pelvivel.UltraGraphics.MyGroup" || aName == "TMyGroup") return new MyGroup(this);
			else if (aName == "Pelvivel.UltraGraphics.MyCombine" || aName == "TMyCombine") return new MyCombine(this);
			else if (aName == "Pelvivel.UltraGraphics.MyLinkPoint" || aName == "TMyLinkPoint") return new MyLinkPoint(this);
			else if (aName == "Pelvivel.UltraGraphics.MyLineLinkLine" || aName == "TMyLineLinkLine") return new MyLineLinkLine(this);
			else if (aName == "Pelvivel.UltraGraphics.MyImage" || aName == "TMyImage") return new MyImage(this);
			else if (aName == "Pelvivel.UltraGraphics.MyText" || aName == "TMyText") return new MyText(this);
			else if (aName == "Pelvivel.UltraGraphics.MyElliArc" || aName == "TMyElliArc") return new MyElliArc(this);
			else if (aName == "Pelvivel.UltraGraphics.MyPolyBezier" || aName == "TMyPolyBezier") return new MyPolyBezier(this);
			else return null;
		}

		/// <summary>
		/// Creates a routed link line named linkName from link point srcLinkPtId of srcShape to
		/// link point destLinkPtId of destShape. Returns the new ShapeId, or -1 for a null shape,
		/// an id outside 0 to count-1, or a refused AddShape.
		/// </summary>
		public int CreateLink(string linkName, MyShape srcShape, int srcLinkPtId, MyShape destShape, int destLinkPtId)
		{
			int result = -1;
			if (srcShape == null || destShape == null) return result;
			if (srcLinkPtId < 0 || srcLinkPtId >= srcShape.GetLinkPointsCount()) return result;
			if (destLinkPtId < 0 || destLinkPtId >= destShape.GetLinkPointsCount()) return result;
			MyShape[] refreshedShape = new MyShape[] { };

			WorkingShape = new MyLinkLine(this);
			MyLinkLine tmpMyLinkLine = (MyLinkLine)WorkingShape;

			// GetPath routes the line through a device context taken from g; that context is
			// released right after the call, before g is used for drawing again.
			var hdc = g.GetHdc();
			SetDragResizeRotateMode(hdc);
			// Both ends are given in zoomed coordinates, and no start direction is forced.
			GetPath(hdc, ref tmpMyLinkLine, srcShape, srcShape.ZoomedValuePt(srcShape.LinkPoints[srcLinkPtId]), destShape, destShape.ZoomedValuePt(destShape.LinkPoints[destLinkPtId]), MyCAD.MyDirection.None);
			g.ReleaseHdc(hdc);

			tmpMyLinkLine.Name = linkName;
			tmpMyLinkLine.ShapeId = NextShapeId;
			tmpMyLinkLine.ShapeNo = GetShapesCount();
			tmpMyLinkLine.LayerId = _CurrentLayerId;

			tmpMyLinkLine.StartSpNo = srcShape.ShapeNo;
			tmpMyLinkLine.StartSpPtId = srcLinkPtId;
			tmpMyLinkLine.EndSpNo = destShape.ShapeNo;
			tmpMyLinkLine.EndSpPtId = destLinkPtId;

			// Both end shapes list the line before AddShape runs; if AddShape refuses the line,
			// those entries are removed again below.
			AddLinklineShape(srcShape, tmpMyLinkLine.ShapeNo);
			AddLinklineShape(destShape, tmpMyLinkLine.ShapeNo);

			if (AddShape(WorkingShape, false, false))
			{
				if (ShapeAdded != null)
				{
					ShapeAddedEventArgs e = new ShapeAddedEventArgs(WorkingShape, GetShapesCount());
					ShapeAdded(this, e);
				}
				refreshedShape = (MyShape[])Redim(refreshedShape, 1);
				refreshedShape[0] = WorkingShape;
				PushtoUndoRedoShapeList(refreshedShape, "ACT_ADD");
				refreshedShape = (MyShape[])Redim(refreshedShape, 0);
				result = WorkingShape.ShapeId;
				RemoveAllWorkingShapes();
				AddWorkingShapes(WorkingShape);
			}
			else
			{
				RemoveLinklineShape(srcShape, tmpMyLinkLine.ShapeNo);
				RemoveLinklineShape(destShape, tmpMyLinkLine.ShapeNo);
			}
			Invalidate();
			WorkingShape = null;
			return result;
		}

		/// <summary>
		/// Copies the selection into MemShapes and then deletes it. If a selected shape is locked,
		/// Delete removes nothing, so only the copy takes effect.
		/// </summary>
		public void Cut()
		{
			Copy();
			Delete();
		}

		/// <summary>
		/// Deletes the selected shapes with one undo step. Any locked shape in the selection stops
		/// the whole call before anything changes. For each selected junction (MyLineLinkLine), the
		/// lines it lists are deleted too.
		/// </summary>
		public void Delete()
		{
			int i;
			int[] IdsToBeDelete = new int[] { };
			IdsToBeDelete = (int[])Redim(IdsToBeDelete, 0);
			for (i = 0; i < GetWorkingShapesCount(); i++)
			{
				if (WorkingShapes[i].Lock) return;
			}

			// refreshedShape starts as the selection and collects every shape that will go; it is
			// the list the undo step saves.
			MyShape[] refreshedShape = WorkingShapes;

			for (i = 0; i < GetWorkingShapesCount(); i++)
			{
				IdsToBeDelete = (int[])Redim(IdsToBeDelete, IdsToBeDelete.Length + 1);
				IdsToBeDelete[IdsToBeDelete.Length - 1] = WorkingShapes[i].ShapeId;
				//删除连线节点并删除连线
				if (WorkingShapes[i] is MyLineLinkLine)
				{
					for (int j = 0; j < WorkingShapes[i].LinkShapesNo.Length; j++)
					{
						// LinkShapesNo holds ShapeNo values, used here as indexes into MyShapes.
						MyShape linkedShape = MyShapes[WorkingShapes[i].LinkShapesNo[j]];
						// Lines that are already selected or listed are skipped so they are not
						// listed twice.
						if (Array.IndexOf(refreshedShape, linkedShape) == -1)
						{
							IdsToBeDelete = (int[])Redim(IdsToBeDelete, IdsToBeDelete.Length + 1);
							IdsToBeDelete[IdsToBeDelete.Length - 1] = linkedShape.ShapeId;
							refreshedShape = (MyShape[])Redim(refreshedShape, refreshedShape.Length + 1);
							refreshedShape[refreshedShape.Length - 1] = linkedShape;
						}
					}
				}
			}
			// Ids are gathered before any deletion because DeleteShapeById looks each id up again
			// with GetShapeNoById and clears the selection. Each call passes false, so no further
			// undo steps are made.
			PushtoUndoRedoShapeList(refreshedShape, "ACT_DELETE");
			for (i = 0; i < IdsToBeDelete.Length; i++)
				DeleteShapeById(IdsToBeDelete[i], false);
			IdsToBeDelete = (int[])Redim(IdsToBeDelete, 0);
			Invalidate();
		}

		/// <summary>
		/// Deletes every layer with its shapes. Ids are copied first because each DeleteLayerById
		/// removes an entry from MyLayers. The returned value is the outcome of the last call only,
		/// or true when there are no layers. On true, the current layer becomes -1 and layer ids
		/// restart at 0.
		/// </summary>
		public bool DeleteAllLayers()
		{
			bool result = true;
			int[] idsToDelete = new int[] { };
			idsToDelete = (int[])Redim(idsToDelete, GetLayersCount());
			for (int i = 0; i < GetLayersCount(); i++) idsToDelete[i] = MyLayers[i].Id;
			for (int i = 0; i < idsToDelete.Length; i++) result = DeleteLayerById(idsToDelete[i]);
			idsToDelete = (int[])Redim(idsToDelete, 0);
			if (result)
			{
				_CurrentLayerId = -1; NextLayerId = 0;
			}
			return result;
		}

		/// <summary>
		/// Removes and disposes every shape, clears the selection and resets ShapeId numbering to
		/// 0.
		/// </summary>
		public void DeleteAllShapes()
		{
			RemoveAllWorkingShapes();
			if (ChildWorkingShape != null) ChildWorkingShape = null;
			for (int i = 0; i < GetShapesCount(); i++) MyShapes[i].Dispose();
			MyShapes = (MyShape[])Redim(MyShapes, 0);
			// The undo steps name shapes that are gone, so they go too, as when a file is loaded.
			ClearAllUndoStuff();
			NextShapeId = 0;
			ClearAllLinkHot();
			Invalidate();
		}

		/// <summary>
		/// Deletes the layer with id layerId and its shapes with no undo step, then makes the first
		/// remaining layer current, or -1 when none is left. Returns false if no layer has that id;
		/// the selection is cleared even then.
		/// </summary>
		public bool DeleteLayerById(int layerId)
		{
			bool result = true;
			int i, j;
			int[] idsToDelete = new int[] { };
			RemoveAllWorkingShapes();
			WorkingShape = null;
			i = GetLayerNoById(layerId);
			if (i == -1)
			{
				result = false; return result;
			}
			else
			{
				// Only root shapes (ParentShapeNo -1) on the layer are listed. Ids are collected
				// in one pass and deleted in a second, so the scan over MyShapes never runs while
				// shapes are being removed.
				for (j = 0; j < GetShapesCount(); j++)
				{
					if (MyShapes[j].LayerId == layerId)
					{
						//先删除根集合，再删除子集合（删除子集合时会发送消息）
						if (MyShapes[j].ParentShapeNo == -1)
						{
							idsToDelete = (int[])Redim(idsToDelete, idsToDelete.Length + 1);
							idsToDelete[idsToDelete.Length - 1] = MyShapes[j].ShapeId;
						}
					}
				}
				for (j = 0; j < idsToDelete.Length; j++)
				{
					DeleteShapeById(idsToDelete[j], false);
				}
				// The shapes go with no undo step, so the steps that may name them are cleared.
				if (idsToDelete.Length > 0) ClearAllUndoStuff();
				idsToDelete = (int[])Redim(idsToDelete, 0);
				// The removed layer's id, name and visibility are kept for the OnDeleteLayer
				// event. Later layers shift down one slot, so deleting B from [A, B, C] leaves [A,
				// C].
				int tmpId = MyLayers[i].Id; string tmpName = MyLayers[i].Name; bool tmpVisible = MyLayers[i].Visible;
				for (int k = i; k < GetLayersCount() - 1; k++)
				{
					MyLayers[k] = MyLayers[k + 1];
				}
				MyLayers = (MyLayerRecord[])Redim(MyLayers, MyLayers.Length - 1);
				if (OnDeleteLayer != null) { LayerOperationEventArgs e = new LayerOperationEventArgs(tmpId, tmpName, tmpVisible); OnDeleteLayer(this, e); }
				if (GetLayersCount() == 0) _CurrentLayerId = -1;
				else _CurrentLayerId = MyLayers[0].Id;
				result = true;
				Invalidate();
				return result;
			}
		}
		/// <summary>
		/// Looks up the id by name and returns whatever DeleteLayerById returns for that id.
		/// </summary>
		public bool DeleteLayerByName(string layerName)
		{
			return DeleteLayerById(GetLayerIdByName(layerName));
		}

		/// <summary>
		/// Works like Delete, but it adds the linked shapes of every selected shape, not only those
		/// of junctions. Returns false when a selected shape is locked, with nothing deleted, or
		/// when an exception is thrown during the work.
		/// </summary>
		public bool DeleteSelectedShapes()
		{
			bool result = true;
			int[] IdsToBeDelete = new int[] { };
			int i, j;
			IdsToBeDelete = (int[])Redim(IdsToBeDelete, 0);
			try
			{
				// The selection count is read once, and both loops finish before any shape is
				// deleted.
				int iCount = GetWorkingShapesCount();

				for (i = 0; i < iCount; i++)
				{
					if (WorkingShapes[i].Lock)
					{
						result = false;
						return result;
					}
				}

				MyShape[] refreshedShape = WorkingShapes;
				for (i = 0; i < iCount; i++)
				{
					IdsToBeDelete = (int[])Redim(IdsToBeDelete, IdsToBeDelete.Length + 1);
					IdsToBeDelete[IdsToBeDelete.Length - 1] = WorkingShapes[i].ShapeId;
					for (j = 0; j < WorkingShapes[i].LinkShapesNo.Length; j++)
					{
						MyShape linkedShape = MyShapes[WorkingShapes[i].LinkShapesNo[j]];
						if (Array.IndexOf(refreshedShape, linkedShape) == -1)
						{
							IdsToBeDelete = (int[])Redim(IdsToBeDelete, IdsToBeDelete.Length + 1);
							IdsToBeDelete[IdsToBeDelete.Length - 1] = linkedShape.ShapeId;
							refreshedShape = (MyShape[])Redim(refreshedShape, refreshedShape.Length + 1);
							refreshedShape[refreshedShape.Length - 1] = linkedShape;
						}
					}
				}
				// One undo step covers the selection and all linked shapes; each deletion then
				// passes false.
				PushtoUndoRedoShapeList(refreshedShape, "ACT_DELETE");
				for (i = 0; i < IdsToBeDelete.Length; i++) DeleteShapeById(IdsToBeDelete[i], false);
				refreshedShape = (MyShape[])Redim(refreshedShape, 0);
				Invalidate();
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Deletes the shape with id aShapeId together with whatever SUB_LoopDelete gathers from
		/// it, then clears the selection, WorkingShape and ChildWorkingShape. A locked shape is
		/// left alone and raises no event.
		/// </summary>
		public void DeleteShapeById(int aShapeId, bool NeedSaved)
		{
			int shapeNoToDel, k;
			MyShape[] mySavedShape = new MyShape[] { };//存储被删除对象（含连线及子集合）用于撤销操作
			shapeNoToDel = GetShapeNoById(aShapeId);
			if (MyShapes[shapeNoToDel].Lock) return;
			int[] IdsDeleted = new int[] { };
			// ShapeDeleted is raised before removal, so handlers still see the shape in MyShapes.
			if (ShapeDeleted != null)
			{
				ShapeDeletedEventArgs e = new ShapeDeletedEventArgs(MyShapes[shapeNoToDel]);
				ShapeDeleted(this, e);
			}
			// With NeedSaved, the shape is pushed as its own undo step; the batch callers in this
			// file pass false after pushing one step for all.
			if (NeedSaved)
			{
				mySavedShape = (MyShape[])Redim(mySavedShape, 1);
				mySavedShape[0] = MyShapes[shapeNoToDel];
				PushtoUndoRedoShapeList(mySavedShape, "ACT_DELETE");
				mySavedShape = (MyShape[])Redim(mySavedShape, 0);
			}

			IdsDeleted = (int[])Redim(IdsDeleted, 0);
			// SUB_LoopDelete fills IdsDeleted by ref, and each id is then removed by
			// SUB_RemoveShapeAndMoveOthers in that order.
			SUB_LoopDelete(shapeNoToDel, ref IdsDeleted);
			for (k = 0; k < IdsDeleted.Length; k++)
			{
				SUB_RemoveShapeAndMoveOthers(IdsDeleted[k]);
			}
			IdsDeleted = (int[])Redim(IdsDeleted, 0);
			RemoveAllWorkingShapes();
			WorkingShape = null;
			ChildWorkingShape = null;
		}

		/// <summary>
		/// Clears the selection and repaints; no shape is changed.
		/// </summary>
		public void DeSelectedAllShapesByCode()
		{
			RemoveAllWorkingShapes();
			Invalidate();
		}
		#endregion
	}
}
