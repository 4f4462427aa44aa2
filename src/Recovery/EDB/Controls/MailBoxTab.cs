/*
 * Shows one folder's items in a read-only grid with a preview pane under it, and previews
 * whichever row becomes current or is clicked. The handler takes the row's Id and folder id
 * columns and looks the folder up in static tables: the public folders when no mailbox id is set,
 * otherwise the folders of that mailbox. It hands the folder to PreviewItem, which picks a fetch
 * method by the folder's container class. The grid is exposed for filling from outside, and its
 * rows must be bound DataRowViews. Callers set the mailbox id before rows are chosen and raise
 * blIsGridPopulating while rebinding.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using PrinoVex.Recovery.Edb;
using PrinoVex.UIFramework;

namespace PrinoVex.Recovery.EDB.Controls
{
    /// <summary>
    /// One folder's items in a grid and, under it, the preview of the selected item.
    /// </summary>
    public class MailBoxTab : UserControl
    {
        private readonly DataGridView m_objItemGrid;
        private readonly MSGPreview m_objPreview;
        private readonly string m_strNodePath;
        /// <summary>
        /// Null, as it is until SetCurrentMailboxId is called, makes lookups use the public folders
        /// instead of a mailbox.
        /// </summary>
        private string m_strMailboxId;
        /// <summary>
        /// While true, selection changes and clicks return without previewing, so rebinding the
        /// grid does not fetch items row by row.
        /// </summary>
        public bool blIsGridPopulating;

        public MailBoxTab(string p_strNodePath)
        {
            m_strNodePath = p_strNodePath;
            m_objItemGrid = new DataGridView { Dock = DockStyle.Top, Height = 240, ReadOnly = true, AllowUserToAddRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false };
            m_objPreview = new MSGPreview { Dock = DockStyle.Fill };
            m_objItemGrid.SelectionChanged += new EventHandler(ItemGrid_SelectionChanged);
            // A click previews its row also when it is already the current one (no selection change).
            m_objItemGrid.CellClick += new DataGridViewCellEventHandler(ItemGrid_SelectionChanged);
            // WinForms docks the last added control first, so the grid takes the top, the splitter
            // sits under it and resizes it, and the preview fills what is left.
            Controls.Add(m_objPreview);
            Controls.Add(new Splitter { Dock = DockStyle.Top });
            Controls.Add(m_objItemGrid);
        }

        public DataGridView ItemGrid
        {
            get { return m_objItemGrid; }
        }

        public Control MessagePreview
        {
            get { return m_objPreview; }
        }

        public void SetCurrentMailboxId(string p_strMailboxId)
        {
            m_strMailboxId = p_strMailboxId;
        }

        /// <summary>
        /// Fetches the selected row's item from its folder and previews it.
        /// </summary>
        private void ItemGrid_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // CurrentRow is null on an empty grid, and the bound item is a DataRowView only
                // when the grid is bound to a DataTable or DataView; in either case the handler
                // stops here.
                DataRowView l_objRow = m_objItemGrid.CurrentRow == null ? null : m_objItemGrid.CurrentRow.DataBoundItem as DataRowView;
                if (blIsGridPopulating || l_objRow == null || !l_objRow.Row.Table.Columns.Contains("Id"))
                {
                    return;
                }
                string l_strId = l_objRow["Id"].ToString();
                // Item tables name the folder column either "FolderID" or "Folder Id"; when
                // neither exists the indexer throws and the catch below logs it.
                string l_strFolderId = l_objRow[l_objRow.Row.Table.Columns.Contains("FolderID") ? "FolderID" : "Folder Id"].ToString();
                // Both tables are keyed by folder id; an id missing from them gives null, and the
                // exception that PreviewItem then throws is logged below.
                EdbFolder l_objFolder = m_strMailboxId == null
                    ? (EdbFolder)((EDBPublicFolder)EDBPublicFolder.hshEDBPublicFolder[0]).PublicFolders[l_strFolderId]
                    : (EdbFolder)((EdbMailbox)EdbMailbox.hshMailbox[m_strMailboxId]).MailBoxFolders[l_strFolderId];
                PreviewItem(l_objFolder, l_strId);
            }
            catch (Exception ex)
            {
                // Failures are only logged, with the node path to tell tabs apart, so a bad row
                // never reaches the UI as an exception.
                OutlookView.m_objLogFile.Error("MailBoxTab " + m_strNodePath + " :: " + ex.Message);
                OutlookView.m_objLogFile.Error(ex.StackTrace);
            }
        }

        private void PreviewItem(EdbFolder p_objFolder, string p_strId)
        {
            // A null or unknown class, mail folders included, falls to the default case. When a
            // fetch returns false the preview keeps showing the previous item. ShowItem takes five
            // texts, and each case passes empty strings for those its item lacks.
            switch (p_objFolder.strContainerClass)
            {
                case "IPF.Contact":
                    EdbContact l_objContact;
                    if (p_objFolder.GetContact(p_strId, out l_objContact))
                        m_objPreview.ShowItem(l_objContact.strDisplayName, l_objContact.Email1Address, l_objContact.strDisplayName, "", l_objContact.strBody);
                    break;
                case "IPF.Appointment":
                    EdbCalendar l_objAppointment;
                    if (p_objFolder.GetCalendar(p_strId, out l_objAppointment))
                        m_objPreview.ShowItem("", "", l_objAppointment.Subject, l_objAppointment.StartDate.ToString(), l_objAppointment.Body);
                    break;
                case "IPF.Task":
                    EdbTask l_objTask;
                    if (p_objFolder.GetTask(p_strId, out l_objTask))
                        m_objPreview.ShowItem(l_objTask.strFrom, "", l_objTask.strSubject, l_objTask.DueDate.ToString(), l_objTask.strBody);
                    break;
                case "IPF.StickyNote":
                    EdbNote l_objNote;
                    if (p_objFolder.GetNote(p_strId, out l_objNote))
                        m_objPreview.ShowItem(l_objNote.strFrom, "", l_objNote.strSubject, "", l_objNote.strBody);
                    break;
                case "IPF.Journal":
                    EdbJounal l_objJournal;
                    if (p_objFolder.GetJournal(p_strId, out l_objJournal))
                        m_objPreview.ShowItem(l_objJournal.strFrom, "", l_objJournal.strSubject, l_objJournal.StartTime.ToString(), l_objJournal.strBody);
                    break;
                default:
                    EdbMessage l_objMessage;
                    if (p_objFolder.GetMessageAsObject(p_strId, false, out l_objMessage))
                        m_objPreview.ShowItem(l_objMessage.From == null ? "" : l_objMessage.From.strName + " <" + l_objMessage.From.strEmail + ">",
                            l_objMessage.To == null ? "" : string.Join("; ", l_objMessage.To.Select(r => r.strName + " <" + r.strEmail + ">")),
                            l_objMessage.strSubject, l_objMessage.SentOn.ToString(),
                            l_objMessage.m_strMessageBody ?? l_objMessage.MessageBody ?? l_objMessage.RTFBody);
                    break;
            }
        }
    }
}
