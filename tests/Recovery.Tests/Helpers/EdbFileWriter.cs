/*
 * Builds synthetic ESE database files for the tests in two phases. AddTable and AddRow only record
 * tables, columns and row values, and Save does all of the encoding and layout. Save first encodes
 * every row, which also fills each table's long-value rows, then writes each table's tree and its
 * long-value tree. The catalog comes last because its rows need every root page and every
 * long-value object id. Pages are kept in a list indexed by page number, which Reserve and PutPage
 * grow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PrinoVex.Recovery.Tests.Helpers
{
    /// <summary>
    /// Writes small ESE database files in the layout the engine reads: file header, catalog at
    /// page 4, one B+ tree per table (a root leaf, or a root branch over linked leaves) and a
    /// long-value tree per table that holds long values.
    /// </summary>
    internal class EdbFileWriter
    {
        /// <summary>
        /// These are the column type codes written into the catalog, and FixedSize uses them to
        /// pick a column's fixed length.
        /// </summary>
        internal const int Bit = 1, Long = 4, Currency = 5, Single = 6, Double = 7, Binary = 9, Text = 10,
            LongBinary = 11, LongText = 12;

        /// <summary>A value stored in the table's long-value tree.</summary>
        internal class Lv
        {
            internal byte[] Data;
            internal Lv(byte[] p_btData) { Data = p_btData; }
            internal Lv(string p_strText) { Data = Encoding.Unicode.GetBytes(p_strText); }
        }

        internal class Column
        {
            /// <summary>
            /// The Id decides where a column goes when a row is encoded: ids up to 127 are fixed,
            /// 128 to 255 are variable, and 256 and up are tagged. Length is the fixed size from
            /// FixedSize, or 0 for any other column.
            /// </summary>
            internal int Id, Type, Length;
            internal string Name;
        }

        internal class Table
        {
            internal string Name, Template;
            internal int ObjId, Root, LvObjId, LvRoot;
            internal List<Column> Columns = new List<Column>();
            /// <summary>
            /// Each entry holds a row's key, its values by column name and its last fixed column
            /// id, and is kept until Save encodes it into Rows.
            /// </summary>
            internal List<Tuple<byte[], Dictionary<string, object>, int>> Values = new List<Tuple<byte[], Dictionary<string, object>, int>>();
            internal List<KeyValuePair<byte[], byte[]>> Rows = new List<KeyValuePair<byte[], byte[]>>();
            /// <summary>
            /// Long-value rows are filled while the rows are encoded, and are written later as a
            /// tree of their own.
            /// </summary>
            internal List<KeyValuePair<byte[], byte[]>> LvRows = new List<KeyValuePair<byte[], byte[]>>();
            internal int ExtraVarColumns;
        }

        private readonly int m_intPageSize;
        /// <summary>
        /// This is the number of page-header bytes before the first record: 80 for pages of 16384
        /// bytes or more, otherwise 40.
        /// </summary>
        private readonly int m_intHeader;
        private readonly List<Table> m_lstTables = new List<Table>();
        private readonly List<byte[]> m_lstPages = new List<byte[]>();
        /// <summary>
        /// Table object ids count up from 10 in the order tables are added; long-value trees get
        /// their ids later, in Save, after all the tables.
        /// </summary>
        private int m_intNextObjId = 10;
        private uint m_uiNextLid = 1;
        /// <summary>
        /// This is the largest long-value chunk in bytes. With 1000, a 2500-byte value is stored as
        /// chunks of 1000, 1000 and 500 at offsets 0, 1000 and 2000.
        /// </summary>
        internal int LvChunkSize = 1000;
        /// <summary>
        /// Long-value branch separators one byte past the next leaf's first key, so a search for
        /// that key lands on the leaf before it.
        /// </summary>
        internal bool LvSeparatorsPastFirstKey;

        internal EdbFileWriter(int p_intPageSize)
        {
            m_intPageSize = p_intPageSize;
            m_intHeader = p_intPageSize >= 16384 ? 80 : 40;
        }

        private bool Large { get { return m_intPageSize >= 16384; } }

        internal Table AddTable(string p_strName, string p_strTemplate = null, params object[] p_arrColumns)
        {
            Table l_objTable = new Table { Name = p_strName, Template = p_strTemplate, ObjId = m_intNextObjId++ };
            for (int i = 0; i < p_arrColumns.Length; i += 3)
            {
                l_objTable.Columns.Add(new Column { Id = (int)p_arrColumns[i], Name = (string)p_arrColumns[i + 1], Type = (int)p_arrColumns[i + 2] });
            }
            foreach (Column l_objCol in l_objTable.Columns)
            {
                l_objCol.Length = FixedSize(l_objCol);
            }
            m_lstTables.Add(l_objTable);
            return l_objTable;
        }

        private static int FixedSize(Column p_objCol)
        {
            switch (p_objCol.Type)
            {
                case Bit: return 1;
                case Long: case Single: return 4;
                case Currency: case Double: return 8;
                // A binary column is fixed at 8 bytes only when its id is in the fixed range;
                // text, long and other unlisted types have no fixed length.
                case Binary: return p_objCol.Id < 128 ? 8 : 0;
                default: return 0;
            }
        }

        internal Table Find(string p_strName)
        {
            return m_lstTables.First(t => t.Name == p_strName);
        }

        /// <summary>
        /// Adds a row to a table; values by column name (int, long, bool, double, float, byte[],
        /// string, Lv). Columns come from the table's template when it has one; only the fixed
        /// columns up to p_intLastFixed are written when it is given.
        /// </summary>
        internal void AddRow(string p_strTable, byte[] p_btKey, Dictionary<string, object> p_dicValues, int p_intLastFixed = 127)
        {
            // Nothing is encoded here; the row is only recorded, so tables can gain rows in any
            // order before Save.
            Find(p_strTable).Values.Add(Tuple.Create(p_btKey, p_dicValues, p_intLastFixed));
        }

        private byte[] EncodeData(Table p_objTable, List<Column> p_lstCols, Dictionary<string, object> p_dicValues, int p_intLastFixed)
        {
            MemoryStream l_objFixed = new MemoryStream(), l_objVar = new MemoryStream(), l_objTagged = new MemoryStream();
            // The record's last fixed id is the highest column id not above p_intLastFixed, and
            // fixed columns past the limit are left out entirely.
            List<Column> l_lstFixed = p_lstCols.Where(c => c.Id <= p_intLastFixed).OrderBy(c => c.Id).ToList();
            // Variable columns are always written, whether present or not, while tagged columns
            // are written only when the row has a value for them.
            List<Column> l_lstVar = p_lstCols.Where(c => c.Id >= 128 && c.Id < 256).OrderBy(c => c.Id).ToList();
            List<Column> l_lstTagged = p_lstCols.Where(c => c.Id >= 256 && p_dicValues.ContainsKey(c.Name)).OrderBy(c => c.Id).ToList();
            foreach (Column l_objCol in l_lstFixed)
            {
                object l_objValue;
                p_dicValues.TryGetValue(l_objCol.Name, out l_objValue);
                // A missing fixed value is written as zeros of the column's length.
                byte[] l_btValue = l_objValue == null ? new byte[l_objCol.Length] : Encode(l_objValue);
                l_objFixed.Write(l_btValue, 0, l_objCol.Length);
            }
            int l_intLastFixed = l_lstFixed.Count == 0 ? 0 : l_lstFixed.Last().Id;
            // One zeroed byte is written per eight fixed column ids; a last fixed id of 9 gives 2
            // bytes.
            int l_intBitmap = (l_intLastFixed + 7) / 8;
            // With no variable columns the record claims 127, the id just below the variable
            // range.
            int l_intLastVar = l_lstVar.Count == 0 ? 127 : l_lstVar.Last().Id;
            List<byte[]> l_lstVarData = new List<byte[]>();
            foreach (Column l_objCol in l_lstVar)
            {
                object l_objValue;
                l_lstVarData.Add(p_dicValues.TryGetValue(l_objCol.Name, out l_objValue) ? Encode(l_objValue) : null);
            }
            // Each variable column gets a 16-bit running end offset, and a missing value sets the
            // top bit over the unchanged end. Values of 4 and 6 bytes followed by a missing one
            // give 4, 10 and 0x800A.
            ushort l_ui16End = 0;
            foreach (byte[] l_btValue in l_lstVarData)
            {
                if (l_btValue == null)
                {
                    WriteU16(l_objVar, (ushort)(0x8000 | l_ui16End));
                    continue;
                }
                l_ui16End += (ushort)l_btValue.Length;
                WriteU16(l_objVar, l_ui16End);
            }
            foreach (byte[] l_btValue in l_lstVarData.Where(v => v != null))
            {
                l_objVar.Write(l_btValue, 0, l_btValue.Length);
            }
            List<byte[]> l_lstTagData = new List<byte[]>();
            List<bool> l_lstTagFlag = new List<bool>();
            foreach (Column l_objCol in l_lstTagged)
            {
                object l_objValue = p_dicValues[l_objCol.Name];
                byte l_btFlag = 0;
                byte[] l_btValue;
                // A long value moves to the table's long-value tree, and the record keeps only its
                // 4-byte id behind flag byte 0x04.
                if (l_objValue is Lv)
                {
                    l_btFlag = 0x04;
                    l_btValue = BitConverter.GetBytes(AddLongValue(p_objTable, ((Lv)l_objValue).Data));
                }
                else
                {
                    l_btValue = Encode(l_objValue);
                }
                // On large pages every tagged value carries a leading flag byte. On small pages
                // only long values do, and there the 0x4000 bit in the offset entry marks it.
                bool l_blFlag = Large || l_btFlag != 0;
                l_lstTagFlag.Add(!Large && l_blFlag);
                l_lstTagData.Add(l_blFlag ? new[] { l_btFlag }.Concat(l_btValue).ToArray() : l_btValue);
            }
            // Offsets count from the start of the tagged area, so the first value begins after one
            // 4-byte id-and-offset entry per tagged column.
            int l_intOffset = 4 * l_lstTagged.Count;
            for (int i = 0; i < l_lstTagged.Count; i++)
            {
                WriteU16(l_objTagged, (ushort)l_lstTagged[i].Id);
                WriteU16(l_objTagged, (ushort)(l_intOffset | (l_lstTagFlag[i] ? 0x4000 : 0)));
                l_intOffset += l_lstTagData[i].Length;
            }
            foreach (byte[] l_btValue in l_lstTagData)
            {
                l_objTagged.Write(l_btValue, 0, l_btValue.Length);
            }
            MemoryStream l_objData = new MemoryStream();
            l_objData.WriteByte((byte)l_intLastFixed);
            l_objData.WriteByte((byte)l_intLastVar);
            // Two one-byte ids are followed by the offset where the variable offsets begin: 4 plus
            // the fixed data plus the bitmap, for example 4 + 12 + 2 = 18.
            WriteU16(l_objData, (ushort)(4 + l_objFixed.Length + l_intBitmap));
            l_objFixed.WriteTo(l_objData);
            l_objData.Write(new byte[l_intBitmap], 0, l_intBitmap);
            l_objVar.WriteTo(l_objData);
            l_objTagged.WriteTo(l_objData);
            return l_objData.ToArray();
        }

        private static byte[] Encode(object p_objValue)
        {
            if (p_objValue is int) return BitConverter.GetBytes((int)p_objValue);
            if (p_objValue is long) return BitConverter.GetBytes((long)p_objValue);
            if (p_objValue is bool) return new[] { (byte)((bool)p_objValue ? 0xFF : 0) };
            if (p_objValue is double) return BitConverter.GetBytes((double)p_objValue);
            if (p_objValue is float) return BitConverter.GetBytes((float)p_objValue);
            if (p_objValue is string) return Encoding.Unicode.GetBytes((string)p_objValue);
            // True is stored as 0xFF and false as 0; any other value must already be a byte array.
            return (byte[])p_objValue;
        }

        /// <summary>
        /// Stores a long value in chunks (key = LID big-endian + offset big-endian); returns the LID.
        /// </summary>
        private uint AddLongValue(Table p_objTable, byte[] p_btData)
        {
            uint l_uiLid = m_uiNextLid++;
            // The first row, keyed by the bare id, holds the value 1 followed by the total length;
            // each chunk's key appends its big-endian offset to the id.
            p_objTable.LvRows.Add(new KeyValuePair<byte[], byte[]>(BigEndian(l_uiLid), BitConverter.GetBytes(1).Concat(BitConverter.GetBytes(p_btData.Length)).ToArray()));
            for (int l_intPos = 0; l_intPos < p_btData.Length; l_intPos += LvChunkSize)
            {
                byte[] l_btChunk = p_btData.Skip(l_intPos).Take(LvChunkSize).ToArray();
                p_objTable.LvRows.Add(new KeyValuePair<byte[], byte[]>(BigEndian(l_uiLid).Concat(BigEndian((uint)l_intPos)).ToArray(), l_btChunk));
            }
            return l_uiLid;
        }

        internal static byte[] BigEndian(uint p_uiValue)
        {
            // On a little-endian machine the reversal gives big-endian bytes, whose byte order
            // matches numeric order in keys.
            return BitConverter.GetBytes(p_uiValue).Reverse().ToArray();
        }

        internal static byte[] Hex(string p_strHex)
        {
            return Enumerable.Range(0, p_strHex.Length / 2).Select(i => Convert.ToByte(p_strHex.Substring(2 * i, 2), 16)).ToArray();
        }

        private static void WriteU16(Stream p_objStream, ushort p_ui16Value)
        {
            p_objStream.Write(BitConverter.GetBytes(p_ui16Value), 0, 2);
        }

        /// <summary>
        /// Lays out every tree and writes the file.
        /// </summary>
        internal void Save(string p_strPath)
        {
            // Pages 0 to 4 are held empty so the catalog can go at page 4; page 0 is never
            // written, and the header copies take its place in the file.
            for (int i = 0; i < 5; i++)
            {
                m_lstPages.Add(null);
            }
            // Every row is encoded before any tree is written, which fills LvRows so that the
            // long-value trees and their catalog rows exist when they are needed.
            foreach (Table l_objTable in m_lstTables)
            {
                // A table with a template takes its column definitions from the template table,
                // which must exist.
                List<Column> l_lstCols = l_objTable.Template != null ? Find(l_objTable.Template).Columns : l_objTable.Columns;
                foreach (Tuple<byte[], Dictionary<string, object>, int> l_objRow in l_objTable.Values)
                    l_objTable.Rows.Add(new KeyValuePair<byte[], byte[]>(l_objRow.Item1, EncodeData(l_objTable, l_lstCols, l_objRow.Item2, l_objRow.Item3)));
            }
            foreach (Table l_objTable in m_lstTables)
            {
                l_objTable.Root = WriteTree(l_objTable.ObjId, l_objTable.Rows, 0, -1);
                if (l_objTable.LvRows.Count > 0)
                {
                    // A long-value tree gets an object id only when the table has long values.
                    l_objTable.LvObjId = m_intNextObjId++;
                    l_objTable.LvRoot = WriteTree(l_objTable.LvObjId, l_objTable.LvRows, 0x80, -1);
                }
            }
            // The catalog rows go in as object 2, with the root forced to the page 4 held above.
            WriteTree(2, CatalogRows(), 0, 4);
            MemoryStream l_objFile = new MemoryStream();
            byte[] l_btHeader = new byte[m_intPageSize];
            // The header page is filled at fixed offsets: 236 holds the page size, and 232 holds a
            // value that differs between small and large pages.
            BitConverter.GetBytes(0x89ABCDEF).CopyTo(l_btHeader, 4);
            BitConverter.GetBytes(0x620).CopyTo(l_btHeader, 8);
            BitConverter.GetBytes(3).CopyTo(l_btHeader, 52);
            BitConverter.GetBytes(Large ? 0x11 : 0x0B).CopyTo(l_btHeader, 232);
            BitConverter.GetBytes(m_intPageSize).CopyTo(l_btHeader, 236);
            l_objFile.Write(l_btHeader, 0, m_intPageSize);
            // Two copies of the header come first, so page n lies at byte offset (n + 1) times the
            // page size; page 4 is at 40960 for 8192-byte pages.
            l_objFile.Write(l_btHeader, 0, m_intPageSize);
            for (int l_intPage = 1; l_intPage < m_lstPages.Count; l_intPage++)
            {
                byte[] l_btPage = m_lstPages[l_intPage] ?? new byte[m_intPageSize];
                l_objFile.Write(l_btPage, 0, m_intPageSize);
            }
            File.WriteAllBytes(p_strPath, l_objFile.ToArray());
        }

        private List<KeyValuePair<byte[], byte[]>> CatalogRows()
        {
            List<KeyValuePair<byte[], byte[]>> l_lstRows = new List<KeyValuePair<byte[], byte[]>>();
            foreach (Table l_objTable in m_lstTables)
            {
                // A templated table's row names the table, leaves the second name absent and names
                // the template third; other tables name only themselves, followed by
                // ExtraVarColumns empty names.
                string[] l_arrNames = l_objTable.Template != null ? new[] { l_objTable.Name, null, l_objTable.Template }
                    : new[] { l_objTable.Name }.Concat(Enumerable.Repeat("", l_objTable.ExtraVarColumns)).ToArray();
                // Type 1 rows describe a table and its root page, type 2 rows a column with its
                // type and fixed length, and type 4 rows the long-value tree's object id and root.
                l_lstRows.Add(CatalogRow(l_objTable.ObjId, 1, l_objTable.ObjId, l_objTable.Root, 0, l_arrNames));
                foreach (Column l_objCol in l_objTable.Columns)
                {
                    l_lstRows.Add(CatalogRow(l_objTable.ObjId, 2, l_objCol.Id, l_objCol.Type, l_objCol.Length, l_objCol.Name));
                }
                if (l_objTable.LvRows.Count > 0)
                {
                    l_lstRows.Add(CatalogRow(l_objTable.ObjId, 4, l_objTable.LvObjId, l_objTable.LvRoot, 0, "LV"));
                }
            }
            return l_lstRows;
        }

        private KeyValuePair<byte[], byte[]> CatalogRow(int p_intObjId, short p_i16Type, int p_intId, int p_intColtypOrPage, int p_intSpace, params string[] p_arrNames)
        {
            MemoryStream l_objData = new MemoryStream();
            l_objData.WriteByte(7);
            // The last fixed id is 7, and the last variable id is 127 plus the number of names, so
            // one name gives 128.
            l_objData.WriteByte((byte)(127 + p_arrNames.Length));
            // Variable offsets start after the 4-byte record header, 26 bytes of fixed data and
            // one bitmap byte, which makes 31. The fixed data is the object id, the 16-bit type
            // and then five ints.
            WriteU16(l_objData, 4 + 26 + 1);
            foreach (int l_intValue in new[] { p_intObjId })
                l_objData.Write(BitConverter.GetBytes(l_intValue), 0, 4);
            l_objData.Write(BitConverter.GetBytes(p_i16Type), 0, 2);
            foreach (int l_intValue in new[] { p_intId, p_intColtypOrPage, p_intSpace, 0, 0 })
                l_objData.Write(BitConverter.GetBytes(l_intValue), 0, 4);
            l_objData.WriteByte(0);
            ushort l_ui16End = 0;
            foreach (string l_strName in p_arrNames)
            {
                if (l_strName == null)
                {
                    WriteU16(l_objData, (ushort)(0x8000 | l_ui16End));
                    continue;
                }
                l_ui16End += (ushort)l_strName.Length;
                WriteU16(l_objData, l_ui16End);
            }
            foreach (string l_strName in p_arrNames.Where(n => n != null))
            {
                byte[] l_btName = Encoding.ASCII.GetBytes(l_strName);
                l_objData.Write(l_btName, 0, l_btName.Length);
            }
            // The catalog key is the byte 0x7F followed by the object id, the type and the id,
            // each as 4 big-endian bytes.
            byte[] l_btKey = new byte[] { 0x7F }.Concat(BigEndian((uint)p_intObjId)).Concat(BigEndian((uint)p_i16Type)).Concat(BigEndian((uint)p_intId)).ToArray();
            return new KeyValuePair<byte[], byte[]>(l_btKey, l_objData.ToArray());
        }

        /// <summary>
        /// Writes one tree (rows sorted by key): a root leaf, or leaves under a root branch.
        /// Returns the root page number (p_intRoot when given).
        /// </summary>
        private int WriteTree(int p_intObjId, List<KeyValuePair<byte[], byte[]>> p_lstRows, int p_intExtraFlags, int p_intRoot)
        {
            List<KeyValuePair<byte[], byte[]>> l_lstRows = p_lstRows.OrderBy(r => BitConverter.ToString(r.Key)).ToList();
            List<List<byte[]>> l_lstLeaves = new List<List<byte[]>> { new List<byte[]>() };
            List<byte[]> l_lstFirstKeys = new List<byte[]>();
            // Usage starts at 4 for tag slot 0, which PutPage leaves unused. Each record adds its
            // length plus a 4-byte tag, and a record that would pass the page size less the header
            // starts a new leaf.
            int l_intUsed = 4;
            foreach (KeyValuePair<byte[], byte[]> l_objRow in l_lstRows)
            {
                // A record is its 16-bit key length, then the key, then the data.
                byte[] l_btRecord = BitConverter.GetBytes((ushort)l_objRow.Key.Length).Concat(l_objRow.Key).Concat(l_objRow.Value).ToArray();
                if (l_intUsed + l_btRecord.Length + 4 > m_intPageSize - m_intHeader)
                {
                    l_lstLeaves.Add(new List<byte[]>());
                    l_intUsed = 4;
                }
                if (l_lstLeaves.Last().Count == 0)
                    l_lstFirstKeys.Add(l_objRow.Key);
                l_lstLeaves.Last().Add(l_btRecord);
                l_intUsed += l_btRecord.Length + 4;
            }
            // When everything fits on one page, that page is the root itself, written with flags
            // 0x3 at p_intRoot or at a newly reserved page.
            if (l_lstLeaves.Count == 1)
            {
                return PutPage(p_intRoot, p_intObjId, 0x3 | p_intExtraFlags, l_lstLeaves[0], 0, 0);
            }
            int l_intRoot = p_intRoot > 0 ? p_intRoot : Reserve();
            int[] l_arrPages = l_lstLeaves.Select(l => Reserve()).ToArray();
            List<byte[]> l_lstBranch = new List<byte[]>();
            for (int i = 0; i < l_lstLeaves.Count; i++)
            {
                // Leaves are chained to their neighbours by page number; the first leaf has 0 as
                // its previous page and the last has 0 as its next.
                PutPage(l_arrPages[i], p_intObjId, 0x2 | p_intExtraFlags, l_lstLeaves[i], i > 0 ? l_arrPages[i - 1] : 0, i + 1 < l_arrPages.Length ? l_arrPages[i + 1] : 0);
                // Each branch entry is a separator followed by the leaf's page number. The
                // separator is the next leaf's first key, and the last entry's separator is empty.
                byte[] l_btSeparator = i + 1 < l_lstLeaves.Count ? l_lstFirstKeys[i + 1] : new byte[0];
                if (LvSeparatorsPastFirstKey && (p_intExtraFlags & 0x80) != 0 && l_btSeparator.Length > 0)
                    l_btSeparator = l_btSeparator.Concat(new byte[] { 0xFF }).ToArray();
                l_lstBranch.Add(BitConverter.GetBytes((ushort)l_btSeparator.Length).Concat(l_btSeparator).Concat(BitConverter.GetBytes(l_arrPages[i])).ToArray());
            }
            // The branch root gets flags 0x5, and p_intExtraFlags adds 0x80 to every page of a
            // long-value tree.
            return PutPage(l_intRoot, p_intObjId, 0x5 | p_intExtraFlags, l_lstBranch, 0, 0);
        }

        private int Reserve()
        {
            m_lstPages.Add(null);
            return m_lstPages.Count - 1;
        }

        private int PutPage(int p_intPage, int p_intObjId, int p_intFlags, List<byte[]> p_lstRecords, int p_intPrev, int p_intNext)
        {
            // A page number of 0 or less takes the next free number, which is how the -1 from Save
            // is handled.
            if (p_intPage <= 0)
                p_intPage = Reserve();
            byte[] l_btPage = new byte[m_intPageSize];
            BitConverter.GetBytes(p_intPage).CopyTo(l_btPage, 4);
            BitConverter.GetBytes(p_intPrev).CopyTo(l_btPage, 16);
            BitConverter.GetBytes(p_intNext).CopyTo(l_btPage, 20);
            BitConverter.GetBytes(p_intObjId).CopyTo(l_btPage, 24);
            BitConverter.GetBytes((short)(p_lstRecords.Count + 1)).CopyTo(l_btPage, 34);
            BitConverter.GetBytes(p_intFlags).CopyTo(l_btPage, 36);
            if (m_intHeader == 80)
                BitConverter.GetBytes((long)p_intPage).CopyTo(l_btPage, 64);
            int l_intOffset = 0;
            for (int i = 0; i < p_lstRecords.Count; i++)
            {
                // Records are packed from the end of the header, while tags grow back from the
                // page end, each holding the record's length and then its offset from the header
                // end. On an 8192-byte page record 0's tag is at 8184, which leaves slot 0 at 8188
                // as zeros.
                p_lstRecords[i].CopyTo(l_btPage, m_intHeader + l_intOffset);
                int l_intTag = m_intPageSize - 4 * (i + 2);
                BitConverter.GetBytes((ushort)p_lstRecords[i].Length).CopyTo(l_btPage, l_intTag);
                BitConverter.GetBytes((ushort)l_intOffset).CopyTo(l_btPage, l_intTag + 2);
                l_intOffset += p_lstRecords[i].Length;
            }
            // The list grows far enough to reach the page, which covers a page number given before
            // it was reserved.
            while (m_lstPages.Count <= p_intPage)
                m_lstPages.Add(null);
            m_lstPages[p_intPage] = l_btPage;
            return p_intPage;
        }
    }
}
