/*
 * Draws selection handles and caption markers for shapes, answers lookups over the layer and shape
 * arrays, routes link lines around obstacles and loads a drawing from a file or stream. The
 * lookups scan MyLayers and MyShapes linearly and signal a miss with -1, null or an empty string.
 * Shape numbers index MyShapes, while layers and shapes also carry separate ids. GetPath builds a
 * link line's bend points from a stack of pending direction legs fed by GetReferDir and
 * AroundAShape, then stores them in the line and draws them on a native device context.
 * LoadFromFile clears all shapes before LoadFromStream rebuilds layers and shapes and moves
 * NextShapeId and NextLayerId past the largest ids it read.
 */
using System;
using Microsoft.CSharp;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Management;

namespace Pelvivel.UltraGraphics
{
    public partial class MyCAD
    {
        /// <summary>
        /// Draws a diamond with half-diagonal _HotSize centred on textPoint. It is drawn only for
        /// shapes that are not MyText and whose caption is shown and non-empty. When flagXOR is
        /// true, the outline goes through the native device context in the mode set by
        /// SetDragResizeRotateMode instead of through GDI+ brushes.
        /// </summary>
        public void DrawDiamond(Graphics grp, MyShape workShape, PointF textPoint, bool flagXOR)
        {
            Point[] pts = new Point[4];

            if ((!(workShape is MyText)) && workShape.Info.Length > 0 && workShape.CaptionShow)
            {
                // Points run left, top, right, bottom. With _HotSize 4 and textPoint (100,50) they
                // are (96,50), (100,46), (104,50) and (100,54).
                pts[0].X = Convert.ToInt32(textPoint.X - this._HotSize);
                pts[0].Y = Convert.ToInt32(textPoint.Y);
                pts[1].X = Convert.ToInt32(textPoint.X);
                pts[1].Y = Convert.ToInt32(textPoint.Y - this._HotSize);
                pts[2].X = Convert.ToInt32(textPoint.X + this._HotSize);
                pts[2].Y = Convert.ToInt32(textPoint.Y);
                pts[3].X = Convert.ToInt32(textPoint.X);
                pts[3].Y = Convert.ToInt32(textPoint.Y + this._HotSize);

                if (flagXOR == false)
                {
                    // Fills with _HotColor and outlines in black. The brush is created here and
                    // disposed, but Pens.Black is a shared stock pen and is left alone.
                    Brush myBrush = new SolidBrush(this._HotColor);
                    grp.FillPolygon(myBrush, pts);
                    myBrush.Dispose();
                    grp.DrawPolygon(Pens.Black, pts);
                }
                else
                {
                    // GetHdc locks the Graphics object until ReleaseHdc, so no GDI+ call on grp
                    // may run between these lines.
                    IntPtr hdc = grp.GetHdc();
                    SetDragResizeRotateMode(hdc);
                    Polygon(hdc, pts, pts.Length);
                    grp.ReleaseHdc(hdc);
                }
            }
            pts = (Point[])Redim(pts, 0);
        }

        /// <summary>
        /// Draws one selection handle at fPoint, but only when handles are enabled both on the
        /// control and on the shape. Locked shapes get a gray handle instead of one in _HotColor.
        /// </summary>
        public void DrawSquare(Graphics grp, MyShape aShape, PointF fPoint)
        {
            if (this._HotShow && aShape.HotShow)
            {
                Rectangle handleRect;
                Brush myBrush;
                if (aShape.Lock == false)
                    myBrush = new SolidBrush(this._HotColor);
                else
                    myBrush = new SolidBrush(Color.Gray);

                // Top-level shapes get a handle 2*_HotSize wide centred on the point, and child
                // shapes get one _HotSize wide. With _HotSize 5 and fPoint (10,10) this gives
                // (5,5,10,10) versus (8,8,5,5), because _HotSize/2 is integer division.
                if (aShape.ParentShapeNo == -1) // no parent
                    handleRect = new Rectangle(Convert.ToInt32(fPoint.X - this._HotSize), Convert.ToInt32(fPoint.Y - this._HotSize), this._HotSize * 2, this._HotSize * 2);
                else
                    handleRect = new Rectangle(Convert.ToInt32(fPoint.X - this._HotSize / 2), Convert.ToInt32(fPoint.Y - this._HotSize / 2), this._HotSize, this._HotSize);

                // Round handles mark rotate-selecting mode, but only on top-level shapes; child
                // shapes keep square handles even while rotating.
                if (this.actionType == MyActionType.RotateSelecting && this._RotateEnable && (aShape.ParentShapeNo == -1))
                {
                    grp.FillEllipse(myBrush, handleRect);
                    grp.DrawEllipse(Pens.Black, handleRect);
                }
                else
                {
                    grp.FillRectangle(myBrush, handleRect);
                    grp.DrawRectangle(Pens.Black, handleRect);
                }
                // The brush is disposed only after both the fill and the outline have used it.
                myBrush.Dispose();
            }
        }

        /// <summary>
        /// Null shapes and link lines are ignored; any other shape is mirrored by FlipHorizontalIt.
        /// </summary>
        public void FlipHorizontal(MyShape aShape)
        {
            if (aShape != null)
            {
                if (!(aShape is MyLinkLine))
                {
                    this.FlipHorizontalIt(aShape);
                }
            }
        }

        /// <summary>
        /// Same filter as FlipHorizontal, delegating to FlipVerticalIt.
        /// </summary>
        public void FlipVertical(MyShape aShape)
        {
            if (aShape != null)
            {
                if (!(aShape is MyLinkLine))
                {
                    this.FlipVerticalIt(aShape);
                }
            }
        }

        /// <summary>
        /// Scans every layer without stopping, so if names repeat the last match's id wins. Returns
        /// -1 when no layer has the name.
        /// </summary>
        public int GetLayerIdByName(string layerName)
        {
            int lid = -1;
            for (int i = 0; i < this.GetLayersCount(); i++)
                if (this.MyLayers[i].Name == layerName)
                    lid = this.MyLayers[i].Id;
            return lid;
        }

        /// <summary>
        /// Maps a position in MyLayers to that layer's id, giving -1 for an out-of-range position.
        /// </summary>
        public int GetLayerIdByNo(int no)
        {
            int lid = -1;
            if (no > -1 && no < this.GetLayersCount())
                lid = this.MyLayers[no].Id;
            return lid;
        }

