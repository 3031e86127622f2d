/*
 * Carries out the document commands of a shell context menu: open, return, finalize, cancel
 * finalizing, undo checkout, remove or restore versions, create shortcut files, and delete or
 * shred. Each command walks the first `count` entries of the selected `pidls` and decodes each
 * with PIDLManager.GetPIDLData. It drives a ProgressDialog whose IsActive flag ends the loop once
 * the user cancels. It adds one to the shared `uRet` for each item that succeeds. An exception on
 * one item is shown through ExceptionWrapper and stops the remaining items. The methods share
 * instance state: `count`, `pidls`, `sfParent`, `iCmd`, `hWnd`, `fInfo`, `extPrgs`, `forSubView`
 * and `opDone`.
 */
using System;
using System.IO;
using File = System.IO.File;
using System.Drawing.Imaging;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

using System.Windows.Forms;

using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Rdf;
using LansaRel.Util;
using LansaRel.Win32;
using LansaRel.Win32.Shell;

namespace LansaRel.Explorer
{
	/// <summary>
	///		ContextMenu基本クラス
	/// </summary>
	public partial class ContextMenu : IShellExtInit, IContextMenu, IContextMenu2
	{
		//////////////////////// private メンバ(操作対象) ////////////////////////

		// Open(起動)時の遂行結果に応じて、open～infored情報を保持。
		private ArrayList DoOpen(OpenWithList.AssociatedProgramInfo api)
		{
			// Collects one entry per opened item: the open activity ID (an int) for documents
			// opened through an activity, or the string from DoOpenVersion for read-only copies,
			// so callers get both types in one list.
			ArrayList wrl = new ArrayList();

			SHELLEXECUTEINFO sei;
			sei = new SHELLEXECUTEINFO();
			// ShellExecuteEx needs cbSize set to the marshalled size of the structure; the same
			// structure is reused for every folder in the selection.
			sei.cbSize = Marshal.SizeOf(sei);
			sei.hwnd  = hWnd;
			sei.nShow = 1; // SW_SHOWNORMAL
			sei.lpVerb = GetShellExecuteVerb( "open" );

			PIDLDATA pidlData;
			// The parent's last PIDL item supplies the progress source name and root flag; if it
			// cannot be decoded, the product title and flag 0 are used instead.
			pidlData = PIDLManager.GetPIDLData( PIDLManager.GetLastItem( sfParent.pidlSourceFQ ) );
			string from = (pidlData != null)? pidlData.Name : RC.MainLayout.LansaRel;
			int RootFlag = (pidlData != null)? pidlData.FolderFlag : 0;
			// A caller-supplied progress dialog (`extPrgs`) is reused when present, so several
			// operations can share one dialog; otherwise a new one is created with `count` items.
			ProgressDialog p = (extPrgs != null)? extPrgs : new ProgressDialog( count, 3, from, RC.MainLayout.Workspace, RootFlag , FolderFlag.WorkspaceTop );

			for ( int i = 0; i < count && p.IsActive; i++ )
			{
				pidlData = PIDLManager.GetPIDLData( pidls[i] );
				p.Current = pidlData.Name;

				// フォルダの場合(Shell言語によるフォルダを開く)
				if ( pidlData.IsFolder ){
					// Folders are handed to the shell only under this condition; any other folder
					// item is skipped by the continue below without counting.
					if ( !sfParent.IsDropTarget && iCmd == 3 ){ // ドロップターゲットじゃなかったら再起的にしないと何も動作しない
						Global.LastFocusInBar = false;
						// The concatenated fully qualified PIDL is allocated here and freed right
						// after the call; the "folder" class with SEE_MASK_CLASSNAME makes the
						// shell open it as a folder.
						sei.lpIDList = PIDLManager.Concatinate( sfParent.pidlFQ, pidls[i] );
						sei.fMask	  = SEE_MASK.SEE_MASK_IDLIST | SEE_MASK.SEE_MASK_CLASSNAME;
						sei.lpClass = "folder";

						API.ShellExecuteEx( ref sei );
						
						PIDLManager.Delete( sei.lpIDList );
						++uRet;
					}
					continue;
				}
				// ファイルの場合
				// 展開
				try{
					// Extension rules are skipped for explore and to-open. A DisabledRun extension
					// throws, which reaches the catch and ends the whole loop. A PromptedRun
					// extension only skips this item unless the user answers Yes. Extensions are
					// compared upper-cased, e.g. "a.exe" gives ".EXE".
					if ( iCmd != OpenCommandID.CI_EXPLORE && iCmd != OpenCommandID.CI_TOOPEN )
					{
						// 禁則拡張子
						if ( Global.SpecialExts.DisabledRun.Contains( Path.GetExtension( pidlData.Name ).ToUpper() ) ){
							throw new Exception( RC.Messages.OpenRunPrevent );
						}
						// 監査拡張子
						else if ( Global.SpecialExts.PromptedRun.Contains( Path.GetExtension( pidlData.Name ).ToUpper() ) ){
							DialogResult dr = p.MessageBox( string.Format( RC.Messages.OpenRunPrompt , pidlData.Name ) , RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question );
							if ( dr != DialogResult.Yes ){
								continue;
							}
						}
					}

					Core.Peer fPeer = null;
					// `forSubView` is an instance field, so the value from the last processed item
					// remains after the method returns.
					forSubView = ( pidlData.DocStatus == Status.Received );
					// The peer is resolved only for roots that are not activity-ID based, for
					// received items, or for the deleted-activity root; in other roots `fPeer`
					// stays null.
					if ( !FolderFlag.IsActivityIDBased(sfParent.SourceRootFlag) || forSubView || sfParent.SourceRootFlag == FolderFlag.DeletedActivityTop){
						fPeer = EPeers.GetPeer(pidlData.PeerIdx).Peer;
					}
					Document doc = null;
					int openActId = 0;
					bool isMine = false, originalDoc = false;
					// Advancing the dialog first lets a cancel made during the previous step stop
					// the loop before any work on this item.
					p.Inc();
					if ( !p.IsActive ){
						break;
					}
					// Received documents are routed through the SubView root whatever their real
					// root is.
					int switchRoot = (forSubView)? FolderFlag.SubView : sfParent.SourceRootFlag;

					switch (switchRoot)
					{
						// ローカルから開く
						case FolderFlag.WorkspaceTop:
							// In the workspace the item's DocId already names the local open
							// activity, so no document is loaded and `doc` stays null.
							openActId = pidlData.DocId;
							originalDoc = true;
							break;

						// 受信から開く
						case FolderFlag.ReceivedTop:
							// Unsafe extensions in the received folder are skipped silently.
							// PickUpReceived returns the document and, through the out parameter,
							// its open activity ID.
							if ( Global.SpecialExts.UnSafe.Contains( Path.GetExtension( pidlData.Name ).ToUpper() ) ){
								continue;
							}
							doc = EPeers.PickUpReceived( p, null, pidlData.DocId, out openActId);
							originalDoc = true;
							break;

						// その他
						default:
							// Only openable roots or root 4 get here; every other root skips the
							// item through the continue at the end of this case.
							if ( FolderFlag.IsOpenAbleRoot(switchRoot) || switchRoot == 4 ){
								if ( switchRoot == FolderFlag.DeletedActivityTop ){
									// In the deleted-activity root the item's DocId holds an
									// activity ID; it is replaced in place by that activity's
									// document ID so the lookups below use a document ID.
									pidlData.DocId = Core.Peers.LocalPeer.Activities.Get(pidlData.DocId).DocID;
								}
								doc =  fPeer.Documents.Get( pidlData.DocId );
								// A non-zero result means the document already has a local open
								// activity.
								openActId = OpenDocInfo.GetOpenActId( pidlData.DocId, doc.Peer.Name );

								// チェックアウト情報を調べる
								Core.Activity checkOutAct = null;
								// The checkout activity is looked up only for checked-out
								// documents, by action, document ID and last version.
								if ( doc.Status == eDocumentStatus.CheckedOut ){
									checkOutAct = fPeer.Activities.Get( eAction.CheckOut, doc.ID, doc.LastVersion );
								}
								DialogResult dr = DialogResult.None;

								// ローカルに開かれている
								if ( openActId != 0 ){
									// If the local copy still exists, explore stops with a message
									// and other commands ask whether to open it from the
									// workspace. If the file is gone, the loop is aborted.
									if ( File.Exists( OpenDocInfo.GetLocalPath( doc.ID, openActId, doc.Name ) ) ){
										if ( iCmd == OpenCommandID.CI_EXPLORE ){
											dr = p.MessageBox( string.Format( RC.Messages.AlreadyInWorkspase, pidlData.Name ), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop );
											// The OK answer of the stop message is replaced by
											// Abort so the remaining items are dropped.
											dr = DialogResult.Abort;
										} else {
											dr = p.MessageBox( string.Format( RC.Messages.AlreadyInWorkspase, pidlData.Name ) + " " + RC.Messages.OpenFromWorkspaseConfirm, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question );
										}
									} else {
										p.MessageBox( string.Format( RC.Messages.AlreadyInWorkspase, pidlData.Name ) + " " + RC.Messages.FileNoInWorkspace, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop );
										dr = DialogResult.Abort;
									}
								}
								// 自アクターでチェックアウトされているか、開かれていない
								else if ( checkOutAct == null || checkOutAct.ActorID == fPeer.Actor.ID ){
									isMine = true;
									// Creates a new open activity for this actor; the second
									// argument is true only for embed and print.
									openActId = doc.Open( false, iCmd == OpenCommandID.CI_EMBED || iCmd == OpenCommandID.CI_PRINT );
									p.Inc();

									// Explore only opens and, when no checkout exists yet, checks
									// the document out; `dr` stays None, so nothing is launched
									// for it.
									if ( iCmd == OpenCommandID.CI_EXPLORE ){
										// 非ドキュメントスペースからチェックアウトの場合に、ActIDを取り直して再設定
										if ( checkOutAct == null ){
											doc.CheckOut();
										}
									} else {
										dr = DialogResult.Yes;
									}
								}
								// 他アクターでチェックアウトされている
								else {
									if ( iCmd == OpenCommandID.CI_EXPLORE){
										p.MessageBox( string.Format( RC.Messages.AlreadyCheckedOut, pidlData.Name, checkOutAct.ActorName ), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop );
										dr = DialogResult.Abort;
									} else if ( p.MessageBox( string.Format( RC.Messages.AlreadyCheckedOut, pidlData.Name, checkOutAct.ActorName ) + " " + RC.Messages.OpenReadOnlyCopyConfirm, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes ) {
										string pid = DoOpenVersion( pidlData, doc.GetVersion( null ), fInfo.FullyQualifiedPath, iCmd );
										if ( pid == null ){
											dr = DialogResult.Abort;
										} else {
											wrl.Add( pid );
											++uRet;
										}
									}
								}
								// Yes leaves the switch and goes on to the launch below. Abort
								// sets `i` to `count`, so the loop ends after the continue. Any
								// other answer just skips this item.
								if ( dr == DialogResult.Yes ){
									break;
								}
								if ( dr == DialogResult.Abort ){
									i = count;
								}
								continue;
							}
							continue;
					} // switch
				
					// 開くまでの事前作業確定
					Core.Activity openAct = Core.Peers.LocalPeer.Activities.Get(openActId);
					// If a process already has this document open, IsOpenedByProcess shows
					// TwiceOpenPrevent and the item is skipped.
					if ( Global.IsOpenedByProcess(p, openAct.DocID, openAct.SourcePeerName, RC.Messages.TwiceOpenPrevent)){
						continue;
					}
					// The activity ID is recorded before the launch.
					wrl.Add( openActId );

					// To-open only records the document against this process and starts nothing;
					// the other commands launch it through StartDocProcessThread.
					if ( iCmd == OpenCommandID.CI_TOOPEN ){
						// The entry is registered against the current process's ID and name.
						OpenDocInfo odi = new OpenDocInfo( doc, openAct, isMine, System.Diagnostics.Process.GetCurrentProcess().Id, System.Diagnostics.Process.GetCurrentProcess().ProcessName, true, originalDoc, false );
						Global.OpenDocs.Add( odi );
					} else {
						// The document, its open activity, the item's fully qualified PIDL and the
						// chosen program `api` are passed on. `isMine` fills two arguments, and
						// the last argument again flags embed or print.
						new StartDocProcessThread(p, doc, openAct, PIDLManager.Concatinate( pidlFQ, pidls[i]), api, isMine, isMine, originalDoc, iCmd == OpenCommandID.CI_EMBED || iCmd == OpenCommandID.CI_PRINT);
					}
					++uRet;
				
					p.Inc();
				} catch ( System.Exception e ){
					ExceptionWrapper.Show( e, p, RC.Exceptions.Open, pidlData.Name );
					if ( extPrgs != null ){
						p.End();
					}
					break;
				}
			}
			
			// Only a dialog created by this method is ended here; on a normal exit a supplied
			// `extPrgs` is left open for its owner.
			if ( extPrgs == null ){
				p.End();
			}

			return wrl;
		}

		/// <summary>
		/// Reverses an open. If no document object is given, the open activity is reactivated as an
		/// Open by the local actor, and the local copy and its folder are deleted. Otherwise the
		/// document's UndoOpen is used. Every exception is swallowed, so callers cannot tell
		/// whether the undo succeeded.
		/// </summary>
		internal static void UndoOpenedDocument ( Document doc, Activity openAct ) 
		{
			try {
				//未返却の場合
				if (doc == null) {
					openAct.Activate( false, eAction.Open, Core.Peers.LocalPeer.Actor);
					//ファイルを削除する					
					try {
						FileInfo fi = new FileInfo( OpenDocInfo.GetLocalPath( openAct ) );
						fi.Delete();
						// The directory is removed recursively, taking everything else in the
						// folder that held the opened copy with it.
						Directory.Delete(fi.DirectoryName, true);
					}
					catch{}
				} else {
					doc.UndoOpen( openAct.ID );
				}
			} catch {}
		}

		/// <summary>
		/// Returns OK after a successful return, and Cancel when the user declines, the file is
		/// locked or the operation was cancelled. It returns No when the open copy was discarded.
		/// When the user keeps the copy, it returns EPeers.AddDocument's result, or Cancel if no
		/// default space exists.
		/// </summary>
		private static DialogResult ReturnDoc ( Document doc, Activity openAct, ProgressDialog prgs, bool auto, bool manualRetrun, bool ignoreVCE )
		{
			string docName = openAct.DocName;
			string srcPeer = openAct.SourcePeerName;
			
			// For a negative document ID, the source peer is taken from the Return activity
			// recorded under that ID.
			if (openAct.DocID < 0) {
				srcPeer = Core.Peers.LocalPeer.Activities.Get(
					eAction.Return,
					openAct.DocID).SourcePeerName;
			}
			
			// The progress destination is changed only for a non-empty remote peer name.
			if (srcPeer != Core.Peers.LocalPeer.Name && srcPeer != null && srcPeer != "" ){
				prgs.To = srcPeer;
			}
			
			// With `auto` set, no confirmation is shown; otherwise only a Yes from the
			// ReturnConfirm form continues.
			auto = auto || prgs.ConfirmForm( string.Format( RC.Messages.ReturnConfirm , docName ), eOption.ReturnConfirm ) == DialogResult.Yes; 
			if ( !auto ){
				return DialogResult.Cancel;
			}
			
			int peerIndex;
			Core.Peer peer;
			Global.FileStatus status;
			
			try
			{
				// Without a document, the source peer is registered or found via AddPeer with the
				// activity's peer name and receiver ID, and the document is loaded from it.
				if ( doc == null ){
					peerIndex = EPeers.AddPeer( openAct.SourcePeerName, openAct.ReciverACRID );
					peer = EPeers.GetPeer( peerIndex ).Peer;
					doc = peer.Documents.Get( openAct.DocID );
					prgs.Inc();
				}

				status = Global.GetFileStatus( OpenDocInfo.GetLocalPath( openAct )) ;
				// A locked local file, e.g. one still open in an editor, cannot be returned, so
				// the method stops with Cancel.
				if ( status == Global.FileStatus.Lock ){ // ロックされていた場合、処理進めない
					prgs.MessageBox( string.Format( RC.Messages.InuseFileReturnPrevent, doc.Name ), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop );
					return DialogResult.Cancel;
				}

				// 3.7.22 : 移動コミット禁止拡張子
				if ( manualRetrun && Global.SpecialExts.ManualReturn.Contains( Path.GetExtension( docName ).ToUpper() ) ){
					throw new Exception("UndoOpenNoReturn");
				}

				EPeers.ReturnDocument( prgs, doc, openAct.ID, ignoreVCE );
				prgs.Inc();
				return DialogResult.OK;
			} 
			catch (System.Exception e)
			{
				// The catch maps the failure to two choices: `origin` re-adds the local copy as a
				// new document, and `noReturn` undoes the open.
				bool origin = false, noReturn = false;

				// 中止
				if ( e.Message == eMessage.OperationCanceled){
					// A user cancellation is recognised by its message text and leaves everything
					// as it is.
					return DialogResult.Cancel;
				}
				// 返却の必要がない
				else if ( e.Message == "UndoOpenNoReturn" ){
					noReturn = true;
				}
				// 対象ファイルが存在しない
				else if ( e.InnerException is FileNotFoundException ){
					// When the local file is missing, Yes discards the open; No leaves it and
					// returns Cancel.
					if (prgs.MessageBox( string.Format(RC.Messages.NotExistFileReturnPrevent, doc.Name), RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes){
						noReturn = true;
					}
				}
				// 返却できない
				else {
					// Yes keeps the copy as a new document, No discards it, and Cancel (the
					// default button) changes nothing and returns Cancel.
					switch ( prgs.MessageBox( string.Format(RC.Messages.NotPossibleReturnPrevent, docName, e.Message) , RC.MainLayout.LansaRel, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3 ) ){
						case DialogResult.Yes:
							origin = true;
							noReturn = true;
							break;
						case DialogResult.No:
							noReturn = true;
							break;
					}
				}

				if (origin) {
					if (EPeers.DefaultPeer == null) {
						prgs.MessageBox(RC.Messages.DefaultSpaceNotAvailable, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
						return DialogResult.Cancel;
					}
					else {
						// The local copy is added to the default space without any further undo of
						// the open.
						return EPeers.AddDocument(prgs, EPeers.DefaultPeer.Peer, OpenDocInfo.GetLocalPath( openAct ), null, eAddDocumentOption.None, out doc);
					}
				}

				if ( noReturn ){
					UndoOpenedDocument( doc, openAct );
				}
				// Without `noReturn` the result is Cancel, which makes DoReturn stop.
				return (noReturn)? ( (origin)? DialogResult.Yes : DialogResult.No ) : DialogResult.Cancel;
			}
		}
	
		// Return(返却指示)の遂行。
		private void DoReturn()
		{
			// The progress shows a move from the workspace to the document space.
			ProgressDialog p = new ProgressDialog( count , 3, RC.MainLayout.Workspace, RC.MainLayout.DocumentSpace, FolderFlag.WorkspaceTop, 2);

			for ( int i = 0; i < count && p.IsActive; i++ )
			{
				PIDLDATA pidlData;
				pidlData = PIDLManager.GetPIDLData( pidls[i] );
				p.Current = pidlData.Name;

				// 指定コマンドがActivity(not Folder)の場合
				if ( !pidlData.IsFolder ){
					
					try{
						// In this view the item's DocId is a local activity ID.
						Core.Activity openAct = Core.Peers.LocalPeer.Activities.Get( pidlData.DocId );

						// A document still held by a process stops the whole return loop, not just
						// this item.
						if ( Global.IsOpenedByProcess( p, openAct.DocID, openAct.SourcePeerName, RC.Messages.ExplicitReturnPrevent ) ){
							break;
						}

						// The document is resolved inside ReturnDoc, no confirmation is asked, and
						// no manual-return rule applies. Cancel stops the loop; OK, Yes and No all
						// count as done.
						if ( ReturnDoc( null, openAct, p, true, false, false ) == DialogResult.Cancel ){
							break;
						}

						p.Inc();
						++uRet;
					} catch (System.Exception e) {
						ExceptionWrapper.Show( e, p, RC.Exceptions.Return, pidlData.Name );
						break;
					}
				}
			}
			p.End();
		}

		// Finalize(確定指示)の遂行。
		private void DoFinalize()
		{
			// The dialog is initialised from the first selected item, which is reused in the loop
			// for index 0.
			PIDLDATA pd = PIDLManager.GetPIDLData( pidls[0] );
			Core.Document fDoc = EPeers.GetPeer( pd.PeerIdx ).Peer.Documents.Get( pd.DocId );

			// This local `count` hides the field and counts only documents. Example: two files and
			// one folder give 2, so the dialog is told several documents are selected.
			int count = 0;
			for (int i = 0; i < this.count; i++) {
				if ( !PIDLManager.GetPIDLData( pidls[i] ).IsFolder ){
					count ++;
				}
			}

			object fDialog;

			// The dialog is loaded by reflection from the bin directory. ShowDialog gets the
			// document, the several-documents flag and two false flags, and any result other than
			// OK abandons the command.
			Assembly lansaRel = Assembly.LoadFrom( LansaRel.Core.Environment.Path.Bin + "LansaRel.ComDlg32.dll" );
			fDialog = lansaRel.CreateInstance("LansaRel.ComDlg32.FinalizeDocumentDialog");

			// コマンド起動, disableItems
			if ( DialogResult.OK != (DialogResult)fDialog.GetType().InvokeMember("ShowDialog", BindingFlags.InvokeMethod, null, fDialog, new object[]{fDoc, count > 1, false, false}) ){
				return;
			}

			DateTime expiryDate;
			bool deleteMinors;
			string comment;
			
			// The settings are read once and applied unchanged to every selected document.
			expiryDate = (DateTime)fDialog.GetType().GetProperty("ExpiryDate").GetValue(fDialog, null );
			deleteMinors = (bool)fDialog.GetType().GetProperty("DeleteMinors").GetValue(fDialog, null );
			comment = (string)fDialog.GetType().GetProperty("Comment").GetValue(fDialog, null );
			
			ProgressDialog p = new ProgressDialog( this.count , 3, fInfo.Name, "", 13, 13 );

			for ( int i = 0; i < this.count && p.IsActive; i++ )
			{
				pd = PIDLManager.GetPIDLData( pidls[i] );
				p.Current = pd.Name;
				// 指定コマンドがActivity(not Folder)の場合
				if ( !pd.IsFolder ){
					try{
						Core.Document doc = (i == 0)? fDoc : EPeers.GetPeer(pd.PeerIdx).Peer.Documents.Get( pd.DocId );

						//確定処理中状態へ移行
						p.Inc();
						if ( !p.IsActive ){
							break;
						}
						
						// Each document advances the dialog three times, the same 3 given to its
						// constructor.
						doc.Finalize( expiryDate, deleteMinors, comment );
						p.Inc();
						p.Inc();
						++uRet;
						
					}catch (System.Exception e) {
						ExceptionWrapper.Show( e, p, RC.Exceptions.Finalize, pd.Name );
						break;
					}
				}
			}
			p.End();
		}
		
		// CancelFinalize(確定取消指示)の遂行。
		private void DoCancelFinalize()
		{
			// One confirmation covers the whole selection; without it nothing is shown or changed.
			if ( ConfirmMessage( RC.Messages.CancelFinalizeConfirm ) ){
				ProgressDialog p = new ProgressDialog( count , 3, fInfo.Name, "", 13, 13 );

				for ( int i = 0; i < count && p.IsActive; i++ )
				{
					PIDLDATA pidlData;
					pidlData = PIDLManager.GetPIDLData( pidls[i] );
					p.Current = pidlData.Name;
					// 指定コマンドがActivity(not Folder)の場合
					if ( !pidlData.IsFolder  ){
						try{
							Core.Document doc = EPeers.GetPeer(pidlData.PeerIdx).Peer.Documents.Get( pidlData.DocId );
							p.Inc();
							if ( !p.IsActive ){
								break;
							}
							doc.CancelFinalizing();
							p.Inc();
							p.Inc();
							++uRet;
						}catch (System.Exception e) {
							ExceptionWrapper.Show( e, p, RC.Exceptions.CancelFinalize , pidlData.Name );
							break;
						}
					}
				}
				p.End();
			}
		}
		
		// UndoCheckout(チェックアウト解消指示)の遂行。
		private void DoUndoCheckout()
		{
			// Follows the same per-document pattern as cancel finalizing: one confirmation, then
			// each checkout undone in turn, with the first failure ending the loop.
			if ( ConfirmMessage( RC.Messages.UndoCheckoutConfirm ) ){
				ProgressDialog p = new ProgressDialog( count , 3, fInfo.Name, "", 13, 13);

				for ( int i = 0; i < count && p.IsActive; i++ )
				{
					PIDLDATA pidlData;
					pidlData = PIDLManager.GetPIDLData( pidls[i] );
					p.Current = pidlData.Name;
					// 指定コマンドがActivity(not Folder)の場合
					if ( !pidlData.IsFolder ){
						try{
							Core.Document doc = EPeers.GetPeer(pidlData.PeerIdx).Peer.Documents.Get( pidlData.DocId );
							p.Inc();
							if ( !p.IsActive ){
								break;
							}
							doc.UndoCheckout();
							p.Inc();
							p.Inc();
							++uRet;
						}catch (System.Exception e) {
							ExceptionWrapper.Show( e, p, RC.Exceptions.UndoCheckout , pidlData.Name );
							break;
						}
					}
				}
				p.End();
			}
		}
		
		// RemoveVersion(版の削除)の遂行。
		private void DoRemoveVersion(string version)
		{
			// Collaps is always called with `rename` false here.
			bool rename = false;
			
			// 確認メッセージ
			string msg = string.Format( RC.Messages.RemoveVersionConfirm , Core.Version.Trim(version) );
			// `version` is either a version string or the name of eCollaps.Minors or
			// eCollaps.Previous, and those two names select their own confirmation text.
			if ( version == eCollaps.Minors.ToString() )
			{
				msg = RC.Messages.RemoveAllMinorConfirm;
			}
			else if ( version == eCollaps.Previous.ToString() )
			{
				msg = RC.Messages.RemoveAllPreviousConfirm;
			}
			// Only an explicit No stops the command; every other result goes on to remove
			// versions.
			if ( MessageBox2.Show(
				msg,
				RC.MainLayout.LansaRel,
				System.Windows.Forms.MessageBoxButtons.YesNo,
				System.Windows.Forms.MessageBoxIcon.Exclamation
				) == System.Windows.Forms.DialogResult.No ){
				return;
			}

			ProgressDialog p = new ProgressDialog( count , 3, fInfo.Name, "", 13, 13);

			for ( int i = 0; i < count && p.IsActive ; i++ )
			{
				PIDLDATA pidlData;
				pidlData = PIDLManager.GetPIDLData( pidls[i] );
				p.Current = pidlData.Name;
				// 指定コマンドがActivity(not Folder)の場合
				if ( !pidlData.IsFolder ){
					try{
						Core.Document doc = EPeers.GetPeer(pidlData.PeerIdx).Peer.Documents.Get( pidlData.DocId );
						p.Inc();
						if ( !p.IsActive ){
							break;
						}
						doc.Collaps( version, rename );
						p.Inc();
						// The new version count and status are copied into the decoded item data
						// after each removal.
						pidlData.DocVersionCount = doc.VersionCount;
						pidlData.DocStatus = (int)doc.Status;
						p.Inc();
						++uRet;
					} catch ( System.Exception e ){
						ExceptionWrapper.Show( e, p, RC.Exceptions.RemoveVersions , pidlData.Name );
						break;
					}
				}
			}
			p.End();
		}

		// RestoreVersion(版の復元)の遂行。
		private void DoRestoreVersion(string version)
		{
			// Unlike removal, restoring asks for no confirmation.
			ProgressDialog p = new ProgressDialog( count , 3, fInfo.Name, "", 13, 13);

			for ( int i = 0; i < count && p.IsActive ; i++ )
			{
				PIDLDATA pidlData;
				pidlData = PIDLManager.GetPIDLData( pidls[i] );
				p.Current = pidlData.Name;
				// 指定コマンドがActivity(not Folder)の場合
				if ( !pidlData.IsFolder ){
					try{
						Core.Document doc = EPeers.GetPeer(pidlData.PeerIdx).Peer.Documents.Get( pidlData.DocId );
						p.Inc();
						if ( !p.IsActive ){
							break;
						}
						doc.Restore( version );
						p.Inc();
						pidlData.DocVersionCount = doc.VersionCount;
						pidlData.DocStatus = (int)doc.Status;
						p.Inc();
						++uRet;
					} catch ( System.Exception e ){
						ExceptionWrapper.Show( e, p, RC.Exceptions.RestoreVersions, pidlData.Name );
						break;
					}
				}
			}
			p.End();
		}

		// CreateShortcut(ショートカット作成)の遂行。
		private void DoCreateShortcut()
		{
			// The browser starts at Global.LastSentPath, allows the desktop, and stores the chosen
			// folder back there.
			SHBrowseForFolderEx shbff = new SHBrowseForFolderEx();
			shbff.AcceptDesktop = true;
			shbff.SelectedPath = Global.LastSentPath;
			if ( shbff.Show( hWnd, RC.Labels.CreateShortcutOn ) ){
				Global.LastSentPath = shbff.SelectedPath;
				FolderInfo info = FoldersInfo.GetFolderInfo( sfParent.pidlFQ );
				// Progress runs from the parent folder's name to the chosen directory's name, with
				// 2 passed as the second argument.
				ProgressDialog p = new ProgressDialog( count, 2, info.Name,  new DirectoryInfo( shbff.SelectedPath ).Name, info.Flag, -1 );
				CreateShortcuts( shbff.SelectedPath, info, p );
				p.End();
			}
		}

		/// <summary>
		/// Writes one ".fslnk" text file per selected item, containing four newline-terminated
		/// lines that describe the item and where it came from.
		/// </summary>
		private void CreateShortcuts( string selectedPath, FolderInfo srcfInfo, ProgressDialog prgs )
		{
			try{
				// Once the user picks OK in the replace dialog, later existing files are
				// overwritten without asking.
				bool overWrite = false;
				for ( int i = 0; i < count && prgs.IsActive; i++ )
				{
					PIDLDATA pidlData;
					pidlData = PIDLManager.GetPIDLData( pidls[i] );
					prgs.Current = pidlData.Name;
					string name = pidlData.Name;
					SHFILEINFO sfi;

					if ( pidlData.IsFolder ){
						// Characters that Windows forbids in file names are removed, then spaces,
						// dots and carriage returns are trimmed from both ends. Example: "a:b."
						// becomes "ab".
						name = Regex.Replace(pidlData.Name, "([\\\\/:*?\"<>|])*", "");
						name = name.Trim(' ', '.', '\r');

					}
					else{
						sfi = new SHFILEINFO();
						// For documents the shell display name is used; SHGFI_USEFILEATTRIBUTES
						// lets SHGetFileInfo work from the name alone, without a file on disk.
						API.SHGetFileInfo( pidlData.Name, 128, ref sfi, Marshal.SizeOf(sfi.GetType()), SHGFI.SHGFI_DISPLAYNAME | SHGFI.SHGFI_USEFILEATTRIBUTES );
						name = sfi.szDisplayName;
					}

					// The file name is the ShortcutTo label filled with the item name, with
					// ".fslnk" appended, inside the chosen folder.
					string shortcutFullPath = Path.GetFullPath( selectedPath + '\\' + string.Format( RC.Labels.ShortcutTo , name, "" ) + ".fslnk"); 
					string sendDocName = pidlData.Name; 
					if ( pidlData.PeerIdx != -1 ){
						// For items inside a peer, the third line is the peer name for documents
						// and for the listed folder kinds, and empty for other folders. Peers-info
						// items use their EnumPeersInfo value; authorised peers use machine name,
						// backslash, item name.
						sendDocName = ( !pidlData.IsFolder || FolderFlag.IsFolder( pidlData.FolderFlag ) || FolderFlag.IsPeerSpaceNoDocumentSpace( pidlData.FolderFlag ) )? EPeers.GetPeer(pidlData.PeerIdx).Peer.Name : "";
					}
					else if ( pidlData.FolderFlag == FolderFlag.PeersInfo ){
						sendDocName = EPeers.EnumPeersInfo()[pidlData.Name].ToString();
					}
					else if ( pidlData.FolderFlag == FolderFlag.AuthPeers ){
						sendDocName = System.Environment.MachineName + '\\' + pidlData.Name;
					}
					string shortcutData;

					if ( pidlData.IsFolder ){
						IntPtr p = PIDLManager.Concatinate( sfParent.pidlFQ, pidls[i] );
						FolderInfo srcFolderInfo = FoldersInfo.FindFolderInfo( PIDLManager.GetFullPath( p, true ) ); 
						// For a folder, the lines hold its Global.FolderExt entry for its flag, 0,
						// the peer value and the folder's own fully qualified path.
						shortcutData = string.Format(
							"{0}\n{1}\n{2}\n{3}\n",
							Global.FolderExt[pidlData.FolderFlag],
							0,
							sendDocName,
							srcFolderInfo.FullyQualifiedPath
							);
					}
					else {
						// For a document, the lines hold its name, its document ID, the peer value
						// and the source folder's path.
						shortcutData = string.Format(
							"{0}\n{1}\n{2}\n{3}\n",
							pidlData.Name,
							pidlData.DocId,
							sendDocName,
							srcfInfo.FullyQualifiedPath
							);
					}

					// 書換チェック
					if ( !overWrite && File.Exists( shortcutFullPath ) ){
						// Progress is paused while the replace dialog compares the existing file's
						// size and time with the new data's length and the current time. Cancel
						// ends the progress, so the check below stops the loop.
						prgs.Stop();
						ConfirmReplaceForm crf = new ConfirmReplaceForm( shortcutFullPath, count > 1 );
						FileInfo dstInfo = new FileInfo(shortcutFullPath);
						switch ( crf.Show( dstInfo.Length, dstInfo.LastWriteTime, shortcutData.Length, DateTime.Now ) ){
							case DialogResult.No:
								continue;
							case DialogResult.Cancel:
								prgs.End();
								break;
							case DialogResult.OK:
								overWrite = true;
								break;
						}
						prgs.Start();
					}

					if ( !prgs.IsActive ){
						break;
					}

					// 書式に基づいて、FSLnk情報作成
					using ( StreamWriter sw = File.CreateText( shortcutFullPath ) ){
						sw.Write( shortcutData );
					}
					prgs.Inc();
				}
			} catch ( Exception e ){
				ExceptionWrapper.Show( e, prgs, RC.Exceptions.CreateShortcut );
			}
		}

		// Shredder or Delete(抹消・送信する・取消しの指示)
		private void DoDelete( eDelete flag )
		{
			string confirmMsg = null, progressTitle = "", exceptionTitle = "", sendFrom = "";
			// -2 stays as the destination flag for shredding, which sets none.
			int sendTo = -2;

			// ルートの取得 
			if ( pidls == null ){
				if ( sfParent.Flag == FolderFlag.DocumentShredder ){
					count = 1;
					pidls = new IntPtr[1];
					pidls[0] = PIDLManager.Copy( PIDLManager.GetLastItem( sfParent.pidlFQ ) ); 
				}
				else {
					return;
				}
			}
			
			PIDLDATA pd;
			pd = PIDLManager.GetPIDLData( pidls[0] );
			// Peer-information and authorised-peer items are handed to their own removal commands
			// whatever `flag` is.
			if ( pd.FolderFlag == FolderFlag.PeersInfo ){
				DoRemovePeer() ;
				return;
			}
			if ( pd.FolderFlag == FolderFlag.AuthPeers ){
				DoRemoveDocumentSpace() ;
				return;
			}
			
			switch (flag)
			{
				// 送信する
				case eDelete.Logical :
					confirmMsg = RC.Messages.SendToShredderConfirm;
					progressTitle =  RC.ContextMenu.Shred;
					exceptionTitle =  RC.Exceptions.Shred;
					sendFrom =  RC.MainLayout.Shredder;
					sendTo = FolderFlag.DocumentShredder;
					break;
			
				// 抹消
				case eDelete.Shred :
					// Editions without the remove feature fall back to logical deletion but keep
					// the shred confirmation text and titles.
					if ( !Edition.Support( eFeature.Remove ) ){
						flag = eDelete.Logical;
					}
					confirmMsg = RC.Messages.ShredConfirm;
					progressTitle =  RC.ContextMenu.Remove;
					exceptionTitle =  RC.Exceptions.Remove;
					break;
			
				// 取消し
				case eDelete.UnShred :
					progressTitle =  RC.ContextMenu.Restore;
					exceptionTitle =  RC.Exceptions.Restore;
					sendFrom =  RC.MainLayout.DocumentSpace;
					sendTo = 2;
					break;
			}

			int fromFlag = sfParent.SourceRootFlag;
			// Selecting the shredder folder itself empties it; the `count` field is forced to 1
			// and stays so after this method.
			if ( pd.IsFolder && pd.FolderFlag == FolderFlag.DocumentShredder ){
				confirmMsg = RC.Messages.EmptyShredderConfirm;
				fromFlag = FolderFlag.DocumentShredder;
				count = 1;
			}
			
			// UnShred runs without confirmation; the logical send uses a question icon and the
			// other cases a warning.
			if ( flag == eDelete.UnShred || ConfirmMessage( confirmMsg, flag == eDelete.Logical ? System.Windows.Forms.MessageBoxIcon.Question : System.Windows.Forms.MessageBoxIcon.Warning ) ){
				ProgressDialog p = new ProgressDialog( progressTitle, 3, fromFlag, sendTo );
				try
				{
					FolderInfo fInfo   = FoldersInfo.GetFolderInfo( sfParent.pidlSourceFQ );

					Hashtable	sumByPidl = new Hashtable();
					Hashtable	pidlByDocID = new Hashtable();
					Hashtable	folderInfoByPidl = new Hashtable();
					EPeer ePeer  = EPeers.GetPeer(fInfo.PeerIdx);
					ArrayList docIDs = new ArrayList();

					// The first pass expands the selection into a flat list of document IDs, since
					// folders stand for every document their search returns.
					for ( int i = 0; i < count && p.IsActive; i++ )
					{
						pd = PIDLManager.GetPIDLData( pidls[i] );
						// フォルダ(ネットワーク上の機関)の場合
						if ( pd.IsFolder ){
							RDQL rdql = new RDQL( fInfo.PeerIdx );
							// The folder query selects the peer's EDMS deleted property; each
							// subject of the search result is a document ID.
							rdql.AddStatement( ePeer.EDMSSchemaIdx, ePeer.EDMSDeletedPropIdx, RDQLStm.Select );
							IntPtr pidl = PIDLManager.Concatinate( sfParent.pidlSourceFQ, pidls[i] );
							folderInfoByPidl[pidls[i]] = FoldersInfo.GetFolderInfo( pidl, rdql );
							PIDLManager.Delete( pidl );

							RDF rdf = ePeer.Peer.Documents.Search(rdql.Query, "");

							docIDs.AddRange( rdf.Subjects );

							sumByPidl[pidls[i]] = rdf.Subjects.Count;
							foreach ( int docID in rdf.Subjects ){
								// A document found through several folders maps to the last one,
								// and `docIDs` can contain its ID more than once.
								pidlByDocID[docID] = pidls[i];
							}
						}
						// 指定コマンドがActivity(not Folder)の場合
						else {
							docIDs.Add( pd.DocId );
							sumByPidl[pidls[i]] = 1;
							pidlByDocID[pd.DocId] = pidls[i];
						}
					}

					// The progress total is reset to the expanded number of documents.
					p.Count = docIDs.Count;
					p.From = fInfo.Name;
					p.To = sendFrom;

					for ( int i = 0; i < docIDs.Count && p.IsActive; i++ )
					{
						int docID = (int)docIDs[i];

						Core.Document fDoc = ePeer.Peer.Documents.Get( docID );
						p.Current = fDoc.Name;

						p.Inc();
						if ( !p.IsActive ){
							break;
						}

						try{
							// A document that is open elsewhere triggers a prompt. Yes deletes it
							// anyway with the force argument, No skips it, and Cancel ends the
							// progress so the check below stops the loop.
							fDoc.Delete( flag );
						} catch ( DocumentAlreadyOpenException dae ){
							switch ( p.MessageBox( dae.Message + "\r\n\r\n" + string.Format( RC.Messages.AnywayDeleteConfirm, progressTitle.ToLower().Replace("&","") ) , RC.MainLayout.LansaRel , MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3 ) ){
								case DialogResult.Yes:
									fDoc.Delete( flag, true );
									break;
								case DialogResult.No:
									continue;
								case DialogResult.Cancel:
									p.End();
									break;
							}
						}

						p.Inc();
						if ( !p.IsActive ){
							break;
						}

						
						++uRet;
						// `opDone` is set once at least one document has been deleted.
						this.opDone = true;
						
						p.Inc();
					}
				} catch ( System.Exception e ){
					// Any other exception ends the remaining deletions after a single error
					// message.
					ExceptionWrapper.Show( e, p, exceptionTitle );
				}
				
				p.End();
			}
		}
	}
}
