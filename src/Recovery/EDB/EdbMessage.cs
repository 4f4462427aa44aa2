//This module deals with messages.
//Here we can create message objects and perform certain operation on the same..

using System;
using System.Collections.Generic;
using System.Text;
using log4net;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.IO;
using PrinoVex.Recovery.Edb;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// This calss is used to store edb message object
    /// </summary>
    public class EdbMessage
    {
        /// <summary>
        /// Get or set message subject
        /// </summary>
        public string strSubject
        {
            // Built from two columns in SetFields: "Se1d" is appended and "S3d" is prepended, so
            // "RE: " and "Hello" give "RE: Hello" whichever key is visited first.
            // SetMessageTableFields fills it from "S70" only while it is still "".
            // ConvertEmlToEdbMsgObj overwrites it with the mail's own subject.
            get;
            internal set;
        }

        /// <summary>
        /// Get or set internet code page of message
        /// </summary>
        public int InternetCodePageID
        {
            // Stays -1 unless SetFields parses a number from "L3fde". A non-numeric value makes
            // int.Parse throw, and the per-column catch in SetFields logs the error.
            get;
            internal set;
        }

        /// <summary>
        /// Get or set partial download flag
        /// </summary>
        internal bool IsPartial
        {
            // Passed as is to EdbAttachment.GetAttachment for each attachment id that
            // SetMessageTableFields resolves from "N67b3".
            get;
            set;
        }

        /// <summary>
        /// This variable stores the static hashtable containing folder item ids of message 
        /// read and indexing folder of files containing those messages
        /// </summary>
        internal static Hashtable m_hshMessageMap = new Hashtable();
        private bool f_boolReturn = true;
        /// <summary>
        /// Email ids of recipients
        /// </summary>
        private EdbRecipient[] m_objTo;
        /// <summary>
        /// Email ids of cc recipients
        /// </summary>
        private EdbRecipient[] m_objCC;
        /// <summary>
        /// Email ids of bcc recipients
        /// </summary>
        private EdbRecipient[] m_objBCC;
        /// <summary>
        /// Get or set sender display name
        /// </summary>
        public string strSenderDisplayName
        {
            // Set from "S42" in SetFields. SetValues copies this string, not From.strName, into
            // the "From" column of the folder table.
            get;
            internal set;
        }

        /// <summary>
        /// Get or set folder Id
        /// </summary>
        public string strFolderId
        {
            // Set from "Q6748" in SetFields. AddItemToGlobalHash uses it as the key into
            // EdbFolder.hshFidDatatableMap, so a message whose folder id was never read is grouped
            // under the "" key set by the constructor.
            get;
            internal set;
        }

        /// <summary>
        /// Get or set email id of recipients
        /// </summary>
        public EdbRecipient[] To
        {
            // The backing field m_objTo is passed by ref to EdbRecipient.GetRecepients in
            // SetMessageTableFields. ConvertEmlToEdbMsgObj replaces the array only when the mail
            // lists at least one To address.
            get { return m_objTo; }
            internal set { m_objTo = value; }
        }

        /// <summary>
        /// Get or set email ids of cc recipents
        /// </summary>
        public EdbRecipient[] CC
        {
            // The backing field m_objCC is filled by ref through EdbRecipient.GetRecepients, or
            // rebuilt from the parsed mail's CC list when that list is non-empty.
            get { return m_objCC; }
            internal set { m_objCC = value; }
        }

        /// <summary>
        /// Get or set email ids of bcc recipents
        /// </summary>
        public EdbRecipient[] BCC
        {
            // The backing field m_objBCC is filled by ref through EdbRecipient.GetRecepients, or
            // rebuilt from the parsed mail's Bcc list when that list is non-empty.
            get { return m_objBCC; }
            internal set { m_objBCC = value; }
        }

        /// <summary>
        /// Get or set email from whom message has been received
        /// </summary>
        public EdbRecipient From
        {
            // Stays null unless ConvertEmlToEdbMsgObj finds a From header, or
            // SetMessageTableFields decodes the "N67b6" column. Callers must check for null.
            get;
            internal set;
        }

        /// <summary>
        /// Get or set id of message
        /// </summary>
        public string strMessageIndexId
        {
            // Set from "N67b0" in SetFields. It is written to the "Id" column, which is the index
            // GetMessage later looks up.
            get;
            internal set;
        }

        /// <summary>
        /// Get or set sender email Id
        /// </summary>
        public string strSenderEmail
        {
            // Set from "S4031" in SetFields. ConvertEmlToEdbMsgObj assigns it together with
            // From.strEmail from the same parsed address.
            get;
            internal set;
        }

        /// <summary>
        /// Get or set message type(Mail,Task,Contact,Appointment etc)
        /// </summary>
        public string strType
        {
            // Null until "S1a" is read. SetValues replaces a null or unlisted type with
            // "IPM.Note", on both the row and this property.
            get;
            internal set;
        }

        /// <summary>
        /// Get or set flag if message has attachment
        /// </summary>
        public bool boolHasAttachment
        {
            // Set from "Be1b". SetValues stores it as the text of bool.ToString, that is "True" or
            // "False".
            get;
            internal set;
        }

        /// <summary>
        /// Get or set date on which the message was sent
        /// </summary>
        public DateTime SentOn
        {
            // Holds DateTime's default (year 1) until a date column is read.
            // SetPropertiesFromViewTable treats any year below 1950 as unset, and SetFields treats
            // any year outside 1900–2030 as invalid. It can come from "T39", "Te06", "T836e" or
            // the parsed mail date.
            get;
            set;
        }

        /// <summary>
        /// Get or set date on which the message was received
        /// </summary>
        public DateTime ReceivedTime
        {
            // Set from the "T6709" file time in SetFields. SetFields copies it into SentOn when
            // SentOn's year is out of range.
            get;
            set;
        }

        /// <summary>
        /// Get or set message body in rtf format
        /// </summary>
        public string RTFBody
        {
            // Holds either the RTF decoded from "N1009" in SetMessageTableFields, or the
            // plain-text body of a parsed mail in ConvertEmlToEdbMsgObj.
            get;
            set;
        }

        /// <summary>
        /// Get or set message importance to mark message as important and high priority
        /// </summary>
        public string FlagRequest
        {
            // Filled from "S8027" in SetFields, and from "S8027" and then "S802a" in
            // SetMessageTableFields, where the later column wins. SetValues writes it to
            // "FollowUp" only when it is non-null.
            get;
            internal set;
        }

        /// <summary>
        /// Get or set message sensitivity
        /// </summary>
        public string strSensitivity
        {
            // SetValues writes this to the "Sensitivity" column only when it is non-null.
            // Otherwise the cell keeps its default.
            get;
            set;
        }

        /// <summary>
        /// Get or set importance of message. Added for icon in grid
        /// </summary>
        public int Importance
        {
            // SetMessageTableFields stores the "L26" value plus one, so a stored 0 becomes 1 and a
            // stored 2 becomes 3. SetValues writes it to the "Importance" column as text.
            get;
            set;
        }

        /// <summary>
        /// Get or set follow up flag of message. Added for icon in grid
        /// </summary>
        public int FlagStatus
        {
            // SetMessageTableFields reads four columns into this in a fixed order. The last one
            // that holds a number wins.
            get;
            set;
        }

        /// <summary>
        /// Get or set read unread flag
        /// </summary>
        public bool boolReadUnread
        {
            // In SetFields this is false only when the first "Le07" element equals the string "2".
            // Every other non-null value sets it to true.
            get;
            internal set;
        }

        /// <summary>
        /// Get or set message body as given in edb file for htm and rtf
        /// </summary>
        internal byte[] m_btMessageBody;
        /// <summary>
        /// used to store message body as text, only for mail type items
        /// </summary>
        internal string m_strMessageBody;
        /// <summary>
        /// Container object for attachments
        /// </summary>
        internal EdbAttachment[] objAttachment;
        /// <summary>
        /// Get or set message in byte array, only for mail type items
        /// </summary>
        public byte[] bytArrMessageBody
        {
            // Once this is non-null, SetMessageTableFields skips its "S1000", "N827b" and "N1009"
            // body fallbacks.
            get { return m_btMessageBody; }
            internal set { m_btMessageBody = value; }
        }

        /// <summary>
        /// Get or set message body as text, only for mail type items
        /// </summary>
        public string MessageBody
        {
            // Holds the tag-wrapped HTML from a parsed mail, the "S1000" text, or the
            // ASCII-decoded "N827b" bytes, depending on which source SetMessageTableFields reaches
            // first.
            get { return m_strMessageBody; }
            internal set { m_strMessageBody = value; }
        }

        /// <summary>
        /// Get or set attachments of message in EdbAttachment array
        /// </summary>
        public EdbAttachment[] Attachments
        {
            // Entries can be null when EdbAttachment.GetAttachment yields no object for an id. The
            // array length still equals the number of ids.
            get { return objAttachment; }
            internal set { objAttachment = value; }
        }

        /// <summary>
        /// Constructor of EdbMessage
        /// </summary>
        public EdbMessage()
        {
            // Every string property starts as "" rather than null. That way the "+=" and prepend
            // in SetFields, and the strSubject == "" test in SetMessageTableFields, always work on
            // a non-null value.
            strSubject = "";
            strSenderDisplayName = "";
            strFolderId = "";
            strMessageIndexId = "";
            // -1 marks "no code page read yet". SetFields overwrites it with the parsed "L3fde"
            // value, and a parse failure leaves the -1 in place.
            InternetCodePageID = -1;
            // The default of 1 is the value SetMessageTableFields produces for a stored "L26" of
            // 0, since it adds one to whatever it parses.
            Importance = 1;
            IsPartial = false;
        }

        /// <summary>
        /// This method sets the properties of Message constructed from the view table.
        /// </summary>
        /// <param name="p_dtRow">Row from view containing folder id and message index id 
        /// of message </param>
        internal void SetPropertiesFromViewTable(DataRow p_dtRow)
        {
            // A null row leaves the message unchanged.
            if (p_dtRow != null)
            {
                // Only a SentOn still below year 1950 is replaced, which includes the default year
                // 1, so a plausible date set earlier is kept. DateTime.Parse uses the current
                // culture, and a value it cannot read throws out of this method, since nothing
                // here catches it.
                if (SentOn.Year < 1950 && p_dtRow["Date"] != null)
                {
                    SentOn = DateTime.Parse(p_dtRow["Date"].ToString());
                }
            }
        }

        /// <summary>
        /// This method sets the properties of message from the column values.
        /// </summary>
        /// <param name="p_dictColVal">Dictionary containing column name as key and 
        /// respective value as value</param>
        /// <returns>Returns true if the message properties were successfully 
        /// set.If false error occurs in the setting of properties</returns>
        internal bool SetFields(ref Dictionary<string, ArrayList> p_dictColVal)
        {
            // This local hides the field of the same name. The method returns false only when
            // something outside the per-column try blocks throws.
            bool f_boolReturn = false;
            try
            {
                // Each column sits in its own try block, so one bad value, such as "L3fde" =
                // "abc", is logged and the remaining columns are still read.
                foreach (string f_strColName in p_dictColVal.Keys)
                {
                    ArrayList f_objVal = p_dictColVal[f_strColName];
                    try
                    {
                        // A null list or a null first element skips the column. An empty list
                        // throws at f_objVal[0], and the catch below logs that.
                        if (null != f_objVal && null != f_objVal[0])
                        {
                            switch (f_strColName)
                            {
                                case "L3fde":
                                    // int.Parse throws on text or overflow. The value then stays
                                    // at its previous setting, -1 by default.
                                    InternetCodePageID = int.Parse(f_objVal[0].ToString());
                                    break;
                                case "S1a":
                                    strType = f_objVal[0].ToString();
                                    break;
                                case "S42":
                                    strSenderDisplayName = f_objVal[0].ToString();
                                    break;
                                case "S4031":
                                    strSenderEmail = f_objVal[0].ToString();
                                    break;
                                case "Se1d":
                                    // Appended rather than assigned, so a prefix already placed by
                                    // "S3d" is kept in front.
                                    strSubject += f_objVal[0].ToString();
                                    break;
                                case "Le07":
                                    // The column is skipped when any element of the list, not only
                                    // the first, is null.
                                    if (!f_objVal.Contains(null))
                                    {
                                        // object.Equals against the string "2" is true only for a
                                        // string element. A boxed integer 2 compares unequal and
                                        // sets the flag to true.
                                        if (f_objVal[0].Equals("2"))
                                        {
                                            boolReadUnread = false;
                                        }
                                        else
                                        {
                                            boolReadUnread = true;
                                        }
                                    }
                                    break;
                                case "S8027":
                                    if (!f_objVal.Contains(null))
                                    {
                                        // Like "Le07", this is skipped when any list element is
                                        // null.
                                        FlagRequest = f_objVal[0].ToString();
                                    }
                                    break;
                                case "Q6748":
                                    strFolderId = f_objVal[0].ToString();
                                    break;

                                case "N67b0":
                                    strMessageIndexId = f_objVal[0].ToString();
                                    break;
                                case "Be1b":
                                    // A fixed Bit column reads "true", a tagged one "True".
                                    if (string.Equals(f_objVal[0].ToString(), "true", StringComparison.OrdinalIgnoreCase))
                                    {
                                        boolHasAttachment = true;
                                    }
                                    else
                                    {
                                        boolHasAttachment = false;
                                    }
                                    break;
                                case "T6709":
                                    // The text is parsed as a Windows file time and converted to
                                    // local time. Non-numeric or out-of-range values throw, and
                                    // the empty catch leaves ReceivedTime unchanged.
                                    try
                                    {
                                        string str_received = f_objVal[0].ToString();
                                        ReceivedTime = DateTime.FromFileTime(long.Parse(str_received));
                                    }
                                    catch (Exception exc)
                                    { }
                                    break;
                                // "T39" and "Te06" both write SentOn, so when both are present,
                                // whichever key the enumeration visits later wins.
                                case "T39":
                                    try
                                    {
                                        string str_received = f_objVal[0].ToString();
                                        SentOn = DateTime.FromFileTime(long.Parse(str_received));
                                    }
                                    catch (Exception exc)
                                    { }
                                    break;
                                case "Te06":
                                    try
                                    {
                                        string str_received = f_objVal[0].ToString();
                                        SentOn = DateTime.FromFileTime(long.Parse(str_received));
                                    }
                                    catch (Exception exc)
                                    { }
                                    break;
                                case "S3d":
                                    // Prepended, so it lands in front of any text "Se1d" appended
                                    // earlier.
                                    strSubject = f_objVal[0].ToString() + strSubject;
                                    break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Logged per column, and the foreach carries on with the next key.
                        EdbEngine.m_objLogFile.Error(e.Message);
                        EdbEngine.m_objLogFile.Error(e.StackTrace);
                    }
                }
                // This check runs after every column has been handled. A year outside 1900–2030
                // falls back to ReceivedTime; for example, with no date columns SentOn is year 1
                // and takes ReceivedTime, which itself is still year 1 if "T6709" was missing too.
                int f_yearSend = SentOn.Year;
                int year = int.Parse(f_yearSend.ToString());
                if (!(year >= 1900 && year <= 2030))
                {
                    SentOn = ReceivedTime;
                }
                // True as soon as the loop finishes, even if individual columns were logged as
                // failures.
                f_boolReturn = true;
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return f_boolReturn;
        }

        /// <summary>
        /// This method converts the eml data from edb file to EmlMessage object and sets the properties
        /// of mail item.
        /// </summary>
        /// <param name="p_objEmldata">Raw eml data stored in edb file</param>
        /// <returns>Path of the eml created from the raw data</returns>
        private string ConvertEmlToEdbMsgObj(object p_objEmldata)
        {
            // strPath stays null only if CreateEml throws past its own catch. Otherwise it holds
            // the written file path, or "" on failure.
            string strPath = null;
            int intCount = 0;
            int intAttCount = 0;
            try
            {
                // CreateEml writes the raw bytes to a generated path. That path is what this
                // method returns, whether or not Chilkat can parse it.
                strPath = CreateEml(p_objEmldata, true);
                Chilkat.Email f_objOutlookEmlMsg = new Chilkat.Email();
                // The message fields change only when the file loads as a mail. When it does not,
                // the path is still returned with nothing else changed.
                if (f_objOutlookEmlMsg.LoadEml(strPath))
                {
                    // intAttCount is reused as the count for attachments, then Bcc, CC and To, in
                    // that order.
                    intAttCount = f_objOutlookEmlMsg.NumAttachments;
                    if (intAttCount > 0)
                    {
                        // A new array replaces Attachments only when the mail has at least one
                        // attachment. With zero, any earlier array, or null, stays.
                        Attachments = new EdbAttachment[intAttCount];
                        for (intCount = 0; intCount < intAttCount; intCount++)
                        {
                            Attachments[intCount] = new EdbAttachment();
                            // Each attachment gets its file name, raw bytes and content id by the
                            // same index into the parsed mail.
                            Attachments[intCount].m_strAttachmentFileName =
                                f_objOutlookEmlMsg.GetAttachmentFilename(intCount);
                            Attachments[intCount].m_btAttachmentData = f_objOutlookEmlMsg.GetAttachmentData(intCount);
                            Attachments[intCount].m_strContentId = f_objOutlookEmlMsg.GetAttachmentContentID(intCount);
                        }
                    }
                    intAttCount = f_objOutlookEmlMsg.NumBcc;
                    if (intAttCount > 0)
                    {

                        // BCC entries carry only the address string returned by GetBcc. strName is
                        // left unset.
                        BCC = new EdbRecipient[intAttCount];
                        for (intCount = 0; intCount < intAttCount; intCount++)
                        {
                            BCC[intCount] = new EdbRecipient();
                            BCC[intCount].strEmail = f_objOutlookEmlMsg.GetBcc(intCount);
                        }

                    }
                    intAttCount = f_objOutlookEmlMsg.NumCC;
                    if (intAttCount > 0)
                    {
                        CC = new EdbRecipient[intAttCount];
                        for (intCount = 0; intCount < intAttCount; intCount++)
                        {
                            CC[intCount] = new EdbRecipient();
                            CC[intCount].strEmail = f_objOutlookEmlMsg.GetCC(intCount);
                        }

                    }
                    intAttCount = f_objOutlookEmlMsg.NumTo;
                    if (intAttCount > 0)
                    {
                        To = new EdbRecipient[intAttCount];
                        for (intCount = 0; intCount < intAttCount; intCount++)
                        {
                            To[intCount] = new EdbRecipient();
                            To[intCount].strEmail = f_objOutlookEmlMsg.GetTo(intCount);
                        }

                    }
                    // From and strSenderEmail are replaced only when the From header is non-empty.
                    // Both then receive the same FromAddress.
                    if (!string.IsNullOrEmpty(f_objOutlookEmlMsg.From))
                    {
                        From = new EdbRecipient();
                        strSenderEmail = From.strEmail = f_objOutlookEmlMsg.FromAddress;
                        From.strName = f_objOutlookEmlMsg.FromName;
                    }
                    // SentOn takes the mail's date only when raw data was supplied. With null data
                    // the earlier SentOn stays.
                    if(null != p_objEmldata)
                    {
                    SentOn = f_objOutlookEmlMsg.EmailDate;
                    }
                    // The subject is overwritten unconditionally, discarding anything SetFields
                    // composed from its columns.
                    strSubject = f_objOutlookEmlMsg.Subject;
                    if (f_objOutlookEmlMsg.HasPlainTextBody())
                    {
                        // The plain-text part is kept in RTFBody. The HTML part below goes to
                        // MessageBody.
                        RTFBody = f_objOutlookEmlMsg.GetPlainTextBody();
                    }
                    if (f_objOutlookEmlMsg.HasHtmlBody())
                    {
                        MessageBody = f_objOutlookEmlMsg.GetHtmlBody();
                        if (MessageBody != null)
                        {
                            // The tests are case-sensitive. "<p>Hi</p>" becomes
                            // "<html><p>Hi</p></html>", and a body containing only "<HTML>" still
                            // gets lowercase tags added.
                            if (!MessageBody.Contains("<html>"))
                            {
                                MessageBody = "<html>" + MessageBody;
                            }
                            if (!MessageBody.Contains("</html>"))
                            {
                                MessageBody = MessageBody + "</html>";
                            }
                        }
                    }
                    // The mail file stays: its path is the message's EML.
                }
            }
            catch (Exception e)
            {
            }
            // The generated path is returned even when loading or parsing failed, because strPath
            // was set before the Chilkat calls and the catch does not clear it.
            string f_strRetString = strPath;
            return f_strRetString;
        }

        /// <summary>
        /// This method sets the properties of message using the column values of the table
        /// </summary>
        /// <param name="p_dictColVal">This is the dictionary containing the column name as key
        /// and its respective value as value</param>
        /// <param name="p_strTableName">This parameter contains the name of table from which the data is 
        /// extracted</param>
        /// <param name="p_strEmlPath">Returns the eml path when the message is stored in stm</param>
        /// <returns>Returns true if the message properties were successfully 
        /// set.If false error occurs in the setting of properties</returns>
        internal bool SetMessageTableFields(ref Dictionary<string, ArrayList> p_dictColVal,
            ref string p_strTableName, out string p_strEmlPath)
        {
            bool f_boolReturn = false;
            string f_strMessageIndexID = "";
            // The out parameter is set before any return, so callers always get at least "".
            p_strEmlPath = "";
            ASCIIEncoding f_objEncoder = new ASCIIEncoding();
            UnicodeEncoding f_Und = new UnicodeEncoding();
            ArrayList f_objValue = null;
            EdbEngine.m_objLogFile.Debug("New 1");
            // A null dictionary returns false with an empty path and changes nothing.
            if (p_dictColVal == null)
            {
                EdbEngine.m_objLogFile.Debug("Dictionary is null in SetMessageTableFields()");
                return false;
            }
            try
            {
                // A present "F6659" with a non-null, non-empty first value selects the branch that
                // reads the whole mail from the streaming file. Otherwise each property column is
                // read on its own.
                if (p_dictColVal.ContainsKey("F6659"))
                {
                    f_objValue = p_dictColVal["F6659"];
                    if (null != f_objValue && null != f_objValue[0])
                    {
                        f_strMessageIndexID = f_objValue[0].ToString();
                    }
                }
                if (f_strMessageIndexID != "")
                {
                    // On this branch the other columns in the dictionary are ignored. Every field
                    // comes from the extracted mail, and p_strEmlPath gets its file path.
                    StmMessagePointer f_objStm = new StmMessagePointer();
                    f_objStm.Init(f_strMessageIndexID);
                    byte[] f_objValMime = null;
                    p_dictColVal.TryGetValue("T836e", out f_objValue);
                    // Stm.ExtractEml fills f_objValMime from the pointer initialised with the
                    // index id. ConvertEmlToEdbMsgObj writes those bytes to disk and parses them.
                    Stm.ExtractEml(ref f_objStm, out f_objValMime);
                    p_strEmlPath = ConvertEmlToEdbMsgObj(f_objValMime);
                    EdbEngine.m_objLogFile.Debug("Message In Stm!!!");
                }
                else
                {
                    // Body sources are tried in a fixed order: "N1013", "S1000", "N827b", "N1009".
                    // Each later source runs only while the byte body is still null and, for the
                    // last two, MessageBody is still empty.
                    string f_strHexBinary = "";
                    try
                    {
                        if (p_dictColVal.ContainsKey("N1013"))
                        {
                            ArrayList f_objHtmlVal = null;
                            f_objHtmlVal = p_dictColVal["N1013"];
                            // An empty list throws on f_objHtmlVal[0]. Like every block below, it
                            // is caught silently, so the next source is still tried.
                            if (f_objHtmlVal[0] != null)
                            {
                                f_strHexBinary = f_objHtmlVal[0].ToString();
                                EdbEngine.m_objLogFile.Debug("Binary Html");
                                // Setting the byte body here stops all three later body fallbacks.
                                this.bytArrMessageBody = EdbHelper.HexStringToByteArray(f_strHexBinary);
                            }
                        }
                    }
                    catch (Exception e)
                    { }
                    try
                    {
                        if (this.m_btMessageBody == null)
                        {
                            ArrayList f_objHtmlVal = null;
                            if (p_dictColVal.ContainsKey("S1000"))
                            {
                                f_objHtmlVal = p_dictColVal["S1000"];
                                if (f_objHtmlVal[0] != null)
                                {
                                    EdbEngine.m_objLogFile.Debug("Ascii Html");
                                    EdbEngine.m_objLogFile.Debug(f_objHtmlVal[0].ToString());
                                    MessageBody = f_objHtmlVal[0].ToString();
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    { }
                    try
                    {
                        // This is reached only when neither "N1013" bytes nor "S1000" text
                        // produced a body.
                        if (this.m_btMessageBody == null && (MessageBody == null || MessageBody == ""))
                        {
                            ArrayList f_objRTFVal = null;
                            if (p_dictColVal.ContainsKey("N827b"))
                            {
                                f_objRTFVal = p_dictColVal["N827b"];
                                if (f_objRTFVal[0] != null)
                                {
                                    try
                                    {
                                        EdbEngine.m_objLogFile.Debug("MessageBody == null");
                                        byte[] temp = EdbHelper.HexStringToByteArray(f_objRTFVal[0].ToString());
                                        // The hex is turned into bytes and decoded as ASCII. Bytes
                                        // above 0x7F become '?' under the encoder's default
                                        // replacement.
                                        string str = f_objEncoder.GetString(temp);
                                        MessageBody = str;
                                    }
                                    catch (Exception e)
                                    { }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    { }
                    try
                    {
                        // A successful decode fills RTFBody, not MessageBody, so MessageBody can
                        // stay empty even when a body was found here.
                        if (this.m_btMessageBody == null && (MessageBody == null || MessageBody == ""))
                        {
                            ArrayList f_objRTFVal = null;
                            if (p_dictColVal.ContainsKey("N1009"))
                            {
                                f_objRTFVal = p_dictColVal["N1009"];
                                if (f_objRTFVal[0] != null)
                                {
                                    try
                                    {
                                        EdbEngine.m_objLogFile.Debug("RTF");
                                        byte[] temp = EdbHelper.HexStringToByteArray(f_objRTFVal[0].ToString());
                                        string outbuffer;
                                        // A header that LzfuDecoderVersion2 does not recognise
                                        // returns false and leaves RTFBody untouched.
                                        if (LzfuDecoderVersion2(temp, out outbuffer))
                                        {
                                            RTFBody = outbuffer;
                                        }
                                    }
                                    catch (Exception e)
                                    { }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    { }
                    try
                    {
                        if (p_dictColVal.ContainsKey("S70"))
                        {
                            ArrayList f_objVal = null;
                            f_objVal = p_dictColVal["S70"];
                            // Used only when the subject is still "", so an earlier subject is not
                            // replaced.
                            if (f_objVal[0] != null && strSubject == "")
                            {
                                f_strHexBinary = f_objVal[0].ToString();
                                strSubject = f_strHexBinary;
                                EdbEngine.m_objLogFile.Error("subject : " + strSubject);
                            }
                        }

                    }
                    catch (Exception e)
                    { }
                    try
                    {
                        ArrayList f_objValMime = null;
                        if (p_dictColVal.TryGetValue("L26", out f_objValMime))
                        {
                            // A null first element makes ToString throw. The empty catch then
                            // keeps Importance at its current value.
                            string output = f_objValMime[0].ToString(); ;
                            if (output != null && output != "")
                            {
                                Importance = int.Parse(output);
                                // One is added to the stored number, so a stored 0, 1 or 2 becomes
                                // 1, 2 or 3 in the grid.
                                Importance += 1;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        ArrayList f_objValMime = null;
                        // Four blocks in a row each overwrite FlagStatus from "L8076", "L80cb",
                        // "L8120" and "L8146". With "L8076" = "1" and "L8146" = "2" the result is
                        // 2, and a non-numeric value makes int.Parse throw and keeps the previous
                        // number.
                        if (p_dictColVal.TryGetValue("L8076", out f_objValMime))
                        {
                            if (f_objValMime[0] != null)
                            {
                                f_strHexBinary = f_objValMime[0].ToString();
                                if (!string.IsNullOrEmpty(f_strHexBinary))
                                {
                                    FlagStatus = int.Parse(f_strHexBinary);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        ArrayList f_objValMime = null;
                        if (p_dictColVal.TryGetValue("L80cb", out f_objValMime))
                        {
                            if (f_objValMime[0] != null)
                            {
                                f_strHexBinary = f_objValMime[0].ToString();
                                if (!string.IsNullOrEmpty(f_strHexBinary))
                                {
                                    FlagStatus = int.Parse(f_strHexBinary);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        ArrayList f_objValMime = null;
                        if (p_dictColVal.TryGetValue("L8120", out f_objValMime))
                        {
                            if (f_objValMime[0] != null)
                            {
                                f_strHexBinary = f_objValMime[0].ToString();
                                if (!string.IsNullOrEmpty(f_strHexBinary))
                                {
                                    FlagStatus = int.Parse(f_strHexBinary);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        ArrayList f_objValMime = null;
                        if (p_dictColVal.TryGetValue("L8146", out f_objValMime))
                        {
                            if (f_objValMime[0] != null)
                            {
                                f_strHexBinary = f_objValMime[0].ToString();
                                if (!string.IsNullOrEmpty(f_strHexBinary))
                                {
                                    FlagStatus = int.Parse(f_strHexBinary);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        ArrayList f_objValMime = null;
                        // "S8027" is read first and "S802a" second, so when both hold text the
                        // "S802a" value is kept.
                        if (p_dictColVal.TryGetValue("S8027", out f_objValMime))
                        {
                            if (f_objValMime[0] != null)
                            {
                                f_strHexBinary = f_objValMime[0].ToString();
                                if (!string.IsNullOrEmpty(f_strHexBinary))
                                {
                                    FlagRequest = f_strHexBinary;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        ArrayList f_objValMime = null;
                        if (p_dictColVal.TryGetValue("S802a", out f_objValMime))
                        {
                            if (f_objValMime[0] != null)
                            {
                                f_strHexBinary = f_objValMime[0].ToString();
                                if (!string.IsNullOrEmpty(f_strHexBinary))
                                {
                                    FlagRequest = f_strHexBinary;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        if (p_dictColVal.ContainsKey("N67b3"))
                        {
                            ArrayList f_objAttachVal = null;
                            f_objAttachVal = p_dictColVal["N67b3"];
                            if (f_objAttachVal[0] != null)
                            {
                                EdbEngine.m_objLogFile.Error("N67b3 attachments");
                                f_strHexBinary = f_objAttachVal[0].ToString();
                                string[] strAttachmentIds = null;
                                // Attachment ids are parsed from the hex. When that call returns
                                // false or gives a null array, Attachments keeps its earlier
                                // value.
                                if (EdbAttachment.GetAttachmentIds(f_strHexBinary, out strAttachmentIds))
                                {
                                    if (strAttachmentIds != null)
                                    {
                                        // The array is sized to the id count, and each slot is
                                        // filled in id order.
                                        objAttachment = new EdbAttachment[strAttachmentIds.Length];
                                        EdbEngine.m_objLogFile.Error("Attachment cnt "+strAttachmentIds.Length.ToString());
                                        for (int count = 0; count < strAttachmentIds.Length; count++)
                                        {
                                            EdbAttachment attachment = null;
                                            // The table name "Msg" is swapped for the literal
                                            // "1-23" in the lookup. Any other table name is passed
                                            // through unchanged.
                                            if (p_strTableName == "Msg")
                                            {
                                                EdbAttachment.GetAttachment(strAttachmentIds[count], IsPartial, "1-23",
                                                    out attachment);
                                            }
                                            else
                                            {
                                                EdbEngine.m_objLogFile.Error("get attachments " + p_strTableName);
                                                EdbAttachment.GetAttachment(strAttachmentIds[count], IsPartial, p_strTableName, out attachment);
                                            }
                                            EdbEngine.m_objLogFile.Error("Attachment Iteration");
                                            if (attachment == null)
                                            {
                                                EdbEngine.m_objLogFile.Error("Attachment object null");
                                            }
                                            // A null result is still stored, so callers walking
                                            // Attachments must skip null slots.
                                            objAttachment[count] = attachment;
                                        }
                                        EdbEngine.m_objLogFile.Error("Return from attachment");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    // Unlike SetFields, this branch writes SentOn with no year range check.
                    if (p_dictColVal.TryGetValue("T836e", out f_objValue))
                    {
                        try
                        {
                            string str_sent = f_objValue[0].ToString();
                            SentOn = DateTime.FromFileTime(long.Parse(str_sent));
                            // A year beginning with "8" is only logged. The parsed value is kept
                            // in SentOn.
                            if (SentOn.Year.ToString().StartsWith("8"))
                            {
                                EdbEngine.m_objLogFile.Error("wrong date");
                            }
                            else
                            {
                                EdbEngine.m_objLogFile.Error("date");
                            }
                        }
                        catch (Exception e)
                        {
                            // A value that is not a number, or not a valid file time, leaves
                            // SentOn as it was and logs the message and current value.
                            EdbEngine.m_objLogFile.Error(e.Message);
                            EdbEngine.m_objLogFile.Error("Sent on " + SentOn.ToString());
                        }
                    }
                    if (p_dictColVal.ContainsKey("N67b4"))
                    {
                        try
                        {
                            ArrayList f_objHtmlVal = null;
                            f_objHtmlVal = p_dictColVal["N67b4"];
                            if (f_objHtmlVal[0] != null)
                            {
                                f_strHexBinary = f_objHtmlVal[0].ToString();
                                EdbEngine.m_objLogFile.Debug("Recepient");
                                EdbEngine.m_objLogFile.Debug(f_strHexBinary);
                                // A value that is empty or starts with "0000" is skipped.
                                // Otherwise GetRecepients fills the three recipient arrays through
                                // their backing fields.
                                if (f_strHexBinary.StartsWith("0000") == false && f_strHexBinary != "")
                                {
                                    EdbRecipient.GetRecepients(f_strHexBinary, ref this.m_objTo, ref this.m_objCC, ref this.m_objBCC);
                                }
                            }
                        }
                        catch (Exception e)
                        { }
                    }
                    try
                    {
                        // Any sender name already on From is captured before "N67b6" overwrites
                        // it, so the block below can restore it.
                        string txtname = "";
                        string txtemail = "";
                        if (From != null)
                        {
                            txtname = From.strName;
                            txtemail = From.strEmail;
                        }
                        if (p_dictColVal.ContainsKey("N67b6"))
                        {
                            ArrayList f_objHtmlVal = null;
                            f_objHtmlVal = p_dictColVal["N67b6"];
                            if (f_objHtmlVal[0] != null)
                            {
                                EdbRecipient objValue = null;
                                EdbEngine.m_objLogFile.Debug("From");
                                ArrayList objDataArr = null;
                                int codePage = -1;
                                EdbEngine.m_objLogFile.Debug(f_objHtmlVal[0].ToString());
                                byte[] input = EdbHelper.HexStringToByteArray(f_objHtmlVal[0].ToString());
                                // When "L3fde" is absent or null, the code page stays -1.
                                p_dictColVal.TryGetValue("L3fde", out objDataArr);
                                // The code page is parsed only when "L3fde" has a non-null first
                                // element. A non-numeric value throws, and the whole From block is
                                // skipped.
                                if (objDataArr != null && null != objDataArr[0])
                                {
                                    codePage = int.Parse(objDataArr[0].ToString());
                                }
                                // The "N67b6" bytes are decoded with the code page. From is only
                                // touched when that decode reports success.
                                if (EdbSenderReader.GetFromValueWithCodePage(input, out objValue, codePage))
                                {
                                    if (From == null)
                                    {
                                        From = new EdbRecipient();
                                    }
                                    // A non-empty address is used as the display name. The decoded
                                    // name is used only when the address is "".
                                    if (objValue.strEmail != "")
                                    {
                                        From.strName = objValue.strEmail;
                                    }
                                    else
                                    {
                                        From.strName = objValue.strName;
                                    }
                                    From.strEmail = objValue.strEmail;
                                    // An earlier non-empty name overrides the new one. If
                                    // From.strName was "Ann" before and the address is non-empty,
                                    // strName is first set to the address and then reset to "Ann".
                                    if (txtname != "" && txtname != From.strName)
                                    {
                                        From.strName = txtname;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
                // Reported as success once all blocks have run, even if every inner block failed
                // silently.
                f_boolReturn = true;

            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            bool ret = f_boolReturn;
            return ret;
        }

        /// <summary>
        /// This function generates the eml path
        /// </summary>
        /// <param name="p_strEmlPath">Filename of the eml</param>
        /// <returns>Returns the eml filename with full path</returns>
        internal string ConvertEdbMsgToEML(string p_strEmlPath)
        {
            // A new path is generated for each call, and ChilkatManager.CreateEml writes this
            // message to it.
            string f_strEmlPath = EdbHelper.GenerateEmlPath();
            if (f_strEmlPath != "")
            {
                // On success the new path is returned. If the generated path is "" or the write
                // fails, the argument comes back unchanged.
                if (ChilkatManager.CreateEml(f_strEmlPath, this))
                {
                    p_strEmlPath = f_strEmlPath;
                }
            }
            return p_strEmlPath;
        }

        /// <summary>
        /// This function converts the comressed chunk to RTF file
        /// </summary>
        /// <param name="p_InBufferArr">The comrpessed chunk</param>
        /// <param name="p_StrValue">Returns rtf of the chunk</param>
        internal static bool LzfuDecoderVersion2(byte[] p_InBufferArr, out string p_StrValue)
        {
            // p_StrValue stays null whenever false is returned.
            p_StrValue = null;
            // Preloaded into the first bytes of the 4096-byte dictionary before decoding.
            // Back-references from the stream point into this text, so changing one character
            // changes the decoded output.
            const string prebuf =
                "{\\rtf1\\ansi\\mac\\deff0\\deftab720{\\fonttbl;}" +
                "{\\f0\\fnil \\froman \\fswiss \\fmodern \\fscript \\fdecor MS Sans SerifSymbolArial" +
                "Times New RomanCourier" +
                "{\\colortbl\\red0\\green0\\blue0\r\n\\par \\pard\\plain\\f0\\fs20\\b\\i\\u\\tab\\tx";

            // Only the 16-byte header is read through the reader. The body is then read straight
            // from p_InBufferArr, starting at index 16.
            MemoryStream stream = new MemoryStream(p_InBufferArr);
            BinaryReader reader = new BinaryReader(stream);

            // Four little-endian Int32 values make up the header. Input shorter than 16 bytes
            // makes ReadInt32 throw EndOfStreamException, which nothing in this method catches.
            int cbCompSize = reader.ReadInt32();
            int cbUncompSize = reader.ReadInt32();
            int dwMagic = reader.ReadInt32();
            int dwCRC = reader.ReadInt32();

            // This magic value selects the compressed branch. Of the header, only the uncompressed
            // size is used further, besides the magic itself.
            if (dwMagic == 0x75465a4c)
            {
                // A negative declared size is rejected before any buffer is sized from it.
                if (cbUncompSize < 0)
                {
                    EdbEngine.m_objLogFile.Error("Error decompressing RTF! Invalid size " + cbUncompSize);
                    return false;
                }
                // each flag byte with eight two-byte references yields at most 8 * 17 output bytes
                long maxOutputSize = ((long)(p_InBufferArr.Length - 16) * 136 + 16) / 17;
                // The buffer is the smaller of the declared size and the bound from the input
                // length. A 116-byte input gives (100 * 136 + 16) / 17 = 800, so a header claiming
                // 5000 bytes still gets an 800-byte buffer.
                byte[] outBufferArr = new byte[(int)Math.Min((long)cbUncompSize, Math.Max(0L, maxOutputSize))];
                int current = 0;

                // The dictionary is a 4096-byte ring. All reads and writes into it wrap modulo
                // 4096.
                byte[] Dictionary = new byte[4096];
                try
                {
                    byte[] Temp = ASCIIEncoding.UTF8.GetBytes(prebuf);
                    // prebuf is pure ASCII, so its UTF-8 byte count equals prebuf.Length, and all
                    // of it is copied.
                    Array.Copy(Temp, 0, Dictionary, 0, prebuf.Length);
                    //Dictionary initialized with default content
                }
                catch (Exception exp)
                {
                    EdbEngine.m_objLogFile.Error(exp.Message);
                    EdbEngine.m_objLogFile.Error(exp.StackTrace);
                }
                // New bytes are written just after the preloaded text, and the position wraps at
                // 4096.
                int dwDictionaryPos = prebuf.Length;
                int indexPosition = 16;
                // The loop stops when fewer than three input bytes remain or when the output
                // buffer is full.
                while (indexPosition < p_InBufferArr.Length - 2 && current < outBufferArr.Length)
                {
                    // Flag bits are consumed least significant first. A set bit means a two-byte
                    // dictionary reference, and a clear bit means one literal byte.
                    int bFlags = p_InBufferArr[indexPosition++] & 0xff;
                    for (int bFlagPos = 0; bFlagPos < 8 && current < outBufferArr.Length; bFlagPos++)
                    {
                        bool bFlagged = (bFlags & 1) == 1;
                        bFlags = bFlags >> 1;

                        if (bFlagged)
                        {
                            int nTmp = ((p_InBufferArr[indexPosition++] & 0xff));
                            int nTmp2 = ((p_InBufferArr[indexPosition++] & 0xff));
                            // The first byte and the high nibble of the second form a 12-bit
                            // offset. The low nibble plus 2 gives the length, from 2 to 17. For
                            // bytes 0x12 0x34 the offset is 0x120 | 0x3 = 291 and the length is 4
                            // + 2 = 6.
                            int nOffset = ((int)nTmp) << 4 | ((nTmp2) >> 4);
                            int nLength = ((int)(nTmp2 & 0xf)) + 2;
                            try
                            {
                                int i = nOffset;
                                for (int nCopied = 0; nCopied < nLength && current < outBufferArr.Length; nCopied++)
                                {
                                    // Bytes are copied one at a time and each is written back into
                                    // the dictionary. A reference that starts just behind the
                                    // write position can therefore repeat bytes it has just
                                    // produced.
                                    outBufferArr[current++] = Dictionary[i];
                                    Dictionary[dwDictionaryPos] = Dictionary[i];
                                    dwDictionaryPos++;
                                    dwDictionaryPos = dwDictionaryPos % 4096;
                                    i++;
                                    i = i % 4096;
                                }
                            }
                            catch (Exception exp)
                            {
                                EdbEngine.m_objLogFile.Error(exp.Message);
                                EdbEngine.m_objLogFile.Error(exp.StackTrace);
                            }
                        }
                        else
                        {
                            // A literal byte goes into both the dictionary and the output, at the
                            // same step.
                            Dictionary[dwDictionaryPos] = p_InBufferArr[indexPosition];
                            dwDictionaryPos++;
                            dwDictionaryPos = dwDictionaryPos % 4096;

                            outBufferArr[current++] = p_InBufferArr[indexPosition++];
                        }
                    }
                }

                // A size mismatch is only logged. If the output is short, the unused tail of the
                // buffer stays zero and decodes as '\0' characters.
                if (current != cbUncompSize)
                {
                    EdbEngine.m_objLogFile.Error("Error decompressing RTF! Expected " + cbUncompSize +
                                                 " bytes, got " + current + "bytes");
                }
                // ASCIIEncoding.UTF8 is the inherited Encoding.UTF8, so the RTF bytes are decoded
                // as UTF-8.
                p_StrValue = ASCIIEncoding.UTF8.GetString(outBufferArr);
                return true;
            }
            else if (dwMagic == 0x414c454d) // uncompressed
            {
                // Uncompressed data is everything after the 16-byte header, copied as is. The
                // declared size is not checked on this branch.
                byte[] outBufferArr = new byte[p_InBufferArr.Length - 16];
                Array.Copy(p_InBufferArr, 16, outBufferArr, 0, p_InBufferArr.Length - 16);
                p_StrValue = ASCIIEncoding.UTF8.GetString(outBufferArr);
                return true;
            }
            else
            {
                // Any other magic value returns false, leaving p_StrValue null.
                return false;
            }
        }

        /// <summary>
        /// This method adds the message to global hashtable by datatable which
        /// contains all the items corresponding to that  folder
        /// </summary>
        /// <returns>Returns true if the message successfully added to 
        /// datatable</returns>
        internal bool AddItemToGlobalHash()
        {
            bool f_boolReturn = false;
            DataTable f_dtabFolderItems = null;
            try
            {
                // A folder seen before gets a new row added to its existing table. Otherwise a
                // table with the full column set is created, given the row, and stored under
                // strFolderId.
                if (EdbFolder.hshFidDatatableMap.Contains(strFolderId))
                {
                    f_dtabFolderItems = (DataTable)EdbFolder.hshFidDatatableMap[strFolderId];
                    f_boolReturn = SetValues(ref f_dtabFolderItems);
                    if (f_boolReturn)
                    {
                        // The same table reference is stored back under the same key.
                        EdbFolder.hshFidDatatableMap[strFolderId] = f_dtabFolderItems;
                    }
                }
                else
                {
                    f_dtabFolderItems = new DataTable();
                    // A new table is stored only when creating its columns and adding the row both
                    // succeeded.
                    f_boolReturn = InitializeDatatable(ref f_dtabFolderItems);
                    if (f_boolReturn)
                    {
                        f_boolReturn = SetValues(ref f_dtabFolderItems);
                    }
                    if (f_boolReturn)
                    {
                        EdbFolder.hshFidDatatableMap[strFolderId] = f_dtabFolderItems;
                    }
                }
            }
            catch (Exception exp)
            {
                EdbEngine.m_objLogFile.Error(exp.Message);
                EdbEngine.m_objLogFile.Error(exp.StackTrace.ToString());
            }
            bool ret = f_boolReturn;
            return ret;
        }

        /// <summary>
        /// This method adds a row with the values of the edbmessage object
        /// to the folder items datatable
        /// </summary>
        /// <param name="p_dtabFolderItems">Datatable of the folder items</param>
        /// <returns>True if values successfully set else returns false</returns>
        private bool SetValues(ref DataTable p_dtabFolderItems)
        {
            bool f_boolReturn = false;
            DataRow f_row;
            try
            {
                if (p_dtabFolderItems != null)
                {
                    f_row = p_dtabFolderItems.NewRow();
                    // Column names must match those created in InitializeDatatable. An unknown
                    // name makes the indexer throw, which is logged, and false is returned.
                    f_row["Id"] = strMessageIndexId;
                    f_row["From"] = strSenderDisplayName;
                    f_row["Subject"] = strSubject;
                    if (strType != null)
                    {
                        f_row["Type"] = strType;
                    }
                    // The "Date" column was created with the default string type, so the DateTime
                    // is stored after conversion to text.
                    f_row["Date"] = SentOn;
                    f_row["FolderID"] = strFolderId;
                    f_row["Has Attachment"] = boolHasAttachment.ToString();
                    f_row["Read"] = boolReadUnread.ToString();
                    if (null != FlagRequest)
                    {
                        f_row["FollowUp"] = FlagRequest;
                    }
                    int iFollowUp = Importance;
                    f_row["Importance"] = Importance.ToString();
                    if (strSensitivity != null)
                    {
                        f_row["Sensitivity"] = strSensitivity.ToString();
                    }
                    if (strType != null)
                    {
                        // Only these types are kept as they are. Any type containing
                        // "IPM.Document" also passes, so a suffixed document type is kept too.
                        if (strType == "IPM.Note" || strType == "IPM.Appointment" || strType == "IPM.Post" ||
                            strType == "IPM.Activity" || strType == "IPM.Contact" || strType == "IPM.Task" ||
                            strType == "IPM.Journal" || strType == "IPM.Sharing" || (strType.Contains("IPM.Document")))
                        {
                            p_dtabFolderItems.Rows.Add(f_row);
                        }
                        else
                        {
                            EdbEngine.m_objLogFile.Error("Type different : " + strType);
                            // An unlisted type such as "IPM.Schedule.Meeting.Request" is recorded
                            // as "IPM.Note", on both the row and this message.
                            strType = "IPM.Note";
                            f_row["Type"] = strType;
                            p_dtabFolderItems.Rows.Add(f_row);
                        }
                    }
                    else
                    {
                        EdbEngine.m_objLogFile.Error("Type null : " + strType);
                        strType = "IPM.Note";
                        f_row["Type"] = strType;
                        p_dtabFolderItems.Rows.Add(f_row);
                    }
                }
                // True is returned even when the table was null and no row was added.
                f_boolReturn = true;
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return f_boolReturn;
        }

        /// <summary>
        /// This method initializes the datatable with each items in a folder as 
        /// columns
        /// </summary>
        /// <returns>Returns true if the datatable is successfully initialized.
        /// false if there is any failure in initialization process</returns>
        private bool InitializeDatatable(ref DataTable p_dtabFolderItems)
        {
            bool f_boolReturn = false;
            try
            {
                // Eleven columns, all of the default string type. SetValues and
                // SetPropertiesFromViewTable rely on these exact names, and calling this twice on
                // one table throws on the duplicate names, so false is returned.
                p_dtabFolderItems.Columns.Add("Id");
                p_dtabFolderItems.Columns.Add("From");
                p_dtabFolderItems.Columns.Add("Subject");
                p_dtabFolderItems.Columns.Add("Type");
                p_dtabFolderItems.Columns.Add("Date");
                p_dtabFolderItems.Columns.Add("FolderID");
                p_dtabFolderItems.Columns.Add("Has Attachment");
                p_dtabFolderItems.Columns.Add("Read");
                p_dtabFolderItems.Columns.Add("Importance");
                p_dtabFolderItems.Columns.Add("FollowUp");
                p_dtabFolderItems.Columns.Add("Sensitivity");
                f_boolReturn = true;
            }
            catch (Exception exp)
            {
                EdbEngine.m_objLogFile.Error(exp.Message);
                EdbEngine.m_objLogFile.Error(exp.StackTrace);
            }
            return f_boolReturn;
        }

        /// <summary>
        /// This method extracts the message from the edb file and converts the message to
        /// eml and gives the eml path to the interface to display the message
        /// </summary>
        /// <param name="p_strMessageIndex">Message Index Id of the edb message whose eml
        /// path to fetch.</param>
        /// <param name="p_strEmlPath">Returns Complete path of the edbmessage eml</param>
        /// <returns>Returns true upon successful execution, false if fails</returns>
        public static bool GetMessage(string p_strMessageIndex, out string p_strEmlPath)
        {
            bool f_boolReturn = false;
            p_strEmlPath = "";
            // FindRecord may change this type through its ref parameter. GetMessage does not read
            // it afterwards.
            string p_strTableType = "IPM.Note";
            try
            {
                // An index already in the map returns false with an empty path, without calling
                // FindRecord. A second request for the same index during a lookup is therefore
                // turned away.
                if (!m_hshMessageMap.Contains(p_strMessageIndex))
                {
                    // The enum value is a placeholder. Success requires that, after FindRecord,
                    // the entry for this index holds a string, and that string is returned as the
                    // mail's path.
                    m_hshMessageMap.Add(p_strMessageIndex, enmMessageRecoveryAs.RECOVER_AS_EML);
                    f_boolReturn = EdbTable.FindRecord("Msg", p_strMessageIndex, ref p_strTableType);
                    f_boolReturn = f_boolReturn && m_hshMessageMap[p_strMessageIndex] is string;
                    if (f_boolReturn)
                    {
                        p_strEmlPath = (string)m_hshMessageMap[p_strMessageIndex];
                    }
                    // The entry is removed whether or not a path was found. If FindRecord throws,
                    // the catch runs first, the entry stays, and later calls for this index return
                    // false.
                    m_hshMessageMap.Remove(p_strMessageIndex);
                }
            }
            catch (Exception exp)
            {
                EdbEngine.m_objLogFile.Error(exp.Message + " MessageIndex : " + p_strMessageIndex);
                EdbEngine.m_objLogFile.Error(exp.StackTrace);
            }
            return f_boolReturn;
        }

        /// <summary>
        /// This methods creates .eml file by using the raw message
        /// data stored in the edb file
        /// </summary>
        /// <param name="p_objEmlData">Raw eml data to create eml</param>
        /// <param name="p_boolIsRaw">true if raw eml data else false</param>
        /// <returns>Returns the path of eml created in temp directory.Returns "" on failure</returns> 
        private string CreateEml(object p_objEmlData, bool p_boolIsRaw)
        {
            string f_strEmlPath = "";
            byte[] f_btData;
            try
            {
                // Only raw data is written. When p_boolIsRaw is false, "" is returned and no file
                // is created.
                if (true == p_boolIsRaw)
                {
                    // raw eml data extracted from stm file
                    f_btData = (byte[])p_objEmlData;
                    f_strEmlPath = EdbHelper.GenerateEmlPath();
                    // FileMode.Create overwrites any existing file at the generated path.
                    FileStream f_objFile = new FileStream(f_strEmlPath, FileMode.Create);
                    BinaryWriter f_objWriter = new BinaryWriter(f_objFile);
                    // Null data still leaves an empty file at the path, and that path is returned.
                    if (null != f_btData)
                    {
                        f_objWriter.Write(f_btData);
                    }
                    // Closing the writer also closes the FileStream it wraps.
                    f_objWriter.Close();
                }
            }
            catch (Exception exp)
            {
                EdbEngine.m_objLogFile.Error(exp.Message);
                EdbEngine.m_objLogFile.Error(exp.StackTrace);
                // Any failure, including an unwritable path, returns "" instead of a path.
                f_strEmlPath = "";
            }
            return f_strEmlPath;
        }
    }
}
