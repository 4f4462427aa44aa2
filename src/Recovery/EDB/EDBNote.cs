/*
 * Turns one decoded message record into an EdbNote, then lists that note in a per-folder
 * DataTable. One of the two SetMessageTableFields methods runs first. Each reads the first value
 * of every known column of the column-to-values dictionary into the note's properties. When no
 * plain body was found, it falls back to decompressing an RTF body. AddItemToGlobalHash then uses
 * the folder id set there to find or create the folder's table in EdbFolder.hshFidDatatableMap and
 * add one row built from the same properties.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using System.Text;
using log4net;

namespace PrinoVex.Recovery.Edb
{
    public class EdbNote
    {
        internal static Hashtable f_hshNoteMap = new Hashtable();

        /// <summary>
        /// Filled only from column "N67b3", with one slot per attachment id in the order
        /// GetAttachmentIds returned them.
        /// </summary>
        public EdbAttachment[] objNoteAttachment = null;

        string m_strFolderId = null;

        public string strFolderId
        {
            get { return m_strFolderId; }
            internal set { m_strFolderId = value; }
        }

        int m_iColor = 0;

        public int Color
        {
            get { return m_iColor; }
            internal set { m_iColor = value; }
        }

        string m_strCategories = null;

        public string Categories
        {
            get { return m_strCategories; }
            internal set { m_strCategories = value; }
        }

        string m_strNoteId = null;

        public string strNoteId
        {
            get { return m_strNoteId; }
            internal set { m_strNoteId = value; }
        }

        string m_strFrom = null;

        public string strFrom
        {
            get { return m_strFrom; }
            internal set { m_strFrom = value; }
        }

        string m_strSubject = null;

        public string strSubject
        {
            get { return m_strSubject; }
            set { m_strSubject = value; }
        }

        bool m_boolHasAttachment = false;

        public bool boolHasAttachment
        {
            get { return m_boolHasAttachment; }
            internal set { m_boolHasAttachment = value; }
        }

        string m_strDate = null;

        public string strDate
        {
            get { return m_strDate; }
            internal set { m_strDate = value; }
        }

        string m_strBody = null;

        public string strBody
        {
            get { return m_strBody; }
            internal set { m_strBody = value; }
        }

        string m_strType = null;

        public string strType
        {
            get { return m_strType; }
            internal set { m_strType = value; }
        }

        EdbRecipient[] m_objTo = null;

        public EdbRecipient[] To
        {
            get { return m_objTo; }
            internal set { m_objTo = value; }
        }

        string m_strRTFBody = null;

        public string strRTFBody
        {
            get { return m_strRTFBody; }
            internal set { m_strRTFBody = value; }
        }

        EdbRecipient[] m_objCC = null;

        public EdbRecipient[] CC
        {
            get { return m_objCC; }
            internal set { m_objCC = value; }
        }

        EdbRecipient[] m_objBCC = null;

        public EdbRecipient[] BCC
        {
            get { return m_objBCC; }
            internal set { m_objBCC = value; }
        }
        /// <summary>
        /// Returns true unless the whole walk fails, for example on a null dictionary. A failure in
        /// one column is logged and the loop goes on, so a true result does not mean every field
        /// was set.
        /// </summary>
        internal bool SetMessageTableFields(ref Dictionary<string, ArrayList> p_dictColVal, ref string p_strTableName)
        {
            bool blnReturn = false;
            try
            {
                foreach (string columnName in p_dictColVal.Keys)
                {
                    ArrayList arrTemp = p_dictColVal[columnName];
                    try
                    {

                        // Only the first value of each column is used. An empty list throws on
                        // index 0, which the inner catch logs before the next column.
                        if (arrTemp != null && arrTemp[0] != null)
                        {
                            switch (columnName)
                            {
                                // Three columns feed Color. Whichever one the loop meets last
                                // wins, and a value that int.Parse rejects is logged by the inner
                                // catch.
                                case "L8213":
                                    Color = int.Parse(arrTemp[0].ToString());
                                    break;
                                case "L8223":
                                    Color = int.Parse(arrTemp[0].ToString());
                                    break;
                                case "L8228":
                                    Color = int.Parse(arrTemp[0].ToString());
                                    break;
                                case "S42":
                                    strFrom = arrTemp[0].ToString();
                                    break;
                                // "Se1d" and "S70" both set the subject, so the later one in the
                                // enumeration wins. "S1000" and "N1013" share strBody in the same
                                // way.
                                case "Se1d":
                                    strSubject = arrTemp[0].ToString();
                                    break;
                                case "S70":
                                    strSubject = arrTemp[0].ToString();
                                    break;
                                case "Q6748":
                                    strFolderId = arrTemp[0].ToString();
                                    break;
                                case "N67b0":
                                    strNoteId = arrTemp[0].ToString();
                                    break;
                                // Only the exact lowercase text "true" sets the flag. Any other
                                // text, including "True", clears it.
                                case "Be1b":
                                    if (arrTemp[0].ToString() == "true")
                                        boolHasAttachment = true;
                                    else
                                        boolHasAttachment = false;
                                    break;
                                // The body arrives as a hex string of UTF-8 bytes.
                                case "N1013":
                                    try
                                    {
                                        string strHex = arrTemp[0].ToString();
                                        byte[] bytBody = EdbHelper.HexStringToByteArray(strHex);
                                        System.Text.UTF8Encoding asen = new System.Text.UTF8Encoding(); //text standard
                                        strBody = asen.GetString(bytBody);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A bad hex string or a decode failure is logged at Debug
                                        // level only, and strBody keeps any value it already had.
                                        EdbEngine.m_objLogFile.Debug(ex.Message);
                                        EdbEngine.m_objLogFile.Debug(ex.StackTrace);

                                    }
                                    break;
                                // Any of the three category columns sets Categories, and the last
                                // one met wins.
                                case "MS80db":
                                    Categories = arrTemp[0].ToString();
                                    break;
                                case "MS8008":
                                    Categories = arrTemp[0].ToString();
                                    break;
                                case "MS8025":
                                    Categories = arrTemp[0].ToString();
                                    break;
                                case "S1000":
                                    strBody = arrTemp[0].ToString();
                                    break;
                                case "T39":


                                    try
                                    {
                                        // DateTime.FromFileTime reads the value as 100-nanosecond
                                        // ticks since 1601 UTC and converts it to local time.
                                        // strDate then holds that time in the current culture's
                                        // default format.
                                        long nanoseconds_since_1601 = Convert.ToInt64(arrTemp[0].ToString());
                                        DateTime dt = DateTime.FromFileTime(nanoseconds_since_1601);
                                        strDate = dt.ToString();

                                    }
                                    catch (Exception ex)
                                    {
                                        EdbEngine.m_objLogFile.Debug(ex.Message);
                                        EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                    }
                                    break;
                                case "S1a":
                                    strType = arrTemp[0].ToString();
                                    break;
                                case "N67b4":
                                    try
                                    {
                                        string strHex = arrTemp[0].ToString();
                                        // The backing fields are passed by ref, so GetRecepients
                                        // fills To, CC and BCC directly without going through the
                                        // internal setters.
                                        EdbRecipient.GetRecepients(strHex, ref m_objTo, ref m_objCC, ref m_objBCC);
                                    }
                                    catch (Exception ex)
                                    {
                                        EdbEngine.m_objLogFile.Debug(ex.Message);
                                        EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                    }
                                    break;
                                case "N67b3":
                                    try
                                    {


                                        ArrayList arrAttach = null;
                                        // Reads the same list that arrTemp already holds, through
                                        // the dictionary key.
                                        arrAttach = p_dictColVal["N67b3"];
                                        if (arrAttach[0] != null)
                                        {
                                            string strHex = arrAttach[0].ToString();
                                            string[] arrPropertEntriesIds = null;
                                            if (EdbAttachment.GetAttachmentIds(strHex, out arrPropertEntriesIds))
                                            {
                                                if (arrPropertEntriesIds != null)
                                                {
                                                    // The array is sized before any attachment is
                                                    // loaded. Each slot holds whatever GetAttachment
                                                    // puts in its out parameter, and the table name is
                                                    // passed through.
                                                    objNoteAttachment = new EdbAttachment[arrPropertEntriesIds.Length];
                                                    for (int i = 0; i < arrPropertEntriesIds.Length; i++)
                                                    {
                                                        EdbAttachment objAttach = null;
                                                        EdbAttachment.GetAttachment(arrPropertEntriesIds[i],false, p_strTableName,out objAttach);
                                                        objNoteAttachment[i] = objAttach;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any failure in the attachment lookup jumps to the next
                                        // column with nothing logged, which can leave
                                        // objNoteAttachment partly filled.
                                        continue;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Catches failures of a single column, such as int.Parse on a non-numeric
                        // color, so the remaining columns are still read.
                        EdbEngine.m_objLogFile.Error(ex.Message);
                        EdbEngine.m_objLogFile.Error(ex.StackTrace);
                    }
                }
                // The RTF fallback runs only when neither body column gave text. It sets
                // strRTFBody and leaves strBody empty.
                if (strBody == null || strBody == "")
                {
                    ArrayList arrTemp = null;
                    // The fallback needs column "N1009" and reads only its first value.
                    if (p_dictColVal.ContainsKey("N1009"))
                    {
                        arrTemp = p_dictColVal["N1009"];
                        if (arrTemp[0] != null)
                        {
                            try
                            {
                                // The column holds hex text, which becomes the compressed bytes
                                // that LzfuDecoderVersion2 expands.
                                byte[] bytCompBody = EdbHelper.HexStringToByteArray(arrTemp[0].ToString());
                                string strDecompressedRTFBody = null;
                                // strRTFBody is only assigned when the decoder reports success;
                                // decode errors are logged.
                                if (EdbHelper.LzfuDecoderVersion2(bytCompBody, out strDecompressedRTFBody))
                                {
                                    strRTFBody = strDecompressedRTFBody;
                                }
                            }
                            catch (Exception ex)
                            {
                                EdbEngine.m_objLogFile.Debug(ex.Message);
                                EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                            }
                        }
                    }
                }
                // Reached even when some columns failed inside the loop.
                blnReturn = true;
            }
            catch (Exception ex)
            {
                // Only errors outside the per-column handling end up here, and they make the
                // method return false.
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return blnReturn;
        }
        /// <summary>
        /// Same walk, fallback and return rules as SetMessageTableFields. It reads no color columns
        /// and takes categories from "MS8003" only.
        /// </summary>
        internal bool SetMessageTableFields_2010(ref Dictionary<string, ArrayList> p_dictColVal, ref string p_strTableName)
        {
            bool blnReturn = false;
            try
            {
                // Every column of the record is visited, and columns without a case fall to
                // default and are ignored.
                foreach (string columnName in p_dictColVal.Keys)
                {
                    ArrayList arrTemp = p_dictColVal[columnName];
                    try
                    {

                        // An empty value list throws here, and the inner catch logs it before the
                        // loop continues.
                        if (arrTemp != null && arrTemp[0] != null)
                        {
                            switch (columnName)
                            {
                                case "S42":
                                    strFrom = arrTemp[0].ToString();
                                    break;
                                case "Se1d":
                                    strSubject = arrTemp[0].ToString();
                                    break;
                                case "S70":
                                    strSubject = arrTemp[0].ToString();
                                    break;
                                case "Q6748":
                                    strFolderId = arrTemp[0].ToString();
                                    break;
                                // The only category source in this variant.
                                case "MS8003":
                                    Categories = arrTemp[0].ToString();
                                    break;
                                case "N67b0":
                                    strNoteId = arrTemp[0].ToString();
                                    break;
                                // Only the exact text "true" sets the flag, and any other value
                                // clears it.
                                case "Be1b":
                                    if (arrTemp[0].ToString() == "true")
                                        boolHasAttachment = true;
                                    else
                                        boolHasAttachment = false;
                                    break;
                                // Hex of UTF-8 bytes. A decode failure is logged at Debug level,
                                // and the previous body is kept.
                                case "N1013":
                                    try
                                    {
                                        string strHex = arrTemp[0].ToString();
                                        byte[] bytBody = EdbHelper.HexStringToByteArray(strHex);
                                        System.Text.UTF8Encoding asen = new System.Text.UTF8Encoding(); //text standard
                                        strBody = asen.GetString(bytBody);
                                    }
                                    catch (Exception ex)
                                    {
                                        EdbEngine.m_objLogFile.Debug(ex.Message);
                                        EdbEngine.m_objLogFile.Debug(ex.StackTrace);

                                    }
                                    break;
                                // Shares strBody with "N1013", so whichever column the loop
                                // reaches later decides the body.
                                case "S1000":
                                    strBody = arrTemp[0].ToString();
                                    break;
                                // Converted by DateTime.FromFileTime into local time, then into
                                // text in the current culture's format. Parse or range errors are
                                // logged at Debug level.
                                case "T39":


                                    try
                                    {
                                        long nanoseconds_since_1601 = Convert.ToInt64(arrTemp[0].ToString());
                                        DateTime dt = DateTime.FromFileTime(nanoseconds_since_1601);
                                        strDate = dt.ToString();

                                    }
                                    catch (Exception ex)
                                    {
                                        EdbEngine.m_objLogFile.Debug(ex.Message);
                                        EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                    }
                                    break;
                                case "S1a":
                                    strType = arrTemp[0].ToString();
                                    break;
                                // Fills the To, CC and BCC backing fields by ref through
                                // GetRecepients.
                                case "N67b4":
                                    try
                                    {
                                        string strHex = arrTemp[0].ToString();
                                        EdbRecipient.GetRecepients(strHex, ref m_objTo, ref m_objCC, ref m_objBCC);
                                    }
                                    catch (Exception ex)
                                    {
                                        EdbEngine.m_objLogFile.Debug(ex.Message);
                                        EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                                    }
                                    break;
                                // Builds one EdbAttachment slot per id that GetAttachmentIds
                                // returns, forwarding the table name to GetAttachment.
                                case "N67b3":
                                    try
                                    {


                                        ArrayList arrAttach = null;
                                        arrAttach = p_dictColVal["N67b3"];
                                        if (arrAttach[0] != null)
                                        {
                                            string strHex = arrAttach[0].ToString();
                                            string[] arrPropertEntriesIds = null;
                                            if (EdbAttachment.GetAttachmentIds(strHex, out arrPropertEntriesIds))
                                            {
                                                if (arrPropertEntriesIds != null)
                                                {
                                                    objNoteAttachment = new EdbAttachment[arrPropertEntriesIds.Length];
                                                    for (int i = 0; i < arrPropertEntriesIds.Length; i++)
                                                    {
                                                        EdbAttachment objAttach = null;
                                                        EdbAttachment.GetAttachment(arrPropertEntriesIds[i], false, p_strTableName, out objAttach);
                                                        objNoteAttachment[i] = objAttach;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An attachment failure skips the rest of this column
                                        // without logging and moves to the next column.
                                        continue;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        EdbEngine.m_objLogFile.Error(ex.Message);
                        EdbEngine.m_objLogFile.Error(ex.StackTrace);
                    }
                }
                // Runs only when no body text was set. A successful decode fills strRTFBody, and a
                // failure is logged at Debug level.
                if (strBody == null || strBody == "")
                {
                    ArrayList arrTemp = null;
                    if (p_dictColVal.ContainsKey("N1009"))
                    {
                        arrTemp = p_dictColVal["N1009"];
                        if (arrTemp[0] != null)
                        {
                            try
                            {
                                byte[] bytCompBody = EdbHelper.HexStringToByteArray(arrTemp[0].ToString());
                                string strDecompressedRTFBody = null;
                                if (EdbHelper.LzfuDecoderVersion2(bytCompBody, out strDecompressedRTFBody))
                                {
                                    strRTFBody = strDecompressedRTFBody;
                                }
                            }
                            catch (Exception ex)
                            {
                                EdbEngine.m_objLogFile.Debug(ex.Message);
                                EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                            }
                        }
                    }
                }
                // True even if single columns failed, because their errors were caught inside the
                // loop.
                blnReturn = true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return blnReturn;
        }

        /// <summary>
        /// Columns.Add with only a name creates string columns, so every cell holds text.
        /// </summary>
        private bool InitializeDatatable(ref DataTable p_dtabFolderItems)
        {
            bool blnReturn = false;
            try
            {
                p_dtabFolderItems.Columns.Add("Id");
                p_dtabFolderItems.Columns.Add("Has Attachment");
                p_dtabFolderItems.Columns.Add("From");
                p_dtabFolderItems.Columns.Add("Subject");
                p_dtabFolderItems.Columns.Add("Date");
                p_dtabFolderItems.Columns.Add("Type");
                p_dtabFolderItems.Columns.Add("FolderID");
                // SetDatatableValues never writes this column, so it stays DBNull in every row
                // added here.
                p_dtabFolderItems.Columns.Add("Posted on");
                blnReturn = true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return blnReturn;
        }

        /// <summary>
        /// Builds a row from the note's current properties, so a SetMessageTableFields method has
        /// to run first.
        /// </summary>
        private bool SetDatatableValues(ref DataTable p_dtabFolderItems)
        {
            bool blnReturn = false;
            try
            {
                DataRow dtrowFolderItems = p_dtabFolderItems.NewRow();
                dtrowFolderItems["Id"] = strNoteId;
                dtrowFolderItems["From"] = strFrom;
                dtrowFolderItems["Subject"] = strSubject;
                dtrowFolderItems["Type"] = strType;
                dtrowFolderItems["Date"] = strDate;
                dtrowFolderItems["FolderID"] = strFolderId;
                // Stored as "True" or "False".
                dtrowFolderItems["Has Attachment"] = boolHasAttachment.ToString();
                p_dtabFolderItems.Rows.Add(dtrowFolderItems);
                blnReturn = true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return blnReturn;
        }
        /// <summary>
        /// Finds or creates the DataTable for strFolderId in the shared folder map and appends this
        /// note as one row. The columns are defined only when a folder's first note arrives.
        /// </summary>
        internal bool AddItemToGlobalHash()
        {
            bool blnReturn = false;
            DataTable dtabFolderItems = null;
            try
            {
                // A null strFolderId makes the Hashtable lookup throw. The catch below logs it,
                // and the method returns false.
                if (EdbFolder.hshFidDatatableMap.Contains(strFolderId))
                {
                    dtabFolderItems = (DataTable)EdbFolder.hshFidDatatableMap[strFolderId];
                    blnReturn = SetDatatableValues(ref dtabFolderItems);
                    if (blnReturn)
                    {
                        // The table is written back only after its row was added.
                        EdbFolder.hshFidDatatableMap[strFolderId] = dtabFolderItems;
                    }
                }
                else
                {
                    // First note for this folder: the table gets its eight columns, then its first
                    // row.
                    dtabFolderItems = new DataTable();
                    blnReturn = InitializeDatatable(ref dtabFolderItems);
                    if (blnReturn)
                    {
                        blnReturn = SetDatatableValues(ref dtabFolderItems);
                    }
                    if (blnReturn)
                    {
                        // The new table is stored only if both the column setup and the row
                        // succeeded. Otherwise the folder stays absent and the next note tries
                        // again.
                        EdbFolder.hshFidDatatableMap[strFolderId] = dtabFolderItems;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the failure. The result stays false, or keeps whatever a helper returned
                // before the exception.
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace.ToString());
            }
            return blnReturn;
        }
    }
}
