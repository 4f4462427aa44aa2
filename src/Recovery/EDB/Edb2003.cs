using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using Oyster.Math;
using log4net;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// This class handles operations on EDB file of Exchange server version 2003 and version 2007
    /// </summary>
    internal class Edb2003 : EdbEngine
    {
        /// <summary>
        /// RecoveryStatusUpdate event handler
        /// </summary>
        private EdbEngine.RecoveryStatusUpdate m_delRecoveryStatusUpdate;
        /// <summary>
        /// RecoveryStatusUpdate interface property method
        /// </summary>
        public override event EdbEngine.RecoveryStatusUpdate RecoveryStatusUpdateEvent
        {
            // Synchronized locks the instance, so handlers added or removed from several threads
            // do not lose each other's updates to the delegate.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_delRecoveryStatusUpdate += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_delRecoveryStatusUpdate -= value; }
        }

        /// <summary>
        /// File stream of the EDB File
        /// </summary>
        private FileStream m_fileStream;
        /// <summary>
        /// Object for locking purpose
        /// </summary>
        static object locker = new object();
        /// <summary>
        /// Number of threads to be used, needed for advance scan with multithreaded implementation
        /// </summary>
        private int m_intScanThreadCount;
        /// <summary>
        /// Flag to specify whether scan is advance or not
        /// </summary>
        private bool m_IsAdvanceScan;

        /// <summary>
        /// Constructor for Edb2003 class just initialiaze the member variables
        /// </summary>
        public Edb2003()
        {
            m_fileStream = null;
            m_intScanThreadCount = 0;
            m_IsAdvanceScan = false;
            //it will search for the log4net.config and configure the object
            log4net.Config.XmlConfigurator.Configure();
        }
        /// <summary>
        /// Constructor for Edb2003 class just initialize the member variables
        /// </summary>
        /// <param name="p_strEdbPath">Path of the EDB file</param>
        /// <param name="p_strStmPath">Path of the STM file, this can be empty string, if its empty the function automatically generates the path from the EDB file name</param>
        public Edb2003(string p_strEdbPath, string p_strStmPath)
        {
            m_fileStream = null;
            m_intScanThreadCount = 0;
            m_IsAdvanceScan = false;
            //create the FileStream object using the EDB File path
            EdbEngine.m_strEdbPath = p_strEdbPath;
            // FileShare.Read lets other readers open the EDB while this stream is open, but blocks
            // any writer.
            m_fileStream = new FileStream(p_strEdbPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            m_IsAdvanceScan = false;
            // Quick scan always uses a single thread, whatever count the advance constructor would
            // take.
            m_intScanThreadCount = 1;

            //if the STM path is empty then generate the path from the EDB file path
            if (p_strStmPath != "" && p_strStmPath != null )
            {
                Stm.strStmPath = p_strStmPath;
            }
            else
            {
                string strFolderPath;
                string strFileName;
                strFolderPath = Path.GetDirectoryName(p_strEdbPath);
                strFileName = Path.GetFileName(p_strEdbPath);
                // The replacement ignores case, so "PRIV1.EDB" gives "PRIV1.stm".
                strFileName = Regex.Replace(strFileName, @"\.edb", ".stm", RegexOptions.IgnoreCase);

                // GetDirectoryName returns an empty string for a bare file name, which gives a
                // path rooted at "\" rather than a relative one.
                Stm.strStmPath = (strFolderPath + @"\" + strFileName);
            }

            //it will search for the log4net.config and configure the object
            log4net.Config.XmlConfigurator.Configure();
        }
        /// <summary>
        /// Constructor for Edb2003 class just initialize the member variables
        /// </summary>
        /// <param name="p_strEdbPath">Path of the EDB file</param>
        /// <param name="p_strStmPath">Path of the STM file, this can be empty string, if its empty the function automatically generates the path from the EDB file name</param>
        /// <param name="p_intScanThreadCount">Number of threads to be used in advacened scanning</param>
        public Edb2003(string p_strEdbPath, string p_strStmPath, int p_intScanThreadCount)
        {
            m_fileStream = null;
            m_intScanThreadCount = 0;
            m_IsAdvanceScan = false;
            //create the FileStream object using the EDB File path
            EdbEngine.m_strEdbPath = p_strEdbPath;
            m_fileStream = new FileStream(p_strEdbPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            m_intScanThreadCount = p_intScanThreadCount;
            m_IsAdvanceScan = true;
            // These static flags are shared by every engine in the process, so creating one
            // advance engine also switches later ones into advance mode.
            EdbEngine.g_bIsAdvanceScan = true;
            EdbEngine.g_intNoOfThreads = p_intScanThreadCount;
            //if the STM path is empty then generate the path from the EDB file path
            if (p_strStmPath != "" && p_strStmPath != null)
            {
                Stm.strStmPath = p_strStmPath;
            }
            else
            {
                string strFolderPath;
                string strFileName;
                strFolderPath = Path.GetDirectoryName(p_strEdbPath);
                strFileName = Path.GetFileName(p_strEdbPath);
                strFileName = Regex.Replace(strFileName, @"\.edb", ".stm", RegexOptions.IgnoreCase);

                Stm.strStmPath = (strFolderPath + @"\" + strFileName);
            }

            //it will search for the log4net.config and configure the object
            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// Initialize the private store
        /// </summary>
        /// <returns>if success true otherwise false</returns>
        public override bool InitPrivateStore()
        {
            bool bResult = false;
            EdbEngine.isPublicFolderScan = false;
            if (m_IsAdvanceScan)
            {
                //operation take time so just added EventHandlers for logging operations
                m_objHelper.updateScanStatus += new EdbHelper.ScanStatusUpdateHandler(EdbEngine_UpdateScanStatus);
                // Handlers are added on each call and never removed, so calling this twice reports
                // every status message twice.
                base.RecoveryStatusUpdateEvent += new EdbEngine.RecoveryStatusUpdate(EdbEngine_UpdateScanStatus);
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
             
                    // The header must be read before any table, because the catalog read below
                    // depends on it.
                    EdbHelper.ReadFileHeader(EdbEngine.m_strEdbPath);
                

                    if (m_delRecoveryStatusUpdate != null)
                    m_delRecoveryStatusUpdate("File header read complete", 20);

                // Start reading catalog
                EdbTable tblTemp = new EdbTable();
                tblTemp.m_strTableName = "MSysObjects";
                // The catalog table is read from root page 4; the Mailbox and Folders entries it
                // fills in are then looked up by name.
                tblTemp.m_i32RootPgNo = 4;
                tblTemp.ReadTable(true);

                if (m_delRecoveryStatusUpdate != null)
                    m_delRecoveryStatusUpdate("Catalog read complete", 40);

                if (EdbTable.m_hshTabNameMap.ContainsKey("Mailbox"))
                {
                    int i32Pgno = (int)EdbTable.m_hshTabNameMap["Mailbox"];
                    // A Mailbox name whose page has no table entry is skipped silently, with no
                    // exception.
                    if (EdbTable.m_hshEDBTable.ContainsKey(i32Pgno))
                    {
                        EdbTable tbl = (EdbTable)EdbTable.m_hshEDBTable[i32Pgno];
                        //read the catalog for Mailbox repository
                        tbl.ReadTable(true);
                    }
                }
                else
                {
                    throw new EdbException(3758096435, "Could find Mailbox repository");
                }
                    if(EdbMailbox.hshMailbox.Count==0)
                    {
                      // Both outcomes are logged at error level, so the mailbox count shows up
                      // even when error is the only level enabled.
                      EdbEngine.m_objLogFile.Error("No Mailboxes found");
                    }
                    else
                    {
                        EdbEngine.m_objLogFile.Error("Mailboxes " + EdbMailbox.hshMailbox.Count.ToString());
                     }

                if (m_delRecoveryStatusUpdate != null)
                    m_delRecoveryStatusUpdate("Mailbox repository read complete", 60);

                if (EdbTable.m_hshTabNameMap.ContainsKey("Folders"))
                {
                    int i32Pgno = (int)EdbTable.m_hshTabNameMap["Folders"];
                    if (EdbTable.m_hshEDBTable.ContainsKey(i32Pgno))
                    {
                        EdbTable tbl = (EdbTable)EdbTable.m_hshEDBTable[i32Pgno];
                        //read the catalog for Folder repository
                        tbl.ReadTable(true);
                    }
                }
                else
                {
                    // The Folders table is read after Mailbox, so a missing Folders table is
                    // reported only once the mailbox read has already run.
                    throw new EdbException(3758096485, "Could find Folder repository");
                }


                if (m_delRecoveryStatusUpdate != null)
                    m_delRecoveryStatusUpdate("Folder repository read complete.", 100);

                bResult = true;
            }
            catch (EdbException e)
            {
                // The exception is rebuilt from its code and message, so the original stack trace
                // is lost.
                throw new EdbException(e.m_uintErrorCode, e.m_strErrorMsg);
            }
            catch (Exception ex)
            {
                // Any other exception is only logged and bResult keeps its initial false, so the
                // caller sees the failure.
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace.ToString());
            }
            }
            return bResult;

        }
        /// <summary>
        /// This function updates the RecoverStatus event to update UI
        /// </summary>
        /// <param name="p_strMessage">Message</param>
        /// <param name="p_intPer">Completeness in terms of percentage</param>
        internal void EdbEngine_UpdateScanStatus(string p_strMessage, int p_intPer)
        {
            try
            {
                // Exceptions thrown by UI handlers are swallowed so that a failing listener cannot
                // stop the scan.
                if(m_delRecoveryStatusUpdate!=null)
                m_delRecoveryStatusUpdate(p_strMessage, p_intPer);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Initialize the public store 
        /// </summary>
        /// <returns>if success true otherwise false</returns>
        public override bool InitPublicStore()
        {
            // This starts false, so an exception caught below and only logged makes the method
            // return false.
            bool bResult = false;
            EDBPublicFolder publicFolderDummy = new EDBPublicFolder();
            // Key 0 holds a placeholder folder object set up before any folder is read.
            EDBPublicFolder.hshEDBPublicFolder[0] = publicFolderDummy;
            EdbEngine.isPublicFolderScan = true;
            if (m_IsAdvanceScan)
            {
                //operation take time so just added EventHandlers for logging each operations
                m_objHelper.updateScanStatus += new EdbHelper.ScanStatusUpdateHandler(EdbEngine_UpdateScanStatus);
                base.RecoveryStatusUpdateEvent += new EdbEngine.RecoveryStatusUpdate(EdbEngine_UpdateScanStatus);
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

                EdbHelper.ReadFileHeader(EdbEngine.m_strEdbPath);


                if (m_delRecoveryStatusUpdate != null)
                    m_delRecoveryStatusUpdate("File header read complete", 20);

                // Start reading catalog
                EdbTable tblTemp = new EdbTable();
                tblTemp.m_strTableName = "MSysObjects";
                tblTemp.m_i32RootPgNo = 4;
                tblTemp.ReadTable(true);

                if (m_delRecoveryStatusUpdate != null)
                    m_delRecoveryStatusUpdate("Catalog read complete", 40);

                if (EdbTable.m_hshTabNameMap.ContainsKey("Folders"))
                {
                    int i32Pgno = (int)EdbTable.m_hshTabNameMap["Folders"];
                    if (EdbTable.m_hshEDBTable.ContainsKey(i32Pgno))
                    {
                        EdbTable tbl = (EdbTable)EdbTable.m_hshEDBTable[i32Pgno];
                        //read the catalog for Folder repository
                        tbl.ReadTable(true);
                    }
                }
                else
                {
                    throw new EdbException(3758096485, "Could find Folder repository");
                }


                if (m_delRecoveryStatusUpdate != null)
                    m_delRecoveryStatusUpdate("Folder repository read complete.", 100);

                bResult = true;

            }
            catch (EdbException e)
            {
                throw new EdbException(e.m_uintErrorCode, e.m_strErrorMsg);
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace.ToString());
            }
            }
            return bResult;
        }
    }
}