        /// <summary>
        /// Returns an empty string for an unknown id. As with the name lookup, a later duplicate
        /// overrides an earlier one.
        /// </summary>
        public string GetLayerNameById(int layerId)
        {
            string lName = "";
            for (int i = 0; i < this.GetLayersCount(); i++)
                if (this.MyLayers[i].Id == layerId)
                    lName = this.MyLayers[i].Name;
            return lName;
        }

        /// <summary>
        /// Returns the array position of the last layer carrying the id, or -1.
        /// </summary>
        public int GetLayerNoById(int layerId)
        {
            int lno = -1;
            for (int i = 0; i < this.GetLayersCount(); i++)
            {
                if (this.MyLayers[i].Id == layerId)
                {
                    lno = i;
                }
            }
            return lno;
        }

        public int GetLayerNoByName(string layerName)
        {
            // An unknown name yields id -1, which GetLayerNoById turns into -1 unless some layer
            // really has id -1.
            int lid = this.GetLayerIdByName(layerName);
            return this.GetLayerNoById(lid);
        }

        public int GetLayersCount()
        {
            return this.MyLayers.Length;
        }

        /// <summary>
        /// Re-attaches one end of a link line to whatever shape link point lies under aPoint. The
        /// end's previous shape drops the line from its link list, and the newly hit shape, if any,
        /// adds it. aPoint is then snapped to that link point in zoomed coordinates. If nothing is
        /// hit, the end's shape number and point id become -1 and aPoint keeps its value.
        /// </summary>
        public void GetMainShape(ref MyLinkLine ALinkLine, MyLinklineEndPoint endPoint, ref PointF aPoint)
        {
            int SpNoBefore;   //未连接前的对象号码
            int hitShapeNo = -1;   //swsada号码
            int aHotLinkId = -1; //热点的ID
            if (endPoint == MyLinklineEndPoint.Start)
            {
                SpNoBefore = ALinkLine.StartSpNo;
                this.InWhichShapeWhichHotLinkId(g, ref hitShapeNo, ref aHotLinkId, aPoint);
                ALinkLine.StartSpNo = hitShapeNo;
                ALinkLine.StartSpPtId = aHotLinkId;

                // The old shape is detached even when the hit is the same shape; the add that
                // follows re-attaches it, so detach must come before attach.
                if (SpNoBefore > -1)
                {
                    this.RemoveLinklineShape(this.MyShapes[SpNoBefore], ALinkLine.ShapeNo);
                }
                if (hitShapeNo > -1)
                {
                    this.AddLinklineShape(this.MyShapes[ALinkLine.StartSpNo], ALinkLine.ShapeNo);
                    aPoint = MyShapes[ALinkLine.StartSpNo].GetPointInZoom(ALinkLine.StartSpPtId);
                }
            }
            // This is not an else branch, but an end value other than Start or End leaves the line
            // untouched.
            if (endPoint == MyLinklineEndPoint.End)
            {
                SpNoBefore = ALinkLine.EndSpNo;
                this.InWhichShapeWhichHotLinkId(g, ref hitShapeNo, ref aHotLinkId, aPoint);
                ALinkLine.EndSpNo = hitShapeNo;
                ALinkLine.EndSpPtId = aHotLinkId;

                if (SpNoBefore > -1)
                {
                    this.RemoveLinklineShape(this.MyShapes[SpNoBefore], ALinkLine.ShapeNo);
                }
                if (hitShapeNo > -1)
                {
                    this.AddLinklineShape(this.MyShapes[ALinkLine.EndSpNo], ALinkLine.ShapeNo);
                    aPoint = MyShapes[ALinkLine.EndSpNo].GetPointInZoom(ALinkLine.EndSpPtId);
                }
            }
        }

        /// <summary>
        /// Returns the id of the last layer in the array. This equals the largest id only while
        /// layers stay in ascending id order, as NewLayer's appends keep them.
        /// </summary>
        public int GetMaxLayerId()
        {
            if (this.GetLayersCount() > 0)
                return this.MyLayers[this.GetLayersCount() - 1].Id;
            else
                return -1;
        }

        public int GetMemShapesCount()
        {
            return this.MemShapes.Length;
        }

