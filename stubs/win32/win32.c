/* Stand-in for the Windows DLLs (user32, gdi32, comctl32, comdlg32, uxtheme, shell32, shlwapi,
   kernel32, ole32, advapi32, netapi32, mpr, hhctrl.ocx) that LansaRel.Win32 declares, for the
   functions that a job reaches under Mono. LansaRel.Win32.dll.config maps those DLLs here. There
   are no native windows, themes, shell image lists or Windows networks on this system: functions
   that would hand one out return the documented "none" value (0 / NULL / failure). Functions with
   a plain meaning do their work: text formatting, system colours, clipboard format ids, malloc
   memory, named mutexes and events (POSIX semaphores), security descriptors, SID strings, the
   accounts and groups of this machine, the icons in a program file, menus, atoms, DDE lParams
   and dropped-file lists. */
#include <fcntl.h>
#include <semaphore.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <errno.h>
#include <stdlib.h>
#include <ctype.h>
#include <grp.h>
#include <pwd.h>
#include <unistd.h>
#include <dlfcn.h>

typedef struct { int left, top, right, bottom; } RECT;

/* user32 */
intptr_t SendMessage(void *hwnd, int msg, intptr_t wParam, intptr_t lParam) { return 0; }
void *GetDlgItem(void *hDlg, int id) { return NULL; }
void *GetDC(void *hwnd) { return NULL; }
int ReleaseDC(void *hwnd, void *hdc) { return 0; }
int DrawText(void *hdc, const char *text, int count, RECT *rect, unsigned int format) { return 0; }
int GetScrollPos(void *hwnd, int bar) { return 0; }
/* Clipboard formats: a registered name keeps its id, ids count up from 0xC000. */
unsigned int RegisterClipboardFormat(const char *name)
{
    static char *names[256];
    static int count;
    for (int i = 0; i < count; i++)
        if (strcasecmp(names[i], name) == 0) return 0xC000 + i;
    if (count == 256) return 0;
    names[count] = strdup(name);
    return 0xC000 + count++;
}
int SetWindowLong(void *hwnd, int index, int value) { return 0; }
int SetWindowLongA(int hwnd, int index, int value) { return 0; }
int GetWindowLong(void *hwnd, int index) { return 0; }
int DestroyIcon(void *hIcon) { return 1; }
void *LoadBitmap(void *hInstance, void *name) { return NULL; }
short GetKeyState(int vk) { return 0; }
/* Not a Remote Desktop session; no other metric is known here. */
int GetSystemMetrics(int index) { return 0; }

/* No native windows exist here (Mono's WinForms windows are not user32 windows): there is none
   to find, enumerate, move, activate or post to, and no message box or message to dispatch. */
void *FindWindow(const char *className, const char *windowName) { return NULL; }
void *GetDesktopWindow(void) { return NULL; }
int InvalidateRect(void *hwnd, void *rect, int erase) { return 0; }
int GetWindowLongA(int hwnd, int index) { return 0; }
int GetWindowRect(void *hwnd, RECT *rect) { return 0; }
void *GetParent(void *hwnd) { return NULL; }
void *SetParent(void *child, void *parent) { return NULL; }
int ShowWindow(int hwnd, int cmdShow) { return 0; }
void *SetActiveWindow(void *hwnd) { return NULL; }
void *GetActiveWindow(void) { return NULL; }
int SetForegroundWindow(void *hwnd) { return 0; }
int MoveWindow(void *hwnd, int x, int y, int width, int height, int repaint) { return 0; }
int EnumWindows(void *callback, intptr_t lParam) { return 1; }
int PostMessage(void *hwnd, int msg, intptr_t wParam, intptr_t lParam) { return 0; }
/* A broadcast reaches no window and so ends at once; any other handle is no window. */
int SendMessageTimeout(void *hwnd, unsigned int msg, int wParam, int lParam, int flags, int timeout, void *result)
{
    return hwnd == (void *)-1 || hwnd == (void *)0xFFFF;
}
int TranslateMessage(void *msg) { return 0; }
intptr_t DispatchMessage(void *msg) { return 0; }
int MessageBox(void *hwnd, const char *text, const char *caption, unsigned int type) { return 0; }
int ExitWindowsEx(unsigned int flags, int reason) { return 0; }
void *CopyIcon(void *icon) { return NULL; }
int DrawIconEx(void *hdc, int x, int y, void *icon, int cx, int cy, int step, void *brush, int flags) { return 0; }
int FillRect(void *hdc, RECT *rect, void *brush) { return 0; }

/* DDE lParam: WM_DDE_ACK, ADVISE, DATA and POKE carry both values in a block (freed by the
   receiver); the other messages pack two 16-bit values. */
intptr_t PackDDElParam(int msg, uintptr_t lo, uintptr_t hi)
{
    if (msg == 0x3E4 || msg == 0x3E2 || msg == 0x3E5 || msg == 0x3E7) {
        uintptr_t *pair = malloc(2 * sizeof *pair);
        pair[0] = lo;
        pair[1] = hi;
        return (intptr_t)pair;
    }
    return (intptr_t)((lo & 0xFFFF) | (hi & 0xFFFF) << 16);
}

/* Menus are item lists kept here. Handles are small numbers. Nothing can show a menu, so
   TrackPopupMenu returns 0, as when the user cancels it. MENUITEMINFO follows
   LansaRel.Win32.User.MENUITEMINFO; as in Windows, its cbSize must be the structure's size, or
   that of the older one without hbmpItem. */
typedef struct {
    unsigned int cbSize, fMask, fType, fState;
    int wID;
    void *hSubMenu;
    void *hbmpChecked, *hbmpUnchecked, *dwItemData;
    char *dwTypeData;
    unsigned int cch;
    void *hbmpItem;
} MENUITEMINFO;
enum { MIIM_STATE = 1, MIIM_ID = 2, MIIM_SUBMENU = 4, MIIM_CHECKMARKS = 8, MIIM_TYPE = 0x10, MIIM_DATA = 0x20,
       MIIM_STRING = 0x40, MIIM_BITMAP = 0x80, MIIM_FTYPE = 0x100, MFT_NOTEXT = 0x4 | 0x100 | 0x800, MF_BYPOSITION = 0x400 };
