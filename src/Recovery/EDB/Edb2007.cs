/*
 * Opens a store database file (.edb) and gets its tables ready for recovery, either through an
 * advanced scan handed to m_objHelper or by reading the catalog and the named tables directly. The
 * constructor used sets the mode: the three-argument one turns on advanced scanning and sets
 * process-wide thread settings, and the two-argument one reads with a single thread. Both store
 * the .edb path and the paired .stm path in static fields, so a later instance overwrites them.
 * InitPrivateStore or InitPublicStore then loads the mailbox and folder data and reports progress
 * through RecoveryStatusUpdateEvent, and EdbEngine_UpdateScanStatus passes helper progress on to
 * the same subscribers.
 */
namespace PrinoVex.Recovery.Edb
{
    using log4net;
    using log4net.Config;
    using Oyster.Math;
    using System;
    using System.Collections;
    using System.IO;
    using System.Text.RegularExpressions;
    using PrinoVex;
    /// <summary>
    /// Engine for this store format, built on the shared EdbEngine state.
    /// </summary>
    internal class Edb2007 : EdbEngine
    {
        /// <summary>
        /// Holds the subscribers added through the event accessors. It is null while there are
        /// none, which is why every raise below checks it first.
        /// </summary>
        private RecoveryStatusUpdate m_evtRecoveryStatusUpdate;
        private FileStream m_fileStream;
        private int m_intScanThreadCount;
        private static readonly object locker;
        /// <summary>
        /// Picks which branch InitPrivateStore and InitPublicStore take: helper-driven advanced
        /// scan when true, direct table reads when false.
        /// </summary>
        private bool m_IsAdvanceScan;

        /// <summary>
        /// The explicit accessors keep handlers in m_evtRecoveryStatusUpdate, so this class can
        /// raise the event itself.
        /// </summary>
        override public event RecoveryStatusUpdate RecoveryStatusUpdateEvent
        {
            add
            {
                this.m_evtRecoveryStatusUpdate += value;
            }

            remove
            {
                this.m_evtRecoveryStatusUpdate -= value;
            }
        }

