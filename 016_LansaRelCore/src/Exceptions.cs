using System;
using System.Web;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace LansaRel.Core
{
    /// <summary>LansaRel의 모든 예외. 예외가 던져지면 LansaRelLog 로그에 자동기록된다.</summary>
    public class LansaRelException : Exception
    {
        /// <summary>예외처리자.</summary>
        /// <param name="msg">발생 사유.</param>
        /// <param name="innerException">내부 예외.</param>
        internal LansaRelException(string msg, Exception innerException)
            : base(msg, innerException)
        {
            // DocumentException and its subclasses skip automatic logging; every other
            // LansaRelException logs itself as it is constructed, whether or not it is thrown.
            if (this is DocumentException) return;
            
            Log.MakeLog(this);
        }

        internal LansaRelException(string msg) : this(msg, null)
        {
        }
    }

    /// <summary>문서 Closed가 거부당한 예외.</summary>
    public class AlreadyDoneException : DocumentException
    {
        /// <summary>이미 완료된 예외 처리자.</summary>
        /// <param name="doc">문서.</param>
        /// <param name="action">수행 액션.</param>
        /// <param name="actorID">개체 ID.</param>
        /// <param name="actorName">개체 이름.</param>
        internal AlreadyDoneException(Document doc, eAction action,
            string actorID, string actorName)
            : base(doc, GetAlreadyDoneMsg(doc, action, actorName))
        {
            Action = action;
            ActorID = actorID;
            ActorName = actorName;
        }

        /// <summary>수행 액션.</summary>
        public eAction Action;

        /// <summary>개체 ID.</summary>
        public string ActorID;
      
        /// <summary>개체 이름.</summary>
        public string ActorName;

        /// <summary>이미 수행 메시지 획득.</summary>
        /// <param name="doc">문서.</param>
        /// <param name="action">수행 액션.</param>
        /// <param name="actorName">개체 이름.</param>
        /// <returns>메시지.</returns>
        private static string GetAlreadyDoneMsg(Document doc, eAction action,
            string actorName)
        {
            // Remove and Shred share the delete message. Actions not listed yield an empty
            // message.
            switch (action)
            {
                case eAction.Open:
                    return string.Format(RC.Messages.Already.Open, doc.Name, actorName);
                case eAction.Remove:
                case eAction.Shred:
                    return string.Format(RC.Messages.Already.Delete, doc.Name, actorName);
                case eAction.CheckOut:
                    return string.Format(RC.Messages.Already.CheckOut, doc.Name, actorName);
                case eAction.CheckIn:
                    return string.Format(RC.Messages.Already.CheckIn, doc.Name, actorName);
                case eAction.Finalize:
                    return string.Format(RC.Messages.Already.Finalize, doc.Name, actorName);
                default:
                    return "";
            }
        }
    }
 
    /// <summary>웹서비스를 통한 피어 연결에 실패.</summary>
    public class ConnectionFailedException : LansaRelException
    {
        /// <summary>피어 이름.</summary>
        private string peerName;
        /// <summary>피어 이름.</summary>
        public string PeerName
        {
            get { return peerName; }
        }

        /// <summary>피어에 연결 실패.</summary>
        /// <param name="peerName">피어 이름.</param>
        /// <param name="msg">메시지.</param>
        /// <param name="innerException">연결 실패 원인.</param>
        internal ConnectionFailedException(string peerName, string msg, Exception innerException)
            : base(msg, innerException)
        {
            this.peerName = peerName;
        }
    }

    /// <summary>기반 웹서비스를 통한 피어로 연결 실패.</summary>
    public class UnderlyingConnectionFailedException : ConnectionFailedException
    {
        /// <summary>피어에 연결 실패.</summary>
        /// <param name="peerName">피어 이름.</param>
        /// <param name="msg">메시지.</param>
        /// <param name="innerException">연결 실패 원인.</param>
        internal UnderlyingConnectionFailedException(string peerName, string msg, Exception innerException)
            : base(peerName, msg, innerException)
        { }
    }

    /// <summary>요청한 문서를 피어, 파일스토리지에서 찾지 못한 예외. LansaRelException로부터 상속되므로 
    /// LansaRel Log에 기록된다.</summary>
    public class DocumentNotFoundException : LansaRelException
    {
        /// <summary>요청한 문서를 피어, 파일스토리지에서 찾지 못한 예외.</summary>
        /// <param name="id">문서 ID.</param>
        internal DocumentNotFoundException(long id)
            : base(RC.Messages.IsNot.Found, null)
        { }
    } 

    /// <summary>Exception 계열이 아닌 개체를 던져질 수 있는 Exception 계열로 변환시켜준다.</summary>
    public class ExceptionWrapper
    {
        /// <summary>Web 호출 실패 시 처리.</summary>
        /// <param name="peer">피어.</param>
        /// <param name="ex">예외.</param>
        public static void HandleWebException(Peer peer, Exception ex)
        {
            HandleWebException(peer, null, ex);
        }

        /// <summary>Web 호출 실패 시 처리.</summary>
        /// <param name="peer">피어.</param>
        /// <param name="doc">문서.</param>
        /// <param name="ex">예외.</param>
        public static void HandleWebException(Peer peer, Document doc, Exception ex)
        {
            HandleWebException(peer, doc, ex, false);
        }

        /// <summary>Web 호출 실패 시 처리.</summary>
        /// <param name="peer">피어.</param>
        /// <param name="doc">문서.</param>
        /// <param name="ex">예외.</param>
        /// <param name="noRetry">재시도 여부.</param>
        internal static void HandleWebException(Peer peer, Document doc, Exception ex, bool noRetry)
        {
            // A thread abort is re-thrown unchanged so it is not turned into a connection error.
            if (ex is System.Threading.ThreadAbortException) throw ex;

            if (ex is SoapException)
            {
                string peerNm = ((SoapException)ex).Actor;
                string code = ((SoapException)ex).Code.Name;
                switch (code)
                {
                    case WebCode.WebServeiceExpired:
                        // The retry budget is measured by stack depth: while nested
                        // HandleWebException calls are within ClientRetryCount, the peer is
                        // re-initialised and the method returns normally so that the caller can
                        // retry.
                        if (NestedCallCount <= Environment.ClientRetryCount && !noRetry)
                        {
                            peer.Initialize();
                            return;
                        }
                        throw new ConnectionFailedException(peer.Name,
                            RC.Messages.WebSpecifiedPeerNotAccessible, ex);

                    case WebCode.DocumentAlreadyOpen:
                        throw new DocumentAlreadyOpenException(doc, peerNm);
                    case WebCode.DocumentVersionAlredayChanged:
                        throw new DocumentException(doc, peerNm);
                    case WebCode.DocumentAlreadyExist:
                        throw new DocumentAlreadyExistException(doc, peerNm);

                    default:
                        // The method-not-found case is recognised by matching English server
                        // message text.
                        int i = ex.Message.IndexOf("Server did not recognize the value of HTTP Header SOAPAction:");
                        if (!i.Equals(-1))
                        {
                            throw new WebMethodNotFoundException(ex);
                        }
                        else if (doc != null)
                        {
                            throw new DocumentException(doc, peerNm, ex);
                        }
                        throw new LansaRelException(peerNm, ex);
                }
            }
            else if (ex is System.Net.WebException)
            {
                if (((System.Net.WebException)ex).Status ==
                    System.Net.WebExceptionStatus.Timeout)
                {
                    // Timeouts follow the same retry rule as an expired web service session.
                    if (NestedCallCount <= Environment.ClientRetryCount && !noRetry)
                    {
                        peer.Initialize();
                        return;
                    }
                    throw new ConnectionFailedException(peer.Name,
                        RC.Messages.WebSpecifiedPeerNotAccessible, ex);
                }
                else if (ex.Message.IndexOf(
                    "HTTP status 401:") != -1)
                {
                    throw new UnauthorizedException(peer.Name, ex);
                }
                else if (ex.Message.IndexOf(
                    "underlying connection was closed") != -1)
                {
                    throw new UnderlyingConnectionFailedException(peer.Name,
                        RC.Messages.WebUnderlyingConnectionClosed, ex);
                }

                throw new UnderlyingConnectionFailedException(peer.Name,
                    RC.Messages.WebSpecifiedPeerNotAccessible, ex);
            }
            else if (ex is InvalidOperationException)
            {
                throw new ConnectionFailedException(peer.Name, RC.Messages.WebSpecifiedPeerNotAccessible, ex);
            }
            
            // Exceptions of other types that reach this point are wrapped, keeping their message
            // only when it is shorter than 512 characters. The final throw is reached only when ex
            // is null.
            if (ex != null)
            {
                throw new ConnectionFailedException(peer.Name,
                    ex.Message.Length < MaxMessageLen ?
                    ex.Message : RC.Messages.WebSpecifiedPeerNotAccessible, ex);
            }
            throw new LansaRelException(RC.Messages.WebSpecifiedPeerNotAccessible, ex);
        }

        /// <summary>웹서비스 오류를 발생 시킨다.</summary>
        /// <param name="webService">웹서비스 요청 주체.</param>
        /// <param name="exp">예외.</param>
        public static Exception RaiseWebException(WebService webService, Exception exp)
        {       
            // An exception that is already a LansaRelSoapException is returned as is, so it is not
            // logged or wrapped twice.
            if (exp is LansaRelSoapException) return exp;

            string fc = null;

            if (exp is WebServiceSessionExpiredException) fc = WebCode.WebServeiceExpired;
            else if (exp is DocumentAlreadyOpenException) fc = WebCode.DocumentAlreadyOpen;
            else if (exp is DocumentAlreadyExistException) fc = WebCode.DocumentAlreadyExist;
            else if (exp is AlreadyDoneException) fc = WebCode.AlreadyDone;

            // Unmapped exceptions use the standard Server fault code. The custom codes here are
            // the ones the client side switches on in HandleWebException.
            System.Xml.XmlQualifiedName faultCode = (fc == null) ? SoapException.ServerFaultCode
                : new System.Xml.XmlQualifiedName(fc);
            return new LansaRelSoapException(webService, faultCode, exp);
        }

        /// <summary>웹서비스 오류 코드들.</summary>
        private class WebCode
        {
            /// <summary>웹서비스 세션 만료.</summary>
            public const string WebServeiceExpired = "FSWSSE";
            /// <summary>문서를 이미 열었다.</summary>
            public const string DocumentAlreadyOpen = "FS101";
            /// <summary>문서 버전이 다르다.</summary>
            public const string DocumentVersionAlredayChanged = "FS102";
            /// <summary>문서가 이미 있다.</summary>
            public const string DocumentAlreadyExist = "FS103";
            /// <summary>이미 수행됨.</summary>
            public const string AlreadyDone = "FS104";
        }

        /// <summary>웹 메시지 최대 길이.</summary>
        private const int MaxMessageLen = 512;

        /// <summary>중첩 호출 회수.</summary>
        private static int NestedCallCount
        {
            get
            {
                int result = 0;
                // The count is the number of HandleWebException frames halved, since every public
                // overload chains into the four-argument one. For example, two outer calls that
                // each go through two overloads make four frames and a count of 2.
                StackTrace st = new StackTrace();
                for (int i = 0; i < st.FrameCount; i++)
                {
                    if (st.GetFrame(i).GetMethod().Name == "HandleWebException")
                        result++;
                }
                return result / 2;
            }
        }

        /// <summary>생성자.</summary>
        public ExceptionWrapper() { }
    }

    /// <summary>해당 스키마의 파일 드라이버가 없는 예외.</summary>
    public class FileDriverNotFoundException : LansaRelException
    {
        /// <summary>스키마 ID.</summary>
        private string schemaID;
        /// <summary>스키마 ID.</summary>
        public string SchemaID
        {
            get { return schemaID; }
        }

        /// <summary>해당 드라이버가 없는 예외.</summary>
        /// <param name="peer">피어.</param>
        /// <param name="schemaID">스키마 ID.</param>
        internal FileDriverNotFoundException(Peer peer, string schemaID)
            : base(string.Format(RC.Messages.FileDriverNotFound,
            (peer.Schemas.Get(schemaID) == null) ? schemaID : peer.Schemas.Get(schemaID).Label), null)
        {
            this.schemaID = schemaID;
        }
    }

    /// <summary>웹서비스에서 SoapException을 상속받을 수 있지만 LansaRel 전용으로 사용 됨.</summary>
    public class LansaRelSoapException : SoapException
    {
        /// <summary>웹 서비스.</summary>
        private WebService webService;
        /// <summary>웹 서비스.</summary>
        public WebService WebService
        {
            get { return webService; }
        }

        /// <summary>웹서비스에서 SoapException을 상속받을 수 있지만 LansaRel 전용으로 사용 됨.</summary>
        /// <param name="webService">예외를 발생시킨 웹서비스.</param>
        /// <param name="faultCode">오류 코드.</param>
        /// <param name="exp">원본 예외.</param>
        internal LansaRelSoapException(WebService webService, 
            System.Xml.XmlQualifiedName faultCode, Exception exp)
            : base(exp.Message, faultCode, exp.Message)
        {
            this.webService = webService;

            // License service faults go to their own log file; all others share the web service
            // log.
            string logFile = ("LansaRel.LicenseService.License"
                == webService.GetType().FullName) ? "License.Service.log" : "LansaRel.WebService.log";
            Log.Add(logFile, RC.LogHeaders.WebService, webService,
                ((faultCode.Name == "FSWSSE")?RC.Messages.SessionExpired+ "\r\t" :"") + exp.Message);
        }
    }

    /// <summary>문서 작업에 필요한 권한 부족으로 실패.</summary>
    public class LessPermissionException : DocumentException
    {
        /// <summary>개체.</summary>
        private Actor actor;
        /// <summary>개체.</summary>
        public Actor Actor
        {
            get { return actor; }
        }
        
        /// <summary>권한.</summary>
        private ePermission permission;
        /// <summary>권한.</summary>
        public ePermission Permission
        {
            get { return permission; }
        }

        /// <summary>해당 문서를 관리할 권한이 없는 예외.</summary>
        /// <param name="doc">문서.</param>
        /// <param name="actor">개체.</param>
        /// <param name="prms">권한.</param>
        internal LessPermissionException(Document doc, Actor actor, ePermission prms)
            : base(doc, string.Format(RC.Messages.LessPermission,
            actor.FullName, RC.eEnums.Get(prms)))
        {
            this.actor = actor;
            permission = prms;
        }
    }

    /// <summary>승인된 개체가 아님.</summary>
    public class LessPrivilegeException : LansaRelException
    {
        /// <summary>개체.</summary>
        private Actor actor = null;
        /// <summary>개체.</summary>
        public Actor Actor
        {
            get { return actor; }
        }

        /// <summary>권한.</summary>
        private ePrivilege privilege;
        /// <summary>권한.</summary>
        public ePrivilege Privilege
        {
            get { return privilege; }
        }

        /// <summary>개체가 어떠한 작업을 수행할 권한이 없는 예외.</summary>
        /// <param name="actor">개체.</param>
        /// <param name="pvlg">권한.</param>
        /// <param name="innerException">내부 예외.</param>
        internal LessPrivilegeException(Actor actor, ePrivilege pvlg, Exception innerException)
            : base(string.Format(RC.Messages.LessPrivilege,
                actor.FullName, RC.eEnums.Get(pvlg)), innerException)
        {
            this.actor = actor;
            this.privilege = pvlg;
        }
    }

    /// <summary>Web 인증 실패.</summary>
    public class UnauthorizedException : Exception
    {
        /// <summary>피어 이름.</summary>
        private string peerName;
        /// <summary>피어 이름.</summary>
        public string PeerName
        {
            get { return peerName; }
        }

        /// <summary>피어 Web 인증 실패.</summary>
        /// <param name="peerName">Peer 식별 이름.</param>
        /// <param name="innerException">Exception Detail.</param>
        public UnauthorizedException(string peerName, Exception innerException)
            : base(RC.Messages.WebUnauthorized, innerException)
        {
            this.peerName = peerName;
        }
    }

    /// <summary>웹메서드를 찾지 못했을 때 던져지는 예외.</summary>
    public class WebMethodNotFoundException : LansaRelException
    {
        /// <summary>웹메서드를 찾지 못함.</summary>
        /// <param name="innerException">내부 예외.</param>
        public WebMethodNotFoundException(Exception innerException)
            : base(innerException.Message, innerException) { }
    }
    
    /// <summary>실행 세션이 강제 종료됐을 때 던져진다.</summary>
    public class WebServiceSessionExpiredException : Exception
    {
        /// <summary>실행 세션이 강제 종료됐을 때 던져진다.</summary>
        public WebServiceSessionExpiredException()
            : base(string.Format(RC.Messages.WebServiceSessionExpired,
            System.Environment.MachineName))
        { }
    }
}
