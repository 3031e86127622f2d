/*
 * Builds, reads and walks Windows shell item ID lists in unmanaged memory. Each item begins with a
 * 16-bit byte count that includes itself, and the list ends with a zero count. GetSize,
 * GetNextItem and GetLastItem move through a list by adding each item's count to a pointer. Copy,
 * GetFirstItem, Concatinate, GetParentID and the Create methods allocate new lists with
 * AllocCoTaskMem, and the caller later frees them with Delete. GetPIDLData and CreateItemPidl
 * share one item layout: a marker byte, 30 bytes of document and folder fields, then a UTF-16
 * name, which GetFullPath joins into a backslash path.
 */
using System;
using System.Runtime.InteropServices;

namespace LansaRel.Explorer

{


    public class PIDLManager
    {
        //= Constructor
        public PIDLManager()
        {
        }


        /// <summary>
        /// Marker byte written at offset 2 of each item this class creates; GetPIDLData returns
        /// null for an item whose byte there differs.
        /// </summary>
        private static byte FSPidlID		= (byte)150;
        /// <summary>
        /// Bytes of fixed fields from offset 3 through 32, so the name starts at offset 3 + 30 =
        /// 33.
        /// </summary>
        private static int DataPartLen		= 30;	
	    


        //===============================================================
        //==               [ Functions ]
        //===============================================================
        public static short GetSize(IntPtr pidl)
        {
            // Sums each item's count until the zero terminator, then adds the terminator's 2
            // bytes; items of 10 and 40 bytes give 10 + 40 + 2 = 52. The total is a short, so a
            // list must stay under 32768 bytes.
            short cb = 0;
            short pidlSize = 0;

            IntPtr pTempPidl = pidl;

            if (pTempPidl != IntPtr.Zero)
            {
                do
                {
                    cb = Marshal.ReadInt16(pTempPidl);
                    pidlSize += cb;
                    pTempPidl = (IntPtr) ((long)pTempPidl + cb);
                } while (cb != 0);

                pidlSize += 2;	// IDLIST 의 NULL pointer 가 2bytes 있슴.
            }

            return pidlSize;
        }

        //= Get pidl item size
        //return:
        //   [it's size] upon success
        //  [0]  If no has item, return 0
        ///////////////////////////////////////////
        public static short GetItemSize(IntPtr pidl)
        {
            short pidlSize = 0;

            if (pidl != IntPtr.Zero)
            {
                // Returns only the first item's count, which includes its own 2-byte field; a list
                // holding only the terminator gives 0.
                pidlSize = Marshal.ReadInt16(pidl);
            }

            return pidlSize;
        }

        //= Get first item pidl
        //return:
        //   [pointer of ITEMIDLIST] upon success
        //              (This size include Terminator)
        //   IntPtr.Zero [NULL] If no has firstpidl, return IntPtr.Zero
        ////////////////////////////////////////////////
        public static IntPtr GetFirstItem(IntPtr pidl)
        {
            IntPtr retPidl = IntPtr.Zero;

            if (pidl != IntPtr.Zero)
            {
                // Adds room for a new terminator: a 40-byte item becomes a 42-byte single-item
                // list whose last two bytes are zeroed on the next lines.
                int pidItemSize = GetItemSize (pidl) + 2;

                byte [] bTmp = new byte[pidItemSize];

                Marshal.Copy(pidl, bTmp, 0, pidItemSize - 2);
                bTmp[pidItemSize - 1] = bTmp[pidItemSize - 2] = 0;

                // The caller owns this block and releases it with Delete.
                retPidl = Marshal.AllocCoTaskMem(pidItemSize);
                Marshal.Copy(bTmp, 0, retPidl, pidItemSize);
            }

            return retPidl;
        }