        /// <summary>
        /// Computes the bend points of a link line from startPoint to endPoint and draws them as
        /// GDI segments on hdc. A free-style line simply gets the two end points. Otherwise the
        /// path starts as [start, end] and gets connection points inserted beside each end. It is
        /// then walked in saStep steps along each pending leg; a corner is inserted when a leg's
        /// target comes within 20 units, and AroundAShape supplies a detour when a step lands
        /// inside another shape.
        /// </summary>
        public void GetPath(IntPtr hdc, ref MyLinkLine LinkLineShape, MyShape startShape, PointF startPoint, MyShape endShape, PointF endPoint, MyDirection GuideDirection)
        {
            int i;

            MyDirAndPoint[] pendingDirs = new MyDirAndPoint[0];
            // Step vectors are indexed 0 left, 1 bottom, 2 right, 3 top. Only the first four of
            // the five slots are filled and read.
            MyXY[] vDirection = new MyXY[5];

            byte saStep;     //桥头堡连线长度

            PointF[] pts = new PointF[0];     //路过点

            PointF targetPoint;
            MyDirAndPoint[] legs = new MyDirAndPoint[0];
            MyDirAndPoint currentDir;      //现在的方向和点;

            currentDir.APoint = new PointF(0, 0);
            currentDir.Dir = MyDirection.None;

            int theLastNo = -1;

            int stepCount;
            PointF jPoint;
            float px, py, x, y;
            MyShape nextShape, targetShape;
            MyDirAndPoint detour;
            detour.APoint = new PointF(0, 0);
            detour.Dir = MyDirection.None;

            if (LinkLineShape.LinklineDrawStyle == MyLinklineDrawStyle.Free)
            {
                LinkLineShape.ThePoints = (PointF[])Redim(LinkLineShape.ThePoints, 0);
                LinkLineShape.AddPoint(startPoint);
                LinkLineShape.AddPoint(endPoint);
            }
            else            //非自由分线类型
            {
                // A line already reshaped to more than two points has its existing segments drawn
                // on hdc in zoomed coordinates before a new route is computed.
                if (LinkLineShape.GetPointsCount() > 2)   //连线以改变形状
                {
                    for (i = 0; i < LinkLineShape.GetPointsCount() - 1; i++)
                    {
                        MoveToEx(hdc, Convert.ToInt32(LinkLineShape.GetPointInZoom(i).X), Convert.ToInt32(LinkLineShape.GetPointInZoom(i).Y), 0);
                        LineTo(hdc, Convert.ToInt32(LinkLineShape.GetPointInZoom(i + 1).X), Convert.ToInt32(LinkLineShape.GetPointInZoom(i + 1).Y));
                    }
                }

                pendingDirs = (MyDirAndPoint[])Redim(pendingDirs, 0);
                //180 right,90 top,0 left,270bottom
                saStep = 15; //连线长度

                // Screen Y grows downward, so Bottom adds saStep to Y and Top subtracts it. With
                // saStep 15, a Left step moves (x,y) to (x-15,y).
                vDirection[0].Dx = -saStep;
                vDirection[0].Dy = 0;
                vDirection[1].Dx = 0;
                vDirection[1].Dy = saStep;
                vDirection[2].Dx = saStep;
                vDirection[2].Dy = 0;
                vDirection[3].Dx = 0;
                vDirection[3].Dy = -saStep;

                /////////////////////////////
                ///开始画线
                /////////////////////////////
                AppendAPoint(startPoint, ref pts);        //xy1是当前的起始点
                AppendAPoint(endPoint, ref pts);          //终点

                //如果起始线是形状,则
                if (startShape != null && !(startShape is MyLineLinkLine))
                {
                    // For an ordinary shape the point from GetMagicPoint is inserted second and
                    // becomes the walk's origin. A start on a MyLineLinkLine keeps its own point
                    // but still duplicates it in second place.
                    jPoint = startShape.GetMagicPoint(startShape, startPoint);
                    InsertAPointBeforeId(jPoint, 1, ref pts);     //第2个点
                    startPoint = jPoint;
                }
                if (startShape is MyLineLinkLine)
                {
                    InsertAPointBeforeId(startPoint, 1, ref pts);   //in path热点放在第二个
                }
                if (endShape != null && !(endShape is MyLineLinkLine))
                {
                    jPoint = endShape.GetMagicPoint(endShape, endPoint);
                    // Inserting before the last index puts the point second to last. For example,
                    // [s, j, e] becomes [s, j, k, e].
                    InsertAPointBeforeId(jPoint, pts.Length - 1, ref pts);  //倒数第2个点
                    endPoint = jPoint;
                }
                if (endShape is MyLineLinkLine)
                {
                    InsertAPointBeforeId(endPoint, pts.Length - 1, ref pts);
                }

                // GetReferDir fills legs with direction-and-target pairs leading from the possibly
                // moved start to the end, guided by GuideDirection.
                this.GetReferDir(startPoint, endPoint, ref legs, GuideDirection);//获取参考方向
                // Reference directions are pushed in reverse order, so taking elements from the
                // end of pendingDirs visits them in their original order.
                for (i = legs.Length - 1; !(i < 0); i--)      //返向加入
                {
                    pendingDirs = (MyDirAndPoint[])Redim(pendingDirs, pendingDirs.Length + 1);
                    pendingDirs[pendingDirs.Length - 1] = legs[i];
                }

                // theLastNo holds the stack size left after a successful pop, or -1 when nothing
                // could be popped. It is the only value that ends the outer loop's condition.
                theLastNo = -1;
                if (pendingDirs.Length > 0)
                {
                    currentDir = pendingDirs[pendingDirs.Length - 1];
                    pendingDirs = (MyDirAndPoint[])Redim(pendingDirs, pendingDirs.Length - 1);
                    theLastNo = pendingDirs.Length;         //目前的数量为0为-1
                }

                stepCount = 0;
                while (!(theLastNo < 0))
                {
                    targetPoint = currentDir.APoint;

                    // Each leg's walk restarts from startPoint, which is advanced to the last
                    // reached target at the bottom of the outer loop.
                    x = startPoint.X;
                    y = startPoint.Y;    //基准点

                    px = x;
                    py = y;           //当前点

                    // A leg ends once both coordinates are within 20 of its target. A target 50
                    // units to the left is left behind after two 15-unit steps, at 20 units away.
                    // A leg with no matching direction never moves px and py, so only the step cap
                    // or a detour changes it.
                    while (Math.Abs(px - targetPoint.X) > 20 || Math.Abs(py - targetPoint.Y) > 20)  //直到两点接近为止
                    {
                        //左方
                        if (currentDir.Dir == MyDirection.Left)
                        {
                            px = x + vDirection[0].Dx;
                            py = y + vDirection[0].Dy;
                        }
                        else if (currentDir.Dir == MyDirection.Bottom)  //下方
                        {
                            px = x + vDirection[1].Dx;
                            py = y + vDirection[1].Dy;
                        }
                        else if (currentDir.Dir == MyDirection.Right)   //方向
                        {
                            px = x + vDirection[2].Dx;
                            py = y + vDirection[2].Dy;
                        }
                        else if (currentDir.Dir == MyDirection.Top)     //to upper
                        {
                            px = x + vDirection[3].Dx;
                            py = y + vDirection[3].Dy;
                        }

                        stepCount++;
                        // The step counter stepCount is shared across all targets and never reset, so at
                        // most 10 steps are taken in total. This stops the walk from looping
                        // forever when a direction never approaches its target.
                        if (stepCount > 10)
                        {
                            break;
                        }

                        // Both probes use InWhichShape with tolerance 10. Stepping onto the shape
                        // that holds the target does not count as blocked, so the walk can enter
                        // its destination shape.
                        nextShape = this.InWhichShape(Point.Round(new PointF(px, py)), 10);
                        targetShape = this.InWhichShape(Point.Round(targetPoint), 10);

                        // On a blocked step the current position is saved as a corner, the next
                        // pending leg is popped and dropped, and fresh legs from the detour point
                        // to endPoint are pushed. The detour leg itself is pushed last so that it
                        // is popped at once and becomes the new target.
                        if (nextShape != null && nextShape != targetShape) //前面有东西
                        {
                            if (endShape == null)
                            {
                                // Without an end shape the corner goes before the final point;
                                // with one it goes before the end connection point, keeping that
                                // point next to the end.
                                this.InsertAPointBeforeId(new PointF(x, y), pts.Length - 1, ref pts);
                            }
                            else
                            {
                                this.InsertAPointBeforeId(new PointF(x, y), pts.Length - 2, ref pts);
                            }
                            detour = this.AroundAShape(nextShape, new PointF(x, y), targetPoint, currentDir.Dir);

                            theLastNo = -1;
                            if (pendingDirs.Length > 0)
                            {
                                currentDir = pendingDirs[pendingDirs.Length - 1];
                                pendingDirs = (MyDirAndPoint[])Redim(pendingDirs, pendingDirs.Length - 1);
                                theLastNo = pendingDirs.Length;         //目前的数量为0为-1
                            }

                            this.GetReferDir(detour.APoint, endPoint, ref legs, detour.Dir);//获取参考方向
                            for (i = legs.Length - 1; !(i < 0); i--)      //返向加入
                            {
                                pendingDirs = (MyDirAndPoint[])Redim(pendingDirs, pendingDirs.Length + 1);
                                pendingDirs[pendingDirs.Length - 1] = legs[i];
                            }

                            pendingDirs = (MyDirAndPoint[])Redim(pendingDirs, pendingDirs.Length + 1);
                            pendingDirs[pendingDirs.Length - 1] = detour;

                            theLastNo = -1;
                            if (pendingDirs.Length > 0)
                            {
                                currentDir = pendingDirs[pendingDirs.Length - 1];
                                pendingDirs = (MyDirAndPoint[])Redim(pendingDirs, pendingDirs.Length - 1);
                                theLastNo = pendingDirs.Length;         //目前的数量为0为-1
                            }
                            // The inner loop then keeps stepping from the unchanged x and y toward
                            // the detour target.
                            if (!(theLastNo < 0))
                                targetPoint = currentDir.APoint;
                        }
                        else
                        {
                            // Only an unobstructed step advances the walk position.
                            x = px;
                            y = py;       //list  new X and Y
                        }
                    }

                    //计算出符合要求的点==>>改变目标.不同往下插

                    if (endShape == null)
                    {
                        // The reached target is inserted at the same place as detour corners, so
                        // corners stay in walk order between the start-side and end-side points.
                        this.InsertAPointBeforeId(targetPoint, pts.Length - 1, ref pts);
                    }
                    else
                    {
                        this.InsertAPointBeforeId(targetPoint, pts.Length - 2, ref pts);
                    }

                    // Pops the next leg; an empty stack leaves theLastNo at -1 and exits.
                    theLastNo = -1;
                    if (pendingDirs.Length > 0)
                    {
                        currentDir = pendingDirs[pendingDirs.Length - 1];
                        pendingDirs = (MyDirAndPoint[])Redim(pendingDirs, pendingDirs.Length - 1);
                        theLastNo = pendingDirs.Length;
                    }
                    if (theLastNo == -1)
                    {
                        break;              //退出点
                    }
                    startPoint = targetPoint;         //start point
                }             //while

                // The line's points are replaced only when the path has at least two points;
                // otherwise AddPoint appends to what the line already holds.
                if (pts.Length > 1)
                    LinkLineShape.ThePoints = (PointF[])Redim(LinkLineShape.ThePoints, 0);

                for (i = 0; i < pts.Length; i++)
                {
                    LinkLineShape.AddPoint(pts[i]);
                }

                // Segments are drawn straight from pts, without the GetPointInZoom conversion used
                // for the reshaped-line drawing above.
                for (i = 0; i < pts.Length - 1; i++)
                {
                    MoveToEx(hdc, Convert.ToInt32(pts[i].X), Convert.ToInt32(pts[i].Y), 0);
                    LineTo(hdc, Convert.ToInt32(pts[i + 1].X), Convert.ToInt32(pts[i + 1].Y));
                }
            }//非自由分线类型
        }