static struct { int used, count; MENUITEMINFO *items; } menus[1024];

static int menu_slot(void *hMenu)
{
    intptr_t n = (intptr_t)hMenu - 0x1000;
    return n >= 0 && n < 1024 && menus[n].used ? (int)n : -1;
}

void *CreateMenu(void)
{
    for (int n = 0; n < 1024; n++)
        if (!menus[n].used) {
            menus[n].used = 1;
            menus[n].count = 0;
            menus[n].items = NULL;
            return (void *)(intptr_t)(0x1000 + n);
        }
    return NULL;
}
void *CreatePopupMenu(void) { return CreateMenu(); }

/* The position of an item: by position, or the item with that command id; -1 if none. */
static int menu_item(int m, unsigned int item, int byPosition)
{
    if (byPosition) return item < (unsigned)menus[m].count ? (int)item : -1;
    for (int i = 0; i < menus[m].count; i++)
        if ((unsigned)menus[m].items[i].wID == item) return i;
    return -1;
}

int DestroyMenu(void *hMenu);
static void menu_item_free(MENUITEMINFO *item)
{
    free(item->dwTypeData);
    if (item->hSubMenu) DestroyMenu(item->hSubMenu);
}

int DestroyMenu(void *hMenu)
{
    int m = menu_slot(hMenu);
    if (m < 0) return 0;
    menus[m].used = 0;
    for (int i = 0; i < menus[m].count; i++) menu_item_free(&menus[m].items[i]);
    free(menus[m].items);
    return 1;
}

int GetMenuItemCount(void *hMenu)
{
    int m = menu_slot(hMenu);
    return m < 0 ? -1 : menus[m].count;
}

int InsertMenuItem(void *hMenu, int item, int byPosition, const MENUITEMINFO *info)
{
    int m = menu_slot(hMenu), at;
    if (m < 0 || (info->cbSize != sizeof *info && info->cbSize != offsetof(MENUITEMINFO, hbmpItem))) return 0;
    at = byPosition ? (item < 0 || item > menus[m].count ? menus[m].count : item) : menu_item(m, item, 0);
    if (at < 0) at = menus[m].count;
    menus[m].items = realloc(menus[m].items, (menus[m].count + 1) * sizeof *menus[m].items);
    memmove(menus[m].items + at + 1, menus[m].items + at, (menus[m].count - at) * sizeof *menus[m].items);
    menus[m].count++;
    MENUITEMINFO *it = &menus[m].items[at];
    memset(it, 0, sizeof *it);
    unsigned int mask = info->fMask;
    if (mask & (MIIM_FTYPE | MIIM_TYPE)) it->fType = info->fType;
    if (mask & MIIM_STATE) it->fState = info->fState;
    if (mask & MIIM_ID) it->wID = info->wID;
    if (mask & MIIM_SUBMENU) it->hSubMenu = info->hSubMenu;
    if (mask & MIIM_CHECKMARKS) { it->hbmpChecked = info->hbmpChecked; it->hbmpUnchecked = info->hbmpUnchecked; }
    if (mask & MIIM_DATA) it->dwItemData = info->dwItemData;
    if (mask & MIIM_BITMAP) it->hbmpItem = info->hbmpItem;
    if ((mask & MIIM_STRING || (mask & MIIM_TYPE && !(info->fType & MFT_NOTEXT))) && info->dwTypeData)
        it->dwTypeData = strdup(info->dwTypeData);
    return 1;
}

/* Text: with no buffer cch receives the length; otherwise up to cch - 1 characters are copied. */
int GetMenuItemInfo(void *hMenu, unsigned int item, int byPosition, MENUITEMINFO *info)
{
    int m = menu_slot(hMenu), i = m < 0 ? -1 : menu_item(m, item, byPosition);
    if (i < 0 || (info->cbSize != sizeof *info && info->cbSize != offsetof(MENUITEMINFO, hbmpItem))) return 0;
    const MENUITEMINFO *it = &menus[m].items[i];
    unsigned int mask = info->fMask;
    if (mask & (MIIM_FTYPE | MIIM_TYPE)) info->fType = it->fType;
    if (mask & MIIM_STATE) info->fState = it->fState;
    if (mask & MIIM_ID) info->wID = it->wID;
    if (mask & MIIM_SUBMENU) info->hSubMenu = it->hSubMenu;
    if (mask & MIIM_CHECKMARKS) { info->hbmpChecked = it->hbmpChecked; info->hbmpUnchecked = it->hbmpUnchecked; }
    if (mask & MIIM_DATA) info->dwItemData = it->dwItemData;
    if (mask & MIIM_BITMAP) info->hbmpItem = it->hbmpItem;
    if (mask & (MIIM_STRING | MIIM_TYPE)) {
        unsigned int len = it->dwTypeData ? strlen(it->dwTypeData) : 0;
        if (info->dwTypeData && info->cch) {
            len = len < info->cch - 1 ? len : info->cch - 1;
            memcpy(info->dwTypeData, it->dwTypeData ? it->dwTypeData : "", len);
            info->dwTypeData[len] = 0;
        }
        info->cch = len;
    }
    return 1;
}

/* -1 for an item that opens a submenu, or no such item. */
unsigned int GetMenuItemID(void *hMenu, int pos)
{
    int m = menu_slot(hMenu);
    if (m < 0 || pos < 0 || pos >= menus[m].count || menus[m].items[pos].hSubMenu) return (unsigned)-1;
    return menus[m].items[pos].wID;
}

/* The item goes, and the submenu it opens is destroyed. */
int DeleteMenu(void *hMenu, unsigned int position, unsigned int flags)
{
    int m = menu_slot(hMenu), i = m < 0 ? -1 : menu_item(m, position, flags & MF_BYPOSITION);
    if (i < 0) return 0;
    menu_item_free(&menus[m].items[i]);
    memmove(menus[m].items + i, menus[m].items + i + 1, (menus[m].count - i - 1) * sizeof *menus[m].items);
    menus[m].count--;
    return 1;
}

