/*
 * Lets the user pair each recovered mailbox with a directory account name, checks every typed name
 * against Active Directory, and raises an event carrying the pairing when Export is pressed.
 * InitializeView fills one row per hashtable key with a placeholder. Each edit runs a directory
 * lookup on a worker thread, marks the row underlined or struck out, and records or clears the
 * row's name in m_arlListMailboxesServer at the row's index. btnExport_Click checks that every row
 * has text and a validated name before raising ExportMailboxesClicked. m_hshMailboxes must be
 * assigned before InitializeView or Export is used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using PrinoVex.Recovery.EDB.Controls;
using System.Collections;
using System.Threading;


namespace PrinoVex.Recovery.EDB
{
    /// <summary>
    /// This class is used to provide the functionality for exporting mailboxes to exchange database
    /// </summary>
    public partial class ExportToExchange : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Raised only after both checks in btnExport_Click pass; its handler gets the mailbox
        /// hashtable and the validated names in row order.
        /// </summary>
        public event ExportMailboxesEventHandler ExportMailboxesClicked;
        /// <summary>
        /// Raised by the Back button, which the designer creates hidden; its arguments carry only
        /// the view instance, not the mailbox data.
        /// </summary>
        public event ExportMailboxesToExchangeBackEventHandler ExportMailboxesToExchangeBack;

        /// <summary>
        /// Keys are the recovered mailbox names shown in the first column; the values are not read
        /// here.
        /// </summary>
        public Hashtable m_hshMailboxes;
        public PrinoVex.Recovery.EDB.Controls.OutlookView m_objOutLookView;
        /// <summary>
        /// Written by getUserEntry on the worker thread and true only when the lookup threw; it is
        /// read after the thread is joined.
        /// </summary>
        private bool m_isUserDirectoryEntryNotFound;
        /// <summary>
        /// The entry found by the latest lookup, or null when nothing matched.
        /// </summary>
        private System.DirectoryServices.DirectoryEntry m_result;
        /// <summary>
        /// Validated names indexed by grid row; a null slot marks a row with no currently valid
        /// name.
        /// </summary>
        private System.Collections.ArrayList m_arlListMailboxesServer;

        public delegate void ExportMailboxesEventHandler(object sender, ExportClickedEventArgs cee);
        public delegate void ExportMailboxesToExchangeBackEventHandler(object sender, ExportClickedEventArgs cee);

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public ExportToExchange()
        {
            InitializeComponent();
            hashcodes.Util.Attvalidate();
            // Starts empty, so Export is refused until every row has been edited and passed the
            // check: with three mailboxes the count 0 differs from 3.
            m_arlListMailboxesServer = new ArrayList();
        }

       

        /// <summary>
        /// Parameterised constructor to initialize the hashtable
        /// </summary>
        /// <param name="p_hshSelectedMailboxes"></param>
        public ExportToExchange(Hashtable p_hshSelectedMailboxes)
        {
            InitializeComponent();
            hashcodes.Util.Attvalidate();
            // The caller's hashtable reference is stored and later handed to the export handler as
            // is.
            m_hshMailboxes = p_hshSelectedMailboxes;
            m_arlListMailboxesServer = new ArrayList();
        }

       

        /// <summary>
        /// This method intializes the datgrideview to display the selected mailboxes
        /// </summary>
        public void InitializeView()
        {
            // Keys are copied into a list so rows can be filled by position; the row order follows
            // the hashtable's enumeration order, which btnExport_Click relies on when it walks
            // rows 0 to Count-1.
            ArrayList l_arlMailboxes = new ArrayList();

            foreach (string l_strMailboxes in m_hshMailboxes.Keys)
            {
                l_arlMailboxes.Add(l_strMailboxes);
            }

            for (int iCount = 0; iCount < l_arlMailboxes.Count; iCount++)
            {
                try
                {
                    // The grid has no blank new-row (AllowUserToAddRows is false), so on an empty
                    // grid the added row sits at index iCount.
                    dgViewForPSTColl.Rows.Add();
                    dgViewForPSTColl.Rows[iCount].Cells[0].Value = l_arlMailboxes[iCount].ToString();
                    // The placeholder starts with "<<", which btnExport_Click treats as not filled
                    // in.
                    dgViewForPSTColl.Rows[iCount].Cells[1].Value = "<<Enter exchange mailbox name>>";
                }
                catch (Exception ex) { }
            }
        }

      

        /// <summary>
        /// Export button's click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExport_Click(object sender, EventArgs e)
        {
            bool l_blRowNameMissing = false;
            // Stops at the first row whose name is null, empty or starts with "<<"; for rows
            // "alice" and the placeholder, row 1 sets the flag.
            for (int iCount = 0; iCount < m_hshMailboxes.Count; iCount++)
            {
                try
                {
                    if (colMailBoxToExport.DataGridView.Rows[iCount].Cells[1].Value != null)
                    {
                        // True only when the text is non-empty and does not start with "<<", so
                        // the row is accepted.
                        if (!(colMailBoxToExport.DataGridView.Rows[iCount].Cells[1].Value.ToString().Equals("").Equals(true) ||
                             colMailBoxToExport.DataGridView.Rows[iCount].Cells[1].Value.ToString().StartsWith("<<")) == true)
                        {
                            continue;
                        }
                        else
                        {
                            l_blRowNameMissing = true;
                            break;
                        }
                    }
                    else
                    {
                        l_blRowNameMissing = true;
                        break;
                    }
                    
                    
                }
                catch (Exception l_Exception)
                {
                    
                }
            }
            if (l_blRowNameMissing == true)
            {
                PrinoVex.Gadgets.Util.ShowAlert(Message.PRODUCT_NAME, Message.VALIDATE_MESSAGE_EXPORTEXCHANGE);
                return;
            }
            // Every row needs a text, and every row must hold a directory-checked name, or export
            // is refused.
            if (m_hshMailboxes.Count != m_arlListMailboxesServer.Count || m_arlListMailboxesServer.Contains(null))
            {
                // Reached when some row was never validated or lost its name on a failed re-edit:
                // three mailboxes with names [a, null, c] give a matching count but a null entry.
                PrinoVex.Gadgets.Util.ShowAlert(Message.PRODUCT_NAME, Message.EXPORT_EXCH_VALIDATE);
                return;
            }

            // With no subscriber nothing happens after validation passes.
            if (ExportMailboxesClicked != null)
            {
                ExportClickedEventArgs lExportClickedEventArgs = new ExportClickedEventArgs();
                lExportClickedEventArgs.m_boolExportClicked = true;
                lExportClickedEventArgs.m_objOutLookViewInstance = m_objOutLookView;
                // The server names are in row order, and the rows are in the hashtable's key
                // order, so each recovered mailbox goes with the name typed in its row.
                lExportClickedEventArgs.m_hshMailboxes = this.m_hshMailboxes;
                lExportClickedEventArgs.m_arlMailboxesServer = this.m_arlListMailboxesServer;
                // The sender is a fresh object, not this control.
                ExportMailboxesClicked(new object(), lExportClickedEventArgs);
            }
        }

        /// <summary>
        /// Cancel button event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            if (ExportMailboxesToExchangeBack != null)
            {
                ExportClickedEventArgs lExportClickedEventArgs = new ExportClickedEventArgs();
                lExportClickedEventArgs.m_boolExportClicked = true;
                lExportClickedEventArgs.m_objOutLookViewInstance = m_objOutLookView;
                ExportMailboxesToExchangeBack(new object(), lExportClickedEventArgs);
            }
        }

        /// <summary>
        /// This event is used to verify the exchange mailbox is valid or not
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgViewForPSTColl_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Set only when the directory account matches the typed name and has a home server.
            bool isUserFound = false;
            // Cleared so an entry from an earlier edit cannot be taken as this lookup's result.
            m_result = null;

            try
            {
                // The current cell is the one just edited; only the second column is editable,
                // since the first is read-only.
                if (dgViewForPSTColl.CurrentCell.Value == null)
                {
                    return;
                }

                // Returning here leaves the row's style and stored name unchanged.
                if (((dgViewForPSTColl.CurrentCell.Value.ToString() == "") || (dgViewForPSTColl.CurrentCell.Value.ToString() == "<Enter Mailbox Name>")))
                {
                    return;
                }


                // Lets pending UI messages run before the UI thread blocks on the lookup.
                Application.DoEvents();


                  if (!String.IsNullOrEmpty(dgViewForPSTColl.CurrentCell.Value.ToString()))
                {
                    // The lookup runs on its own thread and Join blocks until it ends, so m_result
                    // and the flag are set before they are read below.
                    Thread l_objThread = new Thread(new ParameterizedThreadStart(getUserEntry));
                    l_objThread.Start(dgViewForPSTColl.CurrentCell.Value.ToString());
                    l_objThread.Join();
                }




                // The lookup threw; the user is alerted and the row keeps its previous style and
                // stored name.
                if (m_isUserDirectoryEntryNotFound)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Message.PRODUCT_NAME, Message.MAILBOX_VALIDATE);
                    return;
                }
                if (m_result != null)
                {
                    string l_strUserName = null;
                    string l_strServerName = null;
                    string l_strUserInputName = dgViewForPSTColl.CurrentCell.Value.ToString();
                    // Either attribute may be absent from the entry, leaving the matching local
                    // null.
                    if (m_result.Properties["sAMAccountName"].Value != null)
                    {
                        l_strUserName = m_result.Properties["sAMAccountName"].Value.ToString();
                    }
                    if (m_result.Properties["msexchhomeservername"].Value != null)
                    {
                        l_strServerName = m_result.Properties["msexchhomeservername"].Value.ToString();
                    }

                    // Comparison ignores case through ToUpper, so typing "ALICE" matches the
                    // account "alice".
                    if (!String.IsNullOrEmpty(l_strUserName) && l_strUserInputName.ToUpper() == l_strUserName.ToUpper())
                    {
                        if (!String.IsNullOrEmpty(l_strServerName))
                        {
                            isUserFound = true;
                        }
                        else
                        {
                            // The account exists but has no home server; the row then falls
                            // through to strikeout.
                            PrinoVex.Gadgets.Util.ShowAlert(Message.PRODUCT_NAME, "User " + l_strUserName + " does not have mailbox.");
                        }

                    }
                }

                if (isUserFound)
                {
                    DataGridViewCellStyle cellStyleUnderline = new DataGridViewCellStyle();
                    cellStyleUnderline.Font = new Font(dgViewForPSTColl.Font, FontStyle.Underline);
                    // Underline marks a row whose name passed the check.
                    dgViewForPSTColl.Rows[dgViewForPSTColl.CurrentCell.RowIndex].DefaultCellStyle = cellStyleUnderline;
                    // Each row keeps its last valid name at its own index, so a row edited twice
                    // holds one name and the names stay in row order.
                    while (m_arlListMailboxesServer.Count <= dgViewForPSTColl.CurrentCell.RowIndex)
                        m_arlListMailboxesServer.Add(null);
                    m_arlListMailboxesServer[dgViewForPSTColl.CurrentCell.RowIndex] = dgViewForPSTColl.CurrentCell.Value.ToString();
                }
                else
                {
                    DataGridViewCellStyle cellStyleStrikeout = new DataGridViewCellStyle();
                    cellStyleStrikeout.Font = new Font(dgViewForPSTColl.Font, FontStyle.Strikeout);
                    // Strikeout covers no match, a differing account name, or a missing home
                    // server.
                    dgViewForPSTColl.Rows[dgViewForPSTColl.CurrentCell.RowIndex].DefaultCellStyle = cellStyleStrikeout;
                    // A row whose new name failed the check no longer holds its earlier name.
                    if (dgViewForPSTColl.CurrentCell.RowIndex < m_arlListMailboxesServer.Count)
                        m_arlListMailboxesServer[dgViewForPSTColl.CurrentCell.RowIndex] = null;
                }


            }
            catch (Exception l_Exception)
            {
                // Any other exception is only logged; the row's style and stored name stay as they
                // were.
                OutlookView.m_objLogFile.Error("ImportToMailBoxUsrCntrl class dgViewForPSTColl_CellEndEdit() : "
                               + l_Exception.Message);
                OutlookView.m_objLogFile.Error("Stack Strace ::" + l_Exception.StackTrace);
            }


        }

       /// <summary>
       /// Runs on the worker thread started by dgViewForPSTColl_CellEndEdit and writes only
       /// m_isUserDirectoryEntryNotFound and m_result.
       /// </summary>
       private void getUserEntry(object uName)
        {
            try
            {
                string userName = (string)uName;
                m_isUserDirectoryEntryNotFound = false;
                System.DirectoryServices.DirectoryEntry root = null;
                // rootDSE supplies defaultNamingContext, which names the domain to search; if it
                // is absent, root stays null.
                System.DirectoryServices.DirectoryEntry Adentry = new System.DirectoryServices.DirectoryEntry("LDAP://rootDSE");
                if (Adentry.Properties["defaultNamingContext"].Value != null)
                {
                    root = new System.DirectoryServices.DirectoryEntry("LDAP://" + (string)Adentry.Properties["defaultNamingContext"].Value);
                }
                System.DirectoryServices.DirectorySearcher searcher = new System.DirectoryServices.DirectorySearcher(root);
                // The typed name is escaped first, so characters such as * or ( match literally
                // instead of acting as filter syntax.
                searcher.Filter = "(&(objectClass=USER)(sAMAccountName=" + EscapeLdapFilterValue(userName) + "))";

                if (searcher != null)
                {
                    // FindOne gives the first match or null; with no match m_result stays null and
                    // the flag false, so the caller strikes the row out.
                    System.DirectoryServices.SearchResult searchResult = searcher.FindOne();
                    if (searchResult != null)
                    {
                        m_result = searchResult.GetDirectoryEntry();
                    }
                }

            }
            catch (System.Runtime.InteropServices.COMException l_ComException)
            {
                OutlookView.m_objLogFile.Error("ImportToMailBoxUsrCntrl class getUserEntry() : "
                               + l_ComException.Message);
                OutlookView.m_objLogFile.Error("Stack Strace ::" + l_ComException.StackTrace);
                // A failed bind or search reports as COMException; setting the flag makes the
                // caller show the validation alert.
                m_isUserDirectoryEntryNotFound = true;
            }

            catch (Exception l_Exception)
            {
                OutlookView.m_objLogFile.Error("ImportToMailBoxUsrCntrl class getUserEntry() :" +
                                               "Search AD if user exist" + l_Exception.Message);
                OutlookView.m_objLogFile.Error("Stack Strace ::" + l_Exception.StackTrace);
                m_isUserDirectoryEntryNotFound = true;
            }
        }

        /// <summary>
        /// Escapes the characters that have a special meaning in an LDAP search filter
        /// </summary>
        /// <param name="p_strValue"></param>
        /// <returns></returns>
        private static string EscapeLdapFilterValue(string p_strValue)
        {
            // A null value is passed through unchanged.
            if (p_strValue == null)
            {
                return null;
            }

            StringBuilder l_sbEscaped = new StringBuilder();
            // Each special character becomes a backslash plus its two-digit hex code, the escape
            // form of LDAP search filters; for example a*b becomes a\2ab.
            foreach (char l_chValue in p_strValue)
            {
                switch (l_chValue)
                {
                    case '\\': l_sbEscaped.Append("\\5c"); break;
                    case '*': l_sbEscaped.Append("\\2a"); break;
                    case '(': l_sbEscaped.Append("\\28"); break;
                    case ')': l_sbEscaped.Append("\\29"); break;
                    case '\0': l_sbEscaped.Append("\\00"); break;
                    default: l_sbEscaped.Append(l_chValue); break;
                }
            }
            return l_sbEscaped.ToString();
        }
    }
}
