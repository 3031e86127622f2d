/*
 * Keeps the import status of one Outlook item in a text user property named
 * RC.MainLayout.LansaRel, stored as "message status - attachment status". Init must run first: it
 * adds the property, seeding it with any value already stored under that name (read through
 * Redemption), and parses it into _mailStatus and _attStatus. SetMailProp and isAttImportable then
 * work on those fields. All access to the item goes through late-bound reflection calls. The class
 * also lists selected message properties and formats names with addresses.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using RC = LansaRel.MSOutlook.RC;

namespace LansaRel.MSOutlook {
	internal class MailStatus {
    private object _mail;
    private object _userProp;
    /// <summary>
    /// Status texts parsed from the user property; null means no status is recorded for that part.
    /// </summary>
    private string _attStatus;
    private string _mailStatus;
    /// <summary>
    /// Built on first use by the Recipients property and kept for the life of the instance; Init
    /// does not reset it.
    /// </summary>
    private Hashtable recipients;

    public object mail {
      get { return _mail; }
      set { _mail = value; }
    }

    public string mailName {
      get {
        string sSubject =
          (string)_mail.GetType().InvokeMember("Subject",
          System.Reflection.BindingFlags.GetProperty,
          null, _mail, new object[] { });
        #region //--- 제목이 없을 경우 미제로 설정
        // A null or empty subject yields the untitled-subject resource name, otherwise the subject
        // with special characters converted, both ending in .msg.
        if (sSubject == null || sSubject.Length == 0) {
          return RC.Resources.LansaRelUntitledSubject + ".msg";
        } else {
          return Global.ConvertSpecCharToRealChar(sSubject) + ".msg";
        }
        #endregion //--- 제목이 없을 경우 미제로 설정
      }
    }

    private int _iMailCount = 1;	// 선택한 메일 갯수.
    private int _iImportable = 2;	// 가져와지는 속성이 중복될 때 보여준 속성을 기억시켜줌.

    /// <summary>
    /// 선택한 메일 갯수를 초기화
    /// </summary>
    /// <param name="iMailCount"> 선택한 메일 갯수 </param>
    public MailStatus(int iMailCount) {
      _iMailCount = iMailCount;
    }

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="mail"></param>
    public void Init(object mail) {
      // Statuses are reset so a reused instance does not keep the previous item's values; if
      // either step below throws, the error is swallowed and the statuses stay null.
      _mail = mail;
      _attStatus = null;
      _mailStatus = null;
      try {
        #region 사용자 지정 필드 초기화
        UserPropertyInit();
        #endregion 사용자 지정 필드 초기화

        #region 메일 상태 및 첨부 상태 받아옴
        GetStatus();
        #endregion 메일 상태 및 첨부 상태 받아옴
      } catch { }
    }

    private Hashtable Recipients {
      get {
        if (recipients == null) {
          recipients = new Hashtable();
          object oRecipients = _mail.GetType().InvokeMember("Recipients",
            System.Reflection.BindingFlags.GetProperty,
            null, _mail, new object[] { });

          // Maps each recipient's display name, trimmed of spaces and quotes, to its address; a
          // repeated name keeps the last address.
          foreach (object oRecipient in (System.Collections.IEnumerable)oRecipients) {
            string recipientName = (string)oRecipient.GetType().InvokeMember("Name",
              System.Reflection.BindingFlags.GetProperty,
              null, oRecipient, new object[] { });

            recipientName = recipientName.Trim(new char[] { ' ', '\'', '"' });

            recipients[recipientName] = oRecipient.GetType().InvokeMember("Address",
              System.Reflection.BindingFlags.GetProperty,
              null, oRecipient, new object[] { });
          }
        }

        return recipients;
      }
    }

    private string GetFullRecipients(string names) {
      string sRecipients = "";
      // Each ';'-separated name is trimmed the same way as the map keys and looked up, e.g. "Ann;
      // 'Bo'" gives "Ann [A], Bo [B]" once the trailing ", " is trimmed.
      foreach (string rawName in names.Split(';')) {
        string name = rawName.Trim(new char[] { ' ', '\'', '"' });
        sRecipients += GetFullName(name, (string)Recipients[name]) + ", ";
      }

      return sRecipients.Trim(new char[] { ' ', ',' });
    }

    private string GetFullName(string name, string address) {
      // The address is appended in brackets unless the name already contains '@' or the address is
      // null or empty, e.g. ("Ann", "A") gives "Ann [A]" and ("Ann", "") gives "Ann".
      return name + (
        name.IndexOf('@') != -1
        || address == null || address.Length == 0
        ? "" : " [" + address + "]");
    }

    /// <summary>
    /// 메일속성목록을 리턴함.
    /// </summary>
    public ArrayList GetProperties() {
      ArrayList sProperties = new ArrayList();
      // An exception stops collection and the entries added so far are returned, in the order
      // Subject, Thread, From, To, Cc, Date, Importance.
      try {
        #region 메일에서 관심있는 속성을 가져옴.
        string fromSubject =
          (string)_mail.GetType().InvokeMember("Subject",
          System.Reflection.BindingFlags.GetProperty,
          null, _mail, new object[] { });
        sProperties.Add(new DictionaryEntry("Subject", fromSubject));
        if (fromSubject != null && fromSubject.Length != 0) {
          // Leading prefixes of one to three letters followed by ": " are stripped repeatedly,
          // ignoring case, so "RE: FW: Plan" becomes "Plan"; "Re:Plan" has no space after the
          // colon and is kept.
          fromSubject = fromSubject.Substring(
            System.Text.RegularExpressions.Regex.Match(fromSubject,
            @"^(([A-Z]|[A-Z][A-Z]|[A-Z][A-Z][A-Z]): \s*)+",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value.Length
          );
        }
        sProperties.Add(new DictionaryEntry("Thread", fromSubject));
        string fromName = "";
        string fromAddress = "";
        Redemption.SafeMailItem sMail = new Redemption.SafeMailItemClass();
        sMail.Item = _mail;
        // Without a sender, From is built from empty strings and comes out empty.
        if (sMail.Sender != null) {
          fromName = sMail.Sender.Name;
          fromAddress = sMail.Sender.Address;
        }
        sProperties.Add(new DictionaryEntry("From", GetFullName(fromName, fromAddress)));
        sProperties.Add(new DictionaryEntry("To", sMail.To));
        sProperties.Add(new DictionaryEntry("Cc", sMail.CC));
        sProperties.Add(new DictionaryEntry("Date",
          _mail.GetType().InvokeMember("SentOn",
          System.Reflection.BindingFlags.GetProperty,
          null, _mail, new object[] { })));
        sProperties.Add(new DictionaryEntry("Importance",
          _mail.GetType().InvokeMember("Importance",
          System.Reflection.BindingFlags.GetProperty,
          null, _mail, new object[] { })));
        #endregion 메일에서 관심있는 속성을 가져옴.
      } catch { }
      return sProperties;
    }

    /// <summary>
    /// 사용자 지정 필드 초기화
    /// </summary>
    private void UserPropertyInit() {
      // 사용자 속성 객체를 구함.
      object userProperties =
        _mail.GetType().InvokeMember("UserProperties",
        System.Reflection.BindingFlags.GetProperty,
        null, _mail, new object[] { });
      // 사용자 정의 속성 객체가 있으면,
      if (userProperties != null) {
        Redemption.SafeMailItem mail = new Redemption.SafeMailItemClass();
        mail.Item = _mail;

        int iPropID = mail.GetIDsFromNames("{00020329-0000-0000-C000-000000000046}", RC.MainLayout.LansaRel);
        // The current value stored under the same name is read through Redemption before the user
        // property is added, so that value can be written into it below.
        object sLansaRelStatus = mail.Fields[iPropID | 30];

        // 사용자 속성객체에 필드명을 추가하여 하나의 필드를 생성
        _userProp = userProperties.GetType().InvokeMember("Add",
          System.Reflection.BindingFlags.InvokeMethod,
          null, userProperties, new object[] {
            RC.MainLayout.LansaRel,
            Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText,
            true,
            1
        });

        // With no stored value, the property is set to the not-imported resource text.
        if (sLansaRelStatus == null) {
          sLansaRelStatus = RC.Resources.LansaRelFieldNotImported;
        }

        // 생성된 옵션 필드에 데이타를 기록
        _userProp.GetType().InvokeMember("Value",
          System.Reflection.BindingFlags.SetProperty,
          null, _userProp, new object[] { sLansaRelStatus });
      }
    }

    /// <summary>
    /// 메일 상태 및 첨부 상태 받아옴
    /// </summary>
    private void GetStatus() {
      // 사용자 지정 데이타가 있으면 상태에 따라 셋팅함.
      object userPropertiesValue =
        _userProp.GetType().InvokeMember("Value",
        System.Reflection.BindingFlags.GetProperty,
        null, _userProp, new object[] { });
      // The value is split on '-' and only the first two pieces are used. If the first piece
      // contains "Att", it is the attachment status and the second is the message status;
      // otherwise the reverse. So "X - AttY" and "AttY - X" both give message "X" and attachment
      // "AttY".
      if (userPropertiesValue != null && userPropertiesValue.ToString().Length > 0) {
        string[] subject = userPropertiesValue.ToString().Split('-');
        if (subject[0].IndexOf("Att") > -1) {
          _attStatus = subject[0].Trim();
          if (subject.GetLength(0) > 1) {
            _mailStatus = subject[1].Trim();
          }
        } else {
          _mailStatus = subject[0].Trim();
          if (subject.GetLength(0) > 1) {
            _attStatus = subject[1].Trim();
          }
        }
      }
    }

    /// <summary>
    /// 메일에 메일 및 첨부 가져옴 속성을 부여함.
    /// </summary>
    /// <param name="PropFlag">부여할 속성 플래그(1: Mail, 2: Attachment)</param>
    public void SetMailProp(int PropFlag) {
      // A zero flag changes nothing and does not save the item; bit 1 marks the message and bit 2
      // the attachments as imported.
      if (PropFlag == 0) {
        return;
      }
      if ((PropFlag & 1) != 0) {
        _mailStatus = RC.Resources.LansaRelFieldImported;
      }
      if ((PropFlag & 2) != 0) {
        _attStatus = RC.Resources.LansaRelFieldAttImported;
      }
      try {
        // Mail 혹은 첨부가 Import되어 있지 말 않을 경우의 기본 설정.
        if (_mailStatus == null) {
          _mailStatus = RC.Resources.LansaRelFieldNotImported;
        }
        if (_attStatus == null) {
          object oAttachments =
            _mail.GetType().InvokeMember("Attachments",
            System.Reflection.BindingFlags.GetProperty,
            null, _mail, new object[] { });
          int attCount = (int)oAttachments.GetType().InvokeMember("Count",
            System.Reflection.BindingFlags.GetProperty,
            null, oAttachments, new object[] { });
          if (attCount > 0) {
            _attStatus = RC.Resources.LansaRelFieldAttNotImported;
          }
        }
        // 속성 값을 설정하고 메일에 저장.
        string sValue = _mailStatus;
        if (_attStatus != null) {
          sValue += " - " + _attStatus;
        }
        // Save persists the new value on the item; any failure in this block is swallowed.
        _userProp.GetType().InvokeMember("Value",
          System.Reflection.BindingFlags.SetProperty,
          null, _userProp, new object[] { sValue });
        _mail.GetType().InvokeMember("Save",
          System.Reflection.BindingFlags.InvokeMethod,
          null, _mail, new object[] { });
      } catch {
      }
    }

    /// <summary>
    /// 메일 가져오기 가능여부 확인
    /// </summary>
    /// <returns>가져오기 가능여부</returns>
    public bool isMailImportable() {
      // Message import is always reported as possible.
      bool bResult = true;
      return bResult;
    }

    /// <summary>
    /// 첨부 가져오기 가능여부 확인
    /// </summary>
    /// <returns>가져오기 가능여부</returns>
    public bool isAttImportable() {
      bool bResult = false;
      #region 첨부파일 중복 여부 확인
      // Only an attachment status equal to the imported resource text prompts the user: Yes allows
      // importing again, No refuses. Any other status allows it.
      if (_attStatus == RC.Resources.LansaRelFieldAttImported) {
        // 첨부파일이 중복이면 메시지 팝업
        if (MessageBox.Show(
              string.Format(RC.Messages.AttImported, RC.Resources.Attachment),
              RC.MainLayout.LansaRel,
              MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
          bResult = true;
        }
      } else {
        bResult = true;
      }
      #endregion 첨부파일 중복 여부 확인
      return bResult;
    }
  }
}