int TrackPopupMenu(void *hMenu, unsigned int flags, int x, int y, int reserved, void *hwnd, void *rect) { return 0; }

/* The default Windows system colours (COLORREF 0x00BBGGRR), by COLOR_* index. */
static const unsigned int sys_colors[] = {
    0xC8D0D4, 0xA56E3A, 0x6A240A, 0x808080, 0xC8D0D4, 0xFFFFFF, 0x000000, 0x000000,
    0x000000, 0xFFFFFF, 0xC8D0D4, 0xC8D0D4, 0x808080, 0x6A240A, 0xFFFFFF, 0xC8D0D4,
    0x808080, 0x808080, 0x000000, 0xC8D0D4, 0xFFFFFF, 0x404040, 0xC8D0D4, 0x000000,
    0xE1FFFF, 0xB5B5B5, 0x800000, 0xF0CAA6, 0xC0C0C0, 0x6A240A, 0xC8D0D4
};
int GetSysColor(int index)
{
    return index >= 0 && index < (int)(sizeof sys_colors / sizeof *sys_colors) ? (int)sys_colors[index] : 0;
}

/* gdi32 */
void *SelectObject(void *hdc, void *obj) { return NULL; }
int DeleteObject(void *obj) { return obj != NULL; }
/* No device contexts exist to paint on (see GetDC): no brush, and the documented failures
   (CLR_INVALID, no previous mode). */
void *CreateSolidBrush(unsigned int color) { return NULL; }
unsigned int SetTextColor(void *hdc, unsigned int color) { return 0xFFFFFFFF; }
int SetBkMode(void *hdc, int mode) { return 0; }

/* comctl32: Mono's own WinForms controls take the place of the common controls 6.0 (list view
   headers draw their own sort arrows); DLLVERSIONINFO is cbSize, major, minor, build, platform. */
int DllGetVersion(int *info)
{
    info[1] = 6;
    info[2] = 0;
    info[3] = 0;
    info[4] = 2;
    return 0;
}
/* There are no image lists (SHGetFileInfo hands out none) and no native property sheets: a page
   handle is a copy of the PROPSHEETPAGE (its title copied too: the caller's marshalled string is
   freed on return), which the shell host reads back. */
void *ImageList_GetIcon(void *himl, int i, unsigned int flags) { return NULL; }
int ImageList_Draw(void *himl, int i, void *hdc, int x, int y, int style) { return 0; }
int ImageList_SetOverlayImage(void *himl, int image, int overlay) { return 0; }
void *CreatePropertySheetPage(void *page)
{
    int size = *(int *)page;
    char *copy = malloc(size);
    memcpy(copy, page, size);
    char **title = (char **)(copy + 4 + 4 + 3 * sizeof(void *));
    if (*title) *title = strdup(*title);
    return copy;
}

/* comdlg32: no native common dialog can be created here (CDERR_DIALOGFAILURE). The file chooser
   of this process (stubs/explorer), when one registered, answers GetOpenFileName and sets the
   extended error (0 on Cancel). */
static int commdlg_error;
static int (*open_file_host)(void *ofn, int *error);
void SetOpenFileHost(int (*host)(void *ofn, int *error)) { open_file_host = host; }
int GetOpenFileName(void *ofn) { commdlg_error = open_file_host ? 0 : 0xFFFF; return open_file_host ? open_file_host(ofn, &commdlg_error) : 0; }
int CommDlgExtendedError(void) { return commdlg_error; }

/* hhctrl.ocx: there is no HTML Help viewer, so no help window opens. */
void *HtmlHelp(void *hwnd, const char *file, int command, intptr_t data) { return NULL; }

/* uxtheme: no visual styles; a NULL theme reads the system colours. */
void *OpenThemeData(void *hwnd, const char *classes) { return NULL; }
int CloseThemeData(void *theme) { return 0; }
int DrawThemeBackground(void *theme, void *hdc, int part, int state, RECT *rect, RECT *clip) { return (int)0x80004005; }
int GetThemeSysColor(void *theme, int index) { return GetSysColor(index); }

/* A GDI+ (libgdiplus) function, GDI+ started once; a GDI+ bitmap is what an HICON is to Mono's
   System.Drawing. NULL without libgdiplus. */
static void *gdiplus(const char *name)
{
    static void *gdip;
    if (!gdip && (gdip = dlopen("libgdiplus.so.0", RTLD_LAZY))) {
        int (*startup)(unsigned long *, const void *, void *) = dlsym(gdip, "GdiplusStartup");
        struct { unsigned int version; void *callback; int noThread, noCodecs; } input = { 1, NULL, 0, 0 };
        unsigned long token;
        if (startup) startup(&token, &input, NULL);
    }
    return gdip ? dlsym(gdip, name) : NULL;
}

/* shell32 SHGetFileInfo: no file types are registered with a shell here, so every file is of an
   unknown type: its type name is "<EXT> File" ("File" without an extension, "File folder" for a
   folder), its icon an empty (transparent) one of the asked size (16 with SHGFI_SMALLICON, else
   32), as Windows gives an icon for every file; the display name is the last part of the path.
   There is no system image list: SHGFI_SYSICONINDEX gives NULL. SHFILEINFO is hIcon, iIcon,
   dwAttributes, szDisplayName[260], szTypeName[80] (the platform's strings). A NULL path fails
   (0), nothing read or written, as on Windows. */
