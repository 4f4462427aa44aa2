/*
 * Shows a scanned mail database as a checkable folder tree beside a tab strip of item grids. The
 * parameterised constructor starts a background scan that creates the engine, initialises either
 * the public or the private store and appends a timing row to a CSV report. When the scan
 * completes, the UI thread builds the tree from the static mailbox or public-folder tables and
 * sends the final status through UpdateFrmProgressEvent. Selecting a node starts another worker,
 * which loads that folder's items into m_dtabFolderItems and a few shared string fields. Its
 * completion handler then shows them in one tab per mailbox name. Checking or unchecking nodes
 * keeps m_hshMailboxFolders, a map from mailbox name to checked folder IDs, in step with the tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using PrinoVex.Gadgets;
using PrinoVex.UIFramework;
using System.Windows.Forms;
using FarsiLibrary.Win;
using PrinoVex.Recovery.Edb;
using PrinoVex.Recovery.EDB.Presentation;
using System.ComponentModel;

namespace PrinoVex.Recovery.EDB.Controls
{
    public class OutlookView : UserControl
    {
        #region Variable Decalaration
        /// <summary>
        /// Owns the three image lists created with it, so Dispose releases them.
        /// </summary>
        private IContainer components;
        private Splitter mainSplitter;
        /// <summary>
        /// Started only by the parameterised constructor. Its DoWork loads the database, and its
        /// completion handler builds the tree and sends the final status.
        /// </summary>
        private BackgroundWorker scanEdbThread;
        /// <summary>
        /// Set on the UI thread when a selection starts a load and cleared by the load worker, so
        /// selections made while a load runs are ignored.
        /// </summary>
        private bool m_bPopulatingItems;
        /// <summary>
        /// Check boxes are on. AfterSelect loads the selected folder's items, and AfterCheck keeps
        /// m_hshMailboxFolders up to date.
        /// </summary>
        public TreeView folderTree;
        /// <summary>
        /// Outcome text written by the scan worker and sent at 100 percent by the completion
        /// handler; RecoveryStatusUpdateHandler compares its exact wording.
        /// </summary>
        private string m_strMessage;
        /// <summary>
        /// These four fields are written by populateData on the load worker and read by
        /// objPopulateThread_RunWorkerCompleted, so they always describe the latest selection that
        /// resolved to a folder.
        /// </summary>
        private string m_strMailboxID;
        private string m_strSelectedNodePath;
        private string m_strFolderName;
        private string m_strMailboxName;
        private ImageList ImageLIstForIcons;
        private Panel mailboxPanel;
        /// <summary>
        /// Holds one tab per mailbox name; IsDuplicateTab finds an existing tab by its title.
        /// </summary>
        private FATabStrip objFATStrip;
        private DataGridView ItemGrid;
        DataGridView dataGridView1;
        MSGPreview msgPreview1;
        DataGridView dataGridView2;
        MSGPreview msgPreview2;
        private ImageList mainImages;
        private FATabStripItem objFATabstrip = new FATabStripItem();
        /// <summary>
        /// Rows of the last folder loaded by populateData. When it is null, the grid is bound to a
        /// header-only table from GetDummyDataSource instead.
        /// </summary>
        private DataTable m_dtabFolderItems;
        /// <summary>
        /// Static, so it holds whichever instance's tree populateTree finished last.
        /// </summary>
        private static TreeView m_objCurrentInstance;
        /// <summary>
        /// Built by initDataTable with columns and no rows, one table per well-known folder name,
        /// and returned by GetDummyDataSource.
        /// </summary>
        DataTable m_CalendarFolder;
        DataTable m_ContactsFolder;
        DataTable m_DeletedItemsFolder;
        DataTable m_DraftsFolder;
        DataTable m_InboxFolder;
        DataTable m_JunkMailFolder;
        DataTable m_JournalsFolder;
        DataTable m_NotesFolder;
        DataTable m_OutboxFolder;
        DataTable m_SentItems;
        DataTable m_TasksFolder;
        private BackgroundWorker populateEmailThread;
        private ImageList imageList_Tree;
        /// <summary>
        /// Receives status text: "Populating items..." when a load starts, "name : count" after it,
        /// and an empty string when the selection has nothing to show.
        /// </summary>
        public event PopulateFolderItems PopulateFolderItemsEvent;
        /// <summary>
        /// Set by loadEDBFile; the engine's status event is forwarded through
        /// RecoveryStatusUpdateHandler.
        /// </summary>
        public PrinoVex.Recovery.Edb.EdbEngine objEdbEngine = null;
        public int ScanThreadCount;
        /// <summary>
        /// Maps a mailbox name to an ArrayList of checked folder IDs. folderTree_AfterCheck adds
        /// and removes IDs and drops a key once its list is empty.
        /// </summary>
        public Hashtable m_hshMailboxFolders;
        /// <summary>
        /// Chooses which store loadEDBFile initialises, how populateTree shapes the tree and where
        /// populateData looks folders up.
        /// </summary>
        public bool IsPublicStore;
        internal static log4net.ILog m_objLogFile = log4net.LogManager.GetLogger("EDB OutlookView");

        /// <summary>
        /// Receives message, percentage and a failed flag. RecoveryStatusUpdateHandler holds 100
        /// back as 99 except for the two final scan messages.
        /// </summary>
        public event UpdateFrmProgress UpdateFrmProgressEvent;

        public delegate void PopulateFolderItems(string status);

        public delegate void UpdateFrmProgress(string p_strMessage, int p_intPercentage, bool p_bScanFailed);

        /// <summary>
        /// Each value's position is an index into imageList_Tree, whose keys are set in the same
        /// order in InitializeComponent, for example INBOX = 9 maps to Inbox.ico and JUNK = 13 to
        /// junk-mail.ico. Reordering either list shows wrong icons.
        /// </summary>
        private enum TreeImageTag
        {
            FOLDER,
            CONTACT,
            CALENDAR,
            NOTE,
            MAILBOX,
            DELETED,
            ROOT,
            JOURNAL,
            DRAFTS,
            INBOX,
            SENT,
            TASK,
            OUTBOX,
            JUNK
        }
        #endregion

        #region Constructor /Destrucutor

        /// <summary>
        /// Dispose the object inside container object.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only the container-owned components are disposed here; the base call disposes child
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutlookView));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.mainSplitter = new System.Windows.Forms.Splitter();
            this.scanEdbThread = new System.ComponentModel.BackgroundWorker();
            this.folderTree = new System.Windows.Forms.TreeView();
            this.mainImages = new System.Windows.Forms.ImageList(this.components);
            this.ImageLIstForIcons = new System.Windows.Forms.ImageList(this.components);
            this.mailboxPanel = new System.Windows.Forms.Panel();
            this.objFATStrip = new FarsiLibrary.Win.FATabStrip();
            this.ItemGrid = new System.Windows.Forms.DataGridView();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.msgPreview1 = new PrinoVex.UIFramework.MSGPreview();
            this.dataGridView2 = new System.Windows.Forms.DataGridView();
            this.msgPreview2 = new PrinoVex.UIFramework.MSGPreview();
            this.populateEmailThread = new System.ComponentModel.BackgroundWorker();
            this.imageList_Tree = new System.Windows.Forms.ImageList(this.components);
            this.mailboxPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.objFATStrip)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
            this.SuspendLayout();
            // 
            // mainSplitter
            // 
            this.mainSplitter.BackColor = System.Drawing.Color.CornflowerBlue;
            this.mainSplitter.Location = new System.Drawing.Point(234, 0);
            this.mainSplitter.Name = "mainSplitter";
            this.mainSplitter.Size = new System.Drawing.Size(3, 430);
            this.mainSplitter.TabIndex = 1;
            this.mainSplitter.TabStop = false;
            // 
            // backgroundWorker1
            // 
            this.scanEdbThread.WorkerReportsProgress = true;
            this.scanEdbThread.WorkerSupportsCancellation = true;
            this.scanEdbThread.DoWork += new System.ComponentModel.DoWorkEventHandler(this.scanEdbThread_DoWork);
            this.scanEdbThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.scanEdbThread_RunWorkerCompleted);
            // 
            // folderTree
            // 
            this.folderTree.CheckBoxes = true;
            this.folderTree.Dock = System.Windows.Forms.DockStyle.Left;
            this.folderTree.Location = new System.Drawing.Point(0, 0);
            this.folderTree.Margin = new System.Windows.Forms.Padding(0);
            this.folderTree.Name = "folderTree";
            this.folderTree.Size = new System.Drawing.Size(234, 430);
            this.folderTree.TabIndex = 0;
            this.folderTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.folderTree_AfterSelect);
            this.folderTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.folderTree_AfterCheck);
            // 
            // mainImages
            // 
            this.mainImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mainImages.ImageStream")));
            this.mainImages.TransparentColor = System.Drawing.Color.Transparent;
            this.mainImages.Images.SetKeyName(0, "Contacts.ico");
            this.mainImages.Images.SetKeyName(1, "DeletedItems.ico");
            this.mainImages.Images.SetKeyName(2, "Email.ico");
            this.mainImages.Images.SetKeyName(3, "Notes.ico");
            this.mainImages.Images.SetKeyName(4, "search.jpg");
            this.mainImages.Images.SetKeyName(5, "SentItems.ico");
            this.mainImages.Images.SetKeyName(6, "Tasks.ico");
            this.mainImages.Images.SetKeyName(7, "Attachment.ico");
            this.mainImages.Images.SetKeyName(8, "Calendar.ico");
            this.mainImages.Images.SetKeyName(9, "Folders.ico");
            this.mainImages.Images.SetKeyName(10, "Groups.ico");
            this.mainImages.Images.SetKeyName(11, "icon2.ico");
            this.mainImages.Images.SetKeyName(12, "JunkEmail.ico");
            this.mainImages.Images.SetKeyName(13, "Outbox.ico");
            this.mainImages.Images.SetKeyName(14, "Outlook.ico");
            this.mainImages.Images.SetKeyName(15, "PersonalFolders.ico");
            this.mainImages.Images.SetKeyName(16, "vCard.ico");
            this.mainImages.Images.SetKeyName(17, "Inbox.ico");
            this.mainImages.Images.SetKeyName(18, "Journals.ico");
            this.mainImages.Images.SetKeyName(19, "drafts.gif");
            this.mainImages.Images.SetKeyName(20, "ExchangeServer.gif");
            // 
            // ImageLIstForIcons
            // 
            this.ImageLIstForIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageLIstForIcons.ImageStream")));
            this.ImageLIstForIcons.TransparentColor = System.Drawing.Color.LawnGreen;
            this.ImageLIstForIcons.Images.SetKeyName(0, "buy.gif");
            this.ImageLIstForIcons.Images.SetKeyName(1, "edb-recovery-header.gif");
            this.ImageLIstForIcons.Images.SetKeyName(2, "contact.ico");
            this.ImageLIstForIcons.Images.SetKeyName(3, "Outlook.ico");
            this.ImageLIstForIcons.Images.SetKeyName(4, "DELETE.ico");
            this.ImageLIstForIcons.Images.SetKeyName(5, "Email2.ico");
            this.ImageLIstForIcons.Images.SetKeyName(6, "AttachmentEmail.ico");
            this.ImageLIstForIcons.Images.SetKeyName(7, "buynow1.gif");
            this.ImageLIstForIcons.Images.SetKeyName(8, "contact.ico");
            this.ImageLIstForIcons.Images.SetKeyName(9, "DELETE.ico");
            this.ImageLIstForIcons.Images.SetKeyName(10, "Calendars.ico");
            this.ImageLIstForIcons.Images.SetKeyName(11, "Drafts.ico");
            this.ImageLIstForIcons.Images.SetKeyName(12, "Email.ico");
            this.ImageLIstForIcons.Images.SetKeyName(13, "Help.ico");
            this.ImageLIstForIcons.Images.SetKeyName(14, "home.ico");
            this.ImageLIstForIcons.Images.SetKeyName(15, "JunkEmail.ico");
            this.ImageLIstForIcons.Images.SetKeyName(16, "Inbox.ico");
            this.ImageLIstForIcons.Images.SetKeyName(17, "Journals.ico");
            this.ImageLIstForIcons.Images.SetKeyName(18, "Outlook.ico");
            this.ImageLIstForIcons.Images.SetKeyName(19, "Notes.ico");
            this.ImageLIstForIcons.Images.SetKeyName(20, "ExchangeServer.gif");
            this.ImageLIstForIcons.Images.SetKeyName(21, "folder.gif");
            this.ImageLIstForIcons.Images.SetKeyName(22, "mailbox.gif");
            this.ImageLIstForIcons.Images.SetKeyName(23, "contact.ico");
            // 
            // mailboxPanel
            // 
            this.mailboxPanel.Controls.Add(this.objFATStrip);
            this.mailboxPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mailboxPanel.Location = new System.Drawing.Point(237, 0);
            this.mailboxPanel.Name = "mailboxPanel";
            this.mailboxPanel.Size = new System.Drawing.Size(394, 430);
            this.mailboxPanel.TabIndex = 2;
            // 
            // objFATStrip
            // 
            this.objFATStrip.BackGroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.objFATStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objFATStrip.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.objFATStrip.Location = new System.Drawing.Point(0, 0);
            this.objFATStrip.Name = "objFATStrip";
            this.objFATStrip.Size = new System.Drawing.Size(394, 430);
            this.objFATStrip.TabIndex = 0;
            this.objFATStrip.Text = "faTabStrip1";
            // 
            // ItemGrid
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle7.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ItemGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle7;
            this.ItemGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle8.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle8.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle8.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle8.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.ItemGrid.DefaultCellStyle = dataGridViewCellStyle8;
            this.ItemGrid.Location = new System.Drawing.Point(0, 23);
            this.ItemGrid.Name = "ItemGrid";
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle9.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle9.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle9.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle9.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle9.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ItemGrid.RowHeadersDefaultCellStyle = dataGridViewCellStyle9;
            this.ItemGrid.Size = new System.Drawing.Size(432, 200);
            this.ItemGrid.TabIndex = 0;
            // 
            // dataGridView1
            // 
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle10.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle10.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle10.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle10.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle10.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle10;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.Location = new System.Drawing.Point(-3, 23);
            this.dataGridView1.Name = "dataGridView1";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.Size = new System.Drawing.Size(397, 114);
            this.dataGridView1.TabIndex = 0;
            // 
            // msgPreview1
            // 
            this.msgPreview1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.msgPreview1.Location = new System.Drawing.Point(3, 140);
            this.msgPreview1.Margin = new System.Windows.Forms.Padding(0);
            this.msgPreview1.Name = "msgPreview1";
            this.msgPreview1.Size = new System.Drawing.Size(391, 289);
            this.msgPreview1.TabIndex = 1;
            // 
            // dataGridView2
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView2.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView2.DefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridView2.Location = new System.Drawing.Point(-3, 23);
            this.dataGridView2.Name = "dataGridView2";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView2.RowHeadersDefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridView2.Size = new System.Drawing.Size(394, 150);
            this.dataGridView2.TabIndex = 0;
            // 
            // msgPreview2
            // 
            this.msgPreview2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.msgPreview2.Location = new System.Drawing.Point(-3, 176);
            this.msgPreview2.Margin = new System.Windows.Forms.Padding(0);
            this.msgPreview2.Name = "msgPreview2";
            this.msgPreview2.Size = new System.Drawing.Size(394, 253);
            this.msgPreview2.TabIndex = 1;
            // 
            // populateEmailThread
            // 
            this.populateEmailThread.WorkerReportsProgress = true;
            this.populateEmailThread.DoWork += new System.ComponentModel.DoWorkEventHandler(this.populateEmailThread_DoWork);
            // 
            // imageList_Tree
            // 
            this.imageList_Tree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_Tree.ImageStream")));
            this.imageList_Tree.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList_Tree.Images.SetKeyName(0, "folder.gif");
            this.imageList_Tree.Images.SetKeyName(1, "contact.ico");
            this.imageList_Tree.Images.SetKeyName(2, "cal.ico");
            this.imageList_Tree.Images.SetKeyName(3, "notes.ico");
            this.imageList_Tree.Images.SetKeyName(4, "support.ico");
            this.imageList_Tree.Images.SetKeyName(5, "trash.ico");
            this.imageList_Tree.Images.SetKeyName(6, "store.ico");
            this.imageList_Tree.Images.SetKeyName(7, "journal.ico");
            this.imageList_Tree.Images.SetKeyName(8, "draft.ico");
            this.imageList_Tree.Images.SetKeyName(9, "Inbox.ico");
            this.imageList_Tree.Images.SetKeyName(10, "SentItems.ico");
            this.imageList_Tree.Images.SetKeyName(11, "Tasks.ico");
            this.imageList_Tree.Images.SetKeyName(12, "Outbox.ico");
            this.imageList_Tree.Images.SetKeyName(13, "junk-mail.ico");
            // 
            // OutlookView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mailboxPanel);
            this.Controls.Add(this.mainSplitter);
            this.Controls.Add(this.folderTree);
            this.Name = "OutlookView";
            this.Size = new System.Drawing.Size(631, 430);
            this.mailboxPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.objFATStrip)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Builds the controls and the header-only tables, then starts the scan at once on
        /// scanEdbThread with the paths, thread count and scan mode packed in a ScanThreadData. The
        /// thread count given here is written only to the report row; loadEDBFile takes the
        /// engine's count from the ScanThreadCount setting.
        /// </summary>
        public OutlookView(System.String edbFilePath, System.String stmFilePath, bool p_IsPublicStore, int p_intThreadCount, bool p_IsAdvanceScan)
        {
            this.InitializeComponent();
            m_hshMailboxFolders = new Hashtable();
            ScanThreadData t = new ScanThreadData();
            t.EdbPath = edbFilePath;
            t.StmPath = stmFilePath;
            t.ScanThreadCount = p_intThreadCount;
            t.IsAdvanceScan = p_IsAdvanceScan;
            this.initDataTable();
            // The image list must be attached before populateTree runs, so the node image indexes
            // taken from TreeImageTag resolve to icons.
            folderTree.ImageList = imageList_Tree;
            // loadEDBFile and populateTree read IsPublicStore on the worker, so it is set before
            // the scan starts.
            this.IsPublicStore = p_IsPublicStore;
            // The scan begins before the control is shown; scanEdbThread_RunWorkerCompleted later
            // builds the tree on the UI thread.
            this.scanEdbThread.RunWorkerAsync(t);
        }

        /// <summary>
        /// Designer constructor: no scan is started, so the tree stays empty and IsPublicStore
        /// stays false.
        /// </summary>
        public OutlookView()
        {
            this.InitializeComponent();
            m_hshMailboxFolders = new Hashtable();
        }
        #endregion

        #region Private / Public Function
        /// <summary>
        /// Creates the engine in normal or advanced mode, hooks its status event, sets the static
        /// Charset and returns the result of the store init. The int.Parse of the ScanThreadCount
        /// setting sits outside the try, so a missing or non-numeric value throws out of this
        /// method and the worker's catch records the failure message.
        /// </summary>
        private bool loadEDBFile(System.String edbFilePath, System.String stmFilePath, bool p_IsAdvanceScan)
        {
            //Creates object of the EdbEngine class
            bool blStoreInitialised = false;
            int scanThreadCount = int.Parse(PrinoVex.UIFramework.Settings.GetSettingValue("ScanThreadCount"));
            try
            {
                // The setting must equal "true" exactly; "True" or any other text turns
                // VerifyUnicode off. The flag is static, so it applies to every engine.
                if (PrinoVex.UIFramework.Settings.GetSettingValue("VerifyUnicode") == "true")
                {
                    PrinoVex.Recovery.Edb.EdbEngine.VerifyUnicode = true;
                }
                else
                {
                    PrinoVex.Recovery.Edb.EdbEngine.VerifyUnicode = false;
                }

                // Only the advanced path passes the thread count from settings; the normal path
                // takes the two paths alone.
                if (p_IsAdvanceScan == false)
                {
                    this.objEdbEngine = PrinoVex.Recovery.Edb.EdbEngine.CreateEdbInstance(edbFilePath, stmFilePath);
                }
                else
                {
                    this.objEdbEngine = PrinoVex.Recovery.Edb.EdbEngine.CreateEdbInstanceForAdvanceScan(edbFilePath, stmFilePath, scanThreadCount);
                }
                // The handler is subscribed before the store init, so any status the engine raises
                // during the init is forwarded to the form.
                this.objEdbEngine.RecoveryStatusUpdateEvent += new EdbEngine.RecoveryStatusUpdate(RecoveryStatusUpdateHandler);
                EdbEngine.Charset = ConfigurationManager.Charset;

                // The return value of the store init becomes the success result of the scan; without
                // an engine the result stays false.
                if (IsPublicStore)
                {
                    blStoreInitialised = objEdbEngine.InitPublicStore();
                }
                else
                {
                    blStoreInitialised = objEdbEngine.InitPrivateStore();
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the load with blStoreInitialised as it stood, which is false
                // unless the init itself had already returned true.
                ex.ToString();
            }
            return blStoreInitialised;
        }

        /// <summary>
        /// Each table carries only the column headers a user expects for that kind of folder, so an
        /// empty folder still shows a recognisable layout.
        /// </summary>
        private void initDataTable()
        {

            m_CalendarFolder = new DataTable();
            m_CalendarFolder.Columns.Add("Title", typeof(System.String));
            m_CalendarFolder.Columns.Add("Start Date", typeof(DateTime));
            m_CalendarFolder.Columns.Add("End Date", typeof(DateTime));
            m_CalendarFolder.Columns.Add("Duration", typeof(Int32));


            m_ContactsFolder = new DataTable();
            m_ContactsFolder.Columns.Add("Full Name", typeof(System.String));
            m_ContactsFolder.Columns.Add("Company Name", typeof(System.String));
            m_ContactsFolder.Columns.Add("Categories", typeof(System.String));
            m_ContactsFolder.Columns.Add("HomeTelephoneNumber", typeof(System.String));
            m_ContactsFolder.Columns.Add("BusinessTelephoneNumber", typeof(System.String));

            m_DeletedItemsFolder = new DataTable();
            m_DeletedItemsFolder.Columns.Add("Title", typeof(System.String));
            m_DeletedItemsFolder.Columns.Add("Type", typeof(System.String));

            m_DraftsFolder = new DataTable();
            m_DraftsFolder.Columns.Add("Title", typeof(System.String));
            m_DraftsFolder.Columns.Add("Type", typeof(System.String));
            m_DraftsFolder.Columns.Add("Date", typeof(DateTime));

            m_InboxFolder = new DataTable();
            m_InboxFolder.Columns.Add("From", typeof(System.String));
            m_InboxFolder.Columns.Add("To", typeof(System.String));
            m_InboxFolder.Columns.Add("Type", typeof(System.String));
            m_InboxFolder.Columns.Add("Date", typeof(DateTime));

            m_JunkMailFolder = new DataTable();
            m_JunkMailFolder.Columns.Add("Title", typeof(System.String));
            m_JunkMailFolder.Columns.Add("Type", typeof(System.String));
            m_JunkMailFolder.Columns.Add("Date", typeof(DateTime));

            m_JournalsFolder = new DataTable();
            m_JournalsFolder.Columns.Add("Title", typeof(System.String));
            m_JournalsFolder.Columns.Add("Type", typeof(System.String));
            m_JournalsFolder.Columns.Add("Date", typeof(DateTime));

            m_NotesFolder = new DataTable();
            m_NotesFolder.Columns.Add("Title", typeof(System.String));
            m_NotesFolder.Columns.Add("Type", typeof(System.String));
            m_NotesFolder.Columns.Add("Date", typeof(DateTime));

            m_OutboxFolder = new DataTable();
            m_OutboxFolder.Columns.Add("Title", typeof(System.String));
            m_OutboxFolder.Columns.Add("To", typeof(System.String));
            m_OutboxFolder.Columns.Add("Date", typeof(DateTime));

            m_SentItems = new DataTable();
            m_SentItems.Columns.Add("Title", typeof(System.String));
            m_SentItems.Columns.Add("From", typeof(System.String));
            m_SentItems.Columns.Add("To", typeof(System.String));
            m_SentItems.Columns.Add("Date", typeof(DateTime));

            m_TasksFolder = new DataTable();
            m_TasksFolder.Columns.Add("Title", typeof(System.String));
            m_TasksFolder.Columns.Add("Date", typeof(DateTime));
            m_TasksFolder.Columns.Add("Type", typeof(System.String));
        }

        /// <summary>
        /// Forwards engine and completion status to the form. Example: ("Scanning...", 100) goes
        /// out as 99 with failed false, so the form never sees 100 until the completion handler
        /// sends one of the two final messages. The error text at 100 goes out as 100 with failed
        /// true, and the success text as 100 with failed false. Other percentages pass unchanged.
        /// </summary>
        void RecoveryStatusUpdateHandler(System.String p_strMessage, int p_intPercent)
        {
            if (UpdateFrmProgressEvent != null)
            {
                Boolean p_bScanFailed = false;
                // Both strings must match those set in scanEdbThread_DoWork character for
                // character, including the double space before "completed".
                if (p_intPercent == 100 && p_strMessage != "An Error was encountered while scanning the edb file." && p_strMessage != "The analysis scan for the selected Exchange EDB database file is  completed successfully.")
                {
                    UpdateFrmProgressEvent(p_strMessage, 99, p_bScanFailed);
                }
                else
                {
                    // Only the error text sets the failed flag; the success text and every other
                    // message leave it false.
                    if (p_strMessage.CompareTo("An Error was encountered while scanning the edb file.") == 0)
                    {
                        p_bScanFailed = true;
                    }
                    UpdateFrmProgressEvent(p_strMessage, p_intPercent, p_bScanFailed);
                }
            }
        }


        /// <summary>
        /// Disables the tree and reports true. objPopulateThread_RunWorkerCompleted enables it
        /// again after each load.
        /// </summary>
        internal bool clearAll()
        {
            bool Busy = false;
            if (Busy)
            {
                if (Util.ShowAlert(Message.PRODUCT_NAME, Message.APP_BUSY, Choice.YESNO) == DialogResult.No)
                {
                    return true;
                }
            }
            folderTree.Enabled = false;

            return true;
        }
        #region Populate Tree Data

        /// <summary>
        /// Adds a node for each listed ID found in the mailbox's folder table, then recurses
        /// depth-first into that folder's own sub-folder IDs. IDs missing from the table are
        /// skipped with their whole subtree. Each node is keyed and labelled by folder name, with
        /// an icon chosen from that name.
        /// </summary>
        private void addSubNodes(ref TreeNode topNode , ref ArrayList p_alistSubNodeIds , String mailBoxName , ref EdbMailbox p_objMailbox)
        {  
            for (int i = 0; i < p_alistSubNodeIds.Count; i++)
            {
                if (p_objMailbox.MailBoxFolders.Contains(p_alistSubNodeIds[i].ToString()))
                {
                    EdbFolder objSubNodeFolder = (EdbFolder)p_objMailbox.MailBoxFolders[p_alistSubNodeIds[i]];
                    int iImgIndex = getEDBFolderImageIndex(objSubNodeFolder);
                    TreeNode childNode = topNode.Nodes.Add(objSubNodeFolder.strFolderName, objSubNodeFolder.strFolderName, iImgIndex, iImgIndex);
                    TagProperties objTag = new TagProperties();
                    objTag.folderID = objSubNodeFolder.strFolderID;
                    objTag.MailboxName = mailBoxName;
                    objTag.MailboxID = p_objMailbox.strMailBoxId;

                    // The tag is set before Checked because checking a node in the tree raises
                    // AfterCheck, which reads the tag. Example: folder ID X under mailbox "Ann"
                    // yields m_hshMailboxFolders["Ann"] = [X].
                    childNode.Tag = objTag;
                    childNode.Checked = true;
                    if (objSubNodeFolder.alistSubFolderIds.Count != 0)
                    {
                        addSubNodes(ref childNode, ref objSubNodeFolder.alistSubFolderIds, mailBoxName, ref p_objMailbox);
                    }
                }
            }
        }

        /// <summary>
        /// Same depth-first walk over the public-folder table. The tag records the root folder's
        /// name as MailboxName and carries no MailboxID. The nodes are not checked in the tree, so
        /// these folders enter m_hshMailboxFolders only when a parent or the user checks them.
        /// </summary>
        private void addSubNodesForPublicFolders(ref TreeNode topNode, ref ArrayList p_alistSubNodeIds, String mailBoxName, ref EDBPublicFolder p_objMailbox)
        {        
            for (int i = 0; i < p_alistSubNodeIds.Count; i++)
            {
                if (p_objMailbox.PublicFolders.Contains(p_alistSubNodeIds[i].ToString()))
                {
                    EdbFolder objSubNodeFolder = (EdbFolder)p_objMailbox.PublicFolders[p_alistSubNodeIds[i]];
                    int iImgIndex = getEDBFolderImageIndex(objSubNodeFolder);
                    TreeNode childNode = topNode.Nodes.Add(objSubNodeFolder.strFolderName, objSubNodeFolder.strFolderName, iImgIndex, iImgIndex);
                    TagProperties objTag = new TagProperties();
                    objTag.folderID = objSubNodeFolder.strFolderID;
                    objTag.MailboxName = mailBoxName;
                    objTag.Checked = true;
                    childNode.Tag = objTag;              
                    if (objSubNodeFolder.alistSubFolderIds.Count != 0)
                    {
                        addSubNodesForPublicFolders(ref childNode, ref objSubNodeFolder.alistSubFolderIds, mailBoxName, ref p_objMailbox);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Image Tag of the node based on the Foldername
        /// </summary>
        /// <param name="p_folderObj"></param>
        /// <returns></returns>
        private String GetEDBFolderImageTag(EdbFolder p_folderObj)
        {
            // Maps the upper-cased folder name to an image key; "SEARCH ROOT" and every unmatched
            // name get the same key as the default. Example: "Sent Items" becomes "SENT ITEMS" and
            // yields the sent-mail key. A null folder name throws at ToUpper.
            String p_strFolderName = p_folderObj.strFolderName;
            String p_bIsHostedNode = "";
            switch (p_strFolderName.ToUpper())
            {
                case "INBOX":
                    p_bIsHostedNode = "inbox (2).ico";
                    break;
                case "OUTBOX":
                    p_bIsHostedNode = "outbox (2).ico";
                    break;
                case "SENT ITEMS":
                    p_bIsHostedNode = "sent-mail (2).ico";
                    break;
                case "DRAFTS":
                    p_bIsHostedNode = "draft (2).gif";
                    break;
                case "JUNK E-MAIL":
                    p_bIsHostedNode = "JunkEmail.ico";
                    break;
                case "DELETED ITEMS":
                    p_bIsHostedNode = "DeletedItems.ico";
                    break;
                case "CONTACTS":
                    p_bIsHostedNode = "Contacts.ico";
                    break;
                case "JOURNAL":
                    p_bIsHostedNode = "Journals.ico";
                    break;
                case "NOTES":
                    p_bIsHostedNode = "notes (2).ico";
                    break;
                case "TASKS":
                    p_bIsHostedNode = "task (2).ico";
                    break;
                case "CALENDAR":
                    p_bIsHostedNode = "Calendar.ico";
                    break;
                case "SEARCH ROOT":
                    p_bIsHostedNode = "Outlook.ico";
                    break;
                default:
                    p_bIsHostedNode = "Outlook.ico";
                    break;
            }
            return p_bIsHostedNode;
        }

        /// <summary>
        /// Gets the image Index of the node based on the FolderName
        /// </summary>
        /// <param name="p_folderObj"></param>
        /// <returns></returns>
        private int getEDBFolderImageIndex(EdbFolder p_folderObj)
        {
            // Upper-cases the name and returns a TreeImageTag position into imageList_Tree.
            // Example: "Junk E-mail" gives JUNK = 13, while "Junk Email" without the hyphen, like
            // any other unmatched name, gives FOLDER = 0. ToUpper uses the current culture.
            String p_strFolderName = p_folderObj.strFolderName;
            int p_iImageIndex = 0;
            switch (p_strFolderName.ToUpper())
            {
                case "INBOX":
                    p_iImageIndex = (int)TreeImageTag.INBOX;
                    break;
                case "OUTBOX":
                    p_iImageIndex = (int)TreeImageTag.OUTBOX;
                    break;
                case "SENT ITEMS":
                    p_iImageIndex = (int)TreeImageTag.SENT;
                    break;
                case "DRAFTS":
                    p_iImageIndex = (int)TreeImageTag.DRAFTS;
                    break;
                case "JUNK E-MAIL":
                    p_iImageIndex = (int)TreeImageTag.JUNK;
                    break;
                case "DELETED ITEMS":
                    p_iImageIndex = (int)TreeImageTag.DELETED;
                    break;
                case "CONTACTS":
                    p_iImageIndex = (int)TreeImageTag.CONTACT;
                    break;
                case "JOURNAL":
                    p_iImageIndex = (int)TreeImageTag.JOURNAL;
                    break;
                case "NOTES":
                    p_iImageIndex = (int)TreeImageTag.NOTE;
                    break;
                case "TASKS":
                    p_iImageIndex = (int)TreeImageTag.TASK;
                    break;
                case "CALENDAR":
                    p_iImageIndex = (int)TreeImageTag.CALENDAR;
                    break;
                case "SEARCH ROOT":
                    p_iImageIndex = (int)TreeImageTag.FOLDER;
                    break;
                default:
                    p_iImageIndex = (int)TreeImageTag.FOLDER;
                    break;
            }
            return p_iImageIndex;
        }

        /// <summary>
        /// Populates the Tree with the folder list based on the mailbox
        /// </summary>

        private void populateTree()
        {
            // Runs on the UI thread from the scan completion handler, after the engine has filled
            // the static mailbox or public-folder tables.
            m_objLogFile.Debug("In Populate Tree");
            // The root is labelled with the machine name and uses the ROOT icon. It has no tag, so
            // checking it registers nothing and only cascades to its children, and it has none
            // yet.
            TreeNode serverMailNode = new TreeNode(Environment.MachineName, (int)TreeImageTag.ROOT, (int)TreeImageTag.ROOT);
            try
            {
                folderTree.Nodes.Add(serverMailNode);
                serverMailNode.Checked = true;
            }
            catch (Exception)
            {
            }

            // Any exception in this block is swallowed, and the method goes on to expand and sort
            // whatever was already added.
            if (this.IsPublicStore)
            {
                try
                {
                    // Uses the entry stored under key 0 of the static public-folder table. Both
                    // fixed folder keys must be present; otherwise the method returns with only
                    // the root, skipping Expand, Sort and m_objCurrentInstance.
                    EDBPublicFolder objPublicFolder = (EDBPublicFolder)EDBPublicFolder.hshEDBPublicFolder[0];
                    if (!objPublicFolder.PublicFolders.Contains("0100000000000006"))
                    {
                        m_objLogFile.Debug("Does not contain Public root folder");
                        return;
                    }
                    if (!objPublicFolder.PublicFolders.Contains("0100000000000009"))
                    {
                        m_objLogFile.Debug("Does not contain Internal folder");
                        return;
                    }
                    EdbFolder objRootFolder = (EdbFolder)objPublicFolder.PublicFolders["0100000000000006"];
                    EdbFolder objRootFolder2 = (EdbFolder)objPublicFolder.PublicFolders["0100000000000009"];
                    // Container node for the two roots. Its tag points at the first root's folder
                    // ID under the name "Public Folder".
                    TreeNode publicFolders = new TreeNode("Public folder", (int)TreeImageTag.FOLDER, (int)TreeImageTag.FOLDER);
                    publicFolders.Checked = true;
                    TagProperties objTag = new TagProperties();
                    objTag.folderID = objRootFolder.strFolderID;
                    objTag.MailboxName = "Public Folder";
                    objTag.Checked = true;
                    publicFolders.Tag = objTag;
                    serverMailNode.Nodes.Add(publicFolders);
                    // This assignment is made once the node is in the tree, so it raises
                    // AfterCheck, which puts the first root's ID under "Public Folder" in
                    // m_hshMailboxFolders.
                    publicFolders.Checked = true;

                    if (objRootFolder == null)
                        return;

                    // childNode1 is checked before it joins the tree and childNode2 is not. Both
                    // are checked again after being added at the end of this block.
                    TreeNode childNode1 = new TreeNode(objRootFolder.strFolderName, (int)TreeImageTag.FOLDER, (int)TreeImageTag.FOLDER);
                    childNode1.Checked = true;
                    TagProperties objTag1 = new TagProperties();
                    objTag1.folderID = objRootFolder.strFolderID;
                    objTag1.MailboxName = "Public Folder";
                    objTag1.Checked = true;
                    childNode1.Tag = objTag1;
                    TreeNode childNode2 = new TreeNode(objRootFolder2.strFolderName, (int)TreeImageTag.FOLDER, (int)TreeImageTag.FOLDER);
                    TagProperties objTag2 = new TagProperties();
                    objTag2.folderID = objRootFolder2.strFolderID;
                    objTag2.MailboxName = "Public Folder";
                    objTag2.Checked = true;
                    childNode2.Tag = objTag2;
                    publicFolders.Nodes.Add(childNode1);
                    publicFolders.Nodes.Add(childNode2);
                    // Checking both roots after they are added registers their IDs under "Public
                    // Folder". The first ID is already in the list, so the duplicate check in
                    // AfterCheck skips it and the list ends as [root1ID, root2ID].
                    childNode1.Checked = true;
                    childNode2.Checked = true;
                    // Sub-folders take each root's own folder name as their MailboxName, so when
                    // checked they are grouped under that name rather than under "Public Folder".
                    addSubNodesForPublicFolders(ref childNode1, ref objRootFolder.alistSubFolderIds, objRootFolder.strFolderName, ref objPublicFolder);
                    addSubNodesForPublicFolders(ref childNode2, ref objRootFolder2.alistSubFolderIds, objRootFolder2.strFolderName, ref objPublicFolder);
                }
                catch (Exception) { }
            }
            else
            {
                // Hashtable order is unspecified, but folderTree.Sort at the end orders the nodes
                // by text.
                foreach (String key in EdbMailbox.hshMailbox.Keys)
                {
                    EdbMailbox objMailbox = (EdbMailbox)EdbMailbox.hshMailbox[key];
                    String strMailBoxName="";
                    // When the name contains a NUL anywhere, only its last character is removed.
                    // Example: "Mailbox - Ann\0" becomes "Mailbox - Ann", then " Ann" after the
                    // Replace, then "Ann" after Trim.
                    if (objMailbox.strMailBoxName.Contains("\0"))
                    {
                        strMailBoxName = objMailbox.strMailBoxName.Remove((objMailbox.strMailBoxName.Length - 1));
                    }
                    else
                    {
                        strMailBoxName = objMailbox.strMailBoxName;
                    }
                    strMailBoxName = strMailBoxName.Replace("Mailbox -", "");
                    strMailBoxName = strMailBoxName.Trim();
                    // Names containing "/o" (case-sensitive) get no node, so those mailboxes
                    // cannot be selected or checked.
                    if (!strMailBoxName.Contains("/o") && !strMailBoxName.Contains("/ou"))
                    {
                        // Checked is set before the tag, so the AfterCheck it raises sees no tag
                        // and registers nothing for the mailbox node itself; its folders register
                        // as addSubNodes checks them.
                        TreeNode folderHostNode = serverMailNode.Nodes.Add(strMailBoxName, strMailBoxName, (int)TreeImageTag.MAILBOX, (int)TreeImageTag.MAILBOX);
                        folderHostNode.Checked = true;
                        TagProperties objTag = new TagProperties();

                        // The mailbox node's folderID is the mailbox ID itself, so selecting it
                        // resolves to a folder only if a folder has that ID.
                        objTag.folderID = objMailbox.strMailBoxId;
                        objTag.MailboxName = strMailBoxName;
                        objTag.MailboxID = objMailbox.strMailBoxId;
                        folderHostNode.Tag = objTag;
                        // The first listed sub-folder is taken as the mailbox's top folder: its
                        // children, not the folder itself, become the mailbox node's children.
                        if (objMailbox.alistSubFolderIds.Count != 0)
                        {
                            EdbFolder objFolder = (EdbFolder)objMailbox.MailBoxFolders[objMailbox.alistSubFolderIds[0].ToString()];
                            addSubNodes(ref folderHostNode, ref objFolder.alistSubFolderIds, strMailBoxName, ref objMailbox);
                        }
                    }
                }
            }
            // Sort orders every level of the tree alphabetically by node text, overriding the
            // order in which the tables were read.
            serverMailNode.Expand();
            folderTree.Sort();
            m_objCurrentInstance = folderTree;
        }

        /// <summary>
        /// Lists all the folders in the tree.
        /// </summary>
        private void ListAllFolders()
        {
            // Writes each mailbox name and the names of its listed top sub-folders, looked up in
            // the global folder list, to the debug log. The first exception, such as an ID missing
            // from that list, is logged and ends the listing.
            try
            {
                m_objLogFile.Debug("Listing folders");
                foreach (String key in EdbMailbox.hshMailbox.Keys)
                {
                    EdbMailbox objMailbox = (EdbMailbox)EdbMailbox.hshMailbox[key];
                    m_objLogFile.Debug("Dumping Mailboxes " + objMailbox.strMailBoxName);       
                    if (objMailbox.alistSubFolderIds.Count != 0)
                    {
                        for (int iIndex = 0; iIndex < objMailbox.alistSubFolderIds.Count; iIndex++)
                        {
                            EdbFolder objFolder =(EdbFolder)EdbFolder.hshAllFolderList[objMailbox.alistSubFolderIds[iIndex].ToString()];
                            m_objLogFile.Debug(objFolder.strFolderName);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Debug(Ex.Message);
                m_objLogFile.Debug(Ex.StackTrace);
            }
        }

        private Boolean ExportNodePST(ref ArrayList p_alstFolderIds)
        {
            Boolean result = false;
            try
            {
                ArrayList objSelectedFolders = new ArrayList();
                for (int iIndex = 0; iIndex < folderTree.Nodes.Count; iIndex++)
                {
                    TreeNode childNode = folderTree.Nodes[iIndex];
                }
            }
            catch (Exception)
            {
            }

            return result;
        }
        #endregion


        private struct Advance_Scan_Param
        {
            public int m_intScanThreadCount;
            public String m_strEdbFile;
            public string m_strStmFile;
            public bool m_IsAdvanceScan;
        }

        /// <summary>
        /// Thread to read the EDBfile
        /// </summary>
        private void scanEdbThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. It appends one row to a CSV report in the executable's
            // folder, writing the header only when the file did not exist yet. The path, sizes and
            // start time are written before the load; the end time, elapsed time, scan type and
            // thread count are written after it.
            String m_strEdbFile = null;
            String m_strStmFile = null;
            String m_strExeFilePath = "";
            FileInfo exeFile = null;
            StreamWriter sw = null;
            Stopwatch sw2;
            TimeSpan ts;
            int p_intScanThreadCount = 0;
            bool IsAdvanceScan = false;
            try
            {
                m_strExeFilePath = System.Windows.Forms.Application.ExecutablePath;
                exeFile = new FileInfo(m_strExeFilePath);
                // Cuts the path at the executable's file name, leaving its folder with the
                // trailing separator.
                m_strExeFilePath = m_strExeFilePath.Remove(m_strExeFilePath.IndexOf(exeFile.Name));
                if (!File.Exists(m_strExeFilePath + "Advance_Scan_report.csv"))
                {
                    sw = new StreamWriter(m_strExeFilePath + "Advance_Scan_report.csv", true);
                    sw.WriteLine("File Path,Size(KB),Size(MB),Size(GB),Start time,End time,Total time,Scan Type,No of threads");
                }
                m_strEdbFile = ((ScanThreadData)e.Argument).EdbPath;
                m_strStmFile = ((ScanThreadData)e.Argument).StmPath;
                p_intScanThreadCount = ((ScanThreadData)e.Argument).ScanThreadCount;
                IsAdvanceScan = ((ScanThreadData)e.Argument).IsAdvanceScan;
                FileInfo fileinfo = new FileInfo(m_strEdbFile);
                if (sw == null)
                {
                    sw = new StreamWriter(m_strExeFilePath + "Advance_Scan_report.csv", true);
                }
                // Sizes use integer division and truncate. Example: 3,221,225,472 bytes gives
                // 3145728 KB, 3072 MB and 3 GB, while a 943,718,400-byte file shows 0 GB.
                // FileInfo.Length throws when the EDB file is missing, which sends control to the
                // failure message.
                sw.Write(m_strEdbFile + "," + fileinfo.Length / 1024 + "," + fileinfo.Length / 1024 / 1024 + "," + fileinfo.Length / 1024 / 1024 / 1024 + "," + DateTime.Now.ToString());
                sw2 = new Stopwatch();
                sw2.Start();
                bool State = this.loadEDBFile(m_strEdbFile, m_strStmFile, IsAdvanceScan);
                sw2.Stop();
                ts = sw2.Elapsed;

                // The scan-type column follows the engine's static flag, not the IsAdvanceScan
                // argument. Elapsed time is written as unpadded Hours:Minutes:Seconds, for example
                // 1:5:3; whole days are dropped.
                if (EdbEngine.g_bIsAdvanceScan)
                {
                    sw.WriteLine("," + DateTime.Now.ToString() + "," + ts.Hours + ":" + ts.Minutes + ":" + ts.Seconds + ",Advance scan," + p_intScanThreadCount.ToString());

                }
                else
                {
                    sw.WriteLine("," + DateTime.Now.ToString() + "," + ts.Hours + ":" + ts.Minutes + ":" + ts.Seconds + ",Normal scan,-");
                }
                // These exact strings are what RecoveryStatusUpdateHandler tests for. e.Result is
                // not set, so the outcome reaches the completion handler only through
                // m_strMessage.
                if (State == true)
                {
                    m_strMessage = "The analysis scan for the selected Exchange EDB database file is  completed successfully.";
                }
                else
                {
                    m_strMessage = "An Error was encountered while scanning the edb file.";
                }
            }
            catch (Exception)
            {
                m_strMessage = "An Error was encountered while scanning the edb file.";
            }
            finally
            {
                // Closing in finally flushes whatever part of the row was written, even when the
                // load failed.
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread, so the tree is built here rather than in DoWork. The message is
        /// the failure message if the worker threw.
        /// </summary>
        private void scanEdbThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The tree is built even after a failed scan, from whatever the static tables hold. It
            // is built before the final status, so a listener reacting to 100 percent sees the
            // finished tree.
            this.populateTree();
            RecoveryStatusUpdateHandler(m_strMessage, 100);
        }

        /// <summary>
        /// Event to populate the Items based on the tree select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void folderTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selections made while a load runs are dropped, not queued, so the tree can show a
            // selection whose items were never loaded.
            if (m_bPopulatingItems)
            {
                return;
            }
            if (PopulateFolderItemsEvent != null)
            {
                PopulateFolderItemsEvent("Populating items...");
            }
            this.m_bPopulatingItems = true;
            TreeNode node = e.Node;
            // A new worker is created per selection. The node goes to DoWork as its argument, and
            // the worker reads the node's tag and path there.
            BackgroundWorker objPopulateThread = new BackgroundWorker();
            objPopulateThread.ProgressChanged += new ProgressChangedEventHandler(objPopulateThread_ProgressChanged);
            objPopulateThread.DoWork += new DoWorkEventHandler(objPopulateThread_DoWork);
            objPopulateThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(objPopulateThread_RunWorkerCompleted);
            objPopulateThread.RunWorkerAsync(node);
        }

        #region Popluate Folder Items in Background Worker

        /// <summary>
        /// Updates the percentage progress bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void objPopulateThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Updates the UI when backgroundworker completes
        /// Creates a mailbox tab and loads it into a tab in the Tabcontrol
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void objPopulateThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The tree is enabled again whatever the outcome, since clearAll disables it.
            folderTree.Enabled = true;
            // A node without a folder, such as the root, leaves the shown tab as it is and clears
            // the "Populating items..." status.
            if (!(e.Result is bool) || !(bool)e.Result)
            {
                if (PopulateFolderItemsEvent != null)
                    PopulateFolderItemsEvent("");
                return;
            }
            // The tab is built with the node's full path through the tree, for example
            // "HOST\Ann\Inbox" with the default separator.
            MailBoxTab userMailboxTab = new MailBoxTab(m_strSelectedNodePath);
            try
            {
                userMailboxTab.SetCurrentMailboxId(m_strMailboxID);
                userMailboxTab.blIsGridPopulating = true;
                userMailboxTab.Dock = DockStyle.Fill;
                FATabStripItem newTab = null;
                // One tab per mailbox name. Selecting another folder of the same mailbox selects
                // the existing tab and replaces its content, so each tab shows only the latest
                // folder chosen for that mailbox.
                if (!IsDuplicateTab(m_strMailboxName, out newTab))
                {
                    newTab = new FATabStripItem(m_strMailboxName, null);
                    // MAILBOX is position 4 in imageList_Tree.
                    newTab.Image = imageList_Tree.Images[(int)TreeImageTag.MAILBOX];
                    newTab.Dock = DockStyle.Fill;
                    objFATStrip.AddTab(newTab,true);
                }
                else
                {
                    objFATStrip.SelectedItem = newTab;
                    newTab.Controls.Clear();
                }
                newTab.Controls.Add(userMailboxTab);
                ItemGrid.Visible = true;
                userMailboxTab.Dock = DockStyle.Fill;

                if (m_dtabFolderItems != null)
                {
                    // The folder's own table is bound directly, so the grid shows whatever columns
                    // GetFolderItems produced.
                    userMailboxTab.ItemGrid.DataSource = m_dtabFolderItems;

                    GridThreadData objThreadData;
                    objThreadData = new GridThreadData();
                    objThreadData.Grid = userMailboxTab.ItemGrid;
                    objThreadData.FolderName = m_strFolderName;

                    if (m_dtabFolderItems != null)
                    {
                        m_objLogFile.Debug("item count : " + m_dtabFolderItems.Rows.Count);
                    }
                }
                else
                {
                    // With no item table there is nothing to preview, so the preview pane is
                    // hidden.
                    userMailboxTab.MessagePreview.Visible = false;

                    // With no items, the grid shows an empty table chosen by folder name so only the
                    // column headers appear; unknown names get the Deleted Items layout.
                    userMailboxTab.ItemGrid.DataSource = GetDummyDataSource(m_strFolderName);
                    if (m_dtabFolderItems != null)
                    {
                        m_objLogFile.Debug("item count : " + m_dtabFolderItems.Rows.Count);
                    }
                }

                // Status is the folder name and row count, for example "Inbox : 42", or "Inbox :
                // 0" when no table was loaded.
                if (PopulateFolderItemsEvent != null)
                {
                    if (!String.IsNullOrEmpty(m_strFolderName))
                    {
                        if (m_dtabFolderItems == null)
                        {
                            PopulateFolderItemsEvent(m_strFolderName + " : " + "0");
                        }
                        else
                        {
                            PopulateFolderItemsEvent(m_strFolderName + " : " + m_dtabFolderItems.Rows.Count.ToString());
                        }
                    }
                    else if (m_strMailboxName == null)
                    {
                        PopulateFolderItemsEvent(m_strMailboxName + " : " + "0");
                    }
                    else
                    {
                        PopulateFolderItemsEvent(m_strMailboxName + " : " + m_dtabFolderItems.Rows.Count.ToString());
                    }
                 }
            }
            catch (Exception ex)
            {
               
                // Binding errors are swallowed; the finally block still clears the populating flag
                // on the tab.
                ex.ToString();
            }
            finally
            {
                // The tab's populating flag is true only while its grid is being bound and is
                // cleared even when binding throws.
                userMailboxTab.blIsGridPopulating = false;
            }
        }

        /// <summary>
        /// Populates the folder items of the selected node
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void objPopulateThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the load worker; its result, populateData's bool, is what the completion
            // handler tests before showing anything.
            TreeNode objSelectedNode = (TreeNode)e.Argument;

            if (objSelectedNode != null)
            {
                e.Result = populateData(objSelectedNode);
            }
            else
            {
                this.Controls.Clear();
            }
            // The flag is cleared here, before the completion handler shows the items, so a new
            // selection is accepted from this point on.
            m_bPopulatingItems = false;
        }

        delegate bool PopulateDataDelegate(TreeNode node);

        #region Data Grid Control Code

        /// <summary>
        /// Resolves the node's folder through its tag. For the public store it looks up folderID in
        /// the first public-folder table; otherwise it finds the mailbox by MailboxID and then the
        /// folder by folderID. The root has no tag and returns false, and so does any tag whose ID
        /// is not in the table, which leaves the shown tab unchanged.
        /// </summary>
        private bool populateData(TreeNode p_SelectedNode)
        {          
            TagProperties objTag = (TagProperties)p_SelectedNode.Tag;

            if (p_SelectedNode == null || objTag == null)
            {
                m_bPopulatingItems = false;
                return false;
            }
             
            EdbFolder edbFolder;
            if(IsPublicStore)
            {
                EDBPublicFolder objPublicFolder=(EDBPublicFolder)EDBPublicFolder.hshEDBPublicFolder[0] ; 
                edbFolder=(EdbFolder)objPublicFolder.PublicFolders[objTag.folderID];
            }
            else
            {
                 EdbMailbox objMailbox=(EdbMailbox)EdbMailbox.hshMailbox[objTag.MailboxID];
                 edbFolder = (EdbFolder)objMailbox.MailBoxFolders[objTag.folderID];
            }

            
            if(edbFolder == null)
            {
                m_bPopulatingItems = false;
                return false;
            }

     
            // The shared fields are set before the load, so they already name the new selection if
            // GetFolderItems throws, though the handler then returns early.
            this.m_strFolderName = edbFolder.strFolderName;
            this.m_strSelectedNodePath = p_SelectedNode.FullPath;
            this.m_strMailboxID = objTag.MailboxID;
            this.m_strMailboxName=objTag.MailboxName;
            try
            {
                if (edbFolder != null)
                {
                    // m_dtabFolderItems is replaced only when GetFolderItems returns; an exception
                    // leaves the previous table in place and returns false.
                    m_dtabFolderItems = edbFolder.GetFolderItems();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Hides certain columns of the grid based on the folder type
        /// </summary>
        /// <param name="threadData"></param>
        private void processGridForDisplay(Object threadData)
        {
            
            // Hides columns by position for well-known folder names, for example columns 1, 5 and
            // 6 for "Notes". A grid with fewer columns than the highest index listed for its
            // folder throws, and unmatched names leave every column visible.
            GridThreadData objThreadData = (GridThreadData)threadData;
            DataGridView grid = objThreadData.Grid;

            String strFolderName = objThreadData.FolderName;
            switch (strFolderName.ToUpper())
            {
                case "CALENDAR":
                    grid.Columns[3].Visible = false;
                    grid.Columns[2].Visible = false;
                    break;
                case "CONTACTS":
                    grid.Columns[1].Visible = false;
                    grid.Columns[7].Visible = false;
                    break;
                case "JOURNAL":
                    grid.Columns[1].Visible = false;
                    grid.Columns[4].Visible = false;
                    break;
                case "DRAFTS":
                    grid.Columns[1].Visible = false;                    
                    break;
                case "NOTES":
                    grid.Columns[1].Visible = false;
                    grid.Columns[6].Visible = false;
                    grid.Columns[5].Visible = false;
                    break;
                case "TASKS":
                    grid.Columns[1].Visible = false;
                    grid.Columns[6].Visible = false;
                    grid.Columns[5].Visible = false;
                    break;
                case "DELETED ITEMS":
                    grid.Columns[3].Visible = false;
                    grid.Columns[6].Visible = false;
                    grid.Columns[5].Visible = false;
                    break;
                default: return;
            }
        }
        #endregion
   
        #endregion

        /// <summary>
        /// Gets a dummy datasource to be shown for the selected node in the tree.
        /// This is used only to display the column names so that the users instantly know 
        /// that this is the right folder to recover.
        /// </summary>
        /// <param name="p_strSelectedNodeText"></param>
        /// <returns></returns>
        private DataTable GetDummyDataSource(string p_strSelectedNodeText)
        {
            // Returns the shared table instance, so every tab showing an empty Inbox binds the
            // same m_InboxFolder. Example: "Sent Items" gives the Title, From, To and Date
            // columns; unmatched names get the Deleted Items columns.
            switch (p_strSelectedNodeText.ToUpper())
            {
                case "CALENDAR":
                    return m_CalendarFolder;
                case "CONTACTS":
                    return m_ContactsFolder;                    
                case "DELETED ITEMS" :
                    return m_DeletedItemsFolder;
                case "DRAFTS":
                    return m_DraftsFolder;
                case "INBOX":
                    return m_InboxFolder;
                case "JOURNAL":
                    return m_JournalsFolder;
                case "JUNK E-MAIL":
                    return m_JunkMailFolder;
                case "NOTES":
                    return m_NotesFolder;
                case "OUTBOX":
                    return m_OutboxFolder;
                case "SENT ITEMS":
                    return m_SentItems;
                case "TASKS":
                    return m_TasksFolder;
                default:
                    return m_DeletedItemsFolder;
            }
        }

        /// <summary>
        /// Checks if the tab name is duplicated.If so returns the tab object so that the datagrid control also can be returned,else the out parameter is null.
        /// </summary>
        /// <param name="p_strTabName"></param>
        /// <param name="p_userMailboxTab"></param>
        /// <returns></returns>
        private bool IsDuplicateTab(string p_strTabName, out FATabStripItem p_userMailboxTab)
        {
            // Title matching is exact and case-sensitive. If a child control is not a
            // FATabStripItem, the cast throws and the search ends, returning false and a null tab
            // unless a match was already found, so the caller adds a new tab.
            bool returnValue = false;
            p_userMailboxTab = null;
            FATabStripItem currentTab = null;
            try
            {
                for (int iIndex = 0; iIndex < objFATStrip.Controls.Count; iIndex++)
                {
                    currentTab = (FATabStripItem)objFATStrip.Controls[iIndex];
                    if (p_strTabName == currentTab.Title)
                    {
                        returnValue = true;
                        p_userMailboxTab = currentTab;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return returnValue;
        }

        #endregion


        #region Populate Email Thread
        private void folderTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
         
            try
            {
                // Nodes without a tag, such as the root or a mailbox node checked before its tag
                // was set, skip the bookkeeping but still cascade to their children.
                TreeNode node = e.Node;
                TagProperties nodeTag = (TagProperties)node.Tag;
                if (nodeTag != null)
                {
                    nodeTag.Checked = e.Node.Checked;
                    if (m_hshMailboxFolders != null)
                    {
                        // Example: checking folder X of "Ann" with an empty map gives {"Ann":
                        // [X]}. Checking it again adds no duplicate, and unchecking it empties the
                        // list and removes the "Ann" key.
                        if (nodeTag.Checked)
                        {
                            if (m_hshMailboxFolders.ContainsKey(nodeTag.MailboxName))
                            {
                                ArrayList folderNames = (ArrayList)m_hshMailboxFolders[nodeTag.MailboxName];
                                if (!folderNames.Contains(nodeTag.folderID))
                                {
                                    folderNames.Add(nodeTag.folderID);
                                }
                                m_hshMailboxFolders[nodeTag.MailboxName] = folderNames;
                            }
                            else
                            {
                                ArrayList newFolderNames = new ArrayList();
                                newFolderNames.Add(nodeTag.folderID);
                                m_hshMailboxFolders.Add(nodeTag.MailboxName, newFolderNames);
                            }
                        }
                        else
                        {
                            if (m_hshMailboxFolders.ContainsKey(nodeTag.MailboxName))
                            {
                                ArrayList folderNames = (ArrayList)m_hshMailboxFolders[nodeTag.MailboxName];
                                if (folderNames.Contains(nodeTag.folderID))
                                {
                                    folderNames.Remove(nodeTag.folderID);
                                }
                                if (folderNames.Count == 0)
                                {
                                    m_hshMailboxFolders.Remove(nodeTag.MailboxName);
                                }
                                else
                                {
                                    m_hshMailboxFolders[nodeTag.MailboxName] = folderNames;
                                }
                            }
                            else
                            {
                                // Unchecking a folder whose mailbox has no entry only writes to
                                // the log.
                                m_objLogFile.Debug("Invalid condition");
                            }
                        }
                    }
                }
                // Setting each child's Checked raises AfterCheck for that child in turn, so
                // checking or unchecking a node registers or unregisters its whole subtree.
                if (node.Nodes.Count > 0)
                {
                    foreach (TreeNode childNode in node.Nodes)
                    {
                        childNode.Checked = node.Checked;
                        if (nodeTag != null)
                        {
                            nodeTag.Checked = childNode.Checked;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                
                // Exceptions are swallowed. For example, a tag that is not a TagProperties throws
                // at the cast, and both the bookkeeping and the cascade are skipped for that node.
                ex.ToString();
            }
        }

        /// <summary>
        /// Event called when the populateEmailView Thread starts executing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void populateEmailThread_DoWork(object sender, DoWorkEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Finds the mailbox's node among the children of the first root. The name is cleaned
        /// first: "Mailbox - " is removed only when the name starts with "Mailbox", and every NUL
        /// is removed. Example: "Mailbox - Ann\0" becomes "Ann". Returns false only when the tree
        /// is empty and true otherwise, even when no node matches or an exception is logged.
        /// </summary>
        internal bool CheckAllFolders(ref EdbMailbox p_objMailBox, ref EdbFolder f_objFolder)
        {
            
            TreeNode ItemNode = null;
            string MailboxName = p_objMailBox.strMailBoxName;
            bool IsNodeChecked = true;
            try
            {
                if (MailboxName.StartsWith("Mailbox"))
                {
                    MailboxName = MailboxName.Replace("Mailbox - " , "");
                }
                if (MailboxName.Contains("\0"))
                {
                    MailboxName = MailboxName.Replace("\0", "");
                }
                if (folderTree != null && folderTree.Nodes.Count > 0)
                {
                    TreeNode rootNode = folderTree.Nodes[0];
                    foreach (TreeNode childnode in rootNode.Nodes)
                    {
                        if (childnode.Text.Equals(MailboxName) )
                        {
                            ItemNode = childnode;
                            break;
                        }

                    }

                    IsNodeChecked = true;
                }
                else
                    return false;

                // A null ItemNode, when no child text matched, makes CheckAllNodes return at once.
                CheckAllNodes(ref ItemNode, ref p_objMailBox, ref f_objFolder);
            }
            catch (Exception Ex)
            {
                m_objLogFile.Debug(Ex.Message);
                m_objLogFile.Debug(Ex.StackTrace);
            }
            return IsNodeChecked;
        }

        /// <summary>
        /// Visits the children of p_objParentNode in index order and recurses into any child that
        /// has its own children. A null node ends the walk at once, and any exception is logged
        /// with its stack trace. Through ref, p_objFolder, and with it the variable the caller
        /// passed, is set to the mailbox's first listed folder.
        /// </summary>
        private void CheckAllNodes(ref TreeNode p_objParentNode, ref EdbMailbox p_objMailbox, ref EdbFolder p_objFolder)
        {
            try
            {
                if (p_objParentNode == null)
                {
                    return;
                }
                TreeNode objTempTreenode = null;
                TagProperties objTag = null;
                p_objFolder = (EdbFolder)p_objMailbox.MailBoxFolders[p_objMailbox.alistSubFolderIds[0]];

                EdbFolder f_objFolder = null;
                int index = 0;
                while ( index < p_objParentNode.Nodes.Count && p_objParentNode.Nodes.Count > 0)
                {
                    objTempTreenode = p_objParentNode.Nodes[index];
                    objTag = (TagProperties)objTempTreenode.Tag;
                    f_objFolder = (EdbFolder)p_objMailbox.MailBoxFolders[p_objFolder.alistSubFolderIds[index]];
                    bool IsNodeChecked = objTag.Checked;
                    if (objTempTreenode.Nodes.Count > 0)
                    {
                        CheckAllNodes(ref objTempTreenode, ref p_objMailbox, ref f_objFolder);
                    }
                        index++;
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Debug(Ex.Message);
                m_objLogFile.Debug(Ex.StackTrace);
            }
        }
    }
}
