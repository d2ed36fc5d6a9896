/*
 * Checks that Preview and Print draw one page of the chosen layers at a given zoom, with border,
 * head and foot, and put the control's zoom back to 1 afterwards. Build draws one rectangle on
 * layer 0 and another on a new layer, so each picture shows which layers were drawn. Pixels are
 * judged with Dark and AnyDark rather than by exact colour.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Pelvivel.UltraGraphics;
using Xunit;

public class PrintTests
{
    // A rectangle on layer 0 (y 300..400) and one on a new layer (y 100..200), head and foot set, zoom 1.
    static MyCAD Build(out Form form, out int layer)
    {
        MyCAD cad = CadHost.Show(out form);
        cad.AddShapeByCode(cad, "r0", MyDrawType.Rectangle, Rect(100, 300, 300, 400), 0, "");
        layer = cad.NewLayer("L1", true);
        cad.AddShapeByCode(cad, "r1", MyDrawType.Rectangle, Rect(100, 100, 300, 200), 0, "");
        cad.PageHead = "HEAD";
        cad.PageFoot = "FOOT";
        return cad;
    }

    static PointF[] Rect(float l, float t, float r, float b)
    {
        return new[] { new PointF(l, t), new PointF(r, t), new PointF(r, b), new PointF(l, b) };
    }

    /// <summary>
    /// Dark means R + G + B below 300, an average channel under 100.
    /// </summary>
    static bool Dark(Bitmap b, int x, int y) { Color c = b.GetPixel(x, y); return c.R + c.G + c.B < 300; }

    static bool AnyDark(Bitmap b, int x1, int y1, int x2, int y2)
    {
        // Both corners of the scanned area are inclusive.
        for (int x = x1; x <= x2; x++) for (int y = y1; y <= y2; y++) if (Dark(b, x, y)) return true;
        return false;
    }

    [Fact]
    public void PreviewDrawsPageOfChosenLayersAtZoomAndRestoresZoom()
    {
        Form form; int layer;
        MyCAD cad = Build(out form, out layer);
        try
        {
            Bitmap bmp = null;
            cad.Preview(new[] { layer }, ref bmp, 0.5); 
            // Pixels per millimetre at zoom 0.5 and 96 dpi: 0.5 * 96 / 25.4 ≈ 1.89, so the 210 x
            // 297 mm page comes out as 397 x 561 pixels.
            float k = 0.5f * 96 / 25.4f;
            Assert.Equal(Convert.ToInt32(210 * k), bmp.Width);
            Assert.Equal(Convert.ToInt32(297 * k), bmp.Height);
            Assert.Equal(1d, cad.Zoom);
            Assert.True(AnyDark(bmp, 90, 49, 110, 51));    // top edge of the layer-1 rectangle at half size
            Assert.False(AnyDark(bmp, 90, 149, 110, 151)); // the layer-0 rectangle is left out
            // With k ≈ 1.89 the border lies round(37.8) = 38 px from each edge and the head starts
            // at (int)28.3 = 28 px; mid is 397 / 2 = 198.
            int border = (int)Math.Round(20 * k), head = (int)(15 * k), mid = bmp.Width / 2;
            Assert.True(Dark(bmp, mid, border));                                       // border top
            Assert.False(AnyDark(bmp, mid - 15, 0, mid + 15, head - 1));               // nothing above the head
            Assert.True(AnyDark(bmp, mid - 15, head, mid + 15, border - 2));           // head text
            Assert.True(AnyDark(bmp, mid - 15, bmp.Height - border + 2, mid + 15, bmp.Height - head)); // foot text
            // An empty layer list draws every layer, so the layer-0 top edge at 300 * 0.5 = 150
            // now shows.
            cad.Preview(new int[0], ref bmp, 0.5);         // empty list: every layer
            Assert.True(AnyDark(bmp, 90, 149, 110, 151));
        }
        finally { form.Dispose(); }
    }

    [Fact]
    public void PrintShowsThePageInThePreviewDialogAndRestoresZoom()
    {
        Form form; int layer;
        MyCAD cad = Build(out form, out layer);
        try
        {
            cad.PageOrientation = MyPageOrientation.Landscape;
            double zoomInDialog = 0;
            Form dialog = null;
            bool landscape = false;
            Bitmap page = null;
            // The callback runs while the dialog is up: it records the zoom in force, prints the
            // dialog's document through a PreviewPrintController to capture the page as an image,
            // and closes the dialog so Print can return.
            CadHost.WithDialogs(f =>
            {
                dialog = f;
                zoomInDialog = cad.Zoom;
                PreviewPrintController pc = new PreviewPrintController();
                PrintDocument doc = (f as PrintPreviewDialog)?.Document;
                if (doc != null) { landscape = doc.DefaultPageSettings.Landscape; doc.PrintController = pc; doc.Print(); page = (Bitmap)pc.GetPreviewPageInfo()[0].Image; }
                f.Close();
            }, () => cad.Print(new[] { layer }, 0.5));
            Assert.IsType<PrintPreviewDialog>(dialog);
            Assert.Equal(0.5, zoomInDialog);
            Assert.Equal(1d, cad.Zoom);
            Assert.True(landscape);
            // The page is in 1/100 inch: the layer-1 rectangle's top edge lies at 50 px * 100 / 96.
            Assert.True(AnyDark(page, 100, 51, 110, 53));
            Assert.False(AnyDark(page, 100, 155, 110, 157));  // layer 0 is not printed
            // The border of 20 mm at half size is 10 mm, 1000 / 25.4 ≈ 39.4 hundredths of an inch,
            // inside the rows 38..41 checked.
            Assert.True(AnyDark(page, 200, 38, 210, 41));     // border 20 mm at half size
        }
        finally { form.Dispose(); }
    }
}