typedef struct { void *hIcon; int iIcon; unsigned int dwAttributes; char szDisplayName[260], szTypeName[80]; } SHFILEINFO;
void *SHGetFileInfo(const char *path, unsigned int attributes, SHFILEINFO *info, int size, unsigned int flags)
{
    const char *name = path, *ext;
    if (!path) return NULL;
    for (const char *p = path; *p; p++) if (*p == '\\' || *p == '/') name = p + 1;
    ext = strrchr(name, '.');
    info->iIcon = 0;
    if (flags & 0x100) {
        int (*create)(int, int, int, int, void *, void **) = gdiplus("GdipCreateBitmapFromScan0");
        int side = flags & 1 ? 16 : 32;
        info->hIcon = NULL;
        if (create && create(side, side, 0, 0x26200A, NULL, &info->hIcon) != 0) info->hIcon = NULL;
    }
    if (flags & 0x200) snprintf(info->szDisplayName, sizeof info->szDisplayName, "%s", name);
    if (flags & 0x400) {
        if (attributes & 0x10 && flags & 0x10) snprintf(info->szTypeName, sizeof info->szTypeName, "File folder");
        else if (ext && ext[1]) {
            int n = snprintf(info->szTypeName, sizeof info->szTypeName, "%s File", ext + 1);
            for (int i = 0; i < n - 5 && i < (int)sizeof info->szTypeName; i++) info->szTypeName[i] = toupper((unsigned char)info->szTypeName[i]);
        }
        else snprintf(info->szTypeName, sizeof info->szTypeName, "File");
    }
    return flags & 0x4000 ? NULL : (void *)1;
}
/* No shell views to notify, and no shell settings. */
void SHChangeNotify(int eventId, unsigned int flags, void *item1, void *item2) { }
void SHGetSettings(unsigned int *state, unsigned int mask) { *state = 0; }
/* shell32 FindExecutable: no program is associated with a file type here, so an existing file
   (relative to directory when one is given) gets SE_ERR_NOASSOC (31) and a missing one
   SE_ERR_FNF (2), with an empty result, as the shell answers. */
void *FindExecutable(const char *file, const char *directory, char *result)
{
    char path[4096];
    int relative = *file != '/' && directory && *directory;
    snprintf(path, sizeof path, "%s%s%s", relative ? directory : "", relative ? "/" : "", file);
    *result = 0;
    return (void *)(intptr_t)(access(path, F_OK) == 0 ? 31 : 2);
}

/* ExtractIcon: the icon group number index of a PE file's resources, written out as an .ico and
   loaded with GDI+. NULL when the file has no such icon. */
static unsigned char *pe_data;
static long pe_size;

static unsigned int rd32(long off) { return off + 4 <= pe_size ? pe_data[off] | pe_data[off + 1] << 8 | pe_data[off + 2] << 16 | (unsigned)pe_data[off + 3] << 24 : 0; }
static unsigned int rd16(long off) { return off + 2 <= pe_size ? pe_data[off] | pe_data[off + 1] << 8 : 0; }

/* The file offset of a relative virtual address, through the section table. */
static long rva_offset(unsigned int rva, long sections, int count)
{
    for (int i = 0; i < count; i++) {
        long sec = sections + 40 * i;
        unsigned int va = rd32(sec + 12), size = rd32(sec + 8) > rd32(sec + 16) ? rd32(sec + 8) : rd32(sec + 16);
        if (rva >= va && rva < va + size) return rd32(sec + 20) + (rva - va);
    }
    return -1;
}

/* Entry number n (or the entry with id, when n < 0) of a resource directory; returns its offset
   field (high bit: subdirectory), or 0. */
static unsigned int res_entry(long dir, int n, unsigned int id)
{
    int count = rd16(dir + 12) + rd16(dir + 14);
    for (int i = 0; i < count; i++) {
        long e = dir + 16 + 8 * i;
        if (n >= 0 ? i == n : rd32(e) == id) return rd32(e + 4);
    }
    return 0;
}

/* The data (file offset and size) under a type/name directory path, first language. */
static long res_data(long root, unsigned int type, int n, unsigned int id, unsigned int *size, long sections, int count)
{
    unsigned int e = res_entry(root, -1, type);
    if (!(e & 0x80000000)) return -1;
    e = res_entry(root + (e & 0x7FFFFFFF), n, id);
    if (!(e & 0x80000000)) return -1;
    e = res_entry(root + (e & 0x7FFFFFFF), 0, 0);
    if (!e || (e & 0x80000000)) return -1;
    *size = rd32(root + e + 4);
    return rva_offset(rd32(root + e), sections, count);
}

void *ExtractIcon(void *hInst, const char *file, int index)
{
    FILE *f = fopen(file, "rb");
    void *bitmap = NULL;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    pe_size = ftell(f);
    fseek(f, 0, SEEK_SET);
    pe_data = malloc(pe_size > 0 ? pe_size : 1);
    if (fread(pe_data, 1, pe_size, f) != (size_t)pe_size) pe_size = 0;
    fclose(f);
    long pe = rd32(0x3C);
    if (pe_size > 64 && rd16(0) == 0x5A4D && rd32(pe) == 0x4550) {
        int count = rd16(pe + 6), optSize = rd16(pe + 20);
        long opt = pe + 24, sections = opt + optSize;
        long dirs = opt + (rd16(opt) == 0x20B ? 112 : 96);
        long root = rva_offset(rd32(dirs + 2 * 8), sections, count);
        unsigned int groupSize, n;
        long group = root < 0 ? -1 : res_data(root, 14, index, 0, &groupSize, sections, count);
        if (group >= 0 && (n = rd16(group + 4)) > 0) {
            size_t total = 6 + 16 * n;
            unsigned char *ico;
            for (unsigned int i = 0; i < n; i++) total += rd32(group + 6 + 14 * i + 8);
            ico = calloc(1, total);
            memcpy(ico, pe_data + group, 6);
            size_t at = 6 + 16 * n;
            unsigned int kept = 0;
            /* Images stored as PNG are left out: libgdiplus reads only the bitmap form in an .ico. */
            for (unsigned int i = 0; i < n; i++) {
                long entry = group + 6 + 14 * i;
                unsigned int size;
                long image = res_data(root, 3, -1, rd16(entry + 12), &size, sections, count);
                if (image < 0 || at + size > total || image + size > (unsigned long)pe_size) { kept = 0; break; }
                if (size >= 4 && memcmp(pe_data + image, "\x89PNG", 4) == 0) continue;
                memcpy(ico + 6 + 16 * kept, pe_data + entry, 12);
                memcpy(ico + 6 + 16 * kept + 12, &at, 4);
                memcpy(ico + at, pe_data + image, size);
                at += size;
                kept++;
            }
            /* Image offsets are absolute, so the directory slots of images left out do no harm. */
            n = kept;
            ico[4] = n & 0xFF;
            ico[5] = n >> 8;
            char path[] = "/tmp/LansaRel.ExtractIcon.XXXXXX";
            int fd = n ? mkstemp(path) : -1;
            if (fd >= 0) {
                int ok = write(fd, ico, at) == (ssize_t)at;
                close(fd);
                int (*fromFile)(const unsigned short *, void **) = gdiplus("GdipCreateBitmapFromFile");
                if (ok && fromFile) {
                    unsigned short wpath[sizeof path];
                    for (size_t i = 0; i < sizeof path; i++) wpath[i] = (unsigned char)path[i];
                    if (fromFile(wpath, &bitmap) != 0) bitmap = NULL;
                }
                unlink(path);
            }
            free(ico);
        }
    }
    free(pe_data);
    pe_data = NULL;
    return bitmap;
}

