/*
 * Builds mailbox objects from record column dictionaries and registers those with an id and a
 * non-system name in a static table keyed by mailbox id. The constructor sets every string to
 * empty, so SetFields can test the name and id without null checks when columns are missing.
 * GetFormattedId reshapes a 16-hex-character id into a short hyphenated form.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace PrinoVex.Recovery.Edb
{
    public class EdbMailbox
    {
        /// <summary>
        /// Shared by all instances and filled by SetFields, one entry per mailbox id.
        /// </summary>
        public static Hashtable hshMailbox
        {
            get { return m_hshMailbox; }
            internal set { m_hshMailbox = value; }
        }
        private static Hashtable m_hshMailbox;
        public ArrayList alistSubFolderIds;

        public Hashtable MailBoxFolders
        {
            get { return m_hshMailBoxFolder; }
            internal set { m_hshMailBoxFolder = value; }
        }
        private Hashtable m_hshMailBoxFolder;
        public string strMailBoxId
        {
            get { return m_strMailBoxId; }
            internal set { m_strMailBoxId = value; }
        }
        private string m_strMailBoxId;
        public string strMailBoxName
        {
            get { return m_strMailBoxName; }
            internal set { m_strMailBoxName = value; }
        }
        private string m_strMailBoxName;

        public string strUserFullName
        {
            get { return m_strUserFullName; }
            internal set { m_strUserFullName = value; }
        }
        private string m_strUserFullName;

        public string strUserLastName
        {
            get { return m_strUserLastName; }
            internal set { m_strUserLastName = value; }
        }
        private string m_strUserLastName;

        public string strUserFirstName1
        {
            get { return m_strUserFirstName1; }
            internal set { m_strUserFirstName1 = value; }
        }
        private string m_strUserFirstName1;

        public string strUserFirstName2
        {
            get { return m_strUserFirstName2; }
            internal set { m_strUserFirstName2 = value; }
        }
        private string m_strUserFirstName2;

        private int m_intMessageCount;

        public int intMessageCount
        {
            get { return m_intMessageCount; }
            internal set { m_intMessageCount = value; }
        }

        static EdbMailbox()
        {
            m_hshMailbox = new Hashtable();
        }

        /// <summary>
        /// Empty strings rather than null let the Contains and StartsWith tests in SetFields run
        /// when the name column is absent.
        /// </summary>
        public EdbMailbox()
        {
            m_strMailBoxName = "";
            m_strUserFullName = "";
            m_strUserLastName = "";
            m_strUserFirstName1 = "";
            m_strUserFirstName2 = "";
            m_strMailBoxId = "";
            m_intMessageCount = 0;
            alistSubFolderIds = new ArrayList();
            m_hshMailBoxFolder = new Hashtable();
        }
        /// <summary>
        /// Copies known columns into fields, then registers the mailbox. There is no per-key catch:
        /// an empty list, a null value for a string column, or an L3602 value that Convert.ToInt32
        /// rejects stops the loop, skips registration and returns false, with earlier fields
        /// already set.
        /// </summary>
        internal bool SetFields(ref Dictionary<string, ArrayList> p_dictColVal)
        {
            bool blnRetVal = false;
            try
            {
                foreach (string strKey in p_dictColVal.Keys)
                {
                    ArrayList alStrVal = p_dictColVal[strKey];
                    if (alStrVal != null)
                    {
                        switch (strKey)
                        {
                            case "S3001":
                                m_strMailBoxName = alStrVal[0].ToString();
                                break;
                            case "S6773":
                                m_strUserFullName = alStrVal[0].ToString();
                                break;
                            case "S6775":
                                m_strUserLastName = alStrVal[0].ToString();
                                break;
                            case "S6776":
                                m_strUserFirstName1 = alStrVal[0].ToString();
                                break;
                            case "S6778":
                                m_strUserFirstName2 = alStrVal[0].ToString();
                                break;
                            case "L3602":
                                m_intMessageCount = Convert.ToInt32(alStrVal[0]);
                                break;
                            case "Q6764":
                                m_strMailBoxId = alStrVal[0].ToString();
                                break;
                        }
                    }
                }
                // Only mailboxes with an id and a name matching none of the listed system patterns
                // are registered. Hashtable.Add throws on a duplicate id, so a second record with
                // the same id is not stored and the method returns false.
                if (m_strMailBoxId != "" && !(m_strMailBoxName.Contains("Mailbox - System Attendant")
                    || m_strMailBoxName.Contains("Mailbox - SystemMailbox")
                    || m_strMailBoxName.StartsWith("SMTP")
                    || m_strMailBoxName.StartsWith("Mailbox - /o")))
                {
                    hshMailbox.Add(m_strMailBoxId, this);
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
        /// Swaps the first two character pairs, parses both parts as hex and prints them without
        /// leading zeros; the first part is lowercased and the rest stays uppercase. Example:
        /// 0201000000001A2B gives 0102, then 102, and 000000001A2B gives 1A2B, so the result is
        /// 102-1A2B. A length other than 16 throws an EdbException that the catch logs at once, so
        /// the result is an empty string, as it is for non-hex input.
        /// </summary>
        internal static string GetFormattedId(string p_strId)
        {
            string strRetVal = "";
            string strFirst = "";
            string strRest = "";
            string strSecondByte = "";
            try
            {
                if (p_strId.Length == 16)
                {
                    strFirst = p_strId.Substring(0, 2);
                    strSecondByte = p_strId.Substring(2, 2);
                    strFirst = strSecondByte + strFirst;
                    ulong ulRest = ulong.Parse(p_strId.Substring(4, p_strId.Length - 4),
                        System.Globalization.NumberStyles.AllowHexSpecifier);
                    EdbEngine.m_objLogFile.Error("stage 1");
                    strRest = ulRest.ToString("X");
                    ulong ulFirst = ulong.Parse(strFirst, System.Globalization.NumberStyles.AllowHexSpecifier);
                    EdbEngine.m_objLogFile.Error("stage 2");
                    strFirst = ulFirst.ToString("X");
                    strFirst = strFirst.ToLower();
                    strRetVal = strFirst + "-" + strRest;
                    EdbEngine.m_objLogFile.Error("Final " + strRetVal);
                }
                else
                {
                    throw new EdbException(0xE0000068u,
                        "Folder ID string length size not 16.");
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return strRetVal;
        }
    }
}
