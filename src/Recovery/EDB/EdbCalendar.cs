/*
 * Builds one calendar item from a message row, given as a dictionary from column name to an
 * ArrayList whose element 0 is the value. SetMessageTableFields_2003, _2007 and _2010 each map
 * their own column names onto the same properties, turning FILETIME numbers into local DateTime
 * values and hex text into bytes through ParseHexString. The packed recipient column goes to
 * GetAttendees, which finds records with searchSpecifiedChars and has TraverseRecord pull a name
 * and address from each. AddItemToGlobalHash appends a summary row to the folder's DataTable in
 * EdbFolder.hshFidDatatableMap, and SetPropertiesFromViewTable copies dates back from such a row.
 * Most failures are logged or dropped per column.
 */
using System;
using System.Text;
using System.Collections;
using Jaldenex.Prinovex.net;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace PrinoVex.Recovery.Edb
{
	/// <summary>
	/// Each instance starts with Importance 1 and default dates, then takes its values from one
	/// SetMessageTableFields call. Properties with internal setters can be changed only inside this
	/// assembly, while Subject, the four dates and times, and Importance can be written by any
	/// caller.
	/// </summary>
	public class EdbCalendar
    {
        /// <summary>
        /// Static, so a single Hashtable is shared by every EdbCalendar in the process, and
        /// internal, so other classes in the assembly reach it through the type name.
        /// </summary>
        internal static Hashtable m_hshCalendarMap = new Hashtable();
        #region Variables

        /// <summary>
        /// Backs the Attachments property and is also public itself. The N67b3 column replaces it
        /// with an array holding one slot per attachment id, each slot filled with whatever
        /// EdbAttachment.GetAttachment hands back through its out argument.
        /// </summary>
        public EdbAttachment[] objCalenderAttachments;

        /// <summary>
        /// Appointment id text from the N67b0 column; SetDatatableValues copies it into the Id cell
        /// of the folder row.
        /// </summary>
        string m_strAppointmentId;
        /// <summary>
        /// Folder id text from the Q6748 column. AddItemToGlobalHash uses it as the key into
        /// EdbFolder.hshFidDatatableMap and adds nothing while it is still null.
        /// </summary>
        string m_strFolderId;
        string m_strSubject;
        string m_strLocation;
        string m_strAllAttendees;
        string m_strFrom;
        /// <summary>
        /// StartDate and EndDate hold local times converted from FILETIME columns. Until a column
        /// sets them they keep default(DateTime), year 1, which SetPropertiesFromViewTable treats
        /// as missing because it is before 1970.
        /// </summary>
        DateTime m_StartDate;
        DateTime m_EndDate;
        /// <summary>
        /// Message class text from the S1a column. SetDatatableValues removes NUL characters from
        /// it in place before comparing it with the calendar class names.
        /// </summary>
        string m_strType;
        /// <summary>
        /// Body is set either from S1000 as plain text or from N1013 as hex decoded to UTF-8;
        /// RTFBody holds the string that EdbHelper.LzfuDecoderVersion2 produced from the N1009
        /// bytes.
        /// </summary>
        string m_strBody;
        string m_strRtfBody;
        /// <summary>
        /// Delivery time already formatted by DateTime.ToString in the current culture, so it is
        /// text rather than a DateTime. It stays null when no delivery-time column parses, and the
        /// folder row then leaves its Date cell empty.
        /// </summary>
        string m_strDate;
        EdbRecipient[] m_objTo;
        EdbRecipient[] m_objCC;
        EdbRecipient[] m_objBCC;
        /// <summary>
        /// Column text; the 2010 method may replace it with a UTF-16 string found inside the
        /// column's bytes.
        /// </summary>
        string m_strCategories;
        /// <summary>
        /// Set to 1 by the constructor. The L26 column stores its parsed value plus one, so a
        /// stored 0 becomes 1 and a stored 2 becomes 3.
        /// </summary>
        int m_iImportance;
        /// <summary>
        /// Ends as 1 to 4 when the recurrence-type column holds such a number, and as -1 when the
        /// column is absent, unparsable or outside that range. It keeps its earlier value, 0 for a
        /// new object, when the column is present with a null or empty list.
        /// </summary>
        int m_iRecurrType;
        /// <summary>
        /// RecurrencePattern, RecurrenceState and TimeZone keep the column value as text from
        /// ToString; nothing in this class decodes them further.
        /// </summary>
        string m_strRecurrPattern;
        string m_strRecurrState;
        string m_strTimeZone;
        /// <summary>
        /// Pattern start and end dates use the same FILETIME conversion as the other dates, but
        /// only the pattern columns of each version set them.
        /// </summary>
        DateTime m_patternStartDate;
        DateTime m_patternEndDate;
        /// <summary>
        /// StartTime and EndTime come from their own columns and stay separate from StartDate and
        /// EndDate; the folder table rows use only StartDate and EndDate.
        /// </summary>
        DateTime m_StartTime;
        DateTime m_EndTime;
        /// <summary>
        /// Null until a recipient column is parsed. GetAttendees creates it when the count word is
        /// positive and adds one Attendee per record that TraverseRecord accepts; the N67b4 cases
        /// set it back to null before each parse.
        /// </summary>
        ArrayList m_arrAttendees;

        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes the same array as the public objCalenderAttachments field, so a change
        /// through either is seen through both.
        /// </summary>
        public EdbAttachment[] Attachments
        {
            get { return objCalenderAttachments; }
            internal set { objCalenderAttachments = value; }
        }

        public string strAppointmentId
        {
            get { return m_strAppointmentId; }
            internal set { m_strAppointmentId = value; }
        }

        public string strFolderId
        {
            get { return m_strFolderId; }
            internal set { m_strFolderId = value; }
        }

        /// <summary>
        /// Public setter. Within this class both the Se1d and S70 columns write it, and whichever
        /// the dictionary enumeration reaches last decides the final value.
        /// </summary>
        public string Subject
        {
            get { return m_strSubject; }
            set { m_strSubject = value; }
        }

        public string Location
        {
            get { return m_strLocation; }
            internal set { m_strLocation = value; }
        }

        public string AllAttendees
        {
            get { return m_strAllAttendees; }
            internal set { m_strAllAttendees = value; }
        }

        public string From
        {
            get { return m_strFrom; }
            internal set { m_strFrom = value; }
        }

        public DateTime StartDate
        {
            get { return m_StartDate; }
            set { m_StartDate = value; }
        }

        public DateTime EndDate
        {
            get { return m_EndDate; }
            set { m_EndDate = value; }
        }

        public string strType
        {
            get { return m_strType; }
            internal set { m_strType = value; }
        }

        public string Body
        {
            get { return m_strBody; }
            internal set { m_strBody = value; }
        }

        public string RTFBody
        {
            get { return m_strRtfBody; }
            internal set { m_strRtfBody = value; }
        }

        public string strDate
        {
            get { return m_strDate; }
            internal set { m_strDate = value; }
        }

        public EdbRecipient[] To
        {
            get { return m_objTo; }
            internal set { m_objTo = value; }
        }

        public EdbRecipient[] CC
        {
            get { return m_objCC; }
            internal set { m_objCC = value; }
        }

        public EdbRecipient[] BCC
        {
            get { return m_objBCC; }
            internal set { m_objBCC = value; }
        }

        public string Categories
        {
            get { return m_strCategories; }
            internal set { m_strCategories = value; }
        }

        public int Importance
        {
            get { return m_iImportance; }
            set { m_iImportance = value; }
        }

        public int RecurrenceType
        {
            get { return m_iRecurrType; }
            internal set { m_iRecurrType = value; }
        }

        public string RecurrencePattern
        {
            get { return m_strRecurrPattern; }
            internal set { m_strRecurrPattern = value; }
        }

        public string RecurrenceState
        {
            get { return m_strRecurrState; }
            internal set { m_strRecurrState = value; }
        }

        public string TimeZone
        {
            get { return m_strTimeZone; }
            internal set { m_strTimeZone = value; }
        }

        public DateTime PatternStartDate
        {
            get { return m_patternStartDate; }
            internal set { m_patternStartDate = value; }
        }

        public DateTime PatternEndDate
        {
            get { return m_patternEndDate; }
            internal set { m_patternEndDate = value; }
        }

        public DateTime StartTime
        {
            get { return m_StartTime; }
            set { m_StartTime = value; }
        }

        public DateTime EndTime
        {
            get { return m_EndTime; }
            set { m_EndTime = value; }
        }

        /// <summary>
        /// Read-only property, but it returns the list object itself, so a caller that adds or
        /// removes items changes this calendar's attendees. It is null until a recipient column has
        /// been parsed.
        /// </summary>
        public ArrayList Attendees
        {
            get { return m_arrAttendees; }
        }

        #endregion

        /// <summary>
        /// Importance starts at 1 so an item without an L26 column still has that value; every
        /// other field keeps its default: null strings and arrays, year-1 dates and RecurrenceType
        /// 0.
        /// </summary>
        internal EdbCalendar()
        {
            this.Importance = 1;
        }

        #region Methods

        /// <summary>
        /// Encodes as UTF-16 little-endian and checks the bytes of the first one or two
        /// characters. It returns true when those characters are below U+0100, or when one of
        /// their bytes is not printable ASCII, as in Cyrillic or most CJK text, which therefore
        /// cannot be ASCII text read as UTF-16. For example, "Ab" gives 41 00 62 00, so the result
        /// is true. An empty string encodes to no bytes and returns false.
        /// </summary>
        bool IsUnicodeEncodingAlternate(string p_strText)
        {
            // Never set to true, so the catch path and any text that falls through all the checks
            // return false.
            bool IsTrue = false;
            // UnicodeEncoding built with its default constructor is little-endian and its GetBytes
            // writes no byte order mark, so coded[0] and coded[1] are the low and high bytes of
            // the first character.
            System.Text.UnicodeEncoding encUni = new System.Text.UnicodeEncoding();
            try
            {
                // encodes string into an array of bytes
                byte[] coded = encUni.GetBytes(p_strText);

                // checks whether the high bytes of the first characters are zero
                if (coded.Length >= 4 && (coded[1] == 0x00 && coded[3] == 0x00))
                    return true;
                else if (coded.Length < 4 && coded.Length >= 1 && coded[1] == 0x00)
                    return true;
                for (int i = 0; i < coded.Length && i < 4; i++)
                    if (coded[i] < 0x20 || coded[i] > 0x7E)
                        return true;
            }
            catch (Exception _err)
            {
                // GetBytes throws for a null argument; the exception is logged here and the method
                // then returns false.
                EdbEngine.m_objLogFile.Error(_err.Message);
                EdbEngine.m_objLogFile.Error(_err.StackTrace);
            }
            return IsTrue;
        }

        string ConvertAssciStringFromUnicode(string strUnicode)
        {
            // Returned unchanged when encoding fails, so a null input yields an empty string after
            // the error is logged.
            string strAscii = "";

            System.Text.UnicodeEncoding encUni = new System.Text.UnicodeEncoding();
            System.Text.ASCIIEncoding encAscii = new System.Text.ASCIIEncoding();

            byte[] arrToConvert;
            try
            {
                //Convert to byte array
                arrToConvert = encUni.GetBytes(strUnicode);

                //Convert from array to string
                strAscii = encAscii.GetString(arrToConvert);
            }
            catch (Exception _err)
            {
                EdbEngine.m_objLogFile.Error(_err.Message);
                EdbEngine.m_objLogFile.Error(_err.StackTrace);
            }
            return strAscii;
        }

        /// <summary>
        /// Turns hex text, with or without a 0x or 0X prefix, into bytes two digits at a time. For
        /// "0x1A2B3" the prefix is cut, leaving five digits, and the result is the two bytes 0x1A
        /// and 0x2B; the final digit is ignored. A pair that is not hex makes byte.Parse throw
        /// FormatException, which this method does not catch, and null text throws at StartsWith.
        /// </summary>
        internal static void ParseHexString(string text, out byte[] byteArray)
        {
            byteArray = null;

            if (text.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
                text = text.Substring(2);

            // Integer division drops an odd trailing digit, and text with no digits gives an empty
            // array rather than null.
            int bytesCount = text.Length / 2;
            byteArray = new byte[bytesCount];

            for (int i = 0; i < bytesCount; ++i)
            {
                byteArray[i] = byte.Parse(text.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }
        }

        /// <summary>
        /// True exactly when every character is below U+0080, because UTF-8 spends one byte on
        /// those and at least two on any other code unit, a lone surrogate included. An empty
        /// string gives 0 == 0 and so also returns true.
        /// </summary>
        private static bool IsASCII(string value)
        {
            return Encoding.UTF8.GetByteCount(value) == value.Length;
        }

        #endregion

        #region Extended calendar properties

        /// <summary>
        /// Scans a stream for the characters in i16charsTosearch in order and records in lPosfound
        /// where each matched. Entry i of bIsUnicodeChar picks a 16-bit little-endian word or a
        /// single byte, bsearchDir picks forward (true) or backward, and bResetPos picks a restart
        /// from the start or end. Each later character is sought from where the earlier one
        /// matched, so they must appear in order but need not be adjacent. Returns true only when
        /// the last one matches; the struct is passed by ref so the caller sees lPosfound.
        /// </summary>
        internal static bool searchSpecifiedChars(ref Stream p_memStrm, ref BinaryReader p_binRead, ref SearchCriteria p_searchParam)
        {
            bool IsTrue = false;
            if ((p_memStrm == null) && (p_binRead == null) && (p_searchParam.bResetPos == null) && (p_searchParam.i16charsTosearch == null) && (p_searchParam.bsearchDir == null) && (p_searchParam.bIsUnicodeChar == null) && ((p_searchParam.i16charsTosearch.Length != p_searchParam.bsearchDir.Length) && (p_searchParam.bsearchDir.Length != p_searchParam.bIsUnicodeChar.Length) && (p_searchParam.bIsUnicodeChar.Length != p_searchParam.bResetPos.Length)))
                return IsTrue;
            // Index of the character being sought. It advances only on a match, so a miss makes
            // the loop read again for the same character at the next offset.
            long lsearchCntLength = 0;
            long lsearchcount = 0;
            bool found;
            short buffer;
            found = false;
            // A fresh array on each call: an entry becomes the match offset, becomes -1 after a
            // miss, and stays 0 when the scan ended before anything was read for it.
            p_searchParam.lPosfound = new long[p_searchParam.i16charsTosearch.Length];
            // The scan always begins at offset 0 whatever the caller's position was, and it leaves
            // the stream wherever it stopped, so callers that keep reading afterwards must seek
            // first, as TraverseRecord and GetAttendees do.
            p_memStrm.Position = lsearchCntLength;
            for (; lsearchCntLength < p_searchParam.i16charsTosearch.Length; )
            {
                // A forward restart moves back to offset 0 on every pass through the loop while
                // this character is unmatched; all callers in this class pass bResetPos arrays of
                // false.
                if (p_searchParam.bResetPos[lsearchCntLength] && p_searchParam.bsearchDir[lsearchCntLength])
                {
                    p_memStrm.Position = 0;
                }
                else if (p_searchParam.bResetPos[lsearchCntLength] && !p_searchParam.bsearchDir[lsearchCntLength] && !found)
                {
                    // A backward restart begins at the last whole word. The found flag keeps later
                    // misses from seeking to the end again until a match clears it.
                    p_memStrm.Seek(-2, SeekOrigin.End);
                    found = true;
                }
                if (p_searchParam.bIsUnicodeChar[lsearchCntLength])
                {
                    // A word read needs two bytes left; otherwise the search ends and returns
                    // false.
                    if (!((p_memStrm.Position + 2) > p_memStrm.Length))
                    {
                        buffer = (short)p_binRead.ReadUInt16();
                        lsearchcount += 2;
                    }
                    else
                    {
                        IsTrue = false;
                        break;
                    }
                }
                else
                {
                    // A byte read needs Position + 1 to be below Length, so the stream's last byte
                    // is never examined: in the bytes 61 40, the '@' at offset 1 is not found.
                    if (!((p_memStrm.Position + 1) >= p_memStrm.Length))
                    {
                        buffer = (p_binRead.ReadByte());
                        lsearchcount += 1;
                    }
                    else
                    {
                        IsTrue = false;
                        break;
                    }
                }
                // A byte read is widened to short, so a byte search can only match values from 0
                // to 255.
                if (buffer == p_searchParam.i16charsTosearch[lsearchCntLength])
                {
                    // The stream has already moved past the unit just read, so stepping back by
                    // its width gives the offset where that unit starts.
                    if (p_searchParam.bIsUnicodeChar[lsearchCntLength])
                        p_searchParam.lPosfound[lsearchCntLength] = p_memStrm.Position - 2;
                    else
                        p_searchParam.lPosfound[lsearchCntLength] = p_memStrm.Position - 1;
                    // Clearing found lets the next character that uses a backward restart seek to
                    // the end again.
                    found = false;
                    if (lsearchCntLength + 1 == p_searchParam.i16charsTosearch.Length)
                    {
                        IsTrue = true;
                        break;
                    }
                    else
                        lsearchCntLength = lsearchCntLength + 1;
                }
                else
                    p_searchParam.lPosfound[lsearchCntLength] = -1;
                // Backward scans stop once Position is 3 or less, so the first bytes of the stream
                // are never searched backward.
                if (!p_searchParam.bsearchDir[lsearchCntLength] && p_memStrm.Position <= 3)
                {
                    break;
                }
                // Forward word reads step back one byte, so words are tried at every byte offset,
                // odd ones included. In 61 40 00 the word at offset 0 is 0x4061, a miss, and the
                // next read at offset 1 gives 0x0040, so '@' is found at offset 1. Backward word
                // reads step back three bytes, a net move of one byte toward the start; byte reads
                // get no adjustment and so always move forward.
                if ((p_searchParam.bIsUnicodeChar[lsearchCntLength]) && (p_searchParam.bsearchDir[lsearchCntLength]))
                    p_memStrm.Position--;
                else if ((p_searchParam.bIsUnicodeChar[lsearchCntLength]) && (!p_searchParam.bsearchDir[lsearchCntLength]) && ((p_memStrm.Position - 3) > 0))
                    p_memStrm.Position -= 3;
            }
            return IsTrue;
        }

        /// <summary>
        /// Takes a display name and an address out of one attendee record body, choosing the layout
        /// from the flag byte GetAttendees read before it. Flags 209, 177 and 145 start with a
        /// name; flags 24, 187, 219, 16 and 155 start with the address; any other flag returns
        /// false with both outputs empty. Exceptions are swallowed: in the name-first layout
        /// success is fixed once the name is read, so a later failure in the address search still
        /// returns true, while an earlier failure returns false.
        /// </summary>
        static bool TraverseRecord(ref byte[] p_btRec, ref byte p_intFlag, out string p_strName, out string p_strEmail)
        {
            bool IsTrue = false;
            p_strName = "";
            p_strEmail = "";
            Stream strmRtns;
            BinaryReader brdrRtns;
            try
            {
                // Every offset read below is relative to the start of this record body, not of the
                // whole recipient column.
                strmRtns = new MemoryStream(p_btRec);
                brdrRtns = new BinaryReader(strmRtns);
                #region Search small icons
                // Name-first layout. These three values match the flags 0xd1, 0xb1 and 0x91 that
                // GetAttendees tests.
                if ((p_intFlag == 209) || (p_intFlag == 177)
                    || (p_intFlag == 145))
                {
                    // get record name
                    StringBuilder delegateName = new StringBuilder();
                    // Reads single bytes as code points U+0000 to U+00FF up to a zero byte. The
                    // loop checks the position before appending, so an unterminated name loses its
                    // last byte: 41 42 with no zero byte gives "A".
                    byte chTemp8 = brdrRtns.ReadByte();

                    while (chTemp8 != 0x00 && strmRtns.Position < strmRtns.Length)
                    {
                        delegateName.Append(char.ConvertFromUtf32(chTemp8));
                        chTemp8 = brdrRtns.ReadByte();
                    }
                    p_strName = delegateName.ToString();

                    // read next word
                    delegateName.Length = 0;
                    // Next comes a UTF-16 copy of the name, ending in a zero word. It replaces the
                    // byte-wise name only if it is not empty and all its characters are ASCII.
                    short chTemp16 = brdrRtns.ReadInt16();

                    // As with the byte-wise name, the bound is checked before appending, so a
                    // string that reaches the end without a zero word loses its final unit; a lone
                    // trailing byte makes ReadInt16 throw, which ends the method with false.
                    while (chTemp16 != 0x00 && !((strmRtns.Position + 2) > strmRtns.Length))
                    {
                        delegateName.Append((char)chTemp16);
                        chTemp16 = brdrRtns.ReadInt16();
                    }
                    string strUnicodeName = delegateName.ToString();
                    if (strUnicodeName != "" && IsASCII(strUnicodeName))
                    {
                        p_strName = strUnicodeName;
                    }
                    // Success is fixed here, before the address search, so an attendee that has a
                    // name but no address is still accepted by GetAttendees.
                    IsTrue = true;

                    // try to extract the email ID from the main property stream
                    try
                    {

                        // Saved so the fallback below can measure its offsets from the point just
                        // after the UTF-16 name.
                        long mainStreamPosition = brdrRtns.BaseStream.Position;
                        chTemp16 = brdrRtns.ReadInt16();
                        // When the next word is not 0x000c, one more zero-terminated UTF-16 string
                        // is skipped and the word after it is tested instead.
                        if (chTemp16 != 0x000c)
                        {
                            while (chTemp16 != 0x00 && !((strmRtns.Position + 2) > strmRtns.Length))
                            {
                                chTemp16 = brdrRtns.ReadInt16();
                            }
                            chTemp16 = brdrRtns.ReadInt16();
                        }
                        // Only a 0x000c word with at least two bytes still after it leads to the
                        // address read.
                        if (chTemp16 == 0x000c && !((strmRtns.Position + 2) > strmRtns.Length))
                        {
                            // Nine bytes after the 0x000c word are skipped before the address
                            // string is read as UTF-16.
                            brdrRtns.BaseStream.Seek(9, SeekOrigin.Current);

                            // get record email id
                            delegateName.Length = 0;
                            chTemp16 = brdrRtns.ReadInt16();

                            while (chTemp16 != 0x00 && !((strmRtns.Position + 2) > strmRtns.Length))
                            {
                                delegateName.Append((char)chTemp16);
                                chTemp16 = brdrRtns.ReadInt16();
                            }
                            p_strEmail = delegateName.ToString();
                            // If the first string has no '@', the string immediately after it is
                            // tried; only this one retry is made.
                            if (!p_strEmail.Contains("@"))
                            {
                                delegateName.Length = 0;
                                chTemp16 = brdrRtns.ReadInt16();

                                while (chTemp16 != 0x00 && !((strmRtns.Position + 2) > strmRtns.Length))
                                {
                                    delegateName.Append((char)chTemp16);
                                    chTemp16 = brdrRtns.ReadInt16();
                                }
                                p_strEmail = delegateName.ToString();
                            }

                            // Lower-casing uses the current culture. An address still without '@'
                            // is cleared so that the fallback below gets its turn.
                            p_strEmail = p_strEmail.ToLower();

                            if (!p_strEmail.Contains("@"))
                                p_strEmail = "";
                        }
                        // Fallback when no address was found and at least two bytes remain:
                        // restart seven bytes past the saved point, read a length word, skip that
                        // many bytes and read one UTF-16 string. Example: saved at 20, the length
                        // word sits at 27 and 28, say 10, the position is then 29, the bound 29 +
                        // 10 - 2 = 37 must not exceed the record length, and the string starts at
                        // 39.
                        if (p_strEmail == "" && !((strmRtns.Position + 2) > strmRtns.Length))
                        {
                            brdrRtns.BaseStream.Position = (long)mainStreamPosition;

                            brdrRtns.BaseStream.Position = (long)brdrRtns.BaseStream.Position + 7;
                            int word = brdrRtns.ReadInt16();

                            if (!((strmRtns.Position + word - 2) > strmRtns.Length))
                            {
                                brdrRtns.BaseStream.Position = (long)brdrRtns.BaseStream.Position + word; // For skipping Delivery time

                                chTemp16 = brdrRtns.ReadInt16();

                                delegateName.Length = 0;
                                while (chTemp16 != 0x00 && !((strmRtns.Position + 2) > strmRtns.Length))
                                {
                                    delegateName.Append((char)chTemp16);
                                    chTemp16 = brdrRtns.ReadInt16();
                                }
                                p_strEmail = delegateName.ToString();

                                // The same '@' rule applies, so this path leaves the address empty
                                // rather than keeping text without one; a string found here is not
                                // lower-cased.
                                if (!p_strEmail.Contains("@"))
                                    p_strEmail = "";
                            }
                        }
                    }
                    catch (Exception) { }
                }
                #endregion
                #region Search Large icons
                else if (p_intFlag == 24 || p_intFlag == 187 || p_intFlag == 219 || p_intFlag == 16 || p_intFlag == 155)
                {
                    // get record email id
                    StringBuilder delegateName = new StringBuilder();
                    // Saved because both searches below move the stream, and the byte-wise reread
                    // has to return to this point, the start of the record.
                    long strRecordEmailIDPos = brdrRtns.BaseStream.Position;
                    // Address-first layout: the address is a zero-terminated UTF-16 string, read
                    // with the same last-unit rule as the name above.
                    short chTemp16 = brdrRtns.ReadInt16();

                    while (chTemp16 != 0x00 && !((strmRtns.Position + 2) > strmRtns.Length))
                    {
                        delegateName.Append((char)chTemp16);
                        chTemp16 = brdrRtns.ReadInt16();
                    }
                    p_strEmail = delegateName.ToString();
                    p_strEmail = p_strEmail.ToLower();

                    // searching for @ infornt of email id
                    #region searching @ in ahead of Record
                    SearchCriteria objAheadOfRecord = new SearchCriteria();

                    // 0x0040 is '@'. Sought as a word it matches only the bytes 40 00; sought as a
                    // byte it matches any 40.
                    short[] charSearch = new short[1] { 0x0040 };

                    objAheadOfRecord.i16charsTosearch = charSearch;

                    objAheadOfRecord.bIsUnicodeChar = new bool[] { true };
                    objAheadOfRecord.bsearchDir = new bool[] { true };
                    objAheadOfRecord.bResetPos = new bool[1];
                    objAheadOfRecord.lPosfound = null;

                    // Like every call to searchSpecifiedChars, this scan starts at offset 0 of the
                    // record whatever the current position, and only lPosfound is used afterwards.
                    searchSpecifiedChars(ref strmRtns, ref brdrRtns, ref objAheadOfRecord);
                    #endregion

                    // searching for @ behind of email id
                    #region searching @ in behind of Stop Record
                    SearchCriteria objBehindOfRecord = new SearchCriteria();

                    charSearch = new short[1] { 0x0040 };

                    objBehindOfRecord.i16charsTosearch = charSearch;

                    // The second search differs only in reading single bytes, so it also finds an
                    // '@' not followed by a zero byte, but never one in the record's last byte.
                    objBehindOfRecord.bIsUnicodeChar = new bool[] { false };
                    objBehindOfRecord.bsearchDir = new bool[] { true };
                    objBehindOfRecord.bResetPos = new bool[1];
                    objBehindOfRecord.lPosfound = null;

                    searchSpecifiedChars(ref strmRtns, ref brdrRtns, ref objBehindOfRecord);
                    #endregion

                    // Emails set is not properly recieved. Reread the datastream
                    if ((!p_strEmail.Contains("@")) && (objAheadOfRecord.lPosfound[0] != -1) && (objBehindOfRecord.lPosfound[0] != -1))
                    {
                        // Reread only when the UTF-16 read gave no '@' but both searches found
                        // one: the address is then read as single bytes from the record start,
                        // with the same last-byte rule as the name reader. For the record 61 40 00
                        // the UTF-16 read yields nothing, both searches find '@' at offset 1, and
                        // the byte reread gives "a@".
                        brdrRtns.BaseStream.Position = (long)strRecordEmailIDPos;
                        delegateName.Length = 0;

                        byte t = brdrRtns.ReadByte();
                        while (t != 0x00 && strmRtns.Position < strmRtns.Length)
                        {
                            delegateName.Append(char.ConvertFromUtf32(t));
                            t = brdrRtns.ReadByte();
                        }
                        p_strEmail = delegateName.ToString();
                        p_strEmail = p_strEmail.ToLower();
                    }
                    // This layout reports success whatever the address turned out to be, and it
                    // never sets a name.
                    IsTrue = true;
                }
                #endregion
            }
            catch (Exception) { }
            return IsTrue;
        }

        /// <summary>
        /// Decodes the packed recipient bytes into m_arrAttendees. The first word is the attendee
        /// count; the records begin one byte before the first 16-bit 1252 found anywhere in the
        /// data or, when none is found, at an offset computed from the word at offset 4. Each
        /// record is a type byte, two skipped bytes, a length word counting every byte after it, a
        /// flag byte and a body handed to TraverseRecord. Returns true when at least one attendee
        /// was added; an exception ends the walk silently and keeps those already added.
        /// </summary>
        bool GetAttendees(ref byte[] p_btData)
        {
            bool IsTrue = false;

            Attendee[] tmpattendees = null;

            Stream strmRtns;
            BinaryReader brdrRtns;
            try
            {
                strmRtns = new MemoryStream(p_btData);
                brdrRtns = new BinaryReader(strmRtns);

                // attendee count, then skip a word
                short iTinyAttendees = brdrRtns.ReadInt16();
                short iWordsPos0_1 = brdrRtns.ReadInt16();

                // search for code page 1252, which precedes the attendee details
                SearchCriteria objgetpos = new SearchCriteria();

                // 1252 is the word E4 04 in little-endian order. The search tries it at every byte
                // offset from 0, so the count word and the word after it are scanned as well.
                short[] charSearch = new short[1] { 1252 };

                objgetpos.i16charsTosearch = charSearch;

                objgetpos.bIsUnicodeChar = new bool[] { true };
                objgetpos.bsearchDir = new bool[] { true };
                objgetpos.bResetPos = new bool[1];
                objgetpos.lPosfound = null;

                searchSpecifiedChars(ref strmRtns, ref brdrRtns, ref objgetpos);

                int iPos = 0;
                if (objgetpos.lPosfound != null && objgetpos.lPosfound[0] != -1)
                {
                    // back track 1 byte
                    iPos = (int)objgetpos.lPosfound[0] - 1;

                    // The type byte sits just before the code page word, so the walk starts there.
                    // A match at offset 10 seeks to 9: the type byte is at 9, the code page at 10
                    // and 11 is skipped, the length word is at 12 and 13, and the flag is at 14.
                    brdrRtns.BaseStream.Seek(iPos, SeekOrigin.Begin);
                }
                else if (objgetpos.lPosfound != null && objgetpos.lPosfound[0] == -1)
                {
                    // Strange scenario: Could not get the code page.
                    // read the word at offset 4. Each record is of 4 byte. 
                    strmRtns.Position = 4;
                    // get '#'th record
                    iPos = (brdrRtns.ReadInt16()) * 4;
                    // The word is multiplied by 4 and skipped from the position after it: a word
                    // of 3 at offset 4 leaves the position at 6 and skips 12 bytes, so the walk
                    // starts at 18.
                    brdrRtns.BaseStream.Seek((int)iPos, SeekOrigin.Current);
                }

                #region Traverse attendees
                // The list is replaced only when the count is positive. A zero or negative count
                // adds nothing and leaves m_arrAttendees as it was, which is null when called from
                // the N67b4 cases.
                if (iTinyAttendees > 0)
                {
                    m_arrAttendees = new ArrayList();
                    // Slots for records that TraverseRecord rejects stay null; only accepted ones
                    // reach m_arrAttendees, so its Count can end below the count word.
                    tmpattendees = new Attendee[iTinyAttendees];
                }
                // Every branch below consumes exactly the number of bytes the length word gives
                // after that word, so each record leaves the stream on the next record's type
                // byte; an unknown flag stops the walk.
                for (int iMessageLoop = 0; iMessageLoop < iTinyAttendees; iMessageLoop++)
                {
                    // type of recipient
                    byte recipientsType = brdrRtns.ReadByte();

                    // skip next 2 bytes
                    brdrRtns.BaseStream.Seek(2, SeekOrigin.Current);

                    short iTinyAttendeesLen = brdrRtns.ReadInt16();
                    byte ch = brdrRtns.ReadByte();
                    byte[] attendeesBytes = null;

                    // Unicode Support - search for 3rd byte of type as 209/177
                    if (ch == 0xd1 || ch == 0xb1)
                    {
                        brdrRtns.BaseStream.Seek(3, SeekOrigin.Current);
                        // Flags 0xd1 and 0xb1: the flag and three skipped bytes take 4 of the
                        // length, so a length of 30 leaves a body of 26 bytes.
                        attendeesBytes = brdrRtns.ReadBytes((int)iTinyAttendeesLen - 3 - 1);
                    }
                    else if (ch == 0xbb || ch == 0xdb || ch == 0x10 || ch == 0x9b)
                    {
                        brdrRtns.BaseStream.Seek(1, SeekOrigin.Current);
                        // Flags 0xbb, 0xdb, 0x10 and 0x9b: the flag and one skipped byte take 2 of
                        // the length, and the rest is the body.
                        attendeesBytes = brdrRtns.ReadBytes((int)iTinyAttendeesLen - 1 - 1);
                    }
                    else if (ch == 0x18)
                    {
                        // Flag 0x18: a zero-terminated byte run follows the flag and is skipped
                        // rather than passed on; iLenAtt counts it including its zero byte.
                        byte ch1 = brdrRtns.ReadByte();
                        int iLenAtt = 1;
                        while (ch1 != 0x00)
                        {
                            ch1 = brdrRtns.ReadByte();
                            iLenAtt++;
                        }
                        // With a length of 40 and the run 41 42 00, iLenAtt is 3 and the body is
                        // 40 - 3 - 1 = 36 bytes, so the flag, the run and the body together take
                        // the full 40.
                        attendeesBytes = brdrRtns.ReadBytes((int)iTinyAttendeesLen - (iLenAtt) - 1);
                    }
                    else if (ch == 0x91)
                    {
                        strmRtns.Position += 2;
                        // Flag 0x91: the flag and two skipped bytes take 3 of the length, and the
                        // rest is the body.
                        attendeesBytes = brdrRtns.ReadBytes((int)iTinyAttendeesLen - 3);
                    }
                    else
                        break;

                    // traverse contacts
                    string strName = "";
                    string strEmail = "";
                    // The flag is passed on so TraverseRecord picks the matching layout: 0xd1,
                    // 0xb1 and 0x91 are its name-first values 209, 177 and 145, and the others its
                    // address-first values.
                    if (TraverseRecord(ref attendeesBytes, ref ch, out strName, out strEmail))
                    {
                        tmpattendees[iMessageLoop] = new Attendee();
                        tmpattendees[iMessageLoop].Name = strName;
                        tmpattendees[iMessageLoop].EmailID = strEmail;
                        // The record's type byte is stored unchanged as the attendee type; the
                        // same Attendee object sits both in the local array and in m_arrAttendees.
                        tmpattendees[iMessageLoop].AttendeeType = recipientsType;
                        m_arrAttendees.Add(tmpattendees[iMessageLoop]);
                        IsTrue = true;
                    }
                }
                #endregion
            }
            catch (Exception)
            {
            }

            return IsTrue;
        }

        #endregion

        #region Methods Extended - to handle the calendar message of version 2003

        /// <summary>
        /// Fills this object from the column names used for 2003-era tables: each key of
        /// p_dictColVal is matched against known names and element 0 of its list is copied or
        /// converted into a property; unknown keys are ignored. The dictionary must not be null,
        /// because the recurrence lookup runs before any try block. When two columns feed the same
        /// property, the one enumerated later wins. p_strTableName is only passed on to the
        /// attachment lookup.
        /// </summary>
        internal bool SetMessageTableFields_2003(ref Dictionary<string, ArrayList> p_dictColVal, ref string p_strTableName)
        {
            bool IsTrue = false;

            ArrayList arrRecurrType = null;

            // Set the recurrence type for the current calendar
            if (p_dictColVal.TryGetValue("L81eb", out arrRecurrType) || p_dictColVal.TryGetValue("L81e8", out arrRecurrType))
            {
                // Reached when either key exists; if the first one exists its list is used even
                // when null or empty, and in that case RecurrenceType is left unchanged.
                if (arrRecurrType != null && arrRecurrType.Count > 0)
                {
                    try
                    {
                        // A column value of 2 is kept as 2; text that does not parse and numbers
                        // outside 1 to 4 both give -1.
                        int recurrtype = int.Parse(arrRecurrType[0].ToString());
                        if (recurrtype >= 1 && recurrtype <= 4)
                            this.RecurrenceType = recurrtype;
                        else
                            this.RecurrenceType = -1;
                    }
                    catch (Exception exp)
                    {
                        this.RecurrenceType = -1;
                    }
                }
            }
            else
                this.RecurrenceType = -1;

            try
            {

                // Keys are only read during the loop, never added or removed, which the
                // dictionary's enumerator requires.
                foreach (string strColName in p_dictColVal.Keys)
                {
                    ArrayList arrColVal = p_dictColVal[strColName];
                    try
                    {
                        // An empty list makes arrColVal[0] throw ArgumentOutOfRangeException; the
                        // catch at the end of the loop body logs it and moves on to the next
                        // column.
                        if ((arrColVal != null) && (arrColVal[0] != null))
                        {
                            switch (strColName)
                            {
                                case "L26":
                                    {
                                        try
                                        {
                                            // A non-numeric value throws before the assignment, so
                                            // Importance keeps its earlier value; otherwise the
                                            // stored number plus one is kept, 0 giving 1.
                                            Importance = int.Parse(arrColVal[0].ToString());
                                            Importance += 1;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                case "MS80db":
                                    {
                                        try
                                        {
                                            // The categories column is copied as text; only the
                                            // 2010 method looks at its bytes.
                                            Categories = arrColVal[0].ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #region N1009: RTF BODY

                                case "N1009":
                                    {
                                        string strTemp;
                                        string strRtfBody = null;
                                        byte[] byteArr = null;
                                        strTemp = arrColVal[0].ToString();

                                        // Cleared first so a failed parse or decode leaves null
                                        // rather than an older body. This case has no try of its
                                        // own, so such a failure reaches the per-column catch and
                                        // is logged as an error.
                                        this.RTFBody = null;
                                        ParseHexString(strTemp, out byteArr);

                                        // decompress the RTF body
                                        EdbHelper.LzfuDecoderVersion2(byteArr, out strRtfBody);
                                        this.RTFBody = strRtfBody;
                                        break;
                                    }
                                #endregion

                                #region N1013: Message body

                                case "N1013":
                                    {
                                        try
                                        {
                                            // The column holds hex text;
                                            // EdbHelper.HexStringToByteArray turns it into bytes,
                                            // which are decoded as UTF-8 with invalid sequences
                                            // becoming U+FFFD. S1000 writes Body too, and the
                                            // later key wins.
                                            string strTemp = arrColVal[0].ToString();
                                            byte[] byteArr = EdbHelper.HexStringToByteArray(strTemp);
                                            UTF8Encoding utf8 = new UTF8Encoding();
                                            this.Body = utf8.GetString(byteArr);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region N67b0: Appointment id

                                case "N67b0":
                                    {
                                        // Copied as text; SetDatatableValues puts it into the Id
                                        // cell of the folder row.
                                        strAppointmentId = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region N67b3: Attachment id

                                case "N67b3":
                                    {
                                        try
                                        {
                                            ArrayList arrCols = null;
                                            // Reads the same list again by key, so this is the
                                            // list already in arrColVal. Any exception here,
                                            // including one from the attachment helpers, ends the
                                            // case without logging.
                                            arrCols = p_dictColVal["N67b3"];	//Attachment id
                                            if (arrCols[0] != null)
                                            {
                                                string strAttachID = arrCols[0].ToString();

                                                string[] _strAttIDs;

                                                // Only when GetAttachmentIds returns true with a
                                                // non-null id array is the old attachment array
                                                // replaced.
                                                if (EdbAttachment.GetAttachmentIds(strAttachID, out _strAttIDs))
                                                {
                                                    if (_strAttIDs != null)
                                                    {
                                                        objCalenderAttachments = new EdbAttachment[_strAttIDs.Length];
                                                        for (int iAttachCount = 0; iAttachCount < _strAttIDs.Length; iAttachCount++)
                                                        {
                                                            EdbAttachment edbAttach;
                                                            // Each id is looked up with false and this table's
                                                            // name, and whatever comes back through the out
                                                            // argument is stored without a check.
                                                            EdbAttachment.GetAttachment(_strAttIDs[iAttachCount], false, p_strTableName, out edbAttach);
                                                            objCalenderAttachments[iAttachCount] = edbAttach;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                        catch (Exception)
                                        {
                                            break;
                                        }
                                    }

                                #endregion

                                #region N67b4: All recipients

                                case "N67b4":
                                    {

                                        try
                                        {
                                            string strAttendees = arrColVal[0].ToString();
                                            // Reset before parsing, so a failed parse leaves null
                                            // instead of a list from an earlier column.
                                            this.m_arrAttendees = null;

                                            // A value starting with four zero hex digits is not
                                            // parsed at all, so the attendees stay null for it.
                                            if (!strAttendees.StartsWith("0000"))
                                            {
                                                byte[] btUnicodeString;
                                                // get byte string
                                                ParseHexString(strAttendees, out btUnicodeString);

                                                // Hex text with no digit pairs gives an empty array,
                                                // which is skipped.
                                                if (btUnicodeString != null && btUnicodeString.Length > 0)
                                                    GetAttendees(ref btUnicodeString);
                                            }
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }

                                #endregion

                                #region N8136: Message Recurrence State (recurrrence states are determined by the columns L81eb/L81e8)

                                // N8136, N818d and N818b all write RecurrenceState with the raw
                                // text; whichever the enumeration reaches last wins, and a null
                                // ToString result leaves the earlier value.
                                case "N8136":
                                    {
                                        try
                                        {
                                            string strTemp = arrColVal[0].ToString();

                                            if (strTemp != null)
                                                this.RecurrenceState = strTemp;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region N818d: Message Recurrence State (recurrrence states are determined by the columns L81eb/L81e8)
                                // Same handling as N8136; this key may overwrite or be overwritten
                                // by the other two.
                                case "N818d":
                                    {
                                        try
                                        {
                                            string strTemp = arrColVal[0].ToString();

                                            if (strTemp != null)
                                                this.RecurrenceState = strTemp;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region  N818b: Message Recurrence State (recurrrence states are determined by the columns L81eb/L81e8)
                                // Same handling as N8136 and N818d.
                                case "N818b":
                                    {
                                        try
                                        {
                                            string strTemp = arrColVal[0].ToString();

                                            if (strTemp != null)
                                                this.RecurrenceState = strTemp;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region Q6748: Folder Id

                                case "Q6748":
                                    {
                                        // Folder id text; until one of these columns sets it,
                                        // AddItemToGlobalHash adds nothing for this item.
                                        strFolderId = arrColVal[0].ToString();
                                        break;
                                    }

                                #endregion

                                #region S1a: Message Class

                                case "S1a":
                                    {
                                        // Message class text. SetDatatableValues adds a folder row
                                        // only when, with NUL characters removed and trimmed, it
                                        // equals IPM.Calendar or IPM.Appointment.
                                        strType = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region S1000: Message Body

                                case "S1000":
                                    {
                                        // Plain text body. N1013 writes Body too, so whichever of
                                        // the two keys comes later wins.
                                        Body = arrColVal[0].ToString();
                                        break;
                                    }

                                #endregion

                                #region  Se1d: Subject

                                case "Se1d":
                                    {
                                        // Se1d and S70 both set Subject; S70 may also unpack its
                                        // text, and the later key in enumeration order wins.
                                        Subject = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region S70: Show in CAL Subject
                                case "S70":
                                    {
                                        // Kept as read when its first characters are below U+0100
                                        // or are real UTF-16 text such as Cyrillic. Otherwise it is
                                        // replaced by the byte-wise ASCII reinterpretation.
                                        Subject = arrColVal[0].ToString();

                                        // if encoding is ascii convert ascii to unicode
                                        if (!IsUnicodeEncodingAlternate(Subject))
                                            Subject = ConvertAssciStringFromUnicode(arrColVal[0].ToString());
                                        break;
                                    }
                                #endregion

                                #region S810c: Location

                                // S810c and S8208 both fill Location with the same check and
                                // unpacking as S70.
                                case "S810c":
                                    {
                                        //Get location 
                                        Location = arrColVal[0].ToString();

                                        // if encoding is ascii convert ascii to unicode
                                        if (!IsUnicodeEncodingAlternate(Location))
                                            Location = ConvertAssciStringFromUnicode(arrColVal[0].ToString());
                                        break;
                                    }

                                #endregion

                                #region S8208: Location
                                // Same handling as S810c; the later of the two keys wins.
                                case "S8208":
                                    {
                                        //Get location 
                                        Location = arrColVal[0].ToString();

                                        // if encoding is ascii convert ascii to unicode
                                        if (!IsUnicodeEncodingAlternate(Location))
                                            Location = ConvertAssciStringFromUnicode(arrColVal[0].ToString());
                                        break;
                                    }
                                #endregion

                                #region S8068: From

                                case "S8068":
                                    {
                                        // Sender text, copied as it is.
                                        From = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region S8186: Contact DispTO

                                case "S8186":
                                    {
                                        // One text value listing the attendees for display; it is
                                        // kept apart from the parsed Attendees list.
                                        AllAttendees = arrColVal[0].ToString();
                                        break;
                                    }

                                #endregion

                                #region S81e6: Recurrent Calendar Item Pattern

                                case "S81e6":
                                    {
                                        try
                                        {
                                            // The recurrence pattern column is kept as its text
                                            // form.
                                            RecurrencePattern = arrColVal[0].ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region S8201: Recurring Time Zone

                                case "S8201":
                                    {
                                        try
                                        {
                                            // The time zone column is kept as its text form.
                                            TimeZone = arrColVal[0].ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }

                                #endregion

                                #region T10c3: Start Date / PR_START_DATE
                                //T10c3:Start Date / PR_START_DATE
                                case "T10c3":
                                    {
                                        try
                                        {
                                            // Convert.ToInt64 parses the text in the current
                                            // culture. FromFileTime reads it as 100-nanosecond
                                            // ticks since 1601-01-01 UTC and returns local time,
                                            // so 116444736000000000 becomes 1970-01-01 00:00 UTC
                                            // shown in the local zone. A non-numeric or negative
                                            // value throws, and StartDate keeps its earlier value.
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            StartDate = DateTime.FromFileTime(_1601year);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                //T814e:Start Date / PR_START_DATE
                                case "T814e":
                                    {
                                        try
                                        {
                                            // A second start-date column with the same conversion;
                                            // the later of T10c3 and T814e wins.
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            StartDate = DateTime.FromFileTime(_1601year);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T10c4: End Date / PR_END_DATE
                                // T10c4:End Date / PR_END_DATE
                                case "T10c4":
                                    {
                                        try
                                        {
                                            // Same conversion as the start date; a failure keeps
                                            // the earlier EndDate.
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            EndDate = DateTime.FromFileTime(_1601year);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                // T814d:End Date / PR_END_DATE
                                case "T814d":
                                    {
                                        try
                                        {
                                            // A second end-date column; the later of T10c4 and
                                            // T814d wins.
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            EndDate = DateTime.FromFileTime(_1601year);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T6709: Date / PR_MESSAGE_DELIVERY_TIME / DeliveryTime
                                case "T6709":
                                    {
                                        try
                                        {
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            DateTime dt = DateTime.FromFileTime(_1601year);
                                            // Stored as text formatted in the current culture. T39
                                            // writes the same field, so the later key wins.
                                            strDate = dt.ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }

                                #endregion

                                #region T39: Date / PR_MESSAGE_DELIVERY_TIME / DeliveryTime
                                case "T39":
                                    {
                                        try
                                        {
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            DateTime dt = DateTime.FromFileTime(_1601year);
                                            // Same conversion and formatting as T6709.
                                            strDate = dt.ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                // Cmnt:'T8028'(PR_SENT_REPRESENTING_ADDRTYPE) not supported

                                #region T818a: Start Time

                                case "T818a":
                                    {
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // long.Parse followed by FromFileTime, as for the
                                            // dates; on failure StartTime keeps its earlier value.
                                            StartTime = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T818f: End Time

                                case "T818f":
                                    {
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Same conversion for the end time.
                                            EndTime = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T8197: PatternStartDate

                                case "T8197":
                                    {
                                        // Pattern start date is expressed in 1601ts
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // The pattern start date uses the same FILETIME
                                            // conversion; a failure keeps the default year-1
                                            // value.
                                            PatternStartDate = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T8196: PatternEndDate

                                case "T8196":
                                    {
                                        // Pattern end date is expressed in 1601ts
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Same conversion for the pattern end date.
                                            PatternEndDate = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                // Every other column name is ignored here, the recurrence-type
                                // keys included, since they were read before the loop.
                                default:
                                    break;

                            }
                        }
                    }
                    catch (Exception _er)
                    {
                        // Catches failures of one column, such as an empty list, so the remaining
                        // columns are still processed.
                        EdbEngine.m_objLogFile.Error((object)_er.Message);
                        EdbEngine.m_objLogFile.Error((object)_er.StackTrace);
                    }
                }

                // Reached after the loop whatever happened to single columns, so true only means
                // the enumeration finished.
                IsTrue = true;
            }
            catch (Exception _err)
            {
                // Catches anything thrown outside the per-column handler; the method then returns
                // false with the properties set so far.
                EdbEngine.m_objLogFile.Error((object)_err.Message);
                EdbEngine.m_objLogFile.Error((object)_err.StackTrace);
            }

            return IsTrue;
        }
        #endregion

        #region Methods Added to support Outlook 2007

        /// <summary>
        /// Same flow as SetMessageTableFields_2003 with the 2007-era names: recurrence type from
        /// L8200 or L8208, categories from MS8003, recurrence state from N81ae, N8017 and N8172,
        /// location from S8009 and S8019, pattern S81fe, time zone S8215, times T81b4 and T81ad,
        /// pattern dates T81bd and T81bb. Start and end dates, bodies, attachments, recipients and
        /// delivery time use the same keys as 2003. The dictionary must not be null, since the
        /// recurrence lookup runs before any try.
        /// </summary>
        internal bool SetMessageTableFields_2007(ref Dictionary<string, ArrayList> p_dictColVal, ref string p_strTableName)
        {
            bool IsTrue = false;

            ArrayList arrRecurrType = null;

            // Set the recurrence type for the current calendar
            if (p_dictColVal.TryGetValue("L8200", out arrRecurrType) || p_dictColVal.TryGetValue("L8208", out arrRecurrType))
            {
                // As in the 2003 method, a present key with a null or empty list leaves
                // RecurrenceType unchanged.
                if (arrRecurrType != null && arrRecurrType.Count > 0)
                {
                    try
                    {
                        int recurrtype = int.Parse(arrRecurrType[0].ToString());
                        // Numbers 1 to 4 are kept; others and unparsable text give -1.
                        if (recurrtype >= 1 && recurrtype <= 4)
                            this.RecurrenceType = recurrtype;
                        else
                            this.RecurrenceType = -1;
                    }
                    catch (Exception exp)
                    {
                        this.RecurrenceType = -1;
                    }
                }
            }
            else
                this.RecurrenceType = -1;

            try
            {

                foreach (string strColName in p_dictColVal.Keys)
                {
                    try
                    {
                        // Unlike the 2003 method, the lookup sits inside the per-column try,
                        // though for an enumerated key it cannot fail.
                        ArrayList arrColVal = p_dictColVal[strColName];
                        if ((arrColVal != null) && (arrColVal[0] != null))
                        {
                            switch (strColName)
                            {
                                //L26:"Importance" => PR_IMPORTANCE
                                case "L26":
                                    {
                                        try
                                        {
                                            // Same rule as in the 2003 method: the stored number
                                            // plus one, and unchanged on a parse failure.
                                            Importance = int.Parse(arrColVal[0].ToString());
                                            Importance += 1;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                //MS8003: Keywords => CATEGORIES
                                case "MS8003":
                                    {
                                        try
                                        {
                                            // Copied as text here; only the 2010 method looks
                                            // inside the categories bytes.
                                            Categories = arrColVal[0].ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #region N1009: RTF BODY
                                //N1009:PR_RTF_COMPRESSED, PR_RTF_COMPRESSED_W, PR_HTML_W
                                case "N1009":
                                    {
                                        string strTemp;
                                        string strRtfBody = null;
                                        byte[] byteArr = null;
                                        strTemp = arrColVal[0].ToString();

                                        // Cleared first so a failed parse or decode leaves null;
                                        // failures here reach the per-column catch and are logged
                                        // as errors.
                                        this.RTFBody = null;
                                        ParseHexString(strTemp, out byteArr);

                                        // decompress the RTF body
                                        EdbHelper.LzfuDecoderVersion2(byteArr, out strRtfBody);
                                        this.RTFBody = strRtfBody;
                                        break;
                                    }
                                #endregion

                                #region N1013: Message body
                                case "N1013":
                                    {
                                        try
                                        {
                                            // Hex text decoded as UTF-8; S1000 also writes Body
                                            // and the later key wins.
                                            string strTemp = arrColVal[0].ToString();
                                            byte[] byteArr = EdbHelper.HexStringToByteArray(strTemp);
                                            UTF8Encoding utf8 = new UTF8Encoding();
                                            this.Body = utf8.GetString(byteArr);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region N67b0: Appointment id
                                case "N67b0":
                                    {
                                        // Appointment id text for the Id cell of the folder row.
                                        strAppointmentId = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region N67b3: Attachment id
                                //N67b3:Attachment data occurence
                                case "N67b3":
                                    {
                                        try
                                        {
                                            ArrayList arrCols = null;
                                            // Same list as arrColVal; an exception anywhere in
                                            // this case ends it without logging.
                                            arrCols = p_dictColVal["N67b3"];	//Attachment id
                                            if (arrCols[0] != null)
                                            {
                                                string strAttachID = arrCols[0].ToString();

                                                string[] _strAttIDs;

                                                // The attachment array is replaced only when ids
                                                // come back.
                                                if (EdbAttachment.GetAttachmentIds(strAttachID, out _strAttIDs))
                                                {
                                                    if (_strAttIDs != null)
                                                    {
                                                        objCalenderAttachments = new EdbAttachment[_strAttIDs.Length];
                                                        for (int iAttachCount = 0; iAttachCount < _strAttIDs.Length; iAttachCount++)
                                                        {
                                                            EdbAttachment edbAttach;
                                                            // Each id is looked up with false and this table's
                                                            // name.
                                                            EdbAttachment.GetAttachment(_strAttIDs[iAttachCount], false, p_strTableName, out edbAttach);
                                                            objCalenderAttachments[iAttachCount] = edbAttach;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                        catch (Exception)
                                        {
                                            break;
                                        }
                                    }

                                #endregion

                                #region N67b4: All recipients
                                //N67b4:all recipients tiny data
                                case "N67b4":
                                    {

                                        try
                                        {
                                            string strAttendees = arrColVal[0].ToString();
                                            // Reset so that a failed or skipped parse leaves null.
                                            this.m_arrAttendees = null;

                                            // Values that start with four zero hex digits are not
                                            // parsed.
                                            if (!strAttendees.StartsWith("0000"))
                                            {
                                                byte[] btUnicodeString;
                                                // get byte string
                                                ParseHexString(strAttendees, out btUnicodeString);

                                                // Empty arrays are skipped; otherwise GetAttendees
                                                // fills m_arrAttendees.
                                                if (btUnicodeString != null && btUnicodeString.Length > 0)
                                                    GetAttendees(ref btUnicodeString);
                                            }
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }

                                #endregion

                                #region N81ae: Message Recurrence State
                                // N81ae, N8017 and N8172 all write RecurrenceState; the last key
                                // enumerated wins.
                                case "N81ae":
                                    {
                                        try
                                        {
                                            string strTemp = arrColVal[0].ToString();

                                            if (strTemp != null)
                                                this.RecurrenceState = strTemp;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region N8017: Message Recurrence State
                                // Same handling as N81ae.
                                case "N8017":
                                    {
                                        try
                                        {
                                            string strTemp = arrColVal[0].ToString();

                                            if (strTemp != null)
                                                this.RecurrenceState = strTemp;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region N8172: Message Recurrence State
                                // Same handling as N81ae and N8017.
                                case "N8172":
                                    {
                                        try
                                        {
                                            string strTemp = arrColVal[0].ToString();

                                            if (strTemp != null)
                                                this.RecurrenceState = strTemp;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region Q6748: Folder Id
                                //Q6748: Entry Identifier for Private Folder
                                case "Q6748":
                                    {
                                        // Folder id text used as the folder table key.
                                        strFolderId = arrColVal[0].ToString();
                                        break;
                                    }

                                #endregion

                                #region S1a: Message Class
                                //S1a:	Message Class
                                case "S1a":
                                    {
                                        // Message class text, compared after NUL removal and
                                        // trimming when the folder row is built.
                                        strType = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region S1000: Message Body
                                //S1000: Message Body
                                case "S1000":
                                    {
                                        // Plain text body; competes with N1013 for Body.
                                        Body = arrColVal[0].ToString();
                                        break;
                                    }

                                #endregion

                                #region  Se1d: Subject
                                //Se1d: Subject
                                case "Se1d":
                                    {
                                        // Competes with S70 for Subject; the later key wins.
                                        Subject = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region S70: Show in CAL Subject
                                //S70: Show in CAL Subject
                                case "S70":
                                    {
                                        Subject = arrColVal[0].ToString();

                                        // if encoding is ascii convert ascii to unicode
                                        if (!IsUnicodeEncodingAlternate(Subject))
                                            Subject = ConvertAssciStringFromUnicode(arrColVal[0].ToString());
                                        break;
                                    }
                                #endregion
                                #region S8009: Location
                                //S8009: Location
                                case "S8009":
                                    {
                                        //Get location 
                                        Location = arrColVal[0].ToString();

                                        // if encoding is ascii convert ascii to unicode
                                        if (!IsUnicodeEncodingAlternate(Location))
                                            Location = ConvertAssciStringFromUnicode(arrColVal[0].ToString());
                                        // S8009 fills Location with the same check and unpacking
                                        // as S70.
                                        break;
                                    }

                                #endregion
                                #region S8019: Location
                                //S8019:Location
                                case "S8019":
                                    {
                                        //Get location 
                                        Location = arrColVal[0].ToString();

                                        // if encoding is ascii convert ascii to unicode
                                        if (!IsUnicodeEncodingAlternate(Location))
                                            Location = ConvertAssciStringFromUnicode(arrColVal[0].ToString());
                                        // S8019 is handled like S8009; the later key wins.
                                        break;
                                    }
                                #endregion
                                #region S8068: From
                                //S8068: From
                                case "S8068":
                                    {
                                        // Sender text, copied as it is.
                                        From = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region S8186: Contact DispTO
                                //S8186:Contact DispTO
                                case "S8186":
                                    {
                                        // Display text of all attendees, separate from the parsed
                                        // list.
                                        AllAttendees = arrColVal[0].ToString();
                                        break;
                                    }

                                #endregion
                                #region S81fe: Recurrent Calendar Item Pattern
                                //S81fe:Recurring Pattern now PR_STORE_SUPPORT_MASK |PR_RECURRING_PATTERN
                                //AppointmentRecur	: object
                                case "S81fe":
                                    {
                                        try
                                        {
                                            // Recurrence pattern column kept as text.
                                            RecurrencePattern = arrColVal[0].ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region S8215: Recurring Time Zone
                                //S8215:PR_STORE_SUPPORT_MASK | PR_TIMEZONE	: string

                                case "S8215":
                                    {
                                        try
                                        {
                                            // Time zone column kept as text.
                                            TimeZone = arrColVal[0].ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }

                                #endregion

                                #region T10c3: Start Date / PR_START_DATE
                                //T10c3:Start Date / PR_START_DATE
                                case "T10c3":
                                    {
                                        try
                                        {
                                            // FILETIME ticks to local time as in the 2003 method;
                                            // a parse or range failure keeps the earlier
                                            // StartDate.
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            StartDate = DateTime.FromFileTime(_1601year);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                //T814e:Start Date / PR_START_DATE
                                case "T814e":
                                    {
                                        try
                                        {
                                            // Second start-date column; the later of T10c3 and
                                            // T814e wins.
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            StartDate = DateTime.FromFileTime(_1601year);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T10c4: End Date / PR_END_DATE
                                // T10c4:End Date / PR_END_DATE
                                case "T10c4":
                                    {
                                        try
                                        {
                                            // Same conversion for EndDate.
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            EndDate = DateTime.FromFileTime(_1601year);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                // T814d:End Date / PR_END_DATE
                                case "T814d":
                                    {
                                        try
                                        {
                                            // Second end-date column; the later of T10c4 and T814d
                                            // wins.
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            EndDate = DateTime.FromFileTime(_1601year);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T6709: Date / PR_MESSAGE_DELIVERY_TIME / DeliveryTime
                                //T6709:Date / PR_MESSAGE_DELIVERY_TIME / DeliveryTime
                                case "T6709":
                                    {
                                        try
                                        {
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            DateTime dt = DateTime.FromFileTime(_1601year);
                                            // Delivery time as culture-formatted text; T39 writes
                                            // it too.
                                            strDate = dt.ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }

                                #endregion

                                #region T39: Date / PR_MESSAGE_DELIVERY_TIME / DeliveryTime
                                //T39:Date / PR_MESSAGE_DELIVERY_TIME / DeliveryTime
                                case "T39":
                                    {
                                        try
                                        {
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            DateTime dt = DateTime.FromFileTime(_1601year);
                                            // Same conversion as T6709; the later key wins.
                                            strDate = dt.ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                // Cmnt:'T803e'(PR_SENT_REPRESENTING_ADDRTYPE) not supported

                                #region T81b4: Start Time
                                // T81b4:Start Time
                                case "T81b4":
                                    {
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Start time from its own column; unchanged on
                                            // failure.
                                            StartTime = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T81ad: End Time
                                // T81ad:End Time
                                case "T81ad":
                                    {
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // End time from its own column; unchanged on failure.
                                            EndTime = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T81bd: PatternStartDate
                                // T81bd:PatternStartDate
                                case "T81bd":
                                    {
                                        // Pattern start date is expressed in 1601ts
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Pattern start date through the same FILETIME
                                            // conversion.
                                            PatternStartDate = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T81bb: PatternEndDate
                                // T81bb:PatternEndDate
                                case "T81bb":
                                    {
                                        // Pattern end date is expressed in 1601ts
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Pattern end date through the same FILETIME
                                            // conversion.
                                            PatternEndDate = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                // Unknown names, and the recurrence-type keys handled above, are
                                // ignored.
                                default:
                                    break;

                            }
                        }
                    }
                    catch (Exception _err)
                    {
                        // Failures in one column are logged and the loop continues.
                        EdbEngine.m_objLogFile.Error((object)_err.Message);
                        EdbEngine.m_objLogFile.Error((object)_err.StackTrace);
                    }
                }

                // Set whatever happened to single columns.
                IsTrue = true;
            }
            catch (Exception _err)
            {
                // Only failures outside the per-column handler lead to false.
                EdbEngine.m_objLogFile.Error((object)_err.Message);
                EdbEngine.m_objLogFile.Error((object)_err.StackTrace);
            }
            return IsTrue;
        }

        #endregion

        #region Methods Added to support Outlook 2010

        /// <summary>
        /// Appends one column's value to a .csv file named after the column in a fixed directory,
        /// creating the file when it is absent. When the column exists with a non-null element 0,
        /// it writes an empty line and then that value converted from FILETIME to local date text;
        /// otherwise the file is only opened and closed. Parse and I/O errors are not caught here,
        /// and the using block closes the writer on every path.
        /// </summary>
        void addColValues(string colName, ref Dictionary<string, ArrayList> p_dictColVal)
        {
            ArrayList arrColVal = null;
            StreamWriter sw = null;

            // The file is created and closed at once so that the AppendText below opens a file
            // that already exists.
            if (File.Exists(@"D:" + @"\Column  Information" + @"\" + colName + @".csv") == false)
            {
                sw = File.CreateText(@"D:" + @"\Column  Information" + @"\" + colName + @".csv");
                sw.Close();
            }

            using (sw = File.AppendText(@"D:" + @"\Column  Information" + @"\" + colName + @".csv"))
            {
                if (p_dictColVal.TryGetValue(colName, out arrColVal) && null != arrColVal[0])
                {
                    sw.WriteLine("");
                    string time = arrColVal[0].ToString();

                    // long.Parse and FromFileTime throw on non-numeric or negative text, and that
                    // exception leaves this method.
                    DateTime dt = DateTime.FromFileTime(long.Parse(time));
                    sw.WriteLine(dt.ToString());
                }
                sw.Close();
            }
        }

        /// <summary>
        /// Same flow as the 2003 and 2007 methods with the 2010-era names: recurrence type from
        /// L8043 or L8042, recurrence state from N8048 and N8047, location from S8004 and S8048,
        /// pattern S8042, time zone S8051, times T8032 and T808a, pattern dates T8040 and T8041.
        /// Start dates come from T803d, T3007 and T800b, end dates from T803e, T3008 and T803c. In
        /// addition, MS8003 may carry an embedded UTF-16 string, and an empty attendee list falls
        /// back to the S8058 column.
        /// </summary>
        internal bool SetMessageTableFields_2010(ref Dictionary<string, ArrayList> p_dictColVal, ref string p_strTableName)
        {
            bool IsTrue = false;

            ArrayList arrRecurrType = null;

            // Set the recurrence type for the current calendar
            if (p_dictColVal.TryGetValue("L8043", out arrRecurrType) || p_dictColVal.TryGetValue("L8042", out arrRecurrType))
            {
                // A present key with a null or empty list leaves RecurrenceType unchanged, as in
                // the other versions.
                if (arrRecurrType != null && arrRecurrType.Count > 0)
                {
                    try
                    {
                        // Numbers 1 to 4 are kept; others and unparsable text give -1.
                        int recurrtype = int.Parse(arrRecurrType[0].ToString());
                        if (recurrtype >= 1 && recurrtype <= 4)
                            this.RecurrenceType = recurrtype;
                        else
                            this.RecurrenceType = -1;
                    }
                    catch (Exception exp)
                    {
                        this.RecurrenceType = -1;
                    }
                }
            }
            else
                this.RecurrenceType = -1;

            try
            {

                foreach (string strColName in p_dictColVal.Keys)
                {

                    try
                    {
                        // Looked up inside the per-column try, as in the 2007 method.
                        ArrayList arrColVal = p_dictColVal[strColName];
                        if ((arrColVal != null) && (arrColVal[0] != null))
                        {

                            switch (strColName)
                            {
                                //L26:"Importance" => PR_IMPORTANCE
                                case "L26":
                                    {
                                        try
                                        {
                                            // The stored number plus one, unchanged on a parse
                                            // failure.
                                            Importance = int.Parse(arrColVal[0].ToString());
                                            Importance += 1;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #region MS8003: Keywords => CATEGORIES
                                case "MS8003":
                                    {
                                        try
                                        {
                                            Categories = arrColVal[0].ToString();
                                            // The text is re-encoded to UTF-8 and its bytes
                                            // checked in hex. Characters below U+0080 become one
                                            // byte each, so byte offsets match character offsets
                                            // up to the first character outside that range.
                                            byte[] bytes = Encoding.UTF8.GetBytes(Categories);
                                            string hexBytes = BitConverter.ToString(bytes);
                                            hexBytes = hexBytes.Replace("-", "");

                                            // Values whose bytes start with 04 00 hold a byte
                                            // offset at index 2, and the bytes from that offset to
                                            // the end are decoded as UTF-16 little-endian. For 04
                                            // 00 06 followed by more bytes, the string starts at
                                            // byte 6; an offset equal to the length gives an empty
                                            // string.
                                            if (hexBytes.StartsWith("0400"))
                                            {
                                                try
                                                {
                                                    Stream stream = new MemoryStream(bytes);
                                                    BinaryReader binReader = new BinaryReader(stream);
                                                    binReader.BaseStream.Position = binReader.BaseStream.Position + 2;
                                                    byte offset = (byte)binReader.ReadByte();
                                                    binReader.BaseStream.Position = 0;
                                                    // Only this second assignment matters; the position
                                                    // is set straight to the offset read at index 2.
                                                    binReader.BaseStream.Position = offset;
                                                    // An offset past the end makes the count negative,
                                                    // ReadBytes throws, and the catch below logs it and
                                                    // keeps the plain text in Categories.
                                                    byte[] newValue = binReader.ReadBytes(bytes.Length - offset);
                                                    Categories = Encoding.Unicode.GetString(newValue);
                                                }
                                                catch (Exception _err)
                                                {
                                                    EdbEngine.m_objLogFile.Error("Error while reading categories with 0400 entry");
                                                    EdbEngine.m_objLogFile.Error((object)_err.Message);
                                                    EdbEngine.m_objLogFile.Error((object)_err.StackTrace);
                                                }
                                            }
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region N1009: RTF BODY
                                //N1009:PR_RTF_COMPRESSED, PR_RTF_COMPRESSED_W, PR_HTML_W
                                case "N1009":
                                    {
                                        string strTemp;
                                        string strRtfBody = null;
                                        byte[] byteArr = null;
                                        strTemp = arrColVal[0].ToString();

                                        // Cleared first so a failed parse or decode leaves null;
                                        // failures reach the per-column catch.
                                        this.RTFBody = null;
                                        ParseHexString(strTemp, out byteArr);

                                        // decompress the RTF body
                                        EdbHelper.LzfuDecoderVersion2(byteArr, out strRtfBody);
                                        this.RTFBody = strRtfBody;
                                        break;
                                    }
                                #endregion

                                #region N1013: Message body
                                case "N1013":
                                    {
                                        try
                                        {
                                            // Hex text decoded as UTF-8; S1000 also writes Body
                                            // and the later key wins.
                                            string strTemp = arrColVal[0].ToString();
                                            byte[] byteArr = EdbHelper.HexStringToByteArray(strTemp);
                                            UTF8Encoding utf8 = new UTF8Encoding();
                                            this.Body = utf8.GetString(byteArr);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region N67b0: Appointment id
                                case "N67b0":
                                    {
                                        // Appointment id text for the Id cell of the folder row.
                                        strAppointmentId = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region N67b3: Attachment id
                                //N67b3:Attachment data occurence
                                case "N67b3":
                                    {
                                        try
                                        {
                                            ArrayList arrCols = null;
                                            // Same list as arrColVal; an exception here ends the
                                            // case without logging.
                                            arrCols = p_dictColVal["N67b3"];	//Attachment id
                                            if (arrCols[0] != null)
                                            {
                                                string strAttachID = arrCols[0].ToString();

                                                string[] _strAttIDs;

                                                if (EdbAttachment.GetAttachmentIds(strAttachID, out _strAttIDs))
                                                {
                                                    if (_strAttIDs != null)
                                                    {
                                                        objCalenderAttachments = new EdbAttachment[_strAttIDs.Length];
                                                        for (int iAttachCount = 0; iAttachCount < _strAttIDs.Length; iAttachCount++)
                                                        {
                                                            EdbAttachment edbAttach;
                                                            // Each id is looked up with false and this table's
                                                            // name; the result is stored without a check.
                                                            EdbAttachment.GetAttachment(_strAttIDs[iAttachCount], false, p_strTableName, out edbAttach);
                                                            objCalenderAttachments[iAttachCount] = edbAttach;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                        catch (Exception)
                                        {
                                            break;
                                        }
                                    }

                                #endregion

                                #region N67b4: All recipients
                                //N67b4:all recipients tiny data
                                case "N67b4":
                                    {
                                        try
                                        {
                                            string strAttendees = arrColVal[0].ToString();
                                            // Reset so that a failed or skipped parse leaves the
                                            // list null until the fallback below runs.
                                            this.m_arrAttendees = null;

                                            // Values that start with four zero hex digits are not
                                            // parsed but still reach the fallback.
                                            if (!strAttendees.StartsWith("0000"))
                                            {
                                                byte[] btUnicodeString;
                                                // get byte string
                                                ParseHexString(strAttendees, out btUnicodeString);

                                                if (btUnicodeString != null && btUnicodeString.Length > 0)
                                                    GetAttendees(ref btUnicodeString);
                                            }

                                            // Fallback when parsing produced no attendee: the text
                                            // after the last '=' of the S8058 column becomes the
                                            // name of a single Attendee with no address or type.
                                            // "x=y=abc" gives "abc", text ending in '=' gives an
                                            // empty name, and text without '=' adds nothing.
                                            if (null == m_arrAttendees || 0 == m_arrAttendees.Count)
                                            {
                                                ArrayList arrColVal1 = null;
                                                // An absent key or a null element 0 leaves the
                                                // attendees null; an empty S8058 list throws here
                                                // and the catch logs it.
                                                if (p_dictColVal.TryGetValue("S8058", out arrColVal1) && null != arrColVal1[0])
                                                {
                                                    string email = null;
                                                    string old = arrColVal1[0].ToString();
                                                    int index = -1;
                                                    index = old.LastIndexOf("=");
                                                    if (index != -1)
                                                    {
                                                        email = old.Substring(index + 1);
                                                        m_arrAttendees = new ArrayList();
                                                        Attendee att = new Attendee();
                                                        att.Name = email;
                                                        m_arrAttendees.Add(att);
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }

                                #endregion

                                #region N8048: Message Recurrence State
                                // N8048 and N8047 both write RecurrenceState; the last key
                                // enumerated wins.
                                case "N8048":
                                    {
                                        try
                                        {
                                            string strTemp = arrColVal[0].ToString();

                                            if (strTemp != null)
                                                this.RecurrenceState = strTemp;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region N8047: Message Recurrence State
                                // Same handling as N8048.
                                case "N8047":
                                    {
                                        try
                                        {
                                            string strTemp = arrColVal[0].ToString();

                                            if (strTemp != null)
                                                this.RecurrenceState = strTemp;
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region Q6748: Folder Id
                                //Q6748: Entry Identifier for Private Folder
                                case "Q6748":
                                    {
                                        // Folder id text used as the folder table key.
                                        strFolderId = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region S1a: Message Class
                                //S1a:	Message Class
                                case "S1a":
                                    {
                                        // Message class text, compared after NUL removal and
                                        // trimming when the folder row is built.
                                        strType = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region S1000: Message Body
                                //S1000: Message Body
                                case "S1000":
                                    {
                                        // Plain text body; competes with N1013 for Body.
                                        Body = arrColVal[0].ToString();
                                        break;
                                    }

                                #endregion

                                #region  Se1d: Subject
                                //Se1d: Subject
                                case "Se1d":
                                    {
                                        // Competes with S70 for Subject; the later key wins.
                                        Subject = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region S70: Show in CAL Subject
                                //S70: Show in CAL Subject	: string
                                case "S70":
                                    {
                                        // Kept when IsUnicodeEncodingAlternate accepts it,
                                        // otherwise unpacked two bytes per character, as for the
                                        // other versions.
                                        Subject = arrColVal[0].ToString();

                                        // if encoding is ascii convert ascii to unicode
                                        if (!IsUnicodeEncodingAlternate(Subject))
                                            Subject = ConvertAssciStringFromUnicode(arrColVal[0].ToString());
                                        break;
                                    }
                                #endregion

                                #region S8004: Location
                                //S8004:Location	: string
                                case "S8004":
                                    {
                                        //Get location 
                                        Location = arrColVal[0].ToString();

                                        // if encoding is ascii convert ascii to unicode
                                        if (!IsUnicodeEncodingAlternate(Location))
                                            Location = ConvertAssciStringFromUnicode(arrColVal[0].ToString());
                                        // S8004 fills Location with the same check and unpacking
                                        // as S70.
                                        break;
                                    }

                                #endregion

                                #region S8048: Location
                                //S8048:Location	: string
                                case "S8048":
                                    {
                                        //Get location 
                                        Location = arrColVal[0].ToString();

                                        // if encoding is ascii convert ascii to unicode
                                        if (!IsUnicodeEncodingAlternate(Location))
                                            Location = ConvertAssciStringFromUnicode(arrColVal[0].ToString());
                                        // S8048 is handled like S8004; the later key wins. It is a
                                        // different column from the recurrence-state key N8048.
                                        break;
                                    }
                                #endregion

                                #region S8042: Recurrent Calendar Item Pattern
                                //S8042:Recurring Pattern now PR_STORE_SUPPORT_MASK |PR_RECURRING_PATTERN
                                //AppointmentRecur	: object
                                case "S8042":
                                    {
                                        try
                                        {
                                            // Recurrence pattern column kept as text.
                                            RecurrencePattern = arrColVal[0].ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region S8051: Recurring Time Zone
                                //S8051:PR_STORE_SUPPORT_MASK | PR_TIMEZONE	: string
                                case "S8051":
                                    {
                                        try
                                        {
                                            // Time zone column kept as text.
                                            TimeZone = arrColVal[0].ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region S8068: From
                                //S8068: From
                                case "S8068":
                                    {
                                        // Sender text, copied as it is.
                                        From = arrColVal[0].ToString();
                                        break;
                                    }
                                #endregion

                                #region S8186: Contact DispTO
                                //S8186:Contact DispTO
                                case "S8186":
                                    {
                                        // Display text of all attendees, separate from the parsed
                                        // list.
                                        AllAttendees = arrColVal[0].ToString();
                                        break;
                                    }

                                #endregion

                                #region T803d: Start Date / PR_START_DATE
                                //T803d:PR_START_DATE	: datetime
                                case "T803d":
                                    {
                                        try
                                        {
                                            // T803d, T3007 and T800b all set StartDate;
                                            // Convert.ToInt64 and long.Parse read this text the
                                            // same way, and the last key enumerated wins.
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            StartDate = DateTime.FromFileTime(_1601year);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T803e: End Date / PR_END_DATE
                                //T803e:PR_END_DATE	: datetime
                                case "T803e":
                                    {
                                        try
                                        {
                                            // T803e, T3008 and T803c all set EndDate; the last key
                                            // enumerated wins.
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            EndDate = DateTime.FromFileTime(_1601year);
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T6709: Date / PR_MESSAGE_DELIVERY_TIME / DeliveryTime
                                //T6709:Date / PR_MESSAGE_DELIVERY_TIME / DeliveryTime
                                case "T6709":
                                    {
                                        try
                                        {
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            DateTime dt = DateTime.FromFileTime(_1601year);
                                            // Delivery time as culture-formatted text; T39 writes
                                            // it too.
                                            strDate = dt.ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }

                                #endregion

                                #region T39: Date / PR_MESSAGE_DELIVERY_TIME / DeliveryTime
                                //T39:Date / PR_MESSAGE_DELIVERY_TIME / DeliveryTime
                                case "T39":
                                    {
                                        try
                                        {
                                            long _1601year = System.Convert.ToInt64(arrColVal[0].ToString());
                                            DateTime dt = DateTime.FromFileTime(_1601year);
                                            // Same conversion as T6709; the later key wins.
                                            strDate = dt.ToString();
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T8032: Start Time
                                //T8032:Start Time	: string(DateTime)
                                case "T8032":
                                    {
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Start time from its own column; unchanged on
                                            // failure.
                                            StartTime = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T808a: End Time
                                //T808a:End Time	
                                case "T808a":
                                    {
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // End time from its own column; unchanged on failure.
                                            EndTime = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T8040: PatternStartDate
                                //T8040:PatternStartDate - Pattern Start Date
                                case "T8040":
                                    {
                                        // Pattern start date is expressed in 1601ts
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Pattern start date through the same FILETIME
                                            // conversion.
                                            PatternStartDate = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T8041: PatternEndDate
                                //T8041:PatternEndDate - Pattern End Date
                                case "T8041":
                                    {
                                        // Pattern end date is expressed in 1601ts
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Pattern end date through the same FILETIME
                                            // conversion.
                                            PatternEndDate = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T3007: Start Date
                                //T3007:Start Date
                                case "T3007":
                                    {
                                        // Start date is expressed in 1601ts
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Another start-date column competing with T803d and
                                            // T800b.
                                            StartDate = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T3008: EndDate
                                //T3008:End Date
                                case "T3008":
                                    {
                                        // End date is expressed in 1601ts
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Another end-date column competing with T803e and
                                            // T803c.
                                            EndDate = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }
                                #endregion

                                #region T800b: StartDate

                                case "T800b":
                                    {
                                        // Start date is expressed in 1601ts
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Third start-date column; on failure StartDate keeps
                                            // whatever an earlier key set.
                                            StartDate = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }

                                #endregion

                                #region T803c: End Date
                                case "T803c":
                                    {
                                        // End date is expressed in 1601ts
                                        try
                                        {
                                            string temp = arrColVal[0].ToString();
                                            // Third end-date column; on failure EndDate keeps
                                            // whatever an earlier key set.
                                            EndDate = DateTime.FromFileTime(long.Parse(temp));
                                        }
                                        catch (Exception _err)
                                        {
                                            EdbEngine.m_objLogFile.Debug((object)_err.Message);
                                            EdbEngine.m_objLogFile.Debug((object)_err.StackTrace);
                                        }
                                        break;
                                    }

                                #endregion

                                // Unknown names, and the recurrence-type keys handled above, are
                                // ignored.
                                default:
                                    break;
                            }
                        }
                    }
                    catch (Exception _err)
                    {
                        // Failures in one column are logged and the loop continues.
                        EdbEngine.m_objLogFile.Error((object)_err.Message);
                        EdbEngine.m_objLogFile.Error((object)_err.StackTrace);
                    }
                }
                // Set whatever happened to single columns.
                IsTrue = true;
            }
            catch (Exception _err)
            {
                EdbEngine.m_objLogFile.Error((object)_err.Message);
                EdbEngine.m_objLogFile.Error((object)_err.StackTrace);
            }
            return IsTrue;
        }

        #endregion

        #region Add Items to Global Hashtable
        /// <summary>
        /// Adds this item's summary row to the DataTable kept for its folder in
        /// EdbFolder.hshFidDatatableMap, creating and registering a table with seven columns the
        /// first time a folder id is seen. Returns false when strFolderId is null, when setup or
        /// row filling fails, or on an exception; an item that is not a calendar class returns true
        /// without a row.
        /// </summary>
        internal bool AddItemToGlobalHash()
        {
            bool IsTrue = false;
            DataTable p_dtablFolderitems = null;
            try
            {
                if (strFolderId != null)
                {
                    // Hashtable.Contains tests the key, so an existing table for this folder id is
                    // reused and receives the new row.
                    if (EdbFolder.hshFidDatatableMap.Contains(strFolderId))
                    {
                        p_dtablFolderitems = (DataTable)EdbFolder.hshFidDatatableMap[strFolderId];
                        IsTrue = SetDatatableValues(ref p_dtablFolderitems);

                        // The same table reference is stored back under the folder id.
                        if (IsTrue)
                            EdbFolder.hshFidDatatableMap[strFolderId] = p_dtablFolderitems;
                    }
                    else
                    {
                        p_dtablFolderitems = new DataTable();
                        // A new table is registered only when its columns and the row step both
                        // succeed; a first item that is not a calendar class still registers an
                        // empty table.
                        IsTrue = InitializeDatatable(ref p_dtablFolderitems);

                        if (IsTrue)
                            IsTrue = SetDatatableValues(ref p_dtablFolderitems);

                        if (IsTrue)
                            EdbFolder.hshFidDatatableMap[strFolderId] = p_dtablFolderitems;
                    }
                }
            }
            catch (Exception _err)
            {
                EdbEngine.m_objLogFile.Error((object)_err.Message);
                EdbEngine.m_objLogFile.Error((object)_err.StackTrace.ToString());
            }
            return IsTrue;
        }

        /// <summary>
        /// Adds seven columns by name only, which makes each a string column. A second call on the
        /// same table throws DuplicateNameException, which is logged, and the method returns false.
        /// </summary>
        internal bool InitializeDatatable(ref DataTable p_dtabFolderItems)
        {
            bool IsTrue = false;
            try
            {
                p_dtabFolderItems.Columns.Add("Subject");
                p_dtabFolderItems.Columns.Add("Date");
                p_dtabFolderItems.Columns.Add("Type");
                p_dtabFolderItems.Columns.Add("Folder Id");
                p_dtabFolderItems.Columns.Add("Id");
                p_dtabFolderItems.Columns.Add("Start Time");
                p_dtabFolderItems.Columns.Add("End Time");
                IsTrue = true;
            }
            catch (Exception _err)
            {
                EdbEngine.m_objLogFile.Error((object)_err.Message);
                EdbEngine.m_objLogFile.Error((object)_err.StackTrace);
            }
            return IsTrue;
        }

        /// <summary>
        /// Appends one row for calendar items and returns true also when the item is skipped; false
        /// means an exception, such as a null strType or a table missing one of the seven columns.
        /// </summary>
        private bool SetDatatableValues(ref DataTable p_dtabFolderItems)
        {
            bool IsTrue = false;
            DataRow drEmail;
            try
            {
                // The property itself is rewritten without NUL characters, so later reads see the
                // cleaned text; a null strType throws here.
                strType = strType.Replace("\0", "");
                // Trimming applies only to the comparison; the Type cell keeps any surrounding
                // spaces.
                if (strType.Trim() == "IPM.Calendar" || strType.Trim() == "IPM.Appointment")
                {
                    drEmail = p_dtabFolderItems.NewRow();
                    drEmail["Subject"] = Subject;
                    // Without a delivery time the Date cell stays DBNull.
                    if (strDate != null)
                        drEmail["Date"] = strDate;
                    drEmail["Type"] = strType;
                    drEmail["Folder Id"] = m_strFolderId;
                    drEmail["Id"] = strAppointmentId;
                    // The cells take StartDate and EndDate, not StartTime and EndTime; as string
                    // columns they hold the dates as text, which SetPropertiesFromViewTable parses
                    // back.
                    drEmail["Start Time"] = StartDate;
                    drEmail["End Time"] = EndDate;

                    p_dtabFolderItems.Rows.Add(drEmail);
                }
                IsTrue = true;
            }
            catch (Exception _err)
            {
                EdbEngine.m_objLogFile.Error((object)_err.Message);
                EdbEngine.m_objLogFile.Error((object)_err.StackTrace);
            }
            return IsTrue;
        }

        /// <summary>
        /// Fills StartDate and EndDate from a folder-table row when they are still before 1970,
        /// such as the default year 1 or a FILETIME of 0 (year 1601). Each cell is parsed by
        /// DateTime.Parse in the current culture; an empty cell, whose text is empty, fails to
        /// parse and is skipped silently, as is any other error, so the two dates are handled
        /// independently.
        /// </summary>
        internal void SetPropertiesFromViewTable(DataRow p_dtRow)
        {

            try
            {
                DateTime dtTemp = DateTime.Parse(p_dtRow["Start Time"].ToString());
                DateTime dtDateNull = this.StartDate;
                // A date from 1970 on counts as set and is never overwritten, while 1969-12-31
                // would still be replaced.
                if (dtDateNull.Year < 1970)
                    this.StartDate = dtTemp;
            }
            catch
            { }
            try
            {
                DateTime dtTemp = DateTime.Parse(p_dtRow["End Time"].ToString());
                DateTime dtDateNull = this.EndDate;
                // Same rule for EndDate, checked on its own so a bad start cell does not block it.
                if (dtDateNull.Year < 1970)
                    this.EndDate = dtTemp;
            }
            catch
            { }
        }
        #endregion
	}
}
