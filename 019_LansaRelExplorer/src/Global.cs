using System.Resources;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.Windows.Forms;

using LansaRel.Core;
using LansaRel.Util;
using LansaRel.Win32.Shell;
using LansaRel.Win32;
using static LansaRel.Core.Peers;

using Microsoft.Win32;



namespace LansaRel.Explorer
{
        /// <summary>
        /// Values index a fixed 32-slot array; 30 is unused and any new option must stay below 32.
        /// </summary>
        public enum eOptionGlobal
        {
                NewDocumentInheritMyAccessLevel = 0,// 새 문서에 나의 접근권한 사용(MSP계정만,DefaultLevel은 무시됨) 1-사용, 0-사용안함
                OpenWhenFetch = 1,		// 열기(Fetch실행시 바로 연다) 1-사용, 0-사용안함
                AutoFetch = 2,			// 자동 입수(실시간 입수) 1-사용, 0-사용안함
                EmbedReturnDocumentWhenExit = 3,	// 다음에 다시 열 때 복귀가 필요한 문서 자동 다운로드(모든 수신 문서의 전자서명을 지워주기 때문에 서명이 필요한 문서가 있으면 해야 한다.가능한 효율성을 위해서 서명을 지워주지 않는 것으로 ?
                ShowMessage = 4,		// 수신메시지 표시(반송문서를 제외한 모든 수신문서에 들어있는 메시지를 자동으로 출력해준다) 1-사용, 0-사용안함
                BlockSameEmailClient = 5,		// 동일 email client 접속 차단
                AutoAssociateWriteThumbnailRenew = 6,	 // 문서의 썸네일을 주기적(4시간)으로 갱신하지 않기(발행처목록의 LansaRel 가동3일마다 새로 다운)=1| disable=0(4시간마다 새로 다운 로드)
                DuplicateTransmissionAlert = 7,		// 전송횟수초과 경고(이미 전송한 문서를 중복 전송할 때 경고 메시지 처리) 1-사용, 0-사용안함
                UseDefaultViewDocumentCount = 8,	// 기본 보기 항목 수 한정 1=사용, 0=사용안함
                EvenIfForwardedDocumentAddToReceived = 9,	// 전달하더라도 수신함목록추가(수신된 문서를 전달해도 수신함에 계속 저장된다.) 1-사용(수신됨추가), 0-사용하지않음(전달되면 수신함에서 지운다)
                PreventFetchDuplicateDocument = 10,		// 문서 중복 입수 방지(입수할때 같은 이름의 문서가 있으면 입수하지 않는다) 1-사용, 0-사용안함
                AutoDownload = 11,		// 자동 내려받기(보낸문서함에 문서가 생기면 즉시 다운로드) 1-사용, 0-사용안함
                AutoAssociateWriteThumbnail = 12,	// 문서의 미리보기가 있는 경우 각 문서의 속성에 미리보기 섬네일 저장(문서 썸네일을 미리 다운 받아서 속성정보에 넣는다, 반송기능이 사라지거나 익스프롤러에서 설정한 3rd 가 사라진다.) 1-사용, 0-사용안함
                ShowUnsupportAppItems = 13,		// 지원되지 않는 응용프로그램의 문서를 수신함/보관함/임시보관함에 보이기(취급가능한 앱이 설치되어 있지 않은 문서는 보이지 않는다.=0)
                ShowNotices = 14,		// 알림메시지 표시(모든 알림정보를 나타낸다) 1-사용, 0-사용안함
                ShowTrayMenu = 15,		// 작은 보기 표시
                UnreadDocumentAlert = 16,		// 읽지 않은 문서 경고창 표시(수신함의 신규문서와 양식함의 신규양식을 알려준다) 1-사용, 0-사용안함
                UnreadDocumentSound = 17,		// 읽지 않은 문서 경고 사운드 표시
                CopyItemPathWhenCopy = 18,		// 파일 복사시 item 을 폴더로 해서 그 속에 복사
                ShowReceivedDocumentAlertCount = 19,	// 읽지 않은 문서 경고창이 표시될 최대문서 개수
                UseDefaultAccessLevelInNewDoc = 20,	// 기본 문서 접근 권한 사용 1=사용(NewDocumentInheritMyAccessLevel이 1이면 무시됨), 0=사용안함
                ShowDocumentStatusItemsToMyDocumentFolders = 21, // 전송실패문서를 나의문서에도 보이기
                UseLocalProxy = 22,	// 서버와 통신할 Proxy 서버 IP 사용 1=사용, 0=사용안(기본값)
                ForbidChangeDocumentsExpiryDate = 23,	// 문서속성창에서 만기일 자유변경 금지
                ForbidChangeDocumentsAccessLevel = 24,	// 문서속성창에서 접근권한 자유변경 금지
                ShowHourPartInDate = 25,			// 날짜에 시간정보 표시함
                AutoBackup = 26,		// LansaRel 버젼을 업그레이드할 때 attachs/databases폴더를 다른 이름으로 자동으로 이동
                SearchWhenOpening = 27,		// 주소록 체크 기능 탐색기 실행시 Users\All Users\LansaRel폴더에서 addrbook을 검색하여 현재폴더에 없으면 ADDRBOOK에 복사
                externalMailer = 28,	// MAPI로 송신(외부메일 사용)
                CheckExtendedMapping = 29, // 파일의 확장자에 대한 mapping상태 전체 체크
                AddDuplicateEmailConfirm = 31,		// addpeer시 동일 email 존재 확인

        }
        /// <summary>
        /// Options are cached on first read and reloaded only after Initialize clears the cache.
        /// </summary>
        public class Options
        {
                /// <summary>
                /// What a common dialog answers to IFSCommDlgBrowser.IncludeMenuItem.
                /// </summary>
                public class eCommDlgMenu
                {
                        public const uint hide = 0;
                        public const uint show = 1;
                }

