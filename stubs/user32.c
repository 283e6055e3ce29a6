/*
 * Stand-in for the Windows desktop shell (USER32.DLL), for running the program on Linux under Mono.
 * src/App.config maps USER32.DLL here. It knows three windows, as the desktop shell lays them out:
 * a top-level "Progman", its child "SHELLDLL_DefView" (the icon view) and that one's child
 * "SysListView32" (the icon list). No shell window exists here, so SetParent and PostMessage move
 * nothing: they print their arguments on stderr, one line a call, and return what the real calls
 * return on success.
 */
#include <stdio.h>
#include <string.h>

typedef int (*EnumWindowsProc)(void *hwnd, int lParam);

#define DESKTOP ((void *)0x10000)

static const struct { void *hwnd; void *parent; const char *className; } windows[] = {
    { (void *)0x10010, NULL, "Progman" },
    { (void *)0x10020, (void *)0x10010, "SHELLDLL_DefView" },
    { (void *)0x10030, (void *)0x10020, "SysListView32" },
};
#define WINDOW_COUNT (sizeof windows / sizeof windows[0])

int EnumWindows(EnumWindowsProc callback, int lParam)
{
    for (size_t i = 0; i < WINDOW_COUNT; i++)
        if (windows[i].parent == NULL && !callback(windows[i].hwnd, lParam))
            break;
    return 1;
}

/* Like the real call, children's children are enumerated too; a zero from the callback stops. */
static int EnumDescendants(void *parent, EnumWindowsProc callback, int lParam)
{
    for (size_t i = 0; i < WINDOW_COUNT; i++)
        if (windows[i].parent == parent
            && (!callback(windows[i].hwnd, lParam) || !EnumDescendants(windows[i].hwnd, callback, lParam)))
            return 0;
    return 1;
}

int EnumChildWindows(void *hwndParent, EnumWindowsProc callback, int lParam)
{
    EnumDescendants(hwndParent, callback, lParam);
    return 1;
}

int GetClassName(void *hwnd, char *className, int maxCount)
{
    for (size_t i = 0; i < WINDOW_COUNT; i++) {
        if (windows[i].hwnd == hwnd && maxCount > 0) {
            strncpy(className, windows[i].className, maxCount - 1);
            className[maxCount - 1] = '\0';
            return (int)strlen(className);
        }
    }
    return 0;
}

void *SetParent(void *hwndChild, void *hwndNewParent)
{
    fprintf(stderr, "SetParent(hWndChild=%p, hWndNewParent=%p)\n", hwndChild, hwndNewParent);
    return DESKTOP;
}

int PostMessage(void *hwnd, int msg, int wParam, int lParam)
{
    fprintf(stderr, "PostMessage(hWnd=%p, Msg=%d, wParam=%d, lParam=%d)\n", hwnd, msg, wParam, lParam);
    return 1;
}
