/*
 * Exception carrying the name of the peer that rejected authentication, with a message formatted
 * from the UnAuthorize resource.
 */
using System;

namespace LansaRel.API
{
    /// <summary>
    /// 認證失敗例外
    /// </summary>
    public class UnauthorizedException : Exception
    {
        private string peerName;

        public string PeerName
        {
            get { return peerName; }
        }


        public UnauthorizedException(string peerName, Exception innerException)
            : base(string.Format(LansaRel.API.RC.Messages.UnAuthorize, peerName), innerException)
        {
            this.peerName = peerName;
        }
    }
}