        //= Get next item pidl
        //return:
        //   [pointer of ITEMIDLIST] upon success
        //      (This size include Terminator)
        //   IntPtr.Zero [NULL] If no has next item
        /////////////////////////////////////////////
        public static IntPtr GetNextItem(IntPtr pidl)
        {
            IntPtr retPidl = IntPtr.Zero;

            if (pidl != IntPtr.Zero)
            {
                // The result is a pointer into the same buffer rather than a copy, so it must not
                // be passed to Delete.
                short wholePidlSize = GetSize(pidl);
                short firstItemSize = Marshal.ReadInt16(pidl);

                //pidl size >= 2;    
                if (wholePidlSize - firstItemSize > 2)
                {
                    // With items of 10 and 40 bytes, 52 - 10 = 42 > 2 and the pointer moves 10
                    // bytes; on the last item 42 - 40 = 2, so IntPtr.Zero is returned.
                    retPidl = (IntPtr) ((long)pidl + firstItemSize);
                }
            }

            return retPidl;
        }

        //= Concatinate another pidl
        //   [pidl1] can be IntPtr.Zero.
        //return:
        //   [pointer of ITEMIDLIST] upon success
        //      If pid1 == IntPtr.Zero and pidl2 == IntPtr.Zero, return IntPtr.Zero
        /////////////////////////////////////////////////////////
        public static IntPtr Concatinate(IntPtr pidl1, IntPtr pidl2)
        {
            IntPtr retPidl = IntPtr.Zero;
            byte[] bTmp;

            // When only one side is IntPtr.Zero the result is still a fresh copy of the other, so
            // the caller frees the result in every non-zero case.
            if (pidl1 == IntPtr.Zero && pidl2 == IntPtr.Zero)
            {
                return retPidl;
            }
            else if (pidl1 == IntPtr.Zero)
            {
                retPidl = Copy(pidl2);
                return retPidl;
            }
            else if (pidl2 == IntPtr.Zero)
            {
                retPidl = Copy(pidl1);
                return retPidl;
            }
                        
            short pidlSize1;
            short pidlSize2;

            // pidlSize1 == Exclueds NULL Terminator[2byte]
            pidlSize1 = GetSize(pidl1);
            // Dropping pidl1's terminator lets pidl2's items follow directly, and pidl2's own
            // terminator ends the result: lists of 52 and 42 bytes give 50 + 42 = 92 bytes.
            pidlSize1 -= 2;

            pidlSize2 = GetSize(pidl2);

            retPidl = Marshal.AllocCoTaskMem(pidlSize1 + pidlSize2);

            bTmp = new byte[pidlSize1 + pidlSize2];

            Marshal.Copy(pidl1, bTmp, 0, pidlSize1);
            Marshal.Copy(pidl2, bTmp, pidlSize1, pidlSize2);

            Marshal.Copy(bTmp, 0, retPidl, pidlSize1 + pidlSize2);

            return retPidl;
        }

        //= Get last item pidl
        //return:
        //   [pointer of last item] upon success
        //   [pidl] itself If no has next item
        //////////////////////////////////////////////////
        public static IntPtr GetLastItem(IntPtr pidl)
        {
            // Returns an interior pointer; for a single-item list this is pidl itself, and for
            // IntPtr.Zero it is IntPtr.Zero.
            IntPtr lastItemPidl = pidl;

            IntPtr nextItemPidl = GetNextItem(pidl);
            while (nextItemPidl != IntPtr.Zero)
            {
                lastItemPidl = nextItemPidl;
                nextItemPidl = GetNextItem(nextItemPidl);
            }

            return lastItemPidl;
        }

        //= Copy specified pidl and get starting pointer
        //Return value:
        //  upon success, Return pointer
        //  If pidlSource is NULL, Return NULL
        ////////////////////////////////////////////////
        public static IntPtr Copy(IntPtr pidlSource)
        {
            IntPtr pidlRet = IntPtr.Zero;
            short cb;

            if (pidlSource != IntPtr.Zero)
            {
                // Copies the whole list including the terminator, through a managed buffer, into a
                // caller-owned block.
                cb = GetSize(pidlSource);

                byte[] destArray = new byte[cb];
                
                pidlRet = Marshal.AllocCoTaskMem(cb);

                Marshal.Copy(pidlSource, destArray, 0, cb);
                Marshal.Copy(destArray, 0, pidlRet, cb);
            }

            return pidlRet;
        }

