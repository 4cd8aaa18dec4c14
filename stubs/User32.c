/* Stand-in for the five User32.dll functions the program calls (keybd_event, mouse_event,
 * SetCursorPos, GetCursorPos, GetKeyState), for Linux: built as libUser32.so, which Mono loads for
 * DllImport("User32.dll"). They act on the X display in $DISPLAY through XTest, so key presses and
 * pointer moves reach that display and its real key and pointer state is read back. */
#include <X11/Xlib.h>
#include <X11/XKBlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>
#include <pthread.h>

typedef struct { int x, y; } POINT;

static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Takes the lock and returns the one display connection, opened on first use; NULL if none. */
static Display *begin(void)
{
    pthread_mutex_lock(&lock);
    if (!dpy)
        dpy = XOpenDisplay(NULL);
    return dpy;
}

static void end(void)
{
    if (dpy)
        XFlush(dpy);
    pthread_mutex_unlock(&lock);
}

/* The X key symbol of a Windows virtual-key code, or NoSymbol. */
static KeySym vk_keysym(unsigned char vk)
{
    if (vk >= 'A' && vk <= 'Z') return XK_a + (vk - 'A');
    if (vk >= '0' && vk <= '9') return XK_0 + (vk - '0');
    if (vk >= 0x70 && vk <= 0x7B) return XK_F1 + (vk - 0x70);
    switch (vk) {
    case 0x08: return XK_BackSpace;
    case 0x09: return XK_Tab;
    case 0x0D: return XK_Return;
    case 0x10: case 0xA0: return XK_Shift_L;
    case 0xA1: return XK_Shift_R;
    case 0x11: case 0xA2: return XK_Control_L;
    case 0xA3: return XK_Control_R;
    case 0x12: case 0xA4: return XK_Alt_L;
    case 0xA5: return XK_Alt_R;
    case 0x14: return XK_Caps_Lock;
    case 0x1B: return XK_Escape;
    case 0x20: return XK_space;
    case 0x25: return XK_Left;
    case 0x26: return XK_Up;
    case 0x27: return XK_Right;
    case 0x28: return XK_Down;
    case 0x90: return XK_Num_Lock;
    case 0x91: return XK_Scroll_Lock;
    case 0xC0: return XK_grave;
    }
    return NoSymbol;
}

void keybd_event(unsigned char vk, unsigned char scan, unsigned int flags, unsigned int extra)
{
    Display *d = begin();
    KeySym ks = vk_keysym(vk);
    KeyCode kc = d && ks != NoSymbol ? XKeysymToKeycode(d, ks) : 0;
    if (kc)
        XTestFakeKeyEvent(d, kc, (flags & 2) ? False : True, CurrentTime);
    end();
}

void mouse_event(unsigned int flags, unsigned int dx, unsigned int dy, unsigned int data, unsigned int extra)
{
    /* press and release flag of each button, and its X button number */
    static const unsigned int buttons[][3] = {
        { 0x2, 0x4, 1 }, { 0x8, 0x10, 3 }, { 0x20, 0x40, 2 }, { 0x80, 0x100, 8 }, { 0x200, 0x400, 9 } };
    Display *d = begin();
    for (int i = 0; d && i < 5; i++) {
        if (flags & buttons[i][0])
            XTestFakeButtonEvent(d, buttons[i][2], True, CurrentTime);
        if (flags & buttons[i][1])
            XTestFakeButtonEvent(d, buttons[i][2], False, CurrentTime);
    }
    end();
}

void SetCursorPos(int x, int y)
{
    Display *d = begin();
    if (d)
        XTestFakeMotionEvent(d, -1, x, y, CurrentTime);
    end();
}

/* Reads the pointer; mask, if given, gets the button state. */
static void query_pointer(Display *d, POINT *p, unsigned int *mask)
{
    Window root, child;
    int wx, wy;
    unsigned int m = 0;
    POINT q = { 0, 0 };
    if (d)
        XQueryPointer(d, DefaultRootWindow(d), &root, &child, &q.x, &q.y, &wx, &wy, &m);
    if (p) *p = q;
    if (mask) *mask = m;
}

int GetCursorPos(POINT *p)
{
    query_pointer(begin(), p, NULL);
    end();
    return 1;
}

/* Bit 0x80 while the key or mouse button is down; bit 1 the lock state of caps, num and scroll
 * lock. */
unsigned char GetKeyState(unsigned char vk)
{
    unsigned char res = 0;
    Display *d = begin();
    if (d) {
        unsigned int mask, leds = 0;
        if (vk == 1 || vk == 2 || vk == 4) {
            query_pointer(d, NULL, &mask);
            if (mask & (vk == 1 ? Button1Mask : vk == 2 ? Button3Mask : Button2Mask))
                res |= 0x80;
        } else {
            char keys[32];
            KeySym ks = vk_keysym(vk);
            KeyCode kc = ks != NoSymbol ? XKeysymToKeycode(d, ks) : 0;
            XQueryKeymap(d, keys);
            if (kc && (keys[kc / 8] & (1 << (kc % 8))))
                res |= 0x80;
            XkbGetIndicatorState(d, XkbUseCoreKbd, &leds);
            if ((vk == 0x14 && (leds & 1)) || (vk == 0x90 && (leds & 2)) || (vk == 0x91 && (leds & 4)))
                res |= 1;
        }
    }
    end();
    return res;
}
