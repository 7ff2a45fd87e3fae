/* Stand-in for the DwgViewX ActiveX control, a Windows-only COM server that shows DWG drawings,
 * and for the one COM call that Mono makes to create it: CoCreateInstance from ole32.dll.
 * It is built into libole32.so and found through LD_LIBRARY_PATH. It draws nothing and reads no
 * DWG geometry: each call of _DDwgViewX prints one line to standard output, its screen, and keeps
 * that line for LastCall (). The mouse is a device: Click () fires MouseDown and MouseUp. */
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef uint16_t WCHAR;
typedef WCHAR *BSTR;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { uint16_t vt, reserved[3]; union { int32_t lVal; void *p[2]; }; } VARIANT;
typedef void (*MouseEvent) (void *sink, short button, short shift, int x, int y);

#define S_OK 0
#define E_NOTIMPL ((HRESULT) 0x80004001)
#define E_NOINTERFACE ((HRESULT) 0x80004002)
#define REGDB_E_CLASSNOTREG ((HRESULT) 0x80040154)
#define CONNECT_E_NOCONNECTION ((HRESULT) 0x80040200)
#define CONNECT_E_ADVISELIMIT ((HRESULT) 0x80040201)
#define VT_I4 3

static const GUID CLSID_DwgViewX = { 0xAC53EFE4, 0x94A7, 0x47E6, { 0xBB, 0xFC, 0xE9, 0xB9, 0xCF, 0x32, 0x22, 0x99 } };
static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IDispatch = { 0x00020400, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_DDwgViewX = { 0x449C447A, 0x59ED, 0x464F, { 0xB9, 0xB6, 0xCE, 0x4F, 0x3C, 0xC4, 0x2E, 0x11 } };
static const GUID IID_DDwgViewXEvents = { 0xEAB13621, 0xB16C, 0x4C9F, { 0x89, 0xCD, 0x45, 0x1A, 0x4B, 0x65, 0xA2, 0x8B } };
static const GUID IID_IConnectionPointContainer = { 0xB196B284, 0xBAB4, 0x101A, { 0xB6, 0x9C, 0x00, 0xAA, 0x00, 0x34, 0x1D, 0x07 } };
static const GUID IID_IConnectionPoint = { 0xB196B286, 0xBAB4, 0x101A, { 0xB6, 0x9C, 0x00, 0xAA, 0x00, 0x34, 0x1D, 0x07 } };

#define VALUES 64
#define HANDLES 256
#define SINKS 64

typedef struct {
	void **view;       /* IUnknown, IDispatch and _DDwgViewX */
	void **container;  /* IConnectionPointContainer */
	void **point;      /* IConnectionPoint of _DDwgViewXEvents */
	char *error;
	char *values[VALUES];
	char *handles[HANDLES];
	int handleCount;
} Control;

static struct { Control *control; void **sink; uint32_t cookie; } sinks[SINKS];
static int sinkCount;
static uint32_t lastCookie;
static char lastCall[1024];

#define SAME(a, b) (memcmp (a, b, sizeof (GUID)) == 0)
#define CONTROL(self, field) ((Control *) ((char *) (self) - offsetof (Control, field)))

static void call (const char *format, ...)
{
	va_list args;
	va_start (args, format);
	vsnprintf (lastCall, sizeof lastCall, format, args);
	va_end (args);
	printf ("%s\n", lastCall);
	fflush (stdout);
}

const char *LastCall (void)
{
	return lastCall;
}

/* A string passed in, as UTF-8 that the stand-in owns. */
static char *utf8 (const WCHAR *s)
{
	size_t n = 0, i;
	while (s && s[n])
		n++;
	char *out = malloc (3 * n + 1), *o = out;
	for (i = 0; i < n; i++) {
		uint32_t u = s[i];
		if (u >= 0xD800 && u < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			u = 0x10000 + ((u - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (u < 0x80)
			*o++ = u;
		else {
			int extra = u < 0x800 ? 1 : u < 0x10000 ? 2 : 3;
			*o++ = (0xFF00 >> (extra + 1)) | (u >> 6 * extra);
			while (extra--)
				*o++ = 0x80 | ((u >> 6 * extra) & 0x3F);
		}
	}
	*o = 0;
	return out;
}

/* A string handed out: a BSTR in a block from malloc, which the runtime frees. */
static BSTR bstr (const char *s)
{
	size_t k = 0;
	uint32_t *block = malloc (4 + 2 * strlen (s) + 2);
	WCHAR *w = (WCHAR *) (block + 1);
	const unsigned char *p = (const unsigned char *) s;
	while (*p) {
		uint32_t u = *p++;
		int extra = u >= 0xF0 ? 3 : u >= 0xE0 ? 2 : u >= 0xC0 ? 1 : 0;
		u &= 0x7F >> extra;
		while (extra-- && *p)
			u = u << 6 | (*p++ & 0x3F);
		if (u >= 0x10000) {
			u -= 0x10000;
			w[k++] = 0xD800 | u >> 10;
			u = 0xDC00 | (u & 0x3FF);
		}
		w[k++] = u;
	}
	w[k] = 0;
	*block = 2 * k;
	return w;
}

static void keep (char **slot, char *value)
{
	free (*slot);
	*slot = value;
}

static HRESULT NotImpl (void *self)
{
	return E_NOTIMPL;
}

static uint32_t AddRefRelease (void *self)
{
	return 1;
}

static HRESULT QueryControl (Control *c, const GUID *riid, void **ppv)
{
	*ppv = SAME (riid, &IID_IUnknown) || SAME (riid, &IID_IDispatch) || SAME (riid, &IID_DDwgViewX) ? (void *) &c->view
		: SAME (riid, &IID_IConnectionPointContainer) ? (void *) &c->container : NULL;
	return *ppv ? S_OK : E_NOINTERFACE;
}

static HRESULT QueryContainer (void *self, const GUID *riid, void **ppv)
{
	return QueryControl (CONTROL (self, container), riid, ppv);
}

static HRESULT QueryPoint (void *self, const GUID *riid, void **ppv)
{
	*ppv = SAME (riid, &IID_IUnknown) || SAME (riid, &IID_IConnectionPoint) ? self : NULL;
	return *ppv ? S_OK : E_NOINTERFACE;
}

/* IConnectionPointContainer and IConnectionPoint */

static HRESULT FindConnectionPoint (void *self, const GUID *riid, void **ppCP)
{
	*ppCP = SAME (riid, &IID_DDwgViewXEvents) ? &CONTROL (self, container)->point : NULL;
	return *ppCP ? S_OK : CONNECT_E_NOCONNECTION;
}

static HRESULT Advise (void *self, void **unknown, uint32_t *cookie)
{
	void **sink;
	if (sinkCount == SINKS)
		return CONNECT_E_ADVISELIMIT;
	HRESULT hr = ((HRESULT (*) (void *, const GUID *, void **)) (*(void ***) unknown)[0]) (unknown, &IID_DDwgViewXEvents, (void **) &sink);
	if (hr != S_OK)
		return hr;
	sinks[sinkCount].control = CONTROL (self, point);
	sinks[sinkCount].sink = sink;
	*cookie = sinks[sinkCount++].cookie = ++lastCookie;
	return S_OK;
}

static HRESULT Unadvise (void *self, uint32_t cookie)
{
	for (int i = 0; i < sinkCount; i++)
		if (sinks[i].cookie == cookie && sinks[i].control == CONTROL (self, point)) {
			void **sink = sinks[i].sink;
			sinks[i] = sinks[--sinkCount];
			((uint32_t (*) (void *)) (*(void ***) sink)[2]) (sink);
			return S_OK;
		}
	return CONNECT_E_NOCONNECTION;
}

void Click (short button, short shift, int x, int y)
{
	for (int slot = 7; slot <= 8; slot++)
		for (int i = 0; i < sinkCount; i++)
			((MouseEvent) (*(void ***) sinks[i].sink)[slot]) (sinks[i].sink, button, shift, x, y);
}

/* _DDwgViewX */

#define PLAIN(name) static void name (Control *c) { call (#name "()"); }
#define TEXT(name) static void name (Control *c, BSTR s) { char *t = utf8 (s); call (#name "(\"%s\")", t); free (t); }
#define FOUR_SHORTS(name) static void name (Control *c, short x1, short y1, short x2, short y2) { call (#name "(%d, %d, %d, %d)", x1, y1, x2, y2); }

PLAIN (ZoomAll) PLAIN (ZoomIn) PLAIN (ZoomOut) PLAIN (ZoomRectByMouse) PLAIN (PanByMouse) PLAIN (Print) PLAIN (Layer)
PLAIN (PrintA) PLAIN (Measure) PLAIN (Area) PLAIN (MarkerRedLine) PLAIN (MarkerText) PLAIN (MarkerRect)
PLAIN (MarkerCircleRect) PLAIN (MarkerEllipse) PLAIN (MarkerCound) PLAIN (DelAllMarkup) PLAIN (SelectEntityEnd)
PLAIN (SelectEntityBegin2) PLAIN (SelectEntityEnd2) PLAIN (ZoombyEnt) PLAIN (AboutBox)
TEXT (LoadMarkupFile) TEXT (SaveMarkupFile) TEXT (AddFontPath)
FOUR_SHORTS (ZoomWindow) FOUR_SHORTS (SetPrintArea)

static void SetDwgFile (Control *c, BSTR name)
{
	char *path = utf8 (name), error[1200] = "";
	FILE *file = fopen (path, "rb");
	call ("SetDwgFile(\"%s\")", path);
	if (file)
		fclose (file);
	else
		snprintf (error, sizeof error, "cannot open %s: %s", path, strerror (errno));
	keep (&c->error, strdup (error));
	free (path);
}

static BSTR GetLastError (Control *c)
{
	call ("GetLastError()");
	return bstr (c->error ? c->error : "");
}

static void Pan (Control *c, short x, short y) { call ("Pan(%d, %d)", x, y); }
static void Rotate (Control *c, float angle) { call ("Rotate(%g)", angle); }
static void SetAllPenWidth (Control *c, double width) { call ("SetAllPenWidth(%g)", width); }
static void SetPenWidth (Control *c, short color, double width) { call ("SetPenWidth(%d, %g)", color, width); }
static void SetCurBlockIndex (Control *c, short index) { call ("SetCurBlockIndex(%d)", index); }
static void SetTrueTextFill (Control *c, short fill) { call ("SetTrueTextFill(%d)", fill); }

static void ZoomWinDrawingUnit (Control *c, double x1, double y1, double z1, double x2, double y2, double z2)
{
	call ("ZoomWinDrawingUnit(%g, %g, %g, %g, %g, %g)", x1, y1, z1, x2, y2, z2);
}

static short SetViewArea (Control *c, double x1, double y1, double z1, double x2, double y2, double z2)
{
	call ("SetViewArea(%g, %g, %g, %g, %g, %g)", x1, y1, z1, x2, y2, z2);
	return 1;
}

static short ExtractBlockAttByWindow (Control *c)
{
	call ("ExtractBlockAttByWindow()");
	return 0;
}

static short GetCurBlockDataValuebyIndex (Control *c, short index, BSTR *tag, BSTR *value)
{
	char name[16];
	call ("GetCurBlockDataValuebyIndex(%d)", index);
	if (index < 0 || index >= VALUES || !c->values[index])
		return 0;
	snprintf (name, sizeof name, "TAG%d", index);
	*tag = bstr (name);
	*value = bstr (c->values[index]);
	return 1;
}

static BSTR get_CurBlkValueByIndex (Control *c, short index)
{
	call ("get_CurBlkValueByIndex(%d)", index);
	return bstr (index >= 0 && index < VALUES && c->values[index] ? c->values[index] : "");
}

static void set_CurBlkValueByIndex (Control *c, short index, BSTR value)
{
	char *text = utf8 (value);
	call ("set_CurBlkValueByIndex(%d, \"%s\")", index, text);
	if (index >= 0 && index < VALUES)
		keep (&c->values[index], text);
	else
		free (text);
}

static void ClearSelection (Control *c)
{
	while (c->handleCount)
		keep (&c->handles[--c->handleCount], NULL);
}

static void SelectEntityBegin (Control *c)
{
	call ("SelectEntityBegin()");
	ClearSelection (c);
}

static void ClearSelectEnitities (Control *c)
{
	call ("ClearSelectEnitities()");
	ClearSelection (c);
}

static short AppendSelectedEnt (Control *c, BSTR handle)
{
	char *text = utf8 (handle);
	call ("AppendSelectedEnt(\"%s\")", text);
	if (c->handleCount == HANDLES)
		free (text);
	else
		c->handles[c->handleCount++] = text;
	return c->handleCount;
}

static BSTR GetHandleByIndex (Control *c, short index)
{
	call ("GetHandleByIndex(%d)", index);
	return bstr (index >= 0 && index < c->handleCount ? c->handles[index] : "");
}

static void SetRegCode (Control *c, BSTR code)
{
	char *text = utf8 (code);
	call ("SetRegCode(\"%s\")", text);
	keep (&c->error, strdup ("registration code refused"));
	free (text);
}

static short ReadFileBuffer (Control *c, const uint8_t *buffer, int size)
{
	call ("ReadFileBuffer(%d bytes)", size);
	keep (&c->error, strdup (buffer && size > 0 ? "" : "empty buffer"));
	return buffer && size > 0;
}

static short InputArray (Control *c, VARIANT data)
{
	if (data.vt == VT_I4)
		call ("InputArray(VT_I4 %d)", data.lVal);
	else
		call ("InputArray(VT %d)", data.vt);
	return 0;
}

static void *viewTable[] = {
	QueryControl, AddRefRelease, AddRefRelease, NotImpl, NotImpl, NotImpl, NotImpl,
	SetDwgFile, ZoomAll, ZoomIn, ZoomOut, Pan, ZoomWindow, ZoomRectByMouse, PanByMouse, Print, Rotate, Layer,
	GetLastError, PrintA, SetPrintArea, SetAllPenWidth, SetPenWidth, ZoomWinDrawingUnit, LoadMarkupFile,
	SaveMarkupFile, Measure, Area, MarkerRedLine, MarkerText, MarkerRect, MarkerCircleRect, MarkerEllipse,
	MarkerCound, DelAllMarkup, AddFontPath, ExtractBlockAttByWindow, SetCurBlockIndex,
	GetCurBlockDataValuebyIndex, get_CurBlkValueByIndex, set_CurBlkValueByIndex, SetTrueTextFill,
	SelectEntityBegin, ClearSelectEnitities, GetHandleByIndex, SelectEntityEnd, SelectEntityBegin2,
	SelectEntityEnd2, ZoombyEnt, AppendSelectedEnt, SetViewArea, SetRegCode, ReadFileBuffer, InputArray, AboutBox
};
static void *containerTable[] = { QueryContainer, AddRefRelease, AddRefRelease, NotImpl, FindConnectionPoint };
static void *pointTable[] = { QueryPoint, AddRefRelease, AddRefRelease, NotImpl, NotImpl, Advise, Unadvise };

HRESULT CoCreateInstance (const GUID *rclsid, void *outer, uint32_t context, const GUID *riid, void **ppv)
{
	*ppv = NULL;
	if (!SAME (rclsid, &CLSID_DwgViewX))
		return REGDB_E_CLASSNOTREG;
	Control *c = calloc (1, sizeof (Control));
	c->view = viewTable;
	c->container = containerTable;
	c->point = pointTable;
	return QueryControl (c, riid, ppv);
}
