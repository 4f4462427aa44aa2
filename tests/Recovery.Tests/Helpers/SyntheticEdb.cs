/*
 * Builds small EDB files on disk for the recovery tests, with fixed ids and contents the tests can
 * check against. Create declares the tables, then writes folder rows and, for each item, a short
 * header row plus a full body row. The Sender, Recipients and LzfuLiterals helpers supply the
 * binary column values those rows carry. A page size of 32768 switches to a second table layout:
 * the tables have other names, there is no separate attachment table and item keys are shorter. A
 * customization callback can change or add rows before Save, and NewPath gives every file its own
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using E = PrinoVex.Recovery.Tests.Helpers.EdbFileWriter;

namespace PrinoVex.Recovery.Tests.Helpers
{
    /// <summary>
    /// Builds the synthetic EDB files of the tests: one mailbox "Mailbox - Test User" with a
    /// folder of each kind and one item in each, or a public store with one post.
    /// </summary>
    internal static class SyntheticEdb
    {
        /// <summary>
        /// Fixed ids shared with the tests, which look rows and grid entries up by them; each is 16
        /// hex digits, so eight bytes once passed through Id.
        /// </summary>
        internal const string MailboxId = "0100000000000067", TopId = "0100000000000010", InboxId = "0100000000000101",
            ContactsId = "0100000000000102", CalendarId = "0100000000000103", TasksId = "0100000000000104",
            NotesId = "0100000000000105", JournalId = "0100000000000106", PublicFolderId = "0100000000000201",
            MailId = "0100000000001001", RtfMailId = "0100000000001002", ContactId = "0100000000001003",
            AppointmentId = "0100000000001004", TaskId = "0100000000001005", NoteId = "0100000000001006",
            JournalEntryId = "0100000000001007", PostId = "0100000000001008", AttachmentId = "0100000000002001";

        /// <summary>
        /// Forty-five characters repeated 90 times, 4050 characters in all; the Inbox mail stores
        /// it as S1000, and the first window test expects the preview body to equal it exactly.
        /// </summary>
        internal static readonly string LongBody = string.Concat(Enumerable.Repeat("The quick brown fox jumps over the lazy dog. ", 90));
        /// <summary>
        /// 3000 bytes where byte i is i * 7 truncated to a byte, so index 37 holds 259 &amp; 0xFF =
        /// 3.
        /// </summary>
        internal static readonly byte[] AttachmentData = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
        /// <summary>
        /// Written through LzfuLiterals into the RTF-only mail; the window test expects that mail's
        /// preview body, trimmed, to read Hello RTF.
        /// </summary>
        internal const string RtfText = "{\\rtf1\\ansi\\par Hello RTF}";
        /// <summary>
        /// A UTC FILETIME in 100-nanosecond ticks, stored as T39 on every header and body row and
        /// reused for the appointment and task times.
        /// </summary>
        internal static readonly long SentTime = new DateTime(2010, 5, 4, 3, 2, 1, DateTimeKind.Utc).ToFileTime();

        /// <summary>
        /// Counter behind NewPath, incremented once per call.
        /// </summary>
        private static int s_intFileCount;

        /// <summary>
        /// A new file name in the temporary folder (the engine keeps its files open).
        /// </summary>
        internal static string NewPath(string p_strExtension = ".edb")
        {
            // The process id keeps separate test processes apart and the counter keeps calls
            // within one process apart, so the third call in process 1234 gives
            // synthetic-1234-3.edb in the temp folder.
            return Path.Combine(Path.GetTempPath(), "synthetic-" + System.Diagnostics.Process.GetCurrentProcess().Id + "-" + (++s_intFileCount) + p_strExtension);
        }

        /// <summary>
        /// Flat triples of column number, column name and column type for the FolderTemplate table;
        /// fixed-width columns are numbered from 1 and text or long-value columns from 256, the
        /// same split the other tables in Create follow.
        /// </summary>
        private static object[] ItemColumns()
        {
            return new object[] {
                1, "N67b0", E.Binary, 2, "Q6748", E.Binary, 3, "L3705", E.Long, 4, "L26", E.Long, 5, "L3fde", E.Long,
                6, "T39", E.Currency, 7, "T6709", E.Currency, 8, "Be1b", E.Bit, 9, "Le07", E.Long, 10, "T10c3", E.Currency,
                11, "T10c4", E.Currency, 12, "T803d", E.Currency, 13, "T803e", E.Currency, 14, "T811e", E.Currency,
                15, "T811f", E.Currency, 16, "Q674a", E.Binary, 17, "D8121", E.Double, 18, "T836e", E.Currency,
                256, "S1a", E.Text, 257, "Se1d", E.Text, 258, "S42", E.Text, 259, "S4031", E.Text, 260, "S70", E.Text,
                261, "S1000", E.LongText, 262, "N1009", E.LongBinary, 263, "N67b3", E.LongBinary, 264, "N67b4", E.LongBinary,
                265, "N67b6", E.LongBinary, 266, "S3a06", E.Text, 267, "S3a11", E.Text, 268, "S81ae", E.Text,
                269, "S3001", E.Text, 270, "S3703", E.Text, 271, "N3701", E.LongBinary, 272, "S3a16", E.Text, 273, "F6659", E.LongBinary, 274, "N1013", E.LongBinary };
        }

        /// <summary>
        /// The sender blob (N67b6): 4 bytes, name length, name, e-mail length, e-mail.
        /// </summary>
        internal static byte[] Sender(string p_strName, string p_strEmail)
        {
            // Each length is a single byte, so a name or e-mail longer than 255 characters has its
            // length stored modulo 256; ASCII encoding turns any non-ASCII character into '?'.
            return new byte[4].Concat(new[] { (byte)p_strName.Length }).Concat(Encoding.ASCII.GetBytes(p_strName))
                .Concat(new[] { (byte)p_strEmail.Length }).Concat(Encoding.ASCII.GetBytes(p_strEmail)).ToArray();
        }

        /// <summary>
        /// The recipient blob (N67b4): count, then per recipient its kind (1 To, 2 Cc), code page
        /// 1252, size, 0xD1 and the ASCII name, UTF-16 name, 0x000C and UTF-16 e-mail.
        /// </summary>
        internal static byte[] Recipients(params object[] p_arrKindNameEmail)
        {
            MemoryStream l_objBlob = new MemoryStream();
            // Arguments come in triples of kind, name and e-mail; the number of triples is written
            // as a little-endian short, followed by two zero bytes.
            l_objBlob.Write(BitConverter.GetBytes((short)(p_arrKindNameEmail.Length / 3)), 0, 2);
            l_objBlob.Write(new byte[2], 0, 2);
            for (int i = 0; i < p_arrKindNameEmail.Length; i += 3)
            {
                string l_strName = (string)p_arrKindNameEmail[i + 1], l_strEmail = (string)p_arrKindNameEmail[i + 2];
                byte[] l_btPayload = Encoding.ASCII.GetBytes(l_strName + "\0").Concat(Encoding.Unicode.GetBytes(l_strName + "\0"))
                    .Concat(new byte[] { 0x0C, 0 }).Concat(new byte[9]).Concat(Encoding.Unicode.GetBytes(l_strEmail + "\0")).Concat(new byte[4]).ToArray();
                // The kind must be passed as an int, since unboxing a byte or short argument to
                // int throws InvalidCastException.
                l_objBlob.WriteByte((byte)(int)p_arrKindNameEmail[i]);
                l_objBlob.Write(new byte[] { 0xE4, 0x04 }, 0, 2);
                // The size counts the four bytes starting with 0xD1 plus the payload, so the
                // 68-byte payload above records 72.
                l_objBlob.Write(BitConverter.GetBytes((short)(l_btPayload.Length + 4)), 0, 2);
                l_objBlob.Write(new byte[] { 0xD1, 0, 0, 0 }, 0, 4);
                l_objBlob.Write(l_btPayload, 0, l_btPayload.Length);
            }
            return l_objBlob.ToArray();
        }

        /// <summary>
        /// Compressed RTF (MS-OXRTFCP) with literals only.
        /// </summary>
        internal static byte[] LzfuLiterals(string p_strRtf)
        {
            // Every character must be ASCII; other characters become '?' before compression.
            byte[] l_btRaw = Encoding.ASCII.GetBytes(p_strRtf);
            MemoryStream l_objData = new MemoryStream();
            // Each group of up to eight raw bytes gets one control byte; a control byte of zero
            // means all eight following bytes are literals.
            for (int i = 0; i < l_btRaw.Length; i += 8)
            {
                int l_intCount = Math.Min(8, l_btRaw.Length - i);
                // A shorter last group of n bytes gets control byte 1 << n, whose only set bit
                // stands for the two-byte zero reference written after the n literals.
                l_objData.WriteByte((byte)(l_intCount < 8 ? 1 << l_intCount : 0));
                l_objData.Write(l_btRaw, i, l_intCount);
                if (l_intCount < 8)
                    l_objData.Write(new byte[] { 0, 0 }, 0, 2);
            }
            // When the text ends on a full group, one more group with control byte 1 carries just
            // that zero reference.
            if (l_btRaw.Length % 8 == 0)
                l_objData.Write(new byte[] { 1, 0, 0 }, 0, 3);
            byte[] l_btBody = l_objData.ToArray();
            // The 16-byte header holds four little-endian ints: body length plus 12, raw length,
            // 0x75465A4C and zero. RtfText's 26 bytes form groups of 8, 8, 8 and 2, giving a
            // 32-byte body (3 × 9 + 1 + 2 + 2) and header values 44 and 26.
            return BitConverter.GetBytes(l_btBody.Length + 12).Concat(BitConverter.GetBytes(l_btRaw.Length))
                .Concat(BitConverter.GetBytes(0x75465A4C)).Concat(new byte[4]).Concat(l_btBody).ToArray();
        }

        /// <summary>
        /// Arguments are flat name and value pairs; names must be strings, values may be null, and
        /// a repeated name keeps its last value.
        /// </summary>
        internal static Dictionary<string, object> Row(params object[] p_arrNameValue)
        {
            Dictionary<string, object> l_dicRow = new Dictionary<string, object>();
            for (int i = 0; i < p_arrNameValue.Length; i += 2)
                l_dicRow[(string)p_arrNameValue[i]] = p_arrNameValue[i + 1];
            return l_dicRow;
        }

        /// <summary>
        /// Every id column, such as Q6748, Q6764 or N67b0, is written as the bytes this returns.
        /// </summary>
        internal static byte[] Id(string p_strHex) { return E.Hex(p_strHex); }

        /// <summary>
        /// The values of an item's row in a table (its N67b0 is the item id), for a customization
        /// to change.
        /// </summary>
        internal static Dictionary<string, object> ItemRow(E p_objEdb, string p_strTable, string p_strId)
        {
            // Single throws unless exactly one row of the table has an N67b0 equal to the id's
            // bytes. The returned dictionary is that entry's own Item2, so changing it changes the
            // row held by p_objEdb.
            return p_objEdb.Find(p_strTable).Values.Single(v => v.Item2.ContainsKey("N67b0") && ((byte[])v.Item2["N67b0"]).SequenceEqual(Id(p_strId))).Item2;
        }

        /// <summary>
        /// Writes the private store (or, with p_blPublic, the public store) for a page size.
        /// p_objCustomize may add rows before the file is saved.
        /// </summary>
        internal static string Create(int p_intPageSize, bool p_blPublic = false, Action<E> p_objCustomize = null)
        {
            E l_objEdb = new E(p_intPageSize);
            // Only a page size of exactly 32768 selects the second layout; any other size, such as
            // 4096 or 8192, uses the first.
            bool l_blLarge = p_intPageSize == 32768;
            l_objEdb.AddTable("Mailbox", null, 1, "Q6764", E.Binary, 2, "L3602", E.Long, 256, "S3001", E.Text, 257, "S6773", E.Text);
            // Private stores on 32768-byte pages keep folders in Folders-1-67; public stores, and
            // all smaller pages, use Folders.
            string l_strFolderTable = l_blLarge && !p_blPublic ? "Folders-1-67" : "Folders";
            l_objEdb.AddTable(l_strFolderTable, null, 1, "Q6748", E.Binary, 2, "Q6749", E.Binary, 3, "Q6764", E.Binary, 4, "L3601", E.Long,
                256, "S3001", E.Text, 257, "S3613", E.Text);
            l_objEdb.AddTable("FolderTemplate", null, ItemColumns());
            // The body table holding full item rows is Msg on smaller pages and Body-1-67 or
            // Body-1-201 on 32768-byte pages.
            string l_strBody = l_blLarge ? (p_blPublic ? "Body-1-201" : "Body-1-67") : "Msg";
            l_objEdb.AddTable(l_strBody, "FolderTemplate");
            // Only the first layout gets the separate 1-23 attachment table; on 32768-byte pages
            // the attachment row goes into the body table instead.
            if (!l_blLarge)
            {
                l_objEdb.AddTable("1-23", null, 1, "Q3f88", E.Binary, 2, "L3705", E.Long, 3, "Te06", E.Currency,
                    256, "S3707", E.Text, 257, "S3703", E.Text, 258, "N3702", E.Binary, 259, "N3701", E.LongBinary, 260, "S3712", E.Text);
            }
            int l_intSeq = 0;
            // Keys are 0x7F followed by a big-endian counter shared by all mailbox, folder and
            // header rows of this file, so the first key is 7F 00 00 00 01 and no two repeat.
            Func<byte[]> l_objKey = () => new byte[] { 0x7F }.Concat(E.BigEndian((uint)++l_intSeq)).ToArray();
            // Body and attachment rows are keyed by 0x7F plus the item id's bytes, with a trailing
            // 0x08 only on smaller pages.
            Func<string, byte[]> l_objItemKey = id => new byte[] { 0x7F }.Concat(Id(id)).Concat(l_blLarge ? new byte[0] : new byte[] { 0x08 }).ToArray();
            Action<string, string, string, string> l_objFolder = (id, parent, name, cls) =>
                l_objEdb.AddRow(l_strFolderTable, l_objKey(), Row("Q6748", Id(id), "Q6749", Id(parent), "Q6764", p_blPublic ? null : Id(MailboxId),
                    "L3601", 1, "S3001", name, "S3613", cls));
            Action<string, string, Dictionary<string, object>> l_objItem = (folder, id, values) =>
            {
                // On smaller pages each folder has its own header table named 1- plus the last
                // three digits of its id, so InboxId gives 1-101; on 32768-byte pages one
                // MsgHeader table per store holds every header row.
                string l_strView = l_blLarge ? (p_blPublic ? "MsgHeader-1-201" : "MsgHeader-1-67") : "1-" + folder.Substring(13);
                // values must hold S1a or the lookup throws; Se1d and S42 default to empty, and
                // Be1b is true only when the item has an N67b3 value, which among the standard
                // items is only the Inbox mail.
                Dictionary<string, object> l_dicView = Row("Q6748", Id(folder), "N67b0", Id(id), "S1a", values["S1a"], "Se1d", values.ContainsKey("Se1d") ? values["Se1d"] : "",
                    "S42", values.ContainsKey("S42") ? values["S42"] : "", "T39", SentTime, "Be1b", values.ContainsKey("N67b3"));
                l_objEdb.AddRow(l_strView, l_objKey(), l_dicView);
                // The caller's dictionary itself then gains the id, folder and time columns and
                // becomes the full body row.
                values["N67b0"] = Id(id);
                values["Q6748"] = Id(folder);
                values["T39"] = SentTime;
                l_objEdb.AddRow(l_strBody, l_objItemKey(id), values);
            };
            if (p_blPublic)
            {
                // IPM_SUBTREE and NON_IPM_SUBTREE hang off 0100000000000001, an id no written row
                // defines, and Public Posts sits under IPM_SUBTREE.
                l_objFolder("0100000000000006", "0100000000000001", "IPM_SUBTREE", "IPF.Note");
                l_objFolder("0100000000000009", "0100000000000001", "NON_IPM_SUBTREE", "IPF.Note");
                l_objFolder(PublicFolderId, "0100000000000006", "Public Posts", "IPF.Note");
                // The header table is added after the folders and before the post is written into
                // it.
                l_objEdb.AddTable(l_blLarge ? "MsgHeader-1-201" : "1-201", "FolderTemplate");
                l_objItem(PublicFolderId, PostId, Row("S1a", "IPM.Post", "Se1d", "Welcome post", "S42", "Admin", "S1000", "Posted to the public folder."));
            }
            else
            {
                l_objEdb.AddRow("Mailbox", l_objKey(), Row("Q6764", Id(MailboxId), "L3602", 7, "S3001", "Mailbox - Test User", "S6773", "Test User"));
                // Top of Information Store has the same parent as the public subtrees, and the six
                // standard folders below all point at TopId.
                l_objFolder(TopId, "0100000000000001", "Top of Information Store", "IPF.Note");
                string[] l_arrClasses = { "IPF.Note", "IPF.Contact", "IPF.Appointment", "IPF.Task", "IPF.StickyNote", "IPF.Journal" };
                string[] l_arrFolders = { InboxId, ContactsId, CalendarId, TasksId, NotesId, JournalId };
                string[] l_arrNames = { "Inbox", "Contacts", "Calendar", "Tasks", "Notes", "Journal" };
                for (int i = 0; i < 6; i++)
                {
                    l_objFolder(l_arrFolders[i], TopId, l_arrNames[i], l_arrClasses[i]);
                    if (!l_blLarge)
                        l_objEdb.AddTable("1-" + l_arrFolders[i].Substring(13), "FolderTemplate");
                }
                if (l_blLarge)
                    l_objEdb.AddTable("MsgHeader-1-67", "FolderTemplate");
                // N67b3 is the attachment id followed by four zero bytes, which also makes Be1b
                // true on this mail's header row.
                l_objItem(InboxId, MailId, Row("S1a", "IPM.Note", "Se1d", "Quarterly report", "S42", "Alice Sender", "T836e", SentTime,
                    "N67b6", Sender("Alice Sender", "alice@example.com"),
                    "N67b4", Recipients(1, "Bob To", "bob@example.com", 2, "Carol Cc", "carol@example.com"),
                    "S1000", new E.Lv(LongBody), "N67b3", Id(AttachmentId + "00000000")));
                // The attachment row uses the item key form; the 1-23 version also carries an
                // N3702 value and names its file under S3707 instead of S3001.
                if (l_blLarge)
                    l_objEdb.AddRow(l_strBody, l_objItemKey(AttachmentId), Row("Q674a", Id(AttachmentId), "L3705", 1, "S3001", "report.bin", "S3703", ".bin",
                        "N3701", new E.Lv(AttachmentData)));
                else
                    l_objEdb.AddRow("1-23", l_objItemKey(AttachmentId), Row("Q3f88", Id(AttachmentId), "L3705", 1, "S3707", "report.bin", "S3703", ".bin",
                        "N3702", new byte[] { 0x2A, 0x86 }, "N3701", new E.Lv(AttachmentData)));
                l_objItem(InboxId, RtfMailId, Row("S1a", "IPM.Note", "Se1d", "Rich text only", "S42", "Dave Rtf", "N1009", LzfuLiterals(RtfText)));
                l_objItem(ContactsId, ContactId, Row("S1a", "IPM.Contact", "Se1d", "Erin Contact", "S3a06", "Erin", "S3a11", "Contact",
                    "S81ae", "erin@example.com", "S3a16", "Example Corp", "S3001", "Contact, Erin"));
                l_objItem(CalendarId, AppointmentId, Row("S1a", "IPM.Appointment", "Se1d", "Planning meeting", "S1000", "Agenda",
                    "T10c3", SentTime, "T10c4", SentTime + 36000000000L, "T803d", SentTime, "T803e", SentTime + 36000000000L));
                l_objItem(TasksId, TaskId, Row("S1a", "IPM.Task", "Se1d", "Write tests", "T811e", SentTime, "T811f", SentTime, "D8121", 0.5));
                l_objItem(NotesId, NoteId, Row("S1a", "IPM.StickyNote", "Se1d", "Sticky", "S1000", "Remember the milk"));
                l_objItem(JournalId, JournalEntryId, Row("S1a", "IPM.Activity", "Se1d", "Phone call", "S42", "Frank Journal", "S1000", "Called Frank"));
            }
            // The callback sees every standard table and row and can add more before the single
            // Save.
            if (p_objCustomize != null)
                p_objCustomize(l_objEdb);
            string l_strPath = NewPath();
            l_objEdb.Save(l_strPath);
            return l_strPath;
        }
    }
}