        /// <summary>
        /// Chooses a point and direction for steering around an obstacle. With _LinklineAroundShape
        /// off, it returns the source point with the old direction. For any shape that is not a
        /// MyCombine, it returns (0,0) with direction None. For a MyCombine, the zoomed bounding
        /// box is grown by 20 on every side, and the line turns perpendicular to its last direction
        /// toward whichever edge is nearer the end point.
        /// </summary>
        private MyDirAndPoint AroundAShape(MyShape shape, PointF sourcePoint, PointF endPoint, MyDirection lastDirection)
        {
            MyDirAndPoint detour;
            detour.APoint = new PointF(0, 0);
            detour.Dir = MyDirection.None;

            if (!(this._LinklineAroundShape))
            {
                detour.APoint = sourcePoint;             //没有绕
                detour.Dir = lastDirection;
                return detour;
            }

            if (shape is MyCombine)
            {
                MyShape[] shapes = new MyShape[1];
                shapes[0] = shape;
                Rectangle shapeRec = this.GetShapesRectangleInZoom(shapes);
                shapes = (MyShape[])Redim(shapes, 0);
                Rect cmbRec = new Rect();

                // For example, a zoomed box from (100,100) to (200,150) becomes left 80, top 80,
                // right 220, bottom 170.
                cmbRec.Left = shapeRec.Left - 20;
                cmbRec.Top = shapeRec.Top - 20;
                cmbRec.Right = shapeRec.Right + 20;
                cmbRec.Bottom = shapeRec.Bottom + 20;

                // Horizontal or no movement turns vertical. With that box and an end point at y
                // 160, |160-170| = 10 is less than |160-80| = 80, so the detour is (source.X, 170)
                // heading Bottom.
                if (lastDirection == MyDirection.None || lastDirection == MyDirection.Right || lastDirection == MyDirection.Left)
                {
                    if (Math.Abs(endPoint.Y - cmbRec.Bottom) < Math.Abs(endPoint.Y - cmbRec.Top))
                    {
                        detour.APoint.X = sourcePoint.X;
                        detour.APoint.Y = cmbRec.Bottom;
                        detour.Dir = MyDirection.Bottom;
                    }
                    else
                    {
                        detour.APoint.X = sourcePoint.X;
                        detour.APoint.Y = cmbRec.Top;
                        detour.Dir = MyDirection.Top;
                    }
                }
                else if (lastDirection == MyDirection.Top || lastDirection == MyDirection.Bottom)
                {
                    if (Math.Abs(endPoint.X - cmbRec.Left) < Math.Abs(endPoint.X - cmbRec.Right))
                    {
                        detour.APoint.X = cmbRec.Left;
                        detour.APoint.Y = sourcePoint.Y;
                        detour.Dir = MyDirection.Left;
                    }
                    else
                    {
                        detour.APoint.X = cmbRec.Right;
                        detour.APoint.Y = sourcePoint.Y;
                        detour.Dir = MyDirection.Right;
                    }
                }
            }
            return detour;
        }

