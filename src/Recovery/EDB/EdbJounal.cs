/*
 * Turns one recovered table row, given as a dictionary from column key to a list of values, into a
 * record with sender, subject, body, times, duration, entry type, companies, categories,
 * recipients and attachments. The caller builds an instance, fills it with SetMessageTableFields
 * or SetMessageTableFields_2010, then calls AddItemToGlobalHash. The two fill methods read
 * different column keys. Only the first checks EdbFileHeader.m_intPageSize before taking some of
 * them. AddItemToGlobalHash needs strType and strFolderId already set: it appends a row to the
 * DataTable kept for that folder in the static EdbFolder.hshFidDatatableMap, and only for three
 * message types.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// Holds one recovered item. Its properties have internal setters (Importance's is public), so
    /// outside this assembly the values only come from the fill methods here.
    /// SetPropertiesFromViewTable fills just the subject.
    /// </summary>
    public class EdbJounal
    {
        /// <summary>
        /// Static, so one Hashtable is shared by every instance for the life of the process, not
        /// kept per record.
        /// </summary>
        internal static System.Collections.Hashtable m_hshJournalMap = new System.Collections.Hashtable();

        /// <summary>
        /// Stays 0 unless a duration column's first value parses as an int. When several duration
        /// columns are present, the last one enumerated wins.
        /// </summary>
        int m_iDuration;
        /// <summary>
        /// Starts at 1 from the constructor, and column L26 replaces it with the stored value plus
        /// one.
        /// </summary>
        int m_iImportance;
        string m_strFolderId;
        string m_strJournalId;
        string m_strFrom;
        string m_strSubject;
        string m_strMessageSize;
        bool m_boolHasAttachment;
        /// <summary>
        /// Keeps default(DateTime), which is DateTime.MinValue, until a start-time column parses.
        /// SetDatatableValues still writes that default into the row.
        /// </summary>
        DateTime m_StartTime;
        /// <summary>
        /// Held as text already formatted by DateTime.ToString() in the current culture, not as a
        /// DateTime, so it can't be compared or reformatted without parsing it back.
        /// </summary>
        string m_strEndDate;
        string m_strType;
        string m_strBody;
        string m_strRTFBody;
        /// <summary>
        /// The three recipient arrays are passed by ref straight into EdbRecipient.GetRecepients.
        /// That method fills the backing fields directly and skips the To, CC and BCC setters.
        /// </summary>
        EdbRecipient[] m_objTo;
        EdbRecipient[] m_objCC;
        EdbRecipient[] m_objBCC;
        string m_strEntryType;
        string m_strCompanies;
        string m_strCategories;
        /// <summary>
        /// Null until column N67b3 yields attachment ids. After that, a slot holds whatever
        /// EdbAttachment.GetAttachment returned for that id, which may be null.
        /// </summary>
        public EdbAttachment[] objJrnlAttachment;

        #region Properties
        /// <summary>
        /// Minutes, seconds or any other unit is not fixed here; the value is the raw int from the
        /// column.
        /// </summary>
        public int Duration
        {
            get
            {
                return m_iDuration;
            }
            internal set
            {
                m_iDuration = value;
            }
        }


        /// <summary>
        /// The only property with a public setter, so code outside the assembly can change
        /// Importance after the fill methods have run.
        /// </summary>
        public int Importance
        {
            get
            {
                return m_iImportance;
            }
            set
            {
                m_iImportance = value;
            }
        }
        public string strFolderId
        {
            get
            {
                return m_strFolderId;
            }
            internal set
            {
                m_strFolderId = value;
            }
        }
        public string strJournalId
        {
            get
            {
                return m_strJournalId;
            }
            internal set
            {
                m_strJournalId = value;
            }
        }
        public string strFrom
        {
            get
            {
                return m_strFrom;
            }
            internal set
            {
                m_strFrom = value;
            }
        }

        public string strSubject
        {   
            get
            {
                return m_strSubject;
            }
            internal set
            {
                m_strSubject = value;
            }
        }

        public string strMessageSize
        {
            get
            {
                return m_strMessageSize;
            }
            internal set
            {
                m_strMessageSize = value;
            }
        }

        public bool boolHasAttachment
        {
            get
            {
                return m_boolHasAttachment;
            }
            internal set
            {
                m_boolHasAttachment = value;
            }
        }

        /// <summary>
        /// Set from a Windows file-time value through DateTime.FromFileTime, so the stored DateTime
        /// is in local time, not UTC.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return m_StartTime;
            }
            internal set
            {
                m_StartTime = value;
            }
        }

        /// <summary>
        /// A preformatted string, so its text depends on the culture in force when the fill method
        /// ran.
        /// </summary>
        public string strEndDate
        {
            get
            {
                return m_strEndDate;
            }
            internal set
            {
                m_strEndDate = value ;
            }
        }

        public string strType
        {
            get
            {
                return m_strType;
            }
            internal set
            {
                m_strType = value;
            }
        }
        public string strBody
        {
            get
            {
                return m_strBody;
            }
            internal set
            {
                m_strBody = value;
            }
        }

        /// <summary>
        /// Filled only by the fallback at the end of each fill method, and only when no plain body
        /// was found. The text is the decompressed RTF as returned by
        /// EdbHelper.LzfuDecoderVersion2.
        /// </summary>
        public string strRTFBody
        {
            get
            {
                return m_strRTFBody;
            }
            internal set
            {
                m_strRTFBody = value;
            }
        }
        
        /// <summary>
        /// May stay null when the recipient column is absent or skipped. Readers should check for
        /// null before taking the length.
        /// </summary>
        public EdbRecipient[] To
        {
            get
            {
                return m_objTo;
            }
            internal set
            {
                m_objTo = value;
            }
        }
        
        public EdbRecipient[] CC
        {
            get
            {
                return m_objCC;
            }
            internal set
            {
                m_objCC = value;
            }
        }
        public EdbRecipient[] BCC
        {
            get
            {
                return m_objBCC;
            }
            internal set
            {
                m_objBCC = value;
            }
        }
         
        /// <summary>
        /// After a fill method, null only when no column with a non-null first value was processed.
        /// Otherwise it holds a column value or the "Phone Call" default.
        /// </summary>
        public string EntryType
        {
            get
            {
                return m_strEntryType;
            }
            internal set
            {
                m_strEntryType = value;
            }
        }
        public string Companies
        {
            get
            {
                return m_strCompanies;
            }
            internal set
            {
                m_strCompanies = value;
            }
        }

        public string Categories
        {
            get
            {
                return m_strCategories;
            }
            internal set
            {
                m_strCategories = value;
            }
        }
        #endregion

        /// <summary>
        /// Internal, so instances come from this assembly. Importance starts at 1 so a record with
        /// no L26 column still has a value.
        /// </summary>
        internal EdbJounal()
        {
            Importance = 1;
            
        }

        /// <summary>
        /// Fills the record from one row's column map. Each key chooses a property through the
        /// switch, and only the first element of each value list is read. Some keys count only when
        /// EdbFileHeader.m_intPageSize is 4096, 8192 or 32768, so the same column set can give
        /// different results for different files. Failures in one column are logged or ignored and
        /// the loop goes on. The method returns false only when something outside the per-column
        /// try fails, such as a null dictionary or a missing first element under N1009.
        /// </summary>
        internal bool SetMessageTableFields(ref System.Collections.Generic.Dictionary<string, System.Collections.ArrayList> p_dictColVal, ref string p_strTableName)
        {
            // Set to true only after the loop and the body fallback both finish without an
            // escaping exception. Per-column failures don't clear it.
            bool IsSuccessful = false;
            try
            {
                // Several keys write the same property, so the value from whichever key Dictionary
                // enumerates later wins. For example, Se1d and S70 both set strSubject.
                // Enumeration order is not guaranteed by Dictionary, so a record holding both keys
                // can't rely on one of them.
                foreach (string strcolumnId in p_dictColVal.Keys)
                {
                    // The indexer can't throw here because the key comes from the dictionary's own
                    // key set.
                    System.Collections.ArrayList arrVals = p_dictColVal[strcolumnId];
                    try
                    {
                        // A null list for a key skips that column entirely. The "Phone Call"
                        // default below is not applied for it either.
                        if (arrVals != null)
                        {
                            // An empty ArrayList makes this index throw
                            // ArgumentOutOfRangeException. The catch at the bottom of the loop
                            // logs it at error level, and the loop continues with the next key.
                            if (arrVals[0] != null)
                            {
                                switch (strcolumnId)
                                {
                                    // Importance is parsed from text, so a boxed int or a numeric
                                    // string both work, and anything int.Parse rejects keeps the
                                    // previous Importance.
                                    case "L26":
                                        try
                                        {
                                            Importance = int.Parse(arrVals[0].ToString());
                                            // The stored value is shifted up by one. A stored 0
                                            // becomes 1 and a stored 2 becomes 3, matching the
                                            // constructor's default of 1 for a record without this
                                            // column.
                                            Importance = Importance + 1;
                                        }
                                        catch (System.Exception e)
                                        {
                                            // Parse failures here are logged at debug level only,
                                            // unlike the per-column catch below, which logs at
                                            // error level.
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    // Seven keys, L8227 through L823b, all write Duration the same
                                    // way without a page-size check. A value such as "90" gives
                                    // 90, while "1.5" or "" throws and is silently ignored,
                                    // leaving Duration at its earlier value.
                                    case "L8227":
                                        try
                                        {
                                            // Convert.ToString turns the boxed value into text
                                            // first so that int.Parse handles both string and
                                            // numeric column values.
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    case "L8331":
                                        try
                                        {
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    case "L8346":
                                        try
                                        {
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    case "L8236":
                                        try
                                        {
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    case "L8238":
                                        try
                                        {
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    case "L8239":
                                        try
                                        {
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    case "L823b":
                                        try
                                        {
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    // The first value's ToString() is stored as is, with no
                                    // trimming. Any trailing characters in the column text stay in
                                    // strFrom.
                                    case "S42":
                                        strFrom = arrVals[0].ToString();
                                        break;

                                    // Both Se1d and S70 write strSubject, so when a row has both,
                                    // the one enumerated later overwrites the other.
                                    case "Se1d":
                                        strSubject = arrVals[0].ToString();
                                        break;

                                    case "S70":
                                        strSubject = arrVals[0].ToString();
                                        break;

                                    // strFolderId later becomes the key into
                                    // EdbFolder.hshFidDatatableMap in AddItemToGlobalHash, so a
                                    // record without this column has a null folder id there.
                                    case "Q6748":
                                        strFolderId = arrVals[0].ToString();
                                        break;

                                    // Becomes the "Id" cell of the folder table row written by
                                    // SetDatatableValues.
                                    case "N67b0":
                                        strJournalId = arrVals[0].ToString();
                                        break;

                                    // Resolves attachment ids from this column and loads each
                                    // attachment through EdbAttachment, passing the table name the
                                    // caller gave. The whole case is wrapped in a try whose catch
                                    // is empty, so a failure leaves no log entry.
                                    case "N67b3":
                                        try
                                        {
                                            System.Collections.ArrayList objAttachmentIds = null;
                                            // Reads the same entry again by its literal key. That
                                            // gives the same list as arrVals, because this case
                                            // only runs when the current key is N67b3.
                                            objAttachmentIds = p_dictColVal["N67b3"];

                                            if (objAttachmentIds[0] != null)
                                            {
                                                string[] attIds = null;
                                                // The array is built only when GetAttachmentIds
                                                // returns true and a non-null id array. Otherwise
                                                // objJrnlAttachment keeps its earlier value.
                                                if (EdbAttachment.GetAttachmentIds(objAttachmentIds[0].ToString(), out attIds))
                                                {
                                                    if (attIds != null)
                                                    {
                                                        // The array is assigned before it is filled. If a
                                                        // later GetAttachment call throws, the record keeps
                                                        // a partly filled array whose remaining slots are
                                                        // null.
                                                        this.objJrnlAttachment = new EdbAttachment[attIds.Length];
                                                        for (int j = 0; j < attIds.Length; j++)
                                                        {
                                                            EdbAttachment objA = null;
                                                            // The false argument and p_strTableName go straight
                                                            // through to EdbAttachment.GetAttachment. Whatever
                                                            // it puts in objA, including null, is stored at the
                                                            // same index as its id.
                                                            EdbAttachment.GetAttachment(attIds[j], false, p_strTableName, out objA);
                                                            this.objJrnlAttachment[j] = objA;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    // S829e and S829f set EntryType only when the page size is
                                    // 4096. On other page sizes they are skipped, and EntryType
                                    // may end as another column's value or the "Phone Call"
                                    // default.
                                    case "S829e":
                                        if (EdbFileHeader.m_intPageSize == 4096)
                                        {
                                            
                                            EntryType = arrVals[0].ToString();
                                        }
                                        break;

                                    case "S829f":
                                        if (EdbFileHeader.m_intPageSize == 4096)
                                        {
                                           
                                            EntryType = arrVals[0].ToString();
                                        }
                                        break;

                                    // S801a, S8231, S8036 and S8236 count only when the page size
                                    // is 8192. With page size 4096 and only these keys present,
                                    // EntryType ends as "Phone Call".
                                    case "S801a":
                                        if (EdbFileHeader.m_intPageSize == 8192)
                                        {
                                            
                                            EntryType = arrVals[0].ToString();
                                        }
                                        break;

                                    case "S8231":
                                        if (EdbFileHeader.m_intPageSize == 8192)
                                        {
                                            
                                            EntryType = arrVals[0].ToString();
                                        }
                                        break;

                                    case "S8036":
                                        if (EdbFileHeader.m_intPageSize == 8192)
                                        {
                                            
                                            EntryType = arrVals[0].ToString();
                                        }
                                        break;

                                    case "S8236":
                                        if (EdbFileHeader.m_intPageSize == 8192)
                                        {
                                           
                                            EntryType = arrVals[0].ToString();
                                        }
                                        break;

                                    // S832b through S8233 set EntryType for any page size.
                                    // Combined with the page-gated keys above, the value that
                                    // survives is from whichever qualifying key is enumerated
                                    // last.
                                    case "S832b":
                                        EntryType = arrVals[0].ToString();
                                        break;

                                    case "S8221":
                                        EntryType = arrVals[0].ToString();
                                        break;

                                    case "S8341":
                                        EntryType = arrVals[0].ToString();
                                        break;

                                    case "S8340":
                                        EntryType = arrVals[0].ToString();
                                        break;

                                    case "S832f":
                                        EntryType = arrVals[0].ToString();
                                        break;

                                    case "S8330":
                                        EntryType= arrVals[0].ToString();
                                        break;

                                    case "S8232":
                                        EntryType = arrVals[0].ToString();
                                        break;

                                    case "S8233":
                                        EntryType = arrVals[0].ToString();
                                        break;

                                    // MS813a sets Companies for any page size, while MS8028 and
                                    // MS800c below set it only at 8192. The last qualifying key
                                    // enumerated wins.
                                    case "MS813a":
                                        Companies = arrVals[0].ToString();
                                        break;

                                    // Skipped unless the page size is 8192. The raw ToString() of
                                    // the first value is stored with no splitting of multiple
                                    // entries.
                                    case "MS8028":
                                        if (EdbFileHeader.m_intPageSize == 8192)
                                        {
                                            Companies = arrVals[0].ToString();
                                        }
                                        break;

                                    case "MS800c":
                                        if (EdbFileHeader.m_intPageSize == 8192)
                                        {
                                            Companies = arrVals[0].ToString();
                                        }
                                        break;

                                    // MS8008 and MS8025 set Categories only at page size 8192, and
                                    // MS80db sets it at any size.
                                    case "MS8008":
                                        if (EdbFileHeader.m_intPageSize == 8192)
                                        {
                                            Categories = arrVals[0].ToString();
                                        }
                                        break;

                                    case "MS8025":
                                        if (EdbFileHeader.m_intPageSize == 8192)
                                        {
                                            Categories = arrVals[0].ToString();
                                        }
                                        break;

                                    case "MS80db":
                                        Categories = arrVals[0].ToString();
                                        break;

                                    // Only the exact lowercase text "true" sets the flag. Any
                                    // other text, including "True", "1" or "", sets it to false,
                                    // so a later column can't be misread as leaving the previous
                                    // value.
                                    case "Be1b":
                                        if (arrVals[0].ToString() == "true")
                                        {
                                            boolHasAttachment = true;
                                        }
                                        else
                                            boolHasAttachment = false;
                                        break;

                                    // N1013 and S1000 both write strBody, so the later one
                                    // enumerated wins. A UTF8Encoding built with its default
                                    // constructor replaces invalid byte sequences with U+FFFD
                                    // rather than throwing.
                                    case "N1013":
                                        try
                                        {
                                            string strBinaryCompressedData = arrVals[0].ToString();
                                            byte[] byte_text = EdbHelper.HexStringToByteArray(strBinaryCompressedData);
                                            System.Text.UTF8Encoding utf8Encoding = new System.Text.UTF8Encoding();
                                            // The bytes are decoded as UTF-8. Odd-length or non-hex
                                            // input is handled by HexStringToByteArray, and
                                            // whatever it throws is logged here.
                                            strBody = utf8Encoding.GetString(byte_text);
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    // Stored as the first value's plain text. When it is an empty
                                    // string, the compressed-RTF fallback after the loop still
                                    // runs.
                                    case "S1000":
                                        strBody = arrVals[0].ToString();
                                        break;

                                    // This start-time key counts only at page size 4096. T81be and
                                    // T81cd count only at 8192, T8144 only at 32768, and T8225 at
                                    // any size.
                                    case "T8199":
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 4096)
                                            {
                                                System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                                // FromFileTime reads the value as 100-nanosecond
                                                // ticks since 1601-01-01 UTC and converts them to
                                                // local time. A value of 0 gives that 1601 instant
                                                // in local time. A negative value throws
                                                // ArgumentOutOfRangeException, and the catch logs it
                                                // at debug level.
                                                StartTime = DateTime.FromFileTime(iStartDate);
                                            }
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }

                                        break;

                                    // At page size 8192, both T81be and T81cd may be present.
                                    // StartTime then takes whichever is enumerated later, and
                                    // T8225 can overwrite either of them.
                                    case "T81be":
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 8192)
                                            {
                                                System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                                StartTime = DateTime.FromFileTime(iStartDate);
                                            }
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;


                                    // Same parse as T81be, kept as a separate key so both column
                                    // layouts at page size 8192 fill StartTime.
                                    case "T81cd":
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 8192)
                                            {
                                                System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                                StartTime = DateTime.FromFileTime(iStartDate);
                                            }
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    // The only start-time key read when the page size is 32768,
                                    // apart from the ungated T8225.
                                    case "T8144":
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 32768)
                                            {
                                                System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                                StartTime = DateTime.FromFileTime(iStartDate);
                                            }
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    // No page-size check here, so when this key is present it can
                                    // overwrite a page-specific start time, depending on
                                    // enumeration order.
                                    case "T8225":
                                        try
                                        {
                                            System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                            StartTime = DateTime.FromFileTime(iStartDate);
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }

                                        break;

                                    // Parsed like the start times, but stored as culture-formatted
                                    // text in strEndDate instead of a DateTime.
                                    case "T8226":
                                        try
                                        {
                                            System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                            DateTime dTime = DateTime.FromFileTime(iStartDate);
                                            strEndDate = dTime.ToString();
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    // strType keeps any embedded NUL characters here.
                                    // SetDatatableValues strips them before comparing the type,
                                    // and that change persists on the object.
                                    case "S1a":
                                        strType = arrVals[0].ToString();
                                        break;

                                    // Recipients are looked up only when the id text is not empty
                                    // and does not begin with "0000". For example, "0000A1" and ""
                                    // are skipped, while "01A2" is resolved.
                                    case "N67b4":
                                        try
                                        {
                                            string strRecipientIds = arrVals[0].ToString();
                                            if (!strRecipientIds.StartsWith("0000") && strRecipientIds != "")
                                            {
                                                // The To, CC and BCC backing fields are passed by
                                                // ref, so whatever GetRecepients assigns replaces
                                                // the record's recipient arrays directly.
                                                EdbRecipient.GetRecepients(strRecipientIds, ref m_objTo, ref m_objCC, ref m_objBCC);
                                            }
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    // Unknown keys are ignored, but the "Phone Call" default below
                                    // still applies to them, because it sits after the switch.
                                    default:
                                        break;
                                }
                                // Runs after every processed column, not once at the end, so an
                                // EntryType column enumerated later still overwrites this default.
                                // It is skipped only when no processed column ever had a non-null
                                // first value.
                                if (null == EntryType)
                                {
                                    EntryType = "Phone Call";
                                }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // A failure anywhere in one column's handling, such as an empty value
                        // list, is logged at error level, and the loop moves to the next key
                        // without clearing IsSuccessful.
                        EdbEngine.m_objLogFile.Error(e.Message);
                        EdbEngine.m_objLogFile.Error(e.StackTrace);
                    }
                } // end of foreach
                //Retrieving body, if it is empty try to find it body from CompressedRTF field
                if (strBody == null || strBody == "")      
                {
                    // The fallback fills strRTFBody, not strBody, so strBody stays null or empty,
                    // and readers must check both fields to find a body.
                    System.Collections.ArrayList arrVals = null;
                    if (p_dictColVal.ContainsKey("N1009"))
                    {
                        arrVals = p_dictColVal["N1009"];
                        // This index sits outside the inner try. An empty or null N1009 list
                        // therefore throws into the method's outer catch, and the whole method
                        // returns false even though every column was already applied.
                        if (arrVals[0] != null)
                        {
                            try
                            {
                                string  strCompressedData = arrVals[0].ToString();
                                byte[] byteCompressedData = EdbHelper.HexStringToByteArray(strCompressedData);
                                string strDecompressedData;
                                // LzfuDecoderVersion2 signals success through its bool result. On
                                // false, strRTFBody keeps its earlier value. Exceptions from the
                                // hex conversion or decoding are swallowed with no log entry.
                                if (EdbHelper.LzfuDecoderVersion2(byteCompressedData, out strDecompressedData))
                                {
                                    strRTFBody = strDecompressedData;
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                // Reached after the loop and the fallback. The result is true even when individual
                // columns failed and were only logged.
                IsSuccessful = true;
            }
            catch (System.Exception e)
            {
                // Only exceptions that escape the per-column handling reach here, for example a
                // null p_dictColVal or the N1009 index above. They are logged at error level and
                // the method returns false.
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return IsSuccessful;
        }

        /// <summary>
        /// Appends one CSV line to a file named after the column, at a fixed absolute path. The
        /// line is the column's first value read as a Windows file time and formatted as a local
        /// date, then a comma, then the current strSubject. strSubject should therefore be set
        /// before this runs, or the line ends in an empty field.
        /// </summary>
        private void addColValues(string colName, ref System.Collections.Generic.Dictionary<string, System.Collections.ArrayList> p_dictColVal)
        {
            System.Collections.ArrayList arlValues = null;
            System.IO.StreamWriter sw = null;
            // Creates an empty file first when none exists, so that AppendText below always opens
            // an existing file. The directory itself is not created, so a missing directory makes
            // these calls throw to the caller.
            if (!System.IO.File.Exists(@"D:\Column  Information\" + colName + ".csv"))
            {
                sw = System.IO.File.CreateText(@"D:\Column  Information\" + colName + ".csv");
                sw.Close();
            }
            using (sw = System.IO.File.AppendText(@"D:\Column  Information\" + colName + ".csv"))
            {
                // With no entry for colName or a null first value, the file is opened and closed
                // but nothing is appended. An empty list throws ArgumentOutOfRangeException from
                // the index, and nothing here catches it.
                if (p_dictColVal.TryGetValue(colName, out arlValues) && null != arlValues[0])
                {
                    sw.WriteLine("");
                    string start = arlValues[0].ToString();
                    // long.Parse requires integral text. A value of "0" gives the 1601-01-01
                    // file-time origin converted to local time, while a non-numeric value throws.
                    DateTime dtValue = System.DateTime.FromFileTime(long.Parse(start));
                    // Neither the date nor the subject is quoted. A comma inside the subject
                    // therefore splits it across CSV fields.
                    sw.WriteLine(dtValue.ToString() + "," + strSubject);
                }
                sw.Close();
            }
        }

        /// <summary>
        /// Same flow as SetMessageTableFields, but with its own set of column keys and no page-size
        /// checks. Every EntryType, Companies, Categories and start-time key here applies for any
        /// file. The recipient column is resolved without the empty or "0000" prefix check, and the
        /// body fallback and return-value rules are unchanged.
        /// </summary>
        internal bool SetMessageTableFields_2010(ref System.Collections.Generic.Dictionary<string, System.Collections.ArrayList> p_dictColVal, ref string p_strTableName)
        {
            bool IsSuccessful = false;
            try
            {
                foreach (string strcolumnId in p_dictColVal.Keys)
                {
                    System.Collections.ArrayList arrVals = p_dictColVal[strcolumnId];
                    try
                    {
                        if (arrVals != null)
                        {
                            if (arrVals[0] != null)
                            {
                                switch (strcolumnId)
                                {
                                    // Same parse-and-add-one rule as the other fill method. A
                                    // stored 1 becomes Importance 2, and text that int.Parse
                                    // rejects keeps the previous value.
                                    case "L26":
                                        try
                                        {
                                            Importance = int.Parse(arrVals[0].ToString());
                                            Importance = Importance + 1;
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    // L8210, L8130, L811a and L826a all write Duration. Parse
                                    // failures are swallowed silently, and the last key enumerated
                                    // that parses wins.
                                    case "L8210":
                                        try
                                        {
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    case "L8130":
                                        try
                                        {
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    case "L811a":
                                        try
                                        {
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    case "L826a":
                                        try
                                        {
                                            string intDuration = System.Convert.ToString(arrVals[0]);
                                            Duration = int.Parse(intDuration);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    // Sender, subject, folder id and record id use the same keys
                                    // as the other fill method. Se1d and S70 again both write
                                    // strSubject.
                                    case "S42":
                                        strFrom = arrVals[0].ToString();
                                        break;

                                    case "Se1d":
                                        strSubject = arrVals[0].ToString();
                                        break;

                                    case "S70":
                                        strSubject = arrVals[0].ToString();
                                        break;

                                    case "Q6748":
                                        strFolderId = arrVals[0].ToString();
                                        break;

                                    case "N67b0":
                                        strJournalId = arrVals[0].ToString();
                                        break;

                                    // Identical to the attachment handling in
                                    // SetMessageTableFields: the array is assigned before it is
                                    // filled, and any failure is swallowed with no log entry.
                                    case "N67b3":
                                        try
                                        {
                                            System.Collections.ArrayList objAttachmentIds = null;
                                            objAttachmentIds = p_dictColVal["N67b3"];
                                            
                                            if (objAttachmentIds[0] != null)
                                            {
                                                string[] attIds = null;
                                                if (EdbAttachment.GetAttachmentIds(objAttachmentIds[0].ToString(), out attIds))
                                                {
                                                    if (attIds != null)
                                                    {
                                                        this.objJrnlAttachment = new EdbAttachment[attIds.Length];
                                                        for (int j = 0; j < attIds.Length; j++)
                                                        {
                                                            EdbAttachment objA = null;
                                                            EdbAttachment.GetAttachment(attIds[j], false, p_strTableName, out objA);
                                                            this.objJrnlAttachment[j] = objA;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                        break;

                                    // S8015, S8115, S812d and S801e all set EntryType
                                    // unconditionally, so the one enumerated last replaces both
                                    // earlier ones and the "Phone Call" default.
                                    case "S8015":
                                        
                                            EntryType = arrVals[0].ToString();
                                        
                                        break;

                                    case "S8115":
                                        
                                            EntryType = arrVals[0].ToString();
                                       
                                        break;

                                    case "S812d":
                                        
                                            EntryType = arrVals[0].ToString();
                                        
                                        break;

                                    case "S801e":
                                        
                                            EntryType = arrVals[0].ToString();
                                        
                                        break;

                                    // MS8007 and MS8010 both set Companies as the raw text of the
                                    // first value, and the later key wins.
                                    case "MS8007":
                                        
                                            Companies = arrVals[0].ToString();
                                        
                                        break;

                                    case "MS8010":
                                        
                                            Companies = arrVals[0].ToString();
                                        
                                        break;

                                    // MS8003 and MS800e both set Categories in the same way, and
                                    // the later key wins.
                                    case "MS8003":
                                        
                                            Categories = arrVals[0].ToString();
                                        
                                        break;

                                    case "MS800e":
                                        
                                            Categories = arrVals[0].ToString();
                                        
                                        break;

                                    // As in the other fill method, only the exact text "true" sets
                                    // the flag, and every other value clears it.
                                    case "Be1b":
                                        if (arrVals[0].ToString() == "true")
                                        {
                                            boolHasAttachment = true;
                                        }
                                        else
                                            boolHasAttachment = false;
                                        break;

                                    // Written to strBody, and competes with S1000 by enumeration
                                    // order. Hex conversion failures are logged at debug level.
                                    case "N1013":
                                        try
                                        {
                                            string strBinaryCompressedData = arrVals[0].ToString();
                                            byte[] byte_text = EdbHelper.HexStringToByteArray(strBinaryCompressedData);
                                            System.Text.UTF8Encoding utf8Encoding = new System.Text.UTF8Encoding();
                                            // The default UTF8Encoding substitutes U+FFFD for
                                            // invalid sequences, so malformed bytes yield
                                            // replacement characters rather than an exception.
                                            strBody = utf8Encoding.GetString(byte_text);
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    case "S1000":
                                        strBody = arrVals[0].ToString();
                                        break;

                                    // T80a9, T820e, T8094, T8095 and T8089 all set StartTime with
                                    // no page-size check, so the last one enumerated that parses
                                    // wins. A negative value fails in FromFileTime and is logged
                                    // at debug level.
                                    case "T80a9":
                                        try
                                        {
                                            System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                            StartTime = DateTime.FromFileTime(iStartDate);
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    case "T820e":
                                        try
                                        {
                                            System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                            StartTime = DateTime.FromFileTime(iStartDate);
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    case "T8094":
                                        try
                                        {
                                            System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                            StartTime = DateTime.FromFileTime(iStartDate);
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    case "T8095":
                                        try
                                        {
                                            System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                            StartTime = DateTime.FromFileTime(iStartDate);
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    case "T8089":
                                        try
                                        {
                                            System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                            StartTime = DateTime.FromFileTime(iStartDate);
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }

                                        break;

                                    // Shared with the other fill method: the end time is stored as
                                    // culture-formatted text in strEndDate.
                                    case "T8226":
                                        try
                                        {
                                            System.Int64 iStartDate = System.Convert.ToInt64(arrVals[0].ToString());
                                            DateTime dTime = DateTime.FromFileTime(iStartDate);
                                            strEndDate = dTime.ToString();
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    // Unlike the other fill method, nothing filters the raw
                                    // message-type text here. SetDatatableValues still strips NULs
                                    // from it later.
                                    case "S1a":
                                        strType = arrVals[0].ToString();
                                        break;

                                    // No check on empty or "0000"-prefixed ids here, so every
                                    // non-null value is handed to GetRecepients. Anything that
                                    // call throws is logged at debug level.
                                    case "N67b4":
                                        try
                                        {
                                            string strRecipientIds = arrVals[0].ToString();
                                            EdbRecipient.GetRecepients(strRecipientIds, ref m_objTo, ref m_objCC, ref m_objBCC);
                                        }
                                        catch (System.Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                // Applied after each processed column. It only survives when none
                                // of the four EntryType keys above is present.
                                if (null == EntryType)
                                {
                                    EntryType = "Phone Call";
                                }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        EdbEngine.m_objLogFile.Error(e.Message);
                        EdbEngine.m_objLogFile.Error(e.StackTrace);
                    }
                } // end of foreach
                  //Retrieving body, if it is empty try to find it body from CompressedRTF field
                if (strBody == null || strBody == "")      
                {
                    // Same fallback as the other fill method: when no plain body was read,
                    // compressed data under N1009 is decoded into strRTFBody, and strBody stays
                    // empty.
                    System.Collections.ArrayList arrVals = null;
                    if (p_dictColVal.ContainsKey("N1009"))
                    {
                        arrVals = p_dictColVal["N1009"];
                        // Outside the inner try as well, so a null or empty N1009 list makes this
                        // method return false.
                        if (arrVals[0] != null)
                        {
                            try
                            {
                                string strCompressedData = arrVals[0].ToString();
                                byte[] byteCompressedData = EdbHelper.HexStringToByteArray(strCompressedData);
                                string strDecompressedData;
                                if (EdbHelper.LzfuDecoderVersion2(byteCompressedData, out strDecompressedData))
                                {
                                    strRTFBody = strDecompressedData;
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                // True even when individual columns failed, matching the other fill method.
                IsSuccessful = true;
            }
            catch (System.Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return IsSuccessful;
        }

        /// <summary>
        /// Initialize datatable
        /// </summary>
        private bool InitializeDatatable(ref System.Data.DataTable p_dtabFolderItems)
        {
            // Adds eight text columns to a fresh table. The names must match exactly the ones
            // SetDatatableValues writes, or its indexer throws and the row is not added. Calling
            // this on a table that already has these columns throws DuplicateNameException, which
            // is caught and returns false.
            bool IsSuccessful= false;
            try
            {
                // Adding columns to the datatable.
                p_dtabFolderItems.Columns.Add("Id");
               
                p_dtabFolderItems.Columns.Add("Has Attachment");
                p_dtabFolderItems.Columns.Add("From");
                p_dtabFolderItems.Columns.Add("Subject");
                p_dtabFolderItems.Columns.Add("Type");
                
                p_dtabFolderItems.Columns.Add("FolderID");
                // "Posted on" gets no value from SetDatatableValues, so it stays DBNull in rows
                // added by this class.
                p_dtabFolderItems.Columns.Add("Posted on");
                p_dtabFolderItems.Columns.Add("Start Time");

                
                IsSuccessful = true;

            }
            catch (System.Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return IsSuccessful;
        }

        /// <summary>
        /// Adds one row to the given folder table when the record's type, after removing NUL
        /// characters, is IPM.Post, IPM.Activity or IPM.Journal. Other types add nothing but still
        /// return true. A null strType throws on Replace, is logged at error level, and the method
        /// returns false.
        /// </summary>
        private bool SetDatatableValues(ref System.Data.DataTable p_dtabFolderItems)
        {
            bool IsSuccessful = false;
            try
            {


                // Removing NUL characters here changes the record's strType permanently. For
                // example, "IPM.Journal\0" becomes "IPM.Journal" and then matches the check below.
                strType = strType.Replace("\0", "");
                // The comparison is exact and case-sensitive. Subclassed types such as
                // "IPM.Journal.Extra" or different casing produce no row.
                if (strType == "IPM.Post" || strType == "IPM.Activity" || strType == "IPM.Journal")
                {

                    // NewRow creates a row with the table's schema. It is added to the table only
                    // at Rows.Add, so an exception while setting cells leaves the table unchanged.
                    System.Data.DataRow dtRow = p_dtabFolderItems.NewRow();
                    dtRow["Id"] = this.strJournalId;
                    dtRow["From"] = this.strFrom;
                    dtRow["Subject"] = this.strSubject;
                    dtRow["Type"] = this.strType;
                    dtRow["FolderID"] = this.strFolderId;
                    // Stored as bool.ToString() text, so the cell reads "True" or "False".
                    dtRow["Has Attachment"] = this.boolHasAttachment.ToString();
                    // Formatted with the current culture. A record with no start-time column shows
                    // DateTime.MinValue here.
                    dtRow["Start Time"] = this.StartTime.ToString();
                    p_dtabFolderItems.Rows.Add(dtRow);
                }
                // Set whether or not a row was added. Callers can't tell from the result whether
                // the type filter let this record in.
                IsSuccessful = true;
            }
            catch (System.Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return IsSuccessful;
        }

        /// <summary>
        /// Finds or creates the DataTable for this record's folder in the static
        /// EdbFolder.hshFidDatatableMap and adds this record's row to it. A fill method must have
        /// run first so that strFolderId and strType are set. A null strFolderId makes the
        /// Hashtable lookup throw ArgumentNullException, which is logged, and false is returned.
        /// </summary>
        internal bool AddItemToGlobalHash()
        {
            bool IsSuccessful= false;
            System.Data.DataTable dtabFolderItems = null;
            try
            {
                // Hashtable.Contains checks keys. Folder ids are compared as strings, so two
                // records with equal folder-id text share one table.
                if (EdbFolder.hshFidDatatableMap.Contains(this.strFolderId))
                {
                    dtabFolderItems = ((System.Data.DataTable)EdbFolder.hshFidDatatableMap[this.strFolderId]);
                    // SetDatatableValues adds the row to the same DataTable object that the map
                    // already holds, so the map sees the new row even before the store below.
                    IsSuccessful = SetDatatableValues(ref dtabFolderItems);
                    if (IsSuccessful)
                    {
                        // Writes back the same table reference under the same key, so the map's
                        // contents don't change.
                        EdbFolder.hshFidDatatableMap[(this.strFolderId)] = dtabFolderItems;
                    }
                }
                else
                {
                    // A new table enters the map only if both setup and the row insert succeed. A
                    // record whose type is filtered out still returns true, so its folder is
                    // stored with a table that has no rows.
                    dtabFolderItems = new System.Data.DataTable();
                    IsSuccessful = InitializeDatatable(ref dtabFolderItems);
                    if (IsSuccessful)
                        IsSuccessful = SetDatatableValues(ref dtabFolderItems);
                    if (IsSuccessful)
                    {
                        // Stored only on success. On failure, the next record for this folder
                        // builds its own fresh table instead of reusing this one.
                        EdbFolder.hshFidDatatableMap[(this.strFolderId)] = dtabFolderItems;
                    }
                }
            }
            catch (System.Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace.ToString());
            }
            return IsSuccessful;
        }

        /// <summary>
        /// Sets only the subject from a row that has a "Subject" column. A missing column throws
        /// ArgumentException inside the empty catch, and the method returns false with strSubject
        /// unchanged.
        /// </summary>
        internal bool SetPropertiesFromViewTable(System.Data.DataRow p_dtRow)
        {
            bool isSuccess = false;
            try
            {

                // A DBNull cell gives an empty string through ToString(), so a null subject in the
                // row becomes "" here rather than null.
                this.strSubject = p_dtRow["Subject"].ToString();
                isSuccess = true;
            }
            catch
            {
            }
            return isSuccess;
        }
    }
}
