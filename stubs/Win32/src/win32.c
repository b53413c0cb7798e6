/*
 * Stand-in for the Windows API (user32.dll, gdi32.dll, kernel32.dll) on a machine without Windows.
 * The assemblies CalvoTia.HT, CalvoTia.TE, CalvoTia.Pdf and SolsaZa map those DLLs to this library
 * (their <assembly>.dll.config) under Mono. It exports only the functions that their code calls on
 * the jobs run here, under the names Mono looks up for their CharSet (Ansi: the "A" names).
 *
 * It is a screen of 96 dpi whose only font is the system fixed font. Device contexts and GDI objects
 * are handles that it hands out and keeps in a table; it draws nothing. A device context is the
 * device context of a GDI+ graphics on a 1x1 bitmap (libgdiplus, which Mono's System.Drawing rests
 * on), so that Graphics.FromHdc takes it as it takes one from Windows. There are no windows to find.
 * The kernel32 module functions hand on to dlopen, dlsym and dlclose.
 */
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>

typedef void *HANDLE;
typedef int BOOL;

/* ---- GDI objects ---- */

enum kind { K_NONE, K_BITMAP, K_FONT, K_PEN, K_BRUSH, K_PALETTE, K_KINDS, K_DC };

struct object
{
    HANDLE handle;
    int kind;
    void *graphics, *image;         /* a device context's GDI+ graphics and bitmap */
    HANDLE selected[K_KINDS];       /* a device context's selected objects, by kind */
};

#define MAX_OBJECTS 256
#define STOCK_BASE 0x100            /* stock object i is the handle STOCK_BASE + i */
#define DEFAULT_BITMAP 21           /* the 1x1 bitmap a new device context holds */
#define CREATED_BASE 0x1000         /* created bitmaps count up from here */

static struct object objects[MAX_OBJECTS];
static uintptr_t next_handle = CREATED_BASE;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* GetStockObject's indexes: brushes 0-5, pens 6-8, fonts 10-14, 16, 17, the palette 15, DC brush and pen 18, 19. */
static int stock_kind(int i)
{
    if (i >= 0 && i <= 5) return K_BRUSH;
    if ((i >= 6 && i <= 8) || i == 19) return K_PEN;
    if ((i >= 10 && i <= 14) || i == 16 || i == 17) return K_FONT;
    if (i == 15) return K_PALETTE;
    if (i == 18) return K_BRUSH;
    if (i == DEFAULT_BITMAP) return K_BITMAP;
    return K_NONE;
}

static struct object *find(HANDLE h)
{
    for (int i = 0; i < MAX_OBJECTS; i++)
        if (objects[i].handle == h && h != NULL) return &objects[i];
    return NULL;
}

static int kind_of(HANDLE h)
{
    uintptr_t v = (uintptr_t)h;
    if (v >= STOCK_BASE && v < CREATED_BASE) return stock_kind((int)(v - STOCK_BASE));
    struct object *o = find(h);
    return o ? o->kind : K_NONE;
}

static struct object *add(HANDLE h, int kind)
{
    struct object *o = NULL;
    for (int i = 0; i < MAX_OBJECTS && !o; i++)
        if (objects[i].handle == NULL) o = &objects[i];
    if (!o) return NULL;
    memset(o, 0, sizeof *o);
    o->handle = h;
    o->kind = kind;
    return o;
}

/* The GDI+ flat API of libgdiplus, which System.Drawing loads; it is started here when this comes first. */
static int (*GdiplusStartup)(uintptr_t *, const void *, void *);
static int (*GdipCreateBitmapFromScan0)(int, int, int, int, void *, void **);
static int (*GdipGetImageGraphicsContext)(void *, void **);
static int (*GdipGetDC)(void *, HANDLE *);
static int (*GdipReleaseDC)(void *, HANDLE);
static int (*GdipDeleteGraphics)(void *);
static int (*GdipDisposeImage)(void *);

