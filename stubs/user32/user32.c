/* Stand-in for Windows' user32.dll window messages under Mono (mapped by <dllmap> in the program's .config):
   FindWindow finds a top-level X11 window by its title, SendMessage and PostMessage hand a message to a window
   as the ClientMessage that Mono's Windows Forms reads as a posted message (atom _SWF_PostMessageAtom).
   A message can't wait for its answer here: SendMessage returns 1 once the message was handed to the X server. */
#include <stdlib.h>
#include <string.h>

typedef struct _XDisplay Display;
typedef unsigned long XID, Atom;
typedef struct {
    int type; unsigned long serial; int send_event; Display *display; XID window;
    Atom message_type; int format; long l[5];
} XClientMessageEvent;
typedef union { int type; XClientMessageEvent xclient; long pad[24]; } XEvent;

extern Display *XOpenDisplay(const char *);
extern int XCloseDisplay(Display *);
extern XID XDefaultRootWindow(Display *);
extern int XQueryTree(Display *, XID, XID *, XID *, XID **, unsigned int *);
extern int XFetchName(Display *, XID, char **);
extern int XFree(void *);
extern Atom XInternAtom(Display *, const char *, int);
extern int XSendEvent(Display *, XID, int, long, XEvent *);
extern int XSync(Display *, int);
extern void *XSetErrorHandler(int (*)(Display *, void *));

#define ClientMessage 33

/* A window that has gone away makes the message fail, as on Windows, instead of ending the program. */
static int failed;
static int on_error(Display *d, void *e) { failed = 1; return 0; }

static XID find(Display *d, XID w, const char *title)
{
    char *name = NULL;
    XID root, parent, *children = NULL, found = 0;
    unsigned int n = 0, i;
    if (XFetchName(d, w, &name) && name) {
        int same = strcmp(name, title) == 0;
        XFree(name);
        if (same) return w;
    }
    if (!XQueryTree(d, w, &root, &parent, &children, &n)) return 0;
    for (i = 0; i < n && !found; i++) found = find(d, children[i], title);
    if (children) XFree(children);
    return found;
}

/* Mono's Windows Forms titles a form's outer window; its messages go to the form's handle, the outer window's first child. */
int FindWindow(const char *cls, const char *title)
{
    Display *d;
    XID w, root, parent, *children = NULL;
    unsigned int n = 0;
    if (!title || !(d = XOpenDisplay(NULL))) return 0;
    w = find(d, XDefaultRootWindow(d), title);
    if (w && XQueryTree(d, w, &root, &parent, &children, &n) && n > 0) w = children[0];
    if (children) XFree(children);
    XCloseDisplay(d);
    return (int)w;
}

static long post(long hwnd, int msg, long wparam, long lparam)
{
    Display *d;
    XEvent e;
    int ok;
    if (!hwnd || !(d = XOpenDisplay(NULL))) return 0;
    memset(&e, 0, sizeof e);
    e.xclient.type = ClientMessage;
    hwnd = (long)(unsigned int)hwnd;
    e.xclient.window = (XID)hwnd;
    e.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", 0);
    e.xclient.format = 32;
    e.xclient.l[0] = hwnd; e.xclient.l[1] = msg; e.xclient.l[2] = wparam; e.xclient.l[3] = lparam;
    failed = 0;
    XSetErrorHandler(on_error);
    ok = XSendEvent(d, (XID)hwnd, 0, 0, &e);
    XSync(d, 0);
    XCloseDisplay(d);
    return ok && !failed ? 1 : 0;
}

long PostMessage(long hwnd, int msg, long wparam, long lparam) { return post(hwnd, msg, wparam, lparam); }
long SendMessage(long hwnd, int msg, long wparam, long lparam) { return post(hwnd, msg, wparam, lparam); }
