/*
 * Stores key-value pairs for leaf pages, either in memory or in a Jet database table, and looks
 * keys up by exact match or by nearest neighbour. The constructor picks one of the two modes once
 * per process from the size of the file at EdbEngine.m_strEdbPath: under 5 GiB the pairs go into
 * up to ten Dictionary/ArrayList pairs, otherwise into an .mdb file beside the executing assembly.
 * Add fills the chosen store, SortAllArrayLists orders the in-memory key lists, and
 * Search/SearchTest then binary-search them by comparing keys parsed as base-16 numbers. Mode
 * flags, the connection, the command object and the list of created tables are static, so every
 * instance of the same closed generic type shares them. CloseCollection drops or empties each
 * table that Add created.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Web;
using System.Windows.Forms;
using log4net;
using Oyster.Math;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// This class will work as dictionary containing leaf pages of edb
    /// </summary>
    /// <typeparam name="TKey">Key to be store</typeparam>
    /// <typeparam name="TValue">Value to be store</typeparam>
    internal class LeafNodeDictionaryCollection<TKey, TValue>
    {
        #region Properties

        /// <summary>
        /// In-memory store, one slot per dictionary; only slots 0 through m_iCurrentDictInUse are
        /// allocated, and the array stays null in persist mode.
        /// </summary>
        internal Dictionary<TKey, TValue>[] m_DictArrList;
        /// <summary>
        /// Parallel to m_DictArrList: slot i holds the keys of dictionary i in insertion order
        /// until SortAllArrayLists sorts them for the binary search in SearchKey.
        /// </summary>
        internal ArrayList[] m_arlLocalKeys;

        /// <summary>
        /// Number of dictionary slots. With MAX_LIMIT entries each, memory mode holds at most 10 x
        /// 20,000,000 = 200,000,000 pairs before Add starts returning false.
        /// </summary>
        internal int g_iTotalCollectionCount = 10;          // save collection count 
        internal int m_iTotalCount = 0;                     // save total count
        internal int m_iCurrentDictInUse = 0;               // save current dictionary index
        /// <summary>
        /// Names of every table created by Add in persist mode, across all instances, so that
        /// CloseCollection can drop them.
        /// </summary>
        internal static ArrayList m_arlTables=new ArrayList();
        /// <summary>
        /// True selects the database store for every instance; decided once in the constructor from
        /// the size of the EDB file.
        /// </summary>
        internal static bool m_blPersist=false;             // flag to indicate whether to persist or not
        /// <summary>
        /// Set after the first instance has prepared the .mdb file, so later instances reuse it
        /// without dropping tables again.
        /// </summary>
        internal static bool m_blIsDBCreated = false;
        /// <summary>
        /// Guards the size check so it runs only once; it stays false if that check throws, so the
        /// next constructor tries again.
        /// </summary>
        internal static bool IsPersistSet = false;
        /// <summary>
        /// Assigned at the end of the constructor and taken by TryGetValue; the other members do
        /// not lock it.
        /// </summary>
        private object lockObject = null;                   // Required for thread sync

        /// <summary>
        /// Set when the recovery path in the constructor opens the connection, which keeps the
        /// second connection attempt from opening another one.
        /// </summary>
        internal static bool IsConnected = false;
        #endregion

        #region Private Data Members
        /// <summary>
        /// Makes the first persist-mode Add create this instance's table; later calls only insert
        /// into it.
        /// </summary>
        private bool IsTableIdSet = false;
        /// <summary>
        /// Table name used by every query of this instance; it stays 0 until the first persist-mode
        /// Add assigns tabId.
        /// </summary>
        private int TableId = 0;
        /// <summary>
        /// Directory of the executing assembly plus "AdvanceScanDB"; the ".mdb" extension is added
        /// wherever the path is used.
        /// </summary>
        private static string DBPath = "";
        private static FileInfo exeFile = null;
        private static OleDbCommand m_objCommand = null;
        /// <summary>
        /// One connection shared by all instances; every command in the file runs on it.
        /// </summary>
        private static OleDbConnection m_objConnection = null;
        /// <summary>
        /// Capacity of one dictionary; when the current one reaches it, Add moves to the next slot.
        /// </summary>
        private static int MAX_LIMIT = 20000000;
        /// <summary>
        /// Threshold in whole GiB for the EDB file; at or above it the database store is used.
        /// </summary>
        private int LIMIT = 5;
       
        /// <summary>
        /// Built over the same arrays as the collection, so Clear, Remove and GetEnumerator act on
        /// the live data; it stays null in persist mode.
        /// </summary>
        private PrinoVexDictEnum<TKey, TValue> m_SysIEnum = null;

        private static ILog m_objLogFile = log4net.LogManager.GetLogger("LeafNodeDictionary");
        #endregion

        #region Constructor
        /// <summary>
        /// constructor to create collection object.
        /// </summary>
        public LeafNodeDictionaryCollection()
        {
            try
            {
                try
                {
                    // IsPersistSet is static, so only the first successful constructor reads the
                    // file size; every later instance inherits the same mode.
                    if (!IsPersistSet)
                    {
                        FileInfo FInfo = new FileInfo(EdbEngine.m_strEdbPath);

                        // Integer division truncates to whole GiB. For example, 4.9 GiB gives 4,
                        // which keeps memory mode, while 5.0 GiB gives 5, which switches to the
                        // database.
                        long fsize = FInfo.Length / (1024 * 1024 * 1024);
                        if (fsize < LIMIT)
                        {
                            m_blPersist = false;
                        }
                        else
                        {
                            m_blPersist = true;
                        }
                        FInfo = null;
                        IsPersistSet = true;
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Debug(ex.Message);
                    m_objLogFile.Debug(ex.StackTrace);
                }
                // In memory mode only the first slot is allocated here; Add allocates later slots
                // as each dictionary fills.
                if(!m_blPersist)
                {
                    try
                    {
                        m_iTotalCount = 0;
                        m_iCurrentDictInUse = 0;
                        // The arrays are sized once to g_iTotalCollectionCount; changing that
                        // field after construction does not resize them.
                        m_DictArrList = new Dictionary<TKey, TValue>[g_iTotalCollectionCount];
                        m_arlLocalKeys = new ArrayList[g_iTotalCollectionCount];
                        m_DictArrList[m_iCurrentDictInUse] = new Dictionary<TKey, TValue>();
                        m_arlLocalKeys[m_iCurrentDictInUse] = new ArrayList();
                        // The enumerator receives the array references themselves, so slots filled
                        // later by Add are visible through it.
                        m_SysIEnum = new PrinoVexDictEnum<TKey, TValue>(m_DictArrList, m_arlLocalKeys);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Debug(ex.Message);
                        m_objLogFile.Debug(ex.StackTrace);
                    }
                }
                else
                {
                    try
                    {
                        try
                        {
                            #region create new databse
                            ADOX.Tables t = null;
                            int exeMsg = 0;
                            string query = "";

                            // m_blIsDBCreated is static, so only the first persist-mode instance
                            // builds the file and removes old tables.
                            if (!m_blIsDBCreated)
                            {
                                // Location is the full path of the assembly file; removing its
                                // file name keeps the directory with its trailing separator.
                                DBPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                                exeFile = new FileInfo(DBPath);
                                // IndexOf finds the first occurrence of the file name, so the cut
                                // is made at that position in the full path.
                                DBPath = DBPath.Remove(DBPath.IndexOf(exeFile.Name));

                                DBPath += "AdvanceScanDB";

                                m_objLogFile.Error("Path : " + DBPath);

                                ADOX.Catalog objcat = new ADOX.Catalog();
                                try
                                {
                                    // Engine Type 5 selects the Jet 4.0 file format; Create throws
                                    // when the file already exists, which sends control to the
                                    // recovery branch below.
                                    objcat.Create("Provider               =   Microsoft.Jet.OLEDB.4.0" +
                                                ";Data Source            =   " + DBPath + ".mdb" +
                                                ";Jet OLEDB:Engine Type  =   5");
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.Error(ex.Message);
                                    m_objLogFile.Error(ex.StackTrace);
                                    // If Create throws, the code opens the existing file directly,
                                    // opens the catalog on it too, then drops every table the
                                    // catalog lists, so no rows from an earlier run remain.
                                    try
                                    {
                                        // This branch needs its own connection because the DROP
                                        // commands below run on m_objConnection before the later
                                        // connection step.
                                        if (m_objConnection == null)
                                        {
                                            m_objConnection = new OleDbConnection("Provider=Microsoft.JET.OLEDB.4.0" + ";data source=" +
                                                   DBPath + ".mdb;");
                                            m_objConnection.Open();
                                            IsConnected = true;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        m_objLogFile.Error("Error in connection of database...");
                                        m_objLogFile.Error(e.Message);
                                        m_objLogFile.Error(e.StackTrace);
                                    }
                                    {
                                        // Pointing the catalog at the existing file lets it
                                        // enumerate the tables left over from an earlier run.
                                        objcat.ActiveConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DBPath + ".mdb";
                                        t = objcat.Tables;
                                        // This loop does not skip the MSys tables; a failure on
                                        // any table is logged and the loop continues with the next
                                        // one.
                                        for (int i = 0; i < t.Count; i++)
                                        {
                                            try
                                            {
                                                query = "DROP table " + t[i].Name.ToString();
                                                exeMsg = -1;
                                                m_objCommand = new OleDbCommand(query, m_objConnection);
                                                exeMsg = m_objCommand.ExecuteNonQuery();
                                            }
                                            catch (Exception ex1)
                                            {
                                                m_objLogFile.Error("Error in deleting table : " + t[i].Name.ToString());
                                                m_objLogFile.Error(ex1.Message);
                                                m_objLogFile.Error(ex1.StackTrace);
                                            }
                                        }
                                        // The catalog is released and set to null, so the second
                                        // drop loop and the release below are skipped on this
                                        // path.
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(objcat);
                                        objcat = null;
                                        m_blIsDBCreated = true;
                                    }
                                }
                                m_objLogFile.Debug("Database created successfully");
                                try
                                {
                                    // create database connection
                                    if (m_objConnection == null && !IsConnected)
                                    {
                                        m_objConnection = new OleDbConnection("Provider=Microsoft.JET.OLEDB.4.0" + ";data source=" +
                                               DBPath + ".mdb;");
                                        m_objConnection.Open();
                                    }
                                }
                                catch (Exception exe)
                                {
                                    m_objLogFile.Error("Error in connection of database...");
                                    m_objLogFile.Error(exe.Message);
                                    m_objLogFile.Error(exe.StackTrace);
                                }
                                // objcat is non-null only when Create succeeded, i.e. the file is
                                // new; it then still lists the Jet system tables, which are
                                // skipped.
                                if (objcat != null)
                                {
                                    t = objcat.Tables;
                                    for (int i = 0; i < t.Count; i++)
                                    {
                                        try
                                        {
                                            // These four names are the Jet system tables; dropping
                                            // them is not attempted.
                                            if (t[i].Name.ToString() == "MSysACEs" || t[i].Name.ToString() == "MSysObjects" || t[i].Name.ToString() == "MSysQueries" || t[i].Name.ToString() == "MSysRelationships")
                                                continue;
                                            query = "DROP table " + t[i].Name.ToString();
                                            exeMsg = -1;
                                            m_objCommand = new OleDbCommand(query, m_objConnection);
                                            exeMsg = m_objCommand.ExecuteNonQuery();
                                        }
                                        catch (Exception ex1)
                                        {
                                            m_objLogFile.Error("Error in deleting table : " + t[i].Name.ToString());
                                            m_objLogFile.Error(ex1.Message);
                                            m_objLogFile.Error(ex1.StackTrace);
                                        }
                                    }
                                }

                                // Releasing the catalog's COM reference frees the file handle it
                                // holds, so the OLE DB connection has sole use of the database.
                                if (objcat != null)
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(objcat);
                                }
                                objcat = null;

                                // Set on both the new-file and the existing-file paths, so no
                                // later instance repeats this setup.
                                m_blIsDBCreated = true;
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.Error("Error in creating database...");
                            m_objLogFile.Error(ex.Message);
                            m_objLogFile.Error(ex.StackTrace);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Debug(ex.Message);
                        m_objLogFile.Debug(ex.StackTrace);
                    }
                }
                // The lock object is created last but outside the mode branches, so it exists in
                // both modes unless an earlier statement outside the inner handlers throws.
                lockObject = new object();
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
            }
        }
        #endregion

        #region TryGetValue
        /// <summary>
        /// This function will gets.
        /// </summary>
        /// <param name="key">Key to search</param>
        /// <param name="value">Value with respective key</param>
        /// <returns>Search result</returns>
        /// 
        public bool TryGetValue(TKey key, out TValue value)
        {
            // Returns false with value left at default when no dictionary holds the key or when
            // lookup throws. In persist mode m_DictArrList is null, so the indexing throws and the
            // catch returns false.
            bool blOutResult = false;
            value = default(TValue);

            int index = 0;
            try
            {
                // object to block threads so that only one thread will access dictionaries simultaneously
                lock (lockObject)
                {
                    // Dictionaries are scanned from the oldest, and the first one holding the key
                    // wins; a key added to two slots resolves to the earlier slot.
                    for (index = 0; index <= m_iCurrentDictInUse; index++)
                    {
                        // Empty dictionaries are skipped; a slot not yet allocated is never
                        // reached because the loop stops at m_iCurrentDictInUse.
                        if (m_DictArrList[index].Count > 0)
                        {
                            blOutResult = m_DictArrList[index].TryGetValue(key, out value);
                            if (blOutResult == true)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
                return false;
            }
            return blOutResult;
        }
        #endregion

        #region ContainsKey
        /// <summary>
        /// This function will check whether desired key is present or not.
        /// </summary>
        /// <param name="key">key to be search</param>
        /// <returns>Search result</returns>
        public bool ContainsKey(TKey key)
        {
            // value is only needed as the out target of TryGetValue and is discarded.
            TValue value = default(TValue);
            bool blResult = false;
            // In persist mode no query is made and the result stays false.
            if (!m_blPersist)
            {
                try
                {
                    blResult = TryGetValue(key, out value);
                }
                catch (Exception ex)
                {
                    m_objLogFile.Debug(ex.Message);
                    m_objLogFile.Debug(ex.StackTrace);
                    return false;
                }
            }
            else
            {
            }
            return blResult;
        }

        #endregion

        #region Add
        /// <summary>
        /// This function will Add key-Value pair in dictionary.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value</param>
        public bool Add(int tabId, TKey key, TValue value)
        {
            bool blResult = false;

            try
            {
                // tabId is only used in persist mode; memory mode ignores it and keeps every pair
                // in the shared dictionary array.
                if (!m_blPersist)
                {
                    // add key-value pair in the dictionary or if dictionary get full then add new dictionary
                    if (m_DictArrList[m_iCurrentDictInUse].Count < MAX_LIMIT)
                    {
                        try
                        {
                            // The key goes into both the dictionary and its key list, so the
                            // list's count matches the dictionary's. A duplicate key throws
                            // ArgumentException here, which the handler below logs as a collection
                            // error and leaves the result false.
                            m_DictArrList[m_iCurrentDictInUse].Add(key, value);
                            m_arlLocalKeys[m_iCurrentDictInUse].Add(key);
                            blResult = true;
                        }
                        catch (Exception e)
                        {
                            OutOfMemoryException outMemoryException = new OutOfMemoryException();
                            // The exception is classified by type name; only an out-of-memory
                            // failure moves the pair to a fresh dictionary, and any other failure
                            // is logged.
                            if (e.GetType().ToString().CompareTo("System.OutOfMemoryException") == 0)
                            {
                                // The pair goes into the next slot only if one is free. For
                                // example, with 10 slots and m_iCurrentDictInUse at 9, 9 + 1 < 10
                                // fails, so the pair is dropped and the result stays false.
                                if (m_iCurrentDictInUse + 1 < g_iTotalCollectionCount)
                                {
                                    m_iCurrentDictInUse++;
                                    m_DictArrList[m_iCurrentDictInUse] = new Dictionary<TKey, TValue>();
                                    m_arlLocalKeys[m_iCurrentDictInUse] = new ArrayList();
                                    m_DictArrList[m_iCurrentDictInUse].Add(key, value);
                                    m_arlLocalKeys[m_iCurrentDictInUse].Add(key);
                                    blResult = true;
                                    m_objLogFile.Fatal("New dictionary added. New count : " + m_iCurrentDictInUse);
                                }
                                else
                                {
                                    m_objLogFile.Fatal("last dictionary reached");
                                }
                            }
                            else
                            {
                                m_objLogFile.Error("Collection error");
                                m_objLogFile.Error(e.Message);
                                m_objLogFile.Error(e.StackTrace);
                            }
                        }
                    }
                    else
                    {
                        // The current dictionary holds MAX_LIMIT entries, so the next slot is
                        // allocated and the pair becomes its first entry, with the same last-slot
                        // limit as above.
                        if (m_iCurrentDictInUse + 1 < g_iTotalCollectionCount)
                        {
                            m_iCurrentDictInUse++;
                            m_DictArrList[m_iCurrentDictInUse] = new Dictionary<TKey, TValue>();
                            m_arlLocalKeys[m_iCurrentDictInUse] = new ArrayList();
                            m_DictArrList[m_iCurrentDictInUse].Add(key, value);
                            m_arlLocalKeys[m_iCurrentDictInUse].Add(key);
                            blResult = true;
                            m_objLogFile.Fatal("New dictionary added. New count : " + m_iCurrentDictInUse);
                        }
                        else
                        {
                            m_objLogFile.Fatal("last dictionary reached");
                        }

                    }
                }
                else
                {
                    #region Persist
                    try
                    {
                        string query = "";
                        int exeMsg = 0;
                        // The first call creates a table named after tabId with a text key column
                        // and an integer page column; the name is recorded in m_arlTables for
                        // CloseCollection.
                        if (!IsTableIdSet)
                        {
                            try
                            {
                                TableId = tabId;
                                IsTableIdSet = true;
                                // The table name is the bare number, and every later query of this
                                // instance uses it.
                                query = "create table " + TableId + "(LocalKey varchar,PageNumber int)";
                                exeMsg = -1;
                                m_objCommand = new OleDbCommand(query, m_objConnection);
                                exeMsg = m_objCommand.ExecuteNonQuery();

                                // Recording the name only after ExecuteNonQuery means a failed
                                // CREATE reaches the catch, which records the name itself.
                                m_arlTables.Add(TableId);
                            }
                            catch (Exception exe)
                            {
                                // A failed CREATE, for example because a table with this name
                                // already exists, is treated as usable: the pair is inserted into
                                // it here and the method returns early.
                                TableId = tabId;
                                IsTableIdSet = true;
                                m_arlTables.Add(TableId);
                                query = "insert into " + TableId + " values(?,?)";
                                exeMsg = -1;
                                m_objCommand = new OleDbCommand(query, m_objConnection);
                                m_objCommand.Parameters.AddWithValue("@LocalKey", Convert.ToString(key));
                                m_objCommand.Parameters.AddWithValue("@PageNumber", value);
                                exeMsg = m_objCommand.ExecuteNonQuery();
                                blResult = true;
                                if (exeMsg != 1)
                                {
                                    m_objLogFile.Error("Error in inserting record :");
                                    m_objLogFile.Error("Table : " + TableId.ToString() + "\tkey : " + key.ToString() + "\tvalue : " + value.ToString());
                                }
                                // The pair is stored; the insert below would store it twice.
                                if (blResult)
                                    m_iTotalCount++;
                                return blResult;
                            }
                        }
                        // Parameters are positional with "?" placeholders, so the order of
                        // AddWithValue calls must match the column order LocalKey, PageNumber. The
                        // key is stored as its string form.
                        query = "insert into " + TableId + " values(?,?)";
                        exeMsg = -1;
                        m_objCommand = new OleDbCommand(query, m_objConnection);
                        m_objCommand.Parameters.AddWithValue("@LocalKey", Convert.ToString(key));
                        m_objCommand.Parameters.AddWithValue("@PageNumber", value);
                        exeMsg = m_objCommand.ExecuteNonQuery();
                        // The result is true once the insert runs without throwing, even when the
                        // affected-row count is not 1; that case is only logged.
                        blResult = true;
                        if (exeMsg != 1)
                        {
                            m_objLogFile.Error("Error in inserting record :");
                            m_objLogFile.Error("Table : " + TableId.ToString() + "\tkey : " + key.ToString() + "\tvalue : " + value.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Debug(ex.Message);
                        m_objLogFile.Debug(ex.StackTrace);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                blResult = false;
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
            }
            // The count is raised once per successful call in either mode, so Count equals the
            // number of successful Adds minus successful Removes.
            if (blResult)
                m_iTotalCount++;
            return blResult;
        }
        #endregion

        #region Sort
        /// <summary>
        /// This function will sort all arrays for the binary search
        /// </summary>
        public void SortAllArrayLists()
        {
            int iLoop = 0;

            // Persist mode has no key lists; its searches sort the keys they read from the table
            // on each call.
            if (m_blPersist)
                return;
            try
            {
                for (iLoop = 0; iLoop <= m_iCurrentDictInUse; iLoop++)
                {
                    // ArrayList.Sort uses the keys' default comparison. It must run after the last
                    // Add and before Search or SearchTest, whose binary search needs ordered
                    // lists.
                    m_arlLocalKeys[iLoop].Sort();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
            }
        }
        #endregion

        #region Search

        public bool Search(TKey key, out TValue value1, out TValue value2)
        {
            value1 = default(TValue);
            value2 = default(TValue);
            bool blFound = false;
            int iIndex = 0;
            int iLoop = 0;

            if (!m_blPersist)
            {
                try
                {
                    // An exact hit in the newest dictionary returns at once with only value1 set.
                    if (m_DictArrList[m_iCurrentDictInUse].ContainsKey(key))
                    {
                        value1 = m_DictArrList[m_iCurrentDictInUse][key];
                        blFound = true;
                        return blFound;
                    }
                    // SearchKey returns -1 only when it throws, so the loop stops at the first
                    // list it can search, and iLoop then names that list.
                    for (iLoop = 0; iLoop <= m_iCurrentDictInUse; iLoop++)
                    {
                        // The upper bound is Count, not Count - 1, so the result can be Count when
                        // the key is above every stored key.
                        iIndex = SearchKey(0, m_arlLocalKeys[iLoop].Count, m_arlLocalKeys[iLoop], key);
                        if (iIndex != -1)
                        {
                            break;
                        }
                    }
                    if (iIndex != -1)
                    {
                        // When the key is above every stored key, value1 takes the last key's
                        // value and value2 the one before it. A list with one key makes index - 2
                        // negative, which throws and is logged by the catch.
                        if (iIndex == m_arlLocalKeys[iLoop].Count)
                        {
                            TKey m_Key = (TKey)m_arlLocalKeys[iLoop][iIndex - 1];
                            value1 = m_DictArrList[iLoop][m_Key];
                            m_Key = (TKey)m_arlLocalKeys[iLoop][iIndex - 2];
                            value2 = m_DictArrList[iLoop][m_Key];
                            blFound = true;
                            return blFound;
                        }
                        // Otherwise value1 takes the first key not below the search key and value2
                        // takes its predecessor, if any. These paths leave blFound false, so the
                        // caller gets values but a false result.
                        TKey Keyvalue = (TKey)m_arlLocalKeys[iLoop][iIndex];
                        value1 = m_DictArrList[iLoop][Keyvalue];

                        if (iIndex - 1 >= 0)
                        {
                            Keyvalue = (TKey)m_arlLocalKeys[iLoop][iIndex - 1];
                            value2 = m_DictArrList[iLoop][Keyvalue];
                        }
                    }
                    else
                    {
                        m_objLogFile.Debug("Wrong Index from Arraylist, SearchKey fail");
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Debug(ex.Message);
                    m_objLogFile.Debug(ex.StackTrace);
                }
            }
            else
            {
                String strSql = "";
                int exemsg = 0;
                OleDbDataAdapter adapter = null;
                try
                {
                    // step 1 : build arraylist
                    ArrayList template = new ArrayList();
                    ArrayList arlLocalKeys=new ArrayList();
                    IEnumerator e = null;
                    try
                    {
                        // Every persist-mode search reads the whole table twice: once to build the
                        // sorted key list and the value map, once to match the two chosen keys.
                        strSql = "select * from " + TableId;
                        m_objCommand = new OleDbCommand(strSql, m_objConnection);
                        adapter = new OleDbDataAdapter(m_objCommand);
                        OleDbDataReader reader = m_objCommand.ExecuteReader();
                        Dictionary<IntX, TValue> dictTable = new Dictionary<IntX, TValue>();
                        while (reader.Read())
                        {
                            // Keys are parsed as base-16 numbers; the first row wins for a
                            // repeated key, but every row's key goes into the list, so duplicates
                            // stay in the sorted list.
                            if (!dictTable.ContainsKey(IntX.Parse(reader.GetValue(0).ToString(), 16)))
                            {
                                dictTable.Add(IntX.Parse(reader.GetValue(0).ToString(), 16), (TValue)reader.GetValue(1));
                            }
                            arlLocalKeys.Add(reader.GetValue(0));
                        }
                        reader.Close();
                        // CustomComparer orders the raw key values read from the table, and
                        // SearchKey then bisects that order by base-16 value.
                        arlLocalKeys.Sort(new CustomComparer());

                        //get required index
                        int Index = SearchKey(0, arlLocalKeys.Count - 1, arlLocalKeys, key);
                        string InputKey1 = "", InputKey2 = "";
                        // With Index 0 only value1 is looked up, and InputKey2 stays empty, so no
                        // row matches it. Otherwise value1 comes from the key below Index and
                        // value2 from the key at Index.
                        if (Index == 0)
                        {
                            InputKey1 = (string)arlLocalKeys[Index];
                        }
                        else
                        {
                            InputKey1 = (string)arlLocalKeys[Index - 1];
                            InputKey2 = (string)arlLocalKeys[Index];
                        }
                        // step 2 : filter the arraylist
                        strSql = "select * from " + TableId;
                        m_objCommand = new OleDbCommand(strSql, m_objConnection);
                        adapter = new OleDbDataAdapter(m_objCommand);
                        // The second pass only confirms that the chosen keys appear in the table
                        // before taking their values from dictTable built in the first pass.
                        reader = m_objCommand.ExecuteReader();
                        string KeyFromReader = "";
                        while (reader.Read())
                        {
                            KeyFromReader = reader.GetValue(0).ToString();
                            // The comparison is on the exact stored strings, so the keys chosen
                            // above are always found when the table is unchanged between the two
                            // reads.
                            if (KeyFromReader.Equals(InputKey1))
                            {
                                dictTable.TryGetValue(IntX.Parse(InputKey1,16), out value1);
                            }
                            if (KeyFromReader.Equals(InputKey2))
                            {
                                dictTable.TryGetValue(IntX.Parse(InputKey2, 16), out value2);
                            }
                        }
                        reader.Close();
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Debug(ex.Message);
                        m_objLogFile.Debug(ex.StackTrace);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Debug(ex.Message);
                    m_objLogFile.Debug(ex.StackTrace);
                }
            }
            // Only the two early returns of memory mode reach here with true; the persist branch
            // never sets blFound.
            return blFound;
        }
        #endregion

        #region SearchKey
        /// <summary>
        /// This function will search the key in the list.
        /// </summary>
        /// <param name="p_intLow">Low range.</param>
        /// <param name="p_intHigh">High range.</param>
        /// <param name="p_arlKeys">Array list of keys</param>
        /// <param name="p_Key">Key to be searched.</param>
        /// <returns>Index of key in array list.</returns>
        private int SearchKey(int p_intLow, int p_intHigh, ArrayList p_arlKeys, TKey p_Key)
        {
            
            int intResult = -1;
            // Both the search key and the list entries are compared as base-16 numbers parsed from
            // their ToString text, so every key's text must be valid hexadecimal or the parse
            // throws and the result is -1.
            string strKey = p_Key.ToString();
            IntX ikey = IntX.Parse(strKey, 16);
            try
            {
                // Lower-bound bisection: the result is the first index in [low, high) whose key is
                // not below the search key, or high when there is none. For example, with keys 0A,
                // 1F, 3C and key 20, the range 0..3 has mid 1, and 1F < 20 gives low 2; the range
                // 2..3 has mid 2, and 3C >= 20 gives high 2; low == high, so the result is 2.
                if (p_intLow == p_intHigh)
                    return p_intLow;
                // The midpoint is computed as low + (high - low) / 2, so it always lies below high
                // when low < high, and index high itself is never read.
                if (IntX.Parse(p_arlKeys[p_intLow + (p_intHigh - p_intLow) / 2].ToString(), 16) >= ikey)
                {
                    p_intHigh = p_intLow + (p_intHigh - p_intLow) / 2;
                }
                else
                {
                    p_intLow = p_intLow + (p_intHigh - p_intLow) / 2 + 1;
                }
                // Each call halves the range, so the recursion depth is about log2 of the list
                // size; roughly 25 levels for a full 20,000,000-entry dictionary.
                return SearchKey(p_intLow, p_intHigh, p_arlKeys, p_Key);
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
            }
            // Reached only when parsing or indexing threw; callers treat -1 as "not found".
            return intResult;
        }
        #endregion

        #region GetAllLeafPages
        /// <summary>
        /// This function will returns all Leaf Pages
        /// </summary>
        /// <returns>Array list containing all leaf pages</returns>
        public ArrayList GetAllLeafPages()
        {
            ArrayList arlTable = new ArrayList();
            String strSql = "";
            OleDbDataAdapter adapter = null;
            try
            {
                // Returns the PageNumber column of every row in this instance's table, in the
                // order the query yields them; in memory mode TableId is still 0 and the query
                // targets a table named 0.
                strSql = "select * from " + TableId;
                m_objCommand = new OleDbCommand(strSql, m_objConnection);
                adapter = new OleDbDataAdapter(m_objCommand);
                OleDbDataReader reader = m_objCommand.ExecuteReader();
               
                while (reader.Read())
                {
                    arlTable.Add(reader.GetValue(1));
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
            }
            return arlTable;
        }
        #endregion
        #region Dispose

        /// <summary>
        /// This fnction will destroy all dictionary and thus free memory of the application
        /// </summary>
        public static void CloseCollection()
        {
            string query = "";
            int exeMsg = 0;
            try
            {
                // Static, so it acts on the tables of all instances together, using the shared
                // connection.
                for (int i = 0; i < m_arlTables.Count; i++)
                {
                    try
                    {
                        // A table that cannot be dropped has all of its rows deleted instead, so
                        // its data is gone even when the table remains.
                        query = "DROP table " + m_arlTables[i].ToString();
                        exeMsg = -1;
                        m_objCommand = new OleDbCommand(query, m_objConnection);
                        exeMsg = m_objCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex1)
                    {
                        try
                        {
                            query = "delete * from " + m_arlTables[i];
                            exeMsg = -1;
                            m_objCommand = new OleDbCommand(query, m_objConnection);
                            exeMsg = m_objCommand.ExecuteNonQuery();
                        }
                        catch (Exception)
                        {
                            m_objLogFile.Debug(ex1.Message);
                            m_objLogFile.Debug(ex1.StackTrace);
                        }
                        m_objLogFile.Debug(ex1.Message);
                        m_objLogFile.Debug(ex1.StackTrace);
                    }
                }
                // The list is cleared even when some tables were only emptied, so a later call
                // does not retry them.
                m_arlTables.Clear();
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// This function will check whether desired key is present or not.
        /// </summary>
        /// <param name="key">key to be search</param>
        /// <param name="value">values</param>
        /// <returns>Search result</returns>
        /// 
        public bool SearchTest(TKey key, out TValue value1, out TValue value2, out TValue value3)
        {
            value1 = default(TValue);
            value2 = default(TValue);
            value3 = default(TValue);
            bool blFound = false;
            int iIndex = 0;
            int iLoop = 0;
            bool isPresent = false;

            if (!m_blPersist)
            {
                try
                {
                    // Unlike Search, there is no shortcut through the newest dictionary; every key
                    // is located through the sorted lists.
                    for (iLoop = 0; iLoop <= m_iCurrentDictInUse; iLoop++)
                    {
                        iIndex = SearchKey(0, m_arlLocalKeys[iLoop].Count, m_arlLocalKeys[iLoop], key);
                        if (iIndex != -1)
                        {
                            break;
                        }
                    }
                    if (iIndex != -1)
                    {
                        // value1 takes the key at the lower-bound index, value2 its predecessor
                        // and value3 its successor, each only if it exists. When the index equals
                        // Count, the first indexing throws and the catch leaves all three at
                        // default.
                        TKey Keyvalue = (TKey)m_arlLocalKeys[iLoop][iIndex];
                        value1 = m_DictArrList[iLoop][Keyvalue];

                        if (iIndex - 1 >= 0)
                        {
                            Keyvalue = (TKey)m_arlLocalKeys[iLoop][iIndex - 1];
                            value2 = m_DictArrList[iLoop][Keyvalue];
                        }
                        if (iIndex + 1 <= m_arlLocalKeys[iLoop].Count - 1)
                        {
                            Keyvalue = (TKey)m_arlLocalKeys[iLoop][iIndex + 1];
                            value3 = m_DictArrList[iLoop][Keyvalue];
                        }
                    }
                    else
                    {
                        m_objLogFile.Debug("Wrong Index from Arraylist, SearchKey fail");
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Debug(ex.Message);
                    m_objLogFile.Debug(ex.StackTrace);
                }
            }
            else
            {
                String strSql = "";
                int exemsg = 0;
                OleDbDataAdapter adapter = null;
                try
                {
                    // step 1 : build arraylist
                    ArrayList arlLocalKeys = new ArrayList();
                    ArrayList sortedKeys = new ArrayList();
                    IEnumerator e = null;
                    try
                    {
                        // The persist branch matches Search's persist branch and never sets
                        // value3.
                        strSql = "select * from " + TableId;
                        m_objCommand = new OleDbCommand(strSql, m_objConnection);
                        adapter = new OleDbDataAdapter(m_objCommand);
                        OleDbDataReader reader = m_objCommand.ExecuteReader();
                        Dictionary<IntX, TValue> dictTable = new Dictionary<IntX, TValue>();
                        while (reader.Read())
                        {
                            if (!dictTable.ContainsKey(IntX.Parse(reader.GetValue(0).ToString(), 16)))
                            {
                                dictTable.Add(IntX.Parse(reader.GetValue(0).ToString(), 16), (TValue)reader.GetValue(1));
                            }
                            sortedKeys.Add(reader.GetValue(0));
                        }
                        reader.Close();
                        sortedKeys.Sort(new CustomComparer());

                        int Index = SearchKey(0, sortedKeys.Count - 1, sortedKeys, key);
                        string InputKey1 = "", InputKey2 = "";
                        // As in Search, Index 0 fills only value1, while any other index fills
                        // value1 from the key below it and value2 from the key at it.
                        if (Index == 0)
                        {
                            InputKey1 = (string)sortedKeys[Index];
                        }
                        else
                        {
                            InputKey1 = (string)sortedKeys[Index - 1];
                            InputKey2 = (string)sortedKeys[Index];
                        }
                        strSql = "select * from " + TableId;
                        m_objCommand = new OleDbCommand(strSql, m_objConnection);
                        adapter = new OleDbDataAdapter(m_objCommand);
                        reader = m_objCommand.ExecuteReader();
                        string KeyFromReader = "";
                        while (reader.Read())
                        {
                            KeyFromReader = reader.GetValue(0).ToString();
                            if (KeyFromReader.Equals(InputKey1))
                            {
                                dictTable.TryGetValue(IntX.Parse(InputKey1, 16), out value1);
                            }
                            if (KeyFromReader.Equals(InputKey2))
                            {
                                dictTable.TryGetValue(IntX.Parse(InputKey2, 16), out value2);
                            }
                        }
                        reader.Close();
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Debug(ex.Message);
                        m_objLogFile.Debug(ex.StackTrace);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Debug(ex.Message);
                    m_objLogFile.Debug(ex.StackTrace);
                }
            }
            // blFound is never assigned in this method, so it returns false; callers get the
            // result only through the out values.
            return blFound;
        }
        public PrinoVexDictEnum<TKey, TValue> GetEnumerator()
        {
            // Returns the object built in the constructor rather than a new one, so every caller
            // shares its position; it is null in persist mode.
            return m_SysIEnum;
        }

        #region Clear
        public void Clear()
        {
            try
            {
                // Clearing goes through the enumerator, which holds the same dictionary arrays,
                // and the count is then reset to zero.
                m_SysIEnum.Clear();
                m_iTotalCount = 0;
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
            }
        }
        #endregion

        #region Remove
        public bool Remove(TKey key)
        {
            bool blResult = false;
            try
            {
                blResult = m_SysIEnum.Remove(key);
                // The count only goes down when the removal succeeded and never below zero.
                if ((blResult) && (m_iTotalCount > 0))
                {
                    m_iTotalCount--;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
                return false;
            }
            return blResult;
        }
        #endregion

        #region Getter Setter
        /// <summary>
        /// This function will returns number of count 
        /// </summary>
        public int Count
        {
            get
            {
                // Counted up by Add and down by Remove; Clear sets it to zero.
                return m_iTotalCount;
            } 
        }
        /// <summary>
        /// This fuction will returns respective value of key
        /// </summary>
        /// <param name="key">Desired Key</param>
        /// <returns>Value of key</returns>
        public TValue this[TKey key]
        {
            get
            {
                // The indexer does not throw on a missing key; it returns default(TValue), which
                // cannot be told apart from a stored default value.
                TValue value;
                value = default(TValue);
                TryGetValue(key, out value);
                return value;
            }
        }
        #endregion
    }

}
