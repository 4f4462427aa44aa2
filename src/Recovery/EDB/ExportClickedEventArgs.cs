using System;
using System.Collections;

namespace PrinoVex.Recovery.EDB
{
    /// <summary>
    /// Event data of the export view's Export and Back: the recovered mailboxes with their ticked
    /// folder ids and the validated target accounts.
    /// </summary>
    public class ExportClickedEventArgs : EventArgs
    {
        public bool m_boolExportClicked;
        public PrinoVex.Recovery.EDB.Controls.OutlookView m_objOutLookViewInstance;
        public Hashtable m_hshMailboxes;
        public ArrayList m_arlMailboxesServer;
    }
}
