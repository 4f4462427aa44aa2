/*
 * Chooses the Exchange-version engine for an EDB file from its page size and keeps the static
 * state shared by one recovery run. The factory methods switch on EdbFileHeader.m_intPageSize
 * after EdbHelper.ReadFileHeader succeeds, create Edb2003, Edb2007 or Edb2010, and store the
 * header and body sizes back into EdbFileHeader. During leaf-page scanning AddToCollection fills a
 * hashtable of per-FDP LeafNodeDictionaryCollection objects under a shared lock, and
 * SortAllKeysArrayLists sorts them. ReadTableLeafPages turns a table's collection in
 * m_hshLeafPages into a page list for EdbTable, and CloseEDBEngine clears the shared tables of
 * this and other classes.
 */
using System;
using System.Collections;
using Oyster.Math;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System.Diagnostics;


namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// An abstract class, CreateEdbInstance function creates the objects of the corresponding
    /// files(2003,2007 or 2010) based on the passed environment
    /// </summary>
    public abstract class EdbEngine
    {
        public delegate void RecoveryStatusUpdate(string p_strMessage, int p_intPercentage);
        public virtual event RecoveryStatusUpdate RecoveryStatusUpdateEvent;
        /// <summary>
        /// Page header sizes by version, set by the factory methods.
        /// </summary>
        private enum PageHeadSize
        {
            /// <summary>
            /// Header bytes at the start of each page; the body size is the page size minus this,
            /// e.g. 4096 − 40 = 4056 for 2003, 8192 − 40 = 8152 for 2007 and 32768 − 80 = 32688 for
            /// 2010.
            /// </summary>
            Exchange2003 = 40,
            Exchange2007 = 40,
            Exchange2010 = 80
        }
        /// <summary>
        /// Static, so every engine instance in the process shares it; CloseEDBEngine empties it.
        /// </summary>
        internal static Hashtable m_hshFidDatatableMap = new Hashtable();
        /// <summary>
        /// Taken by both AddToCollection and SortAllKeysArrayLists, so a sort waits for an add in
        /// progress and vice versa, letting scanning threads share one hashtable.
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// CloseEDBEngine does not reset this flag.
        /// </summary>
        internal static bool isPublicFolderScan = false;

        /// <summary>
        /// Keyed by table ID; ReadTableLeafPages casts each value to
        /// LeafNodeDictionaryCollection&lt;IntX, int&gt;.
        /// </summary>
        internal static Hashtable m_hshLeafPages = new Hashtable();
        internal static Hashtable m_hshLongValuePages = new Hashtable();

        public static string m_strEdbPath = "";

        private static bool g_bVerifyUnicode = true;
        public static bool VerifyUnicode
        {
            get
            {
                return g_bVerifyUnicode;
            }
            set
            {
                g_bVerifyUnicode = value;
            }
        }

        /// <summary>
        /// CloseEDBEngine resets g_bIsAdvanceScan to false but leaves g_intNoOfThreads unchanged.
        /// </summary>
        public static bool g_bIsAdvanceScan = false;
        public static int g_intNoOfThreads = 0;

        /// <summary>
        /// Created per instance by the constructor, unlike the static tables above, which all
        /// instances share.
        /// </summary>
        internal EdbHelper m_objHelper;

        internal static ILog m_objLogFile = LogManager.GetLogger("EDB Engine");

        /// <summary>
        /// Chaseset property value when the user selects less number of folders while extracting and non-keyword selected
        /// </summary>
        public static string Charset = "";

        protected EdbEngine()
        {
            m_objHelper = new EdbHelper();
        }

        /// <summary>
        /// Creates the object of the required EdbFile based on the passed file
        /// </summary>
        /// <param name="strEdbPath"></param>
        /// <param name="strStmPath"></param>
        /// <returns></returns>
        public static EdbEngine CreateEdbInstance(string strEdbPath, string strStmPath)
        {
            // Returns null, after logging, when ReadFileHeader reports false, when the page size
            // is none of 4096, 8192 or 32768, or when construction throws. The version constructor
            // runs before m_intHeaderSize and m_intPgBodySize are assigned below, so it does not
            // see this file's values in those fields.
            EdbEngine objRetVal = null;

            try
            {
                // The switch reads the static EdbFileHeader.m_intPageSize, so it depends on
                // ReadFileHeader having just processed this file.
                if (EdbHelper.ReadFileHeader(strEdbPath))
                {
                    switch (EdbFileHeader.m_intPageSize)
                    {
                        case 4096:
                            objRetVal = new Edb2003(strEdbPath, strStmPath);
                            EdbFileHeader.m_intHeaderSize = (int)PageHeadSize.Exchange2003;
                            EdbFileHeader.m_intPgBodySize = EdbFileHeader.m_intPageSize - EdbFileHeader.m_intHeaderSize;
                            m_objLogFile.Debug("Exchange version : 2003");
                            break;
                        case 8192:
                            objRetVal = new Edb2007(strEdbPath, strStmPath);
                            EdbFileHeader.m_intHeaderSize = (int)PageHeadSize.Exchange2007;
                            EdbFileHeader.m_intPgBodySize = EdbFileHeader.m_intPageSize - EdbFileHeader.m_intHeaderSize;
                            m_objLogFile.Debug("Exchange version : 2007");
                            break;
                        case 32768:
                            objRetVal = new Edb2010(strEdbPath, strStmPath);
                            EdbFileHeader.m_intHeaderSize = (int)PageHeadSize.Exchange2010;
                            EdbFileHeader.m_intPgBodySize = EdbFileHeader.m_intPageSize - EdbFileHeader.m_intHeaderSize;
                            m_objLogFile.Debug("Exchange version : 2010");
                            break;
                        default:
                            // An unknown page size throws here; the catch below logs it, and the
                            // caller receives null.
                            throw new EdbException(0xE000040A, "Unknown EDB file format with Size " + EdbFileHeader.m_intPageSize.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(ex.Message);
                m_objLogFile.Error(ex.StackTrace);
            }
            return objRetVal;
        }

        /// <summary>
        /// Same dispatch and failure handling as CreateEdbInstance, but each version constructor
        /// also receives the scan thread count; this method sets neither g_bIsAdvanceScan nor
        /// g_intNoOfThreads.
        /// </summary>
        public static EdbEngine CreateEdbInstanceForAdvanceScan(string strEdbPath, string strStmPath, int p_intScanThreadCount)
        {
            EdbEngine objRetVal = null;

            try
            {
                if (EdbHelper.ReadFileHeader(strEdbPath))
                {
                    switch (EdbFileHeader.m_intPageSize)
                    {
                        case 4096:
                            objRetVal = new Edb2003(strEdbPath, strStmPath, p_intScanThreadCount);
                            EdbFileHeader.m_intHeaderSize = (int)PageHeadSize.Exchange2003;
                            EdbFileHeader.m_intPgBodySize = EdbFileHeader.m_intPageSize - EdbFileHeader.m_intHeaderSize;
                            m_objLogFile.Debug("Exchange version : 2003");
                            break;
                        case 8192:
                            objRetVal = new Edb2007(strEdbPath, strStmPath, p_intScanThreadCount);
                            EdbFileHeader.m_intHeaderSize = (int)PageHeadSize.Exchange2007;
                            EdbFileHeader.m_intPgBodySize = EdbFileHeader.m_intPageSize - EdbFileHeader.m_intHeaderSize;
                            m_objLogFile.Debug("Exchange version : 2007");
                            break;
                        case 32768:
                            objRetVal = new Edb2010(strEdbPath, strStmPath, p_intScanThreadCount);
                            EdbFileHeader.m_intHeaderSize = (int)PageHeadSize.Exchange2010;
                            EdbFileHeader.m_intPgBodySize = EdbFileHeader.m_intPageSize - EdbFileHeader.m_intHeaderSize;
                            m_objLogFile.Debug("Exchange version : 2010");
                            break;
                        default:
                            throw new EdbException(0xE000040A, "Unknown EDB file format with Size " + EdbFileHeader.m_intPageSize.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(ex.Message);
                m_objLogFile.Error(ex.StackTrace);
            }
            return objRetVal;
        }

        /// <summary>
        /// Clears the static variables after completion of the recovery
        /// </summary>
        /// <returns></returns>
        public static bool CloseEDBEngine()
        {
            // Returns true only when every clear and reset below completes; an exception is
            // swallowed without logging and yields false, leaving the later steps undone. Charset,
            // m_strEdbPath, isPublicFolderScan, VerifyUnicode and g_intNoOfThreads keep their
            // values.
            bool l_bolBretVal = false;
            try
            {
                // The null checks let a field that was set to null be skipped instead of ending
                // the sequence with an exception.
                if (m_hshFidDatatableMap != null)
                    m_hshFidDatatableMap.Clear();
                if (EdbFolder.hshFidDatatableMap != null)
                    EdbFolder.hshFidDatatableMap.Clear();
                if (EdbFolder.hshAllFolderList != null)
                    EdbFolder.hshAllFolderList.Clear();

                if (EdbMailbox.hshMailbox != null)
                    EdbMailbox.hshMailbox.Clear();

                if (EdbTable.m_hshTabNameMap != null)
                    EdbTable.m_hshTabNameMap.Clear();
                if (EdbTable.m_hshEDBTable != null)
                    EdbTable.m_hshEDBTable.Clear();
                if (EDBPublicFolder.hshEDBPublicFolder != null)
                    EDBPublicFolder.hshEDBPublicFolder.Clear();

                if (m_hshLeafPages != null)
                    m_hshLeafPages.Clear();
                if (m_hshLongValuePages != null)
                    m_hshLongValuePages.Clear();
                g_bIsAdvanceScan = false;
                // Static members of a generic class belong to each closed type, so these resets
                // affect only LeafNodeDictionaryCollection<IntX, int>, the instantiation this
                // class builds. The flags are cleared before CloseCollection is called.
                LeafNodeDictionaryCollection<Oyster.Math.IntX, int>.m_blIsDBCreated = false;
                LeafNodeDictionaryCollection<Oyster.Math.IntX, int>.IsPersistSet = false;
                LeafNodeDictionaryCollection<Oyster.Math.IntX, int>.m_blPersist = false;
                LeafNodeDictionaryCollection<Oyster.Math.IntX, int>.CloseCollection();
                l_bolBretVal = true;
            }
            catch (Exception)
            {

            }
            return l_bolBretVal;
        }

        /// <summary>
        /// Used to add the key to table collection
        /// This function will be called asynchronously
        /// WHILE SCANNING THE LEAF PAGES
        /// </summary>
        /// <param name="p_intPageNumber"></param>
        /// <param name="p_intFDPNo"></param>
        /// <param name="p_ixFinalKey"></param>
        /// <param name="p_hshTableIDs"></param>
        /// <returns></returns>
        internal static bool AddToCollection(int p_intPageNumber, int p_intFDPNo, IntX p_ixFinalKey, ref Hashtable p_hshTableIDs)
        {
            // Under locker, creates a collection for an FDP number seen for the first time, or
            // appends the key and page number to the existing one. Holding the lock across both
            // the check and the add stops two threads from each creating a collection for the same
            // FDP number. Returns false when the stored entry is null, when Add on an existing
            // collection reports failure, or when anything throws; errors are logged, never
            // rethrown.
            bool l_bolRetVal = false;
            LeafNodeDictionaryCollection<IntX, int> l_objLeafCollection = null;

            try
            {
                lock (locker)
                {
                    if (!p_hshTableIDs.ContainsKey(p_intFDPNo))
                    {
                        try
                        {
                            l_objLeafCollection = new LeafNodeDictionaryCollection<IntX, int>();

                            // For a new FDP number the result of Add is not examined: once the
                            // collection is stored, the method returns true.
                            l_objLeafCollection.Add(p_intFDPNo, p_ixFinalKey, p_intPageNumber);

                            p_hshTableIDs.Add(p_intFDPNo, l_objLeafCollection);
                            l_bolRetVal = true;
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.Error("Error updating leaf page collection");
                            m_objLogFile.Error(ex.StackTrace);
                        }
                    }
                    else
                    {
                        try
                        {
                            // A key present with a null value fails both checks, so nothing is
                            // added and false is returned.
                            if ((LeafNodeDictionaryCollection<IntX, int>)p_hshTableIDs[p_intFDPNo] != null)
                            {
                                l_objLeafCollection = (LeafNodeDictionaryCollection<IntX, int>)p_hshTableIDs[p_intFDPNo];

                                if (l_objLeafCollection != null)
                                {
                                    if (l_objLeafCollection.Add(p_intFDPNo, p_ixFinalKey, p_intPageNumber))
                                    {
                                        l_bolRetVal = true;
                                    }
                                    else
                                    {
                                        l_bolRetVal = false;
                                        m_objLogFile.Error("Error updating leaf page collection");
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            l_bolRetVal = false;
                            m_objLogFile.Error(ex.Message);
                            m_objLogFile.Error(ex.StackTrace);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Error(ex.Message);
                m_objLogFile.Error(ex.StackTrace);
            }

            return l_bolRetVal;
        }

        /// <summary>
        /// sorts all pages of the table in ascending order
        /// </summary>
        /// <param name="p_hshPages"></param>
        /// <returns></returns>
        public static bool SortAllKeysArrayLists(Hashtable p_hshPages)
        {
            // A null or empty table counts as success and returns without taking the lock.
            bool l_bolRetVal = false;

            if ((p_hshPages == null) || (p_hshPages.Count == 0))
                return true;

            try
            {
                lock (locker)
                {
                    // Every value must be a LeafNodeDictionaryCollection<IntX, int>. Any other
                    // value fails the cast, the exception is logged and false is returned, and
                    // collections already visited stay sorted.
                    foreach (LeafNodeDictionaryCollection<IntX, int> l_leafCollection in p_hshPages.Values)
                    {
                        l_leafCollection.SortAllArrayLists();
                    }
                    l_bolRetVal = true;
                }
            }
            catch (Exception ex)
            {
                l_bolRetVal = false;
                m_objLogFile.Error(ex.Message);
                m_objLogFile.Error(ex.StackTrace);
            }
            return l_bolRetVal;
        }

        /// <summary>
        /// Reads leaf pages of the specific passed table
        /// Calls ReadLeafPagesForTable of EdbTable
        /// </summary>
        /// <param name="p_strTableName"></param>
        /// <returns></returns>
        public static bool ReadTableLeafPages(string p_strTableName)
        {
            // Finds the table ID by name in EdbTable.m_hshTabNameMap, then the EdbTable and its
            // leaf collection by that ID. It builds the page list and passes it to Init and
            // ReadLeafPagesForTable. Returns false when the name is unknown, the read fails or an
            // exception occurs; a missing leaf collection, or a missing EdbTable once pages were
            // found, surfaces as a logged NullReferenceException. A table that yields no pages
            // returns true without being read.
            object l_objLocker = new object();
            bool l_bolRetVal = true;
            LeafNodeDictionaryCollection<IntX, int> l_objLeafCollection = null;

            ArrayList l_arlPages = new ArrayList();

            int l_intPageNumber = 0;
            int l_intPageCounter = 0;
            int l_intRowcounter = 0;
            int l_intKeyCount = 0;
            IntX l_ixKey = 0;

            int l_intTabID = 0;
            EdbTable l_objTable = null;
            try
            {
                lock (l_objLocker)
                {
                    if (EdbTable.m_hshTabNameMap.ContainsKey(p_strTableName))
                    {
                        l_intTabID = (int)EdbTable.m_hshTabNameMap[p_strTableName];

                        if (EdbTable.m_hshEDBTable.ContainsKey(l_intTabID))
                            l_objTable = (EdbTable)(EdbTable.m_hshEDBTable[l_intTabID]);

                        l_objLeafCollection = (LeafNodeDictionaryCollection<IntX, int>)m_hshLeafPages[l_intTabID];
                        l_arlPages.Clear();

                        l_intPageCounter = 0;

                        #region Create Leaf Page collection
                        // Walks the collection block by block up to g_iTotalCollectionCount, and a
                        // null block stops the walk early. For each key in a block, Search yields
                        // its page number, which is appended, so the list follows key order:
                        // blocks [k1, k2] and [k3] give the pages of k1, k2, k3. When
                        // m_arlLocalKeys is null, GetAllLeafPages supplies the whole list at once.
                        while (l_intPageCounter < l_objLeafCollection.g_iTotalCollectionCount)
                        {
                            if (l_objLeafCollection.m_arlLocalKeys != null)
                            {
                                if (l_objLeafCollection.m_arlLocalKeys[l_intPageCounter] == null)
                                    break;

                                l_intRowcounter = 0;
                                while (l_intRowcounter < l_objLeafCollection.m_arlLocalKeys[l_intPageCounter].Count)
                                {
                                    l_ixKey = (IntX)l_objLeafCollection.m_arlLocalKeys[l_intPageCounter][l_intRowcounter];
                                    l_objLeafCollection.Search(l_ixKey, out l_intPageNumber, out l_intKeyCount);
                                    l_arlPages.Add(l_intPageNumber);
                                    l_intRowcounter++;
                                }
                            }
                            else
                            {
                                l_arlPages = l_objLeafCollection.GetAllLeafPages();
                                break;
                            }
                            l_intPageCounter++;
                        }
                        #endregion

                        if ((l_arlPages.Count != 0) && (l_arlPages != null))
                        {
                            l_objTable.m_strTableName = p_strTableName;
                            l_objTable.Init(l_arlPages);
                            // The list is passed by ref, so ReadLeafPagesForTable may replace or
                            // alter it.
                            if (!l_objTable.ReadLeafPagesForTable(ref l_arlPages))
                            {
                                l_bolRetVal = false;
                                m_objLogFile.Error("Error in reading " + p_strTableName + "table");
                            }
                            else
                                l_bolRetVal = true;
                        }
                    }
                    else
                    {
                        l_bolRetVal = false;
                        m_objLogFile.Error(p_strTableName + " table not found");
                    }
                }
            }
            catch (Exception ex)
            {
                l_bolRetVal = false;
                m_objLogFile.Error(ex.Message);
                m_objLogFile.Error(ex.StackTrace);
            }
            return l_bolRetVal;
        }

        public abstract bool InitPrivateStore();
        public abstract bool InitPublicStore();
    }
}
