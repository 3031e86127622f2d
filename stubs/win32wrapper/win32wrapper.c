/*
 * Stand-in for Win32Wrapper.dll, the native helper of LansaRel.Explorer (019
 * src/Win32Wrapper/API.cs). Its shell-browser calls forward to the IShellBrowser the view was
 * given (the explorer host's object), through the interface's vtable in the Windows order:
 * IUnknown (3), IOleWindow (GetWindow, ContextSensitiveHelp), then IShellBrowser.
 * AddPropertySheetPage calls the sheet's add-page callback; there is no shell clipboard or shell
 * data object here, so those two helpers report none.
 * Built by stubs/win32wrapper/build.sh build/Bin (from .ci/run); LansaRel.Explorer.dll.config maps it.
 */
#include <stdint.h>
#include <stddef.h>

typedef int32_t HRESULT;
typedef void *PTR;

#define E_FAIL ((HRESULT)0x80004005)
#define E_POINTER ((HRESULT)0x80004003)

enum {
	SLOT_INSERTMENUSSB = 5,
	SLOT_SETMENUSB = 6,
	SLOT_REMOVEMENUSSB = 7,
	SLOT_ENABLEMODELESSSB = 9,
	SLOT_BROWSEOBJECT = 11,
	SLOT_GETCONTROLWINDOW = 13,
	SLOT_SENDCONTROLMSG = 14,
	SLOT_ONVIEWWINDOWACTIVE = 16,
	SLOT_SETTOOLBARITEMS = 17
};

static void **vtable(PTR psb)
{
	return psb ? *(void ***)psb : NULL;
}

int32_t SendControlMsg(PTR psb, uint32_t id, uint32_t msg, PTR wParam, PTR lParam, PTR *pret)
{
	if (!psb) return E_POINTER;
	return ((HRESULT (*)(PTR, uint32_t, uint32_t, PTR, PTR, PTR *))vtable(psb)[SLOT_SENDCONTROLMSG])(psb, id, msg, wParam, lParam, pret);
}

int32_t EnableModelessSB(PTR psb, int32_t enable)
{
	if (!psb) return E_POINTER;
	return ((HRESULT (*)(PTR, int32_t))vtable(psb)[SLOT_ENABLEMODELESSSB])(psb, enable);
}

int64_t InsertMenusSB(PTR psb, PTR hmenuShared, PTR menuWidths)
{
	if (!psb) return E_POINTER;
	return ((HRESULT (*)(PTR, PTR, PTR))vtable(psb)[SLOT_INSERTMENUSSB])(psb, hmenuShared, menuWidths);
}

int64_t OnViewWindowActive(PTR psb, PTR view)
{
	if (!psb) return E_POINTER;
	return ((HRESULT (*)(PTR, PTR))vtable(psb)[SLOT_ONVIEWWINDOWACTIVE])(psb, view);
}

int64_t SetMenuSB(PTR psb, PTR hmenuShared, int32_t holemenuReserved, PTR hwndActiveObject)
{
	if (!psb) return E_POINTER;
	return ((HRESULT (*)(PTR, PTR, PTR, PTR))vtable(psb)[SLOT_SETMENUSB])(psb, hmenuShared, (PTR)(intptr_t)holemenuReserved, hwndActiveObject);
}

int64_t RemoveMenusSB(PTR psb, PTR hmenuShared)
{
	if (!psb) return E_POINTER;
	return ((HRESULT (*)(PTR, PTR))vtable(psb)[SLOT_REMOVEMENUSSB])(psb, hmenuShared);
}

int64_t BrowseObject(PTR psb, PTR pidl, uint32_t flags)
{
	if (!psb) return E_POINTER;
	return ((HRESULT (*)(PTR, PTR, uint32_t))vtable(psb)[SLOT_BROWSEOBJECT])(psb, pidl, flags);
}

int32_t SetToolbarItems(PTR psb, PTR buttons, uint32_t count, uint32_t flags)
{
	if (!psb) return E_POINTER;
	return ((HRESULT (*)(PTR, PTR, uint32_t, uint32_t))vtable(psb)[SLOT_SETTOOLBARITEMS])(psb, buttons, count, flags);
}

int64_t GetControlWindow(PTR psb, uint32_t id, PTR *phwnd)
{
	if (!psb) { if (phwnd) *phwnd = NULL; return E_POINTER; }
	return ((HRESULT (*)(PTR, uint32_t, PTR *))vtable(psb)[SLOT_GETCONTROLWINDOW])(psb, id, phwnd);
}

/* Hands a created page to the sheet through the host's add-page callback
 * (BOOL CALLBACK AddPropSheetPageProc(HPROPSHEETPAGE, LPARAM)). */
int32_t AddPropertySheetPage(PTR lpfnAddPage, PTR hProp, PTR lParam)
{
	if (!lpfnAddPage) return 0;
	return ((int32_t (*)(PTR, PTR))lpfnAddPage)(hProp, lParam);
}

/* No shell clipboard: no preferred drop effect (DROPEFFECT_NONE). */
int32_t GetClipboardPreferredDropEffect(void)
{
	return 0;
}

/* No shell data object can be made here (019 declares it but does not call it). */
PTR GetDataObject(const uint16_t *documentDrop, const uint16_t *shellIDList)
{
	return NULL;
}
