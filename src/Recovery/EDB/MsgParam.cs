using System;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// Obsolete : was being used for multithreads scan
    /// </summary>
    class MsgParam
    {
        /// <summary>
        /// These fields hold only their empty defaults; nothing here writes to them after
        /// construction.
        /// </summary>
        internal string strFrom;
        internal bool boolIsPartial;
        internal string strSubject;

        internal MsgParam()
        {
            strFrom = "";
            strSubject = "";
            boolIsPartial = false;
        }
    }
}
