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
    public partial class MyCAD
    {
        private void AddShapeToUndoRedo(int aRedoId, MyShape aShape, string action)
        {
            throw new NotImplementedException();
        }

        private void PushChildShapesOnly(int aRedoId, MyShape aShape, string action)
        {
            throw new NotImplementedException();
        }

        private void PushShapeWithChildShapes(int aRedoId, MyShape aShape, string action)
        {
            throw new NotImplementedException();
        }

        private void AddShapeforLoadFromStream(int aShapeNo, MyShape aShape, bool flag)
        {
            throw new NotImplementedException();
        }

        private void ChangeLinkShapes(MyShape aShape)
        {
            throw new NotImplementedException();
        }

        private void ClearAllLinkHot()
        {
            throw new NotImplementedException();
        }

        private void CloneAllShapes(MyShape aShape)
        {
            throw new NotImplementedException();
        }

        private void DragChangeValueDxDyforShapes(MyShape aShape, Point fromP, Point toP)
        {
            throw new NotImplementedException();
        }

        private void DraggingforShapes(IntPtr hdc, MyShape aShape, Point fromP, Point toP)
        {
            throw new NotImplementedException();
        }

        private void FlipHorizontalIt(MyShape aShape)
        {
            throw new NotImplementedException();
        }

        private void FlipVerticalIt(MyShape aShape)
        {
            throw new NotImplementedException();
        }

        private int GetNewNoByOldNo(int oldNo, int[] oldNos, int[] newNos)
        {
            throw new NotImplementedException();
        }

        private MyShape GetNextSingleorRootShape(int aShapeNo)
        {
            throw new NotImplementedException();
        }

        private MyShape GetPrevSingleorRootShape(int aShapeNo)
        {
            throw new NotImplementedException();
        }

        private void GetRA1A2By3Points(PointF p1, PointF p2, PointF p3, PointF center, ref double r, ref double a1, ref double a2)
        {
            throw new NotImplementedException();
        }

        private void GetReferDir(PointF startPoint, PointF endPoint, ref MyDirAndPoint[] whos, MyDirection guideDirection)
        {
            throw new NotImplementedException();
        }

        private SizeF GetTextWidthHeight(Graphics grp, string text)
        {
            throw new NotImplementedException();
        }

        private int GroupShapes(MyShape[] shapes, bool flag)
        {
            throw new NotImplementedException();
        }

        private bool IsInMem(int aShapeNo)
        {
            throw new NotImplementedException();
        }

        private bool LoadFromStreamforBlock(Stream f, MyBlockMode blockMode)
        {
            throw new NotImplementedException();
        }

        private void OffsetAllPoints(MyShape aShape, float dx, float dy)
        {
            throw new NotImplementedException();
        }

        private void PasteforBlock()
        {
            throw new NotImplementedException();
        }

        private void RotatingforShapes(IntPtr hdc, MyShape aShape, PointF centerPt, float angle)
        {
            throw new NotImplementedException();
        }

        private void SizeChangeValueforShapes(MyShape aShape, PointF fromP, PointF toP)
        {
            throw new NotImplementedException();
        }
    }
}
