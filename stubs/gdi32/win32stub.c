/* Stand-in for the gdi32 and user32 functions that Pelvivel.UltraGraphics declares
   (src/MyCAD.Fields.cs and src/MyShape.cs), which Mono does not have.
   Drawing calls draw nothing and return success: what is seen is what OnPaint draws with GDI+.
   CreatePolygonRgn/PtInRegion/DeleteObject do real work: a polygon region in the ALTERNATE
   (even-odd) fill mode, the point-in-region test, freeing the region.
   InflateRect really inflates the rectangle; GetWindowRect and ClipCursor only return success. */
#include <stdlib.h>
#include <string.h>

typedef struct { int x, y; } POINT;
typedef struct { int left, top, right, bottom; } RECT;

typedef struct { int n; POINT *pts; } REGION;

static int dummy_object;  /* the one handle for pens and stock objects; any other object is a REGION */

void *CreatePen(int style, int width, int color) { return &dummy_object; }
int SetROP2(void *hdc, int mode) { return 1; }
void *SelectObject(void *hdc, void *obj) { return &dummy_object; }
void *GetStockObject(int i) { return &dummy_object; }
void MoveToEx(void *hdc, int x, int y, int lpPoint) { }
void LineTo(void *hdc, int x, int y) { }
void Rectangle(void *hdc, int x1, int y1, int x2, int y2) { }
int Ellipse(void *hdc, int x1, int y1, int x2, int y2) { return 1; }
int Polygon(void *hdc, const POINT *pts, int n) { return 1; }
int PolyBezier(void *hdc, const POINT *pts, int n) { return 1; }

void *CreatePolygonRgn(const POINT *pts, int n, int mode)  /* mode: the code always passes ALTERNATE */
{
    REGION *r = malloc(sizeof *r);
    r->n = n;
    r->pts = malloc(n * sizeof *pts);
    memcpy(r->pts, pts, n * sizeof *pts);
    return r;
}

/* Even-odd rule: count the edges crossed by a ray from (x+0.5, y+0.5) to the right. */
int PtInRegion(void *hrgn, int x, int y)
{
    REGION *r = hrgn;
    double px = x + 0.5, py = y + 0.5;
    int i, j, in = 0;
    if (r == NULL) return 0;
    for (i = 0, j = r->n - 1; i < r->n; j = i++) {
        double xi = r->pts[i].x, yi = r->pts[i].y, xj = r->pts[j].x, yj = r->pts[j].y;
        if ((yi > py) != (yj > py) && px < xj + (py - yj) * (xi - xj) / (yi - yj))
            in = !in;
    }
    return in;
}

int DeleteObject(void *obj)
{
    REGION *r = obj;
    if (obj == NULL) return 0;
    if (obj != &dummy_object) {
        free(r->pts);
        free(r);
    }
    return 1;
}

int ClipCursor(RECT *rc) { return 1; }
int GetWindowRect(int hwnd, RECT *rc) { return 1; }

int InflateRect(RECT *rc, int dx, int dy)
{
    if (rc == NULL) return 0;
    rc->left -= dx; rc->top -= dy;
    rc->right += dx; rc->bottom += dy;
    return 1;
}
