/*
 * Resolves Windows accounts, groups and domains for the local machine or the domain controller
 * through the Win32 network, security and directory APIs, and handles logons and mapped network
 * shares. Users and groups are returned as SID strings produced by GetGlobalID, and Enum and
 * EnumUserGroups prefix each one with the numeric actor type and a '|' separator. GetName and
 * GetUPN turn a SID string back into a readable name. IsLocal chooses between the local machine
 * and the cached DC name, and both DC and JoinedDomain keep their first resolved value in static
 * fields for the life of the process.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Security;
using System.ComponentModel;
using System.IO;
using System.Text;
using LansaRel.Multicast;
using LansaRel.Win32;
using LansaRel.Win32.Net;

namespace LansaRel.Core
{
    internal class ActorLAN
    {
        public static bool IsLocal(string domain)
        {
            return (domain == null || System.Environment.MachineName.Equals(domain.ToUpper()) || domain.Equals("127.0.0.1"));
        }


        static string _dc;
        /// <summary>
        /// Lazily caches the upper-cased name that NetGetDCName reports. If the call fails, _dc
        /// stays null, the property returns null, and the next read tries again.
        /// </summary>
        public static string DC
        {
            get 
            {
                // The buffer is released after the lookup whether or not the call succeeded.
                if (_dc == null)
                {
                    IntPtr dcName = IntPtr.Zero;
                    int Ret = API.NetGetDCName(null, null, out dcName);
                    if (Ret == 0)
                    {
                        _dc = Marshal.PtrToStringAuto(dcName);
                        _dc = _dc.ToUpper();
                    }
                    API.NetApiBufferFree(dcName);
                }
                return _dc;
            }
        }

        static string _joinedDomain;
        /// <summary>
        /// Caches the domain or workgroup name from NetGetJoinInformation and returns it
        /// upper-cased. Any other join status leaves the cache null, so that read and every later
        /// read retry the call and return the machine name. An exception caches the machine name
        /// for good.
        /// </summary>
        public static string JoinedDomain
        {
            get
            {
                if (_joinedDomain == null)
                {
                    IntPtr lpName = IntPtr.Zero;
                    NETSETUP_JOIN_STATUS lpBufferType = (NETSETUP_JOIN_STATUS)0;
                    try
                    {
                        API.NetGetJoinInformation(IntPtr.Zero, ref lpName, ref lpBufferType);
                        if (lpBufferType == NETSETUP_JOIN_STATUS.NetSetupDomainName || lpBufferType == NETSETUP_JOIN_STATUS.NetSetupWorkGroupName)
                        {
                            _joinedDomain = Marshal.PtrToStringAuto(lpName);
                        }
                    }
                    catch
                    {
                        _joinedDomain = System.Environment.MachineName;
                    }
                    finally
                    {
                        API.NetApiBufferFree(lpName);
                    }
                }
                return (_joinedDomain ?? System.Environment.MachineName).ToUpper();
            }
        }

        /// <summary>
        /// Builds a new list in which each entry becomes "&lt;numeric actorType&gt;|&lt;entry&gt;",
        /// in input order. The domain argument takes no part in the result.
        /// </summary>
        static Enumerator CovertToActorID(string domain, eActorType actorType, Enumerator actors)
        {
            // convert to ActorID
            Enumerator actorIDs = new Enumerator();
            while (actors.MoveNext())
            {
                actorIDs.Add((int)actorType + "|" + actors.Current);
            }
            return actorIDs;
        }

        /// <summary>
        /// Resolves a user name (a UPN or a plain name) to the flat domain name that
        /// LookupAccountName reports for it. The first call asks only for the buffer sizes; the
        /// second call fills the buffers. Every failure is rethrown wrapped in LansaRelException.
        /// </summary>
        internal static string GetFlatStyleDomain(string UPNname)
        {
            int cchReferencedDomainName = 0; int cchUsername = 0; int lpSoleDomain;
            bool success; IntPtr pSid = IntPtr.Zero;
            try
            {
                // This sizing call passes no buffers, so it fills only cchUsername (used as the
                // SID byte count) and cchReferencedDomainName. Only error 1332 stops here; any
                // other failure goes on to the second call.
                success = LansaRel.Win32.AdvApi.API.LookupAccountName(null, UPNname, IntPtr.Zero, ref cchUsername, null, ref cchReferencedDomainName, out lpSoleDomain);
                if (!success)
                {
                    int lastWin32Error = Marshal.GetLastWin32Error();
                    if (lastWin32Error == 1332)
                    {
                        throw new LansaRelException(String.Format(RC.Messages.UserNameNotFound, UPNname, ""));
                    }
                }

                // The SID buffer and the domain StringBuilder are sized from the counts the first
                // call returned.
                pSid = Marshal.AllocHGlobal(cchUsername);
                System.Text.StringBuilder ReferencedDomainName = new System.Text.StringBuilder(cchReferencedDomainName);

                success = LansaRel.Win32.AdvApi.API.LookupAccountName(null, UPNname, pSid, ref cchUsername, ReferencedDomainName, ref cchReferencedDomainName, out lpSoleDomain);
                if (!success)
                {
                    int nErrorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    if (nErrorCode != 0)
                    {
                        throw new LansaRelException(String.Format(RC.Messages.UserNameNotFound, UPNname, ""));
                    }
                }

                Marshal.FreeHGlobal(pSid);
                return ReferencedDomainName.ToString();
            }
            catch (Exception ex)
            {
                // Also catches the LansaRelException thrown above, so every failure reaches the
                // caller wrapped a second time. pSid is freed here because the normal path frees
                // it only just before returning.
                Marshal.FreeHGlobal(pSid);
                throw new LansaRelException(ex.Message, ex);
            }
        }

        #region GetInformations

        /// <summary>
        /// Collects the SID strings of the user's local groups on this machine and, for a non-local
        /// domain, the user's global groups on the domain controller. The list ends with S-1-1-0,
        /// and every error is rethrown as LansaRelException.
        /// </summary>
        internal static Enumerator GetUserGroups(string sDomain, string strUsername)
        {
            LOCALGROUP_USERS_INFO_0 localgroupInfo;

            uint dwLevel = 1;
            uint flags = 0;

            uint entriesread = dwLevel;
            uint bufSize = uint.MaxValue;
            uint entriesRead = 0;
            uint totalEntries = 0;

            uint dwStatus = LansaRel.Win32.Net.NERR.ERROR_MORE_DATA;
            uint NO_ERROR = 0;

            IntPtr lpBuff = IntPtr.Zero;
            IntPtr netDC = IntPtr.Zero;
            IntPtr itemIter = IntPtr.Zero;
            IntPtr userBSTR = IntPtr.Zero;

            int j;
            string usernameDomain = null;
            Enumerator AllGroups = new Enumerator();
            try
            {
                usernameDomain = strUsername;
                if (strUsername.IndexOf(@"\") != -1)
                {
                    string[] usernameparts = strUsername.Split(new char[] { '\\' });
                    strUsername = usernameparts[1];
                }
                if (!sDomain.Equals(string.Empty) && !IsLocal(sDomain))
                {
                    usernameDomain = sDomain + "\\" + strUsername;
                }
                // first get local Groups
                do
                {
                    // The BSTR is made again on each pass because it is freed right after the
                    // call.
                    userBSTR = Marshal.StringToBSTR(usernameDomain);
                    lpBuff = IntPtr.Zero;
                    dwStatus = API.NetUserGetLocalGroups(IntPtr.Zero, userBSTR, flags, dwLevel, ref lpBuff, bufSize, ref entriesread, ref totalEntries);
                    // When level 1 is refused with access denied or status 1355, the query is
                    // retried at level 0. dwLevel stays 0 for the passes that follow.
                    if (dwStatus == NERR.ERROR_ACCESS_DENIED || dwStatus == 1355)
                    {
                        dwLevel = 0;
                        dwStatus = API.NetUserGetLocalGroups(IntPtr.Zero, userBSTR, flags, dwLevel, ref lpBuff, bufSize, ref entriesread, ref totalEntries);
                    }
                    // Un allocation BSTR
                    Marshal.FreeBSTR(userBSTR);
                    userBSTR = IntPtr.Zero;
                    // exit check
                    if (dwStatus != NERR.ERROR_MORE_DATA && dwStatus != NERR.NERR_Success) break;
                    // Entries are read at fixed strides of the struct size. For example, entry 2
                    // starts at lpBuff + 2 * size.
                    if (lpBuff != IntPtr.Zero)
                    {
                        int dwTotalCount = Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0));
                        for (j = 0; j < entriesread; j++)
                        {
                            itemIter = new IntPtr(lpBuff.ToInt64() + dwTotalCount * j);
                            localgroupInfo = (LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure(itemIter, typeof(LOCALGROUP_USERS_INFO_0));
                            string lgrui0_name;
                            if (Marshal.PtrToStringAuto(localgroupInfo.lgrui0_name) != null)
                            {
                                lgrui0_name = Marshal.PtrToStringAuto(localgroupInfo.lgrui0_name).Trim();
                                if (lgrui0_name.Length > 0)
                                {
                                    // Local group names are resolved with an empty domain, so the
                                    // name is looked up as given.
                                    AllGroups.Add(GetGlobalID(string.Empty, lgrui0_name));
                                }
                            }
                        }
                        API.NetApiBufferFree(lpBuff);
                    }

                    // now get global groups
                    if (!IsLocal(sDomain))
                    {
                        // The global-group query goes to the DC with the bare user name. Its
                        // results are resolved in sDomain and are read with the same struct layout
                        // as the local groups.
                        userBSTR = Marshal.StringToBSTR(strUsername);
                        netDC = Marshal.StringToBSTR(DC);
                        lpBuff = IntPtr.Zero;
                        dwStatus = API.NetUserGetGroups(netDC, userBSTR, flags, ref lpBuff, bufSize, ref entriesread, ref totalEntries);
                        Marshal.FreeBSTR(userBSTR);
                        userBSTR = IntPtr.Zero;
                        Marshal.FreeBSTR(netDC);
                        netDC = IntPtr.Zero;
                        if (lpBuff != IntPtr.Zero)
                        {
                            int dwTotalCount = Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0));
                            for (j = 0; j < entriesread; j++)
                            {
                                itemIter = new IntPtr(lpBuff.ToInt64() + dwTotalCount * j);
                                localgroupInfo = (LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure(itemIter, typeof(LOCALGROUP_USERS_INFO_0));
                                string lgrui0_name;
                                if (Marshal.PtrToStringAuto(localgroupInfo.lgrui0_name) != null)
                                {
                                    lgrui0_name = Marshal.PtrToStringAuto(localgroupInfo.lgrui0_name).Trim();
                                    if (lgrui0_name.Length > 0)
                                    {
                                        AllGroups.Add(GetGlobalID(sDomain, lgrui0_name));
                                    }
                                }
                            }
                            API.NetApiBufferFree(lpBuff);
                        }
                    }
                }
                while (dwStatus == NERR.ERROR_MORE_DATA);

            }
            catch (Exception ex)
            {
                if (lpBuff != IntPtr.Zero) API.NetApiBufferFree(lpBuff);
                if (userBSTR != IntPtr.Zero) Marshal.FreeBSTR(userBSTR);
                if (netDC != IntPtr.Zero) Marshal.FreeBSTR(netDC);
                throw new LansaRelException(ex.Message, ex);
            }

            // Added after the lookups and only when it is absent, so the list holds it exactly
            // once.
            if (!AllGroups.Contains("S-1-1-0")) AllGroups.Add("S-1-1-0");
            return AllGroups;
        }

        #endregion

        /// <summary>
        /// Returns a single-entry list holding only the joined domain or workgroup name, or the
        /// machine name when there is none.
        /// </summary>
        public static Enumerator GetDomainList()
        {
            Enumerator domains = new Enumerator();
            domains.Add(JoinedDomain);
            return domains;
        }

        /// <summary>
        /// Lists global groups (NetGroupEnum, level 2) and then local groups (NetLocalGroupEnum,
        /// level 1) on the local machine or the DC. Each name is resolved to a SID string in the
        /// given domain.
        /// </summary>
        internal static Enumerator GetGroupList(string domain)
        {
            uint level = 2;
            uint bufSize = uint.MaxValue;
            uint entriesRead = 0;
            uint totalEntries = 0;

            Enumerator groups = new Enumerator();
            IntPtr buffer = IntPtr.Zero;
            IntPtr resumehandle = IntPtr.Zero;
            string buf;

            IntPtr dc = IntPtr.Zero;

            try
            {
                // global groups
                string comp = IsLocal(domain) ? System.Environment.MachineName : DC; ;
                // get global groups
                dc = Marshal.StringToBSTR(comp);
                uint res = API.NetGroupEnum(dc, level, ref buffer, bufSize, ref entriesRead, ref totalEntries, ref resumehandle);
                Marshal.FreeBSTR(dc);
                // The catch below wraps every exception, so an access-denied NetLogonException
                // reaches callers as the inner exception of a LansaRelException.
                if (res != 0)
                {
                    if (res == 5) throw new NetLogonException(RC.Messages.AccessIsDenied);
                    else throw new LansaRelException(RC.Messages.CanNotListLanUsers);
                }
                _GROUP_INFO_2 grpInfo = new _GROUP_INFO_2();
                int dwTotalCount = Marshal.SizeOf(grpInfo.GetType());
                long offsetBuf; int i;

                // The loop count comes from totalEntries, and the stride is the size of
                // _GROUP_INFO_2.
                for (i = 0; i < (int)totalEntries; i++)
                {
                    offsetBuf = buffer.ToInt64() + i * dwTotalCount;
                    grpInfo = (_GROUP_INFO_2)Marshal.PtrToStructure(new IntPtr(offsetBuf), typeof(_GROUP_INFO_2));
                    // add name
                    buf = Marshal.PtrToStringAuto(grpInfo.grpi3_name);
                    groups.Add(GetGlobalID(domain, buf));
                }
                if (buffer != IntPtr.Zero) API.NetApiBufferFree(buffer);
                // The pointer is cleared after each free so the finally block does not free the
                // same buffer twice.
                buffer = IntPtr.Zero;

                // now local Groups
                dc = Marshal.StringToBSTR(comp);
                // The same totalEntries and entriesRead variables are reused and overwritten by
                // this second enumeration.
                res = API.NetLocalGroupEnum(dc, 1, ref buffer, bufSize, ref entriesRead, ref totalEntries, IntPtr.Zero);
                Marshal.FreeBSTR(dc);
                if (res != 0)
                {
                    if (res == 5) throw new NetLogonException(RC.Messages.AccessIsDenied);
                    else throw new LansaRelException(RC.Messages.CanNotListLanUsers);
                }
                LOCALGROUP_INFO_1 lclGrp = new LOCALGROUP_INFO_1();
                dwTotalCount = Marshal.SizeOf(lclGrp.GetType());
                for (i = 0; i < (int)totalEntries; i++)
                {
                    offsetBuf = buffer.ToInt64() + i * dwTotalCount;
                    lclGrp = (LOCALGROUP_INFO_1)Marshal.PtrToStructure(new IntPtr(offsetBuf), typeof(LOCALGROUP_INFO_1));
                    // add name
                    buf = Marshal.PtrToStringAuto(lclGrp.lpszGroupName);
                    groups.Add(GetGlobalID(domain, buf));
                }
                if (buffer != IntPtr.Zero) API.NetApiBufferFree(buffer);
                buffer = IntPtr.Zero;
                return groups;

            }
            catch (Exception ex)
            {
                throw new LansaRelException(ex.Message, ex);
            }
            finally
            {
                // Releases the buffer only when an exception skipped the explicit frees above.
                if (buffer != IntPtr.Zero) API.NetApiBufferFree(buffer);
            }
        }

        /// <summary>
        /// Enumerates enabled user accounts on the local machine or the DC and returns their SID
        /// strings resolved in the given domain. Any failure is rethrown as LansaRelException.
        /// </summary>
        internal static Enumerator GetUserList(string domain)
        {
            string strComputer = IsLocal(domain) ? System.Environment.MachineName : DC;

            Enumerator users = new Enumerator();
            IntPtr pResumeHandle = IntPtr.Zero;
            IntPtr strcomputer = IntPtr.Zero;

            // define level of Netuserenum
            // 0 = get user name
            // 1 = get  user name, password, password age, privilege level, home directory, comment, flags, and script path.
            // 2 = et user name, password, password age, privilege level, home directory, comment, flags, script path ... etc.
            uint level = 1;

            // filter flag
            // FILTER_TEMP_DUPLICATE_ACCOUNT 0x0001 Enumerates account data about user accounts that have their primary account in another domain. 
                // This value retrieves user account data about the user on the PDC and also about the user on all backup domain controllers (BDCs). 
                // The user on the BDC may be either a primary or secondary account. The level of information returned for users with primary accounts in other domains is less than the level returned for local accounts.
            // FILTER_NORMAL_ACCOUNT 0x0002 Enumerates normal user account data.
            uint filter = 3;

            // page size
            // The preferred maximum length of returned data, in bytes. If you specify MAX_PREFERRED_LENGTH, 
            // the NetUserEnum function allocates the amount of memory required for the data. If you specify another value in this parameter, 
            // it can restrict the number of bytes that the function returns. If the buffer size is insufficient to hold all entries, 
            // the function returns ERROR_MORE_DATA. For more information, see Network Management Function Buffers and Network Management Function Buffer Lengths. 
            int prefredMaximumSize = -1;
            uint entriesread = 0;
            uint totalentries = 0;

            try
            {
                int res;
                res = 0;
                uint dwStatus;
                strcomputer = Marshal.StringToBSTR(strComputer);
                // The filter value 3 is the bitwise OR of the two flags described above. A
                // preferred length of -1 is the all-ones MAX_PREFERRED_LENGTH, which lets the call
                // allocate a buffer for every entry in one go. The result buffer comes back
                // through pResumeHandle, which is why entries are read from it and it is later
                // freed with NetApiBufferFree.
                dwStatus = API.NetUserEnum(strcomputer, level, filter, ref pResumeHandle, prefredMaximumSize, ref entriesread, ref totalentries, ref res);
                Marshal.FreeBSTR(strcomputer);
                if (dwStatus != NERR.NERR_Success)
                {
                    if (dwStatus == NERR.ERROR_ACCESS_DENIED)
                        throw new NetLogonException(RC.Messages.AccessIsDenied);
                    else
                        throw new LansaRelException(RC.Messages.CanNotListLanUsers);
                }

                int lastWin32Error = Marshal.GetLastWin32Error();
                if (entriesread > 0)
                {
                    LansaRel.Win32.Net.USER_INFO_1[] iBuff = new LansaRel.Win32.Net.USER_INFO_1[entriesread];

                    IntPtr tmpBuff = pResumeHandle;
                    for (int i = 0; i < entriesread; i++)
                    {
                        iBuff[i] = (LansaRel.Win32.Net.USER_INFO_1)Marshal.PtrToStructure(tmpBuff, typeof(LansaRel.Win32.Net.USER_INFO_1));
                        tmpBuff = new IntPtr(tmpBuff.ToInt64() + Marshal.SizeOf(typeof(LansaRel.Win32.Net.USER_INFO_1)));
                        
                        const int UF_ACCOUNTDISABLE = 0x0002; // The user's account is disabled.
                        // Flags 0x0201 give 0x0201 & 0x0002 = 0, so that account is added. Flags
                        // 0x0203 leave the bit set, so that account is skipped.
                        if ((iBuff[i].usri1_flags & UF_ACCOUNTDISABLE) == 0)
                        {
                            // Add users
                            users.Add(GetGlobalID(domain, iBuff[i].usri1_name));
                        }
                    }
                }

                API.NetApiBufferFree(pResumeHandle);
                return users;
            }
            catch (Exception ex)
            {
                API.NetApiBufferFree(pResumeHandle);
                throw new LansaRelException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Selects the listing by actor type and then prefixes every entry with that type. An actor
        /// type outside the three cases gives an empty list.
        /// </summary>
        public static Enumerator Enum(string domain, eActorType actorType)
        {
            Enumerator Actors = new Enumerator();
            switch (actorType)
            {
                case eActorType.User:
                    {
                        Actors = GetUserList(domain);
                        break;
                    }
                case eActorType.Group:
                    {
                        Actors = GetGroupList(domain);
                        break;
                    }
                case eActorType.Domain:
                    {
                        Actors = GetDomainList();
                        break;
                    }
            }

            return CovertToActorID(domain, actorType, Actors);
        }

        /// <summary>
        /// Returns the user's group SIDs, each prefixed with the Group actor type, for example
        /// "&lt;Group value&gt;|S-1-1-0".
        /// </summary>
        internal static Enumerator EnumUserGroups(string domain, string username)
        {
            Enumerator groups = new Enumerator();
            groups.AddRange(
                        CovertToActorID(
                            System.Environment.MachineName, eActorType.Group,
                            GetUserGroups(domain, username))
            );

            return groups;
        }

        #region conversion functions

        /// <summary>
        /// Convenience overload that discards the resolved type and domain.
        /// </summary>
        internal static string GetGlobalID(string domain, string name)
        {
            eActorType atype = eActorType.User;
            return ActorLAN.GetGlobalID(ref atype, ref domain, name);
        }

        /// <summary>
        /// Resolves "domain\name", or just name when domain is null or empty, to a SID string.
        /// Through the ref parameters it passes back the domain reported for the SID and whether it
        /// is a user or some kind of group.
        /// </summary>
        internal static string GetGlobalID(ref eActorType type, ref string domain, string name)
        {
            string accountName;
            try
            {
                if (domain != null && domain.Length > 0)
                    accountName = domain + @"\" + name;
                else
                    accountName = name;

                LansaRel.Win32.Security.Sid sid = new LansaRel.Win32.Security.Sid(accountName);
                domain = sid.DomainName;
                type = sid.Type == LansaRel.Win32.Security.SID_NAME_USE.SidTypeUser ? eActorType.User : eActorType.Group;
                // These two SIDs are always reported as groups, whatever account type the lookup
                // returns.
                if (sid.SidString == "S-1-5-18" || sid.SidString == "S-1-5-20")
                    type = eActorType.Group;

                return sid.SidString;
            }
            catch (Exception ex)
            {
                // The last Win32 error decides the message. Only 1332 gets the user-not-found
                // text, and every other error is rethrown as is.
                int nErrorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                if (nErrorCode == 1332)
                {
                    throw new LansaRelException(String.Format(RC.Messages.UserNameNotFound, name, domain), ex);
                }
                else
                    throw ex;
            }
        }

        internal static string GetName(string domain, string globalID)
        {
            eActorType atype = eActorType.User;
            return GetName(ref atype, ref domain, globalID);
        }

        /// <summary>
        /// Turns a SID string back into an account name and updates type and domain. SIDs that
        /// resolve to "&lt;unknown&gt;" are looked up through ActorPeer instead.
        /// </summary>
        internal static string GetName(ref eActorType type, ref string domain, string globalID)
        {
            try
            {
                IntPtr sid; 
                LansaRel.Win32.Security.Win32.ConvertStringSidToSid(globalID, out sid);
                Win32.Security.Sid aSid = new Win32.Security.Sid(sid);
                // The native SID is released here, after the Sid object has been built from it.
                LansaRel.Win32.Security.Win32.LocalFree(sid);

                domain = aSid.DomainName;
                type = aSid.Type == LansaRel.Win32.Security.SID_NAME_USE.SidTypeUser ? eActorType.User : eActorType.Group;
                if (aSid.AccountName == "<unknown>")
                {
                    domain = "";
                    // With no peer information the method returns the SID string itself and sets
                    // the type to Unknown, so callers always get a non-null display value.
                    UdpInfo info = ActorPeer.GetUdpInfo(EndPointPacket.Sid, aSid.SidString, false);
                    if (info == null)
                    {
                        type = eActorType.Unknown;
                        return globalID;
                    }
                    type = eActorType.User;
                    if (info._user.IndexOf('\\') != -1)
                    {
                        domain = info._user.Split('\\')[0];
                        return info._user.Split('\\')[1];
                    }
                    return info._user;
                }
                else
                    return aSid.AccountName;
            }
            catch (Exception ex)
            {
                int nErrorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                if (nErrorCode == 1332)
                {
                    throw new LansaRelException(String.Format(RC.Messages.UserIDNotFound, globalID, domain), ex);
                }
                else
                    throw ex;
            }
        }

        /// <summary>
        /// Produces a name for a SID: empty for no domain, BUILTIN or NT AUTHORITY; "domain\name"
        /// for any domain other than the current user's; otherwise the name DsCrackNames gives for
        /// the SID.
        /// </summary>
        internal static string GetUPN(string domain, string globalID)
        {
            if (domain.Equals(string.Empty) || domain.ToUpper().Equals("BUILTIN") || domain.ToUpper().Equals("NT AUTHORITY"))
                return string.Empty;

            if (domain.ToUpper() != System.Environment.UserDomainName.ToUpper())
                return domain + "\\" + GetName(domain, globalID);

            int dsHandle = 0;
            string crackedName = "";
            // A failed bind leaves dsHandle at 0 and leads to the "domain\name" form in the else
            // branch.
            API.DsBind(null, domain, ref dsHandle);
            if (dsHandle != 0)
            {
                IntPtr ppResult = IntPtr.Zero;
                try
                {
                    string[] rpsNames = new string[] { globalID };
                    API.DsCrackNames(dsHandle, 0, 11, 8, 1, rpsNames, ref ppResult);
                    DS_NAME_RESULT Dns = (DS_NAME_RESULT)Marshal.PtrToStructure(ppResult, typeof(DS_NAME_RESULT));
                    DS_NAME_RESULT_ITEM Dnr = (DS_NAME_RESULT_ITEM)Marshal.PtrToStructure(Dns.rItems, typeof(DS_NAME_RESULT_ITEM));
                    crackedName = Marshal.PtrToStringAuto(Dnr.pName);
                    // Item status 4 switches to the "domain\name" form instead of the cracked
                    // value.
                    if (Dnr.status == 4)
                    {
                        crackedName = domain + "\\" + GetName(domain, globalID);
                    }
                }
                finally
                {
                    // Runs even when reading the result throws, so the result buffer and the
                    // binding are always released.
                    if (ppResult != IntPtr.Zero) API.DsFreeNameResult(ppResult);
                    API.DsUnBind(dsHandle);
                }
            }
            else
            {
                //dsHandle = 0
                crackedName = domain + "\\" + GetName(domain, globalID);
            }
            return crackedName;
        }

        #endregion

        /// <summary>
        /// Performs a network logon and hands back the token in hToken. It returns true or throws,
        /// and never returns false.
        /// </summary>
        internal static bool Logon(string UserName, string Password, string domain, ref IntPtr hToken)
        {
            // A name containing '@' is sent with a null domain, since in that form the user name
            // already carries its domain.
            domain = (UserName.IndexOf('@') != -1) ? null : domain;
            uint logonReturn = LansaRel.Win32.AdvApi.API.LogonUser(UserName, domain, Password, (int)SecurityLogonType.LOGON32_LOGON_NETWORK, 0, ref hToken);
            if (logonReturn == 0)
            {
                int lastWin32Error = Marshal.GetLastWin32Error();
                switch (lastWin32Error)
                {
                    case 1385:
                        throw new LansaRelException(String.Format(RC.Messages.UserNameNotFound, UserName, domain));
                    case 1348:
                        throw new LansaRelException(String.Format(RC.Messages.DomainNotFound, domain));
                    case 1326:
                        throw new LansaRelException(RC.Messages.UnknownUsernamePassword);
                    case 1327:
                        throw new LansaRelException(RC.Messages.Accountdisabled);
                    case 1331:
                        throw new LansaRelException(RC.Messages.Restrictedbypolicies);
                    case 1314:
                        throw new LansaRelException(RC.Messages.RequiredPrivilegeIsnotHeld);
                }
                // Any error code not listed above ends up in a generic message that includes the
                // code.
                throw new LansaRelException(String.Format(RC.Messages.LogonFailed, domain, lastWin32Error.ToString()));
            }
            else
                return true;
        }

        /// <summary>
        /// Returns the share root of a path. A UNC path gives its own root, such as "\\srv\share".
        /// A drive path such as "Z:\docs\a.txt" is reduced to "Z:", and the remote name mapped to
        /// it is returned.
        /// </summary>
        internal static string GetPathRootName(string path)
        {
            string rootName = System.IO.Path.GetPathRoot(path);
            if(!LansaRel.Win32.Shell.API.PathIsUNC(path))
            {
                const int mpr_max_name = 260;
                int bufSize = mpr_max_name;
                StringBuilder remoteName = new StringBuilder(bufSize);
                // The buffer holds at most 260 characters. An unmapped or local drive gives a
                // non-zero result and a Win32Exception.
                int ret = API.WNetGetConnection(rootName.TrimEnd(new char[] {'\\'}), remoteName, ref bufSize);
                if (ret != 0) throw new Win32Exception(ret);
                rootName = remoteName.ToString();
            }
            return rootName;
        }

        /// <summary>
        /// Connects the share root of the path with the given credentials. Any existing connection
        /// to that root is cancelled first, so the new credentials take effect.
        /// </summary>
        public static void LogonToUncPath(string path, string username, string password)
        {
            LogoffFromUncPath(path);
            
            LansaRel.Win32.Net.NETRESOURCE nr = new NETRESOURCE();
            const int RESOURCETYPE_DISK = 1;
            const int RESOURCE_GLOBALNET = 2;
            nr.Scope = RESOURCE_GLOBALNET;
            nr.Type = RESOURCETYPE_DISK;
            nr.DisplayType = LansaRel.Win32.Net.ResourceDisplaytype.RESOURCEDISPLAYTYPE_SHARE;
            nr.Usage = LansaRel.Win32.Net.ResourceUsage.RESOURCEUSAGE_CONNECTABLE;
            nr.RemoteName = GetPathRootName(path);
            nr.Provider = null;
            // Flags 0 and a null provider are passed. Any non-zero result is raised as
            // Win32Exception.
            int ret = API.WNetAddConnection2(nr, password, username, 0);
            if (ret != 0)
                throw new Win32Exception(ret);
        }

        /// <summary>
        /// The cancel result is not checked, so a missing connection does not stop LogonToUncPath
        /// from going on.
        /// </summary>
        public static void LogoffFromUncPath(string path)
        {
            API.WNetCancelConnection2(GetPathRootName(path), 1, false);
        }

        internal static bool SendDocument(Actor actor, Document doc)
        {
            return true;
        }
    }
}
