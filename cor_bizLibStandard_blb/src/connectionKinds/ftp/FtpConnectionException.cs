using System;

namespace cor_bizLibStandard_blb.connectionKinds.ftp {
    /// <summary>A failed exchange with an FTP server; the message names the server's answer.</summary>
    [Serializable]
    public class FtpConnectionException : Exception {
        public FtpConnectionException(string aMessage, Exception aInnerException) : base(aMessage, aInnerException) { }
    }
}