                static int[] options = null;
                public static int get(eOption option)
                {
                        if (options == null)
                        {
                                // Options default to 1 (on) unless overridden below.
                                options = new int[(int)eOption.End];
                                for (int i = 0; i < (int)eOption.End; i++)
                                        options[i] = 1;

                                options[(int)eOption.NewDocumentInheritMyAccessLevel] = 0;
                                options[(int)eOption.AutoAssociateWriteThumbnailRenew] = 0;
                                // This slot holds a count rather than a flag, so Get reports it
                                // only as nonzero.
                                options[(int)eOption.UseDefaultViewDocumentCount] = 20;

                                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\Options");
                                if (key != null)
                                {
                                        for (int i = 0; i < (int)eOption.End; i++)
                                        {
                                                // A value stored with a non-int registry type fails
                                                // the cast and keeps the default.
                                                try { options[i] = (int)key.GetValue(((eOption)i).ToString(), options[i]); }
                                                catch { }
                                        }
                                        key.Close();
                                }

                                // Always forced off, whatever the registry holds.
                                options[(int)eOption.UseLocalProxy] = 0;
                                // Turning on duplicate email confirmation turns off same email
                                // client blocking.
                                if (options[(int)eOption.AddDuplicateEmailConfirm] == 1)
                                        options[(int)eOption.BlockSameEmailClient] = 0;

                                // Machine policy is read after user settings, so it wins for the
                                // two Forbid options.
                                key = Registry.LocalMachine.OpenSubKey(@"Software\Policies\LansaRel\Options");
                                if (key != null)
                                {
                                        try
                                        {
                                                int idx = (int)eOption.ForbidChangeDocumentsExpiryDate;
                                                options[idx] = (int)key.GetValue(((eOption)idx).ToString(), options[idx]);
                                                idx = (int)eOption.ForbidChangeDocumentsAccessLevel;
                                                options[idx] = (int)key.GetValue(((eOption)idx).ToString(), options[idx]);
                                        }
                                        catch { }
                                        key.Close();
                                }
                        }
                        else
                        {
                                // These two options are read again from the registry on every
                                // later call, so changes made outside this process take effect at
                                // once.
                                switch (option)
                                {
                                        case eOption.NewDocumentInheritMyAccessLevel:
                                        case eOption.AddDuplicateEmailConfirm:
                                                try
                                                {
                                                        options[(int)option] = (option == eOption.NewDocumentInheritMyAccessLevel) ? 0 : 1;
                                                        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\Options"))
                                                        {
                                                                if (key != null)
                                                                        options[(int)option] = (int)key.GetValue(option.ToString(), options[(int)option]);
                                                        }
                                                }
                                                catch { }
                                                break;
                                }

                        }

                        return options[(int)option];
                }
                public static bool Get(eOption option)
                {
                        // Any nonzero value, such as the count 20, reads as true.
                        return get(option) == 0 ? false : true;
                }
                public static void Set(eOption option, bool value)
                {
                        try
                        {
                                RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\Options");
                                // Throws inside the try if the cache was never loaded, so the
                                // registry is not written at all; a failed write still leaves the
                                // cache updated.
                                key.SetValue(option.ToString(), options[(int)option] = ((value) ? 1 : 0));
                                key.Close();
                        }
                        catch { }
                        return;
                }

                /// <summary>
                /// Clearing the cache makes the next read reload user and policy values.
                /// </summary>
                internal static void Initialize()
                {
                        options = null;
                }
        }
}
