/*
 * Handles the drawing control's mouse movement and painting, and adds shapes from code. While a
 * button is held, OnMouseMove previews the current action (drawing, dragging, resizing, rotating,
 * rubber-band selection or moving a text anchor) by redrawing outlines at the previous and new
 * positions. OnMouseUp then commits that action to the shapes, pushes undo entries and raises the
 * matching events. Both handlers share originPosition, dragPosition, flagMouseDown, actionType and
 * the working-shape fields, which must already hold the press point and the chosen action when a
 * drag begins. OnPaint draws through memoryBitmap, and AddShape appends to MyShapes and advances
 * NextShapeId for both the mouse drawing path and AddImageShapeByCode.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using VCLClasses;

namespace Pelvivel.UltraGraphics
{
	/// <summary>
	/// MyCAD.
	/// </summary>
	public partial class MyCAD : System.Windows.Forms.Control
	{
		/// <summary>
		/// Previews the current action while the pointer moves. The first switch handles hover
		/// work: the cursor shape, hints, and the outline of a shape being drawn. The second switch
		/// runs only while a button is held. Each outline step draws at the old position and then
		/// at the new one, so with a reversible raster mode, such as the XOR pen set in several
		/// branches, the earlier outline is cancelled before the next one appears.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);

			// A closed control ignores movement entirely, including the coordinate label update
			// further down.
			if (actionType == MyActionType.Close) return;

			switch(actionType)
			{
				case MyActionType.Selecting:
				case MyActionType.RotateSelecting:
					// Asks each working shape for the cursor at the pointer and stops at the first
					// one that is not the cross, so a handle on an earlier shape wins. With no
					// working shapes the cursor is left as it was.
					for (int i = 0; i < GetWorkingShapesCount(); i++)
					{
						Cursor = WorkingShapes[i].GetMouseCursor(e.X, e.Y);
						if (Cursor != Cursors.Cross)
						{
							break;
						}
					}
                    // Hover hints run only when no button is held. Shapes are scanned from the
                    // highest index down and only those without a parent count, so the
                    // highest-index top-level shape under the pointer gets the hint. When none is
                    // hit, null is passed together with false.
                    if (!flagMouseDown)
                    {
                        MyShape tmpShape = null;
                        for (int k = GetShapesCount() - 1; k >= 0; k--)
                        {
                            if ((!MyShapes[k].HasParentShape()) && MyShapes[k].IsClickedMe(new Point(e.X, e.Y)))
                            {
                                tmpShape = MyShapes[k];
                                break;
                            }
                        }
                        if (tmpShape != null)
                        {
                            ShowHintEnterLeaveShape(tmpShape, true, new Point(e.X, e.Y));
                        }
                        else
                        {
                            ShowHintEnterLeaveShape(tmpShape, false, new Point(e.X, e.Y));
                        }
                    }
                    break;
				case MyActionType.Drawing:
					// Free lines are extended in the button-held block below and get no preview
					// here.
					if (this.WorkingShape is MyFreeLine) 
					{
						break;
					}
					int x = e.X;
					int y = e.Y;
					// Link lines do not snap. Instead, the shape and link point under the pointer
					// are looked up and stored as the line's end. All other shapes snap the
					// position first.
					if (_DrawType == MyDrawType.LinkLine)
					{
						InWhichShapeWhichHotLinkId(g, ref LastHotShapeNo, ref LastHotLinkId, new PointF(x, y));
						if (this.WorkingShape != null)
						{
							(this.WorkingShape as MyLinkLine).EndSpNo = LastHotShapeNo;
							(this.WorkingShape as MyLinkLine).EndSpPtId = LastHotLinkId;
						}
					}
					else
					{
						SnapXY(ref x, ref y);
					}
					if (this.WorkingShape != null) 
					{
						// Draws the shape at the old dragPosition with the XOR pen, which restores
						// the pixels it covered. It then moves dragPosition and draws again at the
						// new point. A fresh pen is created and deleted around each draw, and the
						// device context is released in between.
						IntPtr hdc = g.GetHdc();
						IntPtr gPen = CreatePen(penStyle, 1, BLACK_PEN);
						SetROP2(hdc, R2_XORPEN);
						SetDragResizeRotateMode(hdc, gPen);
						WorkingShape.Drawing(hdc, originPosition, dragPosition);
						DeleteObject(gPen);
						g.ReleaseHdc(hdc);

						dragPosition = new Point(x, y);
						// May adjust dragPosition relative to originPosition before the new
						// outline is drawn and measured; OnMouseUp makes the same call, so the
						// preview, the length label and the finished shape agree.
						DrawMakeSquareorHV(WorkingShape, originPosition, ref dragPosition);

						hdc = g.GetHdc();
						gPen = CreatePen(penStyle, 1, BLACK_PEN);
						SetROP2(hdc, R2_XORPEN);
						SetDragResizeRotateMode(hdc, gPen);
						WorkingShape.Drawing(hdc, originPosition, dragPosition);
						DeleteObject(gPen);
						g.ReleaseHdc(hdc);
						UpdateLabelValue(WorkingShape.GetLengthByUnit(g, originPosition, dragPosition));
					}
					break;
				default:
					break;
			}
			UpdateLabelXY(e.X, e.Y);
			if (flagMouseDown) 
			{
				LockCursor();
				switch(actionType) 
				{
					case MyActionType.Drawing:
						// FreeLine
						if (this.WorkingShape is MyFreeLine)
						{
							if (this.WorkingShape != null) 
							{
								IntPtr hdc = g.GetHdc();
								WorkingShape.Drawing(hdc, originPosition, dragPosition);
								g.ReleaseHdc(hdc);
								// Each move appends the pointer as a new point and moves
								// originPosition to it, so the next segment starts where this one
								// ended and the free line is built from many short segments.
								dragPosition = new Point(e.X, e.Y);
								hdc = g.GetHdc();
								WorkingShape.Drawing(hdc, originPosition, dragPosition);
								g.ReleaseHdc(hdc);
								WorkingShape.AddPointByMouse(dragPosition);
								originPosition = dragPosition;
							}
						}						
						break;
					case MyActionType.Selecting:
					case MyActionType.RotateSelecting:
						// Rubber-band selection draws the rectangle anchored at originPosition,
						// first to the previous corner and then to the new one. The shapes inside
						// are only chosen on mouse up.
						IntPtr hdcSel = g.GetHdc();
						SetDragResizeRotateMode(hdcSel);
						Rectangle(hdcSel, originPosition.X, originPosition.Y, dragPosition.X, dragPosition.Y);
						g.ReleaseHdc(hdcSel);
						dragPosition = new Point(e.X, e.Y);
						hdcSel = g.GetHdc();
						SetDragResizeRotateMode(hdcSel);
						Rectangle(hdcSel, originPosition.X, originPosition.Y, dragPosition.X, dragPosition.Y);
						g.ReleaseHdc(hdcSel);
						break;
					case MyActionType.Dragging:
						// Keeps the old point because dragPosition is overwritten inside the loop
						// during the first shape; the shapes after it still need the old point to
						// remove their previous outline.
						Point prevDragPosition = dragPosition;
						int xx = e.X;
						int yy = e.Y;
						// With snapping on and any movement, the selection's bounds are shifted by
						// the mouse offset from the press point, and SnapRect may then adjust xx
						// and yy. Example: bounds with left 100 and a move from x 50 to x 70 give
						// a shifted left of 120.
						if (_Snap || _SnapShape)
                            if (e.X - originPosition.X != 0 || e.Y - originPosition.Y != 0)
                            {
                                Rectangle selectionBounds = GetShapesRectangleInZoom(this.WorkingShapes);
                                Rect shiftedRect = new Rect();
                                shiftedRect.Top = selectionBounds.Top; shiftedRect.Left = selectionBounds.Left; shiftedRect.Right = selectionBounds.Right; shiftedRect.Bottom = selectionBounds.Bottom;
                                shiftedRect.Left = shiftedRect.Left + (e.X - this.originPosition.X);
                                shiftedRect.Top = selectionBounds.Top + (e.Y - this.originPosition.Y);
                                shiftedRect.Right = selectionBounds.Right + (e.X - this.originPosition.X);
                                shiftedRect.Bottom = selectionBounds.Bottom + (e.Y - this.originPosition.Y);
                                SnapRect(shiftedRect, ref xx, ref yy);
                            }
						for (int i = 0; i < GetWorkingShapesCount(); i++)
						{
							MyShape tmpShape = WorkingShapes[i];
							if (ShapeMouseDragging != null)
							{
								ShapeMouseDragResizeRotateEventArgs myEvent = new ShapeMouseDragResizeRotateEventArgs(tmpShape, GetPointByMode(originPosition), GetPointByMode(dragPosition));
								ShapeMouseDragging(this, myEvent);
							}

							IntPtr hdc = g.GetHdc();
							IntPtr gPen = CreatePen(penStyle, 1, BLACK_PEN);
							SetROP2(hdc, R2_XORPEN);
							SetDragResizeRotateMode(hdc, gPen);
							DraggingforShapes(hdc, tmpShape, originPosition, prevDragPosition);
							DeleteObject(gPen);
							g.ReleaseHdc(hdc);
							dragPosition = new Point(xx, yy);
							// GetMousePointbyDragMode may alter the new point relative to
							// originPosition before it is drawn. OnMouseUp applies the same call,
							// so the committed move matches the preview.
							GetMousePointbyDragMode(originPosition, ref dragPosition);
							hdc = g.GetHdc();
							gPen = CreatePen(penStyle, 1, BLACK_PEN);
							SetROP2(hdc, R2_XORPEN);
							SetDragResizeRotateMode(hdc, gPen);
							DraggingforShapes(hdc, tmpShape, originPosition, dragPosition);
							DeleteObject(gPen);
							g.ReleaseHdc(hdc);
						}
						break;
					case MyActionType.DraggingTextoutPoint:
						// Moves the text-anchor marker by the mouse offset from originPosition,
						// drawing it at the old offset and then at the new one.
						DrawDiamond(g, this.WorkingShape, new PointF(this.WorkingShape.TextOutPoint.X+dragPosition.X-originPosition.X, this.WorkingShape.TextOutPoint.Y+dragPosition.Y-originPosition.Y), true);
						dragPosition = new Point(e.X, e.Y);
						DrawDiamond(g, this.WorkingShape, new PointF(this.WorkingShape.TextOutPoint.X+dragPosition.X-originPosition.X, this.WorkingShape.TextOutPoint.Y+dragPosition.Y-originPosition.Y), true);
						break;
					case MyActionType.Rotating:
						if (this.WorkingShape is MyWaveLine)
						{
							break;
						}
						MyShape theShape = this.WorkingShape;

						if (ShapeMouseRotating != null)
						{
							ShapeMouseDragResizeRotateEventArgs myEvent = new ShapeMouseDragResizeRotateEventArgs(theShape, GetPointByMode(originPosition), GetPointByMode(dragPosition));
							ShapeMouseRotating(this, myEvent);
						}
						
						PointF sCenterPoint;
						// A child shape rotates about the centre of its root parent, so a grouped
						// shape turns as one. The zoomed centre is used because originPosition and
						// dragPosition are screen points.
						if (theShape.HasParentShape())
							sCenterPoint = GetRootParentShape(theShape).GetCenterPointInZoom();
						else 
                            sCenterPoint = theShape.GetCenterPointInZoom();
						// The angle is always measured from originPosition, so each outline shows
						// the total rotation since the press rather than the step since the last
						// move.
						float theAngle = theShape.GetRotatedAngle(originPosition, dragPosition, sCenterPoint);
						IntPtr hdcRot = g.GetHdc();
						SetDragResizeRotateMode(hdcRot);
						RotatingforShapes(hdcRot, theShape, sCenterPoint, theAngle);
						g.ReleaseHdc(hdcRot);
						dragPosition = new Point(e.X, e.Y);
						theAngle = theShape.GetRotatedAngle(originPosition, dragPosition, sCenterPoint);
						hdcRot = g.GetHdc();
						SetDragResizeRotateMode(hdcRot);
						RotatingforShapes(hdcRot, theShape, sCenterPoint, theAngle);
						g.ReleaseHdc(hdcRot);
						break;
					case MyActionType.Resizing:
						// Locked shapes and free lines get no resize preview, and OnMouseUp skips
						// them the same way.
						if(!this.WorkingShape.Lock)
						{
							if (this.WorkingShape is MyFreeLine)
							{
								break;
							}
							IntPtr hdc = g.GetHdc();
							IntPtr gPen = CreatePen(penStyle, 1, BLACK_PEN);
							SetROP2(hdc, R2_XORPEN);
							SetDragResizeRotateMode(hdc, gPen);
							this.WorkingShape.Sizing(hdc, originPosition, dragPosition);
							DeleteObject(gPen);
							g.ReleaseHdc(hdc);

							xx = e.X;
							yy = e.Y;
							// Link-line ends are not snapped, so they can reach a hot link point.
							// After the redraw, the shape and link point under the new end are
							// recorded.
							if (!(this.WorkingShape is MyLinkLine))	SnapXY(ref xx, ref yy);
							dragPosition = new Point(xx, yy);
							ResizeMakeSquareorHV(this.WorkingShape, originPosition, ref dragPosition);
							hdc = g.GetHdc();
							gPen = CreatePen(penStyle, 1, BLACK_PEN);
							SetROP2(hdc, R2_XORPEN);
							SetDragResizeRotateMode(hdc, gPen);
							this.WorkingShape.Sizing(hdc, originPosition, dragPosition);
							DeleteObject(gPen);
							g.ReleaseHdc(hdc);

							if (this.WorkingShape is MyLinkLine)
							{
								InWhichShapeWhichHotLinkId(g, ref LastHotShapeNo, ref LastHotLinkId, dragPosition);
							}

							if (ShapeMouseResizing != null)
							{
								ShapeMouseDragResizeRotateEventArgs myEvent = new ShapeMouseDragResizeRotateEventArgs(this.WorkingShape, GetPointByMode(originPosition), GetPointByMode(dragPosition));
								ShapeMouseResizing(this, myEvent);
							}
							UpdateLabelValue(WorkingShape.GetLengthByUnit(g, originPosition, dragPosition));
						}
						break;
				}
			}
		}

		/// <summary>
		/// Commits the action the mouse movement previewed, if a button was down. A click with no
		/// movement on ChildWorkingShape or SmallShape changes the selection and returns early;
		/// those returns clear flagMouseDown and unlock the cursor themselves but skip
		/// base.OnMouseUp. Otherwise actionType decides whether shapes are selected, created,
		/// moved, resized, rotated or edited point by point.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) 
		{
			// Scratch array for undo pushes. It is grown to one slot for a single-shape entry and
			// shrunk back to zero right after each push.
			MyShape[] SelShapes = new MyShape[0];

			if (flagMouseDown) 
			{
				dragPosition = new Point(e.X, e.Y);

				//对多重图形的选择进行处理
				if (ChildWorkingShape !=null)
				{
					// Only a release at the exact press point counts as a click; any movement
					// clears ChildWorkingShape and continues with the normal action. Subscribers
					// can refuse the child through AcceptSelect, which starts as true.
					if (originPosition.X == dragPosition.X && originPosition.Y == dragPosition.Y)
					{
                        bool AcceptChildSelect = true;
                        if (ChildShapeSelected != null)
                        {
                            ChildShapeSelectedEventArgs myEvent = new ChildShapeSelectedEventArgs(ChildWorkingShape, AcceptChildSelect);
                            ChildShapeSelected(this, myEvent);
                            AcceptChildSelect = myEvent.AcceptSelect;
                        }

                        if (AcceptChildSelect)
                        {
						    this.WorkingShape = ChildWorkingShape;
						    RemoveAllWorkingShapes();
						    AddWorkingShapes(WorkingShape);
						    actionType = MyActionType.Selecting;
                        }
                        else
                        {
                            // When the child is refused, it is dropped and actionType is set to
                            // Dragging.
                            ChildWorkingShape = null;
                            actionType = MyActionType.Dragging;
                        }
						flagMouseDown = false;
						UnlockCursor();
						SelectAllWorkingShapes(this.g);
						Invalidate();
						return;
					}
					else
					{
						ChildWorkingShape = null;
					}
				}

				// The same exact-click rule applies to SmallShape, which replaces the whole
				// working set. ShapeSelected reports both the previous WorkingShape and
				// SmallShape, and it is raised after Invalidate.
				if (SmallShape !=null)
				{
					if (originPosition.X == dragPosition.X && originPosition.Y == dragPosition.Y)
					{
						MyShape thePreWorkingShape = this.WorkingShape;
						RemoveAllWorkingShapes();
						AddWorkingShapes(SmallShape);
						flagMouseDown = false;
						UnlockCursor();
						actionType = MyActionType.Selecting;
						SelectAllWorkingShapes(this.g);
						Invalidate();

						//为SHAPE事件添加一个ShapeSelected事件
						if (ShapeSelected != null)
						{
							ShapeSelectedEventArgs myEvent = new ShapeSelectedEventArgs(thePreWorkingShape, SmallShape);
							ShapeSelected(this, myEvent);
						}
						return;
					}
				}
				switch(actionType)
				{
					case MyActionType.Selecting:
					case MyActionType.RotateSelecting:
						// Adds each visible top-level shape that IsInRegion accepts for the
						// rectangle from originPosition to dragPosition. Without _OperateAllLayer,
						// only shapes on CurrentLayerId qualify. The working set is not cleared in
						// this branch.
						if (_OperateAllLayer)
						{
							for (int i = 0; i < GetShapesCount(); i++)
								if ((!MyShapes[i].HasParentShape()) && IsInRegion(originPosition, dragPosition, MyShapes[i]))
									if (MyShapes[i].Visible)
										AddWorkingShapes(MyShapes[i]);
						}
						else
						{
							for (int i = 0; i < GetShapesCount(); i++)
								if ((MyShapes[i].LayerId == CurrentLayerId) && (!MyShapes[i].HasParentShape()) && IsInRegion(originPosition, dragPosition, MyShapes[i]))
									if (MyShapes[i].Visible)
										AddWorkingShapes(MyShapes[i]);
						}
						SelectAllWorkingShapes(this.g);
						// The hint shows the caption of the last shape added to the working set,
						// or the control's own Name when nothing was selected.
						if (WorkingShapes.Length > 0)
						{
							if (_ShowHint)
								tp.SetToolTip(this, WorkingShapes[WorkingShapes.Length-1].Caption);
						}
						else
						{
							if (_ShowHint)
								tp.SetToolTip(this, this.Name);
						}
						Invalidate();
						break;
					case MyActionType.Drawing:
						// Only a left-button release advances drawing. The point is snapped unless
						// a link line is being drawn, then adjusted the same way as during the
						// preview.
						if (e.Button == MouseButtons.Left)
						{
							Global_Changed = true;
							int x = e.X, y = e.Y;
							if (!(_DrawType == MyDrawType.LinkLine))	
								SnapXY(ref x, ref y);
							dragPosition = new Point(x, y);
							DrawMakeSquareorHV(this.WorkingShape, originPosition, ref dragPosition);
							// IsDrawingFinished lets multi-click shapes stay in drawing mode until
							// their last point; only then is the shape numbered and added.
							if (this.WorkingShape.IsDrawingFinished(e.Button, dragPosition))
							{
								// ShapeNo is the index the shape will take, because AddShape
								// appends at GetShapesCount(). ShapeId is the value NextShapeId
								// holds before AddShape increments it. Example: with 5 shapes and
								// NextShapeId 12, the new shape gets ShapeNo 5, ShapeId 12 and the
								// name Shape12.
								this.WorkingShape.ShapeNo = GetShapesCount();
								this.WorkingShape.ShapeId = NextShapeId;
								this.WorkingShape.Name = "Shape" + WorkingShape.ShapeId.ToString();
								UnlockCursor();
								//输入文字这段应该放在这里
								if (this.WorkingShape is MyText)
								{
									// Text shapes open a modal editor. Its lines are copied only
									// when result is 1; otherwise the text keeps its current
									// lines.
									LinesEditForm frm = new LinesEditForm();
									frm.ShowDialog();
									if (frm.result == 1)
										(WorkingShape as MyText).Lines= frm.richLines.Lines;
									frm.Dispose();
								}
								if (AddShape(this.WorkingShape, false, false))
								{
									// The undo entry is pushed only after AddShape succeeds,
									// holding just the new shape.
									SelShapes = (MyShape[])Redim(SelShapes, 1);
									SelShapes[0] = this.WorkingShape;
									PushtoUndoRedoShapeList(SelShapes, "ACT_ADD");
									SelShapes = (MyShape[])Redim(SelShapes, 0);

									RemoveAllWorkingShapes();
									AddWorkingShapes(this.WorkingShape);
									this.WorkingShape.Drawed(originPosition, dragPosition);
									if (ShapeAdded != null)
									{
										ShapeAddedEventArgs myEvent = new ShapeAddedEventArgs(this.WorkingShape, GetShapesCount());
										ShapeAdded(this, myEvent);
									}
									this.WorkingShape = null;
									// With _ReturnToSelecting, the control leaves drawing mode:
									// DrawTypeToSelecting is raised, then actionType returns to
									// lastAction and the draw type goes back to Selecting.
									if (_ReturnToSelecting)
									{
										if (DrawTypeToSelecting != null)
											DrawTypeToSelecting(this);
										actionType = lastAction;
										_DrawType = MyDrawType.Selecting;
									}
									Invalidate();
								}
							}
						}
						break;
					case MyActionType.Dragging:
						Global_Changed = true;
						// The offset is tested after GetMousePointbyDragMode, so a drag that this
						// call reduces to no movement changes nothing and pushes no undo entry.
						GetMousePointbyDragMode(originPosition, ref dragPosition);
						if (dragPosition.X - originPosition.X !=0 || dragPosition.Y - originPosition.Y != 0)
						{
							int x = e.X, y = e.Y;

							// Repeats the preview's snapping calculation from the release point
							// and reapplies the drag mode, so the committed move matches the last
							// outline.
							if (_Snap || _SnapShape)
							{
								Rectangle selectionBounds = GetShapesRectangleInZoom(this.WorkingShapes);
								Rect shiftedRect = new Rect();
								shiftedRect.Top = selectionBounds.Top; shiftedRect.Left = selectionBounds.Left; shiftedRect.Right = selectionBounds.Right; shiftedRect.Bottom = selectionBounds.Bottom;
								shiftedRect.Left = shiftedRect.Left + (e.X - this.originPosition.X);
								shiftedRect.Top = selectionBounds.Top + (e.Y - this.originPosition.Y);
								shiftedRect.Right = selectionBounds.Right + (e.X - this.originPosition.X);
								shiftedRect.Bottom = selectionBounds.Bottom + (e.Y - this.originPosition.Y);

								SnapRect(shiftedRect, ref x, ref y);
								dragPosition = new Point(x, y);
								GetMousePointbyDragMode(originPosition, ref dragPosition);
							}
							// Undo is pushed before the shapes move, so it records their old
							// state. Link shapes are updated only after every shape has moved, so
							// links between two moved shapes see both final positions.
							PushtoUndoRedoShapeList(this.WorkingShapes, "ACT_CHANGE");
							for (int i = 0; i < GetWorkingShapesCount(); i++)
							{
								DragChangeValueDxDyforShapes(WorkingShapes[i], originPosition, dragPosition);
							}
							for (int i = 0; i < GetWorkingShapesCount(); i++)
							{
								this.ChangeLinkShapes(this.WorkingShapes[i]);
							}
						}
						// actionType returns to lastAction and ShapeMouseDragged is raised even
						// when nothing moved. The event carries WorkingShape, not the whole
						// working set.
						actionType = lastAction;
						if (this.WorkingShapes.Length > 0)
							if (_ShowHint)
								tp.SetToolTip(this, this.WorkingShapes[0].Caption);
						Invalidate();

						if (ShapeMouseDragged != null)
						{
							ShapeMouseDragResizeRotateEventArgs myEvent = new ShapeMouseDragResizeRotateEventArgs(this.WorkingShape, GetPointByMode(originPosition), GetPointByMode(dragPosition));
							ShapeMouseDragged(this, myEvent);
						}
						break;
					case MyActionType.DraggingTextoutPoint:
						Global_Changed = true;

						// Sets the anchor to the release point divided by _Zoom, turning a screen
						// position into an unzoomed one. Example: a release at x 300 with zoom 1.5
						// gives 200.
						this.WorkingShape.TextOutPoint.X = Convert.ToSingle(dragPosition.X / _Zoom);
						this.WorkingShape.TextOutPoint.Y = Convert.ToSingle(dragPosition.Y / _Zoom);
						actionType = lastAction;
						Invalidate();
						break;
					case MyActionType.Resizing:
						PointF SourcePt = new PointF(0, 0);

						// Locked shapes and free lines leave resizing with no change and no undo
						// entry.
						if (this.WorkingShape is MyFreeLine || this.WorkingShape.Lock)
						{
							actionType = lastAction;
							break;
						}
						Global_Changed = true;
						// Uses dragPosition, already set to the release point above, and snaps it
						// unless the shape is a link line.
						int xx = dragPosition.X;

						int yy = dragPosition.Y;

						if (!(this.WorkingShape is MyLinkLine))
							SnapXY(ref xx, ref yy);
						dragPosition = new Point(xx, yy);

						SelShapes = (MyShape[])Redim(SelShapes, 1);
						SelShapes[0] = this.WorkingShape;
						PushtoUndoRedoShapeList(SelShapes, "ACT_CHANGE");
						SelShapes = (MyShape[])Redim(SelShapes, 0);

						if (!(this.WorkingShape is MyLinkLine))
						{
							// For rectangles, the reference point is the selected handle's id, or
							// the id minus 4 for ids of 4 and above; for example, handle 6 gives
							// point 2. Link lines leave SourcePt unused and resize from
							// originPosition instead.
							if (this.WorkingShape is MyRectangle)
							{
								if (this.WorkingShape.SelectedHotId < 4)
								{
									SourcePt = this.WorkingShape.GetPointInZoom(this.WorkingShape.SelectedHotId);
								}
								else
								{
									SourcePt = this.WorkingShape.GetPointInZoom(this.WorkingShape.SelectedHotId - 4);
								}
							}
							else
							{
								SourcePt = this.WorkingShape.GetPointInZoom(this.WorkingShape.SelectedHotId);
							}
						}
						ResizeMakeSquareorHV(this.WorkingShape, originPosition, ref dragPosition);
						if (!(this.WorkingShape is MyLinkLine))
							SizeChangeValueforShapes(this.WorkingShape, SourcePt, dragPosition);
						else 
							SizeChangeValueforShapes(this.WorkingShape, originPosition, dragPosition);
						ChangeLinkShapes(this.WorkingShape);
						actionType = lastAction;
						Invalidate();
						if (ShapeMouseResized != null)
						{
							ShapeMouseDragResizeRotateEventArgs myEvent = new ShapeMouseDragResizeRotateEventArgs(this.WorkingShape, GetPointByMode(originPosition), GetPointByMode(dragPosition));
							ShapeMouseResized(this, myEvent);
						}
						break;
					case MyActionType.Rotating:
						if (this.WorkingShape is MyWaveLine)
						{
							actionType = lastAction;
							break;
						}
						Global_Changed = true;
						SelShapes = (MyShape[])Redim(SelShapes, 1);
						SelShapes[0] = this.WorkingShape;
						PushtoUndoRedoShapeList(SelShapes, "ACT_CHANGE");
						SelShapes = (MyShape[])Redim(SelShapes, 0);

						// The centre is unzoomed here because RotateChangeValueforShapes works
						// with the unzoomed centre. It is passed through ZoomedValuePt only to
						// measure the angle against the screen points.
						PointF sCenterPoint;
						if (WorkingShape.HasParentShape())
							sCenterPoint = GetRootParentShape(this.WorkingShape).GetCenterPoint();
						else
							sCenterPoint = this.WorkingShape.GetCenterPoint();
						float theAngle = this.WorkingShape.GetRotatedAngle(originPosition, dragPosition, this.WorkingShape.ZoomedValuePt(sCenterPoint));
						RotateChangeValueforShapes(this.WorkingShape, sCenterPoint, theAngle);
						ChangeLinkShapes(this.WorkingShape);
						actionType = lastAction;
						Invalidate();
						if (ShapeMouseRotated != null)
						{
							ShapeMouseDragResizeRotateEventArgs myEvent = new ShapeMouseDragResizeRotateEventArgs(this.WorkingShape, GetPointByMode(originPosition), GetPointByMode(dragPosition));
							ShapeMouseRotated(this, myEvent);
						}
						break;
					case MyActionType.PolylinePolygonPointAdding:
						// Tests each working polyline against the press point. On a hit with
						// NodeId above -1, it pushes an undo entry, inserts the unzoomed press
						// point before that node and raises NodeAdded. NodeId is shared across
						// shapes and not reset between them.
						int NodeId = -1;
						for (int i = 0; i < WorkingShapes.Length; i++)
						{
							if (WorkingShapes[i] is MyPolyLine)
							{
								if ((WorkingShapes[i] as MyPolyLine).IsClickedMeBeforeWhichPoint(ref NodeId, originPosition))
								{
									if (NodeId > -1)
									{
										SelShapes = (MyShape[])Redim(SelShapes, 1);
										SelShapes[0] = WorkingShapes[i];
										PushtoUndoRedoShapeList(SelShapes, "ACT_CHANGE");
										SelShapes = (MyShape[])Redim(SelShapes, 0);
										InsertAPointBeforeId(new PointF(Convert.ToSingle(originPosition.X / _Zoom), Convert.ToSingle(originPosition.Y / _Zoom)), NodeId, ref WorkingShapes[i].ThePoints);
                                        Invalidate();
										if (this.NodeAdded != null)
										{
											NodeAddDeleteEventArgs myEvent = new NodeAddDeleteEventArgs(WorkingShapes[i], NodeId);
											NodeAdded(this, myEvent);
										}
									}
								}
							}
						}
                        Invalidate();
						break;
					case MyActionType.PolylinePolygonPointRemoving:
						// Removal needs exactly one working shape. PointIndex stays -9 unless a
						// hot point of that polyline was hit. Any other value raises NodeDeleted,
						// including -8 when too few points remain and -7 when the last polygon
						// point was hit.
						int PointIndex = -9;
						int ShapeIndex = -1;
						if (WorkingShapes.Length == 1)
						{
							for (int i = 0; i < WorkingShapes.Length; i++)
							{
								if (WorkingShapes[i] is MyPolyLine)
								{
									int HotNo = WorkingShapes[i].InWhichHot(originPosition);
									if (HotNo > -1)
									{
										if (WorkingShapes[i] is MyPolygon)
										{
											// Polygons need more than 4 points before one can be
											// removed, and their last point is not removed
											// directly. Example: hitting point 0 removes it, then
											// the last point is set to the new point 0, which was
											// the old point 1, so the last point keeps matching
											// the first.
											if (WorkingShapes[i].GetPointsCount() > 4)
											{
												PointIndex = HotNo;
												ShapeIndex = i;
												if (HotNo == WorkingShapes[i].GetPointsCount()-1)
												{
													PointIndex = -7;
												}
												else
												{
													SelShapes = (MyShape[])Redim(SelShapes, 1);
													SelShapes[0] = WorkingShapes[i];
													PushtoUndoRedoShapeList(SelShapes, "ACT_CHANGE");
													SelShapes = (MyShape[])Redim(SelShapes, 0);
													WorkingShapes[i].RemovePoint(HotNo, ref WorkingShapes[i].ThePoints);
												}
												if (HotNo == 0)
												{
													WorkingShapes[i].SetPoint(WorkingShapes[i].GetPointsCount()-1, WorkingShapes[i].GetPoint(0));
												}
											}
											else
											{
												PointIndex = -8;
												ShapeIndex = i;
											}
										}
										else
										{
											PointIndex = HotNo;
											ShapeIndex = i;
											// Open polylines need more than 2 points; otherwise
											// nothing is removed and -8 is reported.
											if (WorkingShapes[i].GetPointsCount() > 2)
											{
												SelShapes = (MyShape[])Redim(SelShapes, 1);
												SelShapes[0] = WorkingShapes[i];
												PushtoUndoRedoShapeList(SelShapes, "ACT_CHANGE");
												SelShapes = (MyShape[])Redim(SelShapes, 0);
												WorkingShapes[i].RemovePoint(HotNo, ref WorkingShapes[i].ThePoints);
											}
											else
											{
												PointIndex = -8;
											}
										}
									}
                                }
							}
						}
						Invalidate();
						if (PointIndex != -9)
						{
							if (NodeDeleted != null)
							{
								NodeAddDeleteEventArgs myEvent = new NodeAddDeleteEventArgs(WorkingShapes[ShapeIndex], PointIndex);
								NodeDeleted(this, myEvent);
							}
						}
						break;
				}
			}
			flagMouseDown = false;
			UnlockCursor();
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Repaints only a non-empty clip area. DrawAll renders into memoryBitmap, the clipped part
		/// is copied to the screen, and selection marks are drawn on top. The processing flag skips
		/// a paint that starts while another paint or a resize is running. memoryBitmap is disposed
		/// after every paint, so it must be replaced before the next DrawImage.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!processing)
			{
				processing =true;
				if(e.ClipRectangle.Width>0 && e.ClipRectangle.Height>0)
				{
					DrawAll(e.ClipRectangle);
					//当结束画图的时候.可以清除点痕
					e.Graphics.DrawImage(memoryBitmap, e.ClipRectangle);
					SelectAllWorkingShapes(e.Graphics);
					memoryBitmap.Dispose();
				}
				processing =false;
			}
		}

        protected override void OnResize(EventArgs e)
		{
			if (!processing)
			{
				base.OnResize (e);
				// Page size in millimetres: pixels times 25.4, divided by DpiX or DpiY times Zoom.
				// Example: a width of 800 at 96 dpi and zoom 1 gives 211.67, rounded to 212. All
				// of this, including the base handler, is skipped while processing is set.
				_PageHeight = Convert.ToInt32(Math.Round(Height * 25.4 / (g.DpiY * Zoom)));
				_PageWidth = Convert.ToInt32(Math.Round(Width * 25.4 / (g.DpiX * Zoom)));
				// The page style is derived from the rounded sizes just computed.
				_PageStyle = GetPageStyleByWH(_PageWidth, _PageHeight);
            }
		}

		/// <summary>
		/// 从块文件中加载图形,并按blockMode粘贴到当前图形
		/// </summary>
		public bool AddBlockfromTCADFile(string fileName, MyBlockMode blockMode)
		{
			// Loads a block file into MemShapes and pastes it only when the load succeeds;
			// MemShapes are then disposed and emptied either way. If loading throws, that cleanup
			// is skipped but the stream is still closed, and any exception, such as a missing
			// file, returns false. Global_Changed is set before the attempt, so it stays set on
			// failure.
			bool result = false;
			Global_Changed = true;
			try
			{
				FileStream f = new FileStream(fileName, FileMode.Open);
				try
				{
					result = LoadFromStreamforBlock(f, blockMode);
					if (result)
						PasteforBlock();
					for (int i=0;i<MemShapes.Length;i++)
						MemShapes[i].Dispose();
					MemShapes = (MyShape[])Redim(MemShapes, 0);
				}
				finally
				{
					f.Close();
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}

        /// <summary>
        /// 按代码添加图片图形
        /// </summary>
        public int AddImageShapeByCode(string shapeName, Point ltPoint, Bitmap b)
        {
            // Adds a bitmap as a new shape whose four points are its corners from ltPoint.
            // Example: ltPoint (10, 20) and a 100 by 50 bitmap give (10, 20), (110, 20), (110, 70)
            // and (10, 70). Returns the new ShapeId, or -1 when AddShape fails. Unlike the mouse
            // path, ShapeAdded is raised before the undo entry is pushed.
            int result = -1;
            MyShape[] SelShapes = new MyShape[0];

            WorkingShape = new MyImage(this);

            WorkingShape.ThePoints = (PointF[])Redim(WorkingShape.ThePoints, 4);
            WorkingShape.ThePoints[0] = ltPoint;
            (WorkingShape as MyImage).Bitmap = b;
            WorkingShape.ThePoints[1] = new PointF(ltPoint.X + b.Width, ltPoint.Y);
            WorkingShape.ThePoints[2] = new PointF(ltPoint.X + b.Width, ltPoint.Y + b.Height);
            WorkingShape.ThePoints[3] = new PointF(ltPoint.X, ltPoint.Y + b.Height);
            WorkingShape.Name = shapeName;
            WorkingShape.ShapeId = NextShapeId;
            WorkingShape.ShapeNo = GetShapesCount();
            WorkingShape.CenterPoint = WorkingShape.ComputeCenterPoint();
            if (AddShape(WorkingShape, false, false))
            {
                if (ShapeAdded != null)
                {
                    ShapeAddedEventArgs myEvent = new ShapeAddedEventArgs(WorkingShape, GetShapesCount());
                    ShapeAdded(this, myEvent);
                }
                SelShapes = (MyShape[])Redim(SelShapes, 1);
                SelShapes[0] = this.WorkingShape;
                PushtoUndoRedoShapeList(SelShapes, "ACT_ADD");
                SelShapes = (MyShape[])Redim(SelShapes, 0);

                RemoveAllWorkingShapes();
                AddWorkingShapes(this.WorkingShape);
                result = WorkingShape.ShapeId;
                this.WorkingShape = null;
                Invalidate();
            }
            return result;
        }

        public void AddLinklineShape(MyShape aShape, int aShapeNo)
        {
            // Records aShapeNo in the shape's link list only once. A number already present
            // returns with no change; otherwise the array is resized one larger and the number is
            // written to its last slot.
            for (int i = 0; i < aShape.LinkShapesNo.Length; i++)
            {
                if (aShape.LinkShapesNo[i] == aShapeNo) return;
            }
            aShape.LinkShapesNo = (int[])Redim(aShape.LinkShapesNo, aShape.LinkShapesNo.Length + 1);
            aShape.LinkShapesNo[aShape.LinkShapesNo.Length - 1] = aShapeNo;
        }

		/// <summary>
		/// 增加图形,将容器中的图形编号和图形的编号相对应
		/// </summary>
		public bool AddShape(MyShape aShape, bool useOldLayerId, bool useOldShapeId)
		{
			// Appends aShape at index GetShapesCount(), gives it the current layer id and advances
			// NextShapeId, so the next ShapeId taken differs. A null shape returns false with
			// nothing changed. With no layers, a warning is shown, Application.Exit is called and
			// false is returned.
			bool result = true;
			if (aShape == null) return false;
			if (GetLayersCount() == 0)
			{
				MessageBox.Show("Error,There is no layer!", "DesignAll", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				result = false;
				Application.Exit();
				return result;
			}
			int Count = GetShapesCount();
			MyShapes = (MyShape[])Redim(MyShapes, Count + 1);
			aShape.LayerId = _CurrentLayerId;
			MyShapes[Count] = aShape;
            //为新建图形提供ID编号
            NextShapeId++;
            return result;
		}
	}
}
