/*
 * Packs a selection of shell items into two strings for drag-drop and cut-paste. DocumentDrop is a
 * CR-separated record of peer index, path, view-by list, document type schema name and item list.
 * ShellIDList holds the pidl numbers separated by newlines. The pidl-array constructor builds both
 * strings, and the string constructors parse them back through Init.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using LansaRel;
using LansaRel.Core;

namespace LansaRel.Explorer
{
	[Serializable]
	public class LansaRelDataFormat
	{
		private nint[] pidls;
		private nint pidlFQ = 0;

		private string[] itemIds;
		private string[] viewBys;
		private int peerIdx = -1;
		private string path;
		private string docTypeSchemaName="";

		public nint PidlFQ { get { return pidlFQ;}}

		public nint[] Pidls { get { return pidls ;}}

		public string[] ItemIds { get { return itemIds ;}}

		public string[] ViewBys { get { return viewBys ;}}

		public string Path { get { return path ;}}

		public int PeerIdx { get { return peerIdx ;}}

		public string DocTypeSchemaName { get { return docTypeSchemaName ;}}

		public enum eType : int
		{
			DragDrop,
			CutPaste,
			None
		};

		private string documentDrop;

		public string DocumentDrop
		{ 
			get
			{ 
				return documentDrop;
			}
		}

		private static DataFormats.Format documentDropFormat;

		public static DataFormats.Format DocumentDropFormat
		{ 
			get
			{ 
				return documentDropFormat;
			}
		}

		private string shellIDList;

		public string ShellIDList
		{ 
			get
			{ 
				return shellIDList;
			}
		}

		private static DataFormats.Format shellIDListArrayFormat;

		public static DataFormats.Format ShellIDListArrayFormat
		{ 
			get
			{ 
				return shellIDListArrayFormat;
			}
		}

		static LansaRelDataFormat()
		{
			// Registers or looks up the two clipboard format names, once per process.
			documentDropFormat = DataFormats.GetFormat("DocumentDrop");
			shellIDListArrayFormat = DataFormats.GetFormat("LansaRel Shell IDList Array");
		}

		/// <summary>
		/// These static lists keep the latest copied pidls per operation type alive, so the numbers
		/// in ShellIDList stay valid until the next operation of the same type.
		/// </summary>
		static ArrayList	dragDropPidls = new ArrayList();
		static ArrayList	cutCopyPidls = new ArrayList();

		public LansaRelDataFormat( nint PidlFQ, nint[] Pidls, LansaRelDataFormat.eType type)
		{
			// With None, the caller's pidls are used directly and nothing is retained or freed
			// here.
			if( type == eType.None)
			{
				this.pidlFQ = PidlFQ;
				this.pidls = Pidls;
			}
			else
			{
				this.pidlFQ = PIDLManager.Copy( PidlFQ);
				this.pidls = new nint[ Pidls.Length];
				for( int i=0; i < Pidls.Length; i++)
				{
					pidls[i] = PIDLManager.Copy( Pidls[i]);
				}

				// The previous set of copies for this type is freed and replaced by the new
				// copies.
				ArrayList pidlList = ( type == eType.DragDrop ? dragDropPidls : cutCopyPidls);
				foreach( nint pidl in pidlList)
				{
					PIDLManager.Delete( pidl);
				}
				pidlList.Clear();

				pidlList.Add( this.pidlFQ);
				pidlList.AddRange( pidls);

			}

			// The string starts with the parent pidl, and each item pidl is appended after it in
			// order.
			shellIDList = pidlFQ.ToString();

			string itemList = "";

			{
				{
					{
						{
							PIDLDATA pidlData;
							string viewByElement;
							string viewBysString = itemList;
							
							{
								FolderInfo folderInfo;
								FolderInfo currentFolderInfo = folderInfo = FoldersInfo.GetFolderInfo( pidlFQ);
								EPeers.GetPeer( folderInfo.PeerIdx); // init connection
								documentDrop = folderInfo.PeerIdx.ToString() + '\r'; 
								path = PIDLManager.GetFullPath( pidlFQ).Replace( "\r", "");
								documentDrop += path + '\r';

								{
									// The call may set docTypeSchemaName through ref. The folder
									// then either becomes the schema name itself, when it is
									// viewed by document type, or has its own view-by pair
									// inserted first.
									ArrayList viewByList = FoldersInfo.GetViewByAndAppSchema( folderInfo, ref docTypeSchemaName);

									if( folderInfo.IsViewedBy )
									{
										if( folderInfo.IsViewedByDocType )
										{
											docTypeSchemaName = folderInfo.RealName;
										}
										else
										{
											viewByList.Insert( 0, new ViewByItem( folderInfo.ViewBySchemaIdx, folderInfo.ViewByPropIdx, ""));
										}
									}

									foreach( ViewByItem viewByItem in viewByList)
									{
										viewByElement = viewByItem.SchemaIdx + ":" + viewByItem.PropIdx + ":" + viewByItem.PropValue;
										// Each element is "schema:prop:value" and is prepended,
										// which reverses the order. For example, [A,B] becomes
										// "\nB\nA", and after the leading newline is removed it
										// becomes "B\nA".
										viewBysString = '\n' + viewByElement + viewBysString;
									}
									if( viewBysString.Length > 0)
										viewBysString = viewBysString.Remove( 0, 1);

									documentDrop += viewBysString + '\r';
									documentDrop += docTypeSchemaName + '\r';

									foreach( nint pidl in pidls)
									{
										shellIDList += "\n" + pidl;
										pidlData = PIDLManager.GetPIDLData( pidl);

										if( pidlData.IsFolder)
										{
											// Folders are listed by name and files by DocId, both
											// prepended and so reversed, unlike ShellIDList.
											itemList = '\n' + pidlData.Name + itemList;
										}
										// Files
										else
										{
											itemList = '\n' + pidlData.DocId.ToString() + itemList;
										}
									}
									if( itemList.Length > 0)
										itemList = itemList.Remove( 0, 1);

									documentDrop += itemList;
								}
							}
						}
					}
				}
			}			
		}

		void Init( string documentDrop, string shellIDList)
		{
			this.documentDrop = documentDrop;
			if( documentDrop != null)
			{
				// At least five CR-separated fields are expected, in the order written by the pidl
				// constructor.
				String[] array = documentDrop.Split( new char[] { '\r'});

				this.peerIdx = Convert.ToInt32( array[0]);
				this.path = array[1];
				// An empty view-by field gives an empty array rather than one empty element, but
				// an empty item field still gives one empty itemId.
				if( array[2] == "")
				{
					viewBys = new string[0];
				}
				else
				{
					this.viewBys = array[2].Split( new char[] { '\n'});
				}
				this.docTypeSchemaName = array[3];

				this.itemIds = array[4].Split( new char[] { '\n'});
			}

			this.shellIDList = shellIDList;
			if( shellIDList != null)
			{
				String[] array = shellIDList.Split( new char[] { '\n'});

				// The first number is the parent pidl, and the rest are the item pidls.
				this.pidls = new nint[array.Length - 1];
				// Pidls are read back as pointer-sized numbers, so the values only stay valid in this
				// process while the retained copies are still alive.
				this.pidlFQ = ( nint)( Convert.ToInt64( array[0]));

				for( int i = 1; i < array.Length; i++)
				{
					this.pidls[ i - 1] = ( nint)( Convert.ToInt64( array[ i]));
				}
			}
		}

		public LansaRelDataFormat( string documentDrop, string shellIDList)
		{
			Init( documentDrop, shellIDList);
		}

		public LansaRelDataFormat( string shellIDList)
		{
			// Without a DocumentDrop record, peerIdx stays -1, docTypeSchemaName stays empty, and
			// path, viewBys and itemIds stay null.
			Init( null, shellIDList);
		}
	}
}
