/*
 * Builds the main window in code and drives a scan and its exports. Scan checks the EDB path,
 * closes the engine and disposes the previous view, then creates an OutlookView with the chosen
 * store, thread count and scan mode. The view's progress events, which may come from other
 * threads, are marshalled to the UI thread and re-enable the buttons when the scan fails or
 * reports completion. The PDF and Exchange exports both walk the view's table of ticked folders.
 * The Exchange export swaps an ExportToExchange view in place of the tree and shows the tree again
 * when it is done or left, while ShowView keeps the current OutlookView alive across these swaps.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrinoVex.IExporter.PDFLibrary;
using PrinoVex.Recovery.Edb;
using PrinoVex.Recovery.EdbExportLib;
using PrinoVex.Recovery.EDB.Controls;

namespace PrinoVex.Recovery.EDB.Presentation
{
    /// <summary>
    /// The main window: picks an EDB file (and the STM file of the 2003 layout), the store and the
    /// kind of scan, runs the scan in an OutlookView and hosts the exports.
    /// </summary>
    public class Frmain : Form
    {
        /// <summary>
        /// Compared by exact equality with the message of a progress event, so it must match the
        /// view's completion text character for character, double space included; any other text at
        /// 100 percent leaves the buttons disabled.
        /// </summary>
        internal const string SCAN_COMPLETED = "The analysis scan for the selected Exchange EDB database file is  completed successfully.";

        internal TextBox m_txtEdbPath = new TextBox { Width = 360 };
        internal TextBox m_txtStmPath = new TextBox { Width = 360 };
        internal RadioButton m_rdoPublicStore = new RadioButton { Text = "Public store", AutoSize = true };
        internal CheckBox m_chkAdvanceScan = new CheckBox { Text = "Advance scan, threads:", AutoSize = true };
        /// <summary>
        /// The value, 1 to 64, is cast to int and passed to the view together with the advance scan
        /// flag.
        /// </summary>
        internal NumericUpDown m_numThreads = new NumericUpDown { Minimum = 1, Maximum = 64, Value = 2, Width = 50 };
        internal Button m_btnScan = new Button { Text = "Scan", AutoSize = true };
        /// <summary>
        /// Disabled until a scan reports completion without failure, like the Exchange button
        /// below.
        /// </summary>
        internal Button m_btnSavePdf = new Button { Text = "Save as PDF...", AutoSize = true, Enabled = false };
        internal Button m_btnExportToExchange = new Button { Text = "Export to Exchange...", AutoSize = true, Enabled = false };
        internal Panel m_pnlView = new Panel { Dock = DockStyle.Fill };
        internal ToolStripStatusLabel m_lblStatus = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        internal ToolStripProgressBar m_prgScan = new ToolStripProgressBar();
        /// <summary>
        /// The current scan's view, null before the first scan; the buttons that use it are enabled
        /// only after a scan reports success.
        /// </summary>
        internal OutlookView m_objOutlookView;

        public Frmain()
        {
            Text = Message.PRODUCT_NAME;
            Size = new Size(1024, 720);
            // Only the public-store button is read later; sharing one panel, the two radio buttons
            // exclude each other, so an unchecked public store means the private one.
            RadioButton l_rdoPrivateStore = new RadioButton { Text = "Private store", AutoSize = true, Checked = true };
            Button l_btnEdb = new Button { Text = "EDB file...", AutoSize = true };
            Button l_btnStm = new Button { Text = "STM file...", AutoSize = true };
            l_btnEdb.Click += (s, e) => Browse(m_txtEdbPath, "EDB files (*.edb)|*.edb|All files|*.*");
            l_btnStm.Click += (s, e) => Browse(m_txtStmPath, "STM files (*.stm)|*.stm|All files|*.*");
            m_btnScan.Click += new EventHandler(btnScan_Click);
            m_btnSavePdf.Click += new EventHandler(btnSavePdf_Click);
            m_btnExportToExchange.Click += new EventHandler(btnExportToExchange_Click);
            FlowLayoutPanel l_pnlFiles = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            l_pnlFiles.Controls.AddRange(new Control[] { l_btnEdb, m_txtEdbPath, l_btnStm, m_txtStmPath });
            FlowLayoutPanel l_pnlScan = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            l_pnlScan.Controls.AddRange(new Control[] { l_rdoPrivateStore, m_rdoPublicStore, m_chkAdvanceScan, m_numThreads, m_btnScan, m_btnSavePdf, m_btnExportToExchange });
            StatusStrip l_objStatus = new StatusStrip();
            l_objStatus.Items.AddRange(new ToolStripItem[] { m_lblStatus, m_prgScan });
            // Docking is laid out from the last added control back, so the status strip takes the
            // bottom, the file row the top, the scan row sits below it and the view fills the
            // rest.
            Controls.Add(m_pnlView);
            Controls.Add(l_pnlScan);
            Controls.Add(l_pnlFiles);
            Controls.Add(l_objStatus);
        }

        private static void Browse(TextBox p_txtPath, string p_strFilter)
        {
            // Cancelling leaves the text box as it was; the using block disposes the dialog either
            // way.
            using (OpenFileDialog l_objDialog = new OpenFileDialog { Filter = p_strFilter })
            {
                if (l_objDialog.ShowDialog() == DialogResult.OK)
                {
                    p_txtPath.Text = l_objDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Clears the previous scan and starts a new one in a new view.
        /// </summary>
        internal void btnScan_Click(object sender, EventArgs e)
        {
            try
            {
                // Also stops on an empty path, for which File.Exists is false.
                if (!File.Exists(m_txtEdbPath.Text))
                {
                    m_lblStatus.Text = "Select an EDB file.";
                    return;
                }
                // The engine is closed and every control in the view area, the old OutlookView
                // included, is disposed before the new view is built.
                EdbEngine.CloseEDBEngine();
                ShowView(null);
                // An empty STM box means the STM file beside the EDB file, e.g. D:\db\priv1.edb
                // gives D:\db\priv1.stm; whether that file exists is not checked here.
                string l_strStm = m_txtStmPath.Text != "" ? m_txtStmPath.Text : Path.ChangeExtension(m_txtEdbPath.Text, ".stm");
                // All three buttons stay off until a progress event reports the end of the scan.
                m_btnScan.Enabled = false;
                m_btnSavePdf.Enabled = false;
                m_btnExportToExchange.Enabled = false;
                m_prgScan.Value = 0;
                m_objOutlookView = new OutlookView(m_txtEdbPath.Text, l_strStm, m_rdoPublicStore.Checked, (int)m_numThreads.Value, m_chkAdvanceScan.Checked);
                m_objOutlookView.UpdateFrmProgressEvent += new OutlookView.UpdateFrmProgress(OutlookView_UpdateFrmProgress);
                m_objOutlookView.PopulateFolderItemsEvent += new OutlookView.PopulateFolderItems(OutlookView_PopulateFolderItems);
                m_objOutlookView.Dock = DockStyle.Fill;
                ShowView(m_objOutlookView);
            }
            catch (Exception ex)
            {
                // Only Scan comes back on, so the user can retry; the export buttons stay
                // disabled.
                OutlookView.m_objLogFile.Error(ex.Message);
                OutlookView.m_objLogFile.Error(ex.StackTrace);
                m_btnScan.Enabled = true;
            }
        }

        /// <summary>
        /// Shows a control in the view area in place of the one there, disposing a previous scan's
        /// view.
        /// </summary>
        internal void ShowView(Control p_objView)
        {
            // When another view replaces it, the current OutlookView is kept so that Back or a
            // finished export can show it again; every other control is disposed. A null argument
            // disposes everything, the OutlookView included.
            foreach (Control l_objOld in m_pnlView.Controls)
            {
                if (l_objOld != m_objOutlookView || p_objView == null)
                    l_objOld.Dispose();
            }
            m_pnlView.Controls.Clear();
            if (p_objView != null)
                m_pnlView.Controls.Add(p_objView);
        }

        private void OutlookView_UpdateFrmProgress(string p_strMessage, int p_intPercentage, bool p_bScanFailed)
        {
            // Scan threads may raise this; BeginInvoke queues the same call on the UI thread and
            // returns without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new OutlookView.UpdateFrmProgress(OutlookView_UpdateFrmProgress), p_strMessage, p_intPercentage, p_bScanFailed);
                return;
            }
            // A null message keeps the previous status text.
            if (p_strMessage != null)
                m_lblStatus.Text = p_strMessage;
            // The progress bar's range is 0 to 100 and it throws outside it, so e.g. -5 shows as 0
            // and 130 as 100.
            m_prgScan.Value = Math.Max(0, Math.Min(100, p_intPercentage));
            // A failed scan re-enables only Scan; a completed one re-enables all three buttons.
            if (p_bScanFailed || (p_intPercentage == 100 && p_strMessage == SCAN_COMPLETED))
            {
                m_btnScan.Enabled = true;
                m_btnSavePdf.Enabled = m_btnExportToExchange.Enabled = !p_bScanFailed;
            }
        }

        private void btnSavePdf_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog l_objDialog = new FolderBrowserDialog())
            {
                if (l_objDialog.ShowDialog() == DialogResult.OK)
                {
                    SaveMailsAsPdf(l_objDialog.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Saves the mails of the ticked folders as PDF files into p_strFolder and tells how many
        /// were saved and how many failed.
        /// </summary>
        internal void SaveMailsAsPdf(string p_strFolder)
        {
            int l_intSaved = 0, l_intFailed = 0;
            ConvertToPDF l_objConvert = new ConvertToPDF();
            EDBPDFMapper l_objMapper = new EDBPDFMapper();
            // m_hshMailboxFolders maps a mailbox name to an ArrayList of its ticked folder ids.
            foreach (DictionaryEntry l_objTicked in m_objOutlookView.m_hshMailboxFolders)
            {
                foreach (string l_strFolderId in (ArrayList)l_objTicked.Value)
                {
                    EdbFolder l_objFolder = EdbEngineExporter.FindFolder((string)l_objTicked.Key, l_strFolderId);
                    // Folders not found, those of a non-mail class and those whose item table is
                    // null are skipped without being counted.
                    DataTable l_dtabItems = l_objFolder == null || s_arrItemClasses.Contains(l_objFolder.strContainerClass) ? null : l_objFolder.GetFolderItems();
                    if (l_dtabItems == null)
                        continue;
                    foreach (DataRow l_objRow in l_dtabItems.Rows)
                    {
                        string l_strId = l_objRow["Id"].ToString();
                        // The file name is the item id, an underscore and the subject: id 17 and
                        // subject "Plan" give 17_Plan before the mapper removes invalid characters
                        // and .pdf is appended.
                        string l_strPath = Path.Combine(p_strFolder, l_objMapper.RemoveInvalidCharsFromFileName(l_strId + "_" + l_objRow["Subject"]) + ".pdf");
                        EdbMessage l_objMessage;
                        Mail l_objMail = new Mail();
                        // The mapper runs only when the message could be fetched; a false from
                        // either step counts the item as failed.
                        if (l_objFolder.GetMessageAsObject(l_strId, false, out l_objMessage) && EDBPDFMapper.EdbMailToPDFMail(ref l_objMessage, ref l_objMail, l_strPath, l_objConvert))
                            l_intSaved++;
                        else
                            l_intFailed++;
                    }
                }
            }
            // The whole save runs on the UI thread, so the counts appear once every ticked folder
            // has been walked.
            m_lblStatus.Text = "Saved as PDF: " + l_intSaved + ", failed: " + l_intFailed;
        }

        /// <summary>
        /// Container classes of the folders that hold no mails.
        /// </summary>
        private static readonly string[] s_arrItemClasses = { "IPF.Contact", "IPF.Appointment", "IPF.Task", "IPF.StickyNote", "IPF.Journal" };

        /// <summary>
        /// Shows the export view, with one row per mailbox ticked in the tree, in place of the tree.
        /// </summary>
        internal void btnExportToExchange_Click(object sender, EventArgs e)
        {
            // The export view gets the same ticked-folder table and the current OutlookView, and
            // its events carry a view that the handlers below show again.
            ExportToExchange l_objExport = new ExportToExchange(m_objOutlookView.m_hshMailboxFolders);
            l_objExport.m_objOutLookView = m_objOutlookView;
            l_objExport.InitializeView();
            l_objExport.ExportMailboxesClicked += new ExportToExchange.ExportMailboxesEventHandler(ExportToExchange_ExportMailboxesClicked);
            l_objExport.ExportMailboxesToExchangeBack += new ExportToExchange.ExportMailboxesToExchangeBackEventHandler(ExportToExchange_Back);
            l_objExport.Dock = DockStyle.Fill;
            ShowView(l_objExport);
        }

        /// <summary>
        /// Exports the recovered mailboxes into the validated accounts, showing the counts, then
        /// shows the tree again.
        /// </summary>
        private void ExportToExchange_ExportMailboxesClicked(object sender, ExportClickedEventArgs e)
        {
            // The export runs synchronously on the UI thread, so the count handler must repaint
            // the form itself; no messages are processed until ExportMailboxes returns.
            EdbEngineExporter l_objExporter = new EdbEngineExporter();
            l_objExporter.UpdateCount += new EdbEngineExporter.UpdateCountHandler(Exporter_UpdateCount);
            l_objExporter.ExportMailboxes(e.m_hshMailboxes, e.m_arlMailboxesServer);
            // Once every mailbox is done, the view carried by the event replaces the export view.
            ShowView(e.m_objOutLookViewInstance);
        }

        private void ExportToExchange_Back(object sender, ExportClickedEventArgs e)
        {
            ShowView(e.m_objOutLookViewInstance);
        }

        private void Exporter_UpdateCount(object sender, UpdateCountEventArgs e)
        {
            int[] l_arrCounts = e.m_iCountArray;
            // Gives e.g. "Ann exporting: 3 mails, 0 contacts, 1 appointments, 0 tasks, 0 notes, 0
            // journal entries"; the last update of a mailbox says "exported" instead.
            m_lblStatus.Text = e.MailBox + (e.m_bIsLastUpdate ? " exported: " : " exporting: ") + l_arrCounts[EdbEngineExporter.MAILS] + " mails, "
                + l_arrCounts[EdbEngineExporter.CONTACTS] + " contacts, " + l_arrCounts[EdbEngineExporter.APPOINTMENTS] + " appointments, "
                + l_arrCounts[EdbEngineExporter.TASKS] + " tasks, " + l_arrCounts[EdbEngineExporter.NOTES] + " notes, "
                + l_arrCounts[EdbEngineExporter.JOURNALS] + " journal entries";
            // Refresh repaints at once, since the busy UI thread would not otherwise repaint the
            // status during the export.
            Refresh();
        }

        private void OutlookView_PopulateFolderItems(string p_strStatus)
        {
            m_lblStatus.Text = p_strStatus;
        }
    }
}
