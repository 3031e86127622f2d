/*
 * Turns exceptions from web or local calls into this library's exception types, or decides that
 * the call may be retried. HandleWebException returns normally only for an expired web service or
 * a request timeout, after refreshing the peer. Callers such as Documents repeat their call when
 * it returns, and every other path throws.
 */
using System;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Net;
using System.Diagnostics;

namespace LansaRel.API
{
    internal class ExceptionWrapper
    {
        /// <summary>
        /// Limit compared with NestedCallCount before a refresh-and-retry is allowed.
        /// </summary>
        const int RETRY_COUNT = 2;

        /// <summary>
        /// SOAP fault code names the service uses to report specific conditions.
        /// </summary>
        private class WebCode
        {
            /// <summary>
            /// WebService Expired
            /// </summary>
            public const string WebServeiceExpired = "FSWSSE";

            /// <summary>
            /// 文件已被開啟，無法進行操作
            /// </summary>
            public const string DocumentAlreadyOpen = "FS101";

            /// <summary>
            /// 文件之版本已被變更，無法進行操作
            /// </summary>
            public const string DocumentVersionAlredayChanged = "FS102";

            /// <summary>
            /// 檔案或資料夾已存在
            /// </summary>
            public const string DocumentAlreadyExist = "FS103";

            /// <summary>
            /// 重複要求
            /// </summary>
            public const string AlreadyDone = "FS104";
        }

        /// <summary>
        /// Counts frames named HandleWebException on the current stack and divides by two, because
        /// one call through the short overload adds two such frames. For example, six frames give
        /// 3, which exceeds RETRY_COUNT and turns a retryable error into a thrown one.
        /// </summary>
        private static int NestedCallCount
        {
            get
            {
                int count = 0;
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    if (stackTrace.GetFrame(i).GetMethod().Name == "HandleWebException") count++;
                }
                return count / RETRY_COUNT;
            }
        }

        public static void HandleWebException(Peer peer, Exception ex)
        {
            HandleWebException(peer, null, ex, false);
        }

        /// <summary>
        /// 不丟出實際上的 Exception，必要時進行異常處理。
        /// </summary>
        public static void HandleWebException(Peer peer, Document doc, Exception ex, bool noRetry)
        {
            string message = ex.Message;

            // A local call made through reflection wraps its exception in
            // TargetInvocationException, and the inner type is matched by its full name.
            if (ex is TargetInvocationException && ex.InnerException.GetType().ToString() == "LansaRel.Core.DocumentAlreadyOpenException")
            {
                throw new DocumentAlreadyOpenException(ex.InnerException.Message, ex.InnerException);
            }

            if (ex is SoapException)
            {
                // A non-empty SOAP Actor carries the service's own message and replaces
                // ex.Message.
                message = ((SoapException)ex).Actor;
                bool isCustomMessage = (message != null && message.Length > 0);
                message = (isCustomMessage) ? message : ex.Message;

                switch (((SoapException)ex).Code.Name)
                {
                    // Expired service: unless retries are off or nested too deeply, the peer is
                    // refreshed and control returns so the caller can retry.
                    case WebCode.WebServeiceExpired:
                        if (noRetry || NestedCallCount > RETRY_COUNT)
                            throw new LansaRelException(string.Format(RC.Messages.SpecifiedPeerNotAccessible, peer.Name), ex);
                        peer.Refresh(); 
                        return;
                    case WebCode.DocumentAlreadyOpen:
                        throw new DocumentAlreadyOpenException(message, ex);
                    case WebCode.DocumentVersionAlredayChanged:
                        throw new LansaRelException(message, ex);
                    case WebCode.DocumentAlreadyExist:
                        throw new LansaRelException(message, ex);
                    case WebCode.AlreadyDone:
                        throw new AlreadyDoneException(message, ex);
                    default:
                        break;
                }

                // Unknown fault codes fall through to here; a SOAPAction complaint means the
                // server has no such web method.
                if (message.IndexOf("Server did not recognize the value of HTTP Header SOAPAction:") > 0)
                {
                    throw new WebMethodNotFoundException(message, ex);
                }

                // Any other fault with a custom message is thrown with that message; otherwise the
                // generic wrap at the end applies.
                if (isCustomMessage) throw new LansaRelException(message, ex);
            }

            if (ex is WebException)
            {
                // Timeouts follow the same refresh-or-throw rule as an expired service. Messages
                // with 401 or a closed connection become specific exceptions, and other web errors
                // reach the final wrap.
                if (((WebException)ex).Status == WebExceptionStatus.Timeout)
                {
                    if (noRetry || NestedCallCount > RETRY_COUNT)
                        throw new LansaRelException(RC.Messages.SpecifiedPeerNotAccessible, ex);
                    peer.Refresh();                    
                    return;
                }
                else if (ex.Message.IndexOf("HTTP status 401:") != -1)
                {
                    throw new UnauthorizedException(peer.Name, ex);
                }
                else if (!ex.Message.IndexOf("underlying connection was closed").Equals(-1)) 
                {
                    throw new LansaRelException(string.Format(RC.Messages.SpecifiedPeerNotAccessible, peer.Name), ex);
                }              
            }

            throw new LansaRelException(ex);
        }
    }
}