        //= Free memory of pidl
        ////////////////////////////////////////////
        public static void Delete(IntPtr pidl)
        {
            // Pass only blocks allocated by this class's copy and create methods, not interior
            // pointers from GetNextItem or GetLastItem.
            Marshal.FreeCoTaskMem(pidl);
        }

        //= Get user data that present pidl include
        //RETURN:
        //  [User data] If success
        //   null If failed
        ///////////////////////////////////////////////
        public static PIDLDATA GetPIDLData(IntPtr pidl)
        {
            PIDLDATA ret = null;

            if (pidl != IntPtr.Zero)
            {
                // Pointer arithmetic goes through Int64 here and in the other methods, so
                // it holds for 64-bit addresses.
                long ptr = pidl.ToInt64();

                // Reads only the item at pidl, so callers pass a pointer positioned at the item
                // they want, such as one from GetNextItem.
                short size = Marshal.ReadInt16(pidl);

		        if (size > DataPartLen)
		        {
				    // Items without the marker byte yield null.
				    if (Marshal.ReadByte(new IntPtr(ptr + 2))== FSPidlID)
				    {
                        ret = new PIDLDATA();

                        // parse user data
					    ret.IsFolder         = (Marshal.ReadByte(new IntPtr(ptr + 3))==0 ? false : true);
					    ret.FolderFlag       = Marshal.ReadInt32(new IntPtr(ptr + 4));
                        ret.IsUnClassified   = (Marshal.ReadByte(new IntPtr(ptr + 8))==0 ? false : true);
					    ret.DocId            = Marshal.ReadInt32(new IntPtr(ptr + 9));
					    ret.DocSize          = Marshal.ReadInt64(new IntPtr(ptr + 13));
					    ret.DocStatus        = Marshal.ReadInt32(new IntPtr(ptr + 21));
					    ret.DocVersionCount  = Marshal.ReadInt32(new IntPtr(ptr + 25));
					    ret.PeerIdx          = Marshal.ReadInt32(new IntPtr(ptr + 29));
					    // Name length in chars is (size - 33) / 2; an item with a two-char name
					    // has size 37 and gives (37 - 33) / 2 = 2.
					    ret.Name             = Marshal.PtrToStringUni(new IntPtr(ptr + 33), (size - (3 + DataPartLen)) / 2);
				    }
                }
            }

            return ret;
        }


        //= Create PIDL with user data
        //[Output]:
        //      [new pidl] upon success
        ////////////////////////////////////////////////////////
        public static IntPtr CreateFolderPidl(FolderInfo fInfo)
        {
            // Maps FolderInfo's Name, Flag and PeerIdx into the record; other fields take whatever
            // this PIDLDATA constructor sets.
            PIDLDATA pidlData = new PIDLDATA(fInfo.Name, fInfo.Flag, fInfo.PeerIdx);

            return CreateItemPidl(pidlData);
        }
        public static IntPtr CreateFolderPidl(string name, int flag, int peerIdx)
        {
            PIDLDATA pidlData = new PIDLDATA(name, flag, peerIdx);

            return CreateItemPidl(pidlData);
        }

        public static IntPtr CreateItemPidl(string name, int docId, long docSize, int docStatus, int docVersionCount, int peerIdx)
        {
            return CreateItemPidl(name, docId, docSize, docStatus, docVersionCount, peerIdx, false);
        }

        public static IntPtr CreateItemPidl(string name, int docId, long docSize, int docStatus, int docVersionCount,
            int peerIdx, bool isUnClassifed)
        {
            PIDLDATA pidlData = new PIDLDATA(name, docId, docSize, docStatus, docVersionCount, peerIdx, isUnClassifed);
            
            return CreateItemPidl(pidlData);
        }

        public static IntPtr CreateItemPidl(int docId, int peerIdx)
        {
            // Builds an item with an empty name, so its count is 33 bytes, with DocSize and
            // DocStatus set to -1 and DocVersionCount 0.
            return CreateItemPidl("", docId, -1L, -1, 0, peerIdx);
        }