static int gdiplus(void)
{
    static void *lib;
    if (!lib && (lib = dlopen("libgdiplus.so.0", RTLD_NOW)))
    {
        *(void **)&GdiplusStartup = dlsym(lib, "GdiplusStartup");
        *(void **)&GdipCreateBitmapFromScan0 = dlsym(lib, "GdipCreateBitmapFromScan0");
        *(void **)&GdipGetImageGraphicsContext = dlsym(lib, "GdipGetImageGraphicsContext");
        *(void **)&GdipGetDC = dlsym(lib, "GdipGetDC");
        *(void **)&GdipReleaseDC = dlsym(lib, "GdipReleaseDC");
        *(void **)&GdipDeleteGraphics = dlsym(lib, "GdipDeleteGraphics");
        *(void **)&GdipDisposeImage = dlsym(lib, "GdipDisposeImage");
    }
    return lib != NULL;
}

/* A device context with the default objects selected. */
static HANDLE new_dc(void)
{
    void *image = NULL, *graphics = NULL;
    HANDLE hdc = NULL;
    int status = gdiplus() ? GdipCreateBitmapFromScan0(1, 1, 0, 0x26200A /* 32bpp ARGB */, NULL, &image) : -1;
    if (status == 18 /* GdiplusNotInitialized */)
    {
        struct { uint32_t version; void *callback; int32_t no_thread, no_codecs; } input = { 1, NULL, 0, 0 };
        uintptr_t token;
        if (GdiplusStartup(&token, &input, NULL) == 0)
            status = GdipCreateBitmapFromScan0(1, 1, 0, 0x26200A, NULL, &image);
    }
    if (status != 0) return NULL;
    if (GdipGetImageGraphicsContext(image, &graphics) != 0 || GdipGetDC(graphics, &hdc) != 0)
    {
        if (graphics) GdipDeleteGraphics(graphics);
        GdipDisposeImage(image);
        return NULL;
    }
    pthread_mutex_lock(&lock);
    struct object *dc = add(hdc, K_DC);
    if (dc)
    {
        dc->graphics = graphics;
        dc->image = image;
        dc->selected[K_BITMAP] = (HANDLE)(STOCK_BASE + DEFAULT_BITMAP);
        dc->selected[K_FONT] = (HANDLE)(STOCK_BASE + 13);        /* SYSTEM_FONT */
        dc->selected[K_PEN] = (HANDLE)(STOCK_BASE + 7);          /* BLACK_PEN */
        dc->selected[K_BRUSH] = (HANDLE)(STOCK_BASE + 0);        /* WHITE_BRUSH */
        dc->selected[K_PALETTE] = (HANDLE)(STOCK_BASE + 15);     /* DEFAULT_PALETTE */
    }
    pthread_mutex_unlock(&lock);
    if (!dc)
    {
        GdipReleaseDC(graphics, hdc);
        GdipDeleteGraphics(graphics);
        GdipDisposeImage(image);
    }
    return dc ? hdc : NULL;
}

static BOOL delete_dc(HANDLE hdc)
{
    pthread_mutex_lock(&lock);
    struct object *dc = find(hdc), copy;
    BOOL ok = dc && dc->kind == K_DC;
    if (ok)
    {
        copy = *dc;
        dc->handle = NULL;
    }
    pthread_mutex_unlock(&lock);
    if (ok)
    {
        GdipReleaseDC(copy.graphics, hdc);
        GdipDeleteGraphics(copy.graphics);
        GdipDisposeImage(copy.image);
    }
    return ok;
}

/* ---- gdi32 ---- */

HANDLE CreateCompatibleDC(HANDLE hdc) { return new_dc(); }

BOOL DeleteDC(HANDLE hdc) { return delete_dc(hdc); }

HANDLE GetStockObject(int i) { return stock_kind(i) == K_NONE || i == DEFAULT_BITMAP ? NULL : (HANDLE)(STOCK_BASE + (uintptr_t)i); }

HANDLE CreateCompatibleBitmap(HANDLE hdc, int width, int height)
{
    pthread_mutex_lock(&lock);
    struct object *o = find(hdc) ? add((HANDLE)next_handle++, K_BITMAP) : NULL;
    pthread_mutex_unlock(&lock);
    return o ? o->handle : NULL;
}

