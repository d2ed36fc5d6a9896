/*
 * Holds the MyCAD control's private record types and state enums, plus its public operations for
 * exporting, layers and shapes. A scene can be rendered to an image file or written as one of two
 * binary layouts: a native length-prefixed one and a fixed-width Vcl one. Each layout writes a
 * header, the control settings, a background bitmap record, the layer table, the current layer id
 * and then every shape, each preceded by a type name that tells a reader which class's data
 * follows. Layer methods change the visibility and names held in MyLayers. Shape methods move,
 * rotate, resize, ungroup, select and reorder shapes: the code-driven ones raise their event
 * first, then update linked shapes and repaint, and several record a single undo entry through
 * PushtoUndoRedoShapeList when needSaved is true.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace Pelvivel.UltraGraphics
{
    /// <summary>
    /// MyCAD控件
    /// </summary>
    public partial class MyCAD : Control
    {
        /// <summary>
        /// 與圖形狀態有關
        /// </summary>
        private enum MyActionType
        {
            Close = 0,               // 無任何動作
            Selecting = 1,           // 選取圖形中
            RotateSelecting = 2,     // 選取選取圖形(Selecting.SelectedRotated與Selecting.MouseDownRotated同時成立)中
            Drawing = 3,             // 繪圖中
            Resizing = 4,            // 縮放圖形中
            Rotating = 5,            // 旋轉圖形中
            Dragging = 6,            // 移動圖形中
            DraggingTextoutPoint = 7,     // 移動文字輸出點中
            PolylinePolygonPointRemoving = 8,     // 修改折線或多邊形節點中
            PolylinePolygonPointAdding = 9        // 新增折線或多邊形節點中   
        }

        /// <summary>
        /// 圖形執行的方向
        /// </summary>
        public enum MyDirection
        {
            Left = 0,
            Bottom = 1,
            Right = 2,
            Top = 3,
            None = 4,
        }

        /// <summary>
        /// 已存檔的圖形結構
        /// </summary>
        private struct MySavedShape
        {
            public int SavedUndoRedoId;
            public String SavedShapeName;
            public MyShape SavedShape;
            public String SavedAction;
        }

        /// <summary> 
        /// 記錄起始點和結束面的偏差量結構 
        /// </summary>
        private struct MyXY
        {
            public int Dx;
            public int Dy;
        }

        /// <summary> 
        /// 記錄圖層(名稱、是否可見)結構 
        /// </summary>
        private struct MyLayerRecord
        {
            /// <summary>
            /// Id and Name are both used as lookup keys by the layer methods here, which act on
            /// every matching record rather than stopping at the first.
            /// </summary>
            public int Id;
            public String Name;
            public bool Visible;
        }

        /// <summary>
        ///記錄由直線所切割成為兩部份之圖形 
        ///用來判斷旋轉圖形時 必須以何種方式調整線的位置 
        /// </summary>
        private struct MyDirAndPoint
        {
            public MyDirection Dir;
            public PointF APoint;
        }


        #region 公用的成员数属性 **************************************************************
        /// <summary>
        /// 將當前場景保存成圖像文件(BMP, JPEG...)
        /// </summary>
        public void SaveToImage(string fileName, ImageFormat imageFormat)
        {
            // The image takes the control's current pixel size and is not divided by Zoom, unlike
            // the stream savers. Background fill, background bitmap at the origin and all shapes
            // are drawn in that order, each over the previous one.
            Image bitmap = new Bitmap(this.Width, this.Height);
            Graphics g = Graphics.FromImage(bitmap);
            this.FillBackground(g, new Rectangle(0, 0, this.Width, this.Height));
            this.DrawBackgroundBitmap(g, 0, 0);
            this.DrawAllShape(g, new Rectangle(0, 0, this.Width, this.Height));
            // The Graphics is done once the scene is drawn; the bitmap is disposed even if Save throws.
            g.Dispose();
            try
            {
                // The encoding is chosen by imageFormat, for example ImageFormat.Png or
                // ImageFormat.Jpeg, independent of the file name's extension.
                bitmap.Save(fileName, imageFormat);
            }
            finally
            {
                bitmap.Dispose();
            }
        }
        #endregion

        #region 底层Stream操作函式群***********************************************************
        /// <summary>
        /// Writes the native layout in a fixed order: four header strings, background ARGB,
        /// unzoomed width and height, Ratio, unit type byte, bitmap mode byte, background bitmap
        /// record, layer count and layers, current layer id, shape count and shapes. A reader must
        /// consume fields in exactly this order. Any exception is caught and reported as false, and
        /// whatever was already written stays in the stream.
        /// </summary>
        public bool SaveToStream(Stream fileStream)
        {
            bool isSuccess = false;
            try
            {
                BinaryWriter myBw = new BinaryWriter(fileStream);

                // Write Version Infomation
                String CompanyName = "Contoso Labs";
                // BinaryWriter.Write(string) prefixes each string with its encoded byte length, so
                // these header fields need no padding.
                myBw.Write(CompanyName);
                String ProductName = "TCAD for dotNET";
                myBw.Write(ProductName);
                String ProductVersion = "20071012";
                myBw.Write(ProductVersion);
                String ProductRelease = "XP.NET200710";
                myBw.Write(ProductRelease);
                // Write TCad Settings
                // TCAD屬性

                // 背景色
                myBw.Write(_BackgroundColor.ToArgb());

                // 寬度
                int w = Convert.ToInt32(this.Width / this.Zoom);
                // Width and height are stored divided by Zoom, so the saved size does not depend
                // on the current zoom: a control 800 wide at Zoom 2 saves 400.
                myBw.Write(w);

                // 高度
                int h = Convert.ToInt32(this.Height / this.Zoom);
                myBw.Write(h);

                // 百分比
                Double ratio = this.Ratio;
                myBw.Write(ratio);

                // 单位类型
                Byte unitType = Convert.ToByte(this.UnitType);
                // Convert.ToByte throws for a value outside 0 to 255, and the catch below turns
                // that into a false result.
                myBw.Write(unitType);

                Byte backgroundBitmapMode = Convert.ToByte(this.BackgroundBitmapMode);
                myBw.Write(backgroundBitmapMode);
                // Everything the writer holds is pushed to fileStream before WriteBitmap writes to
                // the same stream through its own writer, keeping the bytes in order.
                myBw.Flush();

                // 背景图
                this.WriteBitmap(fileStream, _BackgroundBitmap);

                // 图层
                int LayersCount = this.GetLayersCount();
                // A reader learns how many layer records follow from this count; zero layers
                // leaves just the count.
                myBw.Write(LayersCount);

                if (LayersCount > 0)
                {
                    for (int i = 0; i < LayersCount; i++)
                    {
                        // Each layer record is id, length-prefixed name, then a one-byte bool.
                        int layerId = MyLayers[i].Id;
                        myBw.Write(layerId);

                        String layerName = MyLayers[i].Name;
                        myBw.Write(layerName);

                        bool layerVisible = MyLayers[i].Visible;
                        myBw.Write(layerVisible);
                    }
                }

                int currentLayerId = this.CurrentLayerId;
                myBw.Write(currentLayerId);

                //圖形
                int shapesCount = this.GetShapesCount();
                // The count comes first so a reader knows how many type-name and body pairs
                // follow.
                myBw.Write(shapesCount);

                if (shapesCount > 0)
                {
                    for (int i = 0; i < shapesCount; i++)
                    {
                        // For a class that does not override ToString this is the full type name,
                        // the form matched by the switch in SaveToVclStream.
                        string typeName = MyShapes[i].ToString();
                        myBw.Write(typeName);
                        // The shape writes its own body straight to fileStream after its name, so
                        // the name must be read first to choose the class that reads the body.
                        MyShapes[i].SaveToStream(fileStream);
                    }
                }

                fileStream.Flush();
                isSuccess = true;
            }
            catch { isSuccess = false; }

            return isSuccess;
        }

        #endregion

        #region 与Borland Delphi的VCL库进行交换管道的方法位置 *******************************

        /// <summary>
        /// Writes the Vcl layout: space-padded fixed-width char fields for the header, a BBGGRR
        /// colour int, unzoomed width and height, unit type byte, BMP background record, bitmap
        /// mode as an int, Ratio, two zero ints, the layers, the current layer id and the shapes
        /// under 16-char type names. Failures are caught and returned as false.
        /// </summary>
        public bool SaveToVclStream(Stream fileStream)
        {
            bool isSuccess = false;
            try
            {
                BinaryWriter myBw = new BinaryWriter(fileStream);


                // Write Version Information
                String CompanyName = "Contoso Labs";
                String spaceLine = "";
                int len = CompanyName.Length;
                // BinaryWriter.Write(char) emits each char in the writer's encoding, UTF-8 by
                // default, so these ASCII fields take one byte per char. Padding with spaces fixes
                // the field at 64; a longer string would be written whole, not cut.
                for (int i = len; i < 64; i++)
                    spaceLine += " ";
                CompanyName += spaceLine;
                for (int i = 0; i < CompanyName.Length; i++)
                    myBw.Write(CompanyName[i]);

                String ProductName = "TCAD for Borland Delphi & C++ Builder";
                spaceLine = "";
                len = ProductName.Length;
                for (int i = len; i < 64; i++)
                    spaceLine += " ";
                ProductName += spaceLine;
                for (int i = 0; i < ProductName.Length; i++)
                    myBw.Write(ProductName[i]);

                String ProductVersion = "XP.h";
                spaceLine = "";
                len = ProductVersion.Length;
                for (int i = len; i < 16; i++)
                    spaceLine += " ";
                ProductVersion += spaceLine;
                for (int i = 0; i < ProductVersion.Length; i++)
                    myBw.Write(ProductVersion[i]);

                String ProductRelease = "20060508";
                spaceLine = "";
                len = ProductRelease.Length;
                for (int i = len; i < 10; i++)
                    spaceLine += " ";
                ProductRelease += spaceLine;
                for (int i = 0; i < ProductRelease.Length; i++)
                    myBw.Write(ProductRelease[i]);

                // The empty author becomes 64 spaces, so the field keeps its width.
                String Author = "";
                spaceLine = "";
                len = Author.Length;
                for (int i = len; i < 64; i++)
                    spaceLine += " ";
                Author += spaceLine;
                for (int i = 0; i < Author.Length; i++)
                    myBw.Write(Author[i]);

                // Each channel becomes two hex digits and they are joined in the Delphi order
                // BBGGRR; red 0x12, green 0x34, blue 0x56 becomes the int 0x563412. Alpha is dropped.
                String R = Convert.ToString(this.BackgroundColor.R, 16);
                // The leading zero keeps every channel at two digits; a blue of 5 must be "05",
                // otherwise the joined string would shift the other channels.
                if (R.Length < 2)
                    R = "0" + R;

                String G = Convert.ToString(this.BackgroundColor.G, 16);
                if (G.Length < 2)
                    G = "0" + G;

                String B = Convert.ToString(this.BackgroundColor.B, 16);
                if (B.Length < 2)
                    B = "0" + B;
                int backgroundColor = Convert.ToInt32(B + G + R, 16);
                myBw.Write(backgroundColor);

                // Same unzoomed size as SaveToStream: 800 pixels at Zoom 2 is written as 400.
                int w = Convert.ToInt32(this.Width / this.Zoom);
                myBw.Write(w);

                int h = Convert.ToInt32(this.Height / this.Zoom);
                myBw.Write(h);

                Byte unittype = Convert.ToByte(this.UnitType);
                myBw.Write(unittype);

                // Here the background bitmap comes before the mode and Ratio, the reverse of the
                // native layout.
                WriteBitmapVcl(fileStream, this._BackgroundBitmap);
                
                // The mode is a 4-byte int here but a single byte in SaveToStream.
                int backgroundBitmapMode = Convert.ToInt32(this.BackgroundBitmapMode);
                myBw.Write(backgroundBitmapMode);

                double ratio = this.Ratio;
                myBw.Write(ratio);
                // Two int fields are always written as zero to fill their slots in this layout.
                int widthsize = 0;
                int heightsize = 0;
                myBw.Write(widthsize);
                myBw.Write(heightsize);


                // Write Layer List
                int LayersCount = this.GetLayersCount();
                myBw.Write(LayersCount);

                if (LayersCount > 0)
                {
                    for (int i = 0; i < LayersCount; i++)
                    {
                        String layerName = MyLayers[i].Name;
                        // Names are an int char count followed by raw chars, not BinaryWriter's
                        // length-prefixed string, and the name precedes the id.
                        myBw.Write(layerName.Length);
                        for (int j = 0; j < layerName.Length; j++)
                            myBw.Write(layerName[j]);
                        int id = MyLayers[i].Id;
                        myBw.Write(id);

                        // Visibility goes out as a 4-byte int, 1 for visible and 0 for hidden.
                        int vis = 0; ;
                        if (MyLayers[i].Visible == true)
                            vis = 1;
                        myBw.Write(vis);
                    }
                }

                int currentLayerId = this.CurrentLayerId;
                myBw.Write(currentLayerId);


                // Write Shape List
                int shapesCount = this.GetShapesCount();
                myBw.Write(shapesCount);

                if (shapesCount > 0)
                {
                    for (int i = 0; i < shapesCount; i++)
                    {
                        String typeName = MyShapes[i].ToString();
                        //改成vcl相名稱用字符串拼接(加<空白>的方法湊字符長度)       

                        switch (typeName)
                        {
                            // Known shape classes are renamed to the T-prefixed names of this
                            // layout; the last three cases and any unlisted type keep the full
                            // name.
                            case "Pelvivel.UltraGraphics.MyLine":
                                typeName = "TMyLine"; break;
                            case "Pelvivel.UltraGraphics.MyRectangle":
                                typeName = "TMyRectangle"; break;
                            case "Pelvivel.UltraGraphics.MyPolyBezier":
                                typeName = "TMyPolyBezier"; break;
                            case "Pelvivel.UltraGraphics.MyElliArc":
                                typeName = "TMyElliArc"; break;
                            case "Pelvivel.UltraGraphics.MyRuleLine":
                                typeName = "TMyRuleLine"; break;
                            case "Pelvivel.UltraGraphics.MyLinkLine":
                                typeName = "TMyLinkLine"; break;
                            case "Pelvivel.UltraGraphics.MyPolyLine":
                                typeName = "TMyPolyLine"; break;
                            case "Pelvivel.UltraGraphics.MyPolygon":
                                typeName = "TMyPolygon"; break;
                            case "Pelvivel.UltraGraphics.MyImage":
                                typeName = "TMyImage"; break;
                            case "Pelvivel.UltraGraphics.MyEllipse":
                                typeName = "TMyEllipse"; break;
                            case "Pelvivel.UltraGraphics.MyText":
                                typeName = "TMyText"; break;
                            case "Pelvivel.UltraGraphics.MyGroup":
                                typeName = "TMyGroup"; break;
                            case "Pelvivel.UltraGraphics.MyCombine":
                                typeName = "TMyCombine"; break;
                            case "Pelvivel.UltraGraphics.MyLinkPoint":
                                typeName = "TMyLinkPoint"; break;
                            case "Pelvivel.UltraGraphics.MyLineLinkLine":
                                typeName = "TMyLineLinkLine"; break;
                            case "Pelvivel.UltraGraphics.MyFreeLine":
                                break;
                            case "Pelvivel.UltraGraphics.MyWaveLine":
                                break;
                            case "Pelvivel.UltraGraphics.MyRoundRectangle":
                                break;
                        }
                        len = typeName.Length;
                        spaceLine = "";
                        // Type names are padded to 16 characters. A full .NET name such as
                        // "Pelvivel.UltraGraphics.MyFreeLine" is longer than that, so it goes out
                        // unpadded and the record gets longer.
                        for (int j = len; j < 16; j++)
                            spaceLine += " ";
                        typeName += spaceLine;
                         
                        for (int j = 0; j < typeName.Length; j++)
                            myBw.Write(typeName[j]);

                        // As in the native save, the shape writes its own body right after its
                        // padded name.
                        MyShapes[i].SaveToVclStream(fileStream);
                    }
                }
                
                fileStream.Flush();
                isSuccess = true;
            }
            catch { isSuccess = false; }

            return isSuccess;
        }

        public void WriteBitmap(Stream fileStream, Bitmap bitmap)
        {
            // The record is an 8-byte long length, since MemoryStream.Length is a long, followed
            // by that many JPEG bytes.
            BinaryWriter myBw = new BinaryWriter(fileStream);

            MemoryStream memoryStream = new MemoryStream();
            // A null bitmap leaves memoryStream empty, so only a length of 0 is written.
            if (bitmap != null)
            {
                bitmap.Save(memoryStream, ImageFormat.Jpeg);      
            }
            // 重要!! 因為Stream會跳動
            memoryStream.Position = 0;
            // 先寫入Stream長度
            myBw.Write(memoryStream.Length);
            // 再寫入Stream

            memoryStream.WriteTo(fileStream);
            memoryStream.Close();

            myBw.Flush();
        }

        /// <summary>
        /// Same record shape as WriteBitmap, 8-byte length then body, but encoded as BMP rather
        /// than JPEG.
        /// </summary>
        public void WriteBitmapVcl(Stream fileStream, Bitmap bitmap)
        {
            BinaryWriter myBw = new BinaryWriter(fileStream);

            MemoryStream memoryStream = new MemoryStream();
            if (bitmap != null)
                bitmap.Save(memoryStream, ImageFormat.Bmp);
            // 重要!! 因為Stream會跳動
            memoryStream.Position = 0;

            // 先寫入Stream長度
            if (memoryStream.Length > 0)
            {
                myBw.Write(memoryStream.Length);

                // 再寫Stream
                memoryStream.WriteTo(fileStream);
            }
            else
            {
                long streamEmpty = 0;
                myBw.Write(streamEmpty);
            }

            memoryStream.Close();

            myBw.Flush();
        }
       
        #endregion

        #region 层操作相关函式群****************************************************************
        /// <summary> 
        /// 顯示所有圖層
        /// </summary>
        public void VisibleAllLayer()
        {
            // GetLayersCount is evaluated again on each pass; every record is set visible and the
            // control repaints.
            for (int i = 0; i < GetLayersCount(); i++)
                MyLayers[i].Visible = true;
            Invalidate();
        }

        /// <summary> 
        /// 顯示指定圖層（传入图层ID）
        /// </summary>
        public void VisibleLayerById(int layerId)
        {
            // Every layer with this id is shown, not just the first; with no match nothing
            // changes, but Invalidate still repaints.
            for (int i = 0; i < GetLayersCount(); i++)
                if (MyLayers[i].Id == layerId)
                    MyLayers[i].Visible = true;
            Invalidate();
        }

        /// <summary> 
        /// 顯示指定圖層（传入图层名称）
        /// </summary>
        public void VisibleLayerByName(string layerName)
        {
            // The layer is then chosen by the id found for the name, so any other layer sharing
            // that id is shown too.
            int layerId = GetLayerIdByName(layerName);

            VisibleLayerById(layerId);
        }


        /// <summary> 
        /// 使用圖層名稱設置名稱
        /// </summary>
        public void SetLayerNameByName(string oldName, string newName)
        {
            // Every layer named oldName is renamed; no repaint or event follows.
            for (int i = 0; i < GetLayersCount(); i++)
                if (MyLayers[i].Name == oldName)
                    MyLayers[i].Name = newName;
        }

        /// <summary> 
        /// 使用圖層序號設置圖層名稱
        /// </summary>
        public void SetLayerNameById(String layerName, int layerId)
        {
            // The argument order is name first, then id; every record with the id is renamed.
            for (int i = 0; i < GetLayersCount(); i++)
                if (MyLayers[i].Id == layerId)
                    MyLayers[i].Name = layerName;

        }

        #endregion

        #region 圖形操作相關函式群****************************************************************
        /// <summary>
        /// 處理圖形的平移
        /// </summary>
        public void ShapeMove(MyShape tmpShape, float dx, float dy)
        {
            // Handlers see the requested float offsets before any coordinate changes.
            if(ShapeCodeDragging != null)
            {
                ShapeCodeDragResizeEventArgs args =  new ShapeCodeDragResizeEventArgs(tmpShape, dx, dy);
                this.ShapeCodeDragging(this, args);
            }

            // 直接改變座標
            this.DragChangeValueDxDyforShapes(tmpShape, new Point(0, 0), Point.Round(new PointF(dx, dy)));

            // The coordinates were shifted by the offset rounded to whole units (Point.Round turns
            // 2.6, -0.4 into 3, 0); ChangeLinkShapes then updates shapes linked to this one so
            // connections follow the move.
            this.ChangeLinkShapes(tmpShape);

            this.Invalidate(); //最後呼叫重新繪圖
        }
        
        /// <summary>
        /// 處理圖形的旋轉
        /// </summary>
        public void ShapeRotate(MyShape tmpShape, float angle)
        {
            // A null shape returns before any event is raised.
            if(tmpShape == null)
                return;

            if(ShapeCodeRotating != null)
            {
                ShapeCodeRotateEventArgs args = new ShapeCodeRotateEventArgs(tmpShape, angle);
                this.ShapeCodeRotating(this, args);
            }

            // The angle passed in is applied; the event's Angle property is not read back, so a
            // handler cannot change it.
            tmpShape.SetShapeAngle(angle);

            // Linked shapes are updated after the rotation so they match the shape's new position.
            this.ChangeLinkShapes(tmpShape);

            this.Invalidate(); //最後呼叫重新繪圖
        }


        /// <summary>
        /// 處理圖形的縮放
        /// </summary>
        public void SizeShape(MyShape tmpShape, int selectedHotId, PointF dragPoint)
        {
            if (tmpShape != null)
            {
                // Only handle ids from 0 to count minus 2 are accepted: with 5 points, ids 0 to 3
                // resize and 4 or -1 do nothing.
                if ((selectedHotId > -1) && (selectedHotId < ((tmpShape.GetPointsCount() - 1))))
                {
                    // The handle id is stored on the shape and its zoomed position becomes the
                    // drag start, with dragPoint as the end. No repaint is requested here.
                    tmpShape.SelectedHotId = selectedHotId;
                    this.SizeChangeValueforShapes(tmpShape, tmpShape.GetPointInZoom(selectedHotId), dragPoint);
                }
            }
        }

        /// <summary>
        /// 處理圖形的解除群組
        /// </summary>
        public void UngroupShape(MyShape tmpShape, bool needSaved)
        {
            MyShape[] allWorkingShapes = new MyShape[0];

            // Only a top-level shape with children that is not a MyCombine is ungrouped; every
            // other call does nothing.
            if ((tmpShape.HasChildShapes()) && (tmpShape.HasParentShape() == false))
            {
                if (!(tmpShape is MyCombine))
                {
                    // 使用processing變數表示進入程序處理中
                    processing = true;

                    // The order is: clear the selection, detach each child by setting its
                    // ParentShapeNo to -1 (ChildShapesNo holds indexes into MyShapes), push the
                    // undo entry, empty the group's child list, delete the group with no undo
                    // entry of its own, and repaint.
                    this.RemoveAllWorkingShapes();

                    // 群組被拆開後, 即子物件的父物件指標為空指標
                    for (int i = 0; i < tmpShape.ChildShapesNo.Length; i++)
                        MyShapes[tmpShape.ChildShapesNo[i]].ParentShapeNo = -1;

                    // 紀錄Undo/Redo資訊
                    if (needSaved)
                    {
                        // The undo entry is pushed while the group still lists its children; the
                        // one-element array is then shrunk back to empty.
                        allWorkingShapes = (MyShape[])Redim(allWorkingShapes, 1);
                        allWorkingShapes[0] = tmpShape;

                        this.PushtoUndoRedoShapeList(allWorkingShapes, "ACT_UNGROUP");
                        allWorkingShapes = (MyShape[])Redim(allWorkingShapes, 0);
                    }

                    // 先解除父群組和子對象的從屬關係
                    tmpShape.ChildShapesNo = (int[])Redim(tmpShape.ChildShapesNo, 0);

                    // 刪除群組(有關聯其他的形狀將會一併刪除)(注意!!false不能保存操作了,要不然完全反回不去原狀了....)
                    this.DeleteShapeById(tmpShape.ShapeId, false);

                    // 重新畫圖
                    this.Invalidate();

                    processing = false;
                }
            }
        }
        #endregion

        #region GroupUpper相關函数行
        public void SelectAllShapes()
        {
            // Only top-level shapes, those without a parent, are added, so members of a group are
            // selected through their group.
            this.DeSelectedAllShapesByCode();
            for (int i = 0; i < this.GetShapesCount(); i++)
            {
                if (MyShapes[i].HasParentShape() == false)
                {
                    this.AddWorkingShapes(MyShapes[i]);
                }
            }      
            this.SelectAllWorkingShapes(g);
            this.Invalidate();
        }
        /// <summary> 
        /// 傳入形狀編號屬選中
        /// </summary>
        public Boolean SelectShapeByCode(int aShapeId, bool removePrevSelectedShape)
        {
            Boolean isSuccess = true;
            // An unknown id returns false without raising events or touching the selection.
            MyShape myShape = GetShapeById(aShapeId);
            if (myShape != null)
            {                            
                if (ShapeSelected != null)
                {
                    // ShapeSelected fires before the selection changes. The previous shape is the
                    // first working shape, or null when nothing is selected, and the event is
                    // skipped if that first slot is null.
                    if (this.GetWorkingShapesCount() == 0)
                    {
                        ShapeSelectedEventArgs args = new ShapeSelectedEventArgs(null, myShape);
                        this.ShapeSelected(this, args);
                    }
                    else
                    {
                        if (WorkingShapes[0] != null)
                        {
                            ShapeSelectedEventArgs args = new ShapeSelectedEventArgs(WorkingShapes[0], myShape);
                            this.ShapeSelected(this, args);
                        }
                    }
                }

                // With false the shape is added next to whatever is already selected.
                if (removePrevSelectedShape)
                    this.RemoveAllWorkingShapes();
                 
                this.AddWorkingShapes(myShape);
                this.Invalidate();
            }
            else
            {
                isSuccess = false;
            }

            return isSuccess;
        }
        /// <summary>
        /// 使選中的MyShape放置在最底層
        /// </summary>
        public void SendToBack(MyShape tmpShape, bool needSaved)
        {
            MyShape swapShape;
            MyShape[] allWorkingShapes = new MyShape[0];

            if (tmpShape != null)
            {
                // Each pass swaps the shape with the previous single or root shape and looks again
                // from its new ShapeNo until none is left: three earlier candidates mean three
                // swaps.
                swapShape = GetPrevSingleorRootShape(tmpShape.ShapeNo);
                while (swapShape != null)
                {
                    this.SwapShape(tmpShape, swapShape);
                    swapShape = GetPrevSingleorRootShape(tmpShape.ShapeNo);
                }

                this.Invalidate();

                // The whole move is one undo entry, recorded after the repaint and only when
                // needSaved is true.
                if (needSaved)
                {
                    // 複製到暫存區
                    allWorkingShapes = (MyShape[])Redim(allWorkingShapes, 1);
                    allWorkingShapes[0] = tmpShape;

                    // 加入操作到Undo/Redo資料庫陣列中
                    this.PushtoUndoRedoShapeList(allWorkingShapes, "ACT_SENDTOBACK");

                    allWorkingShapes = (MyShape[])Redim(allWorkingShapes, 0);
                }
            }
        }

        /// <summary>
        /// 依照步數,使選中的MyShape往底層進位
        /// </summary>
        public void SendToBackByStep(MyShape tmpShape, bool needSaved)
        {
            MyShape swapShape;

            MyShape[] allWorkingShapes = new MyShape[0];

            if (tmpShape != null)
            {
                // At most one swap is made; with no earlier candidate there is no repaint and no
                // undo entry.
                swapShape = GetPrevSingleorRootShape(tmpShape.ShapeNo);
                if (swapShape != null)
                {
                    this.SwapShape(tmpShape, swapShape);

                    this.Invalidate();

                    if (needSaved)
                    {
                        // 複製到暫存區
                        allWorkingShapes = (MyShape[])Redim(allWorkingShapes, 1);
                        allWorkingShapes[0] = tmpShape;

                        // 加入操作到Undo/Redo資料庫陣列中
                        this.PushtoUndoRedoShapeList(allWorkingShapes, "ACT_SENDTOBACKBYSTEP");

                        allWorkingShapes = (MyShape[])Redim(allWorkingShapes, 0);
                    }
                }
            }
        }

        #endregion
    }
}
