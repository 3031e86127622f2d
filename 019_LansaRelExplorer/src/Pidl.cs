/*
 * Defines the data kept for each shell item of the explorer and the comparers used to sort it.
 * PIDL pairs a host ItemIDList with its PIDLDATA, and its explicit cast hands back that data.
 * PIDLDATA holds a name, id, peer index, access level, order, status and version count, with -1
 * (or null for Name) meaning unset; each constructor fills only the fields it takes. The static
 * Compare methods order items by id, name, order or version count. The id and order comparers that
 * use subtraction narrow the difference to int.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net.Sockets;
using System.Windows.Forms;
using LansaRel.Core;
using static LansaRel.Core.Peers;
using LansaRel.Explorer;
using System.Runtime.Versioning;
using LansaRel.Win32.Shell;
using LansaRel.Win32;
using System.Xml.XPath;
using LansaRel.Util;


namespace LansaRel.Explorer
{
        /// <summary>
        /// Constructed with only its host, so PidlData stays null until it is assigned.
        /// </summary>
        [Serializable()]
        public class PIDL
        {
                public PIDLDATA PidlData;
                public ItemIDList host;

                public PIDL(ItemIDList idl)
                {
                        host = idl;
                }

                /// <summary>
                /// Returns PidlData as is, which is null if it was never assigned.
                /// </summary>
                public static explicit operator PIDLDATA(PIDL p)
                {
                        return p.PidlData;
                }
        }

        [Serializable()]
        [CLSCompliant(false)]
        public class PIDLDATA
        {
                /// <summary>
                /// -1 marks Id, PeerIdx, AccessLevel, Order and VersionCount as unset, and the
                /// Order and VersionCount comparers test for it.
                /// </summary>
                public string Name = null;
                public long Id = -1;
                public int PeerIdx = -1;
                public long AccessLevel = -1;
                public long Order = -1;

                /// <summary>
                /// Null when Name is null; otherwise BaseDocument.CreateReceivedFileName builds it
                /// from Name and Id.
                /// </summary>
                public string ReceivedDocumentName { get { return Name == null ? null : BaseDocument.CreateReceivedFileName(Name, Id); } }
                /// <summary>
                /// Has no initializer, so it is 0, not -1, unless a constructor sets it.
                /// </summary>
                public int Status;
                public int VersionCount = -1;

                public PIDLDATA()
                        : base()
                {
                }
                /// <summary>
                /// Status comes before versionCount here; EventSink passes -1 for the values an
                /// event does not carry.
                /// </summary>
                public PIDLDATA(string name, long id, long accessLevel, int status, int versionCount, int peerIdx)
                        : this()
                {
                        VersionCount = versionCount;
                        Name = name;
                        Id = id;
                        AccessLevel = accessLevel;
                        Status = status;
                        PeerIdx = peerIdx;
                }
                /// <summary>
                /// This constructor and the shorter ones below leave every field they do not take
                /// at its default.
                /// </summary>
                public PIDLDATA(string name, int status, int peerIdx)
                        : this()
                {
                        Name = name;
                        Status = status;
                        PeerIdx = peerIdx;
                }
                public PIDLDATA(string name, int status, int peerIdx, long order)
                        : this()
                {
                        Name = name;
                        Status = status;
                        PeerIdx = peerIdx;
                        Order = order;
                }
                public PIDLDATA(int peerIdx)
                        : this()
                {
                        PeerIdx = peerIdx;
                }
                public PIDLDATA(long id, int peerIdx)
                        : this()
                {
                        Id = id;
                        PeerIdx = peerIdx;
                }
                public PIDLDATA(string name, int peerIdx)
                        : this()
                {
                        Name = name;
                        PeerIdx = peerIdx;
                }

                /// <summary>
                /// The same reference, including two nulls, gives 0, and a null sorts before any
                /// item; otherwise the long Ids compare without narrowing.
                /// </summary>
                public static int CompareByID(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        if (a == null) return -1;
                        if (b == null) return 1;
                        return a.Id.CompareTo(b.Id);
                }
                public static int CompareByOrder(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        if (a == null) return -1;
                        if (b == null) return 1;

                        // An unset Order sorts first, and when both are -1 the result is -1.
                        if (a.Order == -1) return -1;
                        if (b.Order == -1) return 1;

                        return a.Order.CompareTo(b.Order);
                }
                public static int CompareByVersion(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        if (a == null) return -1;
                        if (b == null) return 1;

                        // Applies the same rule as CompareByOrder to VersionCount.
                        if (a.VersionCount == -1) return -1;
                        if (b.VersionCount == -1) return 1;

                        return a.VersionCount.CompareTo(b.VersionCount);
                }

                /// <summary>
                /// A null Name sorts before any string; a null b.Name only makes a compare
                /// greater.
                /// </summary>
                public static int CompareByName(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        if (a == null) return -1;
                        if (b == null) return 1;
                        return String.Compare(a.Name, b.Name);
                }

                public static int CompareByIDAsc(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        if (a == null) return -1;
                        if (b == null) return 1;
                        // Uses operator -, so the Id difference is narrowed to int: Ids 7 and 4
                        // give 3, while a difference outside the int range is truncated and its
                        // sign can change.
                        return (int)(a - b);
                }
                /// <summary>
                /// Case-sensitive culture compare; a null Name sorts before any string, as in
                /// CompareByName.
                /// </summary>
                public static int CompareByNameAsc(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        if (a == null) return -1;
                        if (b == null) return 1;
                        return String.Compare(a.Name, b.Name, false);
                }

                /// <summary>
                /// Compares by VersionCount.
                /// </summary>
                public static int CompareByVersionAsc(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        if (a == null) return -1;
                        if (b == null) return 1;
                        return a.VersionCount.CompareTo(b.VersionCount);
                }
                public static int CompareByOrderAsc(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        if (a == null) return -1;
                        if (b == null) return 1;
                        // Unset Order sorts first as in CompareByOrder; otherwise the long
                        // difference is narrowed to int, so Orders 10 and 4 give 6.
                        if (a.Order == -1) return -1;
                        if (b.Order == -1) return 1;
                        return (int)(a.Order - b.Order);
                }

                public static int CompareByIDDesc(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        // Nulls sort after items here, and the negated difference puts the larger
                        // Id first: Ids 7 and 4 give -3.
                        if (a == null) return 1;
                        if (b == null) return -1;
                        return (int)(-1 * (a - b));
                }
                public static int CompareByNameDesc(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        if (a == null) return 1;
                        if (b == null) return -1;
                        // Swapping the arguments reverses the case-sensitive compare, so a null
                        // Name sorts after any string.
                        return String.Compare(b.Name, a.Name, false);
                }
                public static int CompareByOrderDesc(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        // Unlike the other Desc comparers, a null item still sorts first, while an
                        // unset Order sorts last; Orders 10 and 4 give -6, which puts 10 first.
                        if (a == null) return -1;
                        if (b == null) return 1;
                        if (a.Order == -1) return 1;
                        if (b.Order == -1) return -1;
                        return (int)((a.Order - b.Order) * -1);
                }

                /// <summary>
                /// Compares by VersionCount, with nulls last like CompareByIDDesc.
                /// </summary>
                public static int CompareByVersionDesc(PIDLDATA a, PIDLDATA b)
                {
                        if (a == b) return 0;
                        if (a == null) return 1;
                        if (b == null) return -1;
                        return b.VersionCount.CompareTo(a.VersionCount);
                }

                /// <summary>
                /// Gives Id; a null p throws NullReferenceException.
                /// </summary>
                public static explicit operator long(PIDLDATA p)
                {
                        return p.Id;
                }
                public static int operator -(PIDLDATA a, PIDLDATA b)
                {
                        // Narrows the long difference to int; the Id Asc and Desc comparers rely
                        // on it.
                        return (int)(a.Id - b.Id);
                }
        }
}
