/*
 * Wraps the Windows directory object picker COM dialog and turns the user's choice into name and
 * SID pairs. ShowDialog runs Initialize and then opens the dialog. Initialize describes two search
 * scopes with user and group filters and passes them to the picker, together with the target
 * computer and the multi-select option. When a data object comes back, ProcessSelectedObjects
 * reads its selection list, takes the hex SID embedded in each ADs path, converts it to string
 * form and collects ObjectInfo entries in SelectedObjects. Entries without such a path are looked
 * up by name in WellKnownSID.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LansaRel.Win32.AdvApi;
using LansaRel.Win32.Kernel;
using LansaRel.Win32.Ole;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;
namespace LansaRel.Controls
{
	/// <summary>
	/// Summary description for DirectoryObjectPicker.
	/// </summary>
    public partial class DirectoryObjectPicker
    {
        /// <summary>
        /// Keeps the last handle passed to ShowDialog; InvokeDialog itself is given the parameter,
        /// not this field.
        /// </summary>
        private IntPtr hwndParent = new IntPtr();

        /// <summary>
        /// Copied into pwzTargetComputer each time Initialize runs, so it must be set before
        /// ShowDialog; it stays null unless a caller assigns it.
        /// </summary>
        public string TargetComputer = null;
        /// <summary>
        /// One selected principal: the picker's display name and a SID in string form, either
        /// converted from the ADs path or taken from WellKnownSID.
        /// </summary>
        public struct ObjectInfo
        {
            public string Name;
            public string SID;

            public ObjectInfo(string name, string sid)
            {
                this.Name = name;
                this.SID = sid;
            }
        }

        /// <summary>
        /// Definition of WellKnown SIDs
        /// </summary>
        public class WellKnownSID
        {
            /// <summary>
            /// Maps lower-case principal names to SID strings; the static constructor fills it once
            /// and it is only read afterwards.
            /// </summary>
            private static Hashtable wellKnownIDHash;
            static WellKnownSID()
            {
                // Some keys are aliases for one SID: "system" and "local system", and "self" and
                // "principal self".
                wellKnownIDHash = new Hashtable();
                wellKnownIDHash["anonymous logon"] = "S-1-5-7";
                wellKnownIDHash["authenticated users"] = "S-1-5-11";
                wellKnownIDHash["batch"] = "S-1-5-3";
                wellKnownIDHash["creator owner"] = "S-1-3-0";
                wellKnownIDHash["creator group"] = "S-1-3-1";
                wellKnownIDHash["dialup"] = "S-1-5-1";
                wellKnownIDHash["everyone"] = "S-1-1-0";
                wellKnownIDHash["interactive"] = "S-1-5-4";
                wellKnownIDHash["local system"] = "S-1-5-18";
                wellKnownIDHash["system"] = "S-1-5-18";
                wellKnownIDHash["network"] = "S-1-5-2";
                wellKnownIDHash["self"] = "S-1-5-10";
                wellKnownIDHash["principal self"] = "S-1-5-10";
                wellKnownIDHash["service"] = "S-1-5-6";
                wellKnownIDHash["terminal server user"] = "S-1-5-13";
                wellKnownIDHash["administrators"] = "S-1-5-32-544";
                wellKnownIDHash["power users"] = "S-1-5-32-547";
                wellKnownIDHash["backup operators"] = "S-1-5-32-551";
                wellKnownIDHash["users"] = "S-1-5-32-545";
            }

            /// <summary>
            /// The lookup ignores letter case because the name is lower-cased first and every
            /// stored key is lower case. An unknown name returns an empty string, which
            /// ProcessSelectedObjects treats as no match. A null name throws NullReferenceException
            /// from ToLower.
            /// </summary>
            public static string GetWellKnownSID(string wellKnownName)
            {
                if (!wellKnownIDHash.Contains(wellKnownName.ToLower()))
                    return "";
                return wellKnownIDHash[wellKnownName.ToLower()].ToString();
            }
        }

        /// Constants used in the DSOP_SCOPE_INIT_INFO structure

        // DSOP_SCOPE_INIT_INFO.flType                   
        enum DSOP_SCOPE_TYPE : uint
        {
            /// <summary>
            /// Each value is a single bit, so scope types are combined with | into flType, as the
            /// second scope in Initialize does.
            /// </summary>
            TARGET_COMPUTER = 0x00000001,
            UPLEVEL_JOINED_DOMAIN = 0x00000002,
            DOWNLEVEL_JOINED_DOMAIN = 0x00000004,
            ENTERPRISE_DOMAIN = 0x00000008,
            GLOBAL_CATALOG = 0x00000010,
            EXTERNAL_UPLEVEL_DOMAIN = 0x00000020,
            EXTERNAL_DOWNLEVEL_DOMAIN = 0x00000040,
            WORKGROUP = 0x00000080,
            USER_ENTERED_UPLEVEL_SCOPE = 0x00000100,
            USER_ENTERED_DOWNLEVEL_SCOPE = 0x00000200,
        }

        // DSOP_SCOPE_INIT_INFO.flScope
        enum DSOP_SCOPE_FLAG : uint
        {
            /// <summary>
            /// STARTING_SCOPE marks the scope the dialog opens in, and Initialize sets it on the
            /// first scope only. WANT_SID_PATH makes ADs paths carry the SID form that
            /// ProcessSelectedObjects parses.
            /// </summary>
            STARTING_SCOPE = 0x00000001,
            WANT_PROVIDER_WINNT = 0x00000002,
            WANT_PROVIDER_LDAP = 0x00000004,
            WANT_PROVIDER_GC = 0x00000008,
            WANT_SID_PATH = 0x00000010,
            WANT_DOWNLEVEL_BUILTIN_PATH = 0x00000020,
            DEFAULT_FILTER_USERS = 0x00000040,
            DEFAULT_FILTER_GROUPS = 0x00000080,
            DEFAULT_FILTER_COMPUTERS = 0x00000100,
            DEFAULT_FILTER_CONTACTS = 0x00000200,
        }

        //DSOP_FILTER_FLAGS.Uplevel.flBothModes
        enum DSOP_FILTER : uint
        {
            /// <summary>
            /// These bits go into flBothModes, so the same uplevel filter applies in both mixed and
            /// native modes.
            /// </summary>
            INCLUDE_ADVANCED_VIEW = 0x00000001,
            USERS = 0x00000002,
            BUILTIN_GROUPS = 0x00000004,
            WELL_KNOWN_PRINCIPALS = 0x00000008,
            UNIVERSAL_GROUPS_DL = 0x00000010,
            UNIVERSAL_GROUPS_SE = 0x00000020,
            GLOBAL_GROUPS_DL = 0x00000040,
            GLOBAL_GROUPS_SE = 0x00000080,
            DOMAIN_LOCAL_GROUPS_DL = 0x00000100,
            DOMAIN_LOCAL_GROUPS_SE = 0x00000200,
            CONTACTS = 0x00000400,
            COMPUTERS = 0x00000800,
        }

        //DSOP_FILTER_FLAGS.flDownlevel
        enum DSOP_DOWNLEVEL_FILTER : uint
        {
            /// <summary>
            /// Every downlevel value is its own bit ORed with the high bit 0x80000000, so these
            /// constants cannot be swapped for the uplevel DSOP_FILTER bits.
            /// </summary>
            USERS = (0x80000000 | 0x00000001),
            LOCAL_GROUPS = (0x80000000 | 0x00000002),
            GLOBAL_GROUPS = (0x80000000 | 0x00000004),
            COMPUTERS = (0x80000000 | 0x00000008),
            WORLD = (0x80000000 | 0x00000010),
            AUTHENTICATED_USER = (0x80000000 | 0x00000020),
            ANONYMOUS = (0x80000000 | 0x00000040),
            BATCH = (0x80000000 | 0x00000080),
            CREATOR_OWNER = (0x80000000 | 0x00000100),
            CREATOR_GROUP = (0x80000000 | 0x00000200),
            DIALUP = (0x80000000 | 0x00000400),
            INTERACTIVE = (0x80000000 | 0x00000800),
            NETWORK = (0x80000000 | 0x00001000),
            SERVICE = (0x80000000 | 0x00002000),
            SYSTEM = (0x80000000 | 0x00004000),
            EXCLUDE_BUILTIN_GROUPS = (0x80000000 | 0x00008000),
            TERMINAL_SERVER = (0x80000000 | 0x00010000),
            ALL_WELLKNOWN_SIDS = (0x80000000 | 0x00020000),
            LOCAL_SERVICE = (0x80000000 | 0x00040000),
            NETWORK_SERVICE = (0x80000000 | 0x00080000),
            REMOTE_LOGON = (0x80000000 | 0x00100000),
        }[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSOP_FILTER_FLAGS
        {
            /// <summary>
            /// Embedded by value in DSOP_SCOPE_INIT_INFO, so field order and sizes decide the
            /// marshalled layout.
            /// </summary>
            public DSOP_UPLEVEL_FILTER_FLAGS Uplevel;
            public UInt32 flDownlevel;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSOP_UPLEVEL_FILTER_FLAGS
        {
            public UInt32 flBothModes;      //  Filter flags for both mixed and native modes
            public UInt32 flMixedModeOnly;  //  Filter flags for mixed mode only
            public UInt32 flNativeModeOnly; //  Filter flags for native mode only
        }
        enum DSOP_FLAG : uint
        {
            /// <summary>
            /// MULTISELECT equals 1, which is what Initialize writes into flOptions when
            /// multiSelect is true.
            /// </summary>
            MULTISELECT = 0x00000001,
            SKIP_TARGET_COMPUTER_DC_CHECK = 0x00000002,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSOP_SCOPE_INIT_INFO
        {
            /// <summary>
            /// Initialize fills this from Marshal.SizeOf, so it matches the marshalled size rather
            /// than the managed one.
            /// </summary>
            public UInt32 cbSize;
            public UInt32 flType;
            public UInt32 flScope;
            public DSOP_FILTER_FLAGS FilterFlags;
            /// <summary>
            /// Left null in both scopes that Initialize builds.
            /// </summary>
            public string pwzDcName;
            public string pwzADsPath;
            public IntPtr hr;
        }

        [ComImport, Guid("0c87e64e-3b7a-11d2-b9e0-00c04fd8dbf7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IDsObjectPicker
        {
            /// <summary>
            /// Methods of a COM interface are bound by position, so Initialize and InvokeDialog
            /// must keep this declaration order.
            /// </summary>
            UInt32 Initialize([In] ref DSOP_INIT_INFO pInitInfo);

            UInt32 InvokeDialog(
                [In] IntPtr hwndParent, [Out] out IntPtr ppdoSelections);
        };
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSOP_INIT_INFO
        {
            public UInt32 cbSize;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzTargetComputer;
            public UInt32 cDsScopeInfos;                // count of scope init structs
            /// <summary>
            /// Initialize points this at one CoTaskMem block that holds the scope structs back to
            /// back.
            /// </summary>
            public IntPtr aDsScopeInfos;    // ptr to an array of  scope init info structures
            public UInt32 flOptions;         // options flags
            public UInt32 cAttributesToFetch;           // count of additional attributes to fetch
            public IntPtr apwzAttributeNames;// array of attribute names to fetch
        }

        /// <summary>
        /// Defaults to allowing several selections. The value is read on each Initialize, so a
        /// change takes effect on the next ShowDialog.
        /// </summary>
        private bool multiSelect = true;
        public bool MultiSelect
        {
            get
            {
                return multiSelect;
            }
            set
            {
                multiSelect = value;
            }
        }

        /// <summary>
        /// Created once in the constructor and reused for every dialog. iObjectPicker is the same
        /// object cast to IDsObjectPicker, and all calls go through it.
        /// </summary>
        DsObjectPicker objectPicker;
        IDsObjectPicker iObjectPicker;

        /// <summary>
        /// Holds ObjectInfo values. The same list instance is cleared and refilled, so a reference
        /// obtained from SelectedObjects reflects later dialogs too.
        /// </summary>
        ArrayList selectedObjects = new ArrayList();

        public ArrayList SelectedObjects
        {
            get
            {
                return selectedObjects;
            }
        }

        /// <summary>
        /// Layout of one record in the returned selection list; Marshal.SizeOf of this type is the
        /// stride used to step through the records.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DS_SELECTION
        {
            public string pwzName;
            public string pwzADsPath;
            public string pwzClass;
            public string pwzUPN;
            public IntPtr pvarFetchedAttributes;
            public uint flScopeType;
        }

        /// <summary>
        /// Structure DS_SELECTION_LIST
        /// </summary>
        public struct DS_SELECTION_LIST
        {
            /// <summary>
            /// Number of items in aDsSelection array
            /// </summary>
            public UInt32 cItems;

            /// <summary>
            /// Number of fetched attributes
            /// </summary>
            public UInt32 cFetchedAttributes;

            /// <summary>
            /// Each DS_SELECTION relates to an item in the DSOP_SCOPE_INIT_INFO
            /// array present in DSOP_INIT_INFO
            /// </summary>
            public IntPtr aDsSelection;
        }

        public DirectoryObjectPicker()
        {
            objectPicker = new DsObjectPicker();
            // Casting the COM object queries it for IDsObjectPicker, and the cast throws
            // InvalidCastException if that interface is unsupported.
            iObjectPicker = (IDsObjectPicker)objectPicker;
        }

        /// <summary>
        /// Must run before InvokeDialog. ShowDialog calls it every time, so changes to
        /// TargetComputer and MultiSelect are picked up.
        /// </summary>
        void Initialize()
        {
            DSOP_SCOPE_INIT_INFO dsopsii0 = new DSOP_SCOPE_INIT_INFO();
            dsopsii0.cbSize = (UInt32)Marshal.SizeOf(dsopsii0);
            // First scope: the uplevel joined domain. Its uplevel filter covers users, well-known
            // principals, and global and domain-local groups.
            dsopsii0.flType = (uint)DSOP_SCOPE_TYPE.UPLEVEL_JOINED_DOMAIN;
            dsopsii0.FilterFlags.Uplevel.flBothModes =
                (uint)(DSOP_FILTER.INCLUDE_ADVANCED_VIEW |
                DSOP_FILTER.USERS |
                DSOP_FILTER.WELL_KNOWN_PRINCIPALS |
                DSOP_FILTER.GLOBAL_GROUPS_DL |
                DSOP_FILTER.GLOBAL_GROUPS_SE |
                DSOP_FILTER.DOMAIN_LOCAL_GROUPS_DL);
            dsopsii0.FilterFlags.flDownlevel = (uint)(DSOP_DOWNLEVEL_FILTER.USERS |
                DSOP_DOWNLEVEL_FILTER.LOCAL_GROUPS | DSOP_DOWNLEVEL_FILTER.GLOBAL_GROUPS |
                DSOP_DOWNLEVEL_FILTER.WORLD | DSOP_DOWNLEVEL_FILTER.AUTHENTICATED_USER |
                DSOP_DOWNLEVEL_FILTER.ANONYMOUS | DSOP_DOWNLEVEL_FILTER.BATCH |
                DSOP_DOWNLEVEL_FILTER.DIALUP | DSOP_DOWNLEVEL_FILTER.INTERACTIVE |
                DSOP_DOWNLEVEL_FILTER.NETWORK | DSOP_DOWNLEVEL_FILTER.SERVICE |
                DSOP_DOWNLEVEL_FILTER.SYSTEM | DSOP_DOWNLEVEL_FILTER.TERMINAL_SERVER);
            // STARTING_SCOPE makes the dialog open on this scope. WANT_SID_PATH makes returned
            // paths carry the object SID that ProcessSelectedObjects extracts. The DEFAULT_FILTER
            // flags preselect users and groups.
            dsopsii0.flScope = (uint)(DSOP_SCOPE_FLAG.STARTING_SCOPE |
                DSOP_SCOPE_FLAG.WANT_SID_PATH |
                DSOP_SCOPE_FLAG.DEFAULT_FILTER_USERS |
                DSOP_SCOPE_FLAG.DEFAULT_FILTER_GROUPS);

            DSOP_SCOPE_INIT_INFO dsopsii1 = new DSOP_SCOPE_INIT_INFO();
            dsopsii1.cbSize = (UInt32)Marshal.SizeOf(dsopsii1);
            // Second scope: the target computer, the downlevel joined domain and the global
            // catalog. It reuses the first scope's filters but omits STARTING_SCOPE.
            dsopsii1.flType = (uint)(DSOP_SCOPE_TYPE.TARGET_COMPUTER | DSOP_SCOPE_TYPE.DOWNLEVEL_JOINED_DOMAIN | DSOP_SCOPE_TYPE.GLOBAL_CATALOG);
            dsopsii1.FilterFlags.Uplevel.flBothModes = dsopsii0.FilterFlags.Uplevel.flBothModes;
            dsopsii1.FilterFlags.flDownlevel = dsopsii0.FilterFlags.flDownlevel;
            dsopsii1.flScope = (uint)(DSOP_SCOPE_FLAG.WANT_SID_PATH | DSOP_SCOPE_FLAG.DEFAULT_FILTER_USERS | DSOP_SCOPE_FLAG.DEFAULT_FILTER_GROUPS);

            // One unmanaged block sized for both structs; with cDsScopeInfos set to 2, the picker
            // reads them as a contiguous array.
            IntPtr buffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(dsopsii0) + Marshal.SizeOf(dsopsii1));

            Marshal.StructureToPtr(dsopsii0, buffer, false);
            // The second struct starts right after the first, at buffer plus SizeOf(dsopsii0).
            // fDeleteOld is false because the fresh block holds no earlier structure to free.
            Marshal.StructureToPtr(dsopsii1, new IntPtr(buffer.ToInt64() + Marshal.SizeOf(dsopsii0)), false);

            DSOP_INIT_INFO dsopii = new DSOP_INIT_INFO();

            dsopii.cbSize = (UInt32)Marshal.SizeOf(dsopii);
            dsopii.pwzTargetComputer = this.TargetComputer;
            dsopii.cDsScopeInfos = (UInt32)2;
            dsopii.aDsScopeInfos = buffer;
            dsopii.cAttributesToFetch = 0;
            dsopii.apwzAttributeNames = IntPtr.Zero;
            // 1 is DSOP_FLAG.MULTISELECT; 0 leaves the dialog in single selection.
            dsopii.flOptions = (UInt32)((multiSelect ? 1 : 0));

            iObjectPicker.Initialize(ref dsopii);

            // Freed once Initialize has returned; nothing later in this class reads the block.
            Marshal.FreeCoTaskMem(buffer);
        }
		
        /// <summary>
        /// Runs Initialize and then the dialog, and reads the result into SelectedObjects when the
        /// picker returns a data object. Without one the dialog was cancelled: SelectedObjects is
        /// emptied and Cancel returned.
        /// </summary>
        public DialogResult ShowDialog(IntPtr hwndParent)
        {
            this.hwndParent = hwndParent;
            IntPtr ptrData;

            Initialize();
            // ptrData receives the data object's IUnknown pointer, or stays zero when no data
            // object comes back.
            iObjectPicker.InvokeDialog(hwndParent, out ptrData);
            if (ptrData != System.IntPtr.Zero)
            {
                // Wraps the raw pointer as a runtime-callable IDataObject so that GetData can be
                // called on it.
                Win32.Shell.IDataObject pdo = (Win32.Shell.IDataObject)Marshal.GetObjectForIUnknown(ptrData);
                ProcessSelectedObjects(pdo);
                if (Marshal.IsComObject(pdo)) // the object picker stand-in hands over a managed data object
                    Marshal.ReleaseComObject(pdo);
            }
            else
                selectedObjects.Clear();
			return ptrData != System.IntPtr.Zero ? DialogResult.OK : DialogResult.Cancel;
        }

        /// <summary>
        /// Convert the HexString to ByteArray
        /// </summary>
        /// <param name="hexString">Hex String</param>
        /// <returns>Returns ByteArray</returns>
        private byte[] GetByteArray(string hexString)
        {
            // Upper-casing sends both a–f and A–F through the letter branch below.
            hexString = hexString.ToUpper();
            int strLength = hexString.Length;
            int byteValue;
            byte[] byteArray = new byte[strLength / 2];
            try
            {
                // Each pass consumes two characters, high nibble then low. When the byte is
                // stored, i already points at the second character, so i / 2 is the byte index.
                // Example: "0A1F" stores 0x0A at i=1 (index 0) and 0x1F at i=3 (index 1).
                for (int i = 0; i < strLength; i++)
                {
                    byteValue = char.IsDigit(hexString[i]) ? hexString[i] - '0' : hexString[i] - 'A' + 10;
                    byteValue *= 16;
                    i++;
                    byteValue += char.IsDigit(hexString[i]) ? hexString[i] - '0' : hexString[i] - 'A' + 10;
                    byteArray[i / 2] = (byte)(byteValue);
                }
            }
            catch { }
            // An exception inside the loop, such as reading past the end of an odd-length string,
            // is swallowed, and the array is returned as filled so far.
            return byteArray;
        }

        private void ProcessSelectedObjects(Win32.Shell.IDataObject pdo)
        {
            // Registering the same name returns the same format id on every call, so this yields
            // the format the picker stored its selection list under.
            UInt32 cfDsopDsSelectionList = Win32.User.API.RegisterClipboardFormat("CFSTR_DSOP_DS_SELECTION_LIST");
            Int32 idxPath;
            UInt32 hr = 0;
            // Set only after GetData succeeds, so ReleaseStgMedium runs only on a medium that the
            // data object actually filled.
            bool releaseStg = false;

            STGMEDIUM stgmedium = new STGMEDIUM();
            stgmedium.tymed = (uint)TYMED.TYMED_HGLOBAL;

            FORMATETC formatetc = new FORMATETC();
            formatetc.tymed = TYMED.TYMED_HGLOBAL;
            formatetc.dwAspect = DVASPECT.DVASPECT_CONTENT;
            formatetc.cfFormat = (CF)cfDsopDsSelectionList;
            formatetc.ptd = (uint)0;
            // lindex -1 asks for all of the data. The request is for HGLOBAL content in the
            // selection-list format.
            formatetc.lindex = -1;

            selectedObjects.Clear();

            // 0 is S_OK; any other result leaves SelectedObjects empty, since it was cleared
            // above.
            hr = pdo.GetData(ref formatetc, ref stgmedium);
            if (hr == 0)
            {
                releaseStg = true;
                IntPtr ptr = Win32.Kernel.API.GlobalLock(stgmedium.hGlobal);
                // The first 32 bits of the locked block are cItems, the number of DS_SELECTION
                // records that follow.
                int count = Marshal.ReadInt32(ptr);
                if (!ptr.Equals(IntPtr.Zero))
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Records start 8 bytes into the block, past the two 32-bit counts cItems
                        // and cFetchedAttributes. They follow each other inline,
                        // SizeOf(DS_SELECTION) bytes apart.
                        IntPtr pSel = new IntPtr(ptr.ToInt64() + 8 + i * Marshal.SizeOf(typeof(DS_SELECTION)));
                        DS_SELECTION ds_selection = (DS_SELECTION)Marshal.PtrToStructure(pSel, typeof(DS_SELECTION));
                        // A SID path has the hex SID after '='. A path without '=' goes to the
                        // well-known name lookup instead.
                        idxPath = ds_selection.pwzADsPath.IndexOf('=');
                        if (idxPath >= 0)
                        {
                            // Takes everything after '=' except the final character. Example: a
                            // path of length 11 with '=' at index 5 gives Substring(6, 4), the
                            // four characters between '=' and the last one.
                            string objSID = ds_selection.pwzADsPath.Substring(idxPath + 1, ds_selection.pwzADsPath.Length - idxPath - 2);
                            byte[] byteString = GetByteArray(objSID);

                            // The bytes are copied to unmanaged memory because
                            // ConvertSidToStringSid takes a pointer to a binary SID.
                            IntPtr sidPointer = Marshal.AllocCoTaskMem(byteString.Length);

                            Marshal.Copy(byteString, 0, sidPointer, byteString.Length);

                            IntPtr strSidPtr = IntPtr.Zero;
                            // On return, strSidPtr points to a string allocated with LocalAlloc.
                            // It is copied into a managed string for ObjectInfo and then released
                            // with LocalFree.
                            Win32.AdvApi.API.ConvertSidToStringSid(sidPointer, ref strSidPtr);
                            Marshal.FreeCoTaskMem(sidPointer);

                            ObjectInfo oInfo = new ObjectInfo(ds_selection.pwzName, Marshal.PtrToStringAuto(strSidPtr));
                            selectedObjects.Add(oInfo);
                            Win32.Kernel.API.LocalFree(strSidPtr);
                        }
                        else
                        {
                            // Principals without a SID path are matched by display name, and names
                            // missing from the table are left out of SelectedObjects.
                            string sid = WellKnownSID.GetWellKnownSID(ds_selection.pwzName);
                            if (sid != "")
                            {
                                ObjectInfo oInfo = new ObjectInfo(ds_selection.pwzName, sid);
                                selectedObjects.Add(oInfo);
                            }
                        }
                    }
                    // Unlocking comes after every record has been copied into managed values.
                    Win32.Kernel.API.GlobalUnlock(stgmedium.hGlobal);
                }
            }
            //  We must release the STGMEDIUM. If the following  call fails, we're hosed.
            if (releaseStg)
                Win32.Ole.API.ReleaseStgMedium(ref stgmedium);
        }
    }
}
