/*
 * Reads tables out of an EDB page file. Catalog records of the MSysObjects table fill static
 * registries of tables and columns. Records of any other table are decoded from their fixed,
 * variable and tagged column areas into a dictionary of column name to values. CreatePublicObject
 * turns that dictionary into mailbox, folder, item or attachment objects held in static maps. Long
 * column values are pulled chunk by chunk from the table's long value tree, and FindRecord locates
 * one record by key. The catalog must be read first, and all page reads go through the static
 * reader that Init or FindRecord opens.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Oyster.Math;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// Summary description for EdbTable.
    /// </summary>
    internal class EdbTable
    {
        /// <summary>
        /// Name read from the catalog. The value MSysObjects makes ReadLeafPagesForTable parse
        /// catalog rows. The prefixes Folders- and Body-, and names such as 1-23, select the object
        /// kind in CreatePublicObject and the lookup path in ReadTable.
        /// </summary>
        internal string m_strTableName;
        /// <summary>
        /// Third variable value of the table's catalog row, kept only when that value is not empty.
        /// When set, GetTableRecord decodes records with the columns of the table registered under
        /// this name, and drops the record if no such name is registered.
        /// </summary>
        internal string m_strTemplateTabName;

        /// <summary>
        /// Catalog table id: the key of this table in m_hshEDBTable and the value stored for its
        /// name in m_hshTabNameMap.
        /// </summary>
        internal int m_i32TableId;

        /// <summary>
        /// Number of column rows added to this table by GetMSysObjectRecord, duplicates included;
        /// GetTableRecord sizes its value array with it.
        /// </summary>
        internal int m_intColCnt;

        internal int m_i32BitColCnt;

        /// <summary>
        /// Count of variable columns (ids 128 to 255) registered for this table.
        /// </summary>
        internal int m_i32VarColCnt;

        /// <summary>
        /// Count of tagged columns (ids 256 to 65535) registered without an id clash.
        /// </summary>
        internal int m_i32TagColCnt;

        /// <summary>
        /// Page number read from fixed column 4 of the table's catalog row; ReadTable traverses the
        /// B+ tree from here and FindRecord searches from here.
        /// </summary>
        internal int m_i32RootPgNo;

        /// <summary>
        /// Root page of the long value tree, taken from a catalog row of kind 4;
        /// GatherLongValueData starts every chunk search here.
        /// </summary>
        internal int m_i32LongValueRoot;

        /// <summary>
        /// Every column object added for this table, in catalog order, duplicates included.
        /// </summary>
        internal ArrayList m_arlColumns;

        /// <summary>
        /// Variable columns in catalog order.
        /// </summary>
        internal ArrayList m_arlVarColumns;

        /// <summary>
        /// Ids of all columns, without duplicates and sorted again after each insert.
        /// GetTableRecord walks it in order, so fixed columns are read in ascending id order, the
        /// order in which their bytes follow each other in a record.
        /// </summary>
        internal ArrayList m_arlColIdx;

        /// <summary>
        /// Sorted ids of variable columns; position i pairs the i-th variable value of a record
        /// with its column in GetVariableColumnValues.
        /// </summary>
        internal ArrayList m_arlVarColIdx;

        /// <summary>
        /// Column by id; a later catalog row with the same id replaces the earlier one.
        /// </summary>
        internal Hashtable m_hshAllColumns;

        /// <summary>
        /// Variable column by id, looked up through m_arlVarColIdx.
        /// </summary>
        internal Hashtable m_hshVarColumns;

        /// <summary>
        /// Tagged column by id. It is filled with Add, so a second row with the same id throws and
        /// GetMSysObjectRecord stops for that row.
        /// </summary>
        internal Hashtable m_hshTaggedColumns;

        /// <summary>
        /// Specifies a Long Leaf Page Node corresponding to a Data Record in the Table. 
        /// The Page Number value stored in the Record Item is the Key to this Hashtable.
        /// </summary>
        internal Hashtable m_hshLongValLeafPages;

        /// <summary>
        /// Leaf page numbers from TraverseBTree, or null for the tables ReadTable does not
        /// traverse. The second FindRecord overload calls ReadTable while this is null.
        /// </summary>
        internal ArrayList m_arlPages;

        /// <summary>
        /// One reader over the EDB file, shared by all instances and used by every page load in
        /// this class; Init and the first FindRecord overload close it and open a new one.
        /// </summary>
        internal static BinaryReader m_objEdbBinReader;

        /// <summary>
        /// Set by the first FindRecord overload for the length of one lookup and cleared in its
        /// finally block. It supplies the partial flag, sender name and subject to IPM.Note
        /// messages, and decides whether long values of tables 1-23 and 1-24 are gathered.
        /// </summary>
        internal MsgParam m_objParam;

        /// <summary>
        /// Reset to 0 at the start of ReadTable and ReadLeafPagesForTable.
        /// </summary>
        int m_intItemCount;

        /// <summary>
        /// Flag byte of the most recent tagged value that carried one. GetTaggedColumnValues sets
        /// it before it calls GetColumnValue or GatherLongValueData, and GetColumnValue checks it
        /// for the value 5 to decide whether uncompressed long binary data gets decompressed.
        /// </summary>
        int m_iColumnFlagId;

        /// <summary>
        /// Every table seen in the catalog, keyed by table id. Column and long value rows that
        /// arrive before their table row create the entry, and the table row then fills in name and
        /// root page on that same object.
        /// </summary>
        internal static Hashtable m_hshEDBTable;

        /// <summary>
        /// Table name to table id; a later catalog row with the same name overwrites the id.
        /// </summary>
        internal static Hashtable m_hshTabNameMap;

        public delegate void PopulateFolderItems(int count);
        public event PopulateFolderItems PopulateItems;

        /// <summary>
        /// Runs once before the first use of the class, so both registries exist before the catalog
        /// parse adds to them.
        /// </summary>
        static EdbTable()
        {
            m_hshEDBTable = new Hashtable();
            m_hshTabNameMap = new Hashtable();
        }

        /// <summary>
        /// Default Constructor of the class 'EdbTable'.
        /// </summary>
        internal EdbTable()
        {
            // Runs the log4net XML configuration on each construction, which includes every table
            // object created while parsing the catalog.
            log4net.Config.XmlConfigurator.Configure();
            this.m_intItemCount = 0;
            this.m_strTableName = null;
            this.m_strTemplateTabName = null;

            this.m_i32TableId = 0;
            this.m_intColCnt = 0;
            this.m_i32BitColCnt = 0;
            this.m_i32VarColCnt = 0;
            this.m_i32TagColCnt = 0;

            // Column collections stay null here. GetMSysObjectRecord creates them whenever it
            // registers a table, and GetTableRecord reads them without a null check.
            this.m_arlColumns = null;
            this.m_arlVarColumns = null;
            this.m_hshLongValLeafPages = new Hashtable();
            this.m_arlPages = null;
        }

        /// <summary>
        /// Returns true once the file is open. The page list is stored first, so it is kept even
        /// when opening fails; any exception is swallowed and gives false.
        /// </summary>
        internal bool Init(ArrayList p_objLeafPgLst)
        {
            bool functionReturnValue = false;

            try
            {
                // The reader is static and shared by every table. Each Init closes the previous
                // one and opens a new one.
                this.m_arlPages = p_objLeafPgLst;
                if (m_objEdbBinReader != null)
                    m_objEdbBinReader.Close();
                // FileShare.Read lets other readers open the same file while this reader holds it.
                m_objEdbBinReader = new BinaryReader(new FileStream(EdbEngine.m_strEdbPath, FileMode.Open,
                    FileAccess.Read, FileShare.Read));
                functionReturnValue = true;
            }
            catch (Exception)
            {
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Chooses an object kind from the table name (and, for message tables, from p_strType or
        /// the folder's container class), fills it from the column dictionary, and stores or
        /// registers it in a static collection of that kind. Each list in the dictionary is read at
        /// index 0, the value decoded with the layout table's columns. Any exception is logged and
        /// the record produces no object.
        /// </summary>
        private bool CreatePublicObject(ref EdbTable p_objTable, ref Dictionary<string, ArrayList> p_dictColVal, ref string p_strType)
        {
            bool functionReturnValue = false;
            EdbMailbox objMailbox = null;
            EdbFolder objFolder = null;
            EdbMessage objMessage = null;
            EdbAttachment objAttachment = null;
            EdbContact objContact = null;
            EdbCalendar objCalendar = null;
            EdbJounal objJournal = null;
            EdbNote objNote = null;
            EdbTask objTask = null;
            string strKey = "";
            string strMessageKey = "";
            string strTableName = null;
            ArrayList arlValues = null;
            int i32IndexKey;
            string strContainerClass;

            try
            {
                // All tables named Folders- plus a suffix share the Folders case.
                strTableName = p_objTable.m_strTableName;
                if (p_objTable.m_strTableName.StartsWith("Folders-"))
                {
                    strTableName = "Folders";
                }
                //For Msg Attachments, we have table name "Body-".
                else if (p_objTable.m_strTableName.StartsWith("Body-"))
                {
                    // A Body- table row becomes a 2010 attachment, an embedded attachment or a
                    // message, depending on the first value of L3705. Example: value 1 on a 32K
                    // page gives 2k10_Attach, value 1 on an 8K page gives Msg, and value 5 on any
                    // page gives 2k10_Attach_Embedded.
                    if (p_dictColVal.ContainsKey("L3705")) //This is the Attachment Method column, populated during scan
                    {
                        EdbEngine.m_objLogFile.Debug("L3705 present");
                        arlValues = (ArrayList)p_dictColVal["L3705"];
                        EdbEngine.m_objLogFile.Debug("L3705 Value " + arlValues[0]);
                        if (arlValues[0] != null && arlValues[0].ToString() == "1" &&
                            EdbFileHeader.m_intPageSize == 32 * 1024)
                        {
                            strTableName = "2k10_Attach";
                        }
                        else if (arlValues[0] != null && arlValues[0].ToString() == "5")
                        {
                            // Embedded attachments have value 5 in 2010.
                            strTableName = "2k10_Attach_Embedded";
                        }
                        else
                        {
                            strTableName = "Msg";
                        }
                        EdbEngine.m_objLogFile.Debug("key " + strTableName);
                    }
                    else
                    {
                        EdbEngine.m_objLogFile.Debug("L3705 not present");
                        strTableName = "Msg";
                    }
                }
                // Table names that match no case fall to default, which builds an item only when
                // the row's Q6748 value is a folder id found in FolderIdToMailboxMap.
                switch (strTableName)
                {
                    case "Mailbox":
                        objMailbox = new EdbMailbox();
                        objMailbox.SetFields(ref p_dictColVal);
                        break;
                    case "Folders":
                        objFolder = new EdbFolder(false);
                        objFolder.SetFields(ref p_dictColVal);
                        break;
                    case "Msg":
                        // p_strType is the string GetTableRecord received. A value that matches
                        // none of these cases, null included, leaves the row without an object;
                        // ReadLeafPagesForTable passes null.
                        switch (p_strType)
                        {
                            case "IPM.Note":
                                objMessage = new EdbMessage();
                                // When FindRecord supplied a MsgParam, its partial flag, sender
                                // name and subject are put on the message before the record's own
                                // fields are applied.
                                if (m_objParam != null)
                                {
                                    objMessage.IsPartial = m_objParam.boolIsPartial;
                                    objMessage.From = new EdbRecipient();
                                    objMessage.From.strName = m_objParam.strFrom;
                                    objMessage.strSubject = m_objParam.strSubject;
                                }
                                if (p_dictColVal != null)
                                {
                                    objMessage.SetMessageTableFields(ref p_dictColVal, ref p_objTable.m_strTableName, out strMessageKey);
                                    if (p_dictColVal.ContainsKey("N67b0")) //EntryID.
                                    {
                                        arlValues = (ArrayList)p_dictColVal["N67b0"];
                                        strKey = arlValues[0].ToString();
                                        i32IndexKey = 0;
                                        // The map may already hold an int under this entry id. A
                                        // non-zero int makes the slot take a string instead of the
                                        // object: strMessageKey when the setter returned one,
                                        // otherwise the result of ConvertEdbMsgToEML. Example:
                                        // map[key] = 3 with strMessageKey empty stores
                                        // ConvertEdbMsgToEML(""). A stored value that is not an
                                        // int makes the cast throw, and the outer catch logs it.
                                        if (EdbMessage.m_hshMessageMap.ContainsKey(strKey))
                                        {
                                            i32IndexKey = (int)EdbMessage.m_hshMessageMap[strKey];
                                        }
                                        if (strKey != "" && i32IndexKey != 0)
                                        {
                                            // A message not held in the STM file is written to an
                                            // EML of its own.
                                            EdbMessage.m_hshMessageMap[strKey] = strMessageKey != "" ? strMessageKey : objMessage.ConvertEdbMsgToEML(strMessageKey);
                                        }
                                        else
                                        {
                                            // Otherwise the message object itself is stored,
                                            // replacing whatever the key held.
                                            EdbMessage.m_hshMessageMap[strKey] = objMessage;
                                        }
                                    }
                                }
                                break;
                            case "IPM.Contact":
                                objContact = new EdbContact();
                                // Contacts use the 2010 setter only on 32K pages; 4K, 8K and 16K
                                // pages use the older setter.
                                if (EdbFileHeader.m_intPageSize == 32 * 1024)
                                {
                                    objContact.SetMessageTableFields_2010(ref p_dictColVal, ref p_objTable.m_strTableName);
                                }
                                else
                                    objContact.SetMessageTableFields(ref p_dictColVal, ref p_objTable.m_strTableName);
                                // Items of each kind are filed by their N67b0 value; an empty
                                // value leaves the object out of the map.
                                if (p_dictColVal.ContainsKey("N67b0"))
                                {
                                    arlValues = (ArrayList)p_dictColVal["N67b0"];
                                    strKey = arlValues[0].ToString();
                                    if (strKey != "")
                                    {
                                        EdbContact.m_hshContactMap[strKey] = objContact;
                                    }
                                }
                                break;
                            case "IPM.Appointment":
                                objCalendar = new EdbCalendar();
                                // Page size picks the calendar setter: 4K uses the 2003 one, 8K
                                // the 2007 one, and every other size, 16K and 32K included, the
                                // 2010 one.
                                if (EdbFileHeader.m_intPageSize == 4 * 1024)
                                {
                                    //Msg_2003
                                    objCalendar.SetMessageTableFields_2003(ref p_dictColVal, ref p_objTable.m_strTableName);
                                }
                                else if (EdbFileHeader.m_intPageSize == 8 * 1024)
                                {
                                    objCalendar.SetMessageTableFields_2007(ref p_dictColVal, ref p_objTable.m_strTableName);
                                }
                                else
                                {
                                    //Mgs_2010
                                    objCalendar.SetMessageTableFields_2010(ref p_dictColVal, ref p_objTable.m_strTableName);
                                }
                                if (p_dictColVal.ContainsKey("N67b0"))
                                {
                                    arlValues = (ArrayList)p_dictColVal["N67b0"];
                                    strKey = arlValues[0].ToString();
                                    if (strKey != "")
                                    {
                                        EdbCalendar.m_hshCalendarMap[strKey] = objCalendar;
                                    }
                                }
                                break;
                            case "IPM.Journal":
                                objJournal = new EdbJounal();
                                // Journals, and sticky notes below, use the older setter on 4K and
                                // 8K pages and the 2010 setter otherwise.
                                if (EdbFileHeader.m_intPageSize == 4 * 1024 || EdbFileHeader.m_intPageSize == 8 * 1024)
                                    objJournal.SetMessageTableFields(ref p_dictColVal, ref p_objTable.m_strTableName);
                                else
                                    objJournal.SetMessageTableFields_2010(ref p_dictColVal, ref p_objTable.m_strTableName);
                                if (p_dictColVal.ContainsKey("N67b0"))
                                {
                                    arlValues = (ArrayList)p_dictColVal["N67b0"];
                                    strKey = arlValues[0].ToString();
                                    if (strKey != "")
                                    {
                                        EdbJounal.m_hshJournalMap[strKey] = objJournal;
                                    }
                                }
                                break;
                            case "IPM.Task":
                                objTask = new EdbTask();
                                // Tasks switch to the 2010 setter only on 32K pages, so 16K pages
                                // get the older one.
                                if (EdbFileHeader.m_intPageSize == 32 * 1024)
                                    objTask.SetMessageTableFields_2010(ref p_dictColVal, ref p_objTable.m_strTableName);
                                else
                                    objTask.SetMessageTableFields(ref p_dictColVal, ref p_objTable.m_strTableName);
                                if (p_dictColVal.ContainsKey("N67b0"))
                                {
                                    arlValues = (ArrayList)p_dictColVal["N67b0"];
                                    strKey = arlValues[0].ToString();
                                    if (strKey != "")
                                    {
                                        EdbTask.m_hshTaskMap[strKey] = objTask;
                                    }
                                }
                                break;
                            case "IPM.StickyNote":
                                objNote = new EdbNote();

                                if (EdbFileHeader.m_intPageSize == 4 * 1024 || EdbFileHeader.m_intPageSize == 8 * 1024)
                                    objNote.SetMessageTableFields(ref p_dictColVal, ref p_objTable.m_strTableName);
                                else
                                    objNote.SetMessageTableFields_2010(ref p_dictColVal, ref p_objTable.m_strTableName);
                                if (p_dictColVal.ContainsKey("N67b0"))
                                {
                                    arlValues = (ArrayList)p_dictColVal["N67b0"];
                                    strKey = arlValues[0].ToString();
                                    if (strKey != "")
                                    {
                                        EdbNote.f_hshNoteMap[strKey] = objNote;
                                    }
                                }
                                break;
                        }
                        break;
                    // Attachment rows of tables 1-23, 1-A and 1-24 are filled with SetFields and
                    // filed by the first Q3f88 value when it is present and not empty.
                    case "1-23":
                        objAttachment = new EdbAttachment();
                        objAttachment.SetFields(ref p_dictColVal);
                        if (p_dictColVal.ContainsKey("Q3f88"))
                        {
                            arlValues = (ArrayList)p_dictColVal["Q3f88"];
                            if (arlValues != null && arlValues[0] != null)
                            {
                                strKey = arlValues[0].ToString();
                                if (strKey != "")
                                {
                                    EdbAttachment.m_hshAttachmentMap[strKey] = objAttachment;
                                }
                            }
                        }
                        break;
                    // SetFields_2010 also receives the table object. The attachment is filed by
                    // Q674a, and both the added and the empty-key outcomes are logged at Error
                    // level.
                    case "2k10_Attach":
                        objAttachment = new EdbAttachment();
                        objAttachment.SetFields_2010(ref p_dictColVal, p_objTable);

                        if (p_dictColVal.ContainsKey("Q674a"))
                        {
                            arlValues = (ArrayList)p_dictColVal["Q674a"];
                            if (arlValues != null && arlValues[0] != null)
                            {
                                strKey = arlValues[0].ToString();
                                if (strKey != "")
                                {
                                    EdbAttachment.m_hshAttachmentMap[strKey] = objAttachment;
                                    EdbEngine.m_objLogFile.Error("Attachment added " + objAttachment.m_strAttachmentFileName);
                                }
                                else
                                {
                                    EdbEngine.m_objLogFile.Error("Q674a is empty");
                                }
                            }
                        }
                        break;
                    // IsEmbedded is set before SetFields_2010 runs; this case stores the
                    // attachment in no map.
                    case "2k10_Attach_Embedded":
                        objAttachment = new EdbAttachment();
                        objAttachment.IsEmbedded = true;
                        objAttachment.SetFields_2010(ref p_dictColVal, p_objTable);
                        break;
                    case "1-A":
                        objAttachment = new EdbAttachment();
                        objAttachment.SetFields(ref p_dictColVal);
                        if (p_dictColVal.ContainsKey("Q3f88"))
                        {
                            arlValues = (ArrayList)p_dictColVal["Q3f88"];
                            if (arlValues != null && arlValues[0] != null)
                            {
                                strKey = arlValues[0].ToString();
                                if (strKey != "")
                                {
                                    EdbAttachment.m_hshAttachmentMap[strKey] = objAttachment;
                                }
                            }
                        }
                        break;
                    case "1-24":
                        objAttachment = new EdbAttachment();
                        objAttachment.SetFields(ref p_dictColVal);
                        if (p_dictColVal.ContainsKey("Q3f88"))
                        {
                            arlValues = (ArrayList)p_dictColVal["Q3f88"];
                            if (arlValues != null && arlValues[0] != null)
                            {
                                strKey = arlValues[0].ToString();
                                if (strKey != "")
                                {
                                    EdbAttachment.m_hshAttachmentMap[strKey] = objAttachment;
                                }
                            }
                        }
                        break;
                    default:
                        // Any other table: the first Q6748 value is taken as a folder id, and only
                        // ids present in FolderIdToMailboxMap lead to an item.
                        if (p_dictColVal.ContainsKey("Q6748"))
                        {
                            arlValues = (ArrayList)p_dictColVal["Q6748"];
                            string strEntryId = "";
                            // The Count test guards the index 0 read on an empty list.
                            if (arlValues.Count != 0 && EdbFolder.FolderIdToMailboxMap.Contains(arlValues[0]))
                            {
                                //OK, this is mailbox item.

                                EdbFolder objEdbFolder2 = null;

                                //For embedded EDBs, need to handle differently
                                if (EdbEngine.isPublicFolderScan)
                                {
                                    EDBPublicFolder objPublicFolderStore =
                                        (EDBPublicFolder)EDBPublicFolder.hshEDBPublicFolder[0];
                                    objEdbFolder2 = (EdbFolder)objPublicFolderStore.PublicFolders[arlValues[0]];
                                }
                                else
                                {
                                    if (EdbFolder.FolderIdToMailboxMap.Contains(arlValues[0]))
                                    {
                                        //This is a mailbox item
                                        object objMailboxId = EdbFolder.FolderIdToMailboxMap[arlValues[0]];
                                        EdbMailbox objMailboxReference = (EdbMailbox)EdbMailbox.hshMailbox[objMailboxId];
                                        objEdbFolder2 = (EdbFolder)objMailboxReference.MailBoxFolders[arlValues[0]];
                                    }
                                }

                                strContainerClass = objEdbFolder2.strContainerClass;
                                // The folder's container class picks the item kind, and a class
                                // not listed becomes a plain message. These items are registered
                                // with AddItemToGlobalHash instead of a map keyed by N67b0.
                                switch (strContainerClass)
                                {
                                    case "IPF.Appointment":
                                        objCalendar = new EdbCalendar();
                                        // Same page size split as the IPM.Appointment case; the
                                        // 2003 path gets the empty strEntryId where the others get
                                        // the table name.
                                        if (EdbFileHeader.m_intPageSize == 4 * 1024)
                                        {
                                            //Msg_2003
                                            objCalendar.SetMessageTableFields_2003(
                                                ref p_dictColVal, ref strEntryId);
                                        }
                                        else if (EdbFileHeader.m_intPageSize == 8 * 1024)
                                        {
                                            objCalendar.SetMessageTableFields_2007(
                                                ref p_dictColVal, ref p_objTable.m_strTableName);
                                        }
                                        else
                                        {
                                            //Mgs_2010
                                            objCalendar.SetMessageTableFields_2010(
                                                ref p_dictColVal, ref p_objTable.m_strTableName);
                                        }
                                        objCalendar.AddItemToGlobalHash();
                                        break;
                                    case "IPF.Contact":
                                        objContact = new EdbContact();
                                        if (32 * 1024L == EdbFileHeader.m_intPageSize)
                                            objContact.SetMessageTableFields_2010(
                                                ref p_dictColVal, ref strEntryId);
                                        else
                                            objContact.SetMessageTableFields(
                                                ref p_dictColVal, ref strEntryId);
                                        objContact.AddItemToGlobalHash();
                                        break;
                                    case "IPF.StickyNote":
                                        objNote = new EdbNote();
                                        // Sticky notes, journals and tasks in this branch use the
                                        // older setter at every page size.
                                        objNote.SetMessageTableFields(
                                            ref p_dictColVal, ref strEntryId);
                                        objNote.AddItemToGlobalHash();
                                        break;
                                    case "IPF.Note":
                                        objMessage = new EdbMessage();
                                        objMessage.SetFields(ref p_dictColVal);
                                        objMessage.AddItemToGlobalHash();
                                        break;
                                    case "IPF.Journal":
                                        objJournal = new EdbJounal();
                                        objJournal.SetMessageTableFields(
                                            ref p_dictColVal, ref strEntryId);
                                        objJournal.AddItemToGlobalHash();
                                        break;
                                    case "IPF.Task":
                                        objTask = new EdbTask();
                                        objTask.SetMessageTableFields(
                                            ref p_dictColVal, ref strEntryId);
                                        objTask.AddItemToGlobalHash();
                                        break;
                                    default:
                                        objMessage = new EdbMessage();
                                        objMessage.SetFields(ref p_dictColVal);
                                        objMessage.AddItemToGlobalHash();
                                        break;
                                }
                            }
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with their stack trace and not rethrown, so one bad row does
                // not stop the page scan.
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Scans the Flag and TagValue Bytes at the End of a Page Tag.
        /// </summary>
        internal static bool ScanPageTag(ref byte[] f_btTag, out short f_i16RecOff,
            out short f_i16ValFlg, out short f_i16Size)
        {
            // Returns false only when an exception is thrown, such as for a tag array shorter than
            // four bytes; the outputs then keep what was set before the failure.
            bool FunctionReturnValue = false;
            f_i16RecOff = 0;
            f_i16ValFlg = 0;
            f_i16Size = 0;

            try
            {
                // For 16K and 32K tags, the offset is the low 7 bits of byte 3 above byte 2, and
                // the size is the low 7 bits of byte 1 above byte 0. The flag stays 0 because
                // callers read it from the record itself. Example: bytes 10 00 34 82 give size
                // 0x0010 = 16 and offset 0x0234 = 564.
                if (EdbFileHeader.m_intPageSize == 32 * 1024 || EdbFileHeader.m_intPageSize == 16 * 1024)
                {
                    //64-bit Offset Value, Upper 2 bytes.
                    f_i16RecOff = (short)(f_btTag[3] & 127);
                    f_i16RecOff = (short)(f_i16RecOff << 8);
                    f_i16RecOff = (short)(f_i16RecOff | f_btTag[2]);

                    f_i16Size = (short)(f_btTag[1] & 127);
                    f_i16Size = (short)(f_i16Size << 8);
                    f_i16Size = (short)(f_i16Size | f_btTag[0]);
                    FunctionReturnValue = true;
                }
                else
                {
                    //Offset Value
                    f_i16RecOff = (short)(f_btTag[3] & 31);
                    // Smaller pages: the offset uses the low 5 bits of byte 3 with byte 2, the
                    // flag is the top 3 bits of byte 3, and the size is bytes 1 and 0 in full.
                    // Example: byte 3 = 0xA1 and byte 2 = 0x20 give offset 0x120 = 288 and flag 5,
                    // which has both the 0x4 bit and the 0x1 bit set.
                    f_i16RecOff = (short)(f_i16RecOff << 8);
                    f_i16RecOff = (short)(f_i16RecOff | f_btTag[2]);

                    //Flag Value
                    f_i16ValFlg = (short)(f_btTag[3] & 224);
                    f_i16ValFlg = (short)(f_i16ValFlg >> 5);

                    f_i16Size = f_btTag[1];
                    f_i16Size = (short)(f_i16Size << 8);
                    f_i16Size = (short)(f_i16Size | f_btTag[0]);
                    FunctionReturnValue = true;
                }
            }
            catch (Exception)
            {
            }

            return FunctionReturnValue;
        }

        /// <summary>
        /// Decodes every record on each listed leaf page: catalog rows when this is MSysObjects,
        /// data rows otherwise. An error on one tag or one page is logged at Debug level and the
        /// scan goes on; true is returned once the list has been walked. A null list throws on
        /// enumeration, which the outer catch logs, giving false.
        /// </summary>
        internal bool ReadLeafPagesForTable(ref ArrayList p_objLeafPgLst)
        {

            bool functionReturnValue = false;

            string strPrevTabName = null;

            m_intItemCount = 0; //Make sure the item count is set at '0' always.
            try
            {
                foreach (var current in p_objLeafPgLst)
                {
                    MemoryStream objStream = null;
                    BinaryReader objBinRead = null;
                    try
                    {
                        // The list holds boxed page numbers, unboxed here; page loads go through
                        // the shared static reader.
                        EdbPage objEdbPg = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, (int)current);

                        // A tag count above 1000 is taken as an unusable page header, and the page
                        // is skipped.
                        if (objEdbPg.m_pgHead.TagMicFree > 1000)
                        {
                            continue;
                        }

                        // Tags are 4-byte entries stored backwards from the end of the page body.
                        // Starting at 8, with i32Count at 1, skips tag 0 in the last four bytes,
                        // which the key lookups read as the page's common key. Example: tag 3 lies
                        // at body size minus 16.
                        int i32RecOffset = 8;
                        int i32Count = 1;
                        short i16RecOff = 0;
                        short i16TagFlg = 0;
                        short i16Size = 0;
                        byte[] btTag = new byte[4];
                        byte[] btRowData = objEdbPg.pageBody;
                        objStream = new MemoryStream(btRowData);
                        objBinRead = new BinaryReader(objStream);

                        // Runs for tags 1 up to TagMicFree - 1.
                        while (i32Count < objEdbPg.m_pgHead.TagMicFree)
                        {
                            try
                            {
                                objBinRead.BaseStream.Seek(EdbFileHeader.m_intPgBodySize - i32RecOffset,
                                                           SeekOrigin.Begin);
                                btTag = objBinRead.ReadBytes(4);
                                if (ScanPageTag(ref btTag, out i16RecOff, out i16TagFlg, out i16Size))
                                {
                                    // Offsets at or beyond the page size are skipped rather than
                                    // read.
                                    if (i16RecOff < EdbFileHeader.m_intPageSize)
                                    {
                                        // strPrevTabName starts null and reaches
                                        // CreatePublicObject as the record type, so rows that
                                        // resolve to the Msg case get no item when scanned here.
                                        if (this.m_strTableName == "MSysObjects")
                                            GetMSysObjectRecord(ref objEdbPg, i16RecOff, i16Size, i16TagFlg);
                                        else
                                            GetTableRecord(ref objEdbPg, ref i16RecOff, ref i16TagFlg, ref i16Size,
                                                           ref strPrevTabName);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                EdbEngine.m_objLogFile.Debug(ex.Message);
                                EdbEngine.m_objLogFile.Debug(ex.StackTrace.ToString());
                                EdbEngine.m_objLogFile.Debug("REC_COUNT " + objEdbPg.m_pgHead.TagMicFree.ToString());
                                EdbEngine.m_objLogFile.Debug("REC_NO " + i32RecOffset.ToString());
                            }
                            // Advances even after a failed tag, so one bad entry cannot stall the
                            // loop.
                            i32RecOffset = i32RecOffset + 4;
                            i32Count = i32Count + 1;
                        }
                    }
                    catch (Exception ex)
                    {
                        EdbEngine.m_objLogFile.Debug(ex.Message);
                        EdbEngine.m_objLogFile.Debug(ex.StackTrace.ToString());
                    }
                    finally
                    {
                        // Closes this page's in-memory reader; the shared file reader stays open.
                        if (objBinRead != null)
                            objBinRead.Close();
                    }
                }

                functionReturnValue = true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return functionReturnValue;
        }

        #region "Read TABLE "
        /// <summary>
        /// Builds the table's leaf page list, reopens the shared reader through Init and, when
        /// p_blIsDeepRead is set, decodes every record on those pages. True means no exception
        /// reached this method; the results of Init and ReadLeafPagesForTable are not checked.
        /// </summary>
        internal bool ReadTable(bool p_blIsDeepRead)
        {
            bool functionReturnValue = false;

            B_PlusTree objPlusTree = null;
            ArrayList arlPages = null;
            try
            {
                //Step 1. Create 'B_PlusTree' class instance.
                objPlusTree = new B_PlusTree();
                m_intItemCount = 0; //Make sure the item count is set at '0' always.

                // Logs the table name at Error level on every call.
                EdbEngine.m_objLogFile.Error(this.m_strTableName);
                //Step 2. Traverse the B+Tree for this particular table.
                if (this.m_strTableName != "Msg"
                    && this.m_strTableName != "1-23"
                    && this.m_strTableName != "1-24"
                    && this.m_strTableName != "1-A"
                    && !this.m_strTableName.StartsWith("Body-"))
                    arlPages = objPlusTree.TraverseBTree(this.m_i32RootPgNo);

                // For Msg, 1-23, 1-24, 1-A and Body- tables no tree traversal happens, so Init
                // stores null and a deep read of them finds no pages. Their records are read one
                // key at a time through FindRecord.
                Init(arlPages);

                //Step 3. Read the Leaf Pages.
                if (p_blIsDeepRead)
                    ReadLeafPagesForTable(ref arlPages);

                functionReturnValue = true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }

            return functionReturnValue;
        }

        #endregion "Read TABLE "

        /// <summary>
        /// Returns the top three bits of a 16-bit tag word. Example: 0x8123 gives 4, the bit after
        /// which the record readers expect a prefix count, and 0x4000 gives 2, the bit that makes
        /// them skip the record.
        /// </summary>
        internal static int GetPageTagFlag(ref ushort p_ui16Tag)
        {
            ushort ui16Flag = 0;
            try
            {
                ui16Flag = (ushort)(p_ui16Tag & 57344);
                ui16Flag >>= 13;
            }
            catch (Exception)
            {
            }

            return ui16Flag;
        }

        /// <summary>
        /// Parses one catalog row at p_intRecOffset in the page body. The fixed part gives table
        /// id, row kind (1 table, 2 column, 4 long value), column id, root page or column type,
        /// length, flags and locale; the variable part gives names and defaults. A table row
        /// registers or updates an EdbTable, a column row adds an EdbColumn to its table, and a
        /// long value row sets the table's long value root. On failure the registries keep whatever
        /// was added before it.
        /// </summary>
        private bool GetMSysObjectRecord(ref EdbPage p_strtPage, int p_intRecOffset, int p_intSize, short p_i16TagFlg)
        {
            bool functionReturnValue = false;
            EdbTable objEdbTable = null;
            EdbColumn objColumn = null;

            byte[] btRowData = p_strtPage.pageBody;
            int i32RecOffset = 0;
            short i16Size = 0;
            System.IO.Stream Stream = new System.IO.MemoryStream(btRowData);
            BinaryReader objBinRead = new BinaryReader(Stream);

            short i16FixedVarColCount = 0;
            short i16VarColCount = 0;
            byte ui8VarOffsetSize = 0;
            short ui16NoOfVarCols = 0;

            int i32ColIdx = 0;
            int i32ColDefTableId = 0;
            short i16FixedColDataOff = 0;
            short i16ValueFlags = 0;
            byte[] btColData; //Data that is stored

            int i32EntryCount = 0;
            int i32VarOffset = 0;
            int i32Value = 0;

            try
            {
                // Here the reader runs over the page body itself, so every later seek adds
                // p_intRecOffset.
                objBinRead.BaseStream.Seek(p_intRecOffset, SeekOrigin.Begin); //REcord offset + size of tag

                // On 16K and 32K pages the tag carries no flags, so they come from the top three
                // bits of the record's first word; the position is then stepped back so that word
                // is read again as data.
                if (EdbFileHeader.m_intPageSize == 32 * 1024 || EdbFileHeader.m_intPageSize == 16 * 1024)
                {
                    ushort u16Tag = objBinRead.ReadUInt16();
                    p_i16TagFlg = (short)GetPageTagFlag(ref u16Tag);
                    objBinRead.BaseStream.Position = objBinRead.BaseStream.Position - 2;
                }

                // Rows with flag bit 0x2 are left unparsed.
                if ((p_i16TagFlg & 0x2) == 0x2)
                {
                    objBinRead.Close();
                    return functionReturnValue;
                }

                if ((p_i16TagFlg & 0x4) == 0x4) // v value
                {
                    // With flag bit 0x4 the record starts with a prefix count; it is consumed
                    // here, and its value is replaced by the key size read next.
                    i16Size = (short)(objBinRead.ReadInt16() & 0x1FFF);
                }

                //read the common page key value
                i16Size = (short)(objBinRead.ReadInt16()); // key size
                i16Size &= (short)(0x1FFF);
                byte[] btKey = objBinRead.ReadBytes(i16Size);
                i16FixedVarColCount = objBinRead.ReadByte(); // last fixed column id
                i16VarColCount = objBinRead.ReadByte(); // last variable column id
                // Variable ids start at 128, so the count is last id + 1 - 128. Example: last
                // variable id 130 gives 3 values, and 127 gives 0.
                ui16NoOfVarCols = (short)(i16VarColCount + 1 - 128);
                // Offset of the variable-length area, counted from the byte after the key; used in
                // the seek below.
                i16ValueFlags = objBinRead.ReadInt16(); // Variable data begin offset

                // Length of what precedes the column header. Example: key size 10 gives 14 with
                // flag 0x4 and 12 without it.
                if ((p_i16TagFlg & 0x4) == 0x4) // v value
                {
                    i32RecOffset = 4 + i16Size; // 4 = tag [2 bytes] + size [2 bytes]
                }
                else
                {
                    i32RecOffset = 2 + i16Size; // key size [2 bytes]
                }

                i32ColIdx = 1;
                // Fixed columns 1 to the row's last fixed id are read in order with fixed widths:
                // 4 bytes for ids 1, 3 to 7 and 10, 2 bytes for ids 2 and 9, and 1 byte for id 8.
                // Ids above 10 are not read.
                while (i32ColIdx <= i16FixedVarColCount)
                {
                    switch (i32ColIdx)
                    {
                        case 1: // table id
                            i32ColDefTableId = objBinRead.ReadInt32();
                            break;
                        case 2: // 1 = table, 2 = column, 4 = long value
                            i16FixedColDataOff = objBinRead.ReadInt16();
                            // Kind 1 is a table row: the table is created with empty collections
                            // on first sight, or the entry made earlier by a column or long value
                            // row is reused.
                            if (i16FixedColDataOff == 1) // table
                            {
                                if (!m_hshEDBTable.Contains(i32ColDefTableId))
                                {
                                    objEdbTable = new EdbTable();
                                    objEdbTable.m_i32TableId = i32ColDefTableId;

                                    objEdbTable.m_arlVarColIdx = new ArrayList();
                                    objEdbTable.m_arlColIdx = new ArrayList();
                                    objEdbTable.m_arlColumns = new ArrayList();
                                    objEdbTable.m_arlVarColumns = new ArrayList();
                                    objEdbTable.m_hshAllColumns = new Hashtable();
                                    objEdbTable.m_hshVarColumns = new Hashtable();
                                    objEdbTable.m_hshTaggedColumns = new Hashtable();
                                    m_hshEDBTable.Add(objEdbTable.m_i32TableId, objEdbTable);
                                }
                                else
                                {
                                    objEdbTable = (EdbTable)m_hshEDBTable[i32ColDefTableId];
                                    objEdbTable.m_i32TableId = i32ColDefTableId;
                                }
                            }
                            else if (i16FixedColDataOff == 2) // column
                            {
                                // Kind 2 is a column row; cases 3 to 7 fill this column only for
                                // that kind.
                                objColumn = new EdbColumn();
                            }
                            break;
                        case 3: // column id
                            // The column id stays in i32EntryCount after the loop; it decides
                            // tagged or variable status and is the key under which the column is
                            // registered.
                            i32EntryCount = objBinRead.ReadInt32();
                            if (i16FixedColDataOff == 2) // column
                            {
                                objColumn.m_i32ColOrder = i32EntryCount;
                            }
                            break;
                        case 4: // EdbPage # or column type
                            // For kind 1 this is the root page, and for kind 2 the column type id;
                            // for kind 4 it stays in i32VarOffset to become the long value root.
                            i32VarOffset = objBinRead.ReadInt32();
                            if (i16FixedColDataOff == 1) // table
                            {
                                objEdbTable.m_i32RootPgNo = i32VarOffset;
                            }
                            else if (i16FixedColDataOff == 2) // column
                            {
                                objColumn.m_strColType = GetDatatype(i32VarOffset);
                                objColumn.m_intTypeId = i32VarOffset;
                            }
                            break;
                        case 5:
                            i32Value = objBinRead.ReadInt32();
                            if (i16FixedColDataOff == 2) // column
                            {
                                objColumn.m_i32Length = i32Value;
                            }
                            break;
                        case 6:
                            i32Value = objBinRead.ReadInt32();
                            if (i16FixedColDataOff == 2) // column
                            {
                                objColumn.m_i32Flag = i32Value;
                            }
                            break;
                        case 7:
                            i32Value = objBinRead.ReadInt32();
                            if (i16FixedColDataOff == 2) // column
                            {
                                objColumn.m_intLocale = i32Value;
                            }
                            break;
                        case 8:
                            // Ids 8 to 10 are read only to move past them; their values are not
                            // kept.
                            ui8VarOffsetSize = objBinRead.ReadByte();
                            break;
                        case 9:
                            i16Size = objBinRead.ReadInt16();
                            break;
                        case 10:
                            i32Value = objBinRead.ReadInt32();
                            break;
                    }
                    i32ColIdx++;
                }

                // Array sizes come from the variable count. A last variable id below 127 gives a
                // negative count, the allocation throws, and the empty catch drops the row.
                i16Size = (short)(ui16NoOfVarCols);
                string[] str1Arr = new string[(int)i16Size];
                ushort[] ui16VarUsageArr = new ushort[(int)i16Size];

                //Positioned at the right place for Variable Length Record.
                objBinRead.BaseStream.Seek(p_intRecOffset + i32RecOffset + i16ValueFlags,
                                           SeekOrigin.Begin);

                ushort ui16Tag = 0;
                ushort ui16TagPrevValue = 0;
                i32ColIdx = 0;
                while (i32ColIdx < i16Size)
                {
                    // Each entry is the end offset of one value, and sizes are differences of
                    // consecutive ends. Entries with bit 0x8000 set keep size 0 and do not move
                    // the previous end. Example: ends 8, 20, 26 give sizes 8, 12 and 6.
                    ui16Tag = objBinRead.ReadUInt16();
                    if ((ushort)(ui16Tag & 0x8000) != 0x8000)
                    {
                        if (i32ColIdx != 0)
                            ui16VarUsageArr[i32ColIdx] = (ushort)(ui16Tag - ui16TagPrevValue);
                        else
                            ui16VarUsageArr[i32ColIdx] = ui16Tag;

                        ui16TagPrevValue = ui16Tag;
                    }
                    i32ColIdx++;
                }

                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                UnicodeEncoding unicodeEncoding = new UnicodeEncoding();

                i32ColIdx = 0;
                while (i32ColIdx < i16Size)
                {
                    // Values follow the offset table back to back. The fourth value of a column
                    // row is decoded as UTF-16, and every other value as ASCII.
                    btColData = objBinRead.ReadBytes(ui16VarUsageArr[i32ColIdx]);
                    if (i16FixedColDataOff == 2 && i32ColIdx == 3)
                        str1Arr[i32ColIdx] = unicodeEncoding.GetString(btColData);
                    else
                        str1Arr[i32ColIdx] = asciiEncoding.GetString(btColData);
                    i32ColIdx++;
                }

                if (i16FixedColDataOff == 1) //table
                {
                    // Table rows: value 0 is the table name.
                    objEdbTable.m_strTableName = str1Arr[0];
                    // The template table name is the third variable value and exists only when the
                    // row has at least 3 variable columns and it is not empty.
                    if (i16Size >= 3 && str1Arr[2] != "")
                    {
                        objEdbTable.m_strTemplateTabName = str1Arr[2];
                    }
                    // The name map is written for every table row, so a later row with the same
                    // name points the name at its own id.
                    m_hshTabNameMap[objEdbTable.m_strTableName] = objEdbTable.m_i32TableId;
                }
                else if (i16FixedColDataOff == 2) //column
                {
                    // Column rows: value 0 is the name, and value 3, when present, is the default
                    // used for columns absent from a record.
                    objColumn.m_strColName = str1Arr[0];
                    if (str1Arr.Length >= 4)
                        objColumn.m_strDefualt = str1Arr[3];

                    // Ids 256 to 65535 are tagged, 128 to 255 are variable, and anything lower is
                    // fixed.
                    if (i32EntryCount >= 256 && i32EntryCount <= 65535)
                    {
                        objColumn.m_blIsTagged = true;
                    }
                    else if (i32EntryCount >= 128 && i32EntryCount <= 255)
                    {
                        objColumn.m_blIsVariable = true;
                    }

                    // Runs at most twice: if the column's table is not registered yet, it is
                    // created empty and the loop repeats to add the column to it.
                    do
                    {
                        if (m_hshEDBTable.Contains(i32ColDefTableId))
                        {
                            objEdbTable = (EdbTable)m_hshEDBTable[i32ColDefTableId];
                            // The id lists stay sorted and free of duplicates, so positions match
                            // id order in GetTableRecord.
                            if (!objEdbTable.m_arlColIdx.Contains(i32EntryCount))
                            {
                                objEdbTable.m_arlColIdx.Add(i32EntryCount);
                                objEdbTable.m_arlColIdx.Sort();
                            }
                            // The list and the id map take the column even when the id was seen
                            // before; the map keeps the newest.
                            objEdbTable.m_arlColumns.Add(objColumn);
                            objEdbTable.m_hshAllColumns[i32EntryCount] = objColumn;
                            if (objColumn.m_blIsVariable)
                            {
                                try
                                {
                                    objEdbTable.m_arlVarColumns.Add(objColumn);
                                    objEdbTable.m_hshVarColumns[i32EntryCount] = objColumn;
                                    if (!objEdbTable.m_arlVarColIdx.Contains(i32EntryCount))
                                    {
                                        objEdbTable.m_arlVarColIdx.Add(i32EntryCount);
                                        objEdbTable.m_arlVarColIdx.Sort();
                                    }
                                    objEdbTable.m_i32VarColCnt = objEdbTable.m_i32VarColCnt + 1;
                                }
                                catch (Exception ex)
                                {
                                    EdbEngine.m_objLogFile.Debug(ex.Message);
                                    EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                }
                            }
                            else if (objColumn.m_blIsTagged)
                            {
                                try
                                {
                                    // Hashtable.Add throws on a repeated tagged id, and the method
                                    // returns false before m_i32TagColCnt and m_intColCnt are
                                    // raised.
                                    objEdbTable.m_hshTaggedColumns.Add(i32EntryCount, objColumn);
                                }
                                catch
                                {
                                    //ID might be already present.
                                    return functionReturnValue;
                                }
                                objEdbTable.m_i32TagColCnt = objEdbTable.m_i32TagColCnt + 1;
                            }
                            objEdbTable.m_intColCnt = objEdbTable.m_intColCnt + 1;
                            break;
                        }
                        else
                        {
                            objEdbTable = new EdbTable();
                            objEdbTable.m_i32TableId = i32ColDefTableId;
                            objEdbTable.m_arlColumns = new ArrayList();
                            objEdbTable.m_arlVarColumns = new ArrayList();
                            objEdbTable.m_arlColIdx = new ArrayList();
                            objEdbTable.m_arlVarColIdx = new ArrayList();
                            objEdbTable.m_hshTaggedColumns = new Hashtable();
                            objEdbTable.m_hshAllColumns = new Hashtable();
                            objEdbTable.m_hshVarColumns = new Hashtable();
                            m_hshEDBTable.Add(objEdbTable.m_i32TableId, objEdbTable);
                        }
                    } while (true);
                }
                else if (i16FixedColDataOff == 4)
                {
                    do
                    {
                        if (m_hshEDBTable.Contains(i32ColDefTableId))
                        {
                            objEdbTable =
                                (EdbTable)m_hshEDBTable[i32ColDefTableId];
                            objEdbTable.m_i32LongValueRoot = i32VarOffset;
                            break;
                        }
                        else
                        {
                            objEdbTable = new EdbTable();
                            objEdbTable.m_i32TableId = i32ColDefTableId;
                            objEdbTable.m_arlColumns = new ArrayList();
                            objEdbTable.m_arlVarColumns = new ArrayList();
                            objEdbTable.m_arlColIdx = new ArrayList();
                            objEdbTable.m_arlVarColIdx = new ArrayList();
                            objEdbTable.m_hshTaggedColumns = new Hashtable();
                            objEdbTable.m_hshAllColumns = new Hashtable();
                            objEdbTable.m_hshVarColumns = new Hashtable();
                            m_hshEDBTable.Add(objEdbTable.m_i32TableId, objEdbTable);
                        }
                    } while (true);
                }

                functionReturnValue = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closes the reader over this page body on every exit once the try has been
                // entered.
                if (objBinRead != null)
                    objBinRead.Close();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Maps the type id from catalog column 4 to the JET type name that the decoders switch on,
        /// so the spellings here must match their case labels. Ids above 17, and negative ids, give
        /// an empty string, which matches no decoder case.
        /// </summary>
        private string GetDatatype(int p_i32TypeId)
        {
            switch (p_i32TypeId)
            {
                case 0:
                    return "JET_coltypNil";
                case 1:
                    return "JET_coltypBit";
                case 2:
                    return "JET_coltypUnsignedByte";
                case 3:
                    return "JET_coltypShort";
                case 4:
                    return "JET_coltypLong";
                case 5:
                    return "JET_coltypCurrency";
                case 6:
                    return "JET_coltypIEEESingle";
                case 7:
                    return "JET_coltypIEEEDouble";
                case 8:
                    return "JET_coltypDateTime";
                case 9:
                    return "JET_coltypBinary";
                case 10:
                    return "JET_coltypText";
                case 11:
                    return "JET_coltypLongBinary";
                case 12:
                    return "JET_coltypLongText";
                case 13:
                    return "JET_coltypSLV";
                case 14:
                    return "JET_coltypUnsignedLong";
                case 15:
                    return "JET_coltypLongLong";
                case 16:
                    return "JET_coltypGUID";
                case 17:
                    return "JET_coltypUnsignedShort";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Decodes one data record at p_intRecOffset into a dictionary of column name to values and
        /// hands it to CreatePublicObject. Order matters: the variable and tagged areas are read
        /// first from their own offsets, then the reader returns to the fixed data and walks all
        /// columns in id order. Returns true when CreatePublicObject was called, and false when the
        /// record is defunct, its template is unknown, or an exception was logged.
        /// </summary>
        private bool GetTableRecord(ref EdbPage objEdbPg, ref short p_intRecOffset, ref short p_i16TagFlg, ref short p_i16Size,
            ref string p_strType)
        {
            bool functionReturnValue = false;
            EdbColumn objColumn = null;
            byte[] btRecord = null;
            short i16CommonKeyPrefix = 0;
            short i16CommonKeySuffix = 0;
            byte[] btKey = null;
            byte[] btData = null;
            MemoryStream objStream = new MemoryStream(objEdbPg.pageBody);
            MemoryStream objRecordStream = null;
            BinaryReader objBinRead = new BinaryReader(objStream);
            BinaryReader objRecordReader = null;
            string[] strVarValues = null;
            string[] strValues = null;
            Hashtable hshOrgTable = null;
            Hashtable hshTaggedValues = null;
            int i32DDHOff = 0;
            byte ui8LastFixedColumnId = 0;
            ushort ui16NoOfVarCols = 0;
            ushort ui16VarOff = 0;
            long EntryBegOffset = 0;
            EdbTable objEdbTable = this;
            // Column name to values: each list holds one entry, or two when a template table adds
            // this table's own value.
            Dictionary<string, ArrayList> dictColVal = new Dictionary<string, ArrayList>();
            EdbTable objTempEdbTable = null;
            try
            {
                // objEdbTable stays this table; objTempEdbTable is the table whose columns
                // describe the record's layout, which differs only when a template name is set.
                objTempEdbTable = objEdbTable = this;
                if (m_strTemplateTabName != null)
                {
                    if (!m_hshTabNameMap.Contains(m_strTemplateTabName))
                    {
                        return functionReturnValue;
                    }
                    // Out-of-order tagged values are collected in hshOrgTable and later matched
                    // against this table's own columns.
                    hshOrgTable = new Hashtable();
                    int iTableId = (int)m_hshTabNameMap[m_strTemplateTabName];
                    objTempEdbTable = ((EdbTable)m_hshEDBTable[iTableId]);
                }
                // The record is copied into its own buffer, so every offset below is relative to
                // the record's first byte.
                objBinRead.BaseStream.Seek(p_intRecOffset, SeekOrigin.Begin); //REcord offset + size of tag
                btRecord = objBinRead.ReadBytes(p_i16Size);
                objRecordStream = new MemoryStream(btRecord);
                objRecordReader = new BinaryReader(objRecordStream);

                // As in GetMSysObjectRecord, large pages take the flags from the record's first
                // word and then step back over it.
                if (EdbFileHeader.m_intPageSize == 32 * 1024 || EdbFileHeader.m_intPageSize == 16 * 1024)
                {
                    ushort ui16Tag = objRecordReader.ReadUInt16();
                    p_i16TagFlg = (short)GetPageTagFlag(ref ui16Tag);
                    objRecordReader.BaseStream.Position = objRecordReader.BaseStream.Position - 2;
                }

                if ((p_i16TagFlg & 0x2) == 0x2)
                {
                    //if defunct bit set, return back
                    objRecordReader.Close();
                    EdbEngine.m_objLogFile.Debug("Defunct record");
                    return functionReturnValue;
                }

                if ((p_i16TagFlg & 0x4) == 0x4) // v value
                {
                    // Prefix count masked to 13 bits; read to move past it.
                    i16CommonKeyPrefix = (short)(objRecordReader.ReadInt16() & 0x1FFF);
                }

                //read the common page key value
                i16CommonKeySuffix = objRecordReader.ReadInt16();
                i16CommonKeySuffix &= (short)(0x1FFF);
                if (i16CommonKeySuffix < 0)
                {
                    //This indicates record corruption.
                    throw new EdbException(0xE0000004U, "Invalid key-size value in record");
                }
                // Key bytes are only moved past; the values come from the column data that
                // follows.
                btKey = objRecordReader.ReadBytes(i16CommonKeySuffix);
                ui8LastFixedColumnId = objRecordReader.ReadByte();
                // Computed into an unsigned 16-bit count: last variable id 130 gives 3, and 127
                // gives 0.
                ui16NoOfVarCols = (ushort)(objRecordReader.ReadByte() + 1 - 128);
                // Offset of the variable area, counted from the byte after the key.
                ui16VarOff = objRecordReader.ReadUInt16();

                // Length of everything before the column header, used to find the variable and
                // tagged areas. Example: key size 6 without flag 0x4 gives 8.
                if ((p_i16TagFlg & 0x4) == 0x4) // v value
                {
                    i32DDHOff = 4 + i16CommonKeySuffix; // 2 byte for TagValue + 2 byte for Key Size
                }
                else
                {
                    i32DDHOff = 2 + i16CommonKeySuffix;// 2 Key size bytes
                }

                //Save State
                EntryBegOffset = objRecordReader.BaseStream.Position;

                // Variable values are decoded with the layout table's columns, in variable id
                // order.
                if (ui16NoOfVarCols > 0)
                {
                    strVarValues = GetVariableColumnValues(ref objRecordReader, ref objTempEdbTable,
                                                ref i32DDHOff, ref ui16VarOff, ref ui16NoOfVarCols);
                }

                // The count is unsigned, so this is the zero case. Without variable values, the
                // tagged area starts where the variable area would begin; with them, the reader
                // already stands after the last variable value.
                if (ui16NoOfVarCols <= 0)
                {
                    i32DDHOff = (i32DDHOff + ui16VarOff);
                    objRecordReader.BaseStream.Position = i32DDHOff;
                }
                else
                {
                    i32DDHOff = (int)objRecordReader.BaseStream.Position;
                }

                //Tagged column offset begins here.
                if (i32DDHOff < p_i16Size)
                {
                    // A tagged area exists only if bytes remain before the record's end. Otherwise
                    // hshTaggedValues stays null and every tagged column reads as Null.
                    hshTaggedValues = GetTaggedColumnValues(ref objRecordReader, ref objTempEdbTable, ref hshOrgTable, ref p_i16Size);
                }

                // One slot per registered column; slot i belongs to the i-th smallest column id.
                strValues = new string[objTempEdbTable.m_intColCnt];

                //Re-Position, to get the fixed column values
                objRecordReader.BaseStream.Seek(EntryBegOffset, SeekOrigin.Begin);

                int iVarColCount = 0;
                for (int iColIdx = 0; iColIdx < objTempEdbTable.m_hshAllColumns.Count; iColIdx++)
                {
                    // Columns are visited in ascending id order, which is the order of fixed
                    // values in the record, so each fixed read continues where the previous one
                    // ended.
                    objColumn = (EdbColumn)objTempEdbTable.m_hshAllColumns[objTempEdbTable.m_arlColIdx[iColIdx]];

                    // Tagged columns take their decoded value, or their default when the record
                    // has no entry for them.
                    if (objColumn.m_blIsTagged)
                    {
                        if (hshTaggedValues == null)
                        {
                            strValues[iColIdx] = "Null";
                        }
                        else if (hshTaggedValues.Contains(objColumn.m_i32ColOrder))
                        {
                            strValues[iColIdx] = hshTaggedValues[objColumn.m_i32ColOrder].ToString();
                        }
                        else
                        {
                            strValues[iColIdx] = objColumn.m_strDefualt;
                        }
                    }
                    else if (objColumn.m_i32ColOrder >= 1 && objColumn.m_i32ColOrder < 128 && objColumn.m_i32ColOrder > ui8LastFixedColumnId)
                    {
                        // A fixed column with an id above the record's last fixed id has no bytes
                        // here and gets its default. Example: with last fixed id 5, column 7 reads
                        // its default.
                        strValues[iColIdx] = objColumn.m_strDefualt;
                    }
                    else
                    {
                        // Fixed values are read at their type's width: 1 byte for bit and unsigned
                        // byte; 2 for short and unsigned short; 4 for long, unsigned long and
                        // single; 8 for currency, double, date and long long; and the column
                        // length for GUIDs.
                        switch (objColumn.m_strColType)
                        {
                            case "JET_coltypBit":
                                byte ui8BitVal = objRecordReader.ReadByte();
                                if (ui8BitVal == 0x00)
                                    strValues[iColIdx] = "false";
                                else
                                    strValues[iColIdx] = "true";
                                break;
                            case "JET_coltypUnsignedByte":
                                ui8BitVal = objRecordReader.ReadByte();
                                strValues[iColIdx] = ui8BitVal.ToString();
                                break;
                            case "JET_coltypShort":
                                short i16ColVal = objRecordReader.ReadInt16();
                                strValues[iColIdx] = i16ColVal.ToString();
                                break;
                            case "JET_coltypLong":
                                int i32ColVal = objRecordReader.ReadInt32();
                                strValues[iColIdx] = i32ColVal.ToString();
                                break;
                            case "JET_coltypCurrency":
                                long i64ColVal = objRecordReader.ReadInt64();
                                strValues[iColIdx] = i64ColVal.ToString();
                                break;
                            case "JET_coltypIEEESingle":
                                float fColVal = objRecordReader.ReadSingle();
                                strValues[iColIdx] = fColVal.ToString();
                                break;
                            case "JET_coltypIEEEDouble":
                                double dColValIEEE = objRecordReader.ReadDouble();
                                strValues[iColIdx] = dColValIEEE.ToString();
                                break;
                            case "JET_coltypDateTime":
                                i64ColVal = objRecordReader.ReadInt64();
                                // The 8 bytes are a FILETIME converted to local time. A value
                                // outside the DateTime range throws, and the outer catch drops the
                                // whole record.
                                DateTime dtDateTime = DateTime.FromFileTime(i64ColVal);
                                strValues[iColIdx] = dtDateTime.ToString();
                                break;
                            case "JET_coltypUnsignedLong":
                                uint ui32ColVal = objRecordReader.ReadUInt32();
                                strValues[iColIdx] = ui32ColVal.ToString();
                                break;
                            case "JET_coltypLongLong":
                                i64ColVal = objRecordReader.ReadInt64();
                                strValues[iColIdx] = i64ColVal.ToString();
                                break;
                            case "JET_coltypGUID":
                                byte[] i64GuidType = objRecordReader.ReadBytes(objColumn.m_i32Length);
                                // new Guid(byte[]) needs exactly 16 bytes, so a column length
                                // other than 16 throws here.
                                Guid f_objGuid = new Guid(i64GuidType);
                                strValues[iColIdx] = f_objGuid.ToString();
                                break;
                            case "JET_coltypUnsignedShort":
                                ushort ui16ColVal = objRecordReader.ReadUInt16();
                                strValues[iColIdx] = ui16ColVal.ToString();
                                break;
                            case "JET_coltypBinary":
                            case "JET_coltypText":
                            case "JET_coltypLongBinary":
                            case "JET_coltypLongText":
                            case "JET_coltypSLV":
                                // Columns with ids of 128 or more take the next decoded variable
                                // value in turn, which pairs with the sorted variable ids. Once
                                // the record's variable values run out, the rest read Null.
                                if (objColumn.m_i32ColOrder >= 128)
                                {
                                    //Variable column.
                                    if (iVarColCount < ui16NoOfVarCols)
                                    {
                                        strValues[iColIdx] = strVarValues[iVarColCount];
                                        iVarColCount += 1;
                                    }
                                    else
                                    {
                                        strValues[iColIdx] = "Null";
                                    }
                                }
                                else if (objColumn.m_strColType == "JET_coltypLongBinary"
                                    ||
                                    objColumn.m_strColType == "JET_coltypBinary"
                                    ||
                                    objColumn.m_strColType == "JET_coltypSLV")
                                {
                                    // Fixed binary columns are read at their declared length and
                                    // stored as hex without separators.
                                    btData = objRecordReader.ReadBytes(objColumn.m_i32Length);
                                    strValues[iColIdx] = BitConverter.ToString(btData).Replace("-", "");
                                }
                                else
                                {
                                    // Fixed text columns are stepped over by their length and keep
                                    // no value.
                                    objRecordReader.BaseStream.Position = objRecordReader.BaseStream.Position + objColumn.m_i32Length;
                                }
                                break;
                            // Types with no decoder, including the empty name from GetDatatype,
                            // read nothing and leave the slot null.
                            default:
                                break;
                        }
                    }

                    // Only the first value for each column name is kept; a later column with the
                    // same name adds nothing.
                    if (!dictColVal.ContainsKey(objColumn.m_strColName))
                    {
                        ArrayList arlValues = new ArrayList();
                        arlValues.Add(strValues[iColIdx]);
                        dictColVal.Add(objColumn.m_strColName, arlValues);
                    }
                }

                //Values of the columns that come from the template table.
                if (objEdbTable.m_strTemplateTabName != null)
                {
                    // Template tables: this table's own columns are looked up in hshOrgTable,
                    // falling back to their defaults, and appended to the lists. A name already
                    // present gets a second entry, so index 0 holds the template-decoded value and
                    // index 1 this table's value; CreatePublicObject reads index 0.
                    string strColValue = "";
                    for (int iColIdx = 0; iColIdx < objEdbTable.m_hshAllColumns.Count; iColIdx++)
                    {
                        objColumn = (EdbColumn)objEdbTable.m_hshAllColumns[objEdbTable.m_arlColIdx[iColIdx]];

                        if (hshOrgTable.ContainsKey(objColumn.m_i32ColOrder))
                        {
                            strColValue = hshOrgTable[objColumn.m_i32ColOrder].ToString();
                        }
                        else
                        {
                            strColValue = objColumn.m_strDefualt;
                        }
                        if (dictColVal.ContainsKey(objColumn.m_strColName))
                        {
                            ArrayList arlValues = dictColVal[objColumn.m_strColName];
                            arlValues.Add(strColValue);
                        }
                        else
                        {
                            ArrayList arlValues = new ArrayList();
                            arlValues.Add(strColValue);
                            dictColVal.Add(objColumn.m_strColName, arlValues);
                        }
                    }
                }

                //Create Public Object. 
                CreatePublicObject(ref objEdbTable, ref dictColVal, ref p_strType);
                functionReturnValue = true;
            }
            catch (EdbException ex)
            {
                // Decoding errors of either kind are logged at Error level, and the record is
                // dropped.
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace.ToString());
            }
            catch (Exception ex) // Read failed.
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            finally
            {
                if (objRecordReader != null)
                    objRecordReader.Close();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Reads the tagged column array of a record and returns the values keyed by column id.
        /// Values of tagged columns that appear out of order are placed in the original-table hash.
        /// </summary>
        private Hashtable GetTaggedColumnValues(ref BinaryReader p_objBinRead, ref EdbTable p_objTable, ref Hashtable p_hshOrgTable,
            ref short p_i16Size)
        {
            Hashtable functionReturnValue = null;
            ushort ui16FirstOffset = 0;
            int i32TagBegOffset = 0;
            try
            {
                // Start of the tagged area within the record; the last value's size is measured
                // from it.
                i32TagBegOffset = (int)p_objBinRead.BaseStream.Position;
                p_objBinRead.ReadUInt16();
                // The area begins with 4-byte entries of id and offset, followed by the data. The
                // first entry's offset, masked to 14 bits, equals the size of the entry table.
                // Example: 0x000C gives 3 entries.
                ui16FirstOffset = p_objBinRead.ReadUInt16();
                functionReturnValue = new Hashtable();

                //The offset of the first entry gives the size of the tag array.
                ui16FirstOffset &= 0x3FFF;
                int i32TagCount = ui16FirstOffset / 4;
                // Steps back over the first entry, so the loop reads all entries from the start.
                p_objBinRead.BaseStream.Seek(p_objBinRead.BaseStream.Position - 4, SeekOrigin.Begin);

                EdbTaggedColumn[] arrTags = new EdbTaggedColumn[i32TagCount];
                for (int i = 0; i < i32TagCount; i++)
                {
                    arrTags[i] = new EdbTaggedColumn();
                    arrTags[i].m_ui16TagID = p_objBinRead.ReadUInt16();
                    arrTags[i].m_ui16Offset = p_objBinRead.ReadUInt16();
                    // Bit 0x4000 of an offset marks a value that begins with a flag byte.
                    if ((ushort)(arrTags[i].m_ui16Offset & 0x4000) == 0x4000)
                    {
                        arrTags[i].m_blTagFlgPresent = true;
                    }
                    // Smaller pages mask offsets to 14 bits; on 16K and 32K pages the offset is
                    // kept as read.
                    if (EdbFileHeader.m_intPageSize != 16 * 1024 && EdbFileHeader.m_intPageSize != 32 * 1024)
                    {
                        arrTags[i].m_ui16Offset = (ushort)(arrTags[i].m_ui16Offset & 0x3FFF);
                    }
                }

                string strValue = "";
                ushort ui16PrevTagId = 0;
                bool blnOutOfOrder = false;
                for (int i = 0; i < i32TagCount; i++)
                {
                    int iTagId = arrTags[i].m_ui16TagID;
                    // Once an id lower than the highest seen appears, blnOutOfOrder stays true for
                    // every later entry, and those values go to p_hshOrgTable instead of the
                    // result. Example: ids 260, 270, 258, 300 send both 258 and 300 there.
                    if (arrTags[i].m_ui16TagID > ui16PrevTagId)
                    {
                        ui16PrevTagId = arrTags[i].m_ui16TagID;
                    }
                    else if (arrTags[i].m_ui16TagID < ui16PrevTagId)
                    {
                        blnOutOfOrder = true;
                    }

                    int i32DataSize;
                    // Sizes come from consecutive offsets, and the last value runs to the record's
                    // end. Example: with the tagged area at 100, a last offset of 40 and a record
                    // size of 180, the last value is 180 - 140 = 40 bytes.
                    if (i == i32TagCount - 1)
                        i32DataSize = p_i16Size - (i32TagBegOffset + arrTags[i].m_ui16Offset);
                    else
                        i32DataSize = arrTags[i + 1].m_ui16Offset - arrTags[i].m_ui16Offset;

                    // The bytes are read for every entry, wanted or not, because the data is
                    // consumed in sequence.
                    byte[] btData = p_objBinRead.ReadBytes(i32DataSize);

                    // Ids that are not tagged columns of the layout table are skipped once their
                    // bytes are consumed.
                    if (!p_objTable.m_hshTaggedColumns.ContainsKey(iTagId))
                        continue;

                    EdbColumn objColumn = (EdbColumn)p_objTable.m_hshTaggedColumns[iTagId];
                    EdbColumn objOrgColumn;
                    byte[] btValue = btData;
                    bool blnCompressed = false;

                    if (arrTags[i].m_blTagFlgPresent || EdbFileHeader.m_intPageSize == 32 * 1024)
                    {
                        // With a flag byte, or on any 32K page, the first data byte is the flag
                        // and the value is the rest. Flag bit 2 marks compressed data, and bit 4 a
                        // long value.
                        arrTags[i].m_intTagFlagId = btData[0];
                        btValue = new byte[btData.Length - 1];
                        Array.Copy(btData, 1, btValue, 0, btData.Length - 1);
                        m_iColumnFlagId = arrTags[i].m_intTagFlagId;
                        if ((arrTags[i].m_intTagFlagId & 2) == 2)
                        {
                            blnCompressed = true;
                        }

                        if ((arrTags[i].m_intTagFlagId & 4) == 4)
                        {
                            //Long value, the data holds the key of the long value record.
                            ulong u64PageKey = BitConverter.ToUInt32(btValue, 0);
                            // For these tables long values are gathered only when a MsgParam is
                            // set and not marked partial. Otherwise the column gets no value.
                            strValue = "";
                            if (m_strTableName == "1-23" || m_strTableName == "1-24")
                            {
                                if (m_objParam != null && !m_objParam.boolIsPartial)
                                {
                                    strValue = GatherLongValueData(u64PageKey, objColumn.m_strColType, blnCompressed);
                                }
                            }
                            else
                            {
                                strValue = GatherLongValueData(u64PageKey, objColumn.m_strColType, blnCompressed);
                            }

                            // An empty gathered value is not stored, so the column falls back to
                            // its default.
                            if (strValue != "")
                            {
                                try
                                {
                                    if (blnOutOfOrder)
                                    {
                                        try
                                        {
                                            // The gathered long value, not its four-byte id.
                                            p_hshOrgTable.Add(iTagId, strValue);
                                        }
                                        catch (Exception ex)
                                        {
                                            EdbEngine.m_objLogFile.Error(ex.Message);
                                            EdbEngine.m_objLogFile.Error(ex.StackTrace);
                                        }
                                    }
                                    else
                                    {
                                        functionReturnValue.Add(iTagId, strValue);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A repeated id makes Hashtable.Add throw; it is recognised
                                    // here by the exception's message text. The value then goes to
                                    // p_hshOrgTable instead, if the layout table has a column with
                                    // that id.
                                    if (ex.Message.Contains("Item has already been added"))
                                    {
                                        if (p_objTable.m_hshAllColumns.ContainsKey(iTagId))
                                        {
                                            try
                                            {
                                                p_hshOrgTable.Add(iTagId, strValue);
                                            }
                                            catch (Exception ex2)
                                            {
                                                EdbEngine.m_objLogFile.Error(ex2.Message);
                                                EdbEngine.m_objLogFile.Error(ex2.StackTrace);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        EdbEngine.m_objLogFile.Debug(ex.Message);
                                        EdbEngine.m_objLogFile.Debug(ex.StackTrace.ToString());
                                    }
                                }
                            }
                            // The long value is done, so the regular decode below is skipped.
                            continue;
                        }
                    }

                    try
                    {
                        // Ordinary values are decoded with the layout column's type. Out-of-order
                        // ones are decoded again with the type of this table's own column of that
                        // id, because p_hshOrgTable feeds this table's columns in GetTableRecord.
                        strValue = GetColumnValue(btValue, objColumn.m_strColType, blnCompressed);
                        if (blnOutOfOrder)
                        {
                            try
                            {
                                objOrgColumn = (EdbColumn)m_hshAllColumns[iTagId];
                                p_hshOrgTable.Add(iTagId, GetColumnValue(btValue, objOrgColumn.m_strColType, blnCompressed));
                            }
                            catch (Exception ex)
                            {
                                EdbEngine.m_objLogFile.Error(ex.Message);
                                EdbEngine.m_objLogFile.Error(ex.StackTrace);
                            }
                        }
                        else
                        {
                            functionReturnValue.Add(iTagId, strValue);
                        }
                    }
                    catch (Exception ex)
                    {
                        // As above, a repeated id sends the value to p_hshOrgTable, decoded with
                        // this table's own column type.
                        if (ex.Message.Contains("Item has already been added"))
                        {
                            if (m_hshAllColumns.ContainsKey(iTagId))
                            {
                                try
                                {
                                    objOrgColumn = (EdbColumn)m_hshAllColumns[iTagId];
                                    p_hshOrgTable.Add(iTagId, GetColumnValue(btValue, objOrgColumn.m_strColType, blnCompressed));
                                }
                                catch (Exception ex2)
                                {
                                    EdbEngine.m_objLogFile.Debug(ex2.Message);
                                    EdbEngine.m_objLogFile.Debug(ex2.StackTrace);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-entry handlers end the scan. The values gathered so far
                // are returned, or null if the failure came before the hash was created.
                EdbEngine.m_objLogFile.Debug(ex.Message);
                EdbEngine.m_objLogFile.Debug(ex.StackTrace);
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Get the Variable columns values.
        /// </summary>
        private string[] GetVariableColumnValues(ref BinaryReader p_objBinRead, ref EdbTable p_objTable,
            ref int p_i32DDHOff, ref ushort p_i16VarOff, ref ushort p_i16NoOfVarCols)
        {
            // Returns one string per variable value, leaving null slots when an error cuts it
            // short. The i-th value is decoded with the column at position i of the sorted
            // variable ids, so the record must hold a value for every variable id up to its last
            // one.
            string[] functionReturnValue = null;
            ushort[] ui16VarUsageArr = null;
            try
            {
                functionReturnValue = new string[(int)p_i16NoOfVarCols];
                ui16VarUsageArr = new ushort[(int)p_i16NoOfVarCols];

                // Positions at the end-offset table: header length plus the record's variable
                // offset, both relative to the record.
                p_objBinRead.BaseStream.Seek(p_i32DDHOff + p_i16VarOff, SeekOrigin.Begin);

                ushort ui16Value = 0;
                ushort ui16TagPrevValue = 0;

                int i32ColIdx = 0;
                while (i32ColIdx < p_i16NoOfVarCols)
                {
                    ui16Value = p_objBinRead.ReadUInt16();
                    // Same end-offset scheme as the catalog parser: sizes are differences of ends,
                    // and entries with bit 0x8000 set give size 0. Example: ends 10, 10, 24 give
                    // sizes 10, 0 and 14.
                    if ((ushort)(ui16Value & 0x8000) != 0x8000)
                    {
                        if (i32ColIdx != 0)
                            ui16VarUsageArr[i32ColIdx] = (ushort)(ui16Value - ui16TagPrevValue);
                        else
                            ui16VarUsageArr[i32ColIdx] = ui16Value;

                        ui16TagPrevValue = ui16Value;
                    }
                    i32ColIdx++;
                }

                UnicodeEncoding objUniEncoding = new UnicodeEncoding();
                i32ColIdx = 0;
                while (i32ColIdx < p_i16NoOfVarCols)
                {
                    byte[] btDataArr;
                    EdbColumn v_objColumn = (EdbColumn)p_objTable.m_hshVarColumns[p_objTable.m_arlVarColIdx[i32ColIdx]];

                    // Text is decoded as UTF-16 and binary as hex without separators. Long or SLV
                    // types stored inline get a placeholder naming their type, and any other type
                    // reads its bytes and yields Unknown.
                    if (v_objColumn.m_strColType == "JET_coltypText")
                    {
                        btDataArr = p_objBinRead.ReadBytes(ui16VarUsageArr[i32ColIdx]);
                        functionReturnValue[i32ColIdx] = objUniEncoding.GetString(btDataArr);
                    }
                    else if (v_objColumn.m_strColType == "JET_coltypBinary")
                    {
                        btDataArr = p_objBinRead.ReadBytes(ui16VarUsageArr[i32ColIdx]);
                        functionReturnValue[i32ColIdx] = BitConverter.ToString(btDataArr);
                        functionReturnValue[i32ColIdx] = functionReturnValue[i32ColIdx].Replace("-", "");
                    }
                    else if (v_objColumn.m_strColType == "JET_coltypLongBinary" ||
                         v_objColumn.m_strColType == "JET_coltypLongText" ||
                         v_objColumn.m_strColType == "JET_coltypSLV")
                    {
                        p_objBinRead.ReadBytes(ui16VarUsageArr[i32ColIdx]);
                        functionReturnValue[i32ColIdx] = v_objColumn.m_strColType + " datain Variable length section";
                    }
                    else
                    {
                        p_objBinRead.ReadBytes(ui16VarUsageArr[i32ColIdx]);
                        functionReturnValue[i32ColIdx] = "Unknown";
                    }

                    i32ColIdx++;
                }
            }
            catch (Exception)
            {
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Converts one value's bytes to a string by JET type name. Fixed types are read from
        /// offset 0 with BitConverter, so an array that is too short throws to the caller. Binary
        /// and long binary come back as hex without separators, text as decoded characters, and
        /// unknown types as Empty. Compressed data goes through one of two EdbHelper decoders,
        /// chosen by whether its first byte is 0x18.
        /// </summary>
        private string GetColumnValue(byte[] p_btColVal, string f_strType, bool f_blIsCompressed)
        {
            string functionReturnValue = null;
            byte[] f_btOrg = null;

            switch (f_strType)
            {
                case "JET_coltypBit":
                    // BitConverter.ToBoolean is true for any non-zero first byte.
                    functionReturnValue = BitConverter.ToBoolean(p_btColVal, 0).ToString();
                    break;
                case "JET_coltypUnsignedByte":
                    functionReturnValue = p_btColVal[0].ToString();
                    break;
                case "JET_coltypShort":
                    functionReturnValue = BitConverter.ToInt16(p_btColVal, 0).ToString();
                    break;
                case "JET_coltypLong":
                    int i32Value = BitConverter.ToInt32(p_btColVal, 0);
                    functionReturnValue = i32Value.ToString();
                    break;
                case "JET_coltypCurrency":
                    functionReturnValue = BitConverter.ToInt64(p_btColVal, 0).ToString();
                    break;
                case "JET_coltypIEEESingle":
                    functionReturnValue = BitConverter.ToSingle(p_btColVal, 0).ToString();
                    break;
                case "JET_coltypIEEEDouble":
                    functionReturnValue = BitConverter.ToDouble(p_btColVal, 0).ToString();
                    break;
                case "JET_coltypDateTime":
                    DateTime objTemp = DateTime.FromFileTime(BitConverter.ToInt64(p_btColVal, 0));
                    functionReturnValue = objTemp.ToString();
                    break;
                case "JET_coltypUnsignedLong":
                    functionReturnValue = BitConverter.ToUInt32(p_btColVal, 0).ToString();
                    break;
                case "JET_coltypLongLong":
                    functionReturnValue = BitConverter.ToInt64(p_btColVal, 0).ToString();
                    break;
                case "JET_coltypGUID":
                    Guid f_objGuid = new Guid(p_btColVal);
                    functionReturnValue = f_objGuid.ToString();
                    break;
                case "JET_coltypUnsignedShort":
                    functionReturnValue = BitConverter.ToUInt16(p_btColVal, 0).ToString();
                    break;
                case "JET_coltypBinary":
                    if (f_blIsCompressed)
                    {
                        // A first byte of 0x18 selects DecompressWin2k3. Anything else goes
                        // through AsciiDeCompressionAlgorithm, whose string is turned back into
                        // ASCII bytes before the hex conversion, so characters above 127 become
                        // question marks.
                        if (p_btColVal[0] == 0x18)
                        {
                            EdbHelper.DecompressWin2k3(ref p_btColVal, out f_btOrg);
                            functionReturnValue = BitConverter.ToString(f_btOrg).Replace("-", "");
                        }
                        else
                        {
                            string f_strTemp = EdbHelper.AsciiDeCompressionAlgorithm(ref p_btColVal);
                            byte[] f_temp = new ASCIIEncoding().GetBytes(f_strTemp);
                            functionReturnValue = BitConverter.ToString(f_temp).Replace("-", "");
                        }
                    }
                    else
                    {
                        functionReturnValue = BitConverter.ToString(p_btColVal).Replace("-", "");
                    }
                    break;
                case "JET_coltypText":
                    if (f_blIsCompressed)
                    {
                        functionReturnValue = EdbHelper.AsciiDeCompressionAlgorithm(ref p_btColVal);
                    }
                    else
                    {

                        // With EdbEngine.VerifyUnicode set, IsUnicode chooses between UTF-16 and
                        // ASCII; without it, the bytes are always read as UTF-16.
                        if (EdbEngine.VerifyUnicode)
                        {
                            if (IsUnicode(ref p_btColVal))
                            {
                                UnicodeEncoding objUniCode = new UnicodeEncoding();
                                functionReturnValue = objUniCode.GetString(p_btColVal);
                            }
                            else
                            {
                                ASCIIEncoding objASCIIEncoding = new ASCIIEncoding();
                                functionReturnValue = objASCIIEncoding.GetString(p_btColVal);
                            }
                        }
                        else
                        {
                            UnicodeEncoding objUniCode = new UnicodeEncoding();
                            functionReturnValue = objUniCode.GetString(p_btColVal);
                        }
                    }
                    break;
                case "JET_coltypLongBinary":
                    if (f_blIsCompressed)
                    {
                        if (p_btColVal[0] == 0x18)
                        {
                            EdbHelper.DecompressWin2k3(ref p_btColVal, out f_btOrg);
                            functionReturnValue = BitConverter.ToString(f_btOrg).Replace("-", "");  // Attachment and Embeded message is stored in this mode
                        }
                        else
                        {
                            string f_strTemp = EdbHelper.AsciiDeCompressionAlgorithm(ref p_btColVal);
                            byte[] f_temp = new ASCIIEncoding().GetBytes(f_strTemp);
                            functionReturnValue = BitConverter.ToString(f_temp).Replace("-", "");
                        }
                    }
                    else
                    {
                        short size = 0;

                        try
                        {
                            // Bytes 1 and 2 are read as a size. An array shorter than three bytes
                            // throws, leaves the size at 0, and so fails the length test below.
                            size = BitConverter.ToInt16(p_btColVal, 1);
                        }
                        catch
                        {
                        }

                        // Uncompressed long binary is still decompressed when the last flag byte
                        // seen was 5, the first byte is 0x18, the array is no longer than that
                        // size, and DecompressWin2k3 succeeds; otherwise the raw bytes are
                        // returned as hex.
                        if (m_iColumnFlagId == 0x5 && p_btColVal[0] == 0x18 && p_btColVal.Length <= size &&
                            EdbHelper.DecompressWin2k3(ref p_btColVal, out f_btOrg))
                        {
                            functionReturnValue = BitConverter.ToString(f_btOrg).Replace("-", "");
                        }
                        else
                        {
                            functionReturnValue = BitConverter.ToString(p_btColVal).Replace("-", "");
                        }
                    }
                    break;
                case "JET_coltypLongText":
                    if (f_blIsCompressed)
                    {
                        if (p_btColVal[0] == 0x18)
                        {
                            EdbEngine.m_objLogFile.Debug("Assuming Unicode Text DecompressWin2k3");
                            EdbHelper.DecompressWin2k3(ref p_btColVal, out f_btOrg);
                            functionReturnValue = System.Text.Encoding.Unicode.GetString(f_btOrg);
                        }
                        else
                        {
                            // The other compressed form is decoded to a string, re-encoded as
                            // UTF-8, and then tested with IsUnicode to pick UTF-16 or ASCII.
                            string f_strTemp = EdbHelper.AsciiDeCompressionAlgorithm(ref p_btColVal);
                            byte[] f_temp = System.Text.Encoding.UTF8.GetBytes(f_strTemp);
                            if (IsUnicode(ref f_temp))
                            {
                                UnicodeEncoding objUniCode = new UnicodeEncoding();
                                functionReturnValue = objUniCode.GetString(f_temp);
                            }
                            else
                            {
                                ASCIIEncoding objASCIIEncoding = new ASCIIEncoding();
                                functionReturnValue = objASCIIEncoding.GetString(f_temp);
                            }
                        }
                    }
                    else
                    {
                        if (EdbEngine.VerifyUnicode)
                        {
                            if (IsUnicode(ref p_btColVal))
                            {
                                UnicodeEncoding objUniCode = new UnicodeEncoding();
                                functionReturnValue = objUniCode.GetString(p_btColVal);
                            }
                            else
                            {
                                ASCIIEncoding objASCIIEncoding = new ASCIIEncoding();
                                functionReturnValue = objASCIIEncoding.GetString(p_btColVal);
                            }
                        }
                        else
                        {
                            UnicodeEncoding objUniCode = new UnicodeEncoding();
                            functionReturnValue = objUniCode.GetString(p_btColVal);
                        }
                    }
                    break;
                case "JET_coltypSLV":
                    functionReturnValue = BitConverter.ToString(p_btColVal).Replace("-", "");
                    break;
                default:
                    // Types with no case, including the empty name, give the literal Empty.
                    functionReturnValue = "Empty";
                    break;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Checks whether the data looks like little-endian UTF-16 text
        /// (even length and zero high bytes within the first 15 bytes).
        /// </summary>
        private bool IsUnicode(ref byte[] p_objData)
        {
            // Checks the odd positions 1, 3 and so on, up to 13. Examples: 41 00 42 00 gives true,
            // 41 42 gives false, any three bytes give false, and an empty array gives true.
            bool functionReturnValue = true;
            if (p_objData.Length % 2 == 0)
            {
                int i32Limit = (p_objData.Length > 15) ? 15 : p_objData.Length;
                for (int i = 1; i < i32Limit; i += 2)
                {
                    if (p_objData[i] != 0)
                    {
                        functionReturnValue = false;
                        break;
                    }
                }
            }
            else
            {
                functionReturnValue = false;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Collects the chunks of a Long Value from the long value B-tree of the table.
        /// Each chunk is looked up by the long value id and the size collected so far.
        /// </summary>
        public string GatherLongValueData(ulong p_i64PageKey, string p_strColType,
            bool f_blIsCompressed)
        {
            // Chunks are concatenated as the strings GetLongValueRecord returns, so binary data
            // comes back as one hex string. Gathering stops at the first chunk of length 0, when
            // SearchLeafPage returns 0, after the retries fail, or on an exception, returning what
            // was collected.
            ulong u64PageKey = 0;
            int i32CollectedSize = 0;
            string str = "";

            u64PageKey = p_i64PageKey;
            string strPageKey = p_i64PageKey.ToString("X8");
            // The first key is the id as 8 hex digits padded right with zeros to 16, which places
            // the id in the high 32 bits with offset 0. Example: id 0x1A gives 0000001A00000000.
            strPageKey = strPageKey.PadRight(16, '0');

            B_PlusTree objNewPlusTree = new B_PlusTree();
            int p;
            p = objNewPlusTree.SearchLeafPage(m_i32LongValueRoot, ref strPageKey);
            while (p != 0)
            {
                try
                {
                    // The page is loaded for its NextPageNumber, which the retries below follow.
                    EdbPage objEdbPg = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, p);

                    string strNLVData = "";
                    int iNLVValueLen = 0;
                    bool blnQueryStatus = GetLongLeafPageRecGivenIdxKey(p, ref strPageKey, ref objNewPlusTree,
                        ref p_strColType, ref f_blIsCompressed, out iNLVValueLen, out strNLVData);
                    // When the key is not on the expected leaf, the next pages in the chain are
                    // tried, up to five more, until one holds it. When none does, the gather ends.
                    if (!blnQueryStatus)
                    {
                        iNLVValueLen = 0;
                        strNLVData = "";
                        blnQueryStatus = GetLongLeafPageRecGivenIdxKey(objEdbPg.m_pgHead.NextPageNumber,
                            ref strPageKey, ref objNewPlusTree, ref p_strColType,
                            ref f_blIsCompressed, out iNLVValueLen, out strNLVData);
                        if (!blnQueryStatus)
                        {
                            //The LV data may be spread out across more leaf pages, so
                            //look for it in up to 4 further LV Pages.
                            EdbEngine.m_objLogFile.Debug("Attempt 2 also failed!");
                            iNLVValueLen = 0;
                            strNLVData = "";
                            // Each further attempt moves objEdbPg one page along the chain and
                            // searches the page after it: attempt 3 searches the second page after
                            // p, and attempt 6 the fifth.
                            objEdbPg = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, objEdbPg.m_pgHead.NextPageNumber);
                            blnQueryStatus = GetLongLeafPageRecGivenIdxKey(objEdbPg.m_pgHead.NextPageNumber,
                                ref strPageKey, ref objNewPlusTree, ref p_strColType,
                                ref f_blIsCompressed, out iNLVValueLen, out strNLVData);
                        }
                        if (!blnQueryStatus)
                        {
                            EdbEngine.m_objLogFile.Debug("Attempt 3 also failed!");
                            iNLVValueLen = 0;
                            strNLVData = "";
                            objEdbPg = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, objEdbPg.m_pgHead.NextPageNumber);
                            blnQueryStatus = GetLongLeafPageRecGivenIdxKey(objEdbPg.m_pgHead.NextPageNumber,
                                ref strPageKey, ref objNewPlusTree,
                                ref p_strColType, ref f_blIsCompressed, out iNLVValueLen, out strNLVData);
                        }
                        if (!blnQueryStatus)
                        {
                            EdbEngine.m_objLogFile.Debug("Attempt 4 also failed!");
                            iNLVValueLen = 0;
                            strNLVData = "";
                            objEdbPg = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, objEdbPg.m_pgHead.NextPageNumber);
                            blnQueryStatus = GetLongLeafPageRecGivenIdxKey(objEdbPg.m_pgHead.NextPageNumber,
                                ref strPageKey, ref objNewPlusTree,
                                ref p_strColType, ref f_blIsCompressed, out iNLVValueLen, out strNLVData);
                        }
                        if (!blnQueryStatus)
                        {
                            EdbEngine.m_objLogFile.Debug("Attempt 5 also failed!");
                            iNLVValueLen = 0;
                            strNLVData = "";
                            objEdbPg = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, objEdbPg.m_pgHead.NextPageNumber);
                            blnQueryStatus = GetLongLeafPageRecGivenIdxKey(objEdbPg.m_pgHead.NextPageNumber,
                                ref strPageKey, ref objNewPlusTree,
                                ref p_strColType, ref f_blIsCompressed, out iNLVValueLen, out strNLVData);
                        }
                        if (!blnQueryStatus)
                        {
                            EdbEngine.m_objLogFile.Debug("Attempt 6 also failed!");
                            break;
                        }
                    }

                    // A chunk of length 0, including one from a failed record read, ends the
                    // gather.
                    if (iNLVValueLen == 0)
                        break;

                    // i32CollectedSize is the running byte offset into the long value; it becomes
                    // the low half of the next key.
                    i32CollectedSize += iNLVValueLen;
                    str += strNLVData;

                    //Set page key as required for going to the next Key value.
                    u64PageKey = 0;
                    // The next key is the id in the high 32 bits and the bytes collected so far in
                    // the low 32, written as 16 hex digits. Example: id 0x1A after 1000 bytes
                    // gives 0000001A000003E8.
                    u64PageKey = p_i64PageKey << 32;
                    u64PageKey = u64PageKey | ((ulong)i32CollectedSize);
                    strPageKey = u64PageKey.ToString("X16");

                    p = objNewPlusTree.SearchLeafPage(m_i32LongValueRoot, ref strPageKey);
                }
                catch (Exception ex)
                {
                    // Any exception ends the loop, and the partial string is returned.
                    EdbEngine.m_objLogFile.Debug(ex.Message);
                    EdbEngine.m_objLogFile.Debug(ex.StackTrace.ToString());
                    break;
                }
            }

            return str;
        }

        /// <summary>
        /// Reads the data of a Long Value record from a long value leaf page and
        /// converts it according to the column type.
        /// </summary>
        private string GetLongValueRecord(ref EdbPage p_objEdbPg,
            ref short p_intRecOffset,
            ref short p_i16TagFlg, ref short p_i16Size,
            ref string p_strColtype, ref int p_intRecSize, ref bool p_isCompressed)
        {
            // Returns null and leaves p_intRecSize unchanged when reading fails, which
            // GatherLongValueData sees as a zero-length chunk.
            byte[] btRowData = null;
            MemoryStream objStream = null;
            BinaryReader objBinRead = null;
            byte[] btRecord = null;
            MemoryStream objRecordStream = null;
            BinaryReader objRecordReader = null;
            string strData = null;
            byte[] btCommonKeyPrefix;
            short i16CommonKeyPrefix = 0;
            short i16CommonKeySuffix = 0;


            try
            {
                btRowData = p_objEdbPg.pageBody;
                objStream = new MemoryStream(btRowData);
                objBinRead = new BinaryReader(objStream);
                objBinRead.BaseStream.Seek(p_intRecOffset, SeekOrigin.Begin); //REcord offset + size of tag
                btRecord = objBinRead.ReadBytes(p_i16Size);
                objRecordStream = new MemoryStream(btRecord);
                objRecordReader = new BinaryReader(objRecordStream);

                if (EdbFileHeader.m_intPageSize == 32 * 1024 || EdbFileHeader.m_intPageSize == 16 * 1024)
                {
                    ushort ui16Tag = objRecordReader.ReadUInt16();
                    p_i16TagFlg = (short)GetPageTagFlag(ref ui16Tag);
                    objRecordReader.BaseStream.Position = objRecordReader.BaseStream.Position - 2;
                }

                // Unlike the other record readers, this one does not mask the prefix count; it is
                // read only to move past it.
                if ((p_i16TagFlg & 0x4) == 0x4) // v value
                    i16CommonKeyPrefix = (short)(objRecordReader.ReadInt16());

                i16CommonKeySuffix = (short)(objRecordReader.ReadInt16());
                i16CommonKeySuffix &= (short) (0x1FFF);
                // The key suffix is skipped; everything after it is the chunk's data.
                objRecordReader.BaseStream.Position = objRecordReader.BaseStream.Position + i16CommonKeySuffix;

                // The data length is the record size minus the header. Example: a 1010-byte record
                // with flag 0x4 and an 8-byte key holds 998 data bytes.
                if ((p_i16TagFlg & 0x4) == 0x4) // v value
                    btCommonKeyPrefix = objRecordReader.ReadBytes(p_i16Size - 4 - i16CommonKeySuffix);
                else
                    btCommonKeyPrefix = objRecordReader.ReadBytes(p_i16Size - 2 - i16CommonKeySuffix);

                // Only binary and text types are decoded; any other type yields Unknown.
                if (p_strColtype == "JET_coltypLongBinary" || p_strColtype == "JET_coltypBinary")
                {
                    strData = GetColumnValue(btCommonKeyPrefix, p_strColtype, p_isCompressed);
                }
                else if (p_strColtype == "JET_coltypLongText" ||
                         p_strColtype == "JET_coltypText")
                {
                    strData = GetColumnValue(btCommonKeyPrefix, p_strColtype, p_isCompressed);
                }
                else
                    strData = "Unknown";

                // The byte count moves the next chunk key forward: half the hex length for binary
                // data, the chunk's own length for text.
                p_intRecSize = p_strColtype.EndsWith("Binary") ? strData.Length / 2 : btCommonKeyPrefix.Length;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Debug(ex.StackTrace.ToString());
                EdbEngine.m_objLogFile.Debug(ex.StackTrace.ToString());
            }
            return strData;
        }

        #region "static functions"
        /// <summary>
        /// Finds the record with key p_strRecordIndex in the named table and decodes it through
        /// ReadLeafPageGivenRecordKey, with p_objParam attached to the table for that time. The
        /// advanced scan searches the preloaded leaf node collection for the table; otherwise the
        /// table is read with ReadTable(false) and its B+ tree is searched from the root. Errors,
        /// including an unknown table, are logged at Debug level and give false.
        /// </summary>
        internal static bool FindRecord(string p_strTableName, string p_strRecordIndex,
            ref MsgParam p_objParam, ref string p_strType)
        {
            bool functionReturnValue = false;
            string strRecordKey = "";
            int tableId = 0;
            EdbTable objTab = null;
            int index = 0;
            int adjacentIndex = 0;
            B_PlusTree objPlusTree = null;
            LeafNodeDictionaryCollection<IntX, int> leafNodes = null;

            EdbEngine.m_objLogFile.Error("In Find Record");
            try
            {
                // The search key is 7F followed by the index, plus 08 except on 32K pages.
                // Example: index ABCD on an 8K page gives 7FABCD08.
                if (EdbFileHeader.m_intPageSize == 32L * 1024L)
                    strRecordKey = "7F" + p_strRecordIndex;
                else
                    strRecordKey = "7F" + p_strRecordIndex + "08";

                EdbEngine.m_objLogFile.Debug("Find!!!");
                EdbEngine.m_objLogFile.Debug("Wrapper Test Statement");
                EdbEngine.m_objLogFile.Debug("Wrapper " + strRecordKey);

                // An unknown table name ends the lookup here with a logged EdbException.
                if (!m_hshTabNameMap.Contains(p_strTableName))
                    throw new EdbException(0xE0000097U, "Could not find " + p_strTableName + " table");

                tableId = (int)m_hshTabNameMap[p_strTableName];
                objTab = ((EdbTable)m_hshEDBTable[tableId]);

                objPlusTree = new B_PlusTree();
                objTab.m_objParam = p_objParam;
                if (m_hshTabNameMap.Contains(p_strTableName))
                {
                    if (EdbEngine.g_bIsAdvanceScan)
                    {
                        if (p_strTableName == "Msg")
                        {
                            EdbEngine.m_objLogFile.Debug("Msg found!!!");
                        }
                        // The advanced path reopens the shared reader itself, since it does not go
                        // through ReadTable and Init.
                        if (m_objEdbBinReader != null)
                            m_objEdbBinReader.Close();
                        m_objEdbBinReader = new BinaryReader(new FileStream(EdbEngine.m_strEdbPath, 
                            FileMode.Open, FileAccess.Read, FileShare.Read));
                        // The leaf node collection for this table id comes from
                        // EdbEngine.m_hshLeafPages. The hex key is parsed as an IntX, and the
                        // search returns a page and an adjacent page.
                        leafNodes =(LeafNodeDictionaryCollection<Oyster.Math.IntX, Int32>)
                            EdbEngine.m_hshLeafPages[tableId];
                        leafNodes.Search(IntX.Parse(strRecordKey,16), out index, out adjacentIndex);
                    }
                    else
                    {
                        if (p_strTableName == "Msg")
                        {
                            EdbEngine.m_objLogFile.Debug("Msg found!!!");
                        }

                        // ReadTable(false) reopens the shared reader through Init and, for the
                        // tables it traverses, refreshes m_arlPages; it decodes no records.
                        objTab.ReadTable(false);

                        EdbEngine.m_objLogFile.Debug("Search root " + objTab.m_i32RootPgNo.ToString());
                        // A result of 0 means no leaf page was found, and the lookup ends.
                        index = objPlusTree.SearchLeafPage(objTab.m_i32RootPgNo, ref strRecordKey);
                        EdbEngine.m_objLogFile.Debug("Rec found " + p_strTableName + " page " + index.ToString());
                        if (index == 0)
                            throw new EdbException(0xE0000009U,
                                "Could not find record with key " + p_strRecordIndex);
                    }
                    functionReturnValue = objTab.ReadLeafPageGivenRecordKey(index,
                        ref strRecordKey, ref objPlusTree, ref p_strType);

                    // If the record is not on the first page, the adjacent page is tried.
                    if (!functionReturnValue)
                    {
                        functionReturnValue = objTab.ReadLeafPageGivenRecordKey(adjacentIndex,
                        ref strRecordKey, ref objPlusTree, ref p_strType);
                    }
                }
                else
                {
                    switch (p_strTableName)
                    {
                        case "Msg":
                            throw new EdbException(0xE0000097U,
                                "Could not find " + p_strTableName + " table");
                        default:
                            throw new EdbException(0xE0000008U,
                                "Could not find " + p_strTableName + " table");
                    }
                }
            }
            catch (EdbException ex)
            {
                EdbEngine.m_objLogFile.Debug(ex.m_uintErrorCode.ToString() + " : " + ex.m_strErrorMsg);
                EdbEngine.m_objLogFile.Debug(ex.Message);
                EdbEngine.m_objLogFile.Debug(ex.StackTrace.ToString());
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Debug(ex.Message);
                EdbEngine.m_objLogFile.Debug(ex.StackTrace);
            }
            finally
            {
                if (objTab != null)
                {
                    // Clearing m_objParam on every exit keeps one lookup's message details from
                    // reaching later reads of the same table.
                    objTab.m_objParam = null;
                }
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Same lookup without a MsgParam. It indexes m_hshTabNameMap before any check, so an
        /// unknown name fails in the unboxing cast and is logged as a general exception. In the
        /// advanced path it does not reopen the shared reader. Outside it, ReadTable runs only
        /// while m_arlPages is null, which for Msg, 1-23, 1-24, 1-A and Body- tables is every call.
        /// </summary>
        internal static bool FindRecord(string p_strTableName, string p_strRecordIndex, ref string p_strType)
        {
            bool functionReturnValue = false;
            string strRecordKey = "";
            int tableId = 0;
            EdbTable objTab = null;
            int index = 0;
            int adjacentIndex = 0;
            B_PlusTree objPlusTree = null;
            LeafNodeDictionaryCollection<IntX, int> leafNodes = null;
            try
            {
                if (EdbFileHeader.m_intPageSize == 32L * 1024L)
                    strRecordKey = "7F" + p_strRecordIndex;
                else
                    strRecordKey = "7F" + p_strRecordIndex + "08";

                tableId = (int)m_hshTabNameMap[p_strTableName];
                objTab = ((EdbTable)m_hshEDBTable[tableId]);

                if (p_strTableName == "Msg")
                    EdbEngine.m_objLogFile.Debug("Wrapper " + strRecordKey);

                if (m_hshTabNameMap.Contains(p_strTableName))
                {
                    objPlusTree = new B_PlusTree();
                    if (EdbEngine.g_bIsAdvanceScan)
                    {
                        if (p_strTableName == "Msg")
                        {
                            EdbEngine.m_objLogFile.Debug("Msg found!!!");
                        }
                        tableId = (int)m_hshTabNameMap[p_strTableName];
                        leafNodes =(LeafNodeDictionaryCollection<Oyster.Math.IntX, Int32>)
                            EdbEngine.m_hshLeafPages[tableId];
                        leafNodes.Search(IntX.Parse(strRecordKey,16), out index, out adjacentIndex);
                    }
                    else
                    {
                        if (p_strTableName == "Msg")
                        {
                            EdbEngine.m_objLogFile.Debug("Found!!!");
                        }

                        if (objTab.m_arlPages == null)
                            objTab.ReadTable(false);
                        if (p_strTableName == "Msg")
                        {
                            EdbEngine.m_objLogFile.Debug("Root " + objTab.m_i32RootPgNo.ToString());
                        }
                        index = objPlusTree.SearchLeafPage(objTab.m_i32RootPgNo, ref strRecordKey);
                        if (index == 0)
                            throw new EdbException(0xE0000009U,
                                "Could not find record with key " + p_strRecordIndex);
                    }
                    functionReturnValue = objTab.ReadLeafPageGivenRecordKey(index,
                        ref strRecordKey, ref objPlusTree, ref p_strType);

                    if (!functionReturnValue)
                    {
                        functionReturnValue = objTab.ReadLeafPageGivenRecordKey(adjacentIndex,
                        ref strRecordKey, ref objPlusTree, ref p_strType);

                        if (!functionReturnValue)
                        {
                            EdbEngine.m_objLogFile.Error("Record not found in second page also...");
                        }
                    }
                }
                else
                {
                    switch (p_strTableName)
                    {
                        case "Msg":
                            throw new EdbException(0xE0000097U,
                                "Could not find " + p_strTableName + " table");
                        default:
                            throw new EdbException(0xE0000008U,
                                "Could not find " + p_strTableName + " table");
                    }
                }
            }
            catch (EdbException ex)
            {
                EdbEngine.m_objLogFile.Debug(ex.m_uintErrorCode.ToString() + " : " + ex.m_strErrorMsg);
                EdbEngine.m_objLogFile.Debug(ex.Message);
                EdbEngine.m_objLogFile.Debug(ex.StackTrace.ToString());
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Debug(ex.Message);
                EdbEngine.m_objLogFile.Debug(ex.StackTrace);
            }
            return functionReturnValue;
        }
        #endregion

        #region "Pageno finding"
        /// <summary>
        /// Scans one page's tags from tag 0 for a record whose full key equals f_strSearchKey,
        /// decodes the first match with GetTableRecord, and returns its result. Tag 0 yields the
        /// common key that later keys are built on, so the scan must start there. The page is
        /// loaded before the try, so a failed load reaches FindRecord's catch.
        /// </summary>
        private bool ReadLeafPageGivenRecordKey(int f_intPageNo, ref string f_strSearchKey,
            ref B_PlusTree p_objTree, ref string f_strType)
        {
            bool functionReturnValue = false;
            EdbPage objEdbPg = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, f_intPageNo);
            int i32TagSize = 4;
            int i32Count = 0;
            short i16TagFlg = 0;
            short i16RecOff = 0;
            short i16Size = 0;

            MemoryStream objStream = null;
            BinaryReader objBinRead = null;
            byte[] btTag = new byte[4];
            byte[] btRowData = objEdbPg.pageBody;
            string strPageKey = "";
            string strPageKey1 = "";
            try
            {
                objStream = new MemoryStream(btRowData);
                objBinRead = new BinaryReader(objStream);
                while (i32Count < objEdbPg.m_pgHead.TagMicFree)
                {
                    try
                    {
                        objBinRead.BaseStream.Seek(EdbFileHeader.m_intPgBodySize - i32TagSize,
                            SeekOrigin.Begin);
                        btTag = objBinRead.ReadBytes(4);
                        
                        if (ScanPageTag(ref btTag, out i16RecOff, out i16TagFlg, out i16Size))
                        {
                            if (i16RecOff < EdbFileHeader.m_intPageSize)
                            {
                                if (i32Count == 0)
                                {
                                    strPageKey = p_objTree.GetCommonPageKey(ref btRowData, i16RecOff,
                                        i16TagFlg, i16Size);
                                }
                                else
                                {
                                    strPageKey1 = GetLocalPageKey(ref objEdbPg, ref i16RecOff, ref i16TagFlg,
                                                                  ref i16Size, ref strPageKey);
                                    // Keys built here lack the suffix FindRecord adds on non-32K
                                    // pages, so a key exactly two characters shorter than the
                                    // search key gets 08 appended. Example: 7FABCD then matches
                                    // 7FABCD08.
                                    if (f_strSearchKey.Length == (strPageKey1.Length + 2))
                                        strPageKey1 = strPageKey1 + "08";

                                    if (f_strSearchKey == strPageKey1)
                                    {
                                        functionReturnValue = GetTableRecord(ref objEdbPg, ref i16RecOff, ref i16TagFlg, ref i16Size,
                                                                ref f_strType);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        EdbEngine.m_objLogFile.Debug(ex.Message);
                        EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                    }

                    // Tag k is read at body size minus 4(k+1).
                    i32TagSize = i32TagSize + 4;
                    i32Count = i32Count + 1;
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Debug(ex.Message);
                EdbEngine.m_objLogFile.Debug(ex.StackTrace);
            }
            finally
            {
                objBinRead.Close();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Builds a record's full key as hex: the first prefix-count bytes of the page's common key
        /// followed by the record's own key bytes. Example: common key 7FABCD00, prefix 3 and
        /// suffix EF 08 give 7FABCDEF08. An empty record or any error yields an empty string,
        /// including a prefix longer than the common key, which makes Substring throw.
        /// </summary>
        public string GetLocalPageKey(ref EdbPage objEdbPg, ref short p_intRecOffset, ref short p_i16TagFlg,
            ref short p_i16Size, ref string m_strCommonKey)
        {
            short i16CommonKeyPrefix = 0;
            short i16CommonKeySuffix = 0;
            byte[] btKey = null;

            string strKey = "";
            string strCommonKey = "";
            MemoryStream s = null;
            MemoryStream objStream = null;
            BinaryReader p = null;
            BinaryReader objBinRead = null;

            try
            {
                s = new MemoryStream(objEdbPg.pageBody);
                p = new BinaryReader(s);
                p.BaseStream.Seek(p_intRecOffset, SeekOrigin.Begin);
                btKey = p.ReadBytes(p_i16Size);

                if (btKey.Length > 0)
                {
                    objStream = new MemoryStream(btKey);
                    objBinRead = new BinaryReader(objStream);

                    if (EdbFileHeader.m_intPageSize == 32 * 1024 || EdbFileHeader.m_intPageSize == 16 * 1024)
                    {
                        ushort ui16Tag = objBinRead.ReadUInt16();
                        p_i16TagFlg = (short)GetPageTagFlag(ref ui16Tag);
                        objBinRead.BaseStream.Position = objBinRead.BaseStream.Position - 2;
                    }

                    if ((p_i16TagFlg & 0x4) == 0x4) // v value
                        i16CommonKeyPrefix = (short) (objBinRead.ReadInt16() & (Int16) (0x1FFF));

                    //read the common page key value
                    i16CommonKeySuffix = (short) (objBinRead.ReadInt16() & (Int16) (0x1FFF));
                    if (i16CommonKeySuffix < 0)
                    {
                        //Corruption.
                        throw new EdbException(0xE0000004U, "Invalid key-size value in record");
                    }

                    // A zero-length suffix leaves only the shared prefix.
                    if (i16CommonKeySuffix != 0)
                    {
                        btKey = objBinRead.ReadBytes(i16CommonKeySuffix);
                        strKey = BitConverter.ToString(btKey);
                        strKey = strKey.Replace("-", "");
                    }

                    if (i16CommonKeyPrefix != 0)
                    {
                        strCommonKey = m_strCommonKey.Substring(0, i16CommonKeyPrefix * 2);
                    }
                    strCommonKey += strKey;
                }
            }
            catch (EdbException ex)
            {
                EdbEngine.m_objLogFile.Error("Error :" + ex.m_uintErrorCode.ToString() + " " + 
                    ex.m_strErrorMsg);
                EdbEngine.m_objLogFile.Error(ex.StackTrace.ToString());
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            finally
            {
                if (objBinRead != null)
                    objBinRead.Close();

                if (p != null)
                    p.Close();
            }
            return strCommonKey;
        }

        /// <summary>
        /// Looks on one long value leaf page for the chunk whose key equals p_strSearchKey and
        /// returns its data and byte count through GetLongValueRecord. Unlike
        /// ReadLeafPageGivenRecordKey, an error on any tag stops the page scan, and a failed page
        /// load returns false instead of throwing.
        /// </summary>
        private bool GetLongLeafPageRecGivenIdxKey(int p_intPageNo, ref string p_strSearchKey,
            ref B_PlusTree p_objTree, ref string p_strColType, ref bool p_blIsCompressed,
            out int p_intLongValSize, out string p_strData)
        {
            bool functionReturnValue = false;
            p_strData = "";
            p_intLongValSize = 0;

            EdbPage objEdbPg = new EdbPage();
            int i32TagSize = 4;
            int i32Count = 0;
            short i16TagFlg = 0;
            short i16RecOff = 0;
            short i16Size = 0;

            MemoryStream objStream = null;
            BinaryReader objBinRead = null;
            byte[] btTag = new byte[4];
            byte[] btRowData = null;
            string strPageKey = "";
            string strPageKey1 = "";

            try
            {
                objEdbPg = EdbHelper.GetEdbPageInstance(m_objEdbBinReader, p_intPageNo);
                btRowData = objEdbPg.pageBody;
                objStream = new MemoryStream(btRowData);
                objBinRead = new BinaryReader(objStream);
                while (i32Count < objEdbPg.m_pgHead.TagMicFree)
                {
                    try
                    {
                        objBinRead.BaseStream.Seek(EdbFileHeader.m_intPgBodySize - i32TagSize,
                            SeekOrigin.Begin);
                        btTag = objBinRead.ReadBytes(4);
                        if (ScanPageTag(ref btTag, out i16RecOff, out i16TagFlg, out i16Size))
                        {
                            // Offsets at or beyond the page size are skipped; tag 0 supplies the
                            // common key for the rest.
                            if (i16RecOff < EdbFileHeader.m_intPageSize)
                            {
                                if (i32Count == 0)
                                {
                                    strPageKey = p_objTree.GetCommonPageKey(ref btRowData, i16RecOff,
                                        i16TagFlg, i16Size);
                                }
                                else
                                {
                                    strPageKey1 = GetLocalPageKey(ref objEdbPg, ref i16RecOff, ref i16TagFlg,
                                                                  ref i16Size, ref strPageKey);
                                    if (m_strTableName == "1-23")
                                    {
                                        EdbEngine.m_objLogFile.Debug("Full Key ->" + strPageKey1);
                                    }

                                    // Page keys shorter than the search key are left-padded with
                                    // zeros before comparing. Example: 1A000003E8 becomes
                                    // 0000001A000003E8.
                                    if (strPageKey1.Length < p_strSearchKey.Length)
                                    {
                                        while (strPageKey1.Length != p_strSearchKey.Length)
                                            strPageKey1 = "0" + strPageKey1;
                                    }

                                    if (p_strSearchKey == strPageKey1)
                                    {
                                        p_strData = GetLongValueRecord(ref objEdbPg, ref i16RecOff, ref i16TagFlg,
                                                                       ref i16Size, ref p_strColType,
                                                                       ref p_intLongValSize, ref p_blIsCompressed);
                                        functionReturnValue = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        EdbEngine.m_objLogFile.Debug(ex.Message);
                        EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                        break;
                    }

                    i32TagSize += 4;
                    i32Count = i32Count + 1;
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Debug(ex.Message);
                EdbEngine.m_objLogFile.Debug(ex.StackTrace);
            }
            return functionReturnValue;
        }
        #endregion
    }
}