/* Deletes a created object; stock objects stay. A device context is deleted too. */
BOOL DeleteObject(HANDLE h)
{
    if (kind_of(h) == K_DC) return delete_dc(h);
    pthread_mutex_lock(&lock);
    struct object *o = find(h);
    if (o) o->handle = NULL;
    pthread_mutex_unlock(&lock);
    return o != NULL || kind_of(h) != K_NONE;
}

/* Selects the object into the device context and gives back the one of its kind it held. */
HANDLE SelectObject(HANDLE hdc, HANDLE h)
{
    HANDLE old = NULL;
    pthread_mutex_lock(&lock);
    struct object *dc = find(hdc);
    int kind = kind_of(h);
    if (dc && dc->kind == K_DC && kind > K_NONE && kind < K_KINDS)
    {
        old = dc->selected[kind];
        dc->selected[kind] = h;
    }
    pthread_mutex_unlock(&lock);
    return old;
}

int GetDeviceCaps(HANDLE hdc, int index)
{
    switch (index)
    {
        case 8: return 1024;            /* HORZRES */
        case 10: return 768;            /* VERTRES */
        case 88: case 90: return 96;    /* LOGPIXELSX, LOGPIXELSY */
        default: return 0;
    }
}

typedef struct
{
    int32_t tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth, tmMaxCharWidth,
        tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
    unsigned char tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar;
    unsigned char tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
} TEXTMETRICA;

/* The system fixed font at 96 dpi, whichever font the device context holds. */
BOOL GetTextMetricsA(HANDLE hdc, TEXTMETRICA *tm)
{
    if (kind_of(hdc) != K_DC || !tm) return 0;
    memset(tm, 0, sizeof *tm);
    tm->tmHeight = 15; tm->tmAscent = 12; tm->tmDescent = 3;
    tm->tmAveCharWidth = 8; tm->tmMaxCharWidth = 8; tm->tmWeight = 400;
    tm->tmDigitizedAspectX = 96; tm->tmDigitizedAspectY = 96;
    tm->tmFirstChar = 32; tm->tmLastChar = 255; tm->tmDefaultChar = 128; tm->tmBreakChar = 32;
    tm->tmPitchAndFamily = 0x30;        /* FF_MODERN, fixed pitch */
    return 1;
}

BOOL BitBlt(HANDLE dest, int x, int y, int w, int h, HANDLE src, int xs, int ys, int rop) { return 1; }

BOOL LineTo(HANDLE hdc, int x, int y) { return kind_of(hdc) == K_DC; }

/* ---- user32 ---- */

HANDLE GetDC(HANDLE hwnd) { return new_dc(); }

int ReleaseDC(HANDLE hwnd, HANDLE hdc) { return delete_dc(hdc); }

int GetSystemMetrics(int index)
{
    switch (index)
    {
        case 0: return 1024;            /* SM_CXSCREEN */
        case 1: return 768;             /* SM_CYSCREEN */
        case 2: case 3: return 17;      /* SM_CXVSCROLL, SM_CYHSCROLL */
        default: return 0;
    }
}

/* A window's style: a visible child window without scroll bars. */
int GetWindowLongA(HANDLE hwnd, int index) { return index == -16 && hwnd ? 0x50000000 : 0; }

HANDLE FindWindowA(const char *class_name, const char *window_name) { return NULL; }

HANDLE GetWindow(HANDLE hwnd, int cmd) { return NULL; }

intptr_t SendMessageA(HANDLE hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }

BOOL MessageBeep(int type) { return 1; }

BOOL HideCaret(HANDLE hwnd) { return 1; }

/* ---- kernel32 ---- */

HANDLE LoadLibraryA(const char *name) { return dlopen(name, RTLD_NOW | RTLD_LOCAL); }

void *GetProcAddress(HANDLE module, const char *name) { return module ? dlsym(module, name) : NULL; }

BOOL FreeLibrary(HANDLE module) { return module && dlclose(module) == 0; }