/* Nothing is started through the shell here: there are no file associations. The shell host of
   this process (stubs/explorer), when one registered, runs the shell's own verbs on its namespace
   (the "properties" sheet). */
static int (*shell_host)(void *info);
void SetShellHost(int (*host)(void *info)) { shell_host = host; }
int ShellExecuteEx(void *info) { if (shell_host && shell_host(info)) return 1; errno = 1155; return 0; }
int ShellExecute(void *hwnd, const char *verb, const char *file, const char *params, const char *dir, int show) { return 31; }
/* AssocQueryString: HRESULT_FROM_WIN32(ERROR_NO_ASSOCIATION). */
unsigned int AssocQueryString(unsigned int flags, unsigned int str, const char *assoc, const char *extra, char *out, unsigned int *cch) { return 0x80070483; }
/* No shell namespace gives out item id lists here. */
unsigned int SHILCreateFromPath(const unsigned short *path, void **pidl, int *attributes) { *pidl = NULL; return 0x80004005; }
/* No shell autocompletion is attached to an edit control (E_NOTIMPL). */
int SHAutoComplete(void *hwnd, int flags) { return (int)0x80004001; }

/* ExtractIconEx: icons number index to index + n - 1 of a file, as ExtractIcon gives them, a large
   and a small handle each; returns how many were found. */
unsigned int ExtractIconEx(const char *file, int index, void **large, void **small, unsigned int n)
{
    unsigned int found = 0;
    for (unsigned int i = 0; i < n; i++) {
        void *icon = ExtractIcon(NULL, file, index + i);
        if (!icon) break;
        if (large) large[i] = icon;
        if (small) small[i] = large ? ExtractIcon(NULL, file, index + i) : icon;
        found++;
    }
    return found;
}

/* mpr: there is no Windows network provider here, so no drive letters are mapped to shares
   (ERROR_NOT_CONNECTED) and no provider takes a share path (ERROR_NO_NET_OR_BAD_PATH). */
int WNetGetConnection(const char *local, char *remote, int *length) { return 2250; }
int WNetCancelConnection2(const char *name, int flags, int force) { return 2250; }
int WNetAddConnection2(void *resource, const char *password, const char *user, int flags) { return 1203; }

/* shlwapi paths: \\server\share is UNC (and on the network); X:\, \ and / start absolute paths. */
int PathIsUNC(const char *path) { return path && path[0] == '\\' && path[1] == '\\'; }
int PathIsNetworkPath(const char *path) { return PathIsUNC(path); }
int PathIsRelative(const char *path)
{
    return !(path && (path[0] == '\\' || path[0] == '/' || (path[0] && path[1] == ':')));
}

/* "1.17 MB": bytes, KB, MB, GB or TB with three significant digits. */
char *StrFormatByteSize64A(long long size, char *buf, int cch)
{
    static const char *units[] = { "KB", "MB", "GB", "TB" };
    double value = (double)size;
    int unit = -1;
    if (size < 1024) { snprintf(buf, cch, "%lld bytes", size); return buf; }
    while (value >= 1024 && unit < 3) { value /= 1024; unit++; }
    snprintf(buf, cch, value < 10 ? "%.2f %s" : value < 100 ? "%.1f %s" : "%.0f %s", value, units[unit]);
    return buf;
}

/* " 1 hr 2 min 5 sec": the interval in whole hours, minutes and seconds, leading zeros left out. */
int StrFromTimeInterval(char *buf, int cch, int ms, int digits)
{
    int seconds = ms / 1000, n = 0;
    int h = seconds / 3600, m = seconds / 60 % 60, sec = seconds % 60;
    if (h) n += snprintf(buf + n, cch - n, " %d hr", h);
    if (h || m) n += snprintf(buf + n, cch - n, " %d min", m);
    n += snprintf(buf + n, cch - n, " %d sec", sec);
    return n;
}

/* shlwapi sizes: the size in kilobytes, rounded up, with thousands separators, e.g. "1,234 KB". */
char *StrFormatKBSize(long long size, char *buf, int cch)
{
    long long kb = (size + 1023) / 1024;
    char digits[32], grouped[48];
    int n = snprintf(digits, sizeof digits, "%lld", kb), j = 0;
    for (int i = 0; i < n; i++) {
        if (i > 0 && (n - i) % 3 == 0) grouped[j++] = ',';
        grouped[j++] = digits[i];
    }
    grouped[j] = 0;
    snprintf(buf, cch, "%s KB", grouped);
    return buf;
}

/* kernel32 */
void *LoadLibrary(const char *name) { return NULL; }
/* The pseudo handle of the current process. */
void *GetCurrentProcess(void) { return (void *)-1; }
char *lstrcpy(char *to, const char *from) { return strcpy(to, from); }

/* Global atoms: a string (compared without case) keeps its atom while it has been added more
   times than deleted; atoms count up from 0xC000. */
