/*
 * Reads an ESE database file at the page level and builds the leaf-page index that later table
 * reads use. ReadFileHeader must run first: it fills the static EdbFileHeader sizes that
 * GetEdbPageInstance, GetLastKey and ReadTag rely on. ProcessAdvanceScan then splits the page
 * range across worker threads. Each thread loads pages, keeps the leaf pages and files each one,
 * by its last key, under its tree's object id in the EdbEngine hashtables. After every thread
 * signals, it sorts the keys and reads the catalog, mailbox and folder tables. Two stand-alone
 * decoders expand compressed column data.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Oyster.Math;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// Process-wide header values. ReadFileHeader overwrites them, so every page read uses the
    /// sizes of the file whose header was read last.
    /// </summary>
    internal static class EdbFileHeader
    {

        internal static uint m_ui32Checksum = 0;
        internal static uint m_ui32Signature = 0;
        internal static uint m_ui32FileFormatVer = 0;
        internal static uint m_ui32FileType = 0;
        internal static UInt64 m_ui64DatebaseTime = 0;
        internal static uint m_intEdbFormat = 0;
        /// <summary>
        /// Full page size in bytes, including the page header.
        /// </summary>
        internal static int m_intPageSize = 0;
        /// <summary>
        /// 80 for pages of 16384 bytes or more, otherwise 40.
        /// </summary>
        internal static int m_intHeaderSize = 0;
        /// <summary>
        /// Page size minus header size. Every EdbPage body array is allocated at this length.
        /// </summary>
        internal static int m_intPgBodySize = 0;


        internal static readonly int intBodySize = 456;
    }
    /// <summary>
    /// A value type, so GetLastKey takes it by ref to avoid copying the struct.
    /// </summary>
    internal struct EdbPage
    {

        /// <summary>
        /// The fields are filled from fixed offsets in GetEdbPageInstance. Only PageNumber moves to
        /// offset 64 on 80-byte headers.
        /// </summary>
        internal struct Header
        {
            internal int CheckSumPriority;
            internal int PageNumber;
            internal long LastModified;
            internal int PreviousPageNumber;
            internal int NextPageNumber;
            internal int FDPno;
            internal short FreePageSpace;
            internal short PageCommittedSpace;
            internal short MicFree;
            /// <summary>
            /// Read by GetLastKey as the number of tags at the end of the body. Tag 0 is treated as
            /// the common-key tag.
            /// </summary>
            internal short TagMicFree;
            internal int Flags;
        }

        internal Header m_pgHead;

        /// <summary>
        /// The page without its header, so ReadTag offsets count from the end of this array.
        /// </summary>
        internal byte[] pageBody;

        internal EdbPage(int intBodySize)
        {
            pageBody = new byte[intBodySize];

            m_pgHead = new EdbPage.Header();
        }
    }
    internal class EdbColumn
    {
        internal string m_strColName;

        internal string m_strColType;

        internal string m_strDefualt;

        //Number	of the	column order	in the	tabledef
        internal int m_i32ColOrder;

        //Number	of	the	column	offset	in a data	page
        internal int m_i32RecordOffset;

        //Column size	in	bytes
        internal int m_i32Length;



        internal int m_i32Flag;




        //True if	the	column is	a	tagged data	type
        internal bool m_blIsTagged;

        //True if	the	column is	a	varying	data	type
        internal bool m_blIsVariable;


        internal int m_intTypeId;

        internal int m_intLocale;

        internal EdbColumn()
        {
            m_i32ColOrder = 0;
            m_i32RecordOffset = 0;
            m_i32Length = 0;
            m_i32Flag = 0;
            m_intLocale = 0;
            m_blIsTagged = false;
            m_blIsVariable = false;
        }
    }

    /// <summary>
    /// Page flags of the page header.
    /// </summary>
    internal static class EdbPageType
    {
        internal const int ROOT_PAGE = 0x1;
        internal const int LEAF_PAGE = 0x2;
        /// <summary>
        /// Same bit as LEAF_PAGE.
        /// </summary>
        internal const int LEAF = 0x2;
        internal const int EMPTY = 0x8;
        internal const int SPACE_TREE = 0x20;
        internal const int INDEX = 0x40;
        internal const int LONG_VALUE = 0x80;
    }
    /// <summary>
    /// Flags of a page tag (bits 13-15).
    /// </summary>
    internal static class EdbPageTagFlag
    {
        internal const int DEFUNCT = 0x2;
        internal const int SHRINK = 0x4;
    }
    /// <summary>
    /// Masks of the key size words, whose top bits may carry flags.
    /// </summary>
    internal static class SizeMask
    {
        /// <summary>
        /// Keeps the low 13 bits of a size word. For example, 0x8005 gives a size of 5, and the
        /// flag bits above are dropped.
        /// </summary>
        internal const int COMMON_PAGE_KEY_SIZE = 0x1FFF;
        internal const int LOCAL_PAGE_KEY_SIZE = 0x1FFF;
    }
    /// <summary>
    /// Error codes of EdbException.
    /// </summary>
    internal static class EdbErrorCodes
    {
        internal const uint UNABLE_TO_READ_BRANCH_PAGE_RECORD = 0xE0000410;
        internal const uint UNABLE_TO_COMPARE_KEYS = 0xE0000411;
        internal const uint UNABLE_TO_READ_COMMON_KEY = 0xE0000412;
    }
    /// <summary>
    /// How a requested message is handed back: as the EdbMessage object or as an EML path.
    /// </summary>
    internal enum enmMessageRecoveryAs
    {
        RECOVER_AS_EDB_MESSAGE_OBJ = 0,
        RECOVER_AS_EML = 1
    }
    /// <summary>
    /// Reads the file header and pages, decodes compressed column data and runs the advance scan.
    /// </summary>
    internal class EdbHelper
    {
        /// <summary>
        /// Compared with the little-endian uint at header offset 4.
        /// </summary>
        private const uint EDB_SIGNATURE = 0x89ABCDEF;

        internal delegate void ScanStatusUpdateHandler(string p_strMessage, int p_intPer);
        /// <summary>
        /// Raised through UpdateStatus with a message and a percentage between 20 and 100.
        /// </summary>
        internal event ScanStatusUpdateHandler updateScanStatus;

        /// <summary>
        /// Reads the database file header into EdbFileHeader, with the page header and body sizes
        /// of its page size.
        /// </summary>
        /// <returns>false when the file can't be read or has no EDB signature</returns>
        internal static bool ReadFileHeader(string p_strEdbPath)
        {
            try
            {
                byte[] l_btHeader;
                using (FileStream l_objStream = new FileStream(p_strEdbPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // FileShare.ReadWrite lets the header be read while another process holds the
                    // file open for writing.
                    l_btHeader = new BinaryReader(l_objStream).ReadBytes(668);
                }
                // A short file is rejected here, before any BitConverter call can read past the
                // 668 bytes.
                if (l_btHeader.Length < 668 || BitConverter.ToUInt32(l_btHeader, 4) != EDB_SIGNATURE)
                {
                    EdbEngine.m_objLogFile.Error("Not an EDB file: " + p_strEdbPath);
                    return false;
                }
                EdbFileHeader.m_ui32Checksum = BitConverter.ToUInt32(l_btHeader, 0);
                EdbFileHeader.m_ui32Signature = BitConverter.ToUInt32(l_btHeader, 4);
                EdbFileHeader.m_ui32FileFormatVer = BitConverter.ToUInt32(l_btHeader, 8);
                EdbFileHeader.m_ui32FileType = BitConverter.ToUInt32(l_btHeader, 12);
                EdbFileHeader.m_ui64DatebaseTime = BitConverter.ToUInt64(l_btHeader, 16);
                EdbFileHeader.m_intEdbFormat = BitConverter.ToUInt32(l_btHeader, 232);
                EdbFileHeader.m_intPageSize = BitConverter.ToInt32(l_btHeader, 236);
                // A stored page size of 0 falls back to 4096, which gives a 40-byte header and a
                // 4056-byte body.
                if (EdbFileHeader.m_intPageSize == 0)
                {
                    EdbFileHeader.m_intPageSize = 4096;
                }
                // For example, a page size of 32768 gives an 80-byte header and a 32688-byte body,
                // and 8192 gives 40 and 8152.
                EdbFileHeader.m_intHeaderSize = EdbFileHeader.m_intPageSize >= 16384 ? 80 : 40;
                EdbFileHeader.m_intPgBodySize = EdbFileHeader.m_intPageSize - EdbFileHeader.m_intHeaderSize;
                return true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Reads page p_intPageNo (at file offset (n+1) * page size). A page before 1 or past the
        /// end of the file comes back empty, with no tags.
        /// </summary>
        internal static EdbPage GetEdbPageInstance(BinaryReader p_objReader, int p_intPageNo)
        {
            // Allocated before the checks, so a rejected page number still returns a zeroed page:
            // Flags 0 and TagMicFree 0.
            EdbPage l_objPage = new EdbPage(EdbFileHeader.m_intPgBodySize);
            try
            {
                byte[] l_btPage;
                // The reader is shared by the callers of one table, so seek and read stay together.
                lock (p_objReader)
                {
                    // Page 1 starts after two page-size blocks. With 8192-byte pages, page 1 is at
                    // 16384 and page 5 is at 49152.
                    long l_lngOffset = (long)(p_intPageNo + 1) * EdbFileHeader.m_intPageSize;
                    // The whole page must fit in the stream. This matches the page count of file
                    // length / page size - 2 used by ProcessAdvanceScan.
                    if (p_intPageNo < 1 || l_lngOffset + EdbFileHeader.m_intPageSize > p_objReader.BaseStream.Length)
                    {
                        return l_objPage;
                    }
                    p_objReader.BaseStream.Seek(l_lngOffset, SeekOrigin.Begin);
                    l_btPage = p_objReader.ReadBytes(EdbFileHeader.m_intPageSize);
                }
                l_objPage.m_pgHead.CheckSumPriority = BitConverter.ToInt32(l_btPage, 0);
                // On 80-byte headers the page number is a 64-bit value at offset 64, truncated to
                // int. The other fields keep their 40-byte-header offsets.
                l_objPage.m_pgHead.PageNumber = EdbFileHeader.m_intHeaderSize == 80 ? (int)BitConverter.ToInt64(l_btPage, 64) : BitConverter.ToInt32(l_btPage, 4);
                l_objPage.m_pgHead.LastModified = BitConverter.ToInt64(l_btPage, 8);
                l_objPage.m_pgHead.PreviousPageNumber = BitConverter.ToInt32(l_btPage, 16);
                l_objPage.m_pgHead.NextPageNumber = BitConverter.ToInt32(l_btPage, 20);
                l_objPage.m_pgHead.FDPno = BitConverter.ToInt32(l_btPage, 24);
                l_objPage.m_pgHead.FreePageSpace = BitConverter.ToInt16(l_btPage, 28);
                l_objPage.m_pgHead.PageCommittedSpace = BitConverter.ToInt16(l_btPage, 30);
                l_objPage.m_pgHead.MicFree = BitConverter.ToInt16(l_btPage, 32);
                l_objPage.m_pgHead.TagMicFree = BitConverter.ToInt16(l_btPage, 34);
                l_objPage.m_pgHead.Flags = BitConverter.ToInt32(l_btPage, 36);
                // Only the body is kept. Offsets into it are relative to the end of the header.
                Array.Copy(l_btPage, EdbFileHeader.m_intHeaderSize, l_objPage.pageBody, 0, EdbFileHeader.m_intPgBodySize);
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return l_objPage;
        }

        /// <summary>
        /// Hex text (either case) to bytes.
        /// </summary>
        internal static byte[] HexStringToByteArray(string p_strHex)
        {
            byte[] l_btData;
            // The parse result is not checked, so the returned array is whatever ParseHexString
            // put in its out parameter.
            EdbCalendar.ParseHexString(p_strHex, out l_btData);
            return l_btData;
        }

        /// <summary>
        /// Compressed RTF (MS-OXRTFCP) to RTF text.
        /// </summary>
        internal static bool LzfuDecoderVersion2(byte[] p_btIn, out string p_strOut)
        {
            return EdbMessage.LzfuDecoderVersion2(p_btIn, out p_strOut);
        }

        /// <summary>
        /// Passes the three refs unchanged to EdbCalendar.searchSpecifiedChars, so any reassignment
        /// made there reaches the caller.
        /// </summary>
        internal static void searchSpecifiedChars(ref Stream p_objStream, ref BinaryReader p_objReader, ref SearchCriteria p_objCriteria)
        {
            EdbCalendar.searchSpecifiedChars(ref p_objStream, ref p_objReader, ref p_objCriteria);
        }

        /// <summary>
        /// Decompresses ESE column data whose first byte is 0x18: u16 uncompressed size, then an
        /// MS-XCA plain LZ77 stream.
        /// </summary>
        /// <returns>true on success; on failure p_btOut is the input</returns>
        internal static bool DecompressWin2k3(ref byte[] p_btIn, out byte[] p_btOut)
        {
            // Set first, so any exception leaves the caller holding the input unchanged.
            p_btOut = p_btIn;
            try
            {
                // Bytes 1 and 2 hold the output size, and input reading starts at byte 3. The
                // header byte is not checked here.
                byte[] l_btOut = new byte[BitConverter.ToUInt16(p_btIn, 1)];
                int l_intIn = 3, l_intOut = 0, l_intHalfByte = 0, l_intFlagCount = 0;
                uint l_uiFlags = 0;
                while (l_intOut < l_btOut.Length)
                {
                    // Each 32-bit flag word governs the next 32 items and is read only when the
                    // previous word is used up.
                    if (l_intFlagCount == 0)
                    {
                        l_uiFlags = BitConverter.ToUInt32(p_btIn, l_intIn);
                        l_intIn += 4;
                        l_intFlagCount = 32;
                    }
                    l_intFlagCount--;
                    // Flags are consumed from bit 31 down. A 0 bit copies one literal byte, and a
                    // 1 bit reads a 16-bit match token.
                    if ((l_uiFlags & (1u << l_intFlagCount)) == 0)
                    {
                        l_btOut[l_intOut++] = p_btIn[l_intIn++];
                        continue;
                    }
                    int l_intToken = BitConverter.ToUInt16(p_btIn, l_intIn);
                    l_intIn += 2;
                    // The high 13 bits hold offset minus 1, and the low 3 bits hold the length.
                    // Token 0x0015 gives offset 3 and length 5 + 3 = 8.
                    int l_intOffset = (l_intToken >> 3) + 1;
                    int l_intLength = l_intToken & 7;
                    if (l_intLength == 7)
                    {
                        // Extended lengths share nibble bytes. The first such token reads a new
                        // byte and uses its low nibble. The next token uses the high nibble of
                        // that same byte without advancing the input.
                        if (l_intHalfByte == 0)
                        {
                            l_intHalfByte = l_intIn;
                            l_intLength = p_btIn[l_intIn++] & 0xF;
                        }
                        else
                        {
                            l_intLength = p_btIn[l_intHalfByte] >> 4;
                            l_intHalfByte = 0;
                        }
                        if (l_intLength == 15)
                        {
                            // Nibble 15 adds a byte. For example, byte 10 gives 10 + 15 + 7 + 3 =
                            // 35.
                            l_intLength = p_btIn[l_intIn++];
                            if (l_intLength == 255)
                            {
                                l_intLength = BitConverter.ToUInt16(p_btIn, l_intIn);
                                l_intIn += 2;
                                if (l_intLength == 0)
                                {
                                    l_intLength = BitConverter.ToInt32(p_btIn, l_intIn);
                                    l_intIn += 4;
                                }
                                // Byte 255 switches to a 16-bit length, or a 32-bit one when that
                                // is 0. The 22 subtracted cancels the +15 and +7 below, so u16 300
                                // gives 303 after the final +3.
                                l_intLength -= 15 + 7;
                            }
                            l_intLength += 15;
                        }
                        l_intLength += 7;
                    }
                    l_intLength += 3;
                    // The copy goes byte by byte, so an offset shorter than the length repeats
                    // earlier output. It also stops at the declared size even if the match runs
                    // further.
                    for (int l_intCopied = 0; l_intCopied < l_intLength && l_intOut < l_btOut.Length; l_intCopied++, l_intOut++)
                    {
                        l_btOut[l_intOut] = l_btOut[l_intOut - l_intOffset];
                    }
                }
                p_btOut = l_btOut;
                return true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error("DecompressWin2k3 :: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// ESE 7-bit compression: after the header byte, 7-bit values in a little-endian bit
        /// stream, one character each.
        /// </summary>
        internal static string AsciiDeCompressionAlgorithm(ref byte[] p_btIn)
        {
            // Seven payload bytes (56 bits) give 8 characters. Input of only the header byte gives
            // an empty string.
            int l_intCount = (p_btIn.Length - 1) * 8 / 7;
            char[] l_chOut = new char[l_intCount];
            for (int l_intIndex = 0; l_intIndex < l_intCount; l_intIndex++)
            {
                int l_intBit = l_intIndex * 7;
                // Character i starts at bit 7i of the payload. Character 1 uses the top bit of
                // payload byte 0 and the low 6 bits of payload byte 1.
                int l_intByte = 1 + l_intBit / 8;
                int l_intValue = p_btIn[l_intByte];
                // The second byte is added only if it exists, so the final character never reads
                // past the array.
                if (l_intByte + 1 < p_btIn.Length)
                {
                    l_intValue |= p_btIn[l_intByte + 1] << 8;
                }
                l_chOut[l_intIndex] = (char)((l_intValue >> (l_intBit % 8)) & 0x7F);
            }
            return new string(l_chOut);
        }

        /// <summary>
        /// A new .eml path in the temporary folder; "" on failure.
        /// </summary>
        internal static string GenerateEmlPath()
        {
            try
            {
                // Builds only the path, from a 32-digit GUID. The file itself is not created here.
                return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Advance scan: indexes every leaf page of the file under its table by its last key (in
        /// EdbEngine.m_hshLeafPages), on EdbEngine.g_intNoOfThreads threads, then reads the catalog
        /// and the mailbox and folder tables through that index.
        /// </summary>
        internal bool ProcessAdvanceScan(bool p_blIsPublicStore)
        {
            bool l_blResult = false;
            try
            {
                if (!ReadFileHeader(EdbEngine.m_strEdbPath))
                {
                    return false;
                }
                UpdateStatus("File header read complete", 20);

                // The minus 2 excludes the two leading page-size blocks, matching the offset
                // formula in GetEdbPageInstance.
                long l_lngPages = new FileInfo(EdbEngine.m_strEdbPath).Length / EdbFileHeader.m_intPageSize - 2;
                int l_intThreads = Math.Max(1, EdbEngine.g_intNoOfThreads);
                // Ceiling division. For 10 pages on 4 threads, each gets 3: pages 1-3, 4-6, 7-9
                // and 10-10. Surplus threads get an empty range and simply signal.
                long l_lngPerThread = (l_lngPages + l_intThreads - 1) / l_intThreads;
                ManualResetEvent[] l_arrDone = new ManualResetEvent[l_intThreads];
                for (int l_intThread = 0; l_intThread < l_intThreads; l_intThread++)
                {
                    long l_lngStart = 1 + l_intThread * l_lngPerThread;
                    l_arrDone[l_intThread] = new ManualResetEvent(false);
                    // Each thread has its own stream: a shared one would move under the others.
                    AdvScanThreadParam l_objParam = new AdvScanThreadParam(l_lngStart, Math.Min(l_lngPages, l_lngStart + l_lngPerThread - 1),
                        new FileStream(EdbEngine.m_strEdbPath, FileMode.Open, FileAccess.Read, FileShare.Read), l_arrDone[l_intThread]);
                    new Thread(ScanLeafPages) { IsBackground = true }.Start(l_objParam);
                }
                // Blocks until every thread has set its event. ScanLeafPages sets the event in
                // finally, so a failing thread cannot stall this loop.
                foreach (ManualResetEvent l_objDone in l_arrDone)
                {
                    l_objDone.WaitOne();
                }
                // The sort runs only after all threads finish, because the threads add to the same
                // hashtables in parallel.
                EdbEngine.SortAllKeysArrayLists(EdbEngine.m_hshLeafPages);

                EdbTable l_objCatalog = new EdbTable();
                l_objCatalog.m_strTableName = "MSysObjects";
                // The catalog table is read from root page 4 by name, through the index built
                // above.
                l_objCatalog.m_i32RootPgNo = 4;
                l_objCatalog.ReadTable(true);
                UpdateStatus("Catalog read complete", 40);

                if (!p_blIsPublicStore)
                {
                    EdbEngine.ReadTableLeafPages("Mailbox");
                    UpdateStatus("Mailbox repository read complete", 60);
                }
                // With 32768-byte pages on a private store, each mailbox has its own folders
                // table, named with its formatted id. Otherwise a single "Folders" table is read.
                if (!p_blIsPublicStore && EdbFileHeader.m_intPageSize == 32768)
                {
                    // The keys are copied first, because a Hashtable enumerator throws if the
                    // table changes during the loop.
                    foreach (string l_strMailboxId in new ArrayList(EdbMailbox.hshMailbox.Keys))
                    {
                        EdbEngine.ReadTableLeafPages("Folders-" + EdbMailbox.GetFormattedId(l_strMailboxId));
                    }
                }
                else
                {
                    EdbEngine.ReadTableLeafPages("Folders");
                }
                UpdateStatus("Folder repository read complete.", 100);
                l_blResult = true;
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return l_blResult;
        }

        private void UpdateStatus(string p_strMessage, int p_intPer)
        {
            // Raised on the thread running ProcessAdvanceScan, never on the scan worker threads.
            if (updateScanStatus != null)
            {
                updateScanStatus(p_strMessage, p_intPer);
            }
        }

        /// <summary>
        /// Thread body of the advance scan: adds each leaf page of its range under its tree's
        /// object id, keyed by the page's last key.
        /// </summary>
        private static void ScanLeafPages(object p_objParam)
        {
            AdvScanThreadParam l_objParam = (AdvScanThreadParam)p_objParam;
            try
            {
                BinaryReader l_objReader = new BinaryReader(l_objParam.FileStream);
                for (long l_lngPage = l_objParam.StartOffset; l_lngPage <= l_objParam.EndOffset; l_lngPage++)
                {
                    EdbPage l_objPage = GetEdbPageInstance(l_objReader, (int)l_lngPage);
                    int l_intFlags = l_objPage.m_pgHead.Flags;
                    // Keeps pages with the leaf bit set that are not empty, space-tree or index
                    // pages. A zeroed page from an out-of-range read has no flags and is skipped.
                    if ((l_intFlags & EdbPageType.LEAF_PAGE) == 0
                        || (l_intFlags & (EdbPageType.EMPTY | EdbPageType.SPACE_TREE | EdbPageType.INDEX)) != 0)
                    {
                        continue;
                    }
                    string l_strKey = GetLastKey(ref l_objPage);
                    if (string.IsNullOrEmpty(l_strKey))
                    {
                        continue;
                    }
                    // Long-value leaf pages go to their own hashtable, separate from ordinary data
                    // leaf pages.
                    Hashtable l_hshPages = (l_intFlags & EdbPageType.LONG_VALUE) != 0 ? EdbEngine.m_hshLongValuePages : EdbEngine.m_hshLeafPages;
                    // The hex key becomes an IntX, so keys of any length compare numerically. The
                    // page is filed under FDPno, the tree's object id.
                    EdbEngine.AddToCollection((int)l_lngPage, l_objPage.m_pgHead.FDPno, IntX.Parse(l_strKey, 16), ref l_hshPages);
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            finally
            {
                // Closes this thread's own stream and then signals. An exception ends the rest of
                // the range but never skips the signal.
                l_objParam.FileStream.Close();
                l_objParam.DoneEvent.Set();
            }
        }

        /// <summary>
        /// The full key (common prefix and local key) of the page's last record that is not
        /// defunct, as uppercase hex; null when there is none.
        /// </summary>
        private static string GetLastKey(ref EdbPage p_objPage)
        {
            byte[] l_btBody = p_objPage.pageBody;
            // Walks back from the highest tag, stopping before tag 0, so the first record that
            // qualifies is the last on the page.
            for (int l_intTag = p_objPage.m_pgHead.TagMicFree - 1; l_intTag >= 1; l_intTag--)
            {
                short l_i16Offset, l_i16Flag, l_i16Size, l_i16CommonOffset, l_i16CommonFlag, l_i16CommonSize;
                byte[] l_btTag = ReadTag(l_btBody, l_intTag);
                EdbTable.ScanPageTag(ref l_btTag, out l_i16Offset, out l_i16Flag, out l_i16Size);
                // Skips records too small to hold a size word, or records reaching past the body.
                if (l_i16Size < 2 || l_i16Offset + l_i16Size > l_btBody.Length)
                {
                    continue;
                }
                int l_intPos = l_i16Offset;
                // On large pages the tag flags come from the record's first word, replacing the
                // flag that ScanPageTag returned.
                if (EdbFileHeader.m_intPageSize >= 16384)
                {
                    ushort l_ui16First = BitConverter.ToUInt16(l_btBody, l_intPos);
                    l_i16Flag = (short)EdbTable.GetPageTagFlag(ref l_ui16First);
                }
                if ((l_i16Flag & EdbPageTagFlag.DEFUNCT) != 0)
                {
                    continue;
                }
                int l_intPrefix = 0;
                // With the flag set, a common-prefix length word comes first, and its masked value
                // says how many bytes come from tag 0.
                if ((l_i16Flag & EdbPageTagFlag.SHRINK) != 0)
                {
                    l_intPrefix = BitConverter.ToUInt16(l_btBody, l_intPos) & SizeMask.COMMON_PAGE_KEY_SIZE;
                    l_intPos += 2;
                }
                // The local key length follows, and the local key bytes start right after it.
                int l_intLocal = BitConverter.ToUInt16(l_btBody, l_intPos) & SizeMask.LOCAL_PAGE_KEY_SIZE;
                l_intPos += 2;
                byte[] l_btCommonTag = ReadTag(l_btBody, 0);
                EdbTable.ScanPageTag(ref l_btCommonTag, out l_i16CommonOffset, out l_i16CommonFlag, out l_i16CommonSize);
                byte[] l_btKey = new byte[l_intPrefix + l_intLocal];
                // With prefix 3 and local 5, the key is 8 bytes: 3 from tag 0's data, then 5 from
                // the record, giving 16 hex digits. If tag 0 holds fewer bytes than the prefix,
                // the rest stays zero.
                Array.Copy(l_btBody, l_i16CommonOffset, l_btKey, 0, Math.Min(l_intPrefix, (int)l_i16CommonSize));
                Array.Copy(l_btBody, l_intPos, l_btKey, l_intPrefix, l_intLocal);
                // BitConverter output is uppercase, and removing the dashes gives plain hex that
                // IntX.Parse can read.
                return BitConverter.ToString(l_btKey).Replace("-", "");
            }
            return null;
        }

        private static byte[] ReadTag(byte[] p_btBody, int p_intTag)
        {
            byte[] l_btTag = new byte[4];
            // Tags are 4 bytes each, stored backwards from the end of the body. In an 8152-byte
            // body, tag 0 is at 8148 and tag 1 is at 8144.
            Array.Copy(p_btBody, p_btBody.Length - 4 * (p_intTag + 1), l_btTag, 0, 4);
            return l_btTag;
        }
    }
}