        public static IntPtr CreateItemPidl(PIDLDATA data)
        {
            // Allocates the 33-byte header, two bytes per name char and a 2-byte terminator; a
            // two-char name needs 33 + 4 + 2 = 39 bytes. data.Name must be non-null because its
            // Length is read here.
            IntPtr retPidl = Marshal.AllocCoTaskMem(3 + DataPartLen + data.Name.Length * 2 + 2);
            long pPidl = retPidl.ToInt64();

            // The stored count excludes the terminator, matching what GetSize and GetPIDLData
            // expect.
            Marshal.WriteInt16(retPidl, (short)(3 + DataPartLen + data.Name.Length * 2));
            Marshal.WriteByte(new IntPtr(pPidl + 2), FSPidlID);
            Marshal.WriteByte(new IntPtr(pPidl + 3), data.IsFolder ? (byte)1 : (byte)0);
            Marshal.WriteInt32(new IntPtr(pPidl + 4), data.FolderFlag);
            Marshal.WriteByte(new IntPtr(pPidl + 8), data.IsUnClassified ? (byte)1 : (byte)0);
            Marshal.WriteInt32(new IntPtr(pPidl + 9), data.DocId);
            Marshal.WriteInt64(new IntPtr(pPidl + 13), data.DocSize);
            Marshal.WriteInt32(new IntPtr(pPidl + 21), data.DocStatus);
            Marshal.WriteInt32(new IntPtr(pPidl + 25), data.DocVersionCount);
            Marshal.WriteInt32(new IntPtr(pPidl + 29), data.PeerIdx);
            if (data.Name != null)
            {
                Marshal.Copy(data.Name.ToCharArray(), 0, new IntPtr(pPidl + 33), data.Name.Length);
            }
            // Terminates the single-item list right after the name.
            Marshal.WriteInt16(new IntPtr(pPidl + 3 + DataPartLen + data.Name.Length * 2), (short)0);

            return retPidl;
        }

        public static string GetFullPath(IntPtr pidl, bool replaceSpecChar)
        {
            // Starts from the second item, so the first item's name never appears in the path.
            IntPtr nextPidl = GetNextItem(pidl);
            string fullPath = "";

            while (nextPidl != IntPtr.Zero)
            {
                if (replaceSpecChar)
                {
                    // Turning backslashes inside a name into U+0001 keeps them from being read as
                    // separators; each item after the first must carry the marker, since
                    // GetPIDLData returns null otherwise.
                    fullPath += GetPIDLData(nextPidl).Name.Replace('\\', '\u0001');
                }
                else
                {
                    fullPath += GetPIDLData(nextPidl).Name;
                }
                nextPidl = GetNextItem(nextPidl);
                // Adds a separator only when another item follows, so items named root, A and B
                // give "A\B".
                if (nextPidl != IntPtr.Zero)
                {
                    fullPath += '\\';
                }
            }

            return fullPath;
        }

        public static string GetFullPath(IntPtr pidl)
        {
            return GetFullPath(pidl, false);
        }

        public static IntPtr GetParentID(IntPtr pidl)
        {
            IntPtr parent = IntPtr.Zero;

            if (pidl != IntPtr.Zero)
            {
                IntPtr next = pidl;

                int nextSize;
                int totalSize = 0;

                int itemSize = Marshal.ReadInt16(next);
                // Stops on the item whose successor is the terminator, so totalSize covers every
                // item except the last; for items of 10, 40 and 50 bytes it ends at 50.
                while (itemSize > 0)
                {
                    nextSize = Marshal.ReadInt16(next, GetItemSize(next));
                    if (nextSize == 0)
                    {
                        break;
                    }
                    totalSize += itemSize;
                    next = GetNextItem(next);
                    itemSize = Marshal.ReadInt16(next);
                }

                // A single-item list leaves totalSize at 0 and the method returns IntPtr.Zero.
                if (totalSize > 0)
                {
                    // Copies the kept items byte by byte and writes a zero count after them,
                    // giving a caller-owned list of totalSize + 2 bytes.
                    parent = Marshal.AllocCoTaskMem(totalSize + 2);

                    for (int i = 0; i < totalSize; i++)
                    {
                        byte b = Marshal.ReadByte(pidl, i);
                        Marshal.WriteByte(parent, i, b);
                    }

                    Marshal.WriteInt16(parent, totalSize, (short)0);
                }
            }

            return parent;
        }
    }
}