static struct { char *name; int refs; } atoms[0x3FFF];
unsigned short GlobalAddAtom(const char *name)
{
    int free_slot = -1;
    for (int i = 0; i < 0x3FFF; i++) {
        if (atoms[i].refs && strcasecmp(atoms[i].name, name) == 0) { atoms[i].refs++; return 0xC000 + i; }
        if (!atoms[i].refs && free_slot < 0) free_slot = i;
    }
    if (free_slot < 0) return 0;
    free(atoms[free_slot].name);
    atoms[free_slot].name = strdup(name);
    atoms[free_slot].refs = 1;
    return 0xC000 + free_slot;
}
/* 0 when done; the atom itself when it is no atom here. */
unsigned short GlobalDeleteAtom(unsigned short atom)
{
    if (atom < 0xC000 || !atoms[atom - 0xC000].refs) return atom;
    atoms[atom - 0xC000].refs--;
    return 0;
}

/* Global and local memory is plain malloc memory, fixed in place. */
void *GlobalAlloc(int flags, int bytes) { return flags & 0x40 ? calloc(1, bytes) : malloc(bytes); }
void *GlobalFree(void *h) { free(h); return NULL; }
void *GlobalLock(void *h) { return h; }
int GlobalUnlock(void *h) { return 0; }
void *LocalFree(void *p) { free(p); return NULL; }

/* ole32 */
typedef struct { unsigned int tymed; void *hGlobal; void *pUnkForRelease; } STGMEDIUM;
void ReleaseStgMedium(STGMEDIUM *medium)
{
    if (medium->tymed == 1 && medium->pUnkForRelease == NULL) free(medium->hGlobal);
    medium->tymed = 0;
    medium->hGlobal = NULL;
}
/* There is no OLE clipboard to put data on or clear (CLIPBRD_E_CANT_OPEN). */
int OleSetClipboard(void *dataObject) { return (int)0x800401D0; }

/* Named mutexes and events as POSIX named semaphores, so separate processes share them; unnamed
   ones are process-local semaphores. A handle is the sem_t pointer, listed here for CloseHandle. */
static struct { sem_t *sem; int named; } handles[256];

static void *open_sem(const char *kind, const char *name, unsigned int value)
{
    char semName[256];
    sem_t *sem;
    int slot = 0;
    while (slot < 256 && handles[slot].sem) slot++;
    if (slot == 256) return NULL;
    if (name) {
        snprintf(semName, sizeof semName, "/LansaRel.%s%s", kind, name);
        for (char *p = semName + 1; *p; p++) if (*p == '/' || *p == '\\') *p = '.';
        sem = sem_open(semName, O_CREAT, 0666, value);
        if (sem == SEM_FAILED) return NULL;
    } else {
        sem = malloc(sizeof *sem);
        sem_init(sem, 0, value);
    }
    handles[slot].sem = sem;
    handles[slot].named = name != NULL;
    return sem;
}

void *CreateMutex(void *attributes, int initialOwner, const char *name)
{
    sem_t *sem = open_sem("", name, 1);
    if (sem && initialOwner) sem_wait(sem);
    return sem;
}

/* An auto-reset event: signalled is a count of one. */
void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
    return open_sem("Event.", name, initialState ? 1 : 0);
}

int SetEvent(void *handle)
{
    int value;
    if (!handle || sem_getvalue(handle, &value) != 0) return 0;
    return value > 0 || sem_post(handle) == 0;
}

int CloseHandle(void *handle)
{
    for (int i = 0; i < 256; i++)
        if (handle && handles[i].sem == handle) {
            if (handles[i].named) sem_close(handles[i].sem);
            else { sem_destroy(handles[i].sem); free(handles[i].sem); }
            handles[i].sem = NULL;
            return 1;
        }
    errno = 6;
    return 0;
}

/* WAIT_OBJECT_0 (0), WAIT_TIMEOUT (0x102) or WAIT_FAILED (-1); -1 ms waits without limit. */
int WaitForSingleObject(void *handle, int milliseconds)
{
    int r;
    if (!handle) return -1;
    if (milliseconds < 0) {
        while ((r = sem_wait(handle)) != 0 && errno == EINTR);
    } else {
        struct timespec until;
        clock_gettime(CLOCK_REALTIME, &until);
        until.tv_sec += milliseconds / 1000;
        until.tv_nsec += (long)(milliseconds % 1000) * 1000000;
        if (until.tv_nsec >= 1000000000) { until.tv_sec++; until.tv_nsec -= 1000000000; }
        while ((r = sem_timedwait(handle, &until)) != 0 && errno == EINTR);
        if (r != 0 && errno == ETIMEDOUT) return 0x102;
    }
    return r == 0 ? 0 : -1;
}

int ReleaseMutex(void *handle) { return handle && sem_post(handle) == 0; }

/* Processes here have no access tokens or privileges (ERROR_CALL_NOT_IMPLEMENTED). */
int OpenProcessToken(void *process, int access, void **token) { errno = 120; return 0; }
int LookupPrivilegeValue(const char *system, const char *name, long long *luid) { errno = 120; return 0; }
int AdjustTokenPrivileges(void *token, int disableAll, void *state, int length, void *previous, void *returnLength) { errno = 120; return 0; }

/* advapi32: an absolute security descriptor (revision, control, owner, group, SACL, DACL). */
typedef struct { unsigned char Revision, Sbz1; unsigned short Control; void *Owner, *Group, *Sacl, *Dacl; } SECURITY_DESCRIPTOR;

int InitializeSecurityDescriptor(SECURITY_DESCRIPTOR *sd, unsigned int revision)
{
    if (revision != 1) return 0;
    memset(sd, 0, sizeof *sd);
    sd->Revision = 1;
    return 1;
}

