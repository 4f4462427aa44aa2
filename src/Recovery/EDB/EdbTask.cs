/*
 * Holds one task item read from a table row and turns a map of column identifiers to value lists
 * into typed fields. SetMessageTableFields and SetMessageTableFields_2010 each walk that map with
 * their own set of column identifiers: numbers are scaled or parsed, file-time values become
 * DateTime, hex text becomes a body, and recipients and attachments are built through EdbRecipient
 * and EdbAttachment. Several cases depend on the static EdbFileHeader.m_intPageSize, so the header
 * must be read before either method runs. Once the fields are filled, AddItemToGlobalHash appends
 * a row to a per-folder DataTable in the static EdbFolder.hshFidDatatableMap, keyed by
 * strFolderId. That table is created with fixed string columns the first time a folder is seen.
 * Failures are logged through EdbEngine.m_objLogFile and reported as false return values instead
 * of being thrown.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PrinoVex.Recovery.Edb;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// Each instance carries one task. Apart from StartDate, EndDate, StartTime and EndTime, every
    /// property has an internal setter. Code outside this assembly can therefore read the values
    /// but cannot change them, and they are filled mostly through the two column-mapping methods
    /// below.
    /// </summary>
    public class EdbTask
    {
        #region Constructor
        /// <summary>
        /// Importance starts at 1, which is the value the L26 cases produce for a stored 0. A row
        /// without an L26 column, or one whose L26 value fails to parse, therefore ends up with the
        /// same Importance as a row that stores zero.
        /// </summary>
        internal EdbTask()
        {
            this.Importance=1;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Set when the object is created. A task whose start-date columns are missing, empty or
        /// unparsable keeps its construction time rather than DateTime.MinValue.
        /// </summary>
        private DateTime m_StartDate = DateTime.Now;

        public DateTime StartDate
        {
            get { return m_StartDate; }
            set { m_StartDate = value; }
        }

        /// <summary>
        /// Gets the same construction-time default as StartDate. Neither mapping method assigns
        /// EndDate, so it keeps that value unless a caller sets it through the public setter.
        /// </summary>
        private DateTime m_EndDate = DateTime.Now;

        public DateTime EndDate
        {
            get { return m_EndDate; }
            set { m_EndDate = value; }
        }

        /// <summary>
        /// Starts as an empty string rather than null. The column it is filled from depends on the
        /// mapping method, and for S801b also on the page size, so one file may fill it from a
        /// different column than another.
        /// </summary>
        private string m_strBillingInfo = string.Empty;

        public string BillingInformation
        {
            get { return m_strBillingInfo; }
            internal set { m_strBillingInfo = value; }
        }

        /// <summary>
        /// Starts empty. It holds the raw text of whichever categories column was assigned last;
        /// the text is not split into separate entries.
        /// </summary>
        private string m_strCategories = string.Empty;

        public string Categories
        {
            get { return m_strCategories; }
            internal set { m_strCategories = value; }
        }

        /// <summary>
        /// Backs the Companies property. It holds the whole text of the last company column read,
        /// as a single string.
        /// </summary>
        private string m_strCompany=string.Empty;

        public string Companies
        {
            get { return m_strCompany; }
            internal set { m_strCompany = value; }
        }

        /// <summary>
        /// Unlike the three fields above, FlagRequest, Mileage and Owner have no initializer, so
        /// they stay null when their columns are absent. Callers should check for null rather than
        /// for an empty string.
        /// </summary>
        private string m_strFlagRequest;

        public string FlagRequest
        {
            get { return m_strFlagRequest; }
            internal set { m_strFlagRequest = value; }
        }
        
        /// <summary>
        /// Backs Importance. It is assigned 1 in the constructor and later replaced by the stored
        /// value plus one.
        /// </summary>
        private int m_iImportance;

        public int Importance
        {
            get { return m_iImportance; }
            internal set { m_iImportance = value; }
        }

        /// <summary>
        /// Mileage is kept as raw text; neither mapping method parses it into a number.
        /// </summary>
        private string m_strMileage;

        public string Mileage
        {
            get { return m_strMileage; }
            internal set { m_strMileage = value; }
        }

        /// <summary>
        /// Owner can be written by several columns. In SetMessageTableFields this includes S801b
        /// whenever the page size is not 4096, so the value kept depends on which of those columns
        /// is read last.
        /// </summary>
        private string m_strOwner;

        public string Owner
        {
            get { return m_strOwner; }
            internal set { m_strOwner = value; }
        }

        /// <summary>
        /// These three recipient arrays are fields and not only properties because
        /// EdbRecipient.GetRecepients receives them by ref, which C# allows only for fields and
        /// locals. They remain null until an accepted recipient column has been processed.
        /// </summary>
        private EdbRecipient[] m_objTo;

        public EdbRecipient[] To
        {
            get { return m_objTo; }
            internal set { m_objTo = value; }
        }

        /// <summary>
        /// Filled in the same EdbRecipient.GetRecepients call as To, from the same recipient column
        /// text.
        /// </summary>
        private EdbRecipient[] m_objCC;
        public EdbRecipient[] CC
        {
            get { return m_objCC; }
            internal set { m_objCC = value; }
        }

        /// <summary>
        /// Filled in the same EdbRecipient.GetRecepients call as To and CC.
        /// </summary>
        private EdbRecipient[] m_objBCC;
        public EdbRecipient[] BCC
        {
            get { return m_objBCC; }
            internal set { m_objBCC = value; }
        }

        /// <summary>
        /// Held as a whole number from 0 to 100: the stored fraction is multiplied by 100 and
        /// rounded, and results outside that range are replaced by 0.
        /// </summary>
        private int m_iPercentComplete;

        public int PercentComplete
        {
            get { return m_iPercentComplete; }
            internal set { m_iPercentComplete = value; }
        }

        /// <summary>
        /// The raw integer from the status column, with no range check or mapping. A value that
        /// fails int.Parse leaves the previous status in place.
        /// </summary>
        private int m_iTaskStatus;

        public int TaskStatus
        {
            get { return m_iTaskStatus; }
            internal set { m_iTaskStatus = value; }
        }

        /// <summary>
        /// Has no initializer, so it is default(DateTime) until a due-date column is parsed.
        /// StartDate, by contrast, defaults to the construction time.
        /// </summary>
        private DateTime m_dueDate;

        public DateTime DueDate
        {
            get { return m_dueDate; }
            internal set { m_dueDate = value; }
        }


        #region Properties added while creating Datatable
       
        /// <summary>
        /// Its value is the key that AddItemToGlobalHash uses in EdbFolder.hshFidDatatableMap, so
        /// tasks that share this text end up in the same DataTable.
        /// </summary>
        private string m_strFolderId;

        public string strFolderId
        {
            get { return m_strFolderId; }
            internal set { m_strFolderId = value; }
        }

        /// <summary>
        /// Written to the Id column of the folder table. It is copied as text, exactly as stored in
        /// N67b0.
        /// </summary>
        private string m_strTaskId;

        public string strTaskId
        {
            get { return m_strTaskId; }
            internal set { m_strTaskId = value; }
        }

        /// <summary>
        /// Written to the From column of the folder table. Both mapping methods take it from S42.
        /// </summary>
        private string m_strFrom;

        public string strFrom
        {
            get { return m_strFrom; }
            internal set { m_strFrom = value; }
        }

        /// <summary>
        /// Only SetMessageTableFields assigns it, from Se1d or S70. SetMessageTableFields_2010 has
        /// no subject case, so after that method it keeps any value set earlier, for example by
        /// SetPropertiesFromViewTable.
        /// </summary>
        private string m_strSubject;

        public string strSubject
        {
            get { return m_strSubject; }
            internal set { m_strSubject = value; }
        }

        /// <summary>
        /// Set from the Be1b column, where only the exact lowercase text "true" counts as true.
        /// SetDatatableValues writes it back out as "True" or "False".
        /// </summary>
        private bool m_boolHasAttachment;

        public bool boolHasAttachment
        {
            get { return m_boolHasAttachment; }
            internal set { m_boolHasAttachment = value; }
        }

        /// <summary>
        /// Filled only by the fallback that runs after the column loop, from the output of
        /// EdbHelper.LzfuDecoderVersion2, and only when no plain body was found. It stays null
        /// otherwise.
        /// </summary>
        private string m_strRTFBody;

        public string strRTFBody
        {
            get { return m_strRTFBody; }
            internal set { m_strRTFBody = value; }
        }

        /// <summary>
        /// This field is internal, so code in the same assembly can read or replace the bytes
        /// directly without the property. Only the N1013 case of SetMessageTableFields fills it;
        /// the 2010 method decodes N1013 into a local array instead.
        /// </summary>
        internal byte[] m_btMessageBody;

        public byte[] bytArrMessageBody
        {
            get { return m_btMessageBody; }
            internal set { m_btMessageBody = value; }
        }

        /// <summary>
        /// Filled from N1013, as decoded UTF-8, or from S1000, as plain text. When both are
        /// present, whichever column the loop reaches last wins. The fallback checks this field to
        /// decide whether to decode N1009.
        /// </summary>
        private string m_strBody;

        public string strBody
        {
            get { return m_strBody; }
            internal set { m_strBody = value; }
        }

        /// <summary>
        /// Text produced by DateTime.ToString in the current culture, so its format varies with the
        /// machine's culture settings. A tool that parses this string later must use the same
        /// culture.
        /// </summary>
        private string m_strSentDate;

        public string strSentDate
        {
            get { return m_strSentDate; }
            internal set { m_strSentDate = value; }
        }

        /// <summary>
        /// Copied from S1a in both mapping methods and written to the Type column of the folder
        /// table.
        /// </summary>
        private string m_strType;

        public string strType
        {
            get { return m_strType; }
            internal set { m_strType = value; }
        }

        /// <summary>
        /// These two string fields are separate from StartDate and DueDate. SetDatatableValues
        /// reads only these strings and writes them only when they are non-empty; neither mapping
        /// method assigns them.
        /// </summary>
        private string m_strStartDate;

        public string strStartDate
        {
            get { return m_strStartDate; }
            internal set { m_strStartDate = value; }
        }

        private string m_strDueDate;

        public string strDueDate
        {
            get { return m_strDueDate; }
            internal set { m_strDueDate = value; }
        }

        /// <summary>
        /// Raw recurrence text, copied without parsing. In SetMessageTableFields its source columns
        /// depend on the page size; in the 2010 method they do not.
        /// </summary>
        private string m_strRecurrence;

        public string Recurrence
        {
            get { return m_strRecurrence; }
            internal set { m_strRecurrence = value; }
        }

        /// <summary>
        /// StartTime and EndTime have public setters and no initializer, so they are
        /// default(DateTime) unless a caller assigns them; neither mapping method touches them.
        /// </summary>
        private DateTime m_StartTime;

        public DateTime StartTime
        {
            get { return m_StartTime; }
            set { m_StartTime = value; }
        }

        private DateTime m_EndTime;

        public DateTime EndTime
        {
            get { return m_EndTime; }
            set { m_EndTime = value; }
        }

        #endregion

        #endregion
        #region Member Variables
        /// <summary>
        /// Static, so a single Hashtable is shared by every EdbTask in the process. Code that
        /// writes to it from several threads must coordinate on its own.
        /// </summary>
        internal static Hashtable m_hshTaskMap=new System.Collections.Hashtable();
        /// <summary>
        /// Null until an N67b3 column yields attachment ids. It then has one slot per id, in the
        /// order the ids were returned, and a slot can hold whatever EdbAttachment.GetAttachment
        /// put in its out parameter, including null.
        /// </summary>
        public EdbAttachment [] objTaskAttachment;

        #endregion
        #region Methods
        #region Methods for filling of tasks items
        /// <summary>
        /// Appends the value of one column to a CSV file named after that column. It makes sure the
        /// file exists, then appends a blank line followed by the first value converted from a file
        /// time to a local date string. Any exception, including a failed long.Parse, is not caught
        /// here and reaches the caller.
        /// </summary>
        private void addColValues(string colName, ref Dictionary<string, ArrayList> p_dictColVal)
        {
            ArrayList arrColValue = null;
            StreamWriter sw = null;
            // The column name is part of the file path, so it must contain only characters that
            // are valid in a file name. File.CreateText creates an empty file and is closed at
            // once, so that AppendText below always opens an existing file.
            if (!File.Exists("D:\\Column  Information\\" + colName + ".csv"))
            {
                sw = File.CreateText("D:\\Column  Information\\" + colName + ".csv");
                sw.Close();
            }
             using (sw = File.AppendText("D:\\Column  Information\\" + colName + ".csv"))
            {
                // Because of short-circuit evaluation, a missing key skips the index check. The
                // file is then opened and closed with nothing written. A present key with an empty
                // list throws ArgumentOutOfRangeException at arrColValue[0].
                if ((p_dictColVal.TryGetValue(colName, out arrColValue)) && arrColValue[0] != null)
                {
                    sw.WriteLine("");
                    string value = arrColValue[0].ToString();
                    DateTime dtDate;
                    // The value is read as a count of 100-nanosecond ticks since the file-time
                    // epoch and converted to local time. For example, "10000000" becomes one
                    // second after the epoch, shifted by the local offset.
                    dtDate = DateTime.FromFileTime(long.Parse(value));
                    sw.WriteLine(dtDate.ToString());
                }
                // Closing here and then disposing at the end of the using block is harmless:
                // calling Dispose on a StreamWriter that is already closed does nothing further.
                sw.Close();
            }
        }

        /// <summary>
        /// Maps each column of one table row onto this task's fields. It uses the column
        /// identifiers that apply to this method and picks some of them by
        /// EdbFileHeader.m_intPageSize. It returns true once every column has been visited and the
        /// body fallback has run, even if some columns failed and were only logged. The dictionary
        /// is passed by ref but only read, and p_strTableName is passed through to
        /// EdbAttachment.GetAttachment.
        /// </summary>
        internal bool SetMessageTableFields(ref Dictionary<string, ArrayList> p_dictColVal, ref string p_strTableName)
        {
            bool boolSetColumnValues = false;
            ArrayList arrColValue = null;
            try
            {
                try
                {
                    // Several identifiers feed the same property, for example the three percent
                    // columns. When more than one is present, the one the dictionary enumeration
                    // reaches last decides the value. The dictionary is never modified inside this
                    // loop, which keeps the enumeration valid.
                    foreach (string strColumnId in p_dictColVal.Keys)
                    {
                        # region Set values in fields
                        // The indexer cannot fail here because the key comes from the dictionary's
                        // own key set. The list can still be empty, and then arrArray[0] below
                        // throws ArgumentOutOfRangeException, which the per-column catch logs
                        // before the loop moves on.
                        ArrayList arrArray = p_dictColVal[strColumnId];
                        try
                        {
                            // A null list or a null first value leaves the field untouched, so the
                            // defaults set in the constructor and in the field initializers
                            // survive. Only element 0 of each list is ever read.
                            if (arrArray != null && arrArray[0] != null)
                            {
                                // Identifiers not listed fall to the default case and are ignored
                                // without logging. Unknown columns therefore cost nothing.
                                switch (strColumnId)
                                {
                                    // The stored fraction is scaled to a percentage. For example,
                                    // "0.25" gives 25, and "1.5" gives 150, which is out of range
                                    // and so becomes 0. The empty catch means that text
                                    // double.Parse rejects, which depends on the current culture's
                                    // decimal separator, leaves the previous value.
                                    case "D8121": 
                                        try
                                        {
                                             string value = arrArray[0].ToString();
                                             // Math.Round uses round-half-to-even by default. For
                                             // example, "0.125" gives 12.5, which rounds to 12
                                             // rather than 13.
                                             PercentComplete = (int)Math.Round(double.Parse(value) * 100);
                                             if (PercentComplete < 0 || PercentComplete > 100)
                                                 PercentComplete = 0;
                                        }
                                        catch { }
                                        break;
                                    // Same scaling and clamping as D8121. If both columns are
                                    // present, the one enumerated later overwrites the earlier
                                    // result.
                                    case "D8147":
                                        try
                                        {
                                             string value = arrArray[0].ToString();
                                             PercentComplete = (int)Math.Round(double.Parse(value) * 100);
                                             if (PercentComplete < 0 || PercentComplete > 100)
                                                 PercentComplete = 0;
                                        }
                                        catch { }
                                        break;
                                    // A third source for PercentComplete with the same rules. The
                                    // final value still depends on enumeration order.
                                    case "D815e":
                                        try
                                        {
                                             string value = arrArray[0].ToString();
                                             PercentComplete = (int)Math.Round(double.Parse(value) * 100);
                                             if (PercentComplete < 0 || PercentComplete > 100)
                                                 PercentComplete = 0;
                                        }
                                        catch { }
                                        break;
                                    // These status cases have no try block of their own. A value
                                    // int.Parse rejects throws to the per-column catch below,
                                    // where it is logged at Error level and TaskStatus keeps its
                                    // previous value.
                                    case "L8120": TaskStatus = int.Parse(arrArray[0].ToString()); break;
                                    case "L8133": TaskStatus = int.Parse(arrArray[0].ToString()); break;
                                    case "L8146": TaskStatus = int.Parse(arrArray[0].ToString()); break;
                                    case "L815d": TaskStatus = int.Parse(arrArray[0].ToString()); break;

                                    // The stored importance is shifted up by one, so 0 becomes 1
                                    // and 2 becomes 3. When parsing fails, the increment is
                                    // skipped as well, and Importance keeps its earlier value,
                                    // which is 1 from the constructor.
                                    case "L26": 
                                        try
                                        {
                                            Importance = int.Parse(arrArray[0].ToString());
                                            Importance = Importance + 1;
                                        }
                                        catch (Exception e) 
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    // Three category columns and two company columns each replace
                                    // the whole string. None of them appends, so only one source
                                    // survives per property.
                                    case "MS80db": Categories = arrArray[0].ToString(); break;
                                    case "MS8008": Categories = arrArray[0].ToString(); break;
                                    case "MS8025": Categories = arrArray[0].ToString(); break;
                                    case "MS813a": Companies = arrArray[0].ToString(); break;
                                    case "MS800c": Companies = arrArray[0].ToString(); break;
                                    // S8122 and S8037 both write Owner. So does S801b below
                                    // whenever the page size is not 4096, which gives Owner up to
                                    // three competing sources.
                                    case "S8122": Owner = arrArray[0].ToString(); break;
                                    case "S8037": Owner = arrArray[0].ToString(); break;
                                    // Recipient text is parsed only when it is non-empty and does
                                    // not begin with "0000". Values such as "0000AB" are skipped,
                                    // and To, CC and BCC keep their current arrays or stay null.
                                    case "N67b4": 
                                        try
                                        {
                                            string strRecepientDetails = arrArray[0].ToString();
                                            if (!strRecepientDetails.StartsWith("0000") && strRecepientDetails != "")
                                            {
                                                // GetRecepients receives the three backing fields by
                                                // ref, so it can replace all three arrays in one
                                                // call. This is why they are declared as fields.
                                                EdbRecipient.GetRecepients(strRecepientDetails, ref m_objTo, ref m_objCC, ref m_objBCC);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                       break;
                                    // These three recurrence columns are used only when the
                                    // header's page size is 4096; at any other page size they are
                                    // read and ignored. N8017, N8172, N815b and N81ae below apply
                                    // only at 8192. A file therefore gets its recurrence from one
                                    // group or the other, never from both.
                                    case "N8136": 
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 4096)
                                            {
                                                string strRecurrence = arrArray[0].ToString();
                                                // A null ToString result is skipped, so an existing
                                                // Recurrence value is not cleared. An empty string
                                                // is still assigned.
                                                if (strRecurrence != null)
                                                {
                                                    Recurrence = strRecurrence;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            EdbEngine.m_objLogFile.Debug(ex.Message);
                                            EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                        }
                                        break;
                                    // Same page-size 4096 rule as N8136. With several qualifying
                                    // columns present, the one enumerated last decides Recurrence.
                                    case "N818d": 
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 4096)
                                            {
                                                string strRecurrence = arrArray[0].ToString();
                                                if (strRecurrence != null)
                                                {
                                                    Recurrence = strRecurrence;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            EdbEngine.m_objLogFile.Debug(ex.Message);
                                            EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                        }
                                        break;
                                    // The last column of the 4096 group, handled the same way as
                                    // N8136 and N818d.
                                    case "N818b": 
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 4096)
                                            {
                                                string strRecurrence = arrArray[0].ToString();
                                                if (strRecurrence != null)
                                                {
                                                    Recurrence = strRecurrence;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            EdbEngine.m_objLogFile.Debug(ex.Message);
                                            EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                        }
                                        break;
                                    // This group of four columns applies only when the page size
                                    // is 8192. At 4096 these columns are ignored even if they
                                    // contain data.
                                    case "N8017": 
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 8192)
                                            {
                                                string strRecurrence = arrArray[0].ToString();
                                                if (strRecurrence != null)
                                                {
                                                    Recurrence = strRecurrence;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            EdbEngine.m_objLogFile.Debug(ex.Message);
                                            EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                        }
                                        break;
                                    // Handled the same way as N8017, within the 8192 group.
                                    case "N8172": 
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 8192)
                                            {
                                                string strRecurrence = arrArray[0].ToString();
                                                if (strRecurrence != null)
                                                {
                                                    Recurrence = strRecurrence;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            EdbEngine.m_objLogFile.Debug(ex.Message);
                                            EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                        }
                                        break;
                                    // Handled the same way as N8017, within the 8192 group.
                                    case "N815b": 
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 8192)
                                            {
                                                string strRecurrence = arrArray[0].ToString();
                                                if (strRecurrence != null)
                                                {
                                                    Recurrence = strRecurrence;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            EdbEngine.m_objLogFile.Debug(ex.Message);
                                            EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                        }
                                        break;
                                    // The last column of the 8192 group, with the same rules.
                                    case "N81ae": 
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 8192)
                                            {
                                                string strRecurrence = arrArray[0].ToString();
                                                if (strRecurrence != null)
                                                {
                                                    Recurrence = strRecurrence;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            EdbEngine.m_objLogFile.Debug(ex.Message);
                                            EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                        }
                                        break;
                                    
                                    // The same column goes to different properties depending on
                                    // the page size: BillingInformation at 4096, and Owner at
                                    // every other size, including 8192.
                                    case "S801b":
                                        if (EdbFileHeader.m_intPageSize == 4096)
                                        {
                                            BillingInformation = arrArray[0].ToString();
                                        }
                                        else
                                            Owner = arrArray[0].ToString(); 
                                        break;
                                    // S800b and S808b below also write BillingInformation, so at
                                    // page size 4096 three columns compete for it.
                                    case "S800b": BillingInformation = arrArray[0].ToString(); break;
                                    // FlagRequest is set only here. The 2010 method has no case
                                    // for it, so it stays null there.
                                    case "S802a": FlagRequest = arrArray[0].ToString(); break;
                                    // S814a and S816e both write Mileage as raw text. The later
                                    // one in enumeration order wins.
                                    case "S814a": Mileage = arrArray[0].ToString(); break;
                                    case "S816e": Mileage = arrArray[0].ToString(); break;
                                    
                                    case "S42": strFrom = arrArray[0].ToString(); break;

                                    // Both Se1d and S70 set the subject; the one enumerated last
                                    // is kept.
                                    case "Se1d": strSubject = arrArray[0].ToString(); break;
                                    case "S70": strSubject = arrArray[0].ToString(); break;
                                    // The folder id text becomes the hashtable key in
                                    // AddItemToGlobalHash. A missing Q6748 leaves it null, and
                                    // that call then fails and returns false.
                                    case "Q6748": strFolderId = arrArray[0].ToString(); break;
                                    case "N67b0": strTaskId = arrArray[0].ToString(); break;

                                    // The comparison is ordinal and case-sensitive. Only the exact
                                    // text "true" sets the flag; "True", "1" or any other text
                                    // sets false.
                                    case "Be1b": 
                                        if (arrArray[0].ToString() == "true")
                                            boolHasAttachment = true;
                                        else
                                            boolHasAttachment = false; 
                                        break;
                                    case "N1013":
                                        try
                                        {
                                            string strValue = arrArray[0].ToString();
                                            // The column holds hex text. It is turned into bytes
                                            // and decoded as UTF-8 into strBody. The raw bytes are
                                            // kept in bytArrMessageBody.
                                            bytArrMessageBody = EdbHelper.HexStringToByteArray(strValue);
                                            // A UTF8Encoding created with the default constructor
                                            // replaces invalid byte sequences with U+FFFD instead
                                            // of throwing. Malformed body bytes therefore still
                                            // give a string, so the decode step itself does not
                                            // leave strBody empty.
                                            UTF8Encoding utf8Encoding = new UTF8Encoding();
                                            strBody = utf8Encoding.GetString(bytArrMessageBody);
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    // S1000 and N1013 both write strBody. If both appear, the
                                    // column enumerated last replaces the other's text.
                                    case "S1000": strBody = arrArray[0].ToString(); break;
                                    // Convert.ToInt64 parses the text as a signed 64-bit number.
                                    // DateTime.FromFileTime then turns it into local time. A
                                    // negative value or one beyond the DateTime range throws
                                    // ArgumentOutOfRangeException, which is logged at Debug, and
                                    // strSentDate keeps its earlier value.
                                    case "T39":
                                        try
                                        {
                                            long value = Convert.ToInt64(arrArray[0].ToString());
                                            DateTime dtVal = DateTime.FromFileTime(value);
                                            strSentDate = dtVal.ToString();

                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    case "S1a": 
                                        strType = arrArray[0].ToString();
                                        break;  
                                    case "S808b": BillingInformation = arrArray[0].ToString(); break;
                                    
                                    // T811e, T8144 and T81cd are interchangeable sources for
                                    // StartDate. Each parses the text as file-time ticks and
                                    // converts it to local time.
                                    case "T811e": 
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            // An empty value is skipped here, and a non-numeric
                                            // value is caught and logged. In both cases StartDate
                                            // keeps its construction-time default.
                                            if(value!=null&&value!="")
                                                StartDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    case "T8144": 
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                StartDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    case "T81cd": 
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                StartDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    // T811f, T8145 and T81cc fill DueDate with the same parsing
                                    // and the same empty-value skip. A skipped or failed due date
                                    // leaves default(DateTime).
                                    case "T811f": 
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                DueDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    case "T8145": 
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                DueDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    case "T81cc": 
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                DueDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    // Builds the attachment array from a list of ids held in
                                    // N67b3. Every exception in this block is swallowed without
                                    // logging. If a later GetAttachment call throws,
                                    // objTaskAttachment keeps the slots already filled, and the
                                    // rest stay null.
                                    case "N67b3":
                                        try
                                        {
                                            ArrayList arrLocalArray = null;
                                            // This reads the same list that arrArray already
                                            // holds, because the case runs only when the current
                                            // key is N67b3.
                                            arrLocalArray = p_dictColVal["N67b3"];

                                            if (arrLocalArray[0] != null)
                                            {
                                                string attach_id;
                                                attach_id = arrLocalArray[0].ToString();
                                                string[] arrAttach_ids = null;
                                                // The ids are taken from the column text by
                                                // EdbAttachment.GetAttachmentIds. The array is built
                                                // only when that call returns true and gives a
                                                // non-null array; otherwise objTaskAttachment keeps
                                                // its earlier value.
                                                if (EdbAttachment.GetAttachmentIds(attach_id, out arrAttach_ids))
                                                {
                                                    if (arrAttach_ids != null)
                                                    {
                                                        // A new array replaces any earlier one, and it is
                                                        // sized to the number of ids. An empty id array
                                                        // therefore gives a zero-length attachment array,
                                                        // not null.
                                                        objTaskAttachment = new EdbAttachment[arrAttach_ids.Length];
                                                        for (int intCount = 0; intCount < arrAttach_ids.Length; intCount++)
                                                        {
                                                            EdbAttachment objAttachment = null;
                                                            // Each attachment is looked up by its id in the
                                                            // table named by p_strTableName. The result goes
                                                            // into the slot with the same index as its id, so
                                                            // the order of ids is kept.
                                                            EdbAttachment.GetAttachment(arrAttach_ids[intCount], false, p_strTableName, out objAttachment);
                                                            objTaskAttachment[intCount] = objAttachment;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception) { }
                                        break;
                                    default: break;
                                }
                            }
                        }
                        catch (Exception e) 
                        {
                            // These per-column catches let one bad column, such as a status that
                            // is not a number, be logged at Error level without stopping the
                            // remaining columns.
                            EdbEngine.m_objLogFile.Error(e.Message);
                            EdbEngine.m_objLogFile.Error(e.StackTrace);
                        }
                        # endregion 
                    }
                    # region Process if body is zero
                    // The fallback runs only after every column has been visited. A body from
                    // N1013 or S1000 found anywhere in the row therefore prevents it, whatever the
                    // enumeration order. It writes strRTFBody, not strBody.
                    if (strBody == null || strBody == "")
                    {
                        ArrayList arrArray = null;
                        if (p_dictColVal.ContainsKey("N1009"))
                        {
                            arrArray = p_dictColVal["N1009"];
                            // This index is outside the inner try. An empty N1009 list therefore
                            // throws to the catch that follows, which logs the exception and makes
                            // the method return false.
                            if (arrArray[0] != null)
                            {
                                try
                                {
                                    byte[] btData = EdbHelper.HexStringToByteArray(arrArray[0].ToString());
                                    string strBodyContent;
                                    // strRTFBody is assigned only when
                                    // EdbHelper.LzfuDecoderVersion2 reports success. On a false
                                    // result, or on any exception, which is swallowed, it keeps
                                    // its previous value.
                                    if (EdbHelper.LzfuDecoderVersion2(btData, out strBodyContent))
                                    {
                                        strRTFBody = strBodyContent;
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                    # endregion
                    // Reached only when neither the loop nor the fallback let an exception escape.
                    // Failures of individual columns are logged inside the loop and do not affect
                    // the result.
                    boolSetColumnValues = true;
                }
                catch (Exception e)
                {
                    // The outer try catches only exceptions thrown by this inner catch block
                    // itself, for example from the logging calls.
                    EdbEngine.m_objLogFile.Error(e.Message);
                    EdbEngine.m_objLogFile.Error(e.StackTrace);
                }
            }
            catch(Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return boolSetColumnValues;
        }

        /// <summary>
        /// Performs the same walk as SetMessageTableFields but with a different set of column
        /// identifiers. There are no cases for subject, flag request or the N1013 byte copy.
        /// Recurrence is taken without a page-size check, while two date columns apply only when
        /// the page size is 32768. The same rules apply: the last enumerated column wins, failures
        /// are logged per column, and true is returned once the fallback has run.
        /// </summary>
        internal bool SetMessageTableFields_2010(ref Dictionary<string, ArrayList> p_dictColVal, ref string p_strTableName)
        {
            bool boolSetColumnValues = false;
            try
            {
                try
                {
                    foreach (string strColumnId in p_dictColVal.Keys)
                    {
                        # region Set values in fields
                        ArrayList arrArray = p_dictColVal[strColumnId];
                        try
                        {
                            // As in the other method, a null list or null first value skips the
                            // column, and an empty list throws to the per-column catch.
                            if (arrArray != null && arrArray[0] != null)
                            {
                                switch (strColumnId)
                                {
                                    // Only the exact lowercase text "true" sets the flag, the same
                                    // case-sensitive rule as in SetMessageTableFields.
                                    case "Be1b": if (arrArray[0].ToString() == "true") boolHasAttachment = true; else boolHasAttachment = false; break;

                                    // Five columns feed PercentComplete here, each scaled by 100,
                                    // rounded half to even and reset to 0 outside the range 0 to
                                    // 100. Errors are swallowed silently. For example, "0.5" gives
                                    // 50, and "-0.1" gives -10, which becomes 0.
                                    case "D808d":
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            PercentComplete = (int)Math.Round(double.Parse(value) * 100);
                                            if (PercentComplete < 0 || PercentComplete > 100)
                                                PercentComplete = 0;
                                        }
                                        catch { }
                                        break;
                                    case "D80cd":
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            PercentComplete = (int)Math.Round(double.Parse(value) * 100);
                                            if (PercentComplete < 0 || PercentComplete > 100)
                                                PercentComplete = 0;
                                        }
                                        catch { }
                                        break;
                                    case "D8147":
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            PercentComplete = (int)Math.Round(double.Parse(value) * 100);
                                            if (PercentComplete < 0 || PercentComplete > 100)
                                                PercentComplete = 0;
                                        }
                                        catch { }
                                        break;
                                    case "D8121":
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            PercentComplete = (int)Math.Round(double.Parse(value) * 100);
                                            if (PercentComplete < 0 || PercentComplete > 100)
                                                PercentComplete = 0;
                                        }
                                        catch { }
                                        break;
                                    case "D8098":
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            PercentComplete = (int)Math.Round(double.Parse(value) * 100);
                                            if (PercentComplete < 0 || PercentComplete > 100)
                                                PercentComplete = 0;
                                        }
                                        catch { }
                                        break;
                                    // As in the other method, these status cases have no local
                                    // try. A non-numeric value is logged by the per-column catch
                                    // at Error level.
                                    case "L808b": TaskStatus = int.Parse(arrArray[0].ToString()); break;
                                    case "L8076": TaskStatus = int.Parse(arrArray[0].ToString()); break;
                                    case "L80cb": TaskStatus = int.Parse(arrArray[0].ToString()); break;
                                    case "L8084": TaskStatus = int.Parse(arrArray[0].ToString()); break;

                                    // The same plus-one shift as in SetMessageTableFields: a
                                    // stored 1 becomes 2. On a parse failure the value is logged
                                    // at Debug and left unchanged.
                                    case "L26":
                                        try
                                        {
                                            Importance = int.Parse(arrArray[0].ToString());
                                            Importance = Importance + 1;
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    // Two category columns and one company column, each replacing
                                    // the whole string.
                                    case "MS8003": Categories = arrArray[0].ToString(); break;
                                    case "MS800e": Categories = arrArray[0].ToString(); break;
                                    case "MS8007": Companies = arrArray[0].ToString(); break;

                                    // Unlike SetMessageTableFields, this case decodes into a local
                                    // array. bytArrMessageBody keeps whatever it held before, and
                                    // only strBody is set.
                                    case "N1013":
                                        try
                                        {
                                            string strValue = arrArray[0].ToString();
                                            byte[] btBody = EdbHelper.HexStringToByteArray(strValue);
                                            UTF8Encoding utf8Encoding = new UTF8Encoding();
                                            strBody = utf8Encoding.GetString(btBody);
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    case "N67b0": strTaskId = arrArray[0].ToString(); break;
                                    // The same attachment building as in SetMessageTableFields.
                                    // Exceptions are swallowed, and any slots not yet filled stay
                                    // null.
                                    case "N67b3":
                                        try
                                        {
                                            ArrayList arrLocalArray = null;
                                            arrLocalArray = p_dictColVal["N67b3"];

                                        if (arrLocalArray[0] != null)
                                        {
                                            string attach_id;
                                            attach_id = arrLocalArray[0].ToString();
                                            string[] arrAttach_ids = null;
                                            if (EdbAttachment.GetAttachmentIds(attach_id, out arrAttach_ids))
                                            {
                                                if (arrAttach_ids != null)
                                                {
                                                    objTaskAttachment = new EdbAttachment[arrAttach_ids.Length];
                                                    for (int intCount = 0; intCount < arrAttach_ids.Length; intCount++)
                                                    {
                                                        EdbAttachment objAttachment = null;
                                                        EdbAttachment.GetAttachment(arrAttach_ids[intCount], false, p_strTableName, out objAttachment);
                                                        objTaskAttachment[intCount] = objAttachment;
                                                    }
                                                }
                                            }
                                        }
                                        }
                                        catch (Exception) { }
                                        break;
                                    // Recipient text is accepted only when it is non-empty and
                                    // does not begin with "0000", and then it fills the To, CC and
                                    // BCC fields by ref.
                                    case "N67b4":
                                        try
                                        {
                                            string strRecepientDetails = arrArray[0].ToString();
                                            if (!strRecepientDetails.StartsWith("0000") && strRecepientDetails != "")
                                            {
                                                EdbRecipient.GetRecepients(strRecepientDetails, ref m_objTo, ref m_objCC, ref m_objBCC);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    // S8016 and S801f both write Owner; the one enumerated last
                                    // wins.
                                    case "S8016": Owner = arrArray[0].ToString(); break;

                                    case "S801f": Owner = arrArray[0].ToString(); break;
                                    
                                    case "S1000": strBody = arrArray[0].ToString(); break;
                                    
                                    // There is no page-size check here. N809d and N80c4 both write
                                    // Recurrence directly, and an empty text is also assigned.
                                    case "N809d": 
                                       try
                                       {
                                           Recurrence = arrArray[0].ToString();
                                       }
                                       catch (Exception)
                                       {
                                       }
                                        break;
                                    case "N80c4": 
                                        try
                                        {
                                            Recurrence = arrArray[0].ToString();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        break;
                                    case "Q6748": strFolderId = arrArray[0].ToString(); break;

                                    // The braces only create a block scope; the break inside it
                                    // still ends the case.
                                    case "S1a":
                                        {
                                            strType = arrArray[0].ToString();
                                            break;
                                        }
                                    // A single billing column in this method, with no page-size
                                    // condition.
                                    case "S8006": BillingInformation = arrArray[0].ToString(); break;

                                    // Both columns write Mileage as raw text; the later one in
                                    // enumeration order is kept.
                                    case "S8125": Mileage = arrArray[0].ToString(); break;
                                    case "S8196": Mileage = arrArray[0].ToString(); break;

                                    case "S42": strFrom = arrArray[0].ToString(); break;

                                    // The sent date gets the same file-time conversion and
                                    // culture-dependent formatting as in SetMessageTableFields.
                                    case "T39":
                                        try
                                        {
                                            long value = Convert.ToInt64(arrArray[0].ToString());
                                            DateTime dtVal = DateTime.FromFileTime(value);
                                            strSentDate = dtVal.ToString();

                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    // T8081, T80aa and T8088 fill StartDate from file-time ticks
                                    // at any page size. Empty text is skipped, so the
                                    // construction-time default survives.
                                    case "T8081": 
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                StartDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    case "T80aa": 
                                        
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                StartDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    case "T8088": 
                                        
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                StartDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    
                                    // T8082, T80a9 and T8087 fill DueDate under the same rules as
                                    // the start-date group.
                                    case "T8082": 
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                DueDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    case "T80a9": 
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                DueDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    case "T8087": 
                                        try
                                        {
                                            string value = arrArray[0].ToString();
                                            if(value!=null&&value!="")
                                                DueDate = DateTime.FromFileTime(long.Parse(value));
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;
                                    
                                    // This start-date column is used only when the page size is
                                    // 32768. At other sizes it is ignored, and the other
                                    // start-date columns may still set StartDate.
                                    case "T8093": 
                                        
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 32768)
                                            {
                                                string value = arrArray[0].ToString();
                                                if (value != null && value != "")
                                                    StartDate = DateTime.FromFileTime(long.Parse(value));
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        break;

                                    // This due-date column likewise applies only at page size
                                    // 32768; otherwise DueDate comes only from the ungated
                                    // due-date columns.
                                    case "T8094": 
                                        
                                        try
                                        {
                                            if (EdbFileHeader.m_intPageSize == 32768)
                                            {
                                                string value = arrArray[0].ToString();
                                                if (value != null && value != "")
                                                    DueDate = DateTime.FromFileTime(long.Parse(value));
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            EdbEngine.m_objLogFile.Debug(e.Message);
                                            EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                        }
                                        
                                        break;
                                    default: break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            EdbEngine.m_objLogFile.Error(e.Message);
                            EdbEngine.m_objLogFile.Error(e.StackTrace);
                        }
                        # endregion 
                    }
                    # region Process if body is zero
                    // The fallback runs after all columns are read.
                    if (strBody == null || strBody == "")
                    {
                        // As in SetMessageTableFields, an empty N1009 list throws at the index
                        // below, outside the inner try, and makes the method return false.
                        ArrayList arrArray = null;
                        if (p_dictColVal.ContainsKey("N1009"))
                        {
                            arrArray = p_dictColVal["N1009"];
                            if (arrArray[0] != null)
                            {
                                try
                                {
                                    byte[] btData = EdbHelper.HexStringToByteArray(arrArray[0].ToString());
                                    string strBodyContent;
                                    if (EdbHelper.LzfuDecoderVersion2(btData, out strBodyContent))
                                    {
                                        strRTFBody = strBodyContent;
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                    # endregion
                    // Set only after the fallback completes. Failures in individual columns do not
                    // turn the result to false.
                    boolSetColumnValues = true;
                }
                catch (Exception e)
                {
                    EdbEngine.m_objLogFile.Error(e.Message);
                    EdbEngine.m_objLogFile.Error(e.StackTrace);
                }
            }
            catch(Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return boolSetColumnValues;
        }
        #endregion
        #region Methods for filling of datatable

        /// <summary>
        /// Initializes the datatable
        /// </summary>
        private bool InitializeDatatable(ref DataTable p_dtabFolderItems)
        {
            // Adding a name that the table already contains throws DuplicateNameException, which
            // is caught here and returns false. AddItemToGlobalHash therefore calls this only for
            // a newly created table.
            bool boolInitializeTable = false;
            try
            {
                // Columns.Add with only a name creates a column of type string. Every value
                // written by SetDatatableValues is therefore stored as text.
                p_dtabFolderItems.Columns.Add("Id");
                p_dtabFolderItems.Columns.Add("Has Attachment");
                p_dtabFolderItems.Columns.Add("From");
                p_dtabFolderItems.Columns.Add("Subject");
                p_dtabFolderItems.Columns.Add("Date");
                p_dtabFolderItems.Columns.Add("Start Date");
                p_dtabFolderItems.Columns.Add("Due Date");
                p_dtabFolderItems.Columns.Add("Type");
                p_dtabFolderItems.Columns.Add("FolderID");
                // SetDatatableValues never writes this column, so its cells stay DBNull in every
                // row added through this class.
                p_dtabFolderItems.Columns.Add("Posted on");
                boolInitializeTable = true;
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return boolInitializeTable;
        }
        /// <summary>
        /// Assigns the row to datatable
        /// </summary>
        private bool SetDatatableValues(ref DataTable p_dtabFolderItems)
        {
            // Builds one row from the string fields and appends it to the table. The table must
            // already have the columns added by InitializeDatatable; a missing column name throws
            // ArgumentException, which is logged, and false is returned.
            bool boolAssignValues = false;
            try
            {
                // NewRow gives a detached row with the table's schema. It becomes part of the
                // table only when Rows.Add succeeds, so a failure before that leaves the table
                // unchanged.
                DataRow drNew = p_dtabFolderItems.NewRow();
                drNew["Id"] = this.strTaskId;
                drNew["From"] = this.strFrom;
                drNew["Subject"] = this.strSubject;
                drNew["Date"] = this.strSentDate;
                // The date cells are written only when their strings are non-empty. Otherwise they
                // stay DBNull, which lets consumers tell a missing date apart from an empty
                // string.
                if (strStartDate != null && strStartDate != "")
                {
                    drNew["Start Date"] = this.strStartDate;
                }
                if (strDueDate != null && strDueDate != "")
                {
                    drNew["Due Date"] = this.strDueDate;
                }
                drNew["Type"] = this.strType;
                drNew["FolderID"] = this.strFolderId;
                // bool.ToString gives "True" or "False", capitalized, unlike the lowercase "true"
                // that the Be1b cases compare against.
                drNew["Has Attachment"] = this.boolHasAttachment.ToString();
                p_dtabFolderItems.Rows.Add(drNew);
                boolAssignValues = true;
            }

            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return boolAssignValues;
        }

        /// <summary>
        /// Adds the current message details to globalhash
        /// </summary>
        internal bool AddItemToGlobalHash()
        {
            // Appends this task as a row to the DataTable for its folder, creating and storing
            // that table on first use. If strFolderId is null, Hashtable.Contains throws
            // ArgumentNullException, which is logged, and false is returned.
            bool boolAdd = false;
            DataTable dtData = null;
            try
            {
                if (EdbFolder.hshFidDatatableMap.Contains(strFolderId))
                {
                    // The stored table is a reference. The row is added to the same object that
                    // the hashtable already holds, so writing it back below stores the same
                    // reference again.
                    dtData = (DataTable)(EdbFolder.hshFidDatatableMap[strFolderId]);
                    boolAdd = SetDatatableValues(ref dtData);
                    if (boolAdd)
                    {
                        EdbFolder.hshFidDatatableMap[strFolderId] = dtData;
                    }
                }
                else
                {
                    // A new table is stored only after both the columns and the first row were
                    // added successfully. A failure therefore leaves no entry for the folder, and
                    // the next task for it will try again with a fresh table.
                    dtData = new DataTable();
                    boolAdd = InitializeDatatable(ref dtData);
                    if (boolAdd)
                    {
                        boolAdd = SetDatatableValues(ref dtData);
                    }
                    if (boolAdd)
                    {
                        EdbFolder.hshFidDatatableMap[strFolderId] = dtData;
                    }
                }
            }
            catch(Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                // Exceptions from either branch end up here. The method then returns whatever
                // boolAdd held at that point, which can be true if the failure came after a
                // successful row add.
                EdbEngine.m_objLogFile.Error(e.StackTrace.ToString());
            }
            return boolAdd;
        }
        #endregion
        
        /// <summary>
        /// Copies only the subject from a view-table row. A missing Subject column throws
        /// ArgumentException, which is swallowed and returns false. A DBNull cell gives an empty
        /// string, because DBNull.ToString returns "".
        /// </summary>
        internal bool SetPropertiesFromViewTable(DataRow p_dtRow)
        {
            bool boolValue = false;
            try
            {
                // This overwrites any subject set earlier by SetMessageTableFields.
                // SetMessageTableFields_2010 has no subject case, so this is the only place that
                // method's tasks can get one.
                this.strSubject = p_dtRow["Subject"].ToString();
                boolValue = true;
            }
            catch
            { 
            }
            return boolValue;
        }
        #endregion
    }
}
