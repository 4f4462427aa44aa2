/*
 * Event data that carries a mailbox's name, id and row id, plus six integer counters and two flags
 * for the first and last update. The constructor sets every counter to -1 and both flags to false,
 * and the sender fills them in before raising the event.
 */
using System;
using System.Data.SqlClient;

namespace PrinoVex.Recovery.EdbExportLib
{
    public class UpdateCountEventArgs : EventArgs
    {        
        private string m_strMailBox;        

        /// <summary>
        /// Public field that holds exactly six slots after construction, though a caller can
        /// replace it with an array of any length.
        /// </summary>
        public int[] m_iCountArray;

        public bool m_bIsFirstUpdate;

        public bool m_bIsLastUpdate;

        private string m_strRowID;

        public string RowID
        {
            get { return m_strRowID; }
            set { m_strRowID = value; }
        }

        private string m_strMailBoxId;

        public string MailBox
        {
            get { return m_strMailBox; }
            set { m_strMailBox = value; }
        }

        public string MailBoxId
        {
            get { return m_strMailBoxId; }
            set { m_strMailBoxId = value; }
        }

        public UpdateCountEventArgs()
        {

            // A value of -1 marks a slot that has not been set, which keeps it distinct from a
            // real count of zero.
            m_iCountArray = new int[]
            { 
                -1,
                -1,
                -1,
                -1,
                -1,
                -1
            };
            m_bIsLastUpdate = false;
            m_bIsFirstUpdate = false;
        }
    }
}
