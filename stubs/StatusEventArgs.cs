// Replaces the Communication.ReaderCheck.StatusEventArgs and CheckStatus types of the microsensys.DevTools library,
// which can't be had: the state of a running reader check.
using System;

namespace microsensys.DevTools.Communication.ReaderCheck
{
    /// <summary>
    /// State of a reader check.
    /// </summary>
    public enum CheckStatus
    {
        /// <summary>
        /// An attempt got no answer, another follows.
        /// </summary>
        CHECKING,
        /// <summary>
        /// No attempt got an answer.
        /// </summary>
        FAILED
    }

    /// <summary>
    /// Status change of a reader check.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        public CheckStatus Status;
        public string StatusString;

        public StatusEventArgs(CheckStatus _status, string _statusString)
        {
            Status = _status;
            StatusString = _statusString;
        }

        public override string ToString()
        {
            return Status + ": " + StatusString;
        }
    }
}
