/*
 * Checks the engine against synthetic EDB files built at page sizes 4096, 8192 and 32768, which
 * cover both the small-page and the large-page layouts of the file writer. The tests cover the
 * private store's folder tree and the items in each folder. They also cover the fields read back
 * from mail and from each other item kind, the advance scan, and the public store. The rest check
 * that a file which is not an EDB is rejected and that three decompressors give the expected
 * output for fixed inputs.
 */
using System.Data;
using System.Linq;
using PrinoVex.Recovery.Edb;
using PrinoVex.Recovery.Tests.Helpers;
using Xunit;

namespace PrinoVex.Recovery.Tests
{
    public class EngineTests : EngineTestBase
    {
        [Theory]
        [InlineData(4096)]
        [InlineData(8192)]
        [InlineData(32768)]
        public void PrivateStore_MailboxFolderTree(int p_intPageSize)
        {
            EdbMailbox l_objMailbox = ScanMailbox(SyntheticEdb.Create(p_intPageSize));
            Assert.Equal("Mailbox - Test User", l_objMailbox.strMailBoxName);
            // The mailbox's first subfolder is the top of the tree; its children are compared by
            // name after sorting, so the order the engine stores them in does not matter.
            EdbFolder l_objTop = (EdbFolder)l_objMailbox.MailBoxFolders[l_objMailbox.alistSubFolderIds[0]];
            Assert.Equal(SyntheticEdb.TopId, l_objTop.strFolderID);
            Assert.Equal(new[] { "Calendar", "Contacts", "Inbox", "Journal", "Notes", "Tasks" },
                l_objTop.alistSubFolderIds.Cast<string>().Select(id => ((EdbFolder)l_objMailbox.MailBoxFolders[id]).strFolderName).OrderBy(n => n));
        }
    
        [Theory]
        [InlineData(4096)]
        [InlineData(8192)]
        [InlineData(32768)]
        public void FolderItems_OneItemInEachFolder(int p_intPageSize)
        {
            EdbMailbox l_objMailbox = ScanMailbox(SyntheticEdb.Create(p_intPageSize));
            // The inbox holds two mails, a plain one and one with an RTF body; every other folder
            // must hold exactly one item, which Single enforces.
            Assert.Equal(new[] { SyntheticEdb.MailId, SyntheticEdb.RtfMailId },
                Folder(l_objMailbox, SyntheticEdb.InboxId).GetFolderItems().Rows.Cast<DataRow>().Select(r => (string)r["Id"]).OrderBy(i => i));
            // Each pair is a folder id followed by the id of the only item expected in that
            // folder.
            foreach (string[] l_arrFolderItem in new[] { new[] { SyntheticEdb.ContactsId, SyntheticEdb.ContactId }, new[] { SyntheticEdb.CalendarId, SyntheticEdb.AppointmentId },
                new[] { SyntheticEdb.TasksId, SyntheticEdb.TaskId }, new[] { SyntheticEdb.NotesId, SyntheticEdb.NoteId }, new[] { SyntheticEdb.JournalId, SyntheticEdb.JournalEntryId } })
            {
                DataTable l_dtabItems = Folder(l_objMailbox, l_arrFolderItem[0]).GetFolderItems();
                Assert.Equal(l_arrFolderItem[1], (string)l_dtabItems.Rows.Cast<DataRow>().Single()["Id"]);
            }
        }

