/*
 * Gives names to Win32 common-control and menu constants, plus the layouts of the matching
 * notification records, for interop code. Each message enum counts upward from its FIRST base.
 * Each notification enum counts downward from its FIRST base, and a received NMHDR.code is
 * compared with those values. The style, flag and mask enums are bit sets that are combined with
 * OR. Some of them also hold field values or sentinels that are compared whole and are not tested
 * bit by bit.
 */
namespace LansaRel.Win32.User {
    public enum LVM {
        /// <summary>
        /// Every list-view message is an offset from this base, so SETBKCOLOR is 0x1000 + 1 =
        /// 0x1001 and EDITLABELW is 0x1000 + 118 = 0x1076.
        /// </summary>
        FIRST = 0x1000,
        SETBKCOLOR = FIRST + 1,
        GETIMAGELIST = FIRST + 2,
        GETITEMCOUNT = FIRST + 4,
        INSERTITEMA = FIRST + 7,
        DELETEITEM = FIRST + 8,
        SETIMAGELIST = FIRST + 3,
        SETCALLBACKMASK = FIRST + 11,
        GETNEXTITEM = FIRST + 12,
        GETITEMRECT = FIRST + 14,
        GETSTRINGWIDTHA = FIRST + 17,
        HITTEST = FIRST + 18,
        ENSUREVISIBLE = FIRST + 19,
        REDRAWITEMS = FIRST + 21,
        EDITLABELA = FIRST + 23,
        GETEDITCONTROL = FIRST + 24,
        GETCOLUMNA = FIRST + 25,
        SETCOLUMNA = FIRST + 26,
        INSERTCOLUMNA = FIRST + 27,
        DELETECOLUMN = FIRST + 28,
        GETHEADER = FIRST + 31,
        UPDATE = FIRST + 42,
        SETITEMSTATE = FIRST + 43,
        GETITEMSTATE = FIRST + 44,
        SETITEMCOUNT = FIRST + 47,
        SORTITEMS = FIRST + 48,
        GETSELECTEDCOUNT = FIRST + 50,
        SETEXTENDEDLISTVIEWSTYLE = FIRST + 54,
        GETEXTENDEDLISTVIEWSTYLE = FIRST + 55,
        GETSUBITEMRECT = FIRST + 56,
        SUBITEMHITTEST = FIRST + 57,
        SETCOLUMNORDERARRAY = FIRST + 58,
        GETCOLUMNORDERARRAY = FIRST + 59,
        /// <summary>
        /// The W members carry UTF-16 text and have numbers of their own: INSERTITEMW is 0x1000 +
        /// 77 = 0x104D, while INSERTITEMA is 0x1007. The text in the struct passed with the message
        /// must use the encoding that the chosen message expects.
        /// </summary>
        INSERTITEMW = FIRST + 77,
        SORTITEMSEX = FIRST + 81,
        GETSTRINGWIDTHW = FIRST + 87,
        GETCOLUMNW = FIRST + 95,
        SETCOLUMNW = FIRST + 96,
        INSERTCOLUMNW = FIRST + 97,
        GETITEMTEXTW = FIRST + 115,
        SETITEMTEXTW = FIRST + 116,
        EDITLABELW = FIRST + 118
    }

    public enum LVN {
        /// <summary>
        /// Codes count downward from this negative base, so ITEMCHANGED is -100 - 1 = -101 and
        /// GETDISPINFOW is -177.
        /// </summary>
        FIRST = -100,
        ITEMCHANGED = FIRST - 1,
        BEGINLABELEDITA = FIRST - 5,
        ENDLABELEDITA = FIRST - 6,
        COLUMNCLICK = FIRST - 8,
        BEGINDRAG = FIRST - 9,
        BEGINRDRAG = FIRST - 11,
        ODCACHEHINT = FIRST - 13,
        ITEMACTIVATE = FIRST - 14,
        ODSTATECHANGED = FIRST - 15,
        HOTTRACK = FIRST - 21,
        CREATEDRAGIMAGE = FIRST + 33,
        GETDISPINFOA = FIRST - 50,
        ODFINDITEMA = FIRST - 52,
        MARQUEEBEGIN = FIRST - 56,
        GETINFOTIPA = FIRST - 57,
        GETINFOTIPW = FIRST - 58,
        BEGINLABELEDITW = FIRST - 75,
        ENDLABELEDITW = FIRST - 76,
        GETDISPINFOW = FIRST - 77,
        ODFINDITEMW = FIRST - 79
    }

