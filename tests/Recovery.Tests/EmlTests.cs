/*
 * Checks that GetMessageAsEML turns a message from a synthetic EDB file into MIME text that
 * MimeKit can load, with headers, body and attachment intact. Each test builds a file with
 * SyntheticEdb.Create, optionally edits rows through the callback before the file is written,
 * scans the mailbox, then asks the Inbox folder for the message by id. The last test keeps the
 * message's MIME text in a separate .stm file and checks that it is read from there and that the
 * file is released afterwards.
 */
using System;
using System.IO;
using System.Linq;
using MimeKit;
using PrinoVex.Recovery.Edb;
using PrinoVex.Recovery.Tests.Helpers;
using Xunit;
using E = PrinoVex.Recovery.Tests.Helpers.EdbFileWriter;

namespace PrinoVex.Recovery.Tests
{
    public class EmlTests : EngineTestBase
    {
        /// <summary>
        /// The same message is extracted from files written with three page sizes, so each page
        /// layout is exercised.
        /// </summary>
        [Theory]
        [InlineData(4096)]
        [InlineData(8192)]
        [InlineData(32768)]
        public void GetMessageAsEML_WritesTheMessage(int p_intPageSize)
        {
            string l_strEml;
            Assert.True(Folder(ScanMailbox(SyntheticEdb.Create(p_intPageSize)), SyntheticEdb.InboxId).GetMessageAsEML(SyntheticEdb.MailId, false, out l_strEml));
            MimeMessage l_objMail = MimeMessage.Load(l_strEml);
            Assert.Equal("Quarterly report", l_objMail.Subject);
            Assert.Equal("alice@example.com", l_objMail.From.Mailboxes.Single().Address);
            Assert.Equal("bob@example.com", l_objMail.To.Mailboxes.Single().Address);
            Assert.Equal("carol@example.com", l_objMail.Cc.Mailboxes.Single().Address);
            // SentTime is a FILETIME count; DateTime.FromFileTime gives local time, so both sides
            // are compared as UTC instants whatever the machine's time zone.
            Assert.Equal(DateTime.FromFileTime(SyntheticEdb.SentTime).ToUniversalTime(), l_objMail.Date.UtcDateTime);
            // Both sides are trimmed at the end, so trailing line breaks added or dropped by MIME
            // serialization don't fail the comparison.
            Assert.Equal(SyntheticEdb.LongBody.TrimEnd(), l_objMail.TextBody.TrimEnd());
            MimePart l_objAttachment = (MimePart)l_objMail.Attachments.Single();
            Assert.Equal("report.bin", l_objAttachment.FileName);
            MemoryStream l_objData = new MemoryStream();
            // DecodeTo undoes the part's transfer encoding (for example base64), so the raw bytes
            // can be compared with the stored attachment.
            l_objAttachment.Content.DecodeTo(l_objData);
            Assert.Equal(SyntheticEdb.AttachmentData, l_objData.ToArray());
        }

        [Fact]
        public void GetMessageAsEML_HighImportanceIsTheHighestPriority()
        {
            // The callback sets L26 on the mail's Msg row to 2 before the file is written; the
            // test name treats this as high importance, which must come out as the top X-Priority,
            // "1".
            string l_strPath = SyntheticEdb.Create(4096, false, w => SyntheticEdb.ItemRow(w, "Msg", SyntheticEdb.MailId)["L26"] = 2);
            string l_strEml;
            Assert.True(Folder(ScanMailbox(l_strPath), SyntheticEdb.InboxId).GetMessageAsEML(SyntheticEdb.MailId, false, out l_strEml));
            Assert.Equal("1", MimeMessage.Load(l_strEml).Headers["X-Priority"]);
        }

        [Fact]
        public void GetMessageAsEML_Edb2003MessageInTheStmFile()
        {
            const string l_strId = "010000000000100A";
            byte[] l_btMime = System.Text.Encoding.ASCII.GetBytes("From: stm@example.com\r\nSubject: From the STM file\r\n\r\nNative MIME body\r\n");
            // Two 24-byte records. Each holds an 8-byte length of the MIME text, then an 8-byte
            // value (1 in the first record, 8192 in the second), then eight zero bytes. The 8192
            // matches where the MIME text starts in the .stm file written below.
            byte[] l_btFragments = BitConverter.GetBytes((ulong)l_btMime.Length).Concat(BitConverter.GetBytes(1UL)).Concat(new byte[8])
                .Concat(BitConverter.GetBytes((ulong)l_btMime.Length)).Concat(BitConverter.GetBytes(8192UL)).Concat(new byte[8]).ToArray();
            string l_strPath = SyntheticEdb.Create(4096, false, w =>
            {
                // The message gets an index row in the Inbox's 1-101 table and a Msg row whose
                // F6659 column holds the fragment records above; neither row holds a subject or
                // body of its own.
                w.AddRow("1-101", E.Hex("7F0000100A"), SyntheticEdb.Row("Q6748", SyntheticEdb.Id(SyntheticEdb.InboxId), "N67b0", SyntheticEdb.Id(l_strId), "S1a", "IPM.Note"));
                w.AddRow("Msg", E.Hex("7F" + l_strId + "08"), SyntheticEdb.Row("N67b0", SyntheticEdb.Id(l_strId), "Q6748", SyntheticEdb.Id(SyntheticEdb.InboxId),
                    "S1a", "IPM.Note", "F6659", l_btFragments));
            });
            // The .stm file sits beside the EDB with the same base name: 8192 zero bytes, then the
            // MIME text, so the text begins at offset 8192.
            File.WriteAllBytes(Path.ChangeExtension(l_strPath, ".stm"), new byte[8192].Concat(l_btMime).ToArray());
            string l_strEml;
            Assert.True(Folder(ScanMailbox(l_strPath), SyntheticEdb.InboxId).GetMessageAsEML(l_strId, false, out l_strEml));
            MimeMessage l_objMail = MimeMessage.Load(l_strEml);
            Assert.Equal("From the STM file", l_objMail.Subject);
            Assert.Equal("Native MIME body", l_objMail.TextBody.Trim());
            // The STM file is not held open after the extraction.
            File.Open(Path.ChangeExtension(l_strPath, ".stm"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();

            // Without an STM path, the one beside the EDB is used, whatever the case of ".EDB".
            Reset();
            string l_strUpper = Path.ChangeExtension(l_strPath, ".EDB");
            File.Copy(l_strPath, l_strUpper);
            // A fresh engine is opened on the upper-case copy, and InitPrivateStore fills the
            // static EdbMailbox.hshMailbox table, which is then read by mailbox id instead of
            // through ScanMailbox.
            Assert.True(EdbEngine.CreateEdbInstance(l_strUpper, "").InitPrivateStore());
            Assert.True(Folder((EdbMailbox)EdbMailbox.hshMailbox[SyntheticEdb.MailboxId], SyntheticEdb.InboxId).GetMessageAsEML(l_strId, false, out l_strEml));
            Assert.Equal("From the STM file", MimeMessage.Load(l_strEml).Subject);
        }
    }
}