        [Theory]
        [InlineData(4096)]
        [InlineData(8192)]
        [InlineData(32768)]
        public void GetMessageAsObject_SubjectSenderRecipientsBodyAttachment(int p_intPageSize)
        {
            EdbMailbox l_objMailbox = ScanMailbox(SyntheticEdb.Create(p_intPageSize));
            EdbMessage l_objMessage;
            Assert.True(Folder(l_objMailbox, SyntheticEdb.InboxId).GetMessageAsObject(SyntheticEdb.MailId, false, out l_objMessage));
            Assert.Equal("Quarterly report", l_objMessage.strSubject);
            Assert.Equal("alice@example.com", l_objMessage.From.strEmail);
            Assert.Equal("bob@example.com", l_objMessage.To.Single().strEmail);
            Assert.Equal("carol@example.com", l_objMessage.CC.Single().strEmail);
            Assert.Equal(SyntheticEdb.LongBody, l_objMessage.m_strMessageBody);
            // There must be exactly one attachment, with its file name and every byte of its data
            // intact.
            EdbAttachment l_objAttachment = l_objMessage.objAttachment.Cast<EdbAttachment>().Single();
            Assert.Equal("report.bin", l_objAttachment.m_strAttachmentFileName);
            Assert.Equal(SyntheticEdb.AttachmentData, l_objAttachment.m_btAttachmentData);
            // For the second inbox mail only the RTF body is checked.
            Assert.True(Folder(l_objMailbox, SyntheticEdb.InboxId).GetMessageAsObject(SyntheticEdb.RtfMailId, false, out l_objMessage));
            Assert.Equal(SyntheticEdb.RtfText, l_objMessage.RTFBody);
        }

        [Theory]
        [InlineData(4096)]
        [InlineData(8192)]
        [InlineData(32768)]
        public void GetItems_ContactAppointmentTaskNoteJournal(int p_intPageSize)
        {
            EdbMailbox l_objMailbox = ScanMailbox(SyntheticEdb.Create(p_intPageSize));
            EdbContact l_objContact;
            // Each item kind is fetched from its own folder by id and checked through a single
            // field.
            Assert.True(Folder(l_objMailbox, SyntheticEdb.ContactsId).GetContact(SyntheticEdb.ContactId, out l_objContact));
            Assert.Equal("erin@example.com", l_objContact.Email1Address);
            EdbCalendar l_objAppointment;
            Assert.True(Folder(l_objMailbox, SyntheticEdb.CalendarId).GetCalendar(SyntheticEdb.AppointmentId, out l_objAppointment));
            Assert.Equal("Planning meeting", l_objAppointment.Subject);
            EdbTask l_objTask;
            Assert.True(Folder(l_objMailbox, SyntheticEdb.TasksId).GetTask(SyntheticEdb.TaskId, out l_objTask));
            Assert.Equal("Write tests", l_objTask.strSubject);
            EdbNote l_objNote;
            Assert.True(Folder(l_objMailbox, SyntheticEdb.NotesId).GetNote(SyntheticEdb.NoteId, out l_objNote));
            Assert.Equal("Remember the milk", l_objNote.strBody);
            EdbJounal l_objJournal;
            Assert.True(Folder(l_objMailbox, SyntheticEdb.JournalId).GetJournal(SyntheticEdb.JournalEntryId, out l_objJournal));
            Assert.Equal("Phone call", l_objJournal.strSubject);
        }
    
        [Theory]
        [InlineData(4096)]
        [InlineData(8192)]
        [InlineData(32768)]
        public void AdvanceScan_GivesTheSameTreeAndItems(int p_intPageSize)
        {
            EdbMailbox l_objMailbox = ScanMailbox(SyntheticEdb.Create(p_intPageSize), true);
            // The advance scan fills the static leaf-page table; in every collection the element
            // count must equal the count of its first local-key list.
            Assert.True(EdbEngine.m_hshLeafPages.Count > 0);
            Assert.All(EdbEngine.m_hshLeafPages.Values.Cast<LeafNodeDictionaryCollection<Oyster.Math.IntX, int>>(), c => Assert.Equal(c.m_arlLocalKeys[0].Count, c.Count));
            // Seven folders means the top folder and its six children, as in the normal scan.
            Assert.Equal(7, l_objMailbox.MailBoxFolders.Count);
            EdbMessage l_objMessage;
            Assert.True(Folder(l_objMailbox, SyntheticEdb.InboxId).GetMessageAsObject(SyntheticEdb.MailId, false, out l_objMessage));
            Assert.Equal("Quarterly report", l_objMessage.strSubject);
        }

