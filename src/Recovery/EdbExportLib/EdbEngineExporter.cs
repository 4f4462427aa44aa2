/*
 * Copies recovered mailboxes into Exchange mailboxes through Redemption. ExportMailboxes pairs
 * each recovered mailbox with a target account by position and calls ExportMailbox. ExportMailbox
 * logs on, walks the ticked folders, creates or reuses a same-named folder under the target's IPM
 * root and hands every item to ExportItem. ExportItem chooses the item type by the source folder's
 * container class, copies the fields and returns which counter to raise. One counts object per
 * mailbox is raised at the start, after each exported item and at the end, while FindFolder and
 * FindMailbox resolve names and ids against the engine's static tables.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using log4net;
using PrinoVex.Recovery.Edb;
using Redemption;

namespace PrinoVex.Recovery.EdbExportLib
{
    /// <summary>
    /// Exports recovered items out of the EDB engine: each recovered mailbox's ticked folders into
    /// the same-named folders of a target Exchange mailbox, through Redemption's RDO objects.
    /// </summary>
    internal class EdbEngineExporter
    {
        internal static ILog m_objLogFile = LogManager.GetLogger("EDB Engine Exporter");

        /// <summary>
        /// Indexes of UpdateCountEventArgs.m_iCountArray.
        /// </summary>
        internal const int MAILS = 0, CONTACTS = 1, APPOINTMENTS = 2, TASKS = 3, NOTES = 4, JOURNALS = 5;

        internal delegate void UpdateCountHandler(object sender, UpdateCountEventArgs e);

        /// <summary>
        /// Progress of a mailbox's export, after each item and at its first and last update.
        /// </summary>
        internal event UpdateCountHandler UpdateCount;

        /// <summary>
        /// Exports the recovered mailboxes (name to ticked folder ids) into the target accounts,
        /// paired in order.
        /// </summary>
        internal void ExportMailboxes(Hashtable p_hshMailboxes, ArrayList p_arlTargetAccounts)
        {
            // p_arlTargetAccounts must hold an account for every key, in the order this table
            // enumerates its keys; with fewer accounts the indexer throws, the exception is not
            // caught here, and no later mailbox is exported.
            int l_intRow = 0;
            foreach (string l_strMailbox in p_hshMailboxes.Keys)
            {
                ExportMailbox(l_strMailbox, (ArrayList)p_hshMailboxes[l_strMailbox], (string)p_arlTargetAccounts[l_intRow], l_intRow);
                l_intRow++;
            }
        }

        private void ExportMailbox(string p_strMailbox, ArrayList p_arlFolderIds, string p_strAccount, int p_intRow)
        {
            EdbMailbox l_objMailbox = FindMailbox(p_strMailbox);
            // One instance is raised again and again and changed in place, so a listener that
            // keeps it sees the later counts. MailBoxId is null when no mailbox has the name.
            UpdateCountEventArgs l_objCounts = new UpdateCountEventArgs { MailBox = p_strMailbox, RowID = p_intRow.ToString(),
                MailBoxId = l_objMailbox == null ? null : l_objMailbox.strMailBoxId };
            // One counter per kind, indexed by the constants above.
            l_objCounts.m_iCountArray = new int[6];
            // The first update goes out with zero counts before logon, so a listener hears of the
            // mailbox even when logon fails.
            l_objCounts.m_bIsFirstUpdate = true;
            Raise(l_objCounts);
            l_objCounts.m_bIsFirstUpdate = false;
            // Created before the try so the finally block can log off even after a failed logon.
            RDOSession l_objSession = new RDOSession();
            try
            {
                l_objSession.LogonExchangeMailbox(p_strAccount, "");
                // Target folders are created directly under the IPM root, so a nested source
                // folder lands at the top level under its own name.
                RDOFolder l_objRoot = l_objSession.Stores.DefaultStore.IPMRootFolder;
                foreach (string l_strFolderId in p_arlFolderIds)
                {
                    EdbFolder l_objFolder = FindFolder(p_strMailbox, l_strFolderId);
                    DataTable l_dtabItems = l_objFolder == null ? null : l_objFolder.GetFolderItems();
                    if (l_dtabItems == null)
                        continue;
                    // A folder of the same name is reused when Item finds one, so a second export
                    // adds the items to it again; otherwise a new folder is added.
                    RDOFolder l_objTarget = l_objRoot.Folders.Item(l_objFolder.strFolderName) ?? l_objRoot.Folders.Add(l_objFolder.strFolderName);
                    foreach (DataRow l_objRow in l_dtabItems.Rows)
                    {
                        int l_intKind = ExportItem(l_objFolder, l_objRow["Id"].ToString(), l_objTarget);
                        // Items that could not be recovered return -1 and neither count nor raise
                        // an event.
                        if (l_intKind >= 0)
                        {
                            l_objCounts.m_iCountArray[l_intKind]++;
                            Raise(l_objCounts);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, at logon or on a single item, ends this mailbox's export and skips
                // the rest of its folders; the next mailbox still runs.
                m_objLogFile.Error("Export of " + p_strMailbox + " to " + p_strAccount + " :: " + ex.Message);
                m_objLogFile.Error(ex.StackTrace);
            }
            finally
            {
                l_objSession.Logoff();
                // Runs after success or failure alike, so every mailbox ends with one update
                // flagged last that holds the counts reached.
                l_objCounts.m_bIsLastUpdate = true;
                Raise(l_objCounts);
            }
        }

        /// <summary>
        /// Writes one item into the target folder; returns its count index, or -1 when it could
        /// not be recovered.
        /// </summary>
        private static int ExportItem(EdbFolder p_objFolder, string p_strId, RDOFolder p_objTarget)
        {
            // Each kind is created in the target folder with its message class, its recovered
            // fields are copied and it is saved; a null or unknown class is treated as mail.
            switch (p_objFolder.strContainerClass)
            {
                case "IPF.Contact":
                    EdbContact l_objContact;
                    if (!p_objFolder.GetContact(p_strId, out l_objContact))
                        return -1;
                    // Items.Add returns the item as RDOMail; the cast gives access to the contact
                    // properties.
                    RDOContactItem l_objRdoContact = (RDOContactItem)p_objTarget.Items.Add("IPM.Contact");
                    l_objRdoContact.FullName = l_objContact.strDisplayName;
                    l_objRdoContact.FirstName = l_objContact.FirstName;
                    l_objRdoContact.LastName = l_objContact.strLastName;
                    l_objRdoContact.Email1Address = l_objContact.Email1Address;
                    l_objRdoContact.CompanyName = l_objContact.Companies;
                    l_objRdoContact.Body = l_objContact.strBody;
                    l_objRdoContact.Save();
                    return CONTACTS;
                case "IPF.Appointment":
                    EdbCalendar l_objAppointment;
                    if (!p_objFolder.GetCalendar(p_strId, out l_objAppointment))
                        return -1;
                    RDOAppointmentItem l_objRdoAppointment = (RDOAppointmentItem)p_objTarget.Items.Add("IPM.Appointment");
                    l_objRdoAppointment.Subject = l_objAppointment.Subject;
                    l_objRdoAppointment.Start = l_objAppointment.StartDate;
                    l_objRdoAppointment.End = l_objAppointment.EndDate;
                    l_objRdoAppointment.Location = l_objAppointment.Location;
                    l_objRdoAppointment.Body = l_objAppointment.Body;
                    l_objRdoAppointment.Save();
                    return APPOINTMENTS;
                case "IPF.Task":
                    EdbTask l_objTask;
                    if (!p_objFolder.GetTask(p_strId, out l_objTask))
                        return -1;
                    RDOTaskItem l_objRdoTask = (RDOTaskItem)p_objTarget.Items.Add("IPM.Task");
                    l_objRdoTask.Subject = l_objTask.strSubject;
                    l_objRdoTask.StartDate = l_objTask.StartDate;
                    l_objRdoTask.DueDate = l_objTask.DueDate;
                    l_objRdoTask.PercentComplete = l_objTask.PercentComplete;
                    l_objRdoTask.Body = l_objTask.strBody;
                    l_objRdoTask.Save();
                    return TASKS;
                case "IPF.StickyNote":
                    EdbNote l_objNote;
                    if (!p_objFolder.GetNote(p_strId, out l_objNote))
                        return -1;
                    // Notes get no specific item type here and are filled through RDOMail's
                    // subject and body only.
                    RDOMail l_objRdoNote = p_objTarget.Items.Add("IPM.StickyNote");
                    l_objRdoNote.Subject = l_objNote.strSubject;
                    l_objRdoNote.Body = l_objNote.strBody;
                    l_objRdoNote.Save();
                    return NOTES;
                case "IPF.Journal":
                    EdbJounal l_objJournal;
                    if (!p_objFolder.GetJournal(p_strId, out l_objJournal))
                        return -1;
                    RDOJournalItem l_objRdoJournal = (RDOJournalItem)p_objTarget.Items.Add("IPM.Activity");
                    l_objRdoJournal.Subject = l_objJournal.strSubject;
                    l_objRdoJournal.Start = l_objJournal.StartTime;
                    l_objRdoJournal.Body = l_objJournal.strBody;
                    l_objRdoJournal.Save();
                    return JOURNALS;
                default:
                    string l_strEml;
                    // Mail is not copied field by field: the folder writes it as an EML file and
                    // returns the path, and the new item imports that file as RFC 822. A false
                    // return or a missing file skips the item.
                    if (!p_objFolder.GetMessageAsEML(p_strId, false, out l_strEml) || !File.Exists(l_strEml))
                        return -1;
                    RDOMail l_objRdoMail = p_objTarget.Items.Add("IPM.Note");
                    l_objRdoMail.Import(l_strEml, rdoSaveAsType.olRFC822);
                    l_objRdoMail.Save();
                    return MAILS;
            }
        }

        private void Raise(UpdateCountEventArgs p_objCounts)
        {
            // Without a subscriber nothing is raised.
            if (UpdateCount != null)
                UpdateCount(this, p_objCounts);
        }

        /// <summary>
        /// A ticked folder: among the public folders after a public-store scan, else in the mailbox
        /// whose name the tree shows.
        /// </summary>
        internal static EdbFolder FindFolder(string p_strMailboxName, string p_strFolderId)
        {
            // After a public-store scan, the single public folder table at key 0 holds every
            // folder, and the mailbox name is ignored.
            if (EdbEngine.isPublicFolderScan)
            {
                return (EdbFolder)((EDBPublicFolder)EDBPublicFolder.hshEDBPublicFolder[0]).PublicFolders[p_strFolderId];
            }
            EdbMailbox l_objMailbox = FindMailbox(p_strMailboxName);
            // An unknown mailbox gives null, and so does a folder id missing from the mailbox's
            // table.
            return l_objMailbox == null ? null : (EdbFolder)l_objMailbox.MailBoxFolders[p_strFolderId];
        }

        /// <summary>
        /// The mailbox whose name, as the tree shows it, is p_strMailboxName.
        /// </summary>
        internal static EdbMailbox FindMailbox(string p_strMailboxName)
        {
            // Stored names are compared after removing NUL characters and every "Mailbox -", then
            // trimming, e.g. "Mailbox - Ann Lee\0" becomes "Ann Lee"; the match is case-sensitive,
            // and the first of several equal names wins.
            return EdbMailbox.hshMailbox.Values.Cast<EdbMailbox>()
                .FirstOrDefault(m => m.strMailBoxName.Replace("\0", "").Replace("Mailbox -", "").Trim() == p_strMailboxName);
        }
    }
}
