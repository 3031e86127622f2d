/*
 * Carries out the edit commands of the shell context menu: wiping a view value from documents,
 * showing properties, adding files through the open-file dialog, cut and copy to the clipboard,
 * and paste or drop. Each command reads the shared selection state (sfParent, pidls, count, fInfo,
 * pidlFQ) and records progress in the uRet counter and the opDone flag, which later decide whether
 * the folder views are refreshed. Paste gets its data from one of three places: a drop-target
 * folder, a '|'-separated parameter, or the clipboard. It then hands file-system paths to AddFiles
 * and internal items to AddDocs. AddDocs first collects document ids by querying the source peer,
 * then rewrites, moves or copies each one, and reports deletions back to the shell views.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using LansaRel.Util;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Win32.ComCtl;
using LansaRel.Core;
using static LansaRel.Core.Schema;
using LansaRel.Events;

namespace LansaRel.Explorer
{
	/// <summary>
	/// ContextMenu
	/// </summary>
	public partial class ContextMenu
	:
		IShellExtInit,
		IContextMenu,
		IContextMenu2
	{
		private
		void
		DoWipe()
		{
			// The view settings of the parent folder supply the schema and property whose value is
			// cleared from the selected items.
			FolderInfo	viewFInfo	=	FoldersInfo.GetFolderInfo( sfParent.pidlFQ );

			if ( viewFInfo.IsGhostAble && ConfirmMessage(RC.Messages.WipeConfirm, MessageBoxIcon.Warning ) )
			{
				ProgressDialog			progress	=	new ProgressDialog( RC.ContextMenu.Wipe, 2, sfParent.RootFlag, -2 );

				try
				{
					EPeer						viewPeer		=	EPeers.GetPeer( fInfo.PeerIdx );
					ESchema						viewSchema		=	(ESchema) viewPeer.Schemas[ viewFInfo.ViewBySchemaIdx ];
					PropSpec					viewProp		=	(PropSpec) viewSchema.Properties[ viewFInfo.ViewByPropIdx ];
					ArrayList					docs			=	new ArrayList();
					ArrayList					wipeOrder		=	new ArrayList();
					PIDLDATA					pid;
					RDQL						rootq;
					IntPtr						pidlTest;
					FolderInfo					fi;

					// First pass, which only collects work and changes nothing: for each selected
					// folder it adds the matching document ids to docs and the folder name to
					// wipeOrder. A 0 in docs stands for the value itself rather than a document.
					for ( int i=0; i < count && progress.IsActive; i++ )
					{
						pid	=	PIDLManager.GetPIDLData( pidls[i] );

						if ( pid.IsFolder )
						{
							rootq	=	new RDQL( pid.PeerIdx );
							rootq.AddStatement( viewPeer.EDMSSchemaIdx, viewPeer.EDMSDeletedPropIdx, RDQLStm.Select );

							pidlTest	=	PIDLManager.Concatinate( sfParent.pidlFQ, pidls[i] );

							// The folder info is resolved with rootq, and the temporary
							// concatenated pidl is released right after.
							fi	=	FoldersInfo.GetFolderInfo( pidlTest, rootq );

							PIDLManager.Delete( pidlTest );

							// For a virtual folder the query is replaced by one that selects
							// documents whose view property equals the folder's real name.
							if ( fi.Flag == FolderFlag.VirtualFolder )
							{
								rootq	=	new RDQL( fInfo.PeerIdx );
								rootq.AddStatement( fi.Parent.ViewBySchemaIdx, fi.Parent.ViewByPropIdx, fi.RealName, RDQLCond.Equal );
								rootq.AddStatement( fi.Parent.ViewBySchemaIdx, fi.Parent.ViewByPropIdx, RDQLStm.Select );
							}

							LansaRel.Rdf.RDF	s	=	viewPeer.Peer.Documents.Search( rootq.Query, "" );

							// A real folder always gets one 0 entry, so its value is removed from
							// the document space even when no document holds it.
							if ( fi.Flag == FolderFlag.RealFolder )
							{
								//	add [no value] folder as first wipe folder
								docs.Add( 0 );
							}

							docs.AddRange( s.Subjects );

							// wipeOrder gets a name only when a 0 entry was queued for this
							// folder. This keeps the 0 entries in docs and the names in wipeOrder
							// in the same order, so each 0 consumes wipeOrder[0].
							if ( s.Subjects.Contains(0) || fi.Flag == FolderFlag.RealFolder )
							{
								wipeOrder.Add( pid.Name );
							}
						}						
					}

					progress.Count	=	docs.Count;
					progress.From	=	viewFInfo.Name;

					// diff counts real documents. For example, one real folder holding 3 documents
					// gives docs {0,d1,d2,d3} and wipeOrder {name}, so diff is 3. A second
					// confirmation is asked only when diff is at least 1.
					int		diff			=	docs.Count - wipeOrder.Count;

					if ( diff < 1 ||
						 progress.MessageBox( String.Format(RC.Messages.WipeConfirm2,diff), RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes
					   )
					{
						for ( int i=0; i < docs.Count && progress.IsActive; i++ )
						{
							int		docIdx	=	(int) docs[i];

							// For a 0 entry, the value named by the front of wipeOrder is cleared
							// at document-space level, and that name is then removed so the next 0
							// uses the next name.
							if ( docIdx == 0 )
							{
								viewPeer.Peer.DocumentSpace.SetPropertyValue( viewSchema.ID, viewProp.ID, (string) wipeOrder[0], "" );

								wipeOrder.RemoveAt(0);

								progress.Inc();
							}
							else
							{
								Document	doc		=	viewPeer.Peer.Documents.Get( docIdx );

								progress.Current	=	doc.Name;

								progress.Inc();

								// The cancel check comes after Inc so that a cancel pressed during
								// the update stops the loop before the document is changed.
								if ( !progress.IsActive ) break;

								doc.SetPropertyValue( viewSchema.ID, viewProp.ID, "" );

								doc.WriteMetadata();
							}

							progress.Inc();

							uRet++;
							opDone	=	true;

							progress.Inc();
						}
					}
				}
				catch ( Exception e )
				{
					ExceptionWrapper.Show( e, progress, RC.Exceptions.Wipe);
				}

				progress.End();

				// The parent directory is refreshed only if at least one entry was processed.
				if ( opDone )
				{
					ShellFolder.UPDATE_DIR( sfParent.pidlFQ, fInfo.Parent, true );
				}

				progress.End();
			}
		}

		/// <summary>
		/// Shows the properties dialog for the selection. It returns the field name picked when the
		/// dialog acted as an insert-field form, and null otherwise.
		/// </summary>
		private
		string
		DoProperties()
		{
			try
			{
				Cursor.Current	=	Cursors.WaitCursor;

				ShellFolder	sf		=	sfParent;
				IntPtr[]	pidls	=	this.pidls;

				// With no selected items the command targets the folder itself. For the root, the
				// shell's own properties verb is run on the namespace path. For other folders a
				// ShellFolder is built for the parent, and this folder's last pidl item becomes
				// the single selection.
				if ( pidls == null )
				{
					if ( sfParent.RootFlag == FolderFlag.Root )
					{
						SHELLEXECUTEINFO	info			=	new SHELLEXECUTEINFO();

						info.cbSize							=	Marshal.SizeOf( info );
						info.lpFile							=	"::{12345678-1A4B-43AC-92C8-571410996B40}";
						info.lpVerb							=	"properties";
						LansaRel.Win32.Shell.API.ShellExecuteEx( ref info );

						return null;
					}

					sf				=	new ShellFolder();
					sf.pidlFQ		=	PIDLManager.GetParentID( pidlFQ );
					pidls			=	new IntPtr[] { PIDLManager.GetLastItem(sfParent.pidlFQ) };
				}

				PropertiesForm				pf			=	new PropertiesForm( sf, fInfo, pidls );

				pf.ShowDialog();

				if ( pf.ActAsInsertFieldForm )
				{
					return pf.InsertingField;
				}
			}
			catch ( PeerNotAccessibleException ) { }
			catch ( Exception e )
			{
				ExceptionWrapper.Show(e, null, null);
			}

			return null;
		}

		private
		ArrayList
		DoAddDocuments()
		{
			// Shows the Win32 open-file dialog with multi-select, then passes the chosen paths to
			// AddFiles and returns its result. It returns null on cancel or error.
			OpenFileName		ofn			=	new OpenFileName();

			try
			{
				ofn.structSize				=	Marshal.SizeOf(ofn);
				ofn.dlgOwner				=	hWnd;
				ofn.filter					=	RC.Labels.AllFiles + "\0*.*\0";
				// A 65536-byte buffer holds 32768 UTF-16 characters, which matches maxFile. The
				// first character is zeroed so the dialog starts with no file name.
				ofn.file					=	Marshal.AllocCoTaskMem(65536);
				Marshal.WriteInt16( ofn.file, 0, (short) 0);
				ofn.maxFile					=	32768;
				ofn.flags					=	LansaRel.Win32.ComCtl.OpenFileName.OFN_ALLOWMULTISELECT | OpenFileName.OFN_EXPLORER | 0x00000004;	// OFN_HIDEREADONLY

				if ( LansaRel.Win32.ComCtl.API.GetOpenFileName( ref ofn ) )
				{
					ArrayList		join	=	new ArrayList();
					IntPtr			p		=	ofn.file;
					String			next;

					// The result is a sequence of null-terminated strings ending in an empty
					// string. The pointer moves forward by (length+1)*2 bytes, which assumes
					// two-byte characters.
					while ( Marshal.ReadInt16(p) != 0 )
					{
						next	=	Marshal.PtrToStringAuto(p);
						p		=	new IntPtr( p.ToInt64() + ( next.Length+1 )*2 );

						join.Add(next);
					}

					// With several files the first string is the directory and the rest are names.
					// For example, "C:\d", "a.txt", "b.txt" gives "C:\d\a.txt" and "C:\d\b.txt". A
					// single selection returns one full path, used as it is.
					bool		oneFile			=	join.Count == 1;
					string[]	files			=	new string[ oneFile ? 1 : join.Count-1 ];
					String		dir				=	"";

					for ( int i=0; i < join.Count; i++ )
					{
						if ( oneFile )	files[i]	=	(string) join[i];
						else	if ( i == 0 )	dir	=	(string) join[i];
						else			files[i-1]	=	dir + '\\' + (string) join[i];
					}

					return AddFiles(files, false, "");
				}

				// When the dialog fails because the buffer is too small, this is turned into an
				// exception so the catch block shows the too-many-files message.
				if ( LansaRel.Win32.ComCtl.API.CommDlgExtendedError() == 12291 )	// FNERR_BUFFERTOOSMALL
				{
					throw	new Exception(RC.Messages.TooManyFilesSelected);
				}
			}
			catch (Exception e) 
			{ 
				ExceptionWrapper.Show( e, null, RC.Exceptions.Add );
			}
			finally
			{
				// The unmanaged buffer is freed on every path, including success, cancel and
				// error.
				if ( ofn.file != IntPtr.Zero ) Marshal.FreeCoTaskMem(ofn.file);
			}

			return null;
		}

		private
		void
		DoCutCopy( bool cut )
		{
			// Puts the selection on the clipboard in the internal document-drop and shell-ID-list
			// formats, plus a drop effect that marks the items as moved or copied. DoPaste reads
			// that effect back.
			if ( count > 0 )
			{
				// The broadcast with no pidls comes before the clipboard changes, so every view
				// learns that the clipboard contents are being replaced.
				ShellFolder.NOTIFY_VIEWS(IntPtr.Zero, SHCNE.EXTENDED_EVENT, IntPtr.Zero, IntPtr.Zero );

				System.Windows.Forms.IDataObject			dataObject	=	new DataObject();
				LansaRelDataFormat dformat	=	new LansaRelDataFormat( sfParent.pidlFQ, pidls, LansaRelDataFormat.eType.CutPaste );

				dataObject.SetData( LansaRelDataFormat.DocumentDropFormat.Name, true, dformat.DocumentDrop  );
				dataObject.SetData( LansaRelDataFormat.ShellIDListArrayFormat.Name, true, dformat.ShellIDList );
				dataObject.SetData( "Preferred DropEffect", true, cut ? ( (int) DragDropEffects.Move ) : ( (int) DragDropEffects.Copy ) );

				Clipboard.SetDataObject( dataObject );

				// For cut, each item is announced to the parent's views separately, presumably so
				// they can show it as cut.
				if ( cut )
				{
					foreach ( IntPtr p in pidls )
					{
						sfParent.NotifyViews( SHCNE.EXTENDED_EVENT, p, IntPtr.Zero );
					}
				}
			}
		}

		private
		ArrayList
		DoPaste( String parameter )
		{
			// The initial move flag comes from the drop command. Clipboard pastes overwrite it
			// with the stored drop effect.
			bool		cut	=	dropContextCmd == DropContextCmd.Move;
			ArrayList	docs	=	new ArrayList();

			try
			{		
				if ( sfParent.IsDropTarget )
				{
					//	drop target folder

					LansaRelDataFormat dformat	=	new LansaRelDataFormat( sfParent.pidlSourceFQ, pidls, LansaRelDataFormat.eType.None );

					// In a drop-target folder the items come from the drag source folder
					// (pidlSourceFQ) and not from the clipboard.
					docs	=	AddDocs( dformat.DocumentDrop, dformat.ShellIDList, cut );
				}
				else
				{
					//	Add FileSystem files

					if ( parameter != null )
					{
						// A non-null parameter is taken as a '|'-separated list of file-system
						// paths, and the clipboard is not read.
						docs	=	AddFiles(parameter.Split('|'), cut, "");
					}
					else if ( Utility.ClipboardIsValid( fInfo.RootFlag == FolderFlag.Templates ) )
					{
						if ( Clipboard.GetDataObject().GetDataPresent(DataFormats.FileDrop) )
						{
							string[]	fileSystemFiles		=	(string[]) Clipboard.GetDataObject().GetData(DataFormats.FileDrop);
							// For a cut, the clipboard is cleared before the paste runs, so a
							// failed or aborted paste cannot be repeated with the same data.
							cut	=	LansaRel.Explorer.Win32Wrapper.API.GetClipboardPreferredDropEffect() == (int) DragDropEffects.Move;

							if ( cut )
							{
								//	after unsuccessful paste, e.g. if the user aborts an operation
								//	it is not possible any more to paste these data from clipboard
								//	so we have to remove this data object
								LansaRel.Win32.Ole.API.OleSetClipboard( IntPtr.Zero );
							}

							docs	=	AddFiles(fileSystemFiles, cut, "");
						}
						else if ( Clipboard.GetDataObject().GetDataPresent(LansaRelDataFormat.DocumentDropFormat.Name) )
						{
							string				documentDrop	=	(string) Clipboard.GetDataObject().GetData( LansaRelDataFormat.DocumentDropFormat.Name );
							string				shellIDList		=	(string) Clipboard.GetDataObject().GetData( LansaRelDataFormat.ShellIDListArrayFormat.Name );

							int					dropEffect		=	(int) Clipboard.GetDataObject().GetData( "Preferred DropEffect" );

							cut	=	dropEffect == (int) DragDropEffects.Move;

							if ( cut )
							{
								//	after unsuccessful paste, e.g. if the user aborts an operation
								//	it is not possible any more to paste these data from clipboard
								//	so we have to remove this data object
								LansaRel.Win32.Ole.API.OleSetClipboard( IntPtr.Zero );

								//	update Cut | Copy drag/drop clipboard on every view
								ShellFolder.NOTIFY_VIEWS(IntPtr.Zero, SHCNE.EXTENDED_EVENT, IntPtr.Zero, IntPtr.Zero );
							}

							docs	=	AddDocs( documentDrop, shellIDList, cut );
						}
					}
				}
			}
			catch (Exception e) 
			{ 
				ExceptionWrapper.Show( e, null, cut ? RC.Exceptions.Move : RC.Exceptions.Copy );
			}

			// Returns an empty list when nothing valid was found or an error was shown.
			return docs;
		}

		/// <param name="documentDrop">
		/// String seperated by '\r'; PeerIdx\rSchemaIdx:PropIdx:Value[|SchemaIdx:PropIdx:Value]\rDocumentID[|DocumentID]
		/// </param>
		/// <param name="shellIDList">
		/// string seperated by '\r'; binary data 1\rbinary data 2
		/// </param>
		private
		ArrayList
		AddDocs(
				string documentDrop,
				string shellIDList,
				bool	moveSource
			   )
		{
			//	at this point the following applies:
			//	- conversion of source peers to destination peer was successful
			//	  that means that the destination peer has the nessesary schemata installed
			//	  but: it could be that the source an the destination schemata differ in the belonging
			//	- conversion of destination check property values to a supported other schema
			//	  was successful

			LansaRelDataFormat		dataFormat		=	new LansaRelDataFormat( documentDrop, shellIDList );

			// tryToCopyFieldValues is set when documents move up into an ancestor folder on the
			// same peer; the values that separated them are then cleared. tryToApplyDocumentType
			// means each document's type must be checked against the destination type.
			bool				tryToCopyFieldValues	=	false;
			bool				tryToApplyDocumentType	=	false;

			string				sourceDocTypeName		=	"";
			string				destDocTypeName			=	"";

			string				msgTitle				=	moveSource ? RC.ContextMenu.Move : RC.ContextMenu.Copy;

			string				sourcePath	=	PIDLManager.GetFullPath( dataFormat.PidlFQ, true );
			string				destPath	=	PIDLManager.GetFullPath( pidlFQ, true );

			ArrayList			checks		=	new ArrayList();
			ArrayList			appShems	=	new ArrayList();

			ArrayList			ptrDocs				=	new ArrayList();
			Hashtable			isContainerFolder	=	new Hashtable();

			string				pidlName	=	PIDLManager.GetPIDLData( dataFormat.Pidls[0] ).Name;
			FolderInfo			sourceFInfo	=	FoldersInfo.GetFolderInfo( sourcePath );
			FolderInfo			destFInfo	=	FoldersInfo.GetFolderInfo( destPath );

			EPeer				sourceEPeer	=	EPeers.GetPeer( dataFormat.PeerIdx );		//	checked by ClipboardContainsValidData()
			EPeer				destEPeer	=	EPeers.GetPeer( destFInfo.PeerIdx );			//	correct by precondition

			sourceDocTypeName				=	dataFormat.DocTypeSchemaName;

			// appShems receives the destination's view-by values. The call also fills
			// destDocTypeName, which stays "" when the destination has no document type.
			appShems						=	FoldersInfo.GetViewByAndAppSchema( destFInfo, ref destDocTypeName );

			// A different source and destination peer means documents are added to another peer,
			// not changed in place.
			bool		isViewMove			=	dataFormat.PeerIdx != destFInfo.PeerIdx;

			//	build viewby items
			for ( int i=0; i < dataFormat.ViewBys.Length; i++ )
			{
				string[]	sval	=	dataFormat.ViewBys[i].Split(':');
				ViewByItem	val		=	new ViewByItem( Convert.ToInt32(sval[0]), Convert.ToInt32(sval[1]), sval[2] );

				bool		concat	=	false;

				if ( !isViewMove )
				{
					for ( int o=0; o < appShems.Count; o++ )
					{
						ViewByItem		vn		=	(ViewByItem) appShems[o];

						if ( vn.SchemaIdx == val.SchemaIdx && vn.PropIdx == val.PropIdx && val.PropValue != null && vn.PropValue == val.PropValue )
						{
							appShems.RemoveAt( o-- );
							concat	=	true;
							break;
						}
					}
				}

				if ( !concat )	checks.Add( val );
			}

			if ( !isViewMove )
			{
				// On the same peer, dropping a folder onto itself is refused.
				if ( sourcePath.CompareTo(destPath) == 0 )
				{
					throw new ExceptionEx( pidlName, RC.Messages.PreventSourceSameDest );
				}

				// A source path that starts with the destination path plus a separator means the
				// destination is an ancestor of the source.
				if ( sourcePath.IndexOf( destPath + '\\' ) == 0 )
				{
					//	try to copy field values because we are in CLASSif
					tryToCopyFieldValues	=	true;
				}
			}

			//	try to apply document type
			if ( destDocTypeName != "" )
			{
				if ( sourceDocTypeName == "" )		tryToApplyDocumentType	=	true;
				else if ( destDocTypeName.CompareTo(sourceDocTypeName) == 0 )	;
				else
				{
					throw new ExceptionEx( pidlName, RC.Messages.PreventChangeDocumentType );
				}
			}
			else if ( tryToCopyFieldValues && sourceDocTypeName != "" )
			{
				throw new ExceptionEx( pidlName, RC.Messages.PreventChangeDocumentType );
			}

			ProgressDialog	progress	=	new ProgressDialog( msgTitle, 3, ShellFolder.GetRootFlag(dataFormat.PidlFQ), destFInfo.RootFlag );

			try
			{
				Hashtable		ptrDocStart		=	new Hashtable();
				Hashtable		docs			=	new Hashtable();

				int		ptrDocId;

				// First pass, which turns every dropped item into document ids. ptrDocStart counts
				// the ids per dropped pidl, and docs maps each id back to its pidl.
				for ( int i=0; i < dataFormat.Pidls.Length && progress.IsActive; i++ )
				{
					PIDLDATA	pid		=	PIDLManager.GetPIDLData( dataFormat.Pidls[i] );

					if ( pid.IsFolder )
					{
						// Dropping a folder into itself or into one of its descendants is refused.
						if ( !isViewMove )
						{
							if ( destPath == sourcePath + '\\' + pid.Name )
							{
								throw new ExceptionEx( pid.Name, RC.Messages.PreventSourceSameDest );
							}

							if ( destPath.IndexOf(sourcePath + '\\' + pid.Name + '\\') == 0 )
							{
								throw new ExceptionEx( pid.Name, RC.Messages.PreventSourceChildDest );
							}
						}
						
						// The query selects non-deleted documents, meaning those whose deleted
						// property equals "0", and then adds one condition for each check.
						RDQL		rootq	=	new RDQL( dataFormat.PeerIdx );
						rootq.AddStatement( sourceEPeer.EDMSSchemaIdx, sourceEPeer.EDMSDeletedPropIdx, RDQLStm.Select );

						rootq.AddStatement( sourceEPeer.EDMSSchemaIdx, sourceEPeer.EDMSDeletedPropIdx, 0.ToString(), RDQLCond.Equal );	

						IntPtr		pidlTest	=	PIDLManager.Concatinate( dataFormat.PidlFQ, dataFormat.Pidls[i] );

						//	is container folder?
						isContainerFolder[dataFormat.Pidls[i]]	=	FoldersInfo.GetFolderInfo( pidlTest );

						PIDLManager.Delete( pidlTest );

						bool		hasClassification	=	false;

						foreach ( ViewByItem val in checks )
						{
							// An empty check value means the folder's own level. A real folder
							// matches its name, with the access-level name swapped for its number.
							// Any other folder matches documents where the property is unset.
							if ( val.PropValue == "" )
							{
								if ( pid.FolderFlag == FolderFlag.RealFolder )
								{
									string					schemaValue	=	pid.Name;

									if ( val.SchemaIdx == sourceEPeer.EDMSSchemaIdx && val.PropIdx == sourceEPeer.EDMSAccessLevelPropIdx )
									{
										//	substitute the access level number
										schemaValue			=	sourceEPeer.GetAccessLevel( pid.Name ).ToString();
									}

									rootq.AddStatement( val.SchemaIdx, val.PropIdx, schemaValue, RDQLCond.Equal );
								}
								else
								{
									rootq.AddStatement( val.SchemaIdx, val.PropIdx, RDQLStm.IsNull );
								}
							}
							else if ( val.SchemaIdx == sourceEPeer.EDMSSchemaIdx && val.PropIdx == sourceEPeer.EDMSPathPropIdx )
							{
								//	all caontents of the container folder are meant
								//	everything on this level (only objectType != document) and everything below as well
								hasClassification	=	rootq.AddStatement( val.SchemaIdx, val.PropIdx, val.PropValue + pid.Name.TrimEnd('\r') + '\\', RDQLCond.Like );
							}
							else
							{
								rootq.AddStatement( val.SchemaIdx, val.PropIdx, val.PropValue, RDQLCond.Equal );
							}
						}

						// A real folder without a path check is still limited to documents under
						// its name.
						if ( pid.FolderFlag == FolderFlag.RealFolder && !hasClassification )
						{
							rootq.AddStatement( sourceEPeer.EDMSSchemaIdx, sourceEPeer.EDMSPathPropIdx, pid.Name.TrimEnd('\r')+'\\', RDQLCond.Like );
						}

						// With a source document type, only files with that extension are matched.
						if ( sourceDocTypeName != null && sourceDocTypeName != "" )
						{
							rootq.AddStatement( sourceEPeer.FILESchemaIdx, sourceEPeer.FILEExtensionIdx, sourceDocTypeName, RDQLCond.Equal );
						}

						LansaRel.Rdf.RDF	s	=	sourceEPeer.Peer.Documents.Search( rootq.Query, "" );

						ptrDocs.AddRange( s.Subjects );

						ptrDocStart		[ dataFormat.Pidls[i] ]			=	s.Subjects.Count;
						foreach ( int docId in s.Subjects ) docs	[ docId ]			=	dataFormat.Pidls[i];
					}
					else
					{
						// A plain document item contributes exactly its own id.
						ptrDocs.Add( pid.DocId );
						ptrDocStart		[ dataFormat.Pidls[i] ]	=	1;
						docs			[ pid.DocId ]			=	dataFormat.Pidls[i];
					}
				}

				progress.Count	=	ptrDocs.Count;

				int		lastIndex	=	sourcePath.LastIndexOf('\\');
				progress.From	=	sourcePath.Substring(lastIndex+1, sourcePath.Length - lastIndex -1 );
				progress.To		=	destFInfo.Name;

				LansaRel.Rdf.RDF	rdf	=	null;

				// For a cross-peer drop, one RDF description holding every destination view-by
				// value is built once and reused for each added document. A read-only destination
				// property stops the whole operation.
				if ( isViewMove )
				{
					//	Acting as drop for folder VIEWS
					//	this is the easy part

					rdf		=	new LansaRel.Rdf.RDF();

					//	use ArrayList appShemas because it stores the complete destination documentSpace schema
					//	and the checks may be incomplete. At least in the case where the destination view does not
					//	exist

					foreach ( ViewByItem val in appShems )
					{
						ESchema			schema		=	(ESchema) destEPeer.Schemas[ val.SchemaIdx ];
						PropSpec		prop		=	(PropSpec) schema.Properties[ val.PropIdx ];

						if ( prop.IsReadonly )
						{
							throw new Exception( schema.Label + ':' + prop.Label + ' ' + RC.Messages.PropertyReadOnly );
						}

						rdf.SetStatement( 0, schema.Urn + prop.ID, val.PropValue );
					}
				}

				Document			sDoc	=	null;

				// Second pass: each collected document is checked, its path is rewritten, and it
				// is then moved, copied, or added to the destination peer. The progress bar is
				// stepped twice per document.
				for ( int i=0; i < ptrDocs.Count && progress.IsActive ; i++ )
				{
					ptrDocId			=	(int) ptrDocs[i];

					sDoc				=	sourceEPeer.Peer.Documents.Get( ptrDocId );

					progress.Current	=	sDoc.Name;

					if ( tryToApplyDocumentType )
					{
						string		documentType	=	sourceEPeer.Peer.DocumentsType.Get( sDoc.Extension );

						if ( String.Compare(documentType, destDocTypeName, true) != 0 )
						{
							//	document is not sutiably for destination shortdescription
							throw new ExceptionEx( sDoc.Name, RC.Messages.PreventChangeDocumentType );
						}
					}

					//	determine classification path

					string				converted;

					string				pd	=	sDoc.GetPropertyValue( "EDMS", "Path" );
					string				pt	=	"";

					// pt becomes the value of the last path check, or "" when there is none.
					foreach (ViewByItem val in checks)
					{
						if ( val.SchemaIdx == sourceEPeer.EDMSSchemaIdx && val.PropIdx == sourceEPeer.EDMSPathPropIdx )
						{
							pt	=	Convert.ToString( val.PropValue );
						}
					}

					// The source classification prefix is replaced by the destination's static
					// path. For example, pt "A\", document path "A\B\" and StaticPath "X\" give
					// "X\B\".
					if ( pd.StartsWith(pt) )
					{
						//	cut classification
						pd	=	pd.Remove(0, pt.Length);
					}

					converted		=	destFInfo.StaticPath + pd;

					if ( isViewMove )
					{
						progress.Inc();

						if ( !progress.IsActive ) break;

						rdf.SetStatement( 0, "http://www.lansarel.com/schemas/EDMS#Path", converted );

						// When the user answers No for this document, it is skipped. Its pidl
						// counter is not decremented, so that item is never reported as deleted.
						if ( DialogResult.No == EPeers.AddDocument(progress, destEPeer.Peer, sDoc, rdf, eAddDocumentOption.None, out sDoc) ) continue;

						progress.Inc();

						if ( !progress.IsActive ) break;
					}
					else
					{
						//	is difference between applied checkboxes and existing values
						ArrayList		valueCheck	=	tryToCopyFieldValues ? checks : appShems;

						//	remove common and subsequents
						foreach ( ViewByItem val in valueCheck )
						{
							ESchema		schema	=	(ESchema) sourceEPeer.Schemas[ val.SchemaIdx ];

							sDoc.SetPropertyValue( schema.ID, ((PropSpec)schema.Properties[ val.PropIdx ]).ID, tryToCopyFieldValues ? "" : val.PropValue );

							//	ACCESSLEVEL must be set here because the AddDocument function only sets the
							//	schema values but does not set document access level because we do not
							//	want to get more security problems with subqueries from the schema level.
							//	
							//	NOTE: setting document access directly to 0 will fail when moving to a "more
							//	secure" peer. The access level values on the destination peer will be calculated
							//	from the server shortdescription.
							if ( moveSource && val.SchemaIdx == sourceEPeer.EDMSSchemaIdx && val.PropIdx == sourceEPeer.EDMSAccessLevelPropIdx )
							{
								sDoc.AccessLevel	=	tryToCopyFieldValues ? 0 : Convert.ToInt32( val.PropValue );
							}
						}

						if ( pd != converted )	sDoc.SetPropertyValue( "EDMS", "Path", converted );

						progress.Inc();

						if ( !progress.IsActive ) break;

						//	write meta-data
						if ( moveSource )
						{
							sDoc.WriteMetadata();
						}
						else
						{
							if ( DialogResult.No == EPeers.AddDocument(progress, sDoc.Peer, sDoc, null, eAddDocumentOption.None, out sDoc) ) continue;
						}

						progress.Inc();

						if ( !progress.IsActive ) break;
					}

					IntPtr			pidl				=	(IntPtr) docs[ptrDocId];

					// After a move, each pidl's counter drops by one for each document processed.
					// When it reaches 0 the item is reported deleted, and a folder also gets a
					// flushed RMDIR notice and is removed from the cached source children.
					if ( moveSource )
					{
						//	refresh source view

						ptrDocStart[pidl]	=	((int) ptrDocStart[pidl]) - 1;

						if ( ((int) ptrDocStart[pidl]) == 0 )
						{
							if ( sfParent.IsDropTarget )
							{
								sfParent.NotifyViews( SHCNE.DELETE, pidl, IntPtr.Zero );
							}
							else
							{
								ShellFolder.NOTIFY_VIEWS( IntPtr.Zero, SHCNE.DELETE, pidl, IntPtr.Zero );
							}

							if ( PIDLManager.GetPIDLData(pidl).IsFolder )
							{
								IntPtr		pidlFolder	=	PIDLManager.Concatinate( dataFormat.PidlFQ, pidl );
								LansaRel.Win32.Shell.API.SHChangeNotify( (int) SHCNE.RMDIR, (uint) SHCNF.FLUSH, pidlFolder, IntPtr.Zero );
								PIDLManager.Delete( pidlFolder );

								if ( sourceFInfo != null )
								{
									sourceFInfo.Childs.Remove( isContainerFolder[pidl] );
								}
							}
						}
					}

					uRet	++;
					opDone	=	true;
				}

				// After a same-peer move the source folder entry is updated. A virtual destination
				// is walked up to its first non-virtual ancestor, which is then updated using the
				// last processed document.
				if ( !isViewMove && moveSource )
				{
					ShellFolder.DeleteDocumentFolder(sourceFInfo, null);

					if ( destFInfo.Flag == FolderFlag.VirtualFolder )
					{
						while ( destFInfo.Flag == FolderFlag.VirtualFolder ) destFInfo	=	destFInfo.Parent;
						ShellFolder.AddDocumentFolder(destFInfo, sDoc);
					}
				}
			}
			catch (Exception e)
			{
				progress.End();
				throw e;
			}

			progress.End();

			if ( opDone )
			{
				ShellFolder.UPDATE_DIR( this.pidlFQ, fInfo, true );
			}

			// Returns every collected id, including documents skipped by the user or left
			// unprocessed after a cancel.
			return ptrDocs;
		}
	}
}