        /// <summary>
        /// Follows ParentShapeNo upward until a shape whose parent number is -1. The parent numbers
        /// must form a chain that reaches -1.
        /// </summary>
        public MyShape GetRootParentShape(MyShape aShape)
        {
            while (!(aShape.ParentShapeNo == -1))
                aShape = this.MyShapes[aShape.ParentShapeNo];
            return aShape;
        }

        //编辑的时候,取得编辑的选择的子图对象
        public MyShape GetSelectedShape()
        {
            // An edited child shape takes precedence. Otherwise a shape is returned only when
            // exactly one working shape is selected, and null in every other case.
            MyShape aShape = null;
            if (this.ChildWorkingShape != null)
            {
                aShape = this.ChildWorkingShape;
            }
            else
            {
                if (this.GetWorkingShapesCount() == 1)
                    aShape = this.WorkingShapes[0];
            }
            return aShape;
        }

        /// <summary>
        /// Returns the WorkingShapes array reference itself, so writes into it change the live
        /// selection.
        /// </summary>
        public MyShape[] GetSelectedShapes()
        {
            return this.WorkingShapes;
        }

        //得到选择的形状的数量
        public int GetSelectedShapesCount()
        {
            return this.GetWorkingShapesCount();
        }

        /// <summary>
        /// Ids outside 0 to NextShapeId-1 are rejected without scanning. Otherwise the first shape
        /// with the id is returned, or null.
        /// </summary>
        public MyShape GetShapeById(int aShapeId)
        {
            MyShape aShape = null;
            if (aShapeId >= 0 && aShapeId < this.NextShapeId)
            {
                for (int i = 0; i < this.GetShapesCount(); i++)
                {
                    if (aShapeId == this.MyShapes[i].ShapeId)
                    {
                        aShape = this.MyShapes[i];
                        return aShape;
                    }
                }
            }
            return aShape;
        }

        /// <summary>
        /// The last shape with the name wins; null when none has it.
        /// </summary>
        public MyShape GetShapeByName(string shapeName)
        {
            MyShape aShape = null;
            for (int i = 0; i < this.GetShapesCount(); i++)
            {
                if (this.MyShapes[i].Name == shapeName)
                    aShape = this.MyShapes[i];
            }
            return aShape;
        }

        /// <summary>
        /// Range-checked index into MyShapes, giving null outside it.
        /// </summary>
        public MyShape GetShapeByNo(int aShapeNo)
        {
            if (aShapeNo >= 0 && aShapeNo < this.GetShapesCount())
                return this.MyShapes[aShapeNo];
            else
                return null;
        }

        /// <summary>
        /// Returns the matching shape's own ShapeNo field rather than the loop index. The last
        /// match wins, and -1 means none.
        /// </summary>
        public int GetShapeNoById(int aShapeId)
        {
            int ashapeNo = -1;
            for (int i = 0; i < this.GetShapesCount(); i++)
                if (this.MyShapes[i].ShapeId == aShapeId)
                    ashapeNo = this.MyShapes[i].ShapeNo;
            return ashapeNo;
        }

        /// <summary>
        /// Collects only shapes on the layer that have no parent, growing the result array by one
        /// slot per match.
        /// </summary>
        public MyShape[] GetShapesByLayerId(int layerId)
        {
            MyShape[] shapesInLayer = new MyShape[0];
            for (int i = 0; i < this.GetShapesCount(); i++)
            {
                if (this.MyShapes[i].LayerId == layerId)
                {
                    if (!this.MyShapes[i].HasParentShape())
                    {
                        shapesInLayer = (MyShape[])Redim(shapesInLayer, shapesInLayer.Length + 1);
                        shapesInLayer[shapesInLayer.Length - 1] = this.MyShapes[i];
                    }
                }
            }
            return shapesInLayer;
        }

        public int GetShapesCount()
        {
            return this.MyShapes.Length;
        }

        /// <summary>
        /// Unlike GetShapesByLayerId, this count includes child shapes.
        /// </summary>
        public int GetShapesCountInALayer(int layerId)
        {
            int cnt = 0;
            for (int i = 0; i < this.GetShapesCount(); i++)
            {
                if (this.MyShapes[i].LayerId == layerId)
                    cnt++;
            }
            return cnt;
        }

        /// <summary>
        /// Builds a bounding box in unzoomed coordinates over every point of every listed shape,
        /// seeded from the first shape's first point, which must exist. An empty list gives an
        /// all-zero rectangle. For example, points (10,20) and (40,5) give Rectangle(10,5,30,15).
        /// </summary>
        public Rectangle GetShapesRectangle(MyShape[] lstShape)
        {
            int i, j;
            double x1, y1, x2, y2;
            MyShape ashape;
            Rectangle ry = new Rectangle(0, 0, 0, 0);
            if (lstShape.Length != 0)
            {
                x1 = lstShape[0].ThePoints[0].X;
                y1 = lstShape[0].ThePoints[0].Y;
                x2 = lstShape[0].ThePoints[0].X;
                y2 = lstShape[0].ThePoints[0].Y;
                for (i = 0; i < lstShape.Length; i++)
                {
                    ashape = lstShape[i];
                    for (j = 0; j < ashape.GetPointsCount(); j++)
                    {
                        if (ashape.ThePoints[j].X < x1)
                            x1 = ashape.ThePoints[j].X;
                        if (ashape.ThePoints[j].Y < y1)
                            y1 = ashape.ThePoints[j].Y;
                        if (ashape.ThePoints[j].X > x2)
                            x2 = ashape.ThePoints[j].X;
                        if (ashape.ThePoints[j].Y > y2)
                            y2 = ashape.ThePoints[j].Y;
                    }
                }
                // Corner, width and height are each rounded by Convert.ToInt32, which rounds
                // halves to even.
                ry = new Rectangle(Convert.ToInt32(x1), Convert.ToInt32(y1), Convert.ToInt32(x2 - x1), Convert.ToInt32(y2 - y1));                        //新坐标位置
            }
            return ry;
        }

