/*
 * Stand-in for the Windows API functions ElbeVel P/Invokes (kernel32.dll, user32.dll, winmm.dll),
 * for Mono on Linux. ElbeVel.exe.config maps those DLL names to this library (<dllmap>).
 * Windows are X11 windows (an HWND is the X window id); the X library is opened at run time,
 * so no X headers are needed to build this file.
 *   kernel32 SetProcessWorkingSetSize  (MainForm.cs tmrResetWorkingSize_Tick)
 *   user32   FindWindow, ShowWindowAsync, SetForegroundWindow (Program.cs ShowRunningInstance),
 *            SendMessage (Program.cs), DestroyWindow (MainForm.cs)
 *   winmm    PlaySound (GarbeBex/Win32APIPlaySound.cs)
 */
#include <dlfcn.h>
#include <malloc.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef unsigned long XID;
typedef void Display;
typedef struct {
	int type;
	unsigned long serial;
	int send_event;
	Display *display;
	XID window;
	XID message_type;
	int format;
	long l[5];
	long pad[12];
} ClientMessage;

static struct {
	void *lib;
	Display *dpy;
	Display *(*OpenDisplay)(const char *);
	XID (*DefaultRootWindow)(Display *);
	int (*QueryTree)(Display *, XID, XID *, XID *, XID **, unsigned int *);
	int (*FetchName)(Display *, XID, char **);
	int (*Free)(void *);
	int (*MapRaised)(Display *, XID);
	int (*RaiseWindow)(Display *, XID);
	int (*DestroyWindow)(Display *, XID);
	XID (*InternAtom)(Display *, const char *, int);
	int (*SendEvent)(Display *, XID, int, long, void *);
	int (*Flush)(Display *);
} x;

/* Opens the display named by DISPLAY once; 0 when there is none. */
static int xopen(void)
{
	if (x.dpy)
		return 1;
	if (!x.lib && !(x.lib = dlopen("libX11.so.6", RTLD_NOW)))
		return 0;
	x.OpenDisplay = dlsym(x.lib, "XOpenDisplay");
	x.DefaultRootWindow = dlsym(x.lib, "XDefaultRootWindow");
	x.QueryTree = dlsym(x.lib, "XQueryTree");
	x.FetchName = dlsym(x.lib, "XFetchName");
	x.Free = dlsym(x.lib, "XFree");
	x.MapRaised = dlsym(x.lib, "XMapRaised");
	x.RaiseWindow = dlsym(x.lib, "XRaiseWindow");
	x.DestroyWindow = dlsym(x.lib, "XDestroyWindow");
	x.InternAtom = dlsym(x.lib, "XInternAtom");
	x.SendEvent = dlsym(x.lib, "XSendEvent");
	x.Flush = dlsym(x.lib, "XFlush");
	x.dpy = x.OpenDisplay(NULL);
	return x.dpy != NULL;
}

/* Depth-first search of the window tree for the first window whose name is caption. */
static XID find(XID w, const char *caption)
{
	XID root, parent, *kids = NULL, found = 0;
	unsigned int n = 0, i;
	char *name = NULL;
	if (x.FetchName(x.dpy, w, &name) && name) {
		int same = strcmp(name, caption) == 0;
		x.Free(name);
		if (same)
			return w;
	}
	if (!x.QueryTree(x.dpy, w, &root, &parent, &kids, &n))
		return 0;
	for (i = 0; i < n && !found; i++)
		found = find(kids[i], caption);
	if (kids)
		x.Free(kids);
	return found;
}

/* Only the caption is matched (the class name is always null in ElbeVel); 0 when not found. */
void *FindWindow(const char *lpClassName, const char *lpWindowName)
{
	(void)lpClassName;
	if (!lpWindowName || !xopen())
		return 0;
	return (void *)find(x.DefaultRootWindow(x.dpy), lpWindowName);
}

/* SW_HIDE (0) and SW_MINIMIZE-type commands are not used; every other command shows the
 * window (SW_RESTORE 9, SW_SHOW 5). Nonzero when the request was sent. */
int ShowWindowAsync(void *hWnd, int nCmdShow)
{
	if (!hWnd || nCmdShow == 0 || !xopen())
		return 0;
	x.MapRaised(x.dpy, (XID)hWnd);
	x.Flush(x.dpy);
	return 1;
}

/* Raises the window and asks the window manager to activate it (_NET_ACTIVE_WINDOW). */
int SetForegroundWindow(void *hWnd)
{
	ClientMessage ev;
	XID root;
	if (!hWnd || !xopen())
		return 0;
	root = x.DefaultRootWindow(x.dpy);
	memset(&ev, 0, sizeof ev);
	ev.type = 33; /* ClientMessage */
	ev.send_event = 1;
	ev.window = (XID)hWnd;
	ev.message_type = x.InternAtom(x.dpy, "_NET_ACTIVE_WINDOW", 0);
	ev.format = 32;
	ev.l[0] = 2; /* source: pager, i.e. a request on the user's behalf */
	x.SendEvent(x.dpy, root, 0, (1L << 20) | (1L << 19), &ev); /* SubstructureRedirect|Notify */
	x.RaiseWindow(x.dpy, (XID)hWnd);
	x.Flush(x.dpy);
	return 1;
}

/* A Windows message has no X11 receiver: nothing handles it, so the result is 0. */
int SendMessage(void *hwnd, int wMsg, int wParam, int lParam)
{
	(void)hwnd; (void)wMsg; (void)wParam; (void)lParam;
	return 0;
}

int DestroyWindow(void *hwnd)
{
	if (!hwnd || !xopen())
		return 0;
	x.DestroyWindow(x.dpy, (XID)hwnd);
	x.Flush(x.dpy);
	return 1;
}

/* (-1, -1) asks to trim the working set: the C heap gives its free pages back. */
int SetProcessWorkingSetSize(void *hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize)
{
	(void)hProcess; (void)dwMinimumWorkingSetSize; (void)dwMaximumWorkingSetSize;
	malloc_trim(0);
	return 1;
}

/* The sound device is not emulated: a readable SND_FILENAME file counts as played. */
int PlaySound(const char *pszSound, void *hMod, int fdwSound)
{
	(void)hMod;
	if (!pszSound)
		return 0;
	if (fdwSound & 0x00020000) /* SND_FILENAME */
		return access(pszSound, R_OK) == 0;
	return 0;
}
