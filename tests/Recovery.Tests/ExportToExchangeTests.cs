/*
 * Drives the ExportToExchange view through its grid and export button the way a user would. Alerts
 * runs an action while a timer closes every alert form and collects its text. Type commits text
 * into a row's account cell so the view checks the account, and View hosts a view built from a
 * table of mailbox names. The tests cover how a typed account is marked, the two validation
 * messages that stop an export, and which account each row is paired with. They also cover the
 * files an export leaves in the store folder under the temp path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrinoVex.Recovery.EDB;
using PrinoVex.Recovery.EDB.Presentation;
using PrinoVex.Recovery.Tests.Helpers;
using Xunit;

namespace PrinoVex.Recovery.Tests
{
    /// <summary>
    /// The export view driven as a user would: accounts typed and checked in the directory
    /// stand-in, then the export into the Exchange stand-in.
    /// </summary>
    public class ExportToExchangeTests : EngineTestBase
    {
        /// <summary>
        /// Runs an action, closing every alert it shows; returns the alerts' texts.
        /// </summary>
        private static List<string> Alerts(Action p_objAction)
        {
            List<string> l_lstTexts = new List<string>();
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped, which a
            // modal alert does, so it can close the alert while the action is still blocked inside
            // it.
            Timer l_objTimer = new Timer { Interval = 50 };
            l_objTimer.Tick += (s, e) =>
            {
                foreach (Form l_objAlert in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    // An alert's text is taken from all of its private string fields joined with
                    // "|", so the assertions use Contains rather than equality.
                    l_lstTexts.Add(string.Join("|", l_objAlert.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                        .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(l_objAlert))));
                    l_objAlert.Close();
                }
            };
            l_objTimer.Start();
            try
            {
                p_objAction();
            }
            finally
            {
                // The timer is stopped in finally so that a failing action leaves no timer behind
                // to close later tests' forms.
                l_objTimer.Stop();
            }
            return l_lstTexts;
        }

        private static void Type(DataGridView p_objGrid, int p_intRow, string p_strText)
        {
            // Column 1 holds the account, and EndEdit commits the value, which is what makes the
            // view check it.
            p_objGrid.CurrentCell = p_objGrid.Rows[p_intRow].Cells[1];
            p_objGrid.BeginEdit(true);
            p_objGrid.EditingControl.Text = p_strText;
            p_objGrid.EndEdit();
        }

        private static ExportToExchange View(Form p_objHost, params string[] p_arrMailboxes)
        {
            // Each mailbox name maps to an empty item list, because only the names matter to these
            // tests.
            Hashtable l_hshMailboxes = new Hashtable();
            foreach (string l_strMailbox in p_arrMailboxes)
                l_hshMailboxes[l_strMailbox] = new ArrayList();
            ExportToExchange l_objView = new ExportToExchange(l_hshMailboxes) { Dock = DockStyle.Fill };
            l_objView.InitializeView();
            p_objHost.Controls.Add(l_objView);
            // The host is shown so the controls exist before the tests type into them.
            p_objHost.Show();
            return l_objView;
        }

        [Fact]
        public void TypedAccounts_AreCheckedInTheDirectory()
        {
            using (Form l_objHost = new Form())
            {
                DataGridView l_objGrid = MainWindowTests.Find<DataGridView>(View(l_objHost, "A"));
                Assert.Empty(Alerts(() => Type(l_objGrid, 0, "jdoe")));
                // An accepted account underlines the row. An account without a mailbox raises an
                // alert and strikes the row out, and an unknown account strikes it out too.
                Assert.True(l_objGrid.Rows[0].DefaultCellStyle.Font.Underline);
                List<string> l_lstAlerts = Alerts(() => Type(l_objGrid, 0, "nomail"));
                Assert.Contains("User nomail does not have mailbox.", l_lstAlerts.Single());
                Assert.True(l_objGrid.Rows[0].DefaultCellStyle.Font.Strikeout);
                Type(l_objGrid, 0, "unknown");
                Assert.True(l_objGrid.Rows[0].DefaultCellStyle.Font.Strikeout);
            }
        }

        [Fact]
        public void Export_WithAPlaceholderRow_ShowsTheValidationMessage()
        {
            using (Form l_objHost = new Form())
            {
                ExportToExchange l_objView = View(l_objHost, "A", "B");
                Type(MainWindowTests.Find<DataGridView>(l_objView), 0, "jdoe");
                bool l_blExported = false;
                l_objView.ExportMailboxesClicked += (s, e) => l_blExported = true;
                // Mailbox B's row is left unfilled, so the export stops at the validation message
                // and ExportMailboxesClicked is never raised.
                Assert.Contains(PrinoVex.Recovery.EDB.Message.VALIDATE_MESSAGE_EXPORTEXCHANGE, Alerts(() => l_objView.btnExport.PerformClick()).Single());
                Assert.False(l_blExported);
            }
        }

        [Fact]
        public void Export_PairsEachRowWithItsLastCheckedAccount()
        {
            using (Form l_objHost = new Form())
            {
                ExportToExchange l_objView = View(l_objHost, "A", "B");
                DataGridView l_objGrid = MainWindowTests.Find<DataGridView>(l_objView);
                ArrayList l_arlAccounts = null;
                l_objView.ExportMailboxesClicked += (s, e) => l_arlAccounts = e.m_arlMailboxesServer;
                Type(l_objGrid, 1, "jdoe");
                // Row 0 is typed twice and only its last account counts; the list comes back in
                // row order.
                Type(l_objGrid, 0, "jdoe");
                Type(l_objGrid, 0, "asmith");
                Assert.Empty(Alerts(() => l_objView.btnExport.PerformClick()));
                Assert.Equal(new[] { "asmith", "jdoe" }, l_arlAccounts.Cast<string>());
                l_arlAccounts = null;
                // A row that fails the check blocks the export with a different message, and no
                // event is raised.
                Alerts(() => Type(l_objGrid, 0, "nomail"));
                Assert.Contains(PrinoVex.Recovery.EDB.Message.EXPORT_EXCH_VALIDATE, Alerts(() => l_objView.btnExport.PerformClick()).Single());
                Assert.Null(l_arlAccounts);
            }
        }

        [Fact]
        public void Export_WritesTheTickedFoldersIntoTheStore()
        {
            string l_strStore = Path.Combine(Path.GetTempPath(), "ExchangeStore", "asmith");
            // The store folder is cleared first so the file counts below see only this run's
            // export.
            if (Directory.Exists(l_strStore))
                Directory.Delete(l_strStore, true);
            using (Frmain l_objForm = MainWindowTests.Scan(SyntheticEdb.Create(8192)))
            {
                l_objForm.m_btnExportToExchange.PerformClick();
                ExportToExchange l_objView = MainWindowTests.Find<ExportToExchange>(l_objForm);
                Type(MainWindowTests.Find<DataGridView>(l_objView), 0, "asmith");
                l_objView.btnExport.PerformClick();
                // The status line counts what was written, and the panel shows m_objOutlookView
                // again afterwards.
                Assert.Equal("Test User exported: 2 mails, 1 contacts, 1 appointments, 1 tasks, 1 notes, 1 journal entries", l_objForm.m_lblStatus.Text);
                Assert.Same(l_objForm.m_objOutlookView, l_objForm.m_pnlView.Controls[0]);
            }
            Assert.Equal(2, Directory.GetFiles(Path.Combine(l_strStore, "Inbox"), "*.eml").Length);
            Assert.Contains("Email1Address: erin@example.com", File.ReadAllText(Directory.GetFiles(Path.Combine(l_strStore, "Contacts")).Single()));
            Assert.Contains("PercentComplete: 50", File.ReadAllText(Directory.GetFiles(Path.Combine(l_strStore, "Tasks")).Single()));
            foreach (string l_strFolder in new[] { "Calendar", "Notes", "Journal" })
                Assert.Single(Directory.GetFiles(Path.Combine(l_strStore, l_strFolder)));
        }
    }
}
