/*
 * Drives the Frmain window end to end on synthetic EDB files. Scan opens a fresh form, fills in
 * the path and store kind, clicks Scan and pumps messages until the expected status appears with
 * the Scan button enabled again. The tests then pick tree nodes by their text, wait for the
 * MailBoxTab grid to fill, and check the preview, the folder bookkeeping or the error status.
 * Every wait goes through WaitFor, which keeps the form's message loop running on the test thread
 * and fails after 30 seconds.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrinoVex.Recovery.EDB.Controls;
using PrinoVex.Recovery.EDB.Presentation;
using PrinoVex.Recovery.Tests.Helpers;
using PrinoVex.UIFramework;
using Xunit;

namespace PrinoVex.Recovery.Tests
{
    /// <summary>
    /// The main window driven as a user would: pick a file, scan, browse and preview.
    /// </summary>
    public class MainWindowTests : EngineTestBase
    {
        /// <summary>
        /// Status text expected after a failed scan, both for a file that is not an EDB and for a
        /// locked report file.
        /// </summary>
        internal const string SCAN_FAILED = "An Error was encountered while scanning the edb file.";

        /// <summary>
        /// Pumps window messages until the condition holds (or fails after 30 s).
        /// </summary>
        internal static void WaitFor(Func<bool> p_objCondition)
        {
            Stopwatch l_objWatch = Stopwatch.StartNew();
            // The condition is tested before any pumping, so a state that already holds returns at
            // once; DoEvents runs the form's queued messages on this thread, which created the
            // form.
            while (!p_objCondition())
            {
                Assert.True(l_objWatch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Depth first: each child is tested before its own descendants, in Controls order, and the
        /// first match is returned; null when nothing below the root is a T.
        /// </summary>
        internal static T Find<T>(Control p_objRoot) where T : Control
        {
            foreach (Control l_objChild in p_objRoot.Controls)
            {
                T l_objFound = l_objChild as T ?? Find<T>(l_objChild);
                if (l_objFound != null)
                    return l_objFound;
            }
            return null;
        }

        internal static Frmain Scan(string p_strPath, bool p_blPublic = false, string p_strExpected = Frmain.SCAN_COMPLETED)
        {
            // Reset, from EngineTestBase, runs before each new form is built.
            Reset();
            Frmain l_objForm = new Frmain();
            l_objForm.Show();
            l_objForm.m_txtEdbPath.Text = p_strPath;
            l_objForm.m_rdoPublicStore.Checked = p_blPublic;
            l_objForm.m_btnScan.PerformClick();
            WaitFor(() => l_objForm.m_lblStatus.Text == p_strExpected && l_objForm.m_btnScan.Enabled);
            return l_objForm;
        }

        private static TreeNode Node(TreeView p_objTree, params string[] p_arrPath)
        {
            // Paths start below the first root node, which the first test expects to be named
            // after the machine; each name must match exactly one child or Single throws, and an
            // empty path returns null.
            TreeNodeCollection l_objNodes = p_objTree.Nodes[0].Nodes;
            TreeNode l_objNode = null;
            foreach (string l_strName in p_arrPath)
            {
                l_objNode = l_objNodes.Cast<TreeNode>().Single(n => n.Text == l_strName);
                l_objNodes = l_objNode.Nodes;
            }
            return l_objNode;
        }

        /// <summary>
        /// Selects a folder of the test mailbox and waits for its tab to list that many rows.
        /// </summary>
        private static MailBoxTab ShowFolder(Frmain p_objForm, string p_strFolder, int p_intRows)
        {
            TreeView l_objTree = p_objForm.m_objOutlookView.folderTree;
            l_objTree.SelectedNode = Node(l_objTree, "Test User", p_strFolder);
            MailBoxTab l_objTab = null;
            // The assignment inside the condition keeps the last tab found for the return, and the
            // wait ends only when its grid shows exactly p_intRows rows.
            WaitFor(() => (l_objTab = Find<MailBoxTab>(p_objForm)) != null && l_objTab.ItemGrid.Rows.Count == p_intRows);
            return l_objTab;
        }

        private static DataGridViewRow RowOf(MailBoxTab p_objTab, string p_strId)
        {
            // Each grid row is bound to a DataRowView whose Id column holds the item id as a
            // string like SyntheticEdb.MailId; Single throws unless exactly one row matches.
            return p_objTab.ItemGrid.Rows.Cast<DataGridViewRow>().Single(r => (string)((DataRowView)r.DataBoundItem)["Id"] == p_strId);
        }

        [Fact]
        public void Scan_BuildsTheTree_AndInboxPreviewsTheMail()
        {
            using (Frmain l_objForm = Scan(SyntheticEdb.Create(8192)))
            {
                TreeView l_objTree = l_objForm.m_objOutlookView.folderTree;
                // The root is named after the machine, and the mailbox's folders are expected in
                // alphabetical order, not the order Create wrote them.
                Assert.Equal(Environment.MachineName, l_objTree.Nodes[0].Text);
                Assert.Equal(new[] { "Calendar", "Contacts", "Inbox", "Journal", "Notes", "Tasks" },
                    Node(l_objTree, "Test User").Nodes.Cast<TreeNode>().Select(n => n.Text));

                // Inbox holds two items: the mail with an attachment and the RTF-only mail.
                MailBoxTab l_objTab = ShowFolder(l_objForm, "Inbox", 2);
                // Making a cell current starts the preview; the wait then lasts until the full
                // 4050-character body is shown.
                l_objTab.ItemGrid.CurrentCell = RowOf(l_objTab, SyntheticEdb.MailId).Cells[0];
                MSGPreview l_objPreview = (MSGPreview)l_objTab.MessagePreview;
                WaitFor(() => l_objPreview.BodyText == SyntheticEdb.LongBody);
                Assert.Contains("Subject: Quarterly report", l_objPreview.HeaderText);
                Assert.Contains("bob@example.com", l_objPreview.HeaderText);
            }
        }

        /// <summary>
        /// Clicks a row's first cell as the mouse does: button down, then up.
        /// </summary>
        private static void Click(DataGridView p_objGrid, int p_intRow)
        {
            // GetCellDisplayRectangle returns an empty rectangle for a cell that is not displayed,
            // and the click then lands at point 0, 0.
            System.Drawing.Rectangle l_objCell = p_objGrid.GetCellDisplayRectangle(0, p_intRow, false);
            MouseEventArgs l_objArgs = new MouseEventArgs(MouseButtons.Left, 1, l_objCell.X + l_objCell.Width / 2, l_objCell.Y + l_objCell.Height / 2, 0);
            // The protected DataGridView handlers are called through reflection with the same
            // arguments, down then up, as a real left click at the cell's centre.
            foreach (string l_strMethod in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(DataGridView).GetMethod(l_strMethod, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(MouseEventArgs) }, null)
                    .Invoke(p_objGrid, new object[] { l_objArgs });
        }

        [Fact]
        public void ClickingTheCurrentRow_PreviewsIt_AndAnRtfMailShowsItsText()
        {
            using (Frmain l_objForm = Scan(SyntheticEdb.Create(8192)))
            {
                MailBoxTab l_objTab = ShowFolder(l_objForm, "Contacts", 1);
                // Row 0 is the only row of the Contacts folder; the assertion right after the
                // click expects the contact's e-mail in the header.
                Click(l_objTab.ItemGrid, 0);
                Assert.Contains("erin@example.com", ((MSGPreview)l_objTab.MessagePreview).HeaderText);

                l_objTab = ShowFolder(l_objForm, "Inbox", 2);
                Click(l_objTab.ItemGrid, RowOf(l_objTab, SyntheticEdb.RtfMailId).Index);
                // The compressed RTF built by LzfuLiterals must come back as its plain text once
                // surrounding whitespace is trimmed.
                Assert.Equal("Hello RTF", ((MSGPreview)l_objTab.MessagePreview).BodyText.Trim());
            }
        }

        [Fact]
        public void PublicStoreScan_BuildsThePublicFolderTree()
        {
            using (Frmain l_objForm = Scan(SyntheticEdb.Create(4096, true), true))
            {
                // A public store appears under a root named Public folder, with IPM_SUBTREE
                // between that root and Public Posts.
                Assert.NotNull(Node(l_objForm.m_objOutlookView.folderTree, "Public folder", "IPM_SUBTREE", "Public Posts"));
            }
        }

        [Fact]
        public void Scan_OfAFileThatIsNotAnEdb_ReportsTheError()
        {
            string l_strPath = SyntheticEdb.NewPath();
            // A file of 16384 zero bytes, which the scan must reject.
            System.IO.File.WriteAllBytes(l_strPath, new byte[16384]);
            using (Frmain l_objForm = Scan(l_strPath, false, SCAN_FAILED))
            {
                // The second pass repeats the scan with advanced scan on; clearing the status
                // first keeps the earlier failure text from satisfying the wait.
                l_objForm.m_chkAdvanceScan.Checked = true;
                l_objForm.m_lblStatus.Text = "";
                l_objForm.m_btnScan.PerformClick();
                WaitFor(() => l_objForm.m_lblStatus.Text == SCAN_FAILED && l_objForm.m_btnScan.Enabled);
            }
        }

        [Fact]
        public void Scan_WhileTheScanReportIsLocked_ReportsTheError()
        {
            string l_strReport = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "Advance_Scan_report.csv");
            // The report next to the executable is created if missing and held open with
            // FileShare.None for the whole scan, which must then fail and leave PDF saving
            // disabled.
            using (System.IO.File.Open(l_strReport, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None))
            using (Frmain l_objForm = Scan(SyntheticEdb.Create(4096), false, SCAN_FAILED))
            {
                Assert.False(l_objForm.m_btnSavePdf.Enabled);
            }
        }

        [Fact]
        public void SelectingTheRoot_KeepsTheShownFolder()
        {
            using (Frmain l_objForm = Scan(SyntheticEdb.Create(8192)))
            {
                MailBoxTab l_objTab = ShowFolder(l_objForm, "Inbox", 2);
                // Selecting the root must clear the status and leave the same MailBoxTab shown.
                l_objForm.m_objOutlookView.folderTree.SelectedNode = l_objForm.m_objOutlookView.folderTree.Nodes[0];
                WaitFor(() => l_objForm.m_lblStatus.Text == "");
                Assert.Same(l_objTab, Find<MailBoxTab>(l_objForm));
            }
        }

        [Fact]
        public void TickingAFolder_KeepsItsIdUnderTheMailbox()
        {
            using (Frmain l_objForm = Scan(SyntheticEdb.Create(4096)))
            {
                // m_hshMailboxFolders maps a mailbox name to an ArrayList of ticked folder ids;
                // unticking Inbox takes its id out and ticking it again puts it back.
                Hashtable l_hshFolders = l_objForm.m_objOutlookView.m_hshMailboxFolders;
                TreeNode l_objInbox = Node(l_objForm.m_objOutlookView.folderTree, "Test User", "Inbox");
                l_objInbox.Checked = false;
                Assert.DoesNotContain(SyntheticEdb.InboxId, ((ArrayList)l_hshFolders["Test User"]).Cast<string>());
                l_objInbox.Checked = true;
                Assert.Contains(SyntheticEdb.InboxId, ((ArrayList)l_hshFolders["Test User"]).Cast<string>());
            }
        }
    
        [Fact]
        public void EmptyFolder_ShowsTheColumnsOfItsFolderName()
        {
            string l_strPath = SyntheticEdb.Create(4096, false, w =>
            {
                // Pages of 4096 bytes use the Folders table. The fixed key 7F 00 00 00 99 follows
                // the counter key form but lies above any key Create's counter reaches for this
                // file. The folder id ends in 107, so its header table 1-107 stays empty.
                w.AddRow("Folders", EdbFileWriter.Hex("7F00000099"), SyntheticEdb.Row("Q6748", SyntheticEdb.Id("0100000000000107"), "Q6749", SyntheticEdb.Id(SyntheticEdb.TopId),
                    "Q6764", SyntheticEdb.Id(SyntheticEdb.MailboxId), "S3001", "Sent Items", "S3613", "IPF.Note"));
                w.AddTable("1-107", "FolderTemplate");
            });
            using (Frmain l_objForm = Scan(l_strPath))
            {
                TreeView l_objTree = l_objForm.m_objOutlookView.folderTree;
                l_objTree.SelectedNode = Node(l_objTree, "Test User", "Sent Items");
                MailBoxTab l_objTab = null;
                // With no rows to count, the wait is for the grid to get a data source; the
                // expected columns are those for a folder named Sent Items.
                WaitFor(() => (l_objTab = Find<MailBoxTab>(l_objForm)) != null && l_objTab.ItemGrid.DataSource != null);
                Assert.Equal(new[] { "Title", "From", "To", "Date" }, ((DataTable)l_objTab.ItemGrid.DataSource).Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            }
        }
    }
}
