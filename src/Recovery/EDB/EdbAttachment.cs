/*
 * Fills attachment objects from a record's column dictionary and looks them up by id through
 * shared static maps. SetFields and SetFields_2010 read the same kind of dictionary with different
 * column keys. Once every column is read, they either resolve an embedded message through
 * GetEmbeddedAttachment or take the bytes from a hex column when no stream data was extracted.
 * GetAttachment runs the lookup: it calls EdbTable.FindRecord on one or more tables, then reads
 * the found object from m_hshAttachmentMap or m_hshEmbeddedAttachment under the requested id, and
 * empties both maps before returning. GetEmbeddedAttachment uses EdbMessage.m_hshMessageMap the
 * same way, placing an enum value under the id before FindRecord and accepting the slot only once
 * it holds an EdbMessage. GetAttachmentIds cuts a concatenated id list into ids, and
 * CreateAttachmentFile writes the bytes to a file under a temp2 folder in the current directory.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// An embedded attachment gets its Message from the record named by its N67b0 column; a
    /// non-embedded one can fall back to the N3701 hex column for its bytes.
    /// </summary>
    public class EdbAttachment
    {
        public string m_strAttachmentFileName;
        public string m_strContentId;
        private bool m_IsEmbedded;
        public bool IsHidden;
        public bool AttachmentContactPhoto;
        public bool IsEmbedded
        {
            get { return m_IsEmbedded; }
            internal set { m_IsEmbedded = value; }
        }
        public string strType;
        /// <summary>
        /// Static and shared by every instance; GetAttachment reads the found attachment from it
        /// after EdbTable.FindRecord and clears it in its finally block, so entries live only for
        /// one lookup.
        /// </summary>
        internal static Hashtable m_hshAttachmentMap;
        /// <summary>
        /// SetFields and SetFields_2010 store this instance here under m_strAttachmentId when an
        /// embedded message was found; GetAttachment checks it after m_hshAttachmentMap and clears
        /// it too.
        /// </summary>
        internal static Hashtable m_hshEmbeddedAttachment;
        internal string m_strAttachmentId;
        public string m_strExtention;
        /// <summary>
        /// Stays false from the constructor; while it is false, SetFields extracts the F3701 stream
        /// data.
        /// </summary>
        internal bool m_IsPartial;
        public byte[] m_btAttachmentData;
        public EdbMessage Message;

        static EdbAttachment()
        {
            m_hshAttachmentMap = new Hashtable();
            m_hshEmbeddedAttachment = new Hashtable();
        }

        /// <summary>
        /// strType starts empty, so GetEmbeddedAttachment passes IPM.Note to FindRecord unless
        /// SetFields_2010 stored an S1a value first.
        /// </summary>
        internal EdbAttachment()
        {
            m_IsPartial = false;
            IsHidden = false;
            AttachmentContactPhoto = false;
            m_IsEmbedded = false;
            Message = null;
            strType = "";
        }
        /// <summary>
        /// Each column key maps to a list whose first element is the value. Keys are read one at a
        /// time, and a failure on one key is logged without stopping the loop. Dictionary order is
        /// not fixed, so work that depends on several columns (embedded message, name fallback,
        /// date) waits until after the loop. Returns true only when the code after the loop also
        /// completes; fields set before a failure stay set.
        /// </summary>
        internal bool SetFields(ref Dictionary<string, ArrayList> p_dictColVal)
        {
            bool blnRetVal = false;
            StmAttachmentPointer objAttachPointer = null;
            string p_strDateModified = "";
            try
            {
                foreach (string strKey in p_dictColVal.Keys)
                {
                    try
                    {
                        ArrayList alStrVal = (ArrayList)p_dictColVal[strKey];
                        // An empty list makes alStrVal[0] throw ArgumentOutOfRangeException, which
                        // the per-key catch logs before moving to the next key.
                        if (alStrVal != null && alStrVal[0] != null)
                        {
                            EdbEngine.m_objLogFile.Info("key : " + strKey + "val : " + alStrVal[0].ToString());
                            switch (strKey)
                            {
                                // Only the exact text 5 marks the attachment as embedded; any
                                // other value leaves the flag as it was.
                                case "L3705":
                                    string strValue = alStrVal[0].ToString();
                                    if (strValue == "5")
                                    {
                                        m_IsEmbedded = true;
                                    }
                                    break;
                                case "B7fff":
                                    try
                                    {
                                        string checkIsPhoto = alStrVal[0].ToString();
                                        // Matches the text a true boolean gives from ToString;
                                        // other values never clear a flag set earlier.
                                        if (checkIsPhoto == "True")
                                        {
                                            this.AttachmentContactPhoto = true;
                                        }
                                    }
                                    catch (Exception)
                                    {}
                                    break;
                                case "S3707":
                                    m_strAttachmentFileName = alStrVal[0].ToString();
                                    break;
                                case "Q3f88":
                                    m_strAttachmentId = alStrVal[0].ToString();
                                    break;
                                case "S3703":
                                    m_strExtention = alStrVal[0].ToString();
                                    break;
                                case "S3712":
                                    m_strContentId = alStrVal[0].ToString();
                                    // A non-empty content id hides the attachment and an empty one
                                    // unhides it.
                                    if (((m_strContentId != null) && (m_strContentId != "")))
                                    {
                                        IsHidden = true;
                                    }
                                    else
                                    {
                                        IsHidden = false;
                                    }
                                    break;
                                // The column value is an object id: StmAttachmentPointer.Init
                                // takes it, and Stm.ExtractAttachment fills the bytes through the
                                // pointer. Whatever it returns, null included, replaces
                                // m_btAttachmentData.
                                case "F3701":
                                    objAttachPointer = new StmAttachmentPointer();
                                    if (m_IsPartial == false)
                                    {
                                        alStrVal = (ArrayList)p_dictColVal["F3701"];
                                        if (alStrVal != null && alStrVal[0] != null)
                                        {
                                            string p_ObjID = alStrVal[0].ToString();
                                            objAttachPointer.Init(p_ObjID);
                                            byte[] btAttachment = null;
                                            Stm.ExtractAttachment(ref objAttachPointer, out btAttachment);
                                            m_btAttachmentData = btAttachment;
                                        }
                                    }
                                    break;
                                case "Te06":
                                    // Kept as text and parsed after the loop as a FILETIME, used
                                    // only to date an embedded message.
                                    p_strDateModified = alStrVal[0].ToString();
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    catch (Exception ee)
                    {
                        EdbEngine.m_objLogFile.Error(ee.Message);
                        EdbEngine.m_objLogFile.Error(ee.StackTrace.ToString());
                    }
                    //end of case
                }//end of foreach loop
                // Runs after every column is read, so IsEmbedded, the file name and the date no
                // longer depend on key order.
                if (IsEmbedded == true)
                {
                    if (p_dictColVal.ContainsKey("N67b0") == true)
                    {
                        ArrayList alStrVal = (ArrayList)p_dictColVal["N67b0"];
                        if (alStrVal != null && alStrVal[0] != null)
                        {
                            string p_ObjID = alStrVal[0].ToString();
                            EdbMessage objMsg;
                            // Looks the embedded message up in the Msg table; the bool result is
                            // ignored, and objMsg is null on any failure.
                            GetEmbeddedAttachment(p_ObjID, "Msg", out objMsg);
                            Message = objMsg;
                            // The name falls back first to the S3704 column, then to the embedded
                            // message's subject. When a name is found, it overwrites that subject.
                            // Without an embedded message only the columns give the name.
                            if (m_strAttachmentFileName == null || m_strAttachmentFileName == "")
                            {
                                if (p_dictColVal.ContainsKey("S3704") == true)
                                {
                                    ArrayList alNameVal = (ArrayList)p_dictColVal["S3704"];
                                    if (alNameVal != null && alNameVal[0] != null)
                                    {
                                        m_strAttachmentFileName = alNameVal[0].ToString();
                                    }
                                }
                            }
                            if (m_strAttachmentFileName == null || m_strAttachmentFileName == "")
                            {
                                if (Message != null)
                                    m_strAttachmentFileName = Message.strSubject;
                            }
                            else if (Message != null)
                            {
                                Message.strSubject = m_strAttachmentFileName;
                            }
                            try
                            {
                                // A missing Te06 leaves the text empty, so long.Parse throws, and
                                // a null Message throws too; either way the silent catch leaves
                                // both times unset. FromFileTime reads the number as
                                // 100-nanosecond ticks and returns local time.
                                Message.SentOn = DateTime.FromFileTime(long.Parse(p_strDateModified));
                                Message.ReceivedTime = DateTime.FromFileTime(long.Parse(p_strDateModified));
                            }
                            catch { }
                            if (objMsg != null)
                            {
                                // Only found messages are registered, keyed by the Q3f88 id. A
                                // null id makes the Hashtable throw ArgumentNullException, which
                                // the outer catch logs and turns into a false return.
                                m_hshEmbeddedAttachment[m_strAttachmentId] = this;
                            }
                        }

                    }
                }
                else
                {
                    // Non-embedded: the N3701 hex text is converted only when F3701 extraction
                    // left no bytes, so stream data wins over the hex column.
                    if (m_btAttachmentData == null)
                    {
                        if (p_dictColVal.ContainsKey("N3701") == true)
                        {
                            ArrayList alStrVal = (ArrayList)p_dictColVal["N3701"];
                            if (alStrVal != null && alStrVal[0] != null)
                            {
                                string p_strData = alStrVal[0].ToString();
                                m_btAttachmentData = EdbHelper.HexStringToByteArray(p_strData);
                            }
                        }
                    }
                }
                blnRetVal = true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return blnRetVal;
        }

        /// <summary>
        /// Resolves an embedded message by id through the shared EdbMessage.m_hshMessageMap. If the
        /// id is absent, it stores the RECOVER_AS_EDB_MESSAGE_OBJ value there, runs
        /// EdbTable.FindRecord on the given table and accepts the slot only if it now holds an
        /// EdbMessage. If the id is already present, that entry is taken as the message. Every path
        /// that reaches a Remove takes the id out of the map.
        /// </summary>
        private bool GetEmbeddedAttachment(string p_strId, string p_strAttachmentTable, out EdbMessage p_objMsg)
        {
            bool blnRetVal = false;
            p_objMsg = null;
            try
            {
                if (EdbMessage.m_hshMessageMap.Contains(p_strId) == false)
                {
                    MsgParam objMsgParam = new MsgParam();
                    objMsgParam.boolIsPartial = false;
                    try
                    {
                        // The enum value only holds the slot: success requires an EdbMessage to be
                        // in this slot once FindRecord returns.
                        EdbMessage.m_hshMessageMap.Add(p_strId, enmMessageRecoveryAs.RECOVER_AS_EDB_MESSAGE_OBJ);
                        EdbEngine.m_objLogFile.Error("Find Record for Embedded Attachments");
                        // strType goes to FindRecord by reference, so FindRecord can change it; an
                        // empty type falls back to IPM.Note first.
                        if(this.strType == null || this.strType == "")
                        {
                            this.strType="IPM.Note";
                        }
                        blnRetVal = EdbTable.FindRecord(p_strAttachmentTable, p_strId, ref objMsgParam,ref this.strType);
                        blnRetVal = blnRetVal && EdbMessage.m_hshMessageMap[p_strId] is EdbMessage;
                        if (blnRetVal)
                        {
                            p_objMsg = (EdbMessage)EdbMessage.m_hshMessageMap[p_strId];
                        }
                        // Removed on both success and exception so the enum value never stays in
                        // the shared map.
                        EdbMessage.m_hshMessageMap.Remove(p_strId);
                    }
                    catch (Exception)
                    {
                        EdbMessage.m_hshMessageMap.Remove(p_strId);
                    }
                }
                else
                {
                    // If the stored value is not an EdbMessage, the cast throws and the outer
                    // catch returns false with p_objMsg still null.
                    p_objMsg = (EdbMessage)EdbMessage.m_hshMessageMap[p_strId];
                    blnRetVal = true;
                    EdbMessage.m_hshMessageMap.Remove(p_strId);
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return blnRetVal;
        }
        /// <summary>
        /// Follows the same two-phase flow as SetFields for another set of columns: S3001 name,
        /// Q674a id, S1a type and T39 date. There is no L3705 or F3701 case, so the embedded branch
        /// runs only if IsEmbedded was set beforehand, and bytes come only from the N3701 hex
        /// column. The embedded message is searched in p_objTable's own table instead of Msg.
        /// </summary>
        internal bool SetFields_2010(ref Dictionary<string, ArrayList> p_dictColVal, EdbTable p_objTable)
        {
            bool blnRetVal = false;
            StmAttachmentPointer objAttachPointer = null;
            EdbEngine.m_objLogFile.Error("In Set attachment fields");
            string p_strDateModified = "";
            try
            {
                foreach (string strKey in p_dictColVal.Keys)
                {
                    try
                    {
                        ArrayList alStrVal = (ArrayList)p_dictColVal[strKey];
                        if (alStrVal != null && alStrVal[0] != null)
                        {
                            EdbEngine.m_objLogFile.Error("Attachment Key " + strKey);
                            EdbEngine.m_objLogFile.Error("Attachment Value " + alStrVal[0]);

                            switch (strKey)
                            {
                                case "B7fff":
                                    try
                                    {
                                        string checkIsPhoto = alStrVal[0].ToString();
                                        if (checkIsPhoto == "True")
                                        {
                                            this.AttachmentContactPhoto = true;
                                        }
                                    }
                                    catch (Exception)
                                    { }
                                    break;
                                case "S3001":
                                    m_strAttachmentFileName = alStrVal[0].ToString();
                                    break;
                                case "Q674a":
                                    m_strAttachmentId = alStrVal[0].ToString();
                                    break;
                                case "S3703":
                                    m_strExtention = alStrVal[0].ToString();
                                    break;
                                case "S3712":
                                    m_strContentId = alStrVal[0].ToString();
                                    if (((m_strContentId != null) && (m_strContentId != "")))
                                    {
                                        IsHidden = true;
                                    }
                                    else
                                    {
                                        IsHidden = false;
                                    }
                                    break;
                                case "S1a":
                                    // Read before the embedded lookup runs, so
                                    // GetEmbeddedAttachment passes this type to FindRecord instead
                                    // of IPM.Note.
                                    strType = alStrVal[0].ToString();
                                    break;
                                case "T39":
                                    p_strDateModified = alStrVal[0].ToString();
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                        }
                    }
                    catch (Exception ee)
                    {
                        EdbEngine.m_objLogFile.Error(ee.Message);
                        EdbEngine.m_objLogFile.Error(ee.StackTrace.ToString());
                    }
                    //end of case
                }//end of foreach loop
                if (IsEmbedded == true)
                {
                    if (p_dictColVal.ContainsKey("N67b0") == true)
                    {
                        ArrayList alStrVal = (ArrayList)p_dictColVal["N67b0"];
                        if (alStrVal != null && alStrVal[0] != null)
                        {
                            string p_ObjID = alStrVal[0].ToString();
                            EdbMessage objMsg;
                            GetEmbeddedAttachment(p_ObjID, p_objTable.m_strTableName, out objMsg);
                            Message = objMsg;
                            // Unlike SetFields there is no name fallback: the subject is replaced
                            // by the file name even when no S3001 value was read.
                            if (Message != null)
                                Message.strSubject = m_strAttachmentFileName;
                            try
                            {
                                // Same silent date handling as in SetFields, here from the T39
                                // column.
                                Message.SentOn = DateTime.FromFileTime(long.Parse(p_strDateModified));
                                Message.ReceivedTime = DateTime.FromFileTime(long.Parse(p_strDateModified));
                            }
                            catch { }
                            // Registered under the Q674a id, with the same null-key behaviour as
                            // in SetFields.
                            if (objMsg != null)
                            {
                                m_hshEmbeddedAttachment[m_strAttachmentId] = this;
                            }
                        }
                    }
                }
                else
                {
                    // Bytes come only from N3701 here; the logged size is the length of the text,
                    // not the byte count.
                    if (m_btAttachmentData == null)
                    {
                        if (p_dictColVal.ContainsKey("N3701") == true)
                        {
                            ArrayList alStrVal = (ArrayList)p_dictColVal["N3701"];
                            if (alStrVal != null && alStrVal[0] != null)
                            {
                                string p_strData = alStrVal[0].ToString();
                                EdbEngine.m_objLogFile.Debug("attachment size : " + p_strData.Length);
                                m_btAttachmentData = EdbHelper.HexStringToByteArray(p_strData);
                            }
                        }
                    }
                }
                blnRetVal = true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            EdbEngine.m_objLogFile.Error("Attachment name " + m_strAttachmentFileName);
            return blnRetVal;
        }
        /// <summary>
        /// Finds one attachment by id. EdbTable.FindRecord runs first on the caller's table or on
        /// 1-23 / 1-24, depending on page size. The attachment is then read from m_hshAttachmentMap
        /// or m_hshEmbeddedAttachment under the same id and removed from it. If nothing turned up,
        /// table 1-A is tried. If the id is already in m_hshAttachmentMap on entry, no search runs
        /// and the call returns false. Both static maps are emptied before returning.
        /// </summary>
        internal static bool GetAttachment(string p_strAttachmentId,
            bool p_blIsPartial, string p_strAttachmentTable, out EdbAttachment p_objAttachment)
        {
            bool blnRetVal = false;
            p_objAttachment = null;
            string p_strType = null;
            try
            {
                if (m_hshAttachmentMap.Contains(p_strAttachmentId) == false)
                {
                    MsgParam objMsgParam = new MsgParam();
                    objMsgParam.boolIsPartial = p_blIsPartial;
                    try
                    {
                        // With a page size of 16384 or 32768 the caller's table name is searched.
                        // Otherwise 1-23 is preferred, and 1-24 is used only when 1-23 is not in
                        // EdbTable.m_hshTabNameMap. If neither exists, blnRetVal stays false and
                        // the 1-A fallback below runs.
                        if (EdbFileHeader.m_intPageSize == 16384 || EdbFileHeader.m_intPageSize == 32768)
                        {
                            EdbEngine.m_objLogFile.Error("Find Record for Attachments");
                            blnRetVal = EdbTable.FindRecord(p_strAttachmentTable, p_strAttachmentId, ref objMsgParam, ref p_strType);
                        }
                        else
                        {
                            if (EdbTable.m_hshTabNameMap.Contains("1-23"))
                            {
                                blnRetVal = EdbTable.FindRecord("1-23", p_strAttachmentId, ref objMsgParam, ref p_strType);
                            }
                            else if (EdbTable.m_hshTabNameMap.Contains("1-24"))
                            {
                                blnRetVal = EdbTable.FindRecord("1-24", p_strAttachmentId, ref objMsgParam, ref p_strType);
                            }
                            else
                            {
                                EdbEngine.m_objLogFile.Debug("Niether 1-23 nor 1-24 present");
                            }
                        }
                        // A true FindRecord is not enough; the attachment must also appear in one
                        // of the maps, checked plain first, then embedded.
                        if (blnRetVal == true)
                        {
                            if (m_hshAttachmentMap.Contains(p_strAttachmentId) == true)
                            {
                                p_objAttachment = (EdbAttachment)m_hshAttachmentMap[p_strAttachmentId];
                                m_hshAttachmentMap.Remove(p_strAttachmentId);
                                blnRetVal = true;
                            }
                            else if (m_hshEmbeddedAttachment.Contains(p_strAttachmentId) == true)
                            {
                                p_objAttachment = (EdbAttachment)m_hshEmbeddedAttachment[p_strAttachmentId];
                                m_hshEmbeddedAttachment.Remove(p_strAttachmentId);
                                blnRetVal = true;
                            }
                            else
                            {
                                // Neither map has it, so table 1-24 is searched whichever branch
                                // ran above. If this returns true but the map still lacks the id,
                                // the method returns true with a null attachment.
                                blnRetVal = EdbTable.FindRecord("1-24", p_strAttachmentId, ref objMsgParam, ref p_strType);
                                if (blnRetVal == true && (m_hshAttachmentMap.Contains(p_strAttachmentId) == true))
                                {
                                    p_objAttachment = (EdbAttachment)m_hshAttachmentMap[p_strAttachmentId];
                                    m_hshAttachmentMap.Remove(p_strAttachmentId);
                                    blnRetVal = true;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        // Last fallback on table 1-A, reached only while blnRetVal is false. As
                        // above, a true FindRecord without a map entry still returns true with a
                        // null attachment.
                        if (blnRetVal == false)
                        {
                            blnRetVal = EdbTable.FindRecord("1-A", p_strAttachmentId, ref objMsgParam, ref p_strType);
                            if (blnRetVal == true && (m_hshAttachmentMap.Contains(p_strAttachmentId) == true))
                            {
                                p_objAttachment = (EdbAttachment)m_hshAttachmentMap[p_strAttachmentId];
                                m_hshAttachmentMap.Remove(p_strAttachmentId);
                                blnRetVal = true;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            finally
            {
                // Emptying both static maps on every exit keeps objects added during this search
                // out of the next one, including entries this call did not use.
                try
                {
                    if (m_hshAttachmentMap.Count > 0)
                        m_hshAttachmentMap.Clear();
                    if (m_hshEmbeddedAttachment.Count > 0)
                        m_hshEmbeddedAttachment.Clear();
                }
                catch { }
            }
            return blnRetVal;
        }
        /// <summary>
        /// Splits a concatenated list into 24-character chunks and keeps the first 16 characters of
        /// each. Example: a 48-character list gives two ids, characters 0-15 and 24-39. An empty
        /// list or a length not divisible by 24 returns false with a null array; a null list throws
        /// inside the try and also returns false.
        /// </summary>
        internal static bool GetAttachmentIds(string p_strIdList, out string[] p_strAttachmentIds)
        {
            p_strAttachmentIds = null;
            int intArrLentgh = 0;
            bool blnRetVal = false;
            try
            {
                if ((p_strIdList.Length % 24 == 0) && (p_strIdList.Length != 0))
                {
                    int intStartIndex = 0;
                    p_strAttachmentIds = new string[p_strIdList.Length / 24];
                    intArrLentgh = p_strIdList.Length / 24;
                    for (int inti = 0; inti < intArrLentgh; inti++)
                    {
                        p_strAttachmentIds[inti] = p_strIdList.Substring(intStartIndex, 24);
                        p_strAttachmentIds[inti] = p_strAttachmentIds[inti].Substring(0, 16);
                        intStartIndex = intStartIndex + 24;
                    }
                    blnRetVal = true;
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return blnRetVal;
        }
        /// <summary>
        /// Writes m_btAttachmentData to temp2 under the current directory, with
        /// m_strAttachmentFileName as the file name, and returns the full path or an empty string.
        /// The temp2 folder is not created here, so a missing folder makes the FileStream throw and
        /// the result empty.
        /// </summary>
        internal string CreateAttachmentFile()
        {
            string blnRetVal = "";
            string strAttachmentFile = "";
            try
            {
                strAttachmentFile = System.Environment.CurrentDirectory + "\\temp2";
                // An empty name writes nothing and returns an empty string.
                if (m_strAttachmentFileName != "")
                {
                    // The trailing separator keeps a sibling folder such as temp2x from passing
                    // the prefix test. Example: a name of ..\a.txt resolves to the current
                    // directory itself, fails the check and returns an empty string.
                    string strBaseFolder = Path.GetFullPath(strAttachmentFile).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    strAttachmentFile = strAttachmentFile + "\\" + m_strAttachmentFileName;
                    if (!Path.GetFullPath(strAttachmentFile).StartsWith(strBaseFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        EdbEngine.m_objLogFile.Error("Attachment name does not resolve inside the temporary folder: " + m_strAttachmentFileName);
                        return blnRetVal;
                    }
                    // FileMode.Create replaces any existing file with the same name, so two
                    // attachments with one name leave only the later one.
                    FileStream fs = new FileStream(strAttachmentFile, FileMode.Create);
                    BinaryWriter w = new BinaryWriter(fs);
                    try
                    {
                        // A null m_btAttachmentData makes Write throw; the catch logs it and the
                        // file is left empty.
                        w.Write(m_btAttachmentData);
                    }
                    catch (Exception ex)
                    {
                        EdbEngine.m_objLogFile.Error(ex.Message);
                        EdbEngine.m_objLogFile.Error(ex.StackTrace);
                    }
                    finally
                    {
                        // Closing the BinaryWriter also closes the FileStream. The path is
                        // assigned in finally, so it is returned even when the write failed.
                        w.Close();
                        blnRetVal = strAttachmentFile;
                    }
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return blnRetVal;
        }
    }
}