/* "S-1-<authority>-<sub>-...", in memory for LocalFree. */
int ConvertSidToStringSid(const unsigned char *sid, char **out)
{
    char buf[256];
    unsigned long long authority = 0;
    int n;
    if (!sid || sid[0] != 1) return 0;
    for (int i = 2; i < 8; i++) authority = authority << 8 | sid[i];
    n = snprintf(buf, sizeof buf, "S-1-%llu", authority);
    for (int i = 0; i < sid[1] && n < (int)sizeof buf; i++) {
        const unsigned char *p = sid + 8 + 4 * i;
        n += snprintf(buf + n, sizeof buf - n, "-%u", (unsigned)(p[0] | p[1] << 8 | p[2] << 16 | (unsigned)p[3] << 24));
    }
    *out = strdup(buf);
    return 1;
}

int SetSecurityDescriptorDacl(SECURITY_DESCRIPTOR *sd, int present, void *dacl, int defaulted)
{
    sd->Control &= ~(0x0004 | 0x0008);
    if (present) sd->Control |= 0x0004 | (defaulted ? 0x0008 : 0);
    sd->Dacl = present ? dacl : NULL;
    return 1;
}

/* Accounts: the Linux users and groups, under SIDs made from their ids (user uid N is
   S-1-5-21-0-0-0-(1000+N), group gid N is S-1-5-21-0-0-1-(1000+N)), in the domain named after this
   machine, plus the built-in Everyone, SYSTEM, Administrators (root and the members of root, sudo,
   wheel or admin) and Users (every user). Failures set the Win32 error code as errno. */
enum { SidTypeUser = 1, SidTypeGroup, SidTypeDomain, SidTypeAlias, SidTypeWellKnownGroup };
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NONE_MAPPED 1332

static void machine_name(char *buf, size_t size)
{
    gethostname(buf, size);
    buf[size - 1] = 0;
    buf[strcspn(buf, ".")] = 0;
    for (char *p = buf; *p; p++) *p = toupper((unsigned char)*p);
}

/* A binary SID from its authority and sub-authorities; returns its length. */
static int make_sid(unsigned char *sid, int authority, int count, const unsigned int *sub)
{
    memset(sid, 0, 8);
    sid[0] = 1;
    sid[1] = count;
    sid[7] = authority;
    for (int i = 0; i < count; i++)
        for (int b = 0; b < 4; b++) sid[8 + 4 * i + b] = sub[i] >> (8 * b);
    return 8 + 4 * count;
}

static int sid_sub(const unsigned char *sid, int i)
{
    const unsigned char *p = sid + 8 + 4 * i;
    return (int)(p[0] | p[1] << 8 | p[2] << 16 | (unsigned)p[3] << 24);
}

static const struct { const char *name, *domain; int type, authority, count; unsigned int sub[2]; } builtin[] = {
    { "Everyone", "", SidTypeWellKnownGroup, 1, 1, { 0 } },
    { "SYSTEM", "NT AUTHORITY", SidTypeWellKnownGroup, 5, 1, { 18 } },
    { "Administrators", "BUILTIN", SidTypeAlias, 5, 2, { 32, 544 } },
    { "Users", "BUILTIN", SidTypeAlias, 5, 2, { 32, 545 } },
};