        /// <summary>
        /// Scales left, top, width and height separately by _Zoom. At zoom 1.5, (10,5,30,15)
        /// becomes (15,8,45,22), since 7.5 rounds to 8 and 22.5 rounds to 22.
        /// </summary>
        public Rectangle GetShapesRectangleInZoom(MyShape[] lstShape)
        {
            Rectangle tmpRec = this.GetShapesRectangle(lstShape);
            Rectangle ry = new Rectangle(Convert.ToInt32((tmpRec.Left) * this._Zoom), Convert.ToInt32((tmpRec.Top) * _Zoom), Convert.ToInt32((tmpRec.Width) * this._Zoom), Convert.ToInt32((tmpRec.Height) * this._Zoom));
            return ry;
        }

        public int GetWorkingShapesCount()
        {
            return this.WorkingShapes.Length;
        }

        /// <summary>
        /// Groups the current selection through GroupShapes and returns its result.
        /// </summary>
        public int GroupWorkingShapes()
        {
            return this.GroupShapes(this.WorkingShapes, true);
        }

        /// <summary>
        /// Looks for a horizontal or vertical segment of any link line other than ExcludeShape that
        /// passes APoint strictly between its ends and within _HotSize across it. On the first hit,
        /// APoint is snapped onto the segment, ALinkLine is set and the segment's start index is
        /// returned. Otherwise ALinkLine is null and the result is -1.
        /// </summary>
        public int IsBreakLineByAPoint(ref PointF APoint, ref MyLinkLine ALinkLine, MyShape ExcludeShape)
        {
            int ret = -1;            //在线的位置
            ALinkLine = null;

            for (int i = 0; i < this.GetShapesCount(); i++)
            {
                if (this.MyShapes[i] is MyLinkLine)
                {
                    MyLinkLine sLine = this.MyShapes[i] as MyLinkLine;
                    if (sLine != ExcludeShape)
                    {
                        for (int j = 0; j < sLine.GetPointsCount() - 1; j++)
                        {
                            if (sLine.IsLineHV(sLine.GetPoint(j), sLine.GetPoint(j + 1)) == MyLinklineStyle.Vertical)
                            {
                                // For example, take segment (50,10)-(50,90) with _HotSize 4.
                                // APoint (53,40) matches, since 10 < 40 < 90 and 46 <= 53 <= 54,
                                // and it becomes (50,40). A point level with a segment end does
                                // not match.
                                if ((APoint.Y > sLine.GetPoint(j).Y && APoint.Y < sLine.GetPoint(j + 1).Y || APoint.Y < sLine.GetPoint(j).Y && APoint.Y > sLine.GetPoint(j + 1).Y) && (APoint.X >= sLine.GetPoint(j).X - this._HotSize && APoint.X <= sLine.GetPoint(j).X + this._HotSize))
                                {
                                    APoint.X = sLine.GetPoint(j).X; //改变X值                                    
                                    ret = j;   //返回点号码
                                    ALinkLine = sLine;
                                    return ret;
                                }
                            }
                            else if (sLine.IsLineHV(this.MyShapes[i].GetPoint(j), this.MyShapes[i].GetPoint(j + 1)) == MyLinklineStyle.Horizontal)
                            {
                                if ((APoint.X > sLine.GetPoint(j).X && APoint.X < sLine.GetPoint(j + 1).X || APoint.X < sLine.GetPoint(j).X && APoint.X > sLine.GetPoint(j + 1).X) && (APoint.Y >= sLine.GetPoint(j).Y - this._HotSize && APoint.Y <= sLine.GetPoint(j).Y + this._HotSize))
                                {
                                    APoint.Y = sLine.GetPoint(j).Y; //改变Y值                                    
                                    ret = j;   //返回点号码
                                    ALinkLine = sLine;
                                    return ret;
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Inserts APoint so that it ends up at index AId, shifting later points right; for
        /// example, [a,b,c] with AId 1 gives [a,P,b,c]. A negative AId, or one equal to the length
        /// (an append), leaves the array unchanged.
        /// </summary>
        public void InsertAPointBeforeId(PointF APoint, int AId, ref PointF[] ArrPt)
        {
            if (AId >= 0 && AId < ArrPt.Length)
            {
                ArrPt = (PointF[])Redim(ArrPt, ArrPt.Length + 1);
                for (int i = ArrPt.Length - 1; !(i < AId + 1); i--)
                    ArrPt[i] = ArrPt[i - 1];
                ArrPt[AId] = APoint;
            }
        }

        //不可视层
        public void InVisibleLayerById(int layerId)
        {
            // Hides every layer carrying the id and repaints; an unknown id only repaints.
            for (int i = 0; i < this.GetLayersCount(); i++)
                if (this.MyLayers[i].Id == layerId)
                    this.MyLayers[i].Visible = false;
            this.Invalidate();
        }

        public void InVisibleLayerByName(string layerName)
        {
            // An unknown name resolves to id -1 and so normally hides nothing.
            int layerId = this.GetLayerIdByName(layerName);
            this.InVisibleLayerById(layerId);
        }

        /// <summary>
        /// Finds the first shape whose link hot spot contains APoint. Selected shapes are skipped
        /// unless the selection holds exactly one shape. On success AShapeNo gets the shape's
        /// ShapeNo and AHotLinkId the hot-spot index; otherwise both become -1 and false is
        /// returned.
        /// </summary>
        public bool InWhichShapeWhichHotLinkId(Graphics grp, ref int AShapeNo, ref int AHotLinkId, PointF APoint)
        {
            int i;
            bool isIn = false;
            for (i = 0; i < this.GetShapesCount(); i++)
            {
                if (this.IsInWorkingShape(this.MyShapes[i]) == -1 || (this.GetWorkingShapesCount() == 1 && this.IsInWorkingShape(this.MyShapes[i]) > -1))
                {
                    if (this.MyShapes[i].GetLinkPointsCount() > 0)
                    {
                        // AHotLinkId is overwritten by every probe, which is why both outputs are
                        // reset explicitly after a full miss.
                        AHotLinkId = this.MyShapes[i].InWhichLinkHot(grp, Point.Round(APoint));
                        if (AHotLinkId > -1)
                        {
                            isIn = true;
                            AShapeNo = this.MyShapes[i].ShapeNo;
                            return isIn;
                        }
                    }
                }
            }

            AShapeNo = -1;
            AHotLinkId = -1;

            return false;
        }


        /// <summary>
        /// 判断aShape, bShape的那根线
        /// </summary>
        /// <param name="aShape"></param>
        /// <param name="bShape"></param>
        /// <returns></returns>
        public int IsLinked(MyShape aShape, MyShape bShape)
        {
            // Returns the ShapeId of the shape at the first shape number found in both link lists,
            // or -1 if the lists share none.
            int f = -1;

            int j;
            for (int i = 0; i < aShape.LinkShapesNo.Length; i++)
            {
                j = aShape.LinkShapesNo[i];
                for (int k = 0; k < bShape.LinkShapesNo.Length; k++)
                {
                    if (bShape.LinkShapesNo[k] == j)
                    {
                        f = this.MyShapes[j].ShapeId;
                        return f;
                    }
                }
            }
            return f;
        }

        //是否可视
        public bool IsVisibleLayerByID(int layerId)
        {
            // An unknown layer id counts as hidden.
            bool visible = false;
            for (int i = 0; i < this.GetLayersCount(); i++)
            {
                if (this.MyLayers[i].Id == layerId)
                {
                    visible = this.MyLayers[i].Visible;
                    break;
                }
            }
            return visible;
        }

        /// <summary>
        /// Any exception gives false. Shapes are deleted only once the file has opened, so a file
        /// that cannot be opened leaves the drawing as it was.
        /// </summary>
        public bool LoadFromFile(string fileName, string encoding)
        {
            bool ret = false;
            try
            {
                using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    this.DeleteAllShapes();
                    ret = this.LoadFromStream(fileStream, encoding);
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Reads a drawing in one of two layouts, chosen by the second string in the stream. It
        /// replaces layers and shapes and resets zoom, selection and undo history. Returns false if
        /// any read throws. IsLoading is cleared on both outcomes.
        /// </summary>
        public bool LoadFromStream(Stream fileStream, string encoding)
        {
            bool ret = true;
            int maxLayerId = -1;
            MyShape aShape;
            int maxShapeId = -1;
            this.IsLoading = true;      //正在读盘

            //释放所有图片空间
            for (int i = 0; i < this.GetMemShapesCount(); i++)
            {
                this.MemShapes[i].Dispose();
            }
            this.MemShapes = (MyShape[])Redim(this.MemShapes, 0);

            this._Zoom = 1;//读取文件前将缩放比例恢复到1
            this.DeSelectedAllShapesByCode();
            this.RemoveAllWorkingShapes();
            try
            {
                // The reader is never disposed, so the caller's stream stays open afterwards.
                BinaryReader br = new BinaryReader(fileStream);
                br.ReadString();

                // Deciding the layout consumes the first two length-prefixed strings, and both
                // branches then reposition the stream before reading.
                if ((br.ReadString() == "TCAD for dotNET"))              //新格式
                {
                    // After rewinding, the first three strings are skipped and the fourth is the
                    // file version.
                    fileStream.Position = 0;

                    br.ReadString();
                    br.ReadString();
                    br.ReadString();

                    this._DiskFileVersion = br.ReadString();

                    // Field order here is ARGB colour, width, height, ratio, unit byte, bitmap
                    // mode byte, then the bitmap.
                    this._BackgroundColor = Color.FromArgb(br.ReadInt32());
                    this.Width = br.ReadInt32();

                    this.Height = br.ReadInt32();

                    this._Ratio = br.ReadDouble();

                    this._UnitType = (MyUnitType)br.ReadByte();

                    this._BackgroundBitmapMode = (MyBackgroundBitmapMode)br.ReadByte();

                    // ReadBitmap replaces the 1x1 placeholder. A result that is 1 pixel wide or
                    // tall counts as no background and is disposed.
                    Bitmap BkgBitmap = new Bitmap(1, 1);
                    this.ReadBitmap(fileStream, ref BkgBitmap);

                    if (BkgBitmap.Width != 1 && !(BkgBitmap.Height == 1))
                        this.BackgroundBitmap = BkgBitmap;
                    else
                        BkgBitmap.Dispose();

                    // Each layer record is id, name and visibility, and maxLayerId tracks the
                    // largest id. A count of zero or less leaves the existing MyLayers array
                    // unchanged.
                    int lNumber = br.ReadInt32();
                    int currentLid;
                    int shapesNumber;
                    if (lNumber > 0)
                    {
                        MyLayers = (MyLayerRecord[])Redim(this.MyLayers, lNumber);

                        for (int i = 0; i < lNumber; i++)
                        {
                            this.MyLayers[i].Id = br.ReadInt32();

                            if (maxLayerId < this.MyLayers[i].Id)
                                maxLayerId = this.MyLayers[i].Id;

                            this.MyLayers[i].Name = br.ReadString();

                            bool layerVisible = br.ReadBoolean();
                            this.MyLayers[i].Visible = layerVisible;
                        }
                    }
                    currentLid = br.ReadInt32();
                    _CurrentLayerId = currentLid;  //当前图层

                    // Each shape record starts with its type name. CreateShapeByName builds the
                    // instance, which then reads its own fields from the same stream, so each
                    // shape reader must consume exactly its own record.
                    shapesNumber = br.ReadInt32();
                    this.MyShapes = (MyShape[])Redim(MyShapes, shapesNumber);

                    //读去常规形状
                    if (shapesNumber != 0)
                    {
                        for (int i = 0; i < shapesNumber; i++)
                        {
                            string typeName = br.ReadString();

                            aShape = this.CreateShapeByName(typeName);
                            aShape.LoadFromStream(fileStream);

                            aShape.CenterPoint = aShape.ComputeCenterPoint();

                            if (maxShapeId < aShape.ShapeId)
                                maxShapeId = aShape.ShapeId;

                            // Each loaded shape is handed its index i in the freshly resized
                            // MyShapes array.
                            this.AddShapeforLoadFromStream(i, aShape, true);
                        }
                    }
                }
                else  //老格式，之前版本
                {
                    fileStream.Position = 0;

                    #region

                    // The old layout uses fixed positions: a 16-character version at offset 128,
                    // and the colour, size and unit fields from offset 218.
                    fileStream.Position = 128;
                    char[] versionChars = new char[16];
                    for (int i = 0; i < 16; i++)
                        versionChars[i] = br.ReadChar();
                    this._DiskFileVersion = new string(versionChars);

                    fileStream.Position = 218;
                    // The colour is split through its hex text, with the first pair as blue and
                    // the last pair as red. For example, 0x0000FF pads to "0000ff" and gives b 0,
                    // g 0, r 255.
                    string colStr = Convert.ToString(br.ReadInt32(), 16);
                    for (; colStr.Length < 6; colStr = "0" + colStr) ;
                    int b = Convert.ToInt32(colStr.Substring(0, 2), 16);
                    int g = Convert.ToInt32(colStr.Substring(2, 2), 16);
                    int r = Convert.ToInt32(colStr.Substring(4, 2), 16);
                    this._BackgroundColor = Color.FromArgb(r, g, b);
                    this.Width = br.ReadInt32();
                    this.Height = br.ReadInt32();
                    this._UnitType = (MyUnitType)br.ReadByte();

                    Bitmap BkgBitmap = new Bitmap(1, 1);
                    this.ReadBitmap(fileStream, ref BkgBitmap);

                    if (BkgBitmap.Width != 1 && !(BkgBitmap.Height == 1))
                        this.BackgroundBitmap = BkgBitmap;
                    else
                        BkgBitmap.Dispose();

                    // In this layout the bitmap mode is an Int32 read after the bitmap, and the
                    // ratio comes after it.
                    this._BackgroundBitmapMode = (MyBackgroundBitmapMode)br.ReadInt32();
                    this._Ratio = br.ReadDouble();

                    int lNumber = br.ReadInt32();
                    if (lNumber > 0)
                    {
                        this.MyLayers = (MyLayerRecord[])Redim(MyLayers, lNumber);

                        for (int i = 0; i < lNumber; i++)
                        {
                            // Layer names are length-prefixed bytes decoded with the encoding the
                            // caller names, followed by the id and an Int32 visibility where only
                            // 1 means visible.
                            int n = br.ReadInt32();
                            byte[] ba = new byte[n];
                            br.Read(ba, 0, n);
                            System.Text.Encoding nameEncoding = System.Text.Encoding.GetEncoding(encoding);
                            this.MyLayers[i].Name = nameEncoding.GetString(ba);

                            MyLayers[i].Id = br.ReadInt32();
                            if (maxLayerId < MyLayers[i].Id)
                                maxLayerId = MyLayers[i].Id;

                            int bi = br.ReadInt32();
                            if (bi == 1)
                                this.MyLayers[i].Visible = true;
                            else
                                this.MyLayers[i].Visible = false;
                        }
                    }
                    this._CurrentLayerId = br.ReadInt32();
                    int shapesNumber = br.ReadInt32();
                    this.MyShapes = (MyShape[])Redim(MyShapes, shapesNumber);

                    if (shapesNumber != 0)
                    {
                        // Type names are fixed 16-character fields, trimmed before lookup. Each
                        // shape reads itself through LoadFromOldStream.
                        char[] typeNameChars = new char[16];
                        for (int i = 0; i < shapesNumber; i++)
                        {
                            for (int j = 0; j < 16; j++)
                            {
                                typeNameChars[j] = br.ReadChar();
                            }
                            string typeName = new string(typeNameChars);

                            aShape = this.CreateShapeByName(typeName.Trim());
                            aShape.LoadFromOldStream(fileStream, encoding);
                            aShape.CenterPoint = aShape.ComputeCenterPoint();
                            if (maxShapeId < aShape.ShapeId)
                                maxShapeId = aShape.ShapeId;
                            this.AddShapeforLoadFromStream(i, aShape, true);
                        }
                    }
                    #endregion
                }


                // Ids continue past the largest ones loaded. With no shapes, maxShapeId stays -1
                // and NextShapeId becomes 0.
                this.NextShapeId = maxShapeId + 1;
                this.NextLayerId = maxLayerId + 1;
                
                this.Invalidate();        // 重画

                // Undo history is cleared so that undo cannot step back into the drawing that was
                // loaded over.
                this.ClearAllUndoStuff();
            }
            catch
            {
                ret = false;
            }

            this.IsLoading = false;  // 读盘完成
            return ret;
        }

        /// <summary>
        /// Sets the lock flag only on the direct children listed in ChildShapesNo, not on tmpShape
        /// itself or on deeper descendants.
        /// </summary>
        public void LockUnlockforShapes(MyShape tmpShape, bool lockFlag)
        {
            if (tmpShape.HasChildShapes())
            {
                for (int i = 0; i < tmpShape.ChildShapesNo.Length; i++)
                {
                    this.MyShapes[tmpShape.ChildShapesNo[i]].Lock = lockFlag;
                }
            }
        }

        //合并图层
        public bool MergeLayers(int layerId1, int layerId2)
        {
            // Moves every shape on layerId2, children included, into layerId1. It then makes
            // layerId1 current, deletes layerId2 and returns DeleteLayerById's result. Equal ids
            // or a missing layer return false with nothing changed.
            bool ret = false;
            if (layerId1 == layerId2)
                return ret;

            for (int i = 0; i < this.GetLayersCount(); i++)
                if (this.MyLayers[i].Id == layerId1)
                    ret = true;
            if (!ret)
                return ret;

            ret = false;
            for (int i = 0; i < this.GetLayersCount(); i++)
                if (this.MyLayers[i].Id == layerId2)
                    ret = true;
            if (!ret)
                return ret;

            for (int i = 0; i < this.GetShapesCount(); i++)
                if (this.MyShapes[i].LayerId == layerId2)
                    this.MyShapes[i].LayerId = layerId1;

            this._CurrentLayerId = layerId1;

            ret = this.DeleteLayerById(layerId2);
            return ret;
        }

        //新建图层
        public int NewLayer(string lName, bool lVisible)
        {
            // A duplicate name is rejected with -1. Otherwise a layer with id NextLayerId is
            // appended and made current, OnNewLayer is raised, and only then is NextLayerId
            // incremented, so handlers still see it equal to the new id.
            int i = 0;
            for (; i < this.MyLayers.Length; i++)
                if (this.MyLayers[i].Name == lName)
                    return -1;
            this.MyLayers = (MyLayerRecord[])Redim(this.MyLayers, this.MyLayers.Length + 1);

            this.MyLayers[MyLayers.Length - 1].Id = NextLayerId;
            this.MyLayers[MyLayers.Length - 1].Name = lName;
            this.MyLayers[MyLayers.Length - 1].Visible = lVisible;

            int id = NextLayerId; //返回编号

            this._CurrentLayerId = NextLayerId;

            if (this.OnNewLayer != null)
            {
                LayerOperationEventArgs myarg = new LayerOperationEventArgs(NextLayerId, lName, lVisible);
                this.OnNewLayer(this, myarg);
            }

            this.NextLayerId++;
            return id;
        }
    }
}