        [Theory]
        [InlineData(4096, false)]
        [InlineData(8192, false)]
        [InlineData(32768, false)]
        [InlineData(32768, true)]
        public void PublicStore_FolderTreeAndPost(int p_intPageSize, bool p_blAdvance)
        {
            // The public-store file is built with the second argument true; the advance scan is
            // tried only with 32768-byte pages.
            EdbEngine l_objEngine = Open(SyntheticEdb.Create(p_intPageSize, true), p_blAdvance);
            Assert.True(l_objEngine.InitPublicStore());
            // The store entry sits under key 0 in the static public-folder table, and both ids
            // must be among its subfolders.
            EDBPublicFolder l_objStore = (EDBPublicFolder)EDBPublicFolder.hshEDBPublicFolder[0];
            Assert.Contains("0100000000000006", l_objStore.alistSubFolderIds.Cast<string>());
            Assert.Contains("0100000000000009", l_objStore.alistSubFolderIds.Cast<string>());
            EdbFolder l_objFolder = (EdbFolder)l_objStore.PublicFolders[SyntheticEdb.PublicFolderId];
            Assert.Equal("Public Posts", l_objFolder.strFolderName);
            Assert.Equal(SyntheticEdb.PostId, (string)l_objFolder.GetFolderItems().Rows.Cast<DataRow>().Single()["Id"]);
        }

        [Fact]
        public void CreateEdbInstance_OfAFileThatIsNotAnEdb_IsNull()
        {
            string l_strPath = SyntheticEdb.NewPath();
            // The file is 16384 bytes of zeros, and neither the normal open nor the advance-scan
            // open may return an engine.
            System.IO.File.WriteAllBytes(l_strPath, new byte[16384]);
            Assert.Null(Open(l_strPath));
            Assert.Null(Open(l_strPath, true));
        }

        [Fact]
        public void Decompressors_GiveTheKnownOutput()
        {
            // LZ77: "ab", then a match of offset 2 and length 20 (length nibble 10).
            byte[] l_btLz77 = { 0x18, 22, 0, 0, 0, 0, 0x20, (byte)'a', (byte)'b', 0x0F, 0, 0x0A };
            byte[] l_btOut;
            // Decompression reads a ref array. The 22 output bytes are the two literals plus the
            // 20-byte match, which copies from two bytes back and so repeats "ab" ten more times,
            // eleven times in all.
            Assert.True(EdbHelper.DecompressWin2k3(ref l_btLz77, out l_btOut));
            Assert.Equal(string.Concat(Enumerable.Repeat("ab", 11)), System.Text.Encoding.ASCII.GetString(l_btOut));
            // 7-bit: "Hi!" packed as 0x48 | 0x69 << 7 | 0x21 << 14.
            byte[] l_btSevenBit = { 0x10, 0xC8, 0x74, 0x08 };
            // Worked: 0x48 + 0x69*128 + 0x21*16384 = 0x0874C8, which is stored little-endian as C8
            // 74 08 after the leading byte.
            Assert.Equal("Hi!", EdbHelper.AsciiDeCompressionAlgorithm(ref l_btSevenBit));
            // LZFu: a reference to the preset's "{\rtf1", the literal '}', then the end marker.
            byte[] l_btLzfu = { 18, 0, 0, 0, 7, 0, 0, 0, 0x4C, 0x5A, 0x46, 0x75, 0, 0, 0, 0, 0x05, 0x00, 0x04, (byte)'}', 0x0D, 0x60 };
            string l_strRtf;
            // The decoder returns its text through an out string; the six preset characters plus
            // the one literal give "{\rtf1}".
            Assert.True(EdbHelper.LzfuDecoderVersion2(l_btLzfu, out l_strRtf));
            Assert.Equal("{\\rtf1}", l_strRtf);
        }
    }
}