        /// <summary>
        /// Advanced-scan constructor: p_intScanThreadCount becomes both the instance count and the
        /// static thread count used across the engine.
        /// </summary>
        public Edb2007(string p_strEdbPath, string p_strStmPath, int p_intScanThreadCount)
        {
            this.m_fileStream = null;
            this.m_intScanThreadCount = 0;
            this.m_IsAdvanceScan = false;
            EdbEngine.m_strEdbPath = p_strEdbPath;
            // Opened read-only with FileShare.Read, so other readers can open the file at the same
            // time. A missing or locked file makes the constructor throw before any further state
            // is set.
            this.m_fileStream = new FileStream(p_strEdbPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            this.m_intScanThreadCount = p_intScanThreadCount;
            this.m_IsAdvanceScan = true;
            // These are static, so the advanced-scan settings also apply to other engine
            // instances.
            EdbEngine.g_bIsAdvanceScan = true;
            EdbEngine.g_intNoOfThreads = p_intScanThreadCount;
            // Either an empty string or null means no .stm path was given, so one is built from
            // the .edb path.
            if ((p_strStmPath != "") && (p_strStmPath != null))
            {
                Stm.strStmPath = p_strStmPath;
            }
            else
            {
                string directoryName = Path.GetDirectoryName(p_strEdbPath);
                string fileName = Path.GetFileName(p_strEdbPath);
                // The ".stm" path is derived by text replacement, so "store.edb" in "D:\data"
                // becomes "D:\data\store.stm". The replacement ignores case, so "STORE.EDB"
                // becomes "STORE.stm".
                fileName = Regex.Replace(fileName, @"\.edb", ".stm", RegexOptions.IgnoreCase);
                Stm.strStmPath = directoryName + @"\" + fileName;
            }
            // Loads the log4net configuration from the application config file, so the engine's
            // logger can write.
            XmlConfigurator.Configure();
        }

        /// <summary>
        /// Non-advanced constructor: one scan thread, and the static advanced-scan globals are left
        /// as they were.
        /// </summary>
        public Edb2007(string p_strEdbPath, string p_strStmPath)
        {
            this.m_fileStream = null;
            this.m_intScanThreadCount = 0;
            this.m_IsAdvanceScan = false;
            EdbEngine.m_strEdbPath = p_strEdbPath;
            this.m_fileStream = new FileStream(p_strEdbPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            this.m_IsAdvanceScan = false;
            this.m_intScanThreadCount = 1;
            if ((p_strStmPath != "") && (p_strStmPath != null))
            {
                Stm.strStmPath = p_strStmPath;
            }
            else
            {
                string directoryName = Path.GetDirectoryName(p_strEdbPath);
                string fileName = Path.GetFileName(p_strEdbPath);
                // Same case-insensitive .edb to .stm rename as in the other constructor.
                fileName = Regex.Replace(fileName, @"\.edb", ".stm", RegexOptions.IgnoreCase);
                Stm.strStmPath = directoryName + @"\" + fileName;
            }
            XmlConfigurator.Configure();
        }

        /// <summary>
        /// Opens no file and sets no paths. Only logging is configured.
        /// </summary>
        public Edb2007()
        {
            this.m_fileStream = null;
            this.m_intScanThreadCount = 0;
            this.m_IsAdvanceScan = false;
              XmlConfigurator.Configure();
        }

        public override bool InitPrivateStore()
        {
            bool bResult = false;
            // Set before either branch so that the code run next knows this is a private-store
            // scan.
            EdbEngine.isPublicFolderScan = false;
            if (this.m_IsAdvanceScan)
            {
                // Both the helper's status and the base event are routed through
                // EdbEngine_UpdateScanStatus, so subscribers of this class get the helper's
                // progress messages.
                this.m_objHelper.updateScanStatus += new EdbHelper.ScanStatusUpdateHandler(this.EdbEngine_UpdateScanStatus);
                base.RecoveryStatusUpdateEvent += new RecoveryStatusUpdate(this.EdbEngine_UpdateScanStatus);
                // The result follows the helper's return value; false here is not treated as an
                // exception.
                if (this.m_objHelper.ProcessAdvanceScan(false))
                {
                    bResult = true;
                }
                else
                {
                    bResult = false;
                }
            }
            else
            {
                try
                {
                if (this.m_evtRecoveryStatusUpdate != null)
                    {
                        this.m_evtRecoveryStatusUpdate("File header read complete", 20);
                    }
                    EdbTable tblCatalog = new EdbTable();
                    // The catalog table is read from fixed root page 4, and the name and id
                    // lookups below rely on it having been read first.
                    tblCatalog.m_strTableName = "MSysObjects";
                    tblCatalog.m_i32RootPgNo = 4;
                    tblCatalog.ReadTable(true);
                    if (this.m_evtRecoveryStatusUpdate != null)
                    {
                        this.m_evtRecoveryStatusUpdate("Catalog read complete", 40);
                    }

                    // Two-step lookup: table name to id, then id to table object. A missing name
                    // throws, but a name whose id has no table entry is skipped without error.
                    if (EdbTable.m_hshTabNameMap.ContainsKey("Mailbox"))
                    {
                        int i32TableId = (int)EdbTable.m_hshTabNameMap["Mailbox"];
                        if (EdbTable.m_hshEDBTable.ContainsKey(i32TableId))
                        {
                            EdbTable tbl = (EdbTable)EdbTable.m_hshEDBTable[i32TableId];
                            tbl.ReadTable(true);
                        }
                    }
                    else
                    {
                        throw new EdbException(0xe0000033, "Could find Mailbox repository");
                    }
                    if (this.m_evtRecoveryStatusUpdate != null)
                    {
                        // Progress goes 20, 40, 60, 100 as header, catalog, mailbox and folder
                        // stages finish.
                        this.m_evtRecoveryStatusUpdate("Mailbox repository read complete", 60);
                    }
                    if (EdbTable.m_hshTabNameMap.ContainsKey("Folders"))
                    {
                        int i32TableId = (int)EdbTable.m_hshTabNameMap["Folders"];
                        if (EdbTable.m_hshEDBTable.ContainsKey(i32TableId))
                        {
                            EdbTable tbl = (EdbTable)EdbTable.m_hshEDBTable[i32TableId];
                            tbl.ReadTable(true);
                        }
                    }
                    else
                    {
                        throw new EdbException(0xe0000065, "Could find Folder repository");
                    }
                    if (this.m_evtRecoveryStatusUpdate != null)
                    {
                        this.m_evtRecoveryStatusUpdate("Folder repository read complete.", 100);
                    }
                    bResult = true;
                }
                catch (EdbException objEdbExp)
                {
                    // EdbException goes to the caller with the same code and message. Any other
                    // exception is only logged, and the method returns false.
                    throw new EdbException(objEdbExp.m_uintErrorCode, objEdbExp.m_strErrorMsg);
                }
                catch (Exception ex)
                {
                    EdbEngine.m_objLogFile.Error(ex.Message);
                    EdbEngine.m_objLogFile.Error(ex.StackTrace.ToString());
                }
            }
            return bResult;
        }

        /// <summary>
        /// Passes a helper or base status message to this class's subscribers. Exceptions thrown by
        /// a subscriber are caught here, so they don't reach the code that reported the progress.
        /// </summary>
        internal void EdbEngine_UpdateScanStatus(string p_strMessage, int p_intPer)
        {
            try
            {
                if (this.m_evtRecoveryStatusUpdate != null)
                {
                    this.m_evtRecoveryStatusUpdate(p_strMessage, p_intPer);
                }
            }
            catch (Exception)
            {
            }
        }

        public override bool InitPublicStore()
        {
            bool bResult = false;
            EDBPublicFolder folder = new EDBPublicFolder();
            // A root folder entry is placed at key 0 of the static public-folder table before
            // either mode runs.
            EDBPublicFolder.hshEDBPublicFolder[0] = folder;
            EdbEngine.isPublicFolderScan = true;
            if (this.m_IsAdvanceScan)
            {
                this.m_objHelper.updateScanStatus += new EdbHelper.ScanStatusUpdateHandler(this.EdbEngine_UpdateScanStatus);
                base.RecoveryStatusUpdateEvent += new RecoveryStatusUpdate(this.EdbEngine_UpdateScanStatus);
                if (this.m_objHelper.ProcessAdvanceScan(true))
                {
                    bResult = true;
                }
                else
                {
                    bResult = false;
                }
            }
            else
            {
                try
                {
                    // In this direct path the file header is read explicitly before the catalog.
                    EdbHelper.ReadFileHeader(EdbEngine.m_strEdbPath);
                    if (this.m_evtRecoveryStatusUpdate != null)
                    {
                        this.m_evtRecoveryStatusUpdate("File header read complete", 20);
                    }
                    EdbTable tblCatalog = new EdbTable();
                    tblCatalog.m_strTableName = "MSysObjects";
                    tblCatalog.m_i32RootPgNo = 4;
                    tblCatalog.ReadTable(true);
                    if (this.m_evtRecoveryStatusUpdate != null)
                    {
                        this.m_evtRecoveryStatusUpdate("Catalog read complete", 40);
                    }
                    // Only the Folders table is loaded for a public store, so progress goes from
                    // 40 straight to 100.
                    if (EdbTable.m_hshTabNameMap.ContainsKey("Folders"))
                    {
                        int i32TableId = (int)EdbTable.m_hshTabNameMap["Folders"];
                        if (EdbTable.m_hshEDBTable.ContainsKey(i32TableId))
                        {
                            EdbTable tbl = (EdbTable)EdbTable.m_hshEDBTable[i32TableId];
                            tbl.ReadTable(true);
                        }
                    }
                    else
                    {
                        throw new EdbException(0xe0000065, "Could find Folder repository");
                    }
                    if (this.m_evtRecoveryStatusUpdate != null)
                    {
                        this.m_evtRecoveryStatusUpdate("Folder repository read complete.", 100);
                    }
                    bResult = true;
                }
                catch (EdbException objEdbExp)
                {
                    throw new EdbException(objEdbExp.m_uintErrorCode, objEdbExp.m_strErrorMsg);
                }
                catch (Exception ex)
                {
                    EdbEngine.m_objLogFile.Error(ex.Message);
                    EdbEngine.m_objLogFile.Error(ex.StackTrace.ToString());
                }
            }
            return bResult;
        }

        /// <summary>
        /// Static constructor: creates the shared lock object once for the type.
        /// </summary>
        static Edb2007()
        {
            Edb2007.locker = new object();
        }
    }
}
