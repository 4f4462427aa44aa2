/*
 * Parses a recipient table held in a byte buffer into To, CC and BCC lists of EdbRecipient
 * objects. ExtractRecipients reads an entry count and finds the first entry, either through
 * EdbHelper.searchSpecifiedChars or through an offset stored in the header. It then walks each
 * entry's header to cut out its record bytes and a type byte. TraverseRecord reads a display name
 * and/or an email address from that record according to the type byte, trying fallback layouts
 * when the first gives no address. Exceptions are logged through EdbEngine.m_objLogFile rather
 * than thrown.
 */
using System;
using System.Text;
using System.IO;
namespace PrinoVex.Recovery.Edb
{
    internal class EdbRecipientReader
    {
        /// <summary>
        /// Returns true once at least one record yields a recipient. Because exceptions are caught
        /// and logged, the lists keep every recipient added before a failure. If p_btData is null
        /// the MemoryStream constructor throws before the lists are created, so all three stay
        /// null.
        /// </summary>
        internal static bool ExtractRecipients(ref byte[] p_btData, out System.Collections.ArrayList p_alstTo, out System.Collections.ArrayList p_alstCC, out System.Collections.ArrayList p_alstBCC)
        {
            bool bResult = false;
            p_alstTo = null;
            p_alstCC = null;
            p_alstBCC = null;

            try
            {
                Stream objStream = new MemoryStream(p_btData);
                BinaryReader objReader = new BinaryReader(objStream);

                p_alstTo = new System.Collections.ArrayList();
                p_alstCC = new System.Collections.ArrayList();
                p_alstBCC = new System.Collections.ArrayList();

                // The first Int16 is the number of entries the loop below tries to read.
                Int16 nEntriesTo = objReader.ReadInt16();
                short nEntries = objReader.ReadInt16();

                SearchCriteria objCriteria = new SearchCriteria();
                objCriteria.i16charsTosearch = new short[] { 1252 };
                objCriteria.bIsUnicodeChar = new bool[] { true };
                objCriteria.bsearchDir = new bool[] { true };
                objCriteria.bResetPos = new bool[] { false };
                objCriteria.lPosfound = null;
                EdbHelper.searchSpecifiedChars(ref objStream, ref objReader, ref objCriteria);

                int nPos = 0;

                // A hit from the search places the reader one byte before the reported position.
                if (objCriteria.lPosfound != null && objCriteria.lPosfound[0] != -1)
                {
                    nPos = (int)(objCriteria.lPosfound[0] - 1);
                    objReader.BaseStream.Seek(nPos, SeekOrigin.Begin);
                }
                else
                {
                    // With no hit, the Int16 at bytes 4-5 counts 4-byte units to skip after it: a
                    // value of 3 moves the reader from position 6 to 18. If lPosfound is null,
                    // neither branch runs and reading starts wherever the search left the stream.
                    if (objCriteria.lPosfound != null && objCriteria.lPosfound[0] == -1)
                    {
                        objStream.Position = 4;//4th
                        nPos = objReader.ReadInt16() * 4;//5th and 6th
                        objReader.BaseStream.Seek(nPos, SeekOrigin.Current);
                    }
                }

                // Each entry header is a flag byte (1 To, 2 CC, 3 BCC), two skipped bytes, an
                // Int16 size and a type byte. The size counts from the type byte onward, which is
                // why each branch subtracts the bytes it has already consumed, that type byte
                // included.
                for (int iterator = 0; iterator < nEntriesTo; iterator++)
                {
                    Byte btFlag = objReader.ReadByte();
                    objReader.BaseStream.Seek(2, SeekOrigin.Current);
                    Int16 nRecSize = objReader.ReadInt16();
                    byte sbytes = objReader.ReadByte();

                    byte[] btRecord = null;
                    // These types have three bytes between the type byte and the record, so 1 + 3
                    // = 4 is subtracted: a size of 40 yields a 36-byte record.
                    if (sbytes == 209 || sbytes == 177 || sbytes == 145)
                    {
                        objReader.BaseStream.Seek(3, SeekOrigin.Current);
                        btRecord = objReader.ReadBytes(nRecSize - 3 - 1);
                    }
                    else if (sbytes == 187 || sbytes == 219 || sbytes == 16 || sbytes == 155 || sbytes == 48)
                    {
                        // One extra byte follows the type. When it is 5, or it is 1 with type 219,
                        // the record is retagged 209 so that TraverseRecord parses it with the
                        // name layout instead.
                        byte btTmpFlag = objReader.ReadByte();

                        if ((sbytes == 219 && btTmpFlag == 1) || (btTmpFlag == 5))
                        {
                            sbytes = 209;
                        }
                        btRecord = objReader.ReadBytes(nRecSize - 1 - 1);
                    }
                    else if (sbytes == 24)  // Unicode support
                    {
                        // Type 24 is followed by a zero-terminated byte run, and k counts it
                        // including the terminator: two bytes then 0 gives k = 3 and a record of
                        // nRecSize - 4 bytes.
                        byte btTemp = objReader.ReadByte();
                        int k = 1;
                        while (btTemp != 0)
                        {
                            btTemp = objReader.ReadByte();
                            k++;
                        }

                        // A negative length makes ReadBytes throw, which ends the walk through the
                        // catch below.
                        btRecord = objReader.ReadBytes(nRecSize - k - 1);
                    }
                    else
                    {
                        // An unrecognised type leaves the entry layout unknown, so the walk stops
                        // here and recipients already added are kept.
                        break;
                    }

                    EdbRecipient objRec = null;
                    string strName = "";
                    string strEmail = "";
                    if (TraverseRecord(ref btRecord, ref sbytes, out strName, out strEmail))
                    {
                        objRec = new EdbRecipient();
                        objRec.strName = strName;
                        objRec.strEmail = strEmail;

                        // A recipient with any other flag is dropped, though bResult is still set.
                        switch (btFlag)
                        {
                            case 1:
                                p_alstTo.Add(objRec);
                                break;
                            case 2:
                                p_alstCC.Add(objRec);
                                break;
                            case 3:
                                p_alstBCC.Add(objRec);
                                break;
                        }
                        bResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return bResult;
        }

        /// <summary>
        /// True only when every char encodes to a single UTF-8 byte, that is when all code points
        /// are below 128; an empty string also passes.
        /// </summary>
        private static bool IsASCII(string value)
        {
            return Encoding.UTF8.GetByteCount(value) == value.Length;
        }

        /// <summary>
        /// Returns true when the type is one of the handled sets and the name or address section is
        /// read without an exception; an empty name or email does not make it false.
        /// </summary>
        private static bool TraverseRecord(ref byte[] p_btRec, ref byte p_intFlag, out string p_strName, out string p_strEmail)
        {
            bool bResult = false;
            p_strName = "";
            p_strEmail = "";
            try
            {
                Stream objStream = new MemoryStream(p_btRec);
                BinaryReader objReader = new BinaryReader(objStream);

                // Name layout: a zero-terminated single-byte name, then a zero-terminated UTF-16
                // name, then an address found by one of two layouts.
                if (p_intFlag == 209 || p_intFlag == 177 || p_intFlag == 145)
                {
                    //Get Name
                    StringBuilder strbName = new StringBuilder();
                    Byte bTemp = objReader.ReadByte();
                    while (bTemp != 0 && objStream.Position < objStream.Length)
                    {
                        // Each byte becomes the code point of equal value, so bytes 128-255 map to
                        // Latin-1 characters.
                        strbName.Append(Char.ConvertFromUtf32(bTemp));
                        bTemp = objReader.ReadByte();
                    }
                    p_strName = strbName.ToString();
                    strbName.Length = 0;//REUSE the stringbuilder

                    //Get Unicode name
                    Int16 iTemp = objReader.ReadInt16();
                    // If the single-byte name runs to the end of the record, the ReadInt16 just
                    // above throws and the outer catch returns false. The loop itself stops once
                    // fewer than two bytes remain.
                    while (iTemp != 0 && objStream.Position < objStream.Length - 1)
                    {
                        strbName.Append((char)iTemp);
                        iTemp = objReader.ReadInt16();
                    }
                    string strTemp = strbName.ToString();
                    // The UTF-16 name replaces the single-byte one only when it is pure ASCII and
                    // not empty, so a non-ASCII or empty UTF-16 name is discarded.
                    if (strTemp != "" && IsASCII(strTemp))
                    {
                        p_strName = strTemp;
                    }
                    // Set before the address search, whose failures the inner try catches and logs
                    // at Debug level, so a readable name is kept even when no address is found.
                    bResult = true;


                    //SMTP does not have the firsttime name and multiple user's name is there
                    try
                    {
                        // Saved so that the second address layout below can restart from the same
                        // point.
                        Int64 nCurrentPosition = objReader.BaseStream.Position;

                        if (objStream.Position < objStream.Length - 1)
                        {
                            iTemp = objReader.ReadInt16();
                        }

                        // If the next value is not 12, one zero-terminated UTF-16 string is
                        // skipped and the value after it is tested instead. Every read is guarded,
                        // so near the end iTemp keeps its last value.
                        if (iTemp != 12)
                        {
                            while (iTemp != 0 && objStream.Position < objStream.Length - 1)
                            {
                                iTemp = objReader.ReadInt16();
                            }
                            if (objStream.Position < objStream.Length - 1)
                            {
                                iTemp = objReader.ReadInt16();

                            }
                        }


                        if (iTemp == 12)
                        {
                            // Nine bytes are skipped only when more than 8 remain; the UTF-16
                            // string that follows is then taken as the address.
                            if (objStream.Position < objStream.Length - 8)
                            {
                                objReader.BaseStream.Seek(9, SeekOrigin.Current);
                            }

                            strbName.Length = 0;

                            

                            if (objStream.Position < objStream.Length - 1)
                            {
                                iTemp = objReader.ReadInt16();
                            }


                            while (iTemp != 0 && objStream.Position < objStream.Length - 1)
                            {
                                strbName.Append((char)iTemp);
                                iTemp = objReader.ReadInt16();
                            }
                            p_strEmail = strbName.ToString();

                            // Without an '@', the next UTF-16 string is tried as the address.
                            if (!p_strEmail.Contains("@"))
                            {
                                strbName.Length = 0;

                                if (objStream.Position < objStream.Length - 1)
                                {
                                    iTemp = objReader.ReadInt16();
                                }
                                while (iTemp != 0 && objStream.Position < objStream.Length - 1)
                                {
                                    strbName.Append((char)iTemp);
                                    iTemp = objReader.ReadInt16();
                                }
                                p_strEmail = strbName.ToString();
                            }

                            // Lowercased, then cleared unless it contains '@', which sends control
                            // to the second layout below.
                            p_strEmail = p_strEmail.ToLower();
                            if (!p_strEmail.Contains("@"))
                                p_strEmail = "";
                        }

                        // Second layout: from the saved position, skip 7 bytes, read an Int16 byte
                        // count, skip that many bytes and read a UTF-16 string. For example, a
                        // count of 10 starts the string 19 bytes after the saved position. Unlike
                        // the first layout, this result is not lowercased.
                        if (p_strEmail == "")
                        {
                            objReader.BaseStream.Position = nCurrentPosition;

                            objReader.BaseStream.Position += 7;

                            int count = 0;

                            if (objStream.Position < objStream.Length - 1)
                            {
                                count = objReader.ReadInt16();
                            }

                            objReader.BaseStream.Position += count;

                            if (objStream.Position < objStream.Length - 1)
                            {
                                iTemp = objReader.ReadInt16();
                            }

                            strbName.Length = 0;

                            while (iTemp != 0 && objStream.Position < objStream.Length - 1)
                            {
                                strbName.Append((char)iTemp);
                                iTemp = objReader.ReadInt16();
                            }
                            p_strEmail = strbName.ToString();

                            if (!p_strEmail.Contains("@"))
                            {
                                p_strEmail = "";
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        EdbEngine.m_objLogFile.Debug(ex.Message);
                        EdbEngine.m_objLogFile.Debug(ex.StackTrace.ToString());
                    }
                }
                else if (p_intFlag == 24 || p_intFlag == 187 || p_intFlag == 219 || p_intFlag == 16 || p_intFlag == 155 || p_intFlag == 48)
                {
                    //Get Email
                    StringBuilder strbName = new StringBuilder();
                    //In case of unicode traverse for two byte character
                    Int64 nOldPosition = objReader.BaseStream.Position;

                    // Starts at -1, so a record shorter than two bytes leaves the email empty
                    // without entering the loop.
                    Int16 iTemp = -1;
                    if (objStream.Position < objStream.Length - 1)
                    {
                        iTemp = objReader.ReadInt16();
                    }

                    while (iTemp != 0 && objStream.Position < objStream.Length - 1)
                    {
                        strbName.Append((char)iTemp);
                        iTemp = objReader.ReadInt16();
                    }
                    p_strEmail = strbName.ToString();
                    // Only an address containing '@' is lowercased here.
                    if (p_strEmail.Contains("@"))
                    {
                        p_strEmail = p_strEmail.ToLower();
                    }

                    //In case of unicode, data contains exchange address
                    SearchCriteria objSearch1 = new SearchCriteria();
                    // Two searches for the value 64 run here, one with bIsUnicodeChar true and one
                    // with it false. Their lPosfound results are used only in the retry condition
                    // below.
                    objSearch1.i16charsTosearch = new short[] { 64 };
                    objSearch1.bIsUnicodeChar = new bool[] { true };
                    objSearch1.bsearchDir = new bool[] { true };
                    objSearch1.bResetPos = new bool[] { false };
                    objSearch1.lPosfound = null;
                    EdbHelper.searchSpecifiedChars(ref objStream, ref objReader, ref objSearch1);

                    SearchCriteria objSearch = new SearchCriteria();
                    objSearch.i16charsTosearch = new short[] { 64 };
                    objSearch.bIsUnicodeChar = new bool[] { false };
                    objSearch.bsearchDir = new bool[] { true };
                    objSearch.bResetPos = new bool[] { false };
                    objSearch.lPosfound = null;
                    EdbHelper.searchSpecifiedChars(ref objStream, ref objReader, ref objSearch);

                    //In caseof unicode, size & length may differ
                    if (!p_strEmail.Contains("@") && objSearch1.lPosfound[0] != -1 && objSearch.lPosfound[0] != -1)
                    {
                        // When the UTF-16 read gave no '@' and both searches reported a hit, the
                        // record is re-read from its start as a zero-terminated single-byte
                        // string. When the email lacks '@', a null lPosfound makes that condition
                        // throw, and the outer catch then returns false.
                        objReader.BaseStream.Position = nOldPosition;

                        strbName.Length = 0;
                        Byte bTemp = 0;
                        if (objStream.Position < objStream.Length)
                        {
                            bTemp = objReader.ReadByte();
                        }

                        while (bTemp != 0 && objStream.Position < objStream.Length)
                        {
                            strbName.Append(Char.ConvertFromUtf32(bTemp));
                            bTemp = objReader.ReadByte();
                        }
                        p_strEmail = strbName.ToString();
                        p_strEmail = p_strEmail.ToLower();
                    }
                    // True for this branch even when no address was found.
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return bResult;
        }
    }
}
