using System;
using Oyster.Math;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO;
using System.Text.RegularExpressions;

namespace PrinoVex.Recovery.Edb
{

    /// <summary>
    /// Engine for one database file. Each path-taking constructor opens the file read-only and sets
    /// the shared static state (EDB path, STM path, scan flags) that the Init methods and helpers
    /// read, so only one instance should be active at a time.
    /// </summary>
    class Edb2010 : EdbEngine
    {
        public override event RecoveryStatusUpdate RecoveryStatusUpdateEvent;

        private System.IO.FileStream m_fileStream;
        static readonly object locker = new object();
        int m_intScanThreadCount;
        bool m_IsAdvanceScan;

        /// <summary>
        /// Constructor for Edb2010 class
        /// </summary>
        public Edb2010()
        {
            // Leaves no file open and the advanced scan off. InitPrivateStore and InitPublicStore
            // then take the catalog path using whatever static EDB path is already set.
            m_fileStream = null;

            m_intScanThreadCount = 0;
            m_IsAdvanceScan = false;

            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// Constructor for Edb2010 class with no of threads in advanced scan
        /// </summary>
        /// <param name="p_strEdbPath">edb database path</param>
        /// <param name="p_strStmPath">stm database path</param>
        /// <param name="p_intScanThreadCount">no. of threads to be created</param>
        public Edb2010(string p_strEdbPath, string p_strStmPath, int p_intScanThreadCount)
        {
            // These defaults are overwritten below. They matter only if the FileStream open
            // throws, which leaves the instance in quick-scan state.
            m_fileStream = null;            

            m_intScanThreadCount = 0;
            m_IsAdvanceScan = false;

            // Stores EDB Database path in member variable
            EdbEngine.m_strEdbPath = p_strEdbPath;

            // Create a new file stream for EDB database
            m_fileStream = new System.IO.FileStream(p_strEdbPath, System.IO.FileMode.Open,
                System.IO.FileAccess.Read, System.IO.FileShare.Read);

            // Set scan status variables for advanced scan
            m_intScanThreadCount = p_intScanThreadCount;
            // The static copies let EdbHelper and the worker threads see the scan mode and thread
            // count without holding a reference to this instance.
            m_IsAdvanceScan = true;
            EdbEngine.g_bIsAdvanceScan = true;
            EdbEngine.g_intNoOfThreads = p_intScanThreadCount;

            // Stores STM file path in Stm class.If stm file path is empty
            // getting stm file path from parent directory of edb file path.
            if (p_strStmPath != "" && p_strStmPath != null)
            {
                Stm.strStmPath = p_strStmPath;
            }
            else
            {
                // An empty or null STM path means the STM file is assumed to sit next to the EDB
                // file. For example, D:\db\priv1.edb becomes D:\db\priv1.stm. The replacement
                // ignores case and replaces every ".edb" in the file name, not only the
                // extension.
                string strParentDir =
                    System.IO.Path.GetDirectoryName(p_strEdbPath);
                string strChildFileName =
                    System.IO.Path.GetFileName(p_strEdbPath);
                strChildFileName = Regex.Replace(strChildFileName, @"\.edb", ".stm", RegexOptions.IgnoreCase);
                Stm.strStmPath = strParentDir + "\\" + strChildFileName;
            }

            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// Quick-scan constructor: the catalog is read on a single thread, so the thread count is
        /// fixed at 1.
        /// </summary>
        public Edb2010(string p_strEdbPath, string p_strStmPath)
        {
            m_fileStream = null;            

            m_intScanThreadCount = 0;
            m_IsAdvanceScan = false;

            // Stores EDB Database path in member variable
            EdbEngine.m_strEdbPath = p_strEdbPath;

            // Create a new file stream for EDB database
            m_fileStream = new System.IO.FileStream(p_strEdbPath, System.IO.FileMode.Open,
                System.IO.FileAccess.Read, System.IO.FileShare.Read);

            // Set scan status variables for non-advanced scan
            m_IsAdvanceScan = false;
            // The EdbEngine static flags are not touched here, so they keep whatever value an
            // earlier advanced-scan instance set.
            m_intScanThreadCount = 1;

            // Stores STM file path in Stm class.If stm file path is empty
            // getting stm file path from parent directory of edb file path.
            if (p_strStmPath != "" && p_strStmPath != null)
            {
                Stm.strStmPath = p_strStmPath;
            }
            else
            {
                string strParentDir =
                    System.IO.Path.GetDirectoryName(p_strEdbPath);
                string strChildFileName =
                    System.IO.Path.GetFileName(p_strEdbPath);
                strChildFileName = Regex.Replace(strChildFileName, @"\.edb", ".stm", RegexOptions.IgnoreCase);
                Stm.strStmPath = strParentDir + "\\" + strChildFileName;
            }

            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// Initializes and creates Mailbox and Folders Repository in memory
        /// </summary>
        /// <returns>returns status of operation –true if successful
        /// otherwise returns false</returns>
        public override bool InitPrivateStore()
        {
            bool bResult = false;
            // Must be set before either scan path runs, because the shared helpers read this
            // static flag to choose the private-store layout.
            EdbEngine.isPublicFolderScan = false;

            if (m_IsAdvanceScan)
            {
                // Progress from the helper and from the base-class event is forwarded through
                // EdbEngine_UpdateScanStatus to this class's own event, which is the one the
                // caller subscribes to.
                m_objHelper.updateScanStatus +=
                new EdbHelper.ScanStatusUpdateHandler(EdbEngine_UpdateScanStatus);
                base.RecoveryStatusUpdateEvent +=
                    new RecoveryStatusUpdate(EdbEngine_UpdateScanStatus);

                if (m_objHelper.ProcessAdvanceScan(false))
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
                    // The header has to be read before any table, because ReadTable depends on
                    // what ReadFileHeader loads.
                    EdbHelper.ReadFileHeader(m_strEdbPath);
                    if (RecoveryStatusUpdateEvent != null)
                    {
                        // Progress steps are 20, 40, 60 and 100. Callers see the percentage rise
                        // only when the event has subscribers.
                        RecoveryStatusUpdateEvent("File header read complete", 20);
                    }
                    EdbTable tabl = new EdbTable();
                    // The catalog is read from the fixed root page 4. Reading it fills
                    // m_hshTabNameMap (table name to page number) and m_hshEDBTable (page number
                    // to table), which every lookup below uses.
                    tabl.m_strTableName = "MSysObjects";
                    tabl.m_i32RootPgNo = 4;

                    // Read and parse Catalog
                    tabl.ReadTable(true);
                    if (RecoveryStatusUpdateEvent != null)
                    {
                        RecoveryStatusUpdateEvent("Catalog read complete", 40);
                    }
                    // Create object for Mailbox table
                    if (EdbTable.m_hshTabNameMap.ContainsKey("Mailbox"))
                    {
                        // A Mailbox entry whose page has no table object is skipped without error.
                        // Only a missing name throws.
                        int pgNo = (int)EdbTable.m_hshTabNameMap["Mailbox"];
                        if (EdbTable.m_hshEDBTable.ContainsKey(pgNo))
                        {
                            EdbTable tabMailbox = (EdbTable)EdbTable.m_hshEDBTable[pgNo];
                            tabMailbox.ReadTable(true);
                        }
                    }
                    else
                    {
                        throw new EdbException(0xE0000033, "Could find Mailbox repository");
                    }

                    // An empty mailbox list is logged but not treated as failure, so the method
                    // still returns true.
                    if (EdbMailbox.hshMailbox.Count == 0)
                    {
                        m_objLogFile.Error("No Mailboxes found");
                    }
                    else
                    {
                        m_objLogFile.Error("Mailboxes " +
                            EdbMailbox.hshMailbox.Count.ToString());
                    }
                    if (RecoveryStatusUpdateEvent != null)
                    {
                        RecoveryStatusUpdateEvent("Mailbox repository read complete", 60);
                    }
                    // Create object for Folders
                    if (EdbMailbox.hshMailbox.Count != 0)
                    {
                        foreach (string p_strMbx in EdbMailbox.hshMailbox.Keys)
                        {
                            EdbMailbox tempMailbox = (EdbMailbox)
                                EdbMailbox.hshMailbox[p_strMbx];

                            // Each mailbox's folder table is named "Folders-" followed by its
                            // formatted mailbox id. Mailboxes with no matching table are skipped,
                            // so a damaged folder table does not stop the others from loading.
                            string foldersKey = EdbMailbox.GetFormattedId(tempMailbox.strMailBoxId);
                            if (EdbTable.m_hshTabNameMap.ContainsKey("Folders-" + foldersKey))
                            {
                                int pgNo = (int)EdbTable.m_hshTabNameMap["Folders-" + foldersKey];
                                if (EdbTable.m_hshEDBTable.ContainsKey(pgNo))
                                {
                                    EdbTable tabFolders =
                                        (EdbTable)EdbTable.m_hshEDBTable[pgNo];
                                    tabFolders.ReadTable(true);
                                }
                            }
                        }
                    }
                    if (RecoveryStatusUpdateEvent != null)
                    {
                        RecoveryStatusUpdateEvent("Folder repository read complete.", 100);
                    }
                    bResult = true;
                }
                catch (EdbException ex)
                {
                    // EdbException is passed on to the caller with the same code and message. Any
                    // other exception is only logged, and the method returns false.
                    throw new EdbException(ex.m_uintErrorCode, ex.m_strErrorMsg);
                }
                catch (Exception ex)
                {
                    m_objLogFile.Error(ex.Message);
                    m_objLogFile.Error(ex.StackTrace.ToString());
                }
            }
            return bResult;
        }

        /// <summary>
        /// Event handler for scan status updation during advance scan
        /// </summary>
        /// <param name="p_strMessage">message to be displayed</param>
        /// <param name="p_intPer">percentage scanned</param>
        internal void EdbEngine_UpdateScanStatus(string p_strMessage, int p_intPer)
        {
            // Exceptions thrown by subscribers are swallowed here so that a failing UI handler
            // cannot abort a scan running on a worker thread.
            try
            {
                if (RecoveryStatusUpdateEvent != null)
                {
                    RecoveryStatusUpdateEvent(p_strMessage, p_intPer);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Initializes and creates Public Folders Repository in memory
        /// </summary>
        /// <returns>returns status of operation – true if successful
        /// otherwise returns false</returns>
        public override bool InitPublicStore()
        {
            bool bResult = false;

            // Slot 0 gets a fresh root folder before scanning, replacing any root left over from
            // an earlier run, so the public folders read next have a parent to attach to.
            EDBPublicFolder objFolder = new EDBPublicFolder();
            EDBPublicFolder.hshEDBPublicFolder[0] = objFolder;
            EdbEngine.isPublicFolderScan = true;


            if (m_IsAdvanceScan)
            {
                m_objHelper.updateScanStatus +=
                new EdbHelper.ScanStatusUpdateHandler(EdbEngine_UpdateScanStatus);
                base.RecoveryStatusUpdateEvent +=
                    new RecoveryStatusUpdate(EdbEngine_UpdateScanStatus);

                if (m_objHelper.ProcessAdvanceScan(true))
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
                    // Same order as the private store: the header, then the catalog at page 4,
                    // then the single shared Folders table.
                    EdbHelper.ReadFileHeader(m_strEdbPath);
                    if (RecoveryStatusUpdateEvent != null)
                    {
                        RecoveryStatusUpdateEvent("File header read complete", 20);
                    }
                    EdbTable tabl = new EdbTable();
                    tabl.m_strTableName = "MSysObjects";
                    tabl.m_i32RootPgNo = 4;

                    // Read and parse Catalog
                    tabl.ReadTable(true);
                    if (RecoveryStatusUpdateEvent != null)
                    {
                        RecoveryStatusUpdateEvent("Catalog read complete", 40);
                    }
                    // Create object for Folders Table
                    if (EdbTable.m_hshTabNameMap.ContainsKey("Folders"))
                    {
                        int pgNo = (int)EdbTable.m_hshTabNameMap["Folders"];

                        if (EdbTable.m_hshEDBTable.ContainsKey(pgNo))
                        {
                            EdbTable tabFolders = (EdbTable)EdbTable.m_hshEDBTable[pgNo];

                            tabFolders.ReadTable(true);
                        }
                    }
                    else
                    {
                        // Only a missing "Folders" name is an error. If the name is present but
                        // its page has no table, the method still returns true with no folders
                        // read.
                        throw new EdbException(0xE0000065, "Could find Folder repository");
                    }

                    if (RecoveryStatusUpdateEvent != null)
                    {
                        RecoveryStatusUpdateEvent("Folder repository read complete.", 100);
                    }
                    bResult = true;
                }
                catch (EdbException ex)
                {
                    throw new EdbException(ex.m_uintErrorCode, ex.m_strErrorMsg);
                }
                catch (Exception ex)
                {
                    m_objLogFile.Error(ex.Message);
                    m_objLogFile.Error(ex.StackTrace.ToString());
                }
            }
            return bResult;
        }
    }
    /// <summary>
    /// One fragment of a value held in the STM file: its size and its offset in that file.
    /// </summary>
    internal struct StmFragment
    {
        internal ulong ui64FragmentSize;
        internal ulong ui64FragmentOffset;
    }

    /// <summary>
    /// The fragments of a message (its F6659 column), parsed from the hex-encoded column value.
    /// The layout is a 24-byte header followed by 24-byte entries: size, offset, then 8 bytes
    /// that are skipped.
    /// </summary>
    class StmMessagePointer //Fragmented pointer layout of EDB Binary Large Object
    {
        internal ulong m_ui64TotalSize;         //Total size of fragmented data
        internal ulong m_ui64FragmentCnt;       //Total no of fragments
        internal ulong m_ui64Unknown;           //Unknown 8 bytes
        internal StmFragment[] strtFragment;

        /// <summary>
        /// Sets ULARGE_INTEGER and Fragments
        /// </summary>
        /// <param name="p_btFragmentData">Fragment Data</param>
        /// <returns>Status</returns>
        private bool GetFragments(ref byte[] p_btFragmentData)
        {
            bool bResult = false;
            BinaryReader objPgdata = null;
            try
            {
                //Read Fragment data 
                //_______________________________________
                //__TotalSize_____Fragments____Unknown___
                //-----8 Bytes----8 Bytes------8 Bytes----
                objPgdata = new BinaryReader(new MemoryStream(p_btFragmentData));
                m_ui64TotalSize = objPgdata.ReadUInt64();
                m_ui64FragmentCnt = objPgdata.ReadUInt64();
                m_ui64Unknown = objPgdata.ReadUInt64();
                // The last entry needs only its 16 read bytes, not its trailing 8, hence the +8
                // before dividing by 24. For example, 64 bytes give (64 - 24 + 8) / 24 = 2
                // entries: 24 + 24 + 16 = 64. This bound also keeps the array allocation and the
                // int cast in the loop within the data actually present.
                ulong ui64MaxFragments = (ulong)(objPgdata.BaseStream.Length -
                    objPgdata.BaseStream.Position + 8) / 24;
                // A count larger than the data can hold is rejected before allocation. It is
                // caught below, so the method returns false instead of reading past the end.
                if (m_ui64FragmentCnt > ui64MaxFragments)
                {
                    throw new InvalidDataException("Fragment count exceeds fragment data");
                }
                strtFragment = new StmFragment[m_ui64FragmentCnt];
                // The 8-byte skip after each entry keeps the reader aligned on 24-byte records.
                for (int i = 0; i < (int)m_ui64FragmentCnt; i++)
                {
                    strtFragment[i].ui64FragmentSize = objPgdata.ReadUInt64();
                    strtFragment[i].ui64FragmentOffset = objPgdata.ReadUInt64();
                    objPgdata.BaseStream.Seek(8, SeekOrigin.Current);
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace.ToString());
            }
            finally
            {
                // The finally block closes the reader whether parsing succeeds or fails.
                if (objPgdata != null)
                {
                    objPgdata.Close();
                }
            }

            return bResult;
        }

        /// <summary>
        /// Reads the fragments from a fragmented pointer
        /// </summary>
        /// <param name="p_strFragmentPointer">Fragmented pointer layout</param>
        /// <returns>Status</returns>
        internal bool Init(string p_strFragmentPointer)
        {
            // Returns false for an empty hex string, a failed conversion or a failed parse.
            // Callers must check the result before using strtFragment.
            bool bResult = false; byte[] btFragmentData = null;

            try
            {
                //Fragment is in Column and converted to byte[]
                btFragmentData = EdbHelper.HexStringToByteArray(p_strFragmentPointer);
                if (btFragmentData.Length != 0)
                {
                    bResult = GetFragments(ref btFragmentData);

                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return bResult;
        }

    }
    /// <summary>
    /// The fragments of an attachment (its F3701 column). Same layout and bounds check as
    /// StmMessagePointer, and it fills the same StmFragment entry type.
    /// </summary>
    class StmAttachmentPointer //Fragmented pointer layout
    {
        internal ulong m_ui64TotalSize;         //Total size of fragmented data
        internal ulong m_ui64FragmentCnt;       //Total no of fragments
        internal ulong m_ui64Unknown;           //Unknown 8 bytes
        internal StmFragment[] strtFragment;

        /// <summary>
        /// Sets ULARGE_INTEGER and Fragments
        /// </summary>
        /// <param name="p_btFragmentData">Fragment Data</param>
        /// <returns>Status</returns>
        private bool GetFragments(ref byte[] p_btFragmentData)
        {
            bool bResult = false;
            BinaryReader objPgdata = null;

            try
            {
                //Read Fragment data 
                //_______________________________________
                //__TotalSize_____Fragments____Unknown___
                //-----8 Bytes----8 Bytes------8 Bytes----
                objPgdata = new BinaryReader(new MemoryStream(p_btFragmentData));
                m_ui64TotalSize = objPgdata.ReadUInt64();
                m_ui64FragmentCnt = objPgdata.ReadUInt64();
                m_ui64Unknown = objPgdata.ReadUInt64();
                // Same bound as in StmMessagePointer: (remaining bytes + 8) / 24, because the final
                // entry's trailing 8 bytes may be absent.
                ulong ui64MaxFragments = (ulong)(objPgdata.BaseStream.Length -
                    objPgdata.BaseStream.Position + 8) / 24;
                if (m_ui64FragmentCnt > ui64MaxFragments)
                {
                    throw new InvalidDataException("Fragment count exceeds fragment data");
                }
                strtFragment = new StmFragment[m_ui64FragmentCnt];
                for (int i = 0; i < (int)m_ui64FragmentCnt; i++)
                {
                    strtFragment[i].ui64FragmentSize = objPgdata.ReadUInt64();
                    strtFragment[i].ui64FragmentOffset = objPgdata.ReadUInt64();
                    objPgdata.BaseStream.Seek(8, SeekOrigin.Current);
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace.ToString());
            }
            finally
            {
                if (objPgdata != null)
                {
                    objPgdata.Close();
                }
            }
            return bResult;
        }

        /// <summary>
        /// Reads the fragments from a fragmented pointer
        /// </summary>
        /// <param name="p_strFragmentPointer">Fragmented pointer layout</param>
        /// <returns>Status</returns>
        internal bool Init(string p_strFragmentPointer)
        {
            // Returns false for an empty string or any conversion or parse failure. In that case
            // the fields may hold a partial header.
            bool bResult = false; byte[] btFragmentData = null;
            try
            {
                //Fragment is in Column and converted to byte[]
                btFragmentData = EdbHelper.HexStringToByteArray(p_strFragmentPointer);
                if (btFragmentData.Length != 0)
                {
                    bResult = GetFragments(ref btFragmentData);

                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return bResult;
        }

    }

}