    public enum LVS {
        /// <summary>
        /// The view is a two-bit field, not a flag. Read it as style &amp; TYPEMASK and compare the
        /// result with ICON, REPORT, SMALLICON or LIST; for example, 0x0201 &amp; 0x0003 = 1 gives
        /// REPORT. Because ICON is zero, it cannot be detected with a bit test.
        /// </summary>
        ICON = 0x0000,
        REPORT = 0x0001,
        SMALLICON = 0x0002,
        LIST = 0x0003,
        TYPEMASK = 0x0003,
        SINGLESEL = 0x0004,
        SHOWSELALWAYS = 0x0008,
        SORTASCENDING = 0x0010,
        SORTDESCENDING = 0x0020,
        SHAREIMAGELISTS = 0x0040,
        NOLABELWRAP = 0x0080,
        AUTOARRANGE = 0x0100,
        EDITLABELS = 0x0200,
        OWNERDATA = 0x1000,
        NOSCROLL = 0x2000,
        TYPESTYLEMASK = 0xfc00,
        /// <summary>
        /// ALIGNTOP is zero, so it means that the ALIGNMASK bits are clear and cannot be tested as
        /// a bit.
        /// </summary>
        ALIGNTOP = 0x0000,
        ALIGNLEFT = 0x0800,
        ALIGNMASK = 0x0c00,
        OWNERDRAWFIXED = 0x0400,
        NOCOLUMNHEADER = 0x4000,
        NOSORTHEADER = 0x8000
    }

    public enum LVSIL {
        /// <summary>
        /// These are slot indexes that pick an image list, not bits to combine.
        /// </summary>
        NORMAL = 0,
        SMALL = 1,
        STATE = 2
    }

    public enum LVS_EX {
        /// <summary>
        /// Extended styles form a bit space separate from LVS and are applied through
        /// SETEXTENDEDLISTVIEWSTYLE, not through the window style.
        /// </summary>
        GRIDLINES = 0x00000001,
        SUBITEMIMAGES = 0x00000002,
        CHECKBOXES = 0x00000004,
        TRACKSELECT = 0x00000008,
        HEADERDRAGDROP = 0x00000010,
        FULLROWSELECT = 0x00000020,
        ONECLICKACTIVATE = 0x00000040,
        TWOCLICKACTIVATE = 0x00000080,
        FLATSB = 0x00000100,
        REGIONAL = 0x00000200,
        INFOTIP = 0x00000400,
        UNDERLINEHOT = 0x00000800,
        UNDERLINECOLD = 0x00001000,
        MULTIWORKAREAS = 0x00002000,
        LABELTIP = 0x00004000,
        BORDERSELECT = 0x00008000,
        DOUBLEBUFFER = 0x00010000,
        HIDELABELS = 0x00020000,
        SINGLEROW = 0x00040000,
        SNAPTOGRID = 0x00080000,
        SIMPLESELECT = 0x00100000
    }

    public enum MF : uint {
        /// <summary>
        /// Many names share a value, and the call that receives the value decides which meaning
        /// applies. INSERT, BYCOMMAND, ENABLED, UNCHECKED, STRING and UNHILITE are all zero.
        /// CHANGE/HILITE (0x80), APPEND/OWNERDRAW (0x100), DELETE/USECHECKBITMAPS (0x200),
        /// REMOVE/DEFAULT (0x1000) and HELP/RIGHTJUSTIFY (0x4000) each collide, so ToString may
        /// print either name.
        /// </summary>
        INSERT = 0x00000000,
        CHANGE = 0x00000080,
        APPEND = 0x00000100,
        DELETE = 0x00000200,
        REMOVE = 0x00001000,
        BYCOMMAND = 0x00000000,
        BYPOSITION = 0x00000400,
        SEPARATOR = 0x00000800,
        ENABLED = 0x00000000,
        GRAYED = 0x00000001,
        DISABLED = 0x00000002,
        UNCHECKED = 0x00000000,
        CHECKED = 0x00000008,
        USECHECKBITMAPS = 0x00000200,
        STRING = 0x00000000,
        BITMAP = 0x00000004,
        OWNERDRAW = 0x00000100,
        POPUP = 0x00000010,
        MENUBARBREAK = 0x00000020,
        MENUBREAK = 0x00000040,
        UNHILITE = 0x00000000,
        HILITE = 0x00000080,
        DEFAULT = 0x00001000,
        SYSMENU = 0x00002000,
        HELP = 0x00004000,
        RIGHTJUSTIFY = 0x00004000,
        MOUSESELECT = 0x00008000,
        FORPOPUP = 0x00010000,
        /// <summary>
        /// Members with the MF_ prefix are aliases that carry the same values as the short names.
        /// </summary>
        MF_GRAYED = GRAYED,
        MF_CHECKED = CHECKED,
        MF_SEPARATOR = SEPARATOR,
        MF_OWNERDRAW = OWNERDRAW,
        MF_DEFAULT = 0x00001000
    }

    public enum MIIM : uint {
        /// <summary>
        /// These bits mark which fields of a menu-item info record hold valid data; the fMask_
        /// members are aliases.
        /// </summary>
        STATE = 0x00000001,
        ID = 0x00000002,
        SUBMENU = 0x00000004,
        CHECKMARKS = 0x00000008,
        TYPE = 0x00000010,
        DATA = 0x00000020,
        STRING = 0x00000040,
        BITMAP = 0x00000080,
        FTYPE = 0x00000100,
        fMask_State = STATE,
        fMask_ID = ID,
        fMask_Type = TYPE
    }

    public enum MK {
        LBUTTON = 0x0001,
        RBUTTON = 0x0002,
        SHIFT = 0x0004,
        CONTROL = 0x0008,
        MBUTTON = 0x0010
    }

