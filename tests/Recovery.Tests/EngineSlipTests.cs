/*
 * Regression tests that read well-formed synthetic EDB files and check that decoded values come
 * out right. Most tests pass SyntheticEdb.Create a callback that edits tables, columns or rows
 * before the file is written, then scan the mailbox and read one item through its folder. Two
 * tests call lower-level pieces directly: the LZFu decoder and the PrinoVexDictEnum enumerator.
 * Some state is static (EdbEngine.VerifyUnicode, EdbMessage.m_hshMessageMap,
 * EDBPublicFolder.hshEDBPublicFolder), so a test that changes a static setting restores it in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PrinoVex.Recovery.Edb;
using PrinoVex.Recovery.Tests.Helpers;
using Xunit;
using E = PrinoVex.Recovery.Tests.Helpers.EdbFileWriter;

namespace PrinoVex.Recovery.Tests
{
    /// <summary>
    /// Faults that gave wrong results on well-formed EDB files.
    /// </summary>
    public class EngineSlipTests : EngineTestBase
    {
        [Fact]
        public void Lzfu_PresetDictionaryHoldsCrLf()
        {
            // A reference to preset bytes 168-169, then the end marker at write position 209.
            byte[] l_btLzfu = { 17, 0, 0, 0, 2, 0, 0, 0, 0x4C, 0x5A, 0x46, 0x75, 0, 0, 0, 0, 0x03, 0x0A, 0x80, 0x0D, 0x10 };
            string l_strRtf;
            // Header: compressed size 17, raw size 2, the ASCII magic "LZFu" and a CRC field of
            // zero. Control byte 0x03 marks the next two tokens as references. 0x0A80 gives offset
            // 0x0A8 = 168 and length 0 + 2 = 2, so CRLF is copied from the preset dictionary. The
            // write position is then 207 + 2 = 209, which 0x0D10 names (offset 0x0D1 = 209, length
            // 2), ending the stream.
            Assert.True(EdbHelper.LzfuDecoderVersion2(l_btLzfu, out l_strRtf));
            Assert.Equal("\r\n", l_strRtf);
        }

        [Theory]
        [InlineData(4096)]
        [InlineData(32768)]
        public void Task_FixedDoublePercentComplete(int p_intPageSize)
        {
            EdbMailbox l_objMailbox = ScanMailbox(SyntheticEdb.Create(p_intPageSize));
            EdbTask l_objTask;
            Assert.True(Folder(l_objMailbox, SyntheticEdb.TasksId).GetTask(SyntheticEdb.TaskId, out l_objTask));
            // The task's completion is stored in a double-typed column. At both page sizes it must
            // come back as the whole percentage 50.
            Assert.Equal(50, l_objTask.PercentComplete);
        }

        [Fact]
        public void BodyTable_MessageRowWithoutL3705_IsRead_AndANonMessageRowFails()
        {
            const string l_strId = "0100000000001009";
            // At the 32768 page size the message is written into the MsgHeader-1-67 and Body-1-67
            // tables. Its body row has no L3705 value, and this must not stop the body from being
            // read.
            string l_strPath = SyntheticEdb.Create(32768, false, w =>
            {
                w.AddRow("MsgHeader-1-67", E.Hex("7F00001009"), new System.Collections.Generic.Dictionary<string, object> {
                    { "Q6748", E.Hex(SyntheticEdb.InboxId) }, { "N67b0", E.Hex(l_strId) }, { "S1a", "IPM.Note" }, { "Se1d", "No method" } });
                w.AddRow("Body-1-67", E.Hex("7F" + l_strId), new System.Collections.Generic.Dictionary<string, object> {
                    { "N67b0", E.Hex(l_strId) }, { "Q6748", E.Hex(SyntheticEdb.InboxId) }, { "S1a", "IPM.Note" }, { "S1000", "Short body" } }, 2);
            });
            EdbFolder l_objInbox = Folder(ScanMailbox(l_strPath), SyntheticEdb.InboxId);
            EdbMessage l_objMessage;
            Assert.True(l_objInbox.GetMessageAsObject(l_strId, false, out l_objMessage));
            Assert.Equal("Short body", l_objMessage.m_strMessageBody);
            // The attachment's id names a row that is not a message. The read must fail and must
            // also leave no entry for it in the static m_hshMessageMap cache.
            Assert.False(l_objInbox.GetMessageAsObject(SyntheticEdb.AttachmentId, false, out l_objMessage));
            Assert.False(EdbMessage.m_hshMessageMap.Contains(SyntheticEdb.AttachmentId));
        }

        [Fact]
        public void ContactList_FolderIdColumnHoldsTheFolder()
        {
            DataTable l_dtabContacts = Folder(ScanMailbox(SyntheticEdb.Create(8192)), SyntheticEdb.ContactsId).GetFolderItems();
            // Every row of the list GetFolderItems returns must carry the id of the folder it was
            // read from, not some other id.
            Assert.Equal(SyntheticEdb.ContactsId, l_dtabContacts.Rows[0]["Folder Id"]);
        }

        [Fact]
        public void AttachmentTable_PartialRead_StoresNoOtherColumnsValue()
        {
            EdbMessage l_objMessage;
            Assert.True(Folder(ScanMailbox(SyntheticEdb.Create(4096)), SyntheticEdb.InboxId).GetMessageAsObject(SyntheticEdb.MailId, true, out l_objMessage));
            EdbAttachment l_objAttachment = l_objMessage.objAttachment.Cast<EdbAttachment>().Single();
            Assert.Equal("report.bin", l_objAttachment.m_strAttachmentFileName);
            // With the second argument true, the attachment is read only partly. Its file name
            // must still be its own and not another column's value, and no data bytes are expected
            // (null and empty are both accepted).
            Assert.True(l_objAttachment.m_btAttachmentData == null || l_objAttachment.m_btAttachmentData.Length == 0);
        }

        [Fact]
        public void Catalog_EmptyTemplateTableName_KeepsTheTableReadable()
        {
            // The Mailbox table gets ExtraVarColumns = 2. The mailbox name must still be read from
            // that table.
            EdbMailbox l_objMailbox = ScanMailbox(SyntheticEdb.Create(4096, false, w => w.Find("Mailbox").ExtraVarColumns = 2));
            Assert.Equal("Mailbox - Test User", l_objMailbox.strMailBoxName);
        }

        [Fact]
        public void VariableColumnOfAnotherType_ConsumesItsBytes()
        {
            EdbMailbox l_objMailbox = ScanMailbox(SyntheticEdb.Create(4096, false, w =>
            {
                E.Table l_objTable = w.Find("Mailbox");
                // Variable columns have ids from 128 up, and their values are laid out in id
                // order. Moving the name to 129 and adding N6705 at 128 puts four bytes of another
                // type ahead of it, which the reader must step over to reach the name.
                l_objTable.Columns.Single(c => c.Name == "S3001").Id = 129;
                l_objTable.Columns.Add(new E.Column { Id = 128, Name = "N6705", Type = E.LongBinary });
                l_objTable.Values[0].Item2["N6705"] = new byte[] { 1, 2, 3, 4 };
            }));
            Assert.Equal("Mailbox - Test User", l_objMailbox.strMailBoxName);
        }

        [Fact]
        public void Edb2003_UnexpectedErrorIsAFailure()
        {
            EdbEngine l_objEngine = Open(SyntheticEdb.Create(4096));
            // The listener throws while the store is being opened. InitPrivateStore must report
            // the failure as false rather than let the exception escape.
            l_objEngine.RecoveryStatusUpdateEvent += (m, p) => { throw new InvalidOperationException("listener failed"); };
            Assert.False(l_objEngine.InitPrivateStore());
        }

        [Theory]
        [InlineData(4096)]
        [InlineData(32768)]
        public void HtmlBodyColumn_IsReadAsUtf8(int p_intPageSize)
        {
            string l_strPath = SyntheticEdb.Create(p_intPageSize, false, w =>
            {
                foreach (string l_strId in new[] { SyntheticEdb.NoteId, SyntheticEdb.JournalEntryId })
                {
                    // On the 32768 layout the item values live in Body-1-67, otherwise in Msg.
                    // S1000 is removed so the note and journal bodies come only from the UTF-8
                    // bytes in N1013.
                    Dictionary<string, object> l_dicRow = SyntheticEdb.ItemRow(w, p_intPageSize == 32768 ? "Body-1-67" : "Msg", l_strId);
                    l_dicRow.Remove("S1000");
                    l_dicRow["N1013"] = Encoding.UTF8.GetBytes("Gr\u00fc\u00dfe");
                }
            });
            EdbMailbox l_objMailbox = ScanMailbox(l_strPath);
            EdbNote l_objNote;
            Assert.True(Folder(l_objMailbox, SyntheticEdb.NotesId).GetNote(SyntheticEdb.NoteId, out l_objNote));
            Assert.Equal("Gr\u00fc\u00dfe", l_objNote.strBody);
            EdbJounal l_objJournal;
            Assert.True(Folder(l_objMailbox, SyntheticEdb.JournalId).GetJournal(SyntheticEdb.JournalEntryId, out l_objJournal));
            Assert.Equal("Gr\u00fc\u00dfe", l_objJournal.strBody);
        }

        [Fact]
        public void SenderAndRecipients_AddressOnlySender_Utf8SenderName_WideCharacterInAName()
        {
            string l_strPath = SyntheticEdb.Create(4096, false, w =>
            {
                Dictionary<string, object> l_dicMail = SyntheticEdb.ItemRow(w, "Msg", SyntheticEdb.MailId);
                // The sender has an empty name and only an address, and the address must still be
                // found.
                l_dicMail["N67b6"] = SyntheticEdb.Sender("", "zed@example.com");
                // The recipient's name holds a CJK character and a surrogate-pair character, and
                // must not throw the address out of step.
                l_dicMail["N67b4"] = SyntheticEdb.Recipients(1, "Bob \u9234\uD83D\uDE00", "bob@example.com");
                Dictionary<string, object> l_dicRtfMail = SyntheticEdb.ItemRow(w, "Msg", SyntheticEdb.RtfMailId);
                byte[] l_btName = Encoding.UTF8.GetBytes("Zo\u00eb");
                // Sender blob: four zero bytes, a one-byte length (4, since "Zoë" takes four bytes
                // in UTF-8), the name bytes and a closing zero. L3fde = 65001, the UTF-8 code
                // page, so the name must decode as UTF-8.
                l_dicRtfMail["N67b6"] = new byte[4].Concat(new[] { (byte)l_btName.Length }).Concat(l_btName).Concat(new byte[] { 0 }).ToArray();
                l_dicRtfMail["L3fde"] = 65001;
                SyntheticEdb.ItemRow(w, "1-101", SyntheticEdb.RtfMailId)["S42"] = "";
            });
            EdbFolder l_objInbox = Folder(ScanMailbox(l_strPath), SyntheticEdb.InboxId);
            EdbMessage l_objMessage;
            Assert.True(l_objInbox.GetMessageAsObject(SyntheticEdb.MailId, false, out l_objMessage));
            Assert.Equal("zed@example.com", l_objMessage.From.strEmail);
            Assert.Equal("bob@example.com", l_objMessage.To.Single().strEmail);
            Assert.True(l_objInbox.GetMessageAsObject(SyntheticEdb.RtfMailId, false, out l_objMessage));
            Assert.Equal("Zo\u00eb", l_objMessage.From.strName);

            // A message table without the code page column still gives the sender.
            l_strPath = SyntheticEdb.Create(4096, false, w => w.Find("FolderTemplate").Columns.Single(c => c.Name == "L3fde").Name = "L3fdd");
            Assert.True(Folder(ScanMailbox(l_strPath), SyntheticEdb.InboxId).GetMessageAsObject(SyntheticEdb.MailId, false, out l_objMessage));
            Assert.Equal("alice@example.com", l_objMessage.From.strEmail);
        }

        [Fact]
        public void Appointment_CyrillicSubject_AndAnAttendeeWithWideCharacters()
        {
            string l_strPath = SyntheticEdb.Create(4096, false, w =>
            {
                Dictionary<string, object> l_dicRow = SyntheticEdb.ItemRow(w, "Msg", SyntheticEdb.AppointmentId);
                l_dicRow.Remove("Se1d");
                l_dicRow["S70"] = "\u0412\u0441\u0442\u0440\u0435\u0447\u0430";
                l_dicRow["N67b4"] = SyntheticEdb.Recipients(1, "Bob \u9234\uD83D\uDE00", "bob@example.com");
            });
            // VerifyUnicode is static and shared by every test, so it is turned off only for this
            // read and set back to true in finally, even when an assertion fails.
            EdbEngine.VerifyUnicode = false;
            try
            {
                EdbCalendar l_objAppointment;
                Assert.True(Folder(ScanMailbox(l_strPath), SyntheticEdb.CalendarId).GetCalendar(SyntheticEdb.AppointmentId, out l_objAppointment));
                Assert.Equal("\u0412\u0441\u0442\u0440\u0435\u0447\u0430", l_objAppointment.Subject);
                Assert.Equal("bob@example.com", l_objAppointment.Attendees.Cast<Jaldenex.Prinovex.net.Attendee>().Single().EmailID);
            }
            finally
            {
                EdbEngine.VerifyUnicode = true;
            }
        }

        [Fact]
        public void Contact_LaterAddressColumnKeepsAValidAddress_AndAChildNameOfTenOrMoreBytes()
        {
            string l_strPath = SyntheticEdb.Create(4096, false, w =>
            {
                // Ids 275 and 276 are at or above 256, so these are tagged columns, stored apart
                // from the fixed and variable ones.
                w.Find("FolderTemplate").Columns.Add(new E.Column { Id = 275, Name = "S8013", Type = E.Text });
                w.Find("FolderTemplate").Columns.Add(new E.Column { Id = 276, Name = "MS3a58", Type = E.Text });
                Dictionary<string, object> l_dicRow = SyntheticEdb.ItemRow(w, "Msg", SyntheticEdb.ContactId);
                l_dicRow["S8013"] = "Erin at work";
                // MS3a58 is two leading bytes, then both children's names run together. Per the
                // test name, the first name takes ten or more bytes (Christopher, 11), and the
                // reader must split it from "Ann" and join the two with a comma.
                l_dicRow["MS3a58"] = new byte[] { 0x0C, 0x1A }.Concat(Encoding.ASCII.GetBytes("ChristopherAnn")).ToArray();
            });
            EdbContact l_objContact;
            Assert.True(Folder(ScanMailbox(l_strPath), SyntheticEdb.ContactsId).GetContact(SyntheticEdb.ContactId, out l_objContact));
            // S8013 holds text that is not an address. It must not replace the address already
            // read for Email1Address.
            Assert.Equal("erin@example.com", l_objContact.Email1Address);
            Assert.Equal("Christopher,Ann", l_objContact.Children);
        }

        [Fact]
        public void PublicContact_WithoutABusinessCity_KeepsItsPostalCode()
        {
            const string l_strFolderId = "0100000000000202", l_strContactId = "0100000000001010";
            // A public store (second argument true) gets a contacts folder, its 1-202 table built
            // from FolderTemplate, an index row, and a Msg row with the postal code in S80e1 but
            // nothing in S80db.
            string l_strPath = SyntheticEdb.Create(8192, true, w =>
            {
                w.Find("FolderTemplate").Columns.Add(new E.Column { Id = 278, Name = "S80db", Type = E.Text });
                w.Find("FolderTemplate").Columns.Add(new E.Column { Id = 277, Name = "S80e1", Type = E.Text });
                w.AddRow("Folders", E.Hex("7F000000A0"), SyntheticEdb.Row("Q6748", SyntheticEdb.Id(l_strFolderId), "Q6749", SyntheticEdb.Id("0100000000000006"),
                    "L3601", 1, "S3001", "Public Contacts", "S3613", "IPF.Contact"));
                w.AddTable("1-202", "FolderTemplate");
                w.AddRow("1-202", E.Hex("7F000000A1"), SyntheticEdb.Row("Q6748", SyntheticEdb.Id(l_strFolderId), "N67b0", SyntheticEdb.Id(l_strContactId), "S1a", "IPM.Contact", "Se1d", "Pat"));
                w.AddRow("Msg", E.Hex("7F" + l_strContactId + "08"), SyntheticEdb.Row("N67b0", SyntheticEdb.Id(l_strContactId), "Q6748", SyntheticEdb.Id(l_strFolderId),
                    "S1a", "IPM.Contact", "S3a06", "Pat", "S80e1", "12345"));
            });
            EdbEngine l_objEngine = Open(l_strPath);
            Assert.True(l_objEngine.InitPublicStore());
            // InitPublicStore fills the static hshEDBPublicFolder table. Its first entry's
            // PublicFolders is looked up by the new folder's id.
            EdbFolder l_objFolder = (EdbFolder)((EDBPublicFolder)EDBPublicFolder.hshEDBPublicFolder[0]).PublicFolders[l_strFolderId];
            l_objFolder.GetFolderItems();
            EdbContact l_objContact;
            Assert.True(l_objFolder.GetContact(l_strContactId, out l_objContact));
            Assert.Equal("12345", l_objContact.BusinessAddressPostalCode);
        }

        [Fact]
        public void LongValueChunkOnTheNextLeaf_IsGathered()
        {
            EdbMessage l_objMessage;
            // LvSeparatorsPastFirstKey changes how the long-value tree's separator keys are laid
            // out, so that per the test name a chunk of the body sits on the next leaf. The whole
            // body must still be gathered, not cut at the leaf's end.
            Assert.True(Folder(ScanMailbox(SyntheticEdb.Create(4096, false, w => w.LvSeparatorsPastFirstKey = true)), SyntheticEdb.InboxId)
                .GetMessageAsObject(SyntheticEdb.MailId, false, out l_objMessage));
            Assert.Equal(SyntheticEdb.LongBody, l_objMessage.m_strMessageBody);
        }

        [Fact]
        public void SeparatorKeyLongerThanTheSearchKey_LeadsToTheRightLeaf()
        {
            string l_strPath = SyntheticEdb.Create(4096, false, w =>
            {
                // Two large rows before the mail: the second, with an 11-byte key that sorts
                // before the mail's 10-byte key, starts the mail's leaf.
                string l_strPadding = new string('x', 1500);
                w.AddRow("Msg", E.Hex("7F0100000000000FFF08"), SyntheticEdb.Row("S1a", "IPM.Note", "S1000", l_strPadding));
                w.AddRow("Msg", E.Hex("7F0100000000001000000000"), SyntheticEdb.Row("S1a", "IPM.Note", "S1000", l_strPadding));
            });
            EdbMessage l_objMessage;
            // The search for the mail's key must still descend to the leaf that holds it, past a
            // separator key longer than the search key.
            Assert.True(Folder(ScanMailbox(l_strPath), SyntheticEdb.InboxId).GetMessageAsObject(SyntheticEdb.MailId, false, out l_objMessage));
            Assert.Equal("Quarterly report", l_objMessage.strSubject);
        }

        [Fact]
        public void DictionaryEnumerator_SkipsAnEmptyDictionary_RestartsAfterReset_AndClearsWithoutKeyLists()
        {
            // The empty middle dictionary must be skipped, giving keys 1 then 3.
            Dictionary<int, int>[] l_arrDicts = { new Dictionary<int, int> { { 1, 10 } }, new Dictionary<int, int>(), new Dictionary<int, int> { { 3, 30 } } };
            PrinoVexDictEnum<int, int> l_objEnum = new PrinoVexDictEnum<int, int>(l_arrDicts);
            // Two passes check that Reset starts the walk again at the first dictionary.
            for (int l_intPass = 0; l_intPass < 2; l_intPass++)
            {
                List<int> l_lstKeys = new List<int>();
                while (l_objEnum.MoveNext())
                    l_lstKeys.Add(((KeyValuePair<int, int>)l_objEnum.Current).Key);
                Assert.Equal(new[] { 1, 3 }, l_lstKeys);
                l_objEnum.Reset();
            }
            // Clear must empty every underlying dictionary, not only the one the enumerator last
            // stood on.
            l_objEnum.Clear();
            Assert.All(l_arrDicts, d => Assert.Empty(d));
        }

        [Fact]
        public void TaggedBitColumn_SetsHasAttachment()
        {
            // Moving Be1b to id 300 makes it a tagged column (ids from 256 up), so the attachment
            // flag is read from the tagged area.
            string l_strPath = SyntheticEdb.Create(8192, false, w => w.Find("FolderTemplate").Columns.Single(c => c.Name == "Be1b").Id = 300);
            DataTable l_dtabInbox = Folder(ScanMailbox(l_strPath), SyntheticEdb.InboxId).GetFolderItems();
            // The list's "Has Attachment" cell holds the text "True", not a bool. The row is found
            // with a DataTable.Select filter on its Id.
            Assert.Equal("True", l_dtabInbox.Select("Id = '" + SyntheticEdb.MailId + "'")[0]["Has Attachment"]);
        }
    }
}