/* Copies name and SID out, or reports the sizes needed. */
static int account_out(const unsigned char *sidIn, int sidLen, void *sid, int *cbSid,
                       const char *domainIn, char *domain, int *cchDomain, int type, int *use)
{
    int need = (int)strlen(domainIn) + 1;
    if (!sid || *cbSid < sidLen || !domain || *cchDomain < need) {
        *cbSid = sidLen;
        *cchDomain = need;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    memcpy(sid, sidIn, sidLen);
    strcpy(domain, domainIn);
    *cbSid = sidLen;
    *cchDomain = need - 1;
    *use = type;
    return 1;
}

int LookupAccountName(const char *system, const char *account, void *sid, int *cbSid,
                      char *domain, int *cchDomain, int *use)
{
    char host[256], name[256];
    unsigned char buf[68];
    const char *slash = strchr(account, '\\'), *at = strchr(account, '@');
    snprintf(name, sizeof name, "%s", slash ? slash + 1 : account);
    if (!slash && at) name[at - account] = 0;
    machine_name(host, sizeof host);
    for (size_t i = 0; i < sizeof builtin / sizeof *builtin; i++)
        if (strcasecmp(name, builtin[i].name) == 0)
            return account_out(buf, make_sid(buf, builtin[i].authority, builtin[i].count, builtin[i].sub), sid, cbSid,
                               builtin[i].domain, domain, cchDomain, builtin[i].type, use);
    if (slash && !((size_t)(slash - account) == strlen(host) && strncasecmp(account, host, slash - account) == 0)) {
        errno = ERROR_NONE_MAPPED;
        return 0;
    }
    struct passwd *pw = getpwnam(name);
    if (pw) {
        unsigned int sub[] = { 21, 0, 0, 0, 1000 + pw->pw_uid };
        return account_out(buf, make_sid(buf, 5, 5, sub), sid, cbSid, host, domain, cchDomain, SidTypeUser, use);
    }
    struct group *gr = getgrnam(name);
    if (gr) {
        unsigned int sub[] = { 21, 0, 0, 1, 1000 + gr->gr_gid };
        return account_out(buf, make_sid(buf, 5, 5, sub), sid, cbSid, host, domain, cchDomain, SidTypeGroup, use);
    }
    errno = ERROR_NONE_MAPPED;
    return 0;
}

int GetLengthSid(const unsigned char *sid) { return 8 + 4 * sid[1]; }

int LookupAccountSid(const char *system, const unsigned char *sid, char *name, int *cchName,
                     char *domain, int *cchDomain, int *use)
{
    char host[256];
    const char *n = NULL, *d = NULL;
    int type = 0;
    machine_name(host, sizeof host);
    for (size_t i = 0; i < sizeof builtin / sizeof *builtin && !n; i++) {
        unsigned char buf[68];
        int len = make_sid(buf, builtin[i].authority, builtin[i].count, builtin[i].sub);
        if (len == GetLengthSid(sid) && memcmp(buf, sid, len) == 0) {
            n = builtin[i].name; d = builtin[i].domain; type = builtin[i].type;
        }
    }
    if (!n && sid[1] == 5 && sid[7] == 5 && sid_sub(sid, 0) == 21 && sid_sub(sid, 1) == 0 && sid_sub(sid, 2) == 0) {
        int id = sid_sub(sid, 4) - 1000;
        if (sid_sub(sid, 3) == 0) { struct passwd *pw = id >= 0 ? getpwuid(id) : NULL; if (pw) { n = pw->pw_name; type = SidTypeUser; } }
        else if (sid_sub(sid, 3) == 1) { struct group *gr = id >= 0 ? getgrgid(id) : NULL; if (gr) { n = gr->gr_name; type = SidTypeGroup; } }
        d = host;
    }
    if (!n) { errno = ERROR_NONE_MAPPED; return 0; }
    if (*cchName <= (int)strlen(n) || *cchDomain <= (int)strlen(d)) {
        *cchName = strlen(n) + 1;
        *cchDomain = strlen(d) + 1;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    strcpy(name, n);
    strcpy(domain, d);
    *cchName = strlen(n);
    *cchDomain = strlen(d);
    *use = type;
    return 1;
}

/* "S-1-5-21-..." to a binary SID in memory for LocalFree. */
int ConvertStringSidToSid(const char *text, unsigned char **sid)
{
    unsigned long long authority;
    unsigned int sub[15];
    int count = 0, n;
    if (sscanf(text, "S-1-%llu%n", &authority, &n) != 1) { errno = 1337; return 0; }
    text += n;
    while (*text == '-' && count < 15) {
        char *end;
        sub[count++] = strtoul(text + 1, &end, 10);
        text = end;
    }
    *sid = malloc(8 + 4 * count);
    make_sid(*sid, (int)authority, count, sub);
    return 1;
}

/* netapi32: the local groups of a local user; there is no domain controller. Names come back as
   the platform's strings (UTF-8), in one block for NetApiBufferFree. */
#define NERR_UserNotFound 2221
#define NERR_DCNotFound 2453

static void utf16_to_utf8(const unsigned short *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in && n + 4 < size; in++) {
        unsigned c = *in;
        if (c < 0x80) out[n++] = c;
        else if (c < 0x800) { out[n++] = 0xC0 | c >> 6; out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xE0 | c >> 12; out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
}

int NetApiBufferFree(void *buffer) { free(buffer); return 0; }

int NetGetDCName(const char *server, const char *domain, void **buffer) { *buffer = NULL; return NERR_DCNotFound; }

unsigned int NetUserGetGroups(void *server, const unsigned short *user, unsigned int level, void **buffer,
                              unsigned int prefmaxlen, unsigned int *read, unsigned int *total)
{
    *buffer = NULL;
    *read = *total = 0;
    return NERR_UserNotFound;
}

/* No shares are published from this machine. */
unsigned int NetShareEnum(const char *server, unsigned int level, void **buffer, unsigned int prefmaxlen,
                          unsigned int *read, unsigned int *total, unsigned int *resume)
{
    *buffer = NULL;
    *read = *total = 0;
    return 0;
}

unsigned int NetUserGetLocalGroups(void *server, const unsigned short *user, unsigned int level, unsigned int flags,
                                   void **buffer, unsigned int prefmaxlen, unsigned int *read, unsigned int *total)
{
    char account[256], *name;
    gid_t groups[256];
    int ngroups = 256, admin;
    const char *names[260];
    int count = 0;
    size_t size = 0;
    utf16_to_utf8(user, account, sizeof account);
    name = strchr(account, '\\') ? strchr(account, '\\') + 1 : account;
    struct passwd *pw = getpwnam(name);
    *buffer = NULL;
    *read = *total = 0;
    if (!pw) return NERR_UserNotFound;
    if (getgrouplist(pw->pw_name, pw->pw_gid, groups, &ngroups) < 0) ngroups = 256;
    admin = pw->pw_uid == 0;
    for (int i = 0; i < ngroups && count < 256; i++) {
        struct group *gr = getgrgid(groups[i]);
        if (!gr) continue;
        names[count++] = gr->gr_name;
        if (!strcmp(gr->gr_name, "root") || !strcmp(gr->gr_name, "sudo") || !strcmp(gr->gr_name, "wheel") || !strcmp(gr->gr_name, "admin")) admin = 1;
    }
    if (admin) names[count++] = "Administrators";
    names[count++] = "Users";
    for (int i = 0; i < count; i++) size += sizeof(char *) + strlen(names[i]) + 1;
    char **block = malloc(size);
    char *text = (char *)(block + count);
    for (int i = 0; i < count; i++) {
        block[i] = strcpy(text, names[i]);
        text += strlen(names[i]) + 1;
    }
    *buffer = block;
    *read = *total = count;
    return 0;
}

/* shell32 DragQueryFile: the files of a DROPFILES block (offset of the list, point, fNC, fWide),
   each ending in a 0 and the list in two; wide names are given back as UTF-8. With index
   0xFFFFFFFF the count, with no buffer the length of name index. */
unsigned int DragQueryFile(const unsigned char *drop, unsigned int index, char *buf, unsigned int cch)
{
    if (!drop) return 0;
    unsigned int offset = *(const unsigned int *)drop, wide = *(const int *)(drop + 16), n = 0;
    const unsigned char *p = drop + offset;
    char name[4096];
    while (wide ? *(const unsigned short *)p : *p) {
        size_t chars = wide ? 0 : strlen((const char *)p);
        if (wide) while (((const unsigned short *)p)[chars]) chars++;
        if (n++ == index) {
            if (wide) utf16_to_utf8((const unsigned short *)p, name, sizeof name);
            else snprintf(name, sizeof name, "%s", (const char *)p);
            unsigned int len = strlen(name);
            if (!buf) return len;
            len = len < cch ? len : cch ? cch - 1 : 0;
            memcpy(buf, name, len);
            if (cch) buf[len] = 0;
            return len;
        }
        p += (chars + 1) * (wide ? 2 : 1);
    }
    return index == 0xFFFFFFFF ? n : 0;
}
