/*
 * Reads one mail folder out of a mailbox database and recovers the items stored in it. SetFields
 * fills a folder from a map of column values, files it in its mailbox's or the public store's
 * folder map under its folder ID, and adds it to its parent's child list. A parent not yet read is
 * stood in for by a placeholder, whose children pass to the real folder once it arrives.
 * GetFolderItems reads the folder's item table, takes the resulting DataTable from a shared static
 * map and keeps it in m_dtabItems. The Get* methods then find one item by index through
 * EdbTable.FindRecord and add sender, subject or other row values from m_dtabItems, so
 * GetFolderItems should run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections;
using System.Runtime.InteropServices;
using PrinoVex.Recovery;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// One instance per folder, either read from the database or a placeholder (m_boolIsDummy) that
    /// only collects child IDs for a parent not yet read.
    /// </summary>
    public class EdbFolder
    {
        /// <summary>
        /// Folder ID to DataTable. GetFolderItems reads the entry for its own folder ID right after
        /// reading a table, then clears the whole map in its finally block, so between reads the
        /// map is empty.
        /// </summary>
        private static Hashtable m_hshFidDatatableMap = new Hashtable();
        internal static Hashtable hshFidDatatableMap
        {
            get { return EdbFolder.m_hshFidDatatableMap; }
            set { EdbFolder.m_hshFidDatatableMap = value; }
        }

        /// <summary>
        /// Folder ID to mailbox ID. GetFolderItems adds the current folder's entry before reading
        /// its table and removes it in finally, so an entry exists only while that folder's read is
        /// running.
        /// </summary>
        private static Hashtable m_hshFolderIdToMailboxMap = new Hashtable();
        internal static Hashtable FolderIdToMailboxMap
        {
            get { return EdbFolder.m_hshFolderIdToMailboxMap; }
            set { EdbFolder.m_hshFolderIdToMailboxMap = value; }
        }

        /// <summary>
        /// Each constructor sets a fresh random Guid, so placeholders get one too; it has no link
        /// to strFolderID.
        /// </summary>
        private Guid m_guidInternalFolderId;
        internal Guid InternalFolderId
        {
            get { return m_guidInternalFolderId; }
            set { m_guidInternalFolderId = value; }
        }

        private static Hashtable m_hshMailboxIdToFolderIdMap = new Hashtable();
        internal static Hashtable MailboxIdToFolderIdMap
        {
            get { return EdbFolder.m_hshMailboxIdToFolderIdMap; }
            set { EdbFolder.m_hshMailboxIdToFolderIdMap = value; }
        }

        /// <summary>
        /// Item rows for this folder, set by GetFolderItems's finally block to its result, which is
        /// null when the read fails. The Get* methods look up From, Subject and other view values
        /// here, and skip that step while it is null.
        /// </summary>
        internal DataTable m_dtabItems;

        /// <summary>
        /// Folder ID to folder, used by the two-argument AddChildFolder both to find parents and to
        /// store placeholder parents under their ID.
        /// </summary>
        private static Hashtable m_hshAllFolderList = new Hashtable();
        public static Hashtable hshAllFolderList
        {
            get { return EdbFolder.m_hshAllFolderList; }
            internal set { EdbFolder.m_hshAllFolderList = value; }
        }

        /// <summary>
        /// Folder IDs of the direct children, as strings. When SetFields replaces a placeholder,
        /// the placeholder's list is appended here, so no child seen earlier is lost.
        /// </summary>
        public ArrayList alistSubFolderIds;

        private string m_strFolderName;
        public string strFolderName
        {
            get { return m_strFolderName; }
            set { m_strFolderName = value; }
        }

        /// <summary>
        /// Set from column Q6748 in SetFields, which refuses an empty ID. It is the key in the
        /// mailbox and public-folder maps, and GetFolderTableName needs exactly 16 hex characters.
        /// </summary>
        private string m_strFolderID;
        public string strFolderID
        {
            get { return m_strFolderID; }
            set { m_strFolderID = value; }
        }

        /// <summary>
        /// Set from column Q6764. It picks which mailbox's MailBoxFolders receives this folder and,
        /// with 32 KB pages on a mailbox scan, names the Body- and MsgHeader- tables.
        /// </summary>
        public string m_strMailboxId;
        public string strMailboxId
        {
            get { return m_strMailboxId; }
            internal set { m_strMailboxId = value; }
        }

        private int m_intFolderType;
        public int intFolderType
        {
            get { return m_intFolderType; }
            internal set { m_intFolderType = value; }
        }

        private string m_strContainerClass;
        public string strContainerClass
        {
            get { return m_strContainerClass; }
            internal set { m_strContainerClass = value; }
        }

        private int m_intContentCount;
        public int ContentCount
        {
            get { return m_intContentCount; }
            internal set { m_intContentCount = value; }
        }

        private int m_intContentUnreadCount;
        public int ContentUnreadCount
        {
            get { return m_intContentUnreadCount; }
            internal set { m_intContentUnreadCount = value; }
        }

        private int m_intSubFolderCount;
        public int SubFolderCount
        {
            get { return m_intSubFolderCount; }
            internal set { m_intSubFolderCount = value; }
        }

        private int m_intDeletedMsgCnt;
        public int DeletedMsgCount
        {
            get { return m_intDeletedMsgCnt; }
            internal set { m_intDeletedMsgCnt = value; }
        }

        private int m_intDeletedFolderCount;
        public int DeletedFolderCount
        {
            get { return m_intDeletedFolderCount; }
            internal set { m_intDeletedFolderCount = value; }
        }

        /// <summary>
        /// Set from column Q6749. SetFields passes it as the parent key to AddChildFolder; an empty
        /// value makes that call log an error and link nothing.
        /// </summary>
        private string m_strParentNodeId;
        public string strParentNodeId
        {
            get { return m_strParentNodeId; }
            internal set { m_strParentNodeId = value; }
        }

        private UInt64 m_i64RowVersion;
        public UInt64 RowVersion
        {
            get { return m_i64RowVersion; }
            internal set { m_i64RowVersion = value; }
        }

        private int m_intInternetArticleNumber;       
        public int InternetArticleNumber
        {
            get { return m_intInternetArticleNumber; }
            internal set { m_intInternetArticleNumber = value; }
        }

        /// <summary>
        /// True only for placeholders made by the AddChild methods for a parent ID that has no
        /// folder yet.
        /// </summary>
        internal bool m_boolIsDummy;

        /// <summary>
        /// Handler type for PopulateItemCount, carrying an item count.
        /// </summary>
        public delegate void PopulateFolderItems(Int32 count);

        /// <summary>
        /// Raised only through f_objViewTable_PopulateItems, with the count passed to it.
        /// </summary>
        public event PopulateFolderItems PopulateItemCount;

        /// <summary>
        /// Builds a folder marked as placeholder or real per the flag; the child list starts empty
        /// and InternalFolderId gets a new random Guid.
        /// </summary>
        internal EdbFolder(bool p_boolIsDummy)
        {
            m_boolIsDummy = p_boolIsDummy;
            alistSubFolderIds = new ArrayList();
            InternalFolderId = new Guid();
            InternalFolderId = Guid.NewGuid();
        }

        /// <summary>
        /// Builds a real folder with an empty child list and a new random InternalFolderId;
        /// m_boolIsDummy keeps its default false.
        /// </summary>
        public EdbFolder()
        {
            alistSubFolderIds = new ArrayList();
            InternalFolderId = new Guid();
            InternalFolderId = Guid.NewGuid();
        }

        /// <summary>
        /// Writes one note-class item out as an EML file and returns its path. A RECOVER_AS_EML
        /// marker is placed in EdbMessage.m_hshMessageMap under the index, then FindRecord searches
        /// the body table, and the path is read back from the same map slot. On false the path is
        /// "". The slot is removed afterwards on every path, so a later call for the same index
        /// starts fresh.
        /// </summary>
        public bool GetMessageAsEML(string p_strMessageIndex, bool p_blIsPartial, out string p_strEmlPath)
        {
            bool blResult = false;
            p_strEmlPath = "";
            string strMsgClassFilter = "IPM.Note";
            string strMessageTab = "";

            try
            {
                // An index already in the map belongs to a recovery that is still running, so this
                // call does nothing and returns false with an empty path.
                if (!EdbMessage.m_hshMessageMap.Contains(p_strMessageIndex))
                {
                    MsgParam msgParam = new MsgParam();
                    msgParam.boolIsPartial = p_blIsPartial;
                    

                    try
                    {
                        if(m_dtabItems != null)
                        {
                            // Finds this folder's view row for the item. If there are no rows, or
                            // if the select throws (the empty catch swallows that), From and
                            // Subject stay unset and recovery still goes on.
                            DataRow[] datarowCollection = m_dtabItems.Select("FolderID = '" + strFolderID + "' and Id = '" + p_strMessageIndex + "'");
                            if (datarowCollection != null)
                            {
                                if (datarowCollection.Length > 0)
                                {
                                    DataRow datarowInfo = datarowCollection[0];
                                    msgParam.strFrom = (datarowInfo["From"]).ToString();
                                    msgParam.strSubject = (datarowInfo["Subject"]).ToString();
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        
                    }

                    // The marker value tells the record reader what form to produce; Add cannot
                    // hit a duplicate, since the Contains check above ruled that out.
                    EdbMessage.m_hshMessageMap.Add(p_strMessageIndex, enmMessageRecoveryAs.RECOVER_AS_EML);
                    // With 32 KB pages, items sit in a per-store table: "Body-" plus the formatted
                    // folder ID on a public-folder scan, or plus the formatted mailbox ID
                    // otherwise. Any other page size uses the single "Msg" table.
                    if (EdbFileHeader.m_intPageSize == 32 * 1024)
                    {
                        if (EdbEngine.isPublicFolderScan)
                        {
                            strMessageTab = "Body-" + EdbMailbox.GetFormattedId(strFolderID);
                        }
                        else
                        {
                            strMessageTab = "Body-" + EdbMailbox.GetFormattedId(strMailboxId);
                        }
                    }
                    else
                    {
                        strMessageTab = "Msg";
                    }

                    // Searches the chosen table for the index, limited by the "IPM.Note" class
                    // filter; msgParam carries the partial flag and any From and Subject found
                    // above.
                    blResult = EdbTable.FindRecord(strMessageTab, p_strMessageIndex, ref msgParam, ref strMsgClassFilter);
                    // Only a path counts; the marker left by a row that made no message is a failure.
                    blResult = blResult && EdbMessage.m_hshMessageMap[p_strMessageIndex] is string;
                    if (blResult)
                    {
                        // The cast is safe because the is-string test above already passed.
                        p_strEmlPath = (string)EdbMessage.m_hshMessageMap[p_strMessageIndex];
                    }                   
                    // Removing the slot on success and on failure alike keeps the shared map from
                    // growing and leaves the index readable again.
                    EdbMessage.m_hshMessageMap.Remove(p_strMessageIndex);
                }
            }
            catch (Exception e)
            {
                // Logs the error with the index. The catch then clears the slot, whatever stage it
                // got to.
                EdbEngine.m_objLogFile.Error(e.Message + " MessageIndex : " + p_strMessageIndex );
                EdbEngine.m_objLogFile.Error(e.StackTrace);
                // The marker must not outlive a failed lookup, or the index could not be read again.
                EdbMessage.m_hshMessageMap.Remove(p_strMessageIndex);
            }
            return blResult;
        }

        /// <summary>
        /// Works like GetMessageAsEML but asks for an EdbMessage object. After a successful find,
        /// the values from the folder's view row are laid over it. The out value starts as an empty
        /// EdbMessage, so a failed call still returns a non-null object.
        /// </summary>
        public bool GetMessageAsObject(string p_strMessageIndex, bool p_blIsPartial, out EdbMessage p_objEdbMsg)
        {
            bool blResult = false;
            p_objEdbMsg = new EdbMessage();
            string strMsgClassFilter = "IPM.Note";
            string strMessageTab = "";
            DataRow[] datarowCollection = null;
            try
            {
                if (!EdbMessage.m_hshMessageMap.Contains(p_strMessageIndex))
                {
                    MsgParam msgParam = new MsgParam();
                    DataRow datarowInfo = null;
                    msgParam.boolIsPartial = p_blIsPartial;
                    

                    try
                    {
                        if(m_dtabItems != null)
                        {
                            datarowCollection = m_dtabItems.Select("FolderID = '" + strFolderID + "' and Id = '" + p_strMessageIndex + "'");
                            if (datarowCollection != null)
                            {
                                if (datarowCollection.Length > 0)
                                {
                                    datarowInfo = datarowCollection[0];
                                    msgParam.strFrom = (datarowInfo["From"]).ToString();
                                    msgParam.strSubject = (datarowInfo["Subject"]).ToString();
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        
                    }

                    // This marker value asks the reader for an in-memory EdbMessage, not a file.
                    EdbMessage.m_hshMessageMap.Add(p_strMessageIndex, enmMessageRecoveryAs.RECOVER_AS_EDB_MESSAGE_OBJ);
                    // Same table choice as GetMessageAsEML: a per-store Body- table for 32 KB
                    // pages, otherwise "Msg".
                    if (EdbFileHeader.m_intPageSize == 32 * 1024)
                    {
                        if (EdbEngine.isPublicFolderScan)
                        {
                            strMessageTab = "Body-" + EdbMailbox.GetFormattedId(strFolderID);
                        }
                        else
                        {
                            strMessageTab = "Body-" + EdbMailbox.GetFormattedId(strMailboxId);
                        }
                    }
                    else
                    {
                        strMessageTab = "Msg";
                    }


                    // Searches for the index with the "IPM.Note" filter; the result is checked
                    // against the map slot on the next statement.
                    blResult = EdbTable.FindRecord(strMessageTab, p_strMessageIndex, ref msgParam, ref strMsgClassFilter);


                    // Only a message counts; the marker left by a row that made no message is a failure.
                    blResult = blResult && EdbMessage.m_hshMessageMap[p_strMessageIndex] is EdbMessage;
                    if (blResult)
                    {
                        p_objEdbMsg = (EdbMessage)EdbMessage.m_hshMessageMap[p_strMessageIndex];
                        // View-row values are applied only when a row was found above, so a
                        // message missing from the view keeps only what the body record gave.
                        if (datarowInfo != null)
                        {
                            p_objEdbMsg.SetPropertiesFromViewTable(datarowInfo);
                        }
                    }
                    // Clears the slot so the index can be recovered again later.
                    EdbMessage.m_hshMessageMap.Remove(p_strMessageIndex);
                }
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message + " MessageIndex : " + p_strMessageIndex);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
                // Clears the slot after any failure, even one that came before the slot was added.
                EdbMessage.m_hshMessageMap.Remove(p_strMessageIndex);
            }
            return blResult;
        }

        /// <summary>
        /// Recovers one appointment. No marker is placed first: FindRecord is called with the
        /// "IPM.Appointment" class, and the map entry found afterwards is taken and removed. View
        /// values from m_dtabItems are then applied. The view lookup matches only on Id, not
        /// FolderID.
        /// </summary>
        public bool GetCalendar(string p_strMessageIndex, out EdbCalendar p_objEdbCalendar)
        {
            bool blResult = false;
            string strMsgClass = "IPM.Appointment";
            p_objEdbCalendar = null;
            string strCalendarTable = "";
            DataRow[] datarowCollection = null;

            try
            {
                // An existing entry for the index makes the call return false with a null
                // calendar.
                if (!EdbCalendar.m_hshCalendarMap.Contains(p_strMessageIndex))
                {
                    if (EdbFileHeader.m_intPageSize == 32 * 1024)
                    {
                        if (EdbEngine.isPublicFolderScan)
                        {
                            strCalendarTable = "Body-" + EdbMailbox.GetFormattedId(strFolderID);
                        }
                        else
                        {
                            strCalendarTable = "Body-" + EdbMailbox.GetFormattedId(strMailboxId);
                        }
                    }
                    else
                    {
                        strCalendarTable = "Msg";
                    }
                    // This overload takes only the class string, with no MsgParam.
                    blResult = EdbTable.FindRecord(strCalendarTable, p_strMessageIndex, ref strMsgClass);

                    // The out value is set only when the find succeeded and an entry exists; true
                    // with no entry still leaves the calendar null, so callers must test both.
                    if (blResult && EdbCalendar.m_hshCalendarMap.Contains(p_strMessageIndex))
                    {
                        p_objEdbCalendar = (EdbCalendar)EdbCalendar.m_hshCalendarMap[p_strMessageIndex];
                        EdbCalendar.m_hshCalendarMap.Remove(p_strMessageIndex);
                    }

                    // This runs even when no calendar was found, but the null check below then
                    // skips applying the row. View values are applied for any page size.
                    if (m_dtabItems != null)
                    {
                        datarowCollection = m_dtabItems.Select("Id = '" + p_strMessageIndex + "'");
                        if (datarowCollection != null)
                        {
                            if (datarowCollection.Length > 0)
                            {
                                DataRow datarowInfo = datarowCollection[0];

                                if (p_objEdbCalendar != null)
                                {
                                    p_objEdbCalendar.SetPropertiesFromViewTable(datarowInfo);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return blResult;
        }

        /// <summary>
        /// Recovers one contact the same way as GetCalendar, using the "IPM.Contact" class and
        /// EdbContact.m_hshContactMap. No view-table values are applied, so the contact holds only
        /// what the record reader stored.
        /// </summary>
        public bool GetContact(string p_strMessageIndex, out EdbContact p_objEdbContact)
        {
            bool blResult = false;
            string strMsgClass = "IPM.Contact";
            p_objEdbContact = null;
            string strContactTable = "";
            try
            {
                // An existing entry for the index makes the call return false with a null contact.
                if (!EdbContact.m_hshContactMap.Contains(p_strMessageIndex))
                {
                    // The table name is chosen by page size and scan type, as in the other Get
                    // methods.
                    if (EdbFileHeader.m_intPageSize == 32 * 1024)
                    {
                        if (EdbEngine.isPublicFolderScan)
                        {
                            strContactTable = "Body-" + EdbMailbox.GetFormattedId(strFolderID);
                        }
                        else
                        {
                            strContactTable = "Body-" + EdbMailbox.GetFormattedId(strMailboxId);
                        }
                    }
                    else
                    {
                        strContactTable = "Msg";
                    }
                    blResult = EdbTable.FindRecord(strContactTable, p_strMessageIndex, ref strMsgClass);
                    // The entry is taken and removed only after a successful find; true with no
                    // entry still returns a null contact.
                    if (blResult && EdbContact.m_hshContactMap.Contains(p_strMessageIndex))
                    {
                        p_objEdbContact = (EdbContact)EdbContact.m_hshContactMap[p_strMessageIndex];
                        EdbContact.m_hshContactMap.Remove(p_strMessageIndex);
                    }
                }

            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return blResult;
        }

        /// <summary>
        /// Recovers one journal item using the "IPM.Journal" class and EdbJounal.m_hshJournalMap.
        /// View values are applied only after a successful find, and only when the page size is 32
        /// KB.
        /// </summary>
        public bool GetJournal(string p_strMessageIndex, out EdbJounal p_objEdbJournal)
        {
            bool blResult = false;
            string strMsgClass = "IPM.Journal";
            string strJournalTable = "";
            DataRow[] datarowCollection = null;
            p_objEdbJournal = null;
            try
            {
                // An existing entry for the index makes the call return false with a null journal.
                if (!EdbJounal.m_hshJournalMap.Contains(p_strMessageIndex))
                {
                    if (EdbFileHeader.m_intPageSize == 32 * 1024)
                    {
                        if (EdbEngine.isPublicFolderScan)
                        {
                            strJournalTable = "Body-" + EdbMailbox.GetFormattedId(strFolderID);
                        }
                        else
                        {
                            strJournalTable = "Body-" + EdbMailbox.GetFormattedId(strMailboxId);
                        }
                    }
                    else
                    {
                        strJournalTable = "Msg";
                    }
                    blResult = EdbTable.FindRecord(strJournalTable, p_strMessageIndex, ref strMsgClass);
                    if (blResult && EdbJounal.m_hshJournalMap.Contains(p_strMessageIndex))
                    {
                        p_objEdbJournal = (EdbJounal)EdbJounal.m_hshJournalMap[p_strMessageIndex];
                        EdbJounal.m_hshJournalMap.Remove(p_strMessageIndex);
                        // Runs only inside the success branch, after the entry has already been
                        // removed from the map.
                        if (m_dtabItems != null && p_objEdbJournal != null)
                        {
                            // The lookup matches on Id alone, like GetCalendar.
                            datarowCollection = m_dtabItems.Select("Id = '" + p_strMessageIndex + "'");
                            if (datarowCollection != null)
                            {
                                if (datarowCollection.Length > 0)
                                {
                                    DataRow datarowInfo = datarowCollection[0];

                                    // With any other page size the view row is found but not
                                    // applied.
                                    if (EdbFileHeader.m_intPageSize == 32 * 1024)
                                    {
                                        p_objEdbJournal.SetPropertiesFromViewTable(datarowInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return blResult;
        }

        /// <summary>
        /// Recovers one sticky note using the "IPM.StickyNote" class and EdbNote.f_hshNoteMap. No
        /// view-table values are applied.
        /// </summary>
        public bool GetNote(string p_strMessageIndex, out EdbNote p_objEdbNote)
        {
            bool blResult = false;
            string strMsgClass = "IPM.StickyNote";
            string strNoteTable = "";
            p_objEdbNote = null;

            try
            {
                // An existing entry for the index makes the call return false with a null note.
                if (!EdbNote.f_hshNoteMap.Contains(p_strMessageIndex))
                {
                    if (EdbFileHeader.m_intPageSize == 32 * 1024)
                    {
                        if (EdbEngine.isPublicFolderScan)
                        {
                            strNoteTable = "Body-" + EdbMailbox.GetFormattedId(strFolderID);
                        }
                        else
                        {
                            strNoteTable = "Body-" + EdbMailbox.GetFormattedId(strMailboxId);
                        }
                    }
                    else
                    {
                        strNoteTable = "Msg";
                    }
                    blResult = EdbTable.FindRecord(strNoteTable, p_strMessageIndex, ref strMsgClass);
                    // The entry is taken and removed only when the find succeeded; otherwise the
                    // note stays null.
                    if (blResult && EdbNote.f_hshNoteMap.Contains(p_strMessageIndex))
                    {
                        p_objEdbNote = (EdbNote)EdbNote.f_hshNoteMap[p_strMessageIndex];
                        EdbNote.f_hshNoteMap.Remove(p_strMessageIndex);
                    }
                }

            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return blResult;
        }

        /// <summary>
        /// Recovers one task using the "IPM.Task" class and EdbTask.m_hshTaskMap. View values are
        /// applied for 32 KB pages, matched on both FolderID and Id. Unlike the calendar, contact,
        /// journal and note methods, this one removes the map entry whether or not the find
        /// succeeded.
        /// </summary>
        public bool GetTask(string p_strMessageIndex, out EdbTask p_objEdbTask)
        {
            bool blResult = false;
            string strMsgClass = "IPM.Task";
            string strTaskTable = "";
            DataRow[] datarowCollection = null;
            p_objEdbTask = null;
            try
            {
                // An existing entry for the index makes the call return false with a null task.
                if (!EdbTask.m_hshTaskMap.Contains(p_strMessageIndex))
                {
                    if (EdbFileHeader.m_intPageSize == 32 * 1024)
                    {
                        if (EdbEngine.isPublicFolderScan)
                        {
                            strTaskTable = "Body-" + EdbMailbox.GetFormattedId(strFolderID);
                        }
                        else
                        {
                            strTaskTable = "Body-" + EdbMailbox.GetFormattedId(strMailboxId);
                        }
                    }
                    else
                    {
                        strTaskTable = "Msg";
                    }
                    blResult = EdbTable.FindRecord(strTaskTable, p_strMessageIndex, ref strMsgClass);
                    if (blResult && EdbTask.m_hshTaskMap.Contains(p_strMessageIndex))
                    {
                        // The entry stays in the map until after the view values are applied, and
                        // is removed below.
                        p_objEdbTask = (EdbTask)EdbTask.m_hshTaskMap[p_strMessageIndex];

                        if (m_dtabItems != null)
                        {
                            datarowCollection = m_dtabItems.Select("FolderID = '" + strFolderID + "' and Id = '" + p_strMessageIndex + "'");
                            if (datarowCollection != null && p_objEdbTask != null)
                            {
                                if (datarowCollection.Length > 0)
                                {
                                    DataRow datarowInfo = datarowCollection[0];
                                    // 32768 is the same 32 KB test that the other methods write as
                                    // 32 * 1024.
                                    if (EdbFileHeader.m_intPageSize == 32768)
                                    {
                                        p_objEdbTask.SetPropertiesFromViewTable(datarowInfo);
                                    }
                                }
                            }
                        }
                    }
                    // Removes the entry even after a failed find, so any leftover entry for this
                    // index is cleared too.
                    EdbTask.m_hshTaskMap.Remove(p_strMessageIndex);
                }

            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
                // Clears the entry after an exception as well.
                EdbTask.m_hshTaskMap.Remove(p_strMessageIndex);
            }
            return blResult;
        }

        /// <summary>
        /// Fills the folder from a map of column key to value list, using only the first value of
        /// each list. It then files the folder in its store and links it to its parent. Each key
        /// has its own try, so one bad value (for example an empty list, where index 0 throws) is
        /// logged and the rest still apply. Returns true once registration ran, false when the
        /// folder ID is empty or registration threw.
        /// </summary>
        internal bool SetFields(ref Dictionary<string, ArrayList> p_dictColVal)
        {
            bool blResult = false;

            try
            {
                foreach (string strKey in p_dictColVal.Keys)
                {
                    ArrayList arrlstColVal = p_dictColVal[strKey];
                    try
                    {
                        // A null list or a null first value leaves the field unchanged; keys not
                        // listed below are ignored.
                        if (arrlstColVal != null && arrlstColVal[0] != null)
                        {
                            switch (strKey)
                            {
                                case "L3601": //Folder Type
                                    // Convert.ToInt32 accepts any convertible value; one that does
                                    // not convert throws and is logged at debug level for this key
                                    // only.
                                    intFolderType = Convert.ToInt32(arrlstColVal[0]);
                                    break;

                                case "S3001": //DisplayName
                                    strFolderName = arrlstColVal[0].ToString();
                                    // Strips embedded NUL characters, so "Inbox\0" becomes
                                    // "Inbox".
                                    strFolderName = strFolderName.Replace("\0", "");
                                    break;

                                case "Q6748": //Folder ID
                                    strFolderID = arrlstColVal[0].ToString();
                                    break;

                                case "Q6749": //Parent node ID
                                    strParentNodeId = arrlstColVal[0].ToString();
                                    break;

                                case "S3613": //Container Class
                                    strContainerClass = arrlstColVal[0].ToString();
                                    // Strips NULs the same way as the display name.
                                    strContainerClass = strContainerClass.Replace("\0", "");
                                    break;

                                case "Q6764": //Mailbox ID
                                    strMailboxId = arrlstColVal[0].ToString();
                                    break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        EdbEngine.m_objLogFile.Debug(e.Message);
                        EdbEngine.m_objLogFile.Debug(e.StackTrace.ToString());
                    }
                }

                // Registration needs the folder ID as a key; an empty ID goes to the throw below.
                if (strFolderID != "")
                {
                    if (EdbEngine.isPublicFolderScan)
                    {
                        // The public store is always taken from entry 0 of hshEDBPublicFolder.
                        EDBPublicFolder objEDBPublicFolder = (EDBPublicFolder)EDBPublicFolder.hshEDBPublicFolder[0];
                        // If a placeholder already holds this ID, its children move onto this
                        // folder and it is dropped, so links made before the real folder arrived
                        // are kept.
                        if (objEDBPublicFolder.PublicFolders.ContainsKey(strFolderID))
                        {
                            EdbFolder dummyFolder = (EdbFolder)objEDBPublicFolder.PublicFolders[strFolderID];
                            alistSubFolderIds.AddRange(dummyFolder.alistSubFolderIds);
                            objEDBPublicFolder.PublicFolders.Remove(strFolderID);
                        }
                        // Assigning by index adds a new entry or replaces an old one, so the real
                        // folder always ends up under its ID.
                        objEDBPublicFolder.PublicFolders[strFolderID] = this;
                        // Links this folder under its parent in the public store; a failure there
                        // is logged but does not change this method's result.
                        AddChildFolderForPublicFolder(strParentNodeId, strFolderID);

                    }
                    else
                    {

                        // The mailbox must already be loaded. If not, the folder is neither stored
                        // nor linked, but since only an error is logged, the method still returns
                        // true.
                        if (EdbMailbox.hshMailbox.Contains(strMailboxId))
                        {
                            EdbMailbox cEdbMailbox = (EdbMailbox)EdbMailbox.hshMailbox[strMailboxId];
                            if (cEdbMailbox.MailBoxFolders.ContainsKey(strFolderID))
                            {
                                EdbFolder dummyFolder = (EdbFolder)cEdbMailbox.MailBoxFolders[strFolderID];
                                alistSubFolderIds.AddRange(dummyFolder.alistSubFolderIds);
                                cEdbMailbox.MailBoxFolders.Remove(strFolderID);
                            }
                            // Stores the real folder before linking, because AddChildFolder reads
                            // it back from MailBoxFolders to check its name.
                            cEdbMailbox.MailBoxFolders[strFolderID] = this;
                            AddChildFolder(strMailboxId, strParentNodeId, strFolderID);
                        }
                        else
                        {
                            EdbEngine.m_objLogFile.Error("Mailbox ID " + strMailboxId + " not found for folder " + strFolderName);
                        }
                    }

                }
                else
                {
                    // Caught by the EdbException handler below, which logs the code and message
                    // and returns false.
                    throw new EdbException(3758096486u, "Could not find ID for Folder : " + strFolderName);
                }

                blResult = true;
            }
            catch (EdbException e)
            {
                EdbEngine.m_objLogFile.Error(e.m_uintErrorCode.ToString() + e.m_strErrorMsg);
                EdbEngine.m_objLogFile.Error(e.StackTrace.ToString());
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return blResult;
        }

        /// <summary>
        /// Reads this folder's item list and returns it as a DataTable, or null. With 32 KB pages
        /// the table is "MsgHeader-" plus the formatted folder or mailbox ID; otherwise the name
        /// comes from GetFolderTableName. The table is read in full or by leaf pages, and the
        /// DataTable filed under this folder ID is then taken from hshFidDatatableMap. The result
        /// is also kept in m_dtabItems for the Get* methods.
        /// </summary>
        public DataTable GetFolderItems()
        {
            DataTable dtabResult = null;
            

            try
            {
                string strTableName = "";
                // Records this folder's mailbox for the length of the read; finally removes it
                // again.
                FolderIdToMailboxMap[strFolderID] = m_strMailboxId;
                if (EdbFileHeader.m_intPageSize == 32 * 1024)
                {
                    if (EdbEngine.isPublicFolderScan)
                    {
                        strTableName = "MsgHeader-" + EdbMailbox.GetFormattedId(strFolderID);
                    }
                    else
                    {
                        strTableName = "MsgHeader-" + EdbMailbox.GetFormattedId(strMailboxId);
                    }
                }
                else
                {
                    strTableName = GetFolderTableName();
                }


                EdbEngine.m_objLogFile.Debug("Converted Folder " + strTableName);
                // A table name not in the name map, including "" from a failed GetFolderTableName,
                // throws below and returns null. A name that maps to an ID with no loaded table
                // returns null without a log.
                if (EdbTable.m_hshTabNameMap.ContainsKey(strTableName))
                {
                    int intTableId = (int)EdbTable.m_hshTabNameMap[strTableName];
                    if (EdbTable.m_hshEDBTable.ContainsKey(intTableId))
                    {
                        EdbTable objEdbTable = (EdbTable)EdbTable.m_hshEDBTable[intTableId];
                        // The advance scan reads leaf pages by table name; the normal path reads
                        // the table object with true passed in.
                        if (EdbEngine.g_bIsAdvanceScan)   //Advance directory scan
                        {
                            EdbEngine.ReadTableLeafPages(objEdbTable.m_strTableName);
                        }
                        else
                        {
                            objEdbTable.ReadTable(true);
                        }

                        // Only this folder's DataTable is taken; if the read left nothing under
                        // this ID, the result stays null.
                        if (hshFidDatatableMap.ContainsKey(strFolderID))
                        {
                            dtabResult = (DataTable)hshFidDatatableMap[strFolderID];                            
                        }
                    }
                }
                else
                {
                    throw new EdbException(3758096489u, "Could not find view table : " + strTableName + "for table name " + strFolderName);
                }
            }
            catch (EdbException e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace.ToString());
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            finally
            {
                // The finally block runs after success, a logged error and an early null alike, so
                // these resets always take place.
                FolderIdToMailboxMap.Remove(strFolderID);
                // Clearing the map after each folder, read or not, keeps a table from one read
                // from being returned for a later folder.
                hshFidDatatableMap.Clear();
                // Overwrites m_dtabItems even with null, so after a failed read the Get* methods
                // skip the view-row step.
                m_dtabItems = dtabResult;
            }
            return dtabResult;
        }

        /// <summary>
        /// Passes an item count on to PopulateItemCount subscribers; the null check keeps it from
        /// throwing when there are none.
        /// </summary>
        private void f_objViewTable_PopulateItems(int count)
        {
            if (PopulateItemCount != null)
            {
                PopulateItemCount(count);
            }
        }

        /// <summary>
        /// Turns a 16-character hex folder ID into an item table name: the first two characters and
        /// characters from index 4 on are each parsed as hex and written back with no leading
        /// zeros, the first part in lower case. Characters 2 and 3 are dropped. Example:
        /// "0100000000002F3C" gives "01" → "1" and "000000002F3C" → "2F3C", so "1-2F3C". A wrong
        /// length or a non-hex character is logged and gives "".
        /// </summary>
        private string GetFolderTableName()
        {
            string strResult = "";
            string strFirst = "";
            string strRest = "";
            try
            {
                if (strFolderID.Length == 16)
                {
                    strFirst = strFolderID.Substring(0, 2);
                    EdbEngine.m_objLogFile.Error("Name " + strFolderID);
                    // The part from index 4 on is 12 hex digits, so it always fits in UInt64;
                    // format "X" writes it in upper case.
                    UInt64 ui64Num = UInt64.Parse(strFolderID.Substring(4, strFolderID.Length - 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                    EdbEngine.m_objLogFile.Error("stage 1");
                    strRest = ui64Num.ToString("X");
                    ui64Num = UInt64.Parse(strFirst, System.Globalization.NumberStyles.AllowHexSpecifier);
                    EdbEngine.m_objLogFile.Error("stage 2");
                    strFirst = ui64Num.ToString("X");
                    // Only the first part is lower-cased, so the two halves differ in case.
                    strFirst = strFirst.ToLower();
                    strResult = strFirst + "-" + strRest;
                    EdbEngine.m_objLogFile.Error("Final "+strResult);
                }
                else
                {
                    throw new EdbException(3758096488u, "Folder ID string length size not 16.");
                }
            }
            catch (EdbException e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace.ToString());
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return strResult;
        }

        /// <summary>
        /// Links a child ID to a parent using the static hshAllFolderList. If the parent ID is a
        /// mailbox ID, the child is attached to the mailbox only when it is named "Top of
        /// Information Store". Otherwise the child goes into the parent folder's list, or into a
        /// new placeholder filed under the parent ID. An empty parent ID is logged as an error and
        /// returns false.
        /// </summary>
        private bool AddChildFolder(string p_strParentFolderId, string p_strChildFolderId)
        {
            bool blResult = false;
            EdbFolder objEdbFolder = null;
            try
            {
                if (p_strParentFolderId == "")
                {
                    throw new EdbException(3758096487u, "Parent folder Id could not be found");
                }
                    if (EdbMailbox.hshMailbox.ContainsKey(p_strParentFolderId))
                    {
                        EdbMailbox objEdbMailbox = (EdbMailbox)EdbMailbox.hshMailbox[p_strParentFolderId];
                        // If the child is not in hshAllFolderList this gives null, and the name
                        // check then throws; the exception is logged at debug level and the method
                        // returns false.
                        EdbFolder tmpEdbSubFolder = (EdbFolder)hshAllFolderList[p_strChildFolderId];
                        if (tmpEdbSubFolder.m_strFolderName == "Top of Information Store")
                        {
                            if (!objEdbMailbox.alistSubFolderIds.Contains(p_strChildFolderId))
                            {
                                objEdbMailbox.alistSubFolderIds.Add(p_strChildFolderId);
                            }
                        }
                    }
                    else
                    {
                        if (hshAllFolderList.ContainsKey(p_strParentFolderId))
                        {
                            objEdbFolder = (EdbFolder)hshAllFolderList[p_strParentFolderId];
                            // The Contains check keeps a child from being listed twice when the
                            // same folder is registered again.
                            if (!objEdbFolder.alistSubFolderIds.Contains(p_strChildFolderId))
                            {
                                objEdbFolder.alistSubFolderIds.Add(p_strChildFolderId);
                            }
                        }
                        else
                        {
                            // The placeholder keeps this child until SetFields meets the real
                            // parent and takes over its list.
                            objEdbFolder = new EdbFolder(true);
                            objEdbFolder.m_strFolderName = "Dummy" + p_strParentFolderId;

                            objEdbFolder.alistSubFolderIds.Add(p_strChildFolderId);
                            hshAllFolderList[p_strParentFolderId] = objEdbFolder;
                        }
                    }
                blResult = true;
            }
            catch (EdbException e)
            {
                EdbEngine.m_objLogFile.Error(e.m_uintErrorCode.ToString() + e.m_strErrorMsg);
                EdbEngine.m_objLogFile.Error(e.StackTrace.ToString());
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Debug(e.Message);
                EdbEngine.m_objLogFile.Debug(e.StackTrace);
            }
            return blResult;
        }

        /// <summary>
        /// Links a child ID to its parent within the single public store. Two fixed child IDs are
        /// always attached straight to the store root, with no duplicate check. All other children
        /// go into the parent's list, or into a placeholder filed under the parent ID. An empty
        /// parent ID is logged and returns false.
        /// </summary>
        private bool AddChildFolderForPublicFolder(string p_strParentFolderId, string p_strChildFolderId)
        {
            bool blResult = false;
            EdbFolder objEdbFolder = null;
            try
            {
                if (p_strParentFolderId == "")
                {
                    throw new EdbException(3758096487u, "Parent folder Id could not be found");
                }
                
                EDBPublicFolder objEDBPublicFolder = (EDBPublicFolder)EDBPublicFolder.hshEDBPublicFolder[0];
                // These two IDs are compared as exact strings, so their case and leading zeros
                // must match.
                if (p_strChildFolderId == "0100000000000006" || p_strChildFolderId == "0100000000000009")
                {
                    objEDBPublicFolder.alistSubFolderIds.Add(p_strChildFolderId);
                }
                else
                {
                    // The parent is searched only in PublicFolders, not in hshAllFolderList.
                    if (objEDBPublicFolder.PublicFolders.ContainsKey(p_strParentFolderId))
                    {
                        objEdbFolder = (EdbFolder)objEDBPublicFolder.PublicFolders[p_strParentFolderId];
                        if (!objEdbFolder.alistSubFolderIds.Contains(p_strChildFolderId))
                        {
                            objEdbFolder.alistSubFolderIds.Add(p_strChildFolderId);
                        }
                    }
                    else
                    {
                        // The placeholder is stored in PublicFolders so that SetFields finds it
                        // and merges its children when the real parent is read.
                        objEdbFolder = new EdbFolder(true);
                        objEdbFolder.m_strFolderName = "Dummy" + p_strParentFolderId;
                        objEdbFolder.alistSubFolderIds.Add(p_strChildFolderId);
                        objEDBPublicFolder.PublicFolders[p_strParentFolderId] = objEdbFolder;
                    }
                }
                blResult = true;
            }
            catch (EdbException e)
            {
                EdbEngine.m_objLogFile.Error(e.m_uintErrorCode.ToString() + e.m_strErrorMsg);
                EdbEngine.m_objLogFile.Error(e.StackTrace.ToString());
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Debug(e.Message);
                EdbEngine.m_objLogFile.Debug(e.StackTrace);
            }
            return blResult;
        }

        /// <summary>
        /// Links a child ID within one mailbox's MailBoxFolders. A child whose name is "Top of
        /// Information Store", or contains the second root name checked below, is attached to the
        /// mailbox itself. Any other child goes into its parent's list, or into a placeholder filed
        /// under the parent ID. An unknown mailbox ID links nothing but still returns true.
        /// </summary>
        private bool AddChildFolder(string p_strMailboxId, string p_strParentFolderId, string p_strChildFolderId)
        {
            bool blResult = false;
            EdbFolder objEdbFolder = null;
            try
            {
                // An empty parent ID is logged and returns false, but by then SetFields has
                // already stored the folder in MailBoxFolders.
                if (p_strParentFolderId == "")
                {
                    throw new EdbException(3758096487u, "Parent folder Id could not be found");
                }
                
                if (EdbMailbox.hshMailbox.ContainsKey(p_strMailboxId))
                {
                    EdbMailbox objEdbMailbox = (EdbMailbox)EdbMailbox.hshMailbox[p_strMailboxId];
                    // The child must already be in MailBoxFolders, which SetFields does just
                    // before calling here; if it is missing, the null name read throws and is
                    // logged at debug level.
                    EdbFolder tmpEdbSubFolder = (EdbFolder)objEdbMailbox.MailBoxFolders[p_strChildFolderId];
                    EdbEngine.m_objLogFile.Error("Folder name " +tmpEdbSubFolder.m_strFolderName);
                    // The first name must match exactly; the second only has to appear inside the
                    // folder name.
                    if (tmpEdbSubFolder.m_strFolderName == "Top of Information Store" || tmpEdbSubFolder.m_strFolderName.Contains("Oberste Ebene des Informationsspeichers"))
                    {
                        if (!objEdbMailbox.alistSubFolderIds.Contains(p_strChildFolderId))
                        {
                            objEdbMailbox.alistSubFolderIds.Add(p_strChildFolderId);
                        }
                    }
                    else
                    {
                        // Children are checked for duplicates before being added, so registering a
                        // folder again adds no second entry.
                        if (objEdbMailbox.MailBoxFolders.ContainsKey(p_strParentFolderId))
                        {
                            objEdbFolder = (EdbFolder)objEdbMailbox.MailBoxFolders[p_strParentFolderId];
                            if (!objEdbFolder.alistSubFolderIds.Contains(p_strChildFolderId))
                            {
                                objEdbFolder.alistSubFolderIds.Add(p_strChildFolderId);
                            }
                        }
                        else
                        {
                            // The placeholder sits under the parent ID in MailBoxFolders until
                            // SetFields replaces it with the real folder and moves its children
                            // over.
                            objEdbFolder = new EdbFolder(true);
                            objEdbFolder.m_strFolderName = "Dummy" + p_strParentFolderId;
                            objEdbFolder.alistSubFolderIds.Add(p_strChildFolderId);
                            objEdbMailbox.MailBoxFolders[p_strParentFolderId] = objEdbFolder;
                        }
                    }
                }
                // This is reached even when the mailbox ID was not found, so true here does not
                // mean a link was made.
                blResult = true;
            }
            catch (EdbException e)
            {
                EdbEngine.m_objLogFile.Error(e.m_uintErrorCode.ToString() + e.m_strErrorMsg);
                EdbEngine.m_objLogFile.Error(e.StackTrace.ToString());
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Debug(e.Message);
                EdbEngine.m_objLogFile.Debug(e.StackTrace);
            }
            return blResult;
        }

        
    }
}