    public enum NM {
        /// <summary>
        /// FIRST evaluates to 0, so CLICK is -2 and CUSTOMDRAW is -12; the members are not declared
        /// in numeric order.
        /// </summary>
        FIRST = (0 - 0),
        CLICK = FIRST - 2,
        RCLICK = FIRST - 5,
        SETFOCUS = FIRST - 7,
        KILLFOCUS = FIRST - 8,
        HOVER = FIRST - 13,
        CUSTOMDRAW = FIRST - 12
    }

    /// <summary>
    /// This header starts every notification payload. The nint fields keep the layout correct in
    /// both 32- and 64-bit processes.
    /// </summary>
    public struct NMHDR {
        public nint hwndFrom;
        public nint idFrom;
        public int code;
    }

    public struct NMLVDISPINFO {
        /// <summary>
        /// Because hdr comes first, the same pointer can be read as NMHDR to check code before the
        /// whole record is read.
        /// </summary>
        public NMHDR hdr;
        public LVITEM item;
    }

    public struct NMLVFINDITEM {
        public NMHDR hdr;
        public int iStart;
        public LVFINDINFO lvfi;
    }

    public enum ODA {
        DRAWENTIRE = 0x0001,
        SELECT = 0x0002
    }

    public enum ODS {
        SELECTED = 0x0001,
        GRAYED = 0x0002
    }

    public enum ODT {
        Menu = 1,
    }

    public enum SCB {
        HORZ = 0,
        VERT = 1,
        CTL = 2
    }


    public enum TPM : uint {
        BOTTOMALIGN = 0x0020,
        CENTERALIGN = 0x0004,
        TOPALIGN = 0x0000,
        RETURNCMD = 0x0100,
        RIGHTBUTTON = 0x0002,
        HORIZONTAL = 0x0000,
        HORNEGANIMATION = 0x0800,
        HORPOSANIMATION = 0x0400,
        LEFTALIGN = 0x0000,
        LEFTBUTTON = 0x0000,
        NOANIMATION = 0x4000,
        NONOTIFY = 0x0080,
        RECURSE = 0x0001,
        RIGHTALIGN = 0x0008,
        VCENTERALIGN = 0x0010,
        VERNEGANIMATION = 0x2000,
        VERPOSANIMATION = 0x1000,
        VERTICAL = 0x0040
    }

    public enum TVIF {
        NONE = 0,
        TEXT = 0x0001,
        IMAGE = 0x0002,
        PARAM = 0x0004,
        STATE = 0x0008,
        HANDLE = 0x0010,
        SELECTEDIMAGE = 0x0020,
        CHILDREN = 0x0040,
        INTEGRAL = 0x0080,
        /// <summary>
        /// The negative members are sentinels stored in TVITEM fields such as cChildren, pszText or
        /// iImage, not mask bits. I_CHILDRENCALLBACK, LPSTR_TEXTCALLBACK and I_IMAGECALLBACK are
        /// all -1.
        /// </summary>
        I_CHILDRENCALLBACK = (-1),
        LPSTR_TEXTCALLBACK = -1, //((LPTSTR)-1L)
        I_IMAGECALLBACK = (-1),
        I_IMAGENONE = (-2),
    }

    public struct TVITEM {
        /// <summary>
        /// mask takes TVIF bits that name the valid fields. pszText is a raw pointer to a
        /// caller-owned buffer whose length in characters is cchTextMax.
        /// </summary>
        public int mask;
        public nint hItem;
        public int state;
        public int stateMask;
        public nint pszText;
        public int cchTextMax;
        public int iImage;
        public int iSelectedImage;
        public int cChildren;
        public nint lParam;
    }

    public enum TVM {
        /// <summary>
        /// The tree-view messages start at their own base, so GETITEMW is 0x1100 + 62 = 0x113E.
        /// </summary>
        FIRST = 0x1100,
        GETITEMRECT = (FIRST + 4),
        SETIMAGELIST = (FIRST + 9),
        HITTEST = (FIRST + 17),
        SORTCHILDRENCB = (FIRST + 21),
        GETITEMW = (FIRST + 62),
        SETITEMW = (FIRST + 63),
        INSERTITEMW = (FIRST + 50),
        TVM_SETIMAGELIST = SETIMAGELIST,
        TVM_SETITEM = SETITEMW
    }

    public enum TVSIL {
        NORMAL = 0,
        STATE = 2
    }

    public enum WS_EX {
        /// <summary>
        /// These are extended window-style bits; WS_EX_CONTROLPARENT is an alias for CONTROLPARENT,
        /// 0x00010000.
        /// </summary>
        DLGMODALFRAME = 0x00000001,
        NOPARENTNOTIFY = 0x00000004,
        TOPMOST = 0x00000008,
        TOOLWINDOW = 0x00000080,
        WINDOWEDGE = 0x00000100,
        CLIENTEDGE = 0x00000200,
        CONTROLPARENT = 0x00010000,
        NOACTIVATE = 0x08000000,
        WS_EX_CONTROLPARENT = CONTROLPARENT
    }
}
