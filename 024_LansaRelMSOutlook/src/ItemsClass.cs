/*
 * Watches a folder's item collection and sends each newly added item to the destinations
 * configured under a per-folder registry key. The ItemAdd handler filters item types, queues the
 * new item's EntryID in ItemsEntryIDs and starts a worker thread when none is running.
 * AddItemsToLansaRel drains that queue: it fetches each item again by ID, saves it as a .msg file
 * and/or saves its attachments into a temp folder, and registers them through
 * Global.AddFileToSpace. Per-destination settings read from the registry are kept in SettingCache,
 * which is cleared each time a new worker starts. After an item is handled, its import status is
 * written back through MailStatus, temp files are removed, and the item may be deleted.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using RC = LansaRel.MSOutlook.RC;

namespace LansaRel.MSOutlook {
  internal partial class ItemsClass {
    // Itemes interface
    private object Items;
    // For Filter
    private string EntryID;
    // Log
    private string FolderPath;
    // For Added Items
    private ArrayList ItemsEntryIDs;
    // Work thread
    private Thread WorkerThread;
    // 설정 정보를 일시적으로 저장함.
    private Hashtable SettingCache;

    // Event Handler
    private void ItemsClass_ItemAdd(object Item) {
      // 받아들일수 있는 Item인지 확인
      bool bResult = false;
      // Only mail, task, contact, note and task-request items are queued; any other added item is
      // ignored.
      if (Global.IsOfficeXp) {
        bResult = (Item is Microsoft.Office.Interop.Outlook.MailItem) ||
                  (Item is Microsoft.Office.Interop.Outlook.TaskItem) ||
                  (Item is Microsoft.Office.Interop.Outlook.ContactItem) ||
                  (Item is Microsoft.Office.Interop.Outlook.NoteItem) ||
                  (Item is Microsoft.Office.Interop.Outlook.TaskRequestUpdateItem) ||
                  (Item is Microsoft.Office.Interop.Outlook.TaskRequestItem) ||
                  (Item is Microsoft.Office.Interop.Outlook.TaskRequestAcceptItem) ||
                  (Item is Microsoft.Office.Interop.Outlook.TaskRequestDeclineItem);
      } else {
        bResult = (Item is Outlook.MailItem) ||
                  (Item is Outlook.TaskItem) ||
                  (Item is Outlook.ContactItem) ||
                  (Item is Outlook.NoteItem) ||
                  (Item is Outlook.TaskRequestItem) ||
                  (Item is Outlook.TaskRequestUpdateItem) ||
                  (Item is Outlook.TaskRequestAcceptItem) ||
                  (Item is Outlook.TaskRequestDeclineItem);
      }
      if (bResult) {
        // Registry 열기
        RegistryKey rRegKey = Registry.CurrentUser.OpenSubKey(Global.sFolderRegPath + "\\" + EntryID);
        if (rRegKey != null) {
          string[] sKeys = rRegKey.GetSubKeyNames();

          rRegKey.Close();

          if (sKeys.Length > 0) {
            // 추가된 아이템을 리스트에 추가
            ItemsEntryIDs.Add(Item.GetType().InvokeMember(
              "EntryID",
              System.Reflection.BindingFlags.GetProperty,
              null, Item, new object[] { }));

            // Worker Thread가 시작되지 않았거나 멈쳐 있었으면. 시작.
            if (WorkerThread == null ||
              (WorkerThread.ThreadState &
              (ThreadState.Unstarted | ThreadState.Stopped)) != 0) {
              // 설정 내용을 저장하는 Hashtable을 정띤다.
              SettingCache.Clear();
              // 쓰레드 시작
              WorkerThread = new Thread(new ThreadStart(AddItemsToLansaRel));
              // A worker that is still running is not restarted; its loop checks the queue count
              // on every pass, so it also picks up IDs added while it works.
              WorkerThread.Start();
            }
          }
        }
      }
    }

    // Private
    private void AddItemsToLansaRel() {
      // Registry 열기
      RegistryKey rRegKey = Registry.CurrentUser.OpenSubKey(Global.sFolderRegPath + "\\" + EntryID);
      bool bMailDelete = false;
      string[] sFFs = null;
      // The destination list and the delete flag are read once per worker run, so registry changes
      // made while it runs take effect only on the next run.
      if (rRegKey != null) {
        sFFs = rRegKey.GetSubKeyNames();
        // A default value of "1" on the key means a fully handled item is deleted from the folder
        // afterwards; a missing value reads as "" and keeps it.
        bMailDelete = (string)rRegKey.GetValue("", "") == "1";
      }

      // 추가된 Item이 있는 동안만.
      while (ItemsEntryIDs.Count > 0) {
        // Item에 대한 접근
        string sEntryID = (string)ItemsEntryIDs[0];
        // The ID is removed before processing, so an item that throws is dropped rather than
        // retried.
        ItemsEntryIDs.Remove(sEntryID);
        if (sFFs != null && sFFs.Length > 0) {
          object Item = null;
          // Any exception from here on, such as a failed lookup or property read, is logged by the
          // outer catch and the loop moves to the next ID.
          try {
            if (Global.IsOfficeXp) {
              Item = ((Microsoft.Office.Interop.Outlook.Items)Items).Session.GetItemFromID(sEntryID, System.Reflection.Missing.Value);
            } else {
              Item = ((Outlook.Items)Items).Session.GetItemFromID(sEntryID, System.Reflection.Missing.Value);
            }

            // Redemption 객체 사용
            Redemption.SafeMailItem sMail = new Redemption.SafeMailItemClass();
            sMail.Item = Item;

            // 받은 시간 계산
            string sReceived;
            DateTime recvTime = (DateTime)Item.GetType().InvokeMember("ReceivedTime",
              System.Reflection.BindingFlags.GetProperty,
              null, Item, new object[] { });
            sReceived = recvTime.ToString();
            string sSubject = (string)Item.GetType().InvokeMember("Subject",
              System.Reflection.BindingFlags.GetProperty,
              null, Item, new object[] { });

            // 로그에서 사용할 메시지를 설정함.
            string sMessageId = (string)sMail.Fields[Global.PR_INTERNET_MESSAGE_ID];
            string sLogMessage = string.Format(
              RC.Log.MessageDescription,
              sSubject, sMail.SenderEmailAddress, sMail.To, sReceived, FolderPath, sMessageId);

            // bResult turns false on any failed save or registration and then blocks deletion.
            // bMailOnly stays true unless a destination without a leading dot is reached.
            // iImportStatus collects bit 1 for a stored message and bit 2 for a stored attachment.
            bool bResult = true;
            bool bMailOnly = true;
            int iImportStatus = 0;

            string sMailPath = "";
            string sAttachPath = "";

            for (int count = 0; count < sFFs.Length; count++) {
              string sFF = sFFs[count];
              // A subkey name starting with "." marks an attachment destination and any other name
              // a message destination; attachment destinations are skipped when the item has no
              // attachments.
              bool bAttach = sFF.StartsWith(".");
              // 전송할 파일을 확인함.
              if (!(bAttach && sMail.Attachments.Count == 0)) {
                if (!bAttach) {
                  bMailOnly = false;
                }
                #region 대상 파일 생성
                // The temp attachment folder and the .msg file are each produced at most once per
                // item, so later destinations reuse them.
                if (bAttach && sAttachPath.Length == 0) {
                  sAttachPath = Path.GetTempPath() + sEntryID;
                  Directory.CreateDirectory(sAttachPath);
                  // Attachments are indexed from 1; a failed save marks the item as not fully
                  // handled, but the remaining attachments are still saved.
                  for (int i = 1; i <= sMail.Attachments.Count; i++) {
                    try {
                      sMail.Attachments[i].SaveAsFile(sAttachPath + "\\" +
                        Global.ConvertSpecCharToRealChar(sMail.Attachments[i].FileName));
                    } catch { bResult = false; }
                  }
                } else if (sMailPath.Length == 0) {
                  sMailPath = Path.GetTempPath() + Global.ConvertSpecCharToRealChar(sSubject) + ".msg";
                  try {
                    // An existing file with the same name is removed first, and a failure to
                    // remove it is ignored.
                    System.IO.File.Delete(sMailPath);
                  } catch { }
                  try {
                    sMail.SaveAs(sMailPath, (int)Microsoft.Office.Interop.Outlook.OlSaveAsType.olMSG);
                  } catch { bResult = false; }
                }
                #endregion 대상 파일 생성
                #region 대상 파일이 존재하면 Space에 등록
                // Registration happens only when the artifact for this kind of destination exists:
                // the attachment folder for a dot-prefixed name, and the .msg file otherwise.
                if ((!bAttach || sAttachPath.Length != 0 && Directory.Exists(sAttachPath)) &&
                  (bAttach || sMailPath.Length != 0 && File.Exists(sMailPath))) {
                  string sPropData = null;
                  string sUserName = null;
                  string sPassword = null;
                  // 대상으로 설정한 Space의 설정을 가져옴.
                  if (SettingCache.Contains(sFF)) {
                    sPropData = ((SpaceData)SettingCache[sFF]).PropData;
                    sUserName = ((SpaceData)SettingCache[sFF]).User;
                    sPassword = ((SpaceData)SettingCache[sFF]).Password;
                  } else {
                    RegistryKey rItemKey = rRegKey.OpenSubKey(sFFs[count]);
                    if (rItemKey != null) {
                      sPropData = (string)rItemKey.GetValue("");
                      // An exception while reading the user name or decrypting the password is
                      // swallowed, leaving whichever value was not yet assigned null.
                      try {
                        sUserName = (string)rItemKey.GetValue("UserName");
                        sPassword = CryptoString.Decrypt((string)rItemKey.GetValue("Password"));
                      } catch { }
                      rItemKey.Close();
                      // SettingCache에 넣어둠.
                      SettingCache[sFF] = new SpaceData(sFF, sPropData, sUserName, sPassword);
                    }
                  }
                  // The name is cut at the first RC.connectas. For attachment destinations the
                  // leading dot is then dropped, so ".Docs" becomes "Docs".
                  int index = sFF.IndexOf(RC.connectas);
                  if (index != -1) {
                    sFF = sFF.Substring(0, index);
                  }

                  // Space에 등록
                  if (bAttach) {
                    sFF = sFF.Substring(1, sFF.Length - 1);
                    // Every file in the attachment folder is registered separately; one failure
                    // clears bResult, while any success still sets bit 2.
                    foreach (string sFileName in Directory.GetFiles(sAttachPath)) {
                      bool bResult1 = Global.AddFileToSpace(sFileName, sFF, sUserName, sPassword, sPropData, sSubject, RC.Log.ModuleRule, RC.Log.AddAttachment, sLogMessage);
                      bResult &= bResult1;
                      if (bResult1) {
                        iImportStatus |= 2;
                      }
                    }
                  } else {
                    bool bResult1 = Global.AddFileToSpace(sMailPath, sFF, sUserName, sPassword, sPropData, sSubject, RC.Log.ModuleRule, RC.Log.AddMessage, sLogMessage);
                    bResult &= bResult1;
                    if (bResult1) {
                      iImportStatus |= 1;
                    }
                  }
                }
                #endregion 대상 파일이 존재하면 Space에 등록
              }
            }

            #region Import 결과에 따라 Mail에 중복 사용자 지정 필드 및 상태 표시 갱신
            // Status is written to the item only when something was stored; SetMailProp turns bits
            // 1 and 2 into the message and attachment status text and saves the item.
            if (iImportStatus != 0) {
              MailStatus ms = new MailStatus(1);
              ms.Init(Item);
              ms.SetMailProp(iImportStatus);
            }
            #endregion Import 결과에 따라 Mail에 중복 사용자 지정 필드 및 상태 표시 갱신

            #region 전송한 파일의 정리
            // 전송한 파일의 정리
            try {
              // An empty path makes these calls throw, and the exception is swallowed, so cleanup
              // runs whether or not a file or folder was made.
              System.IO.File.Delete(sMailPath);
            } catch { }
            try {
              Directory.Delete(sAttachPath, true);
            } catch { }
            #endregion 전송한 파일의 정리

            #region 처리한 메시지 삭제 과정(첨부를 포함해서 Mail-Only Meial에 첨부가 없으면)
            // When no message destination was processed and the item has no attachments, nothing
            // was sent, so deletion is prevented.
            if (bMailOnly && sMail.Attachments.Count == 0) {
              bResult = false;
            }
            if (bMailDelete) {
              if (bResult) {
                try {
                  // Delete is called late-bound, so a failure arrives wrapped by reflection and
                  // its inner exception holds the actual error logged below.
                  Item.GetType().InvokeMember(
                    "Delete",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, Item, new object[] { });
                  // Log를 남김.
                  Global.AddLog(System.IO.Path.GetFileName(sMailPath),
                    RC.Log.DeleteMessage, sSubject,
                    RC.Log.ModuleRule, RC.Log.NotAvailable,
                    eType.Success, sLogMessage);
                } catch (Exception ex) {
                  Global.MakeLog(ex.InnerException);
                  Global.AddLog(System.IO.Path.GetFileName(sMailPath),
                    RC.Log.DeleteMessage, sSubject,
                    RC.Log.ModuleRule, RC.Log.NotAvailable,
                    eType.Error,
                    RC.Log.ErrorDesc + "|" +
                    ex.InnerException.Message + "||" + sLogMessage);
                }
              }
            }
            #endregion 처리한 메시지 삭제 과정(첨부를 포함해서 Mail-Only Meial에 첨부가 없으면)
          }
          catch (Exception ex) {
            // 공유폴더가 안연결되어 있으면 등.
            Global.MakeLog(ex);
          }
        }
      }
      // Registry 닫기
      if (rRegKey != null) {
        rRegKey.Close();
      }
    }
  }
}
