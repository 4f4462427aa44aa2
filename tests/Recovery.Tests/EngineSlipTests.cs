using System;
using System.Data;
using System.Linq;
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
            Assert.Equal(50, l_objTask.PercentComplete);
        }

        [Fact]
        public void BodyTable_MessageRowWithoutL3705_IsRead_AndANonMessageRowFails()
        {
            const string l_strId = "0100000000001009";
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
            Assert.False(l_objInbox.GetMessageAsObject(SyntheticEdb.AttachmentId, false, out l_objMessage));
            Assert.False(EdbMessage.m_hshMessageMap.Contains(SyntheticEdb.AttachmentId));
        }

        [Fact]
        public void ContactList_FolderIdColumnHoldsTheFolder()
        {
            DataTable l_dtabContacts = Folder(ScanMailbox(SyntheticEdb.Create(8192)), SyntheticEdb.ContactsId).GetFolderItems();
            Assert.Equal(SyntheticEdb.ContactsId, l_dtabContacts.Rows[0]["Folder Id"]);
        }

        [Fact]
        public void AttachmentTable_PartialRead_StoresNoOtherColumnsValue()
        {
            EdbMessage l_objMessage;
            Assert.True(Folder(ScanMailbox(SyntheticEdb.Create(4096)), SyntheticEdb.InboxId).GetMessageAsObject(SyntheticEdb.MailId, true, out l_objMessage));
            EdbAttachment l_objAttachment = l_objMessage.objAttachment.Cast<EdbAttachment>().Single();
            Assert.Equal("report.bin", l_objAttachment.m_strAttachmentFileName);
            Assert.True(l_objAttachment.m_btAttachmentData == null || l_objAttachment.m_btAttachmentData.Length == 0);
        }

        [Fact]
        public void Catalog_EmptyTemplateTableName_KeepsTheTableReadable()
        {
            EdbMailbox l_objMailbox = ScanMailbox(SyntheticEdb.Create(4096, false, w => w.Find("Mailbox").ExtraVarColumns = 2));
            Assert.Equal("Mailbox - Test User", l_objMailbox.strMailBoxName);
        }

        [Fact]
        public void VariableColumnOfAnotherType_ConsumesItsBytes()
        {
            EdbMailbox l_objMailbox = ScanMailbox(SyntheticEdb.Create(4096, false, w =>
            {
                E.Table l_objTable = w.Find("Mailbox");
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
            l_objEngine.RecoveryStatusUpdateEvent += (m, p) => { throw new InvalidOperationException("listener failed"); };
            Assert.False(l_objEngine.InitPrivateStore());
        }

        [Fact]
        public void TaggedBitColumn_SetsHasAttachment()
        {
            string l_strPath = SyntheticEdb.Create(8192, false, w => w.Find("FolderTemplate").Columns.Single(c => c.Name == "Be1b").Id = 300);
            DataTable l_dtabInbox = Folder(ScanMailbox(l_strPath), SyntheticEdb.InboxId).GetFolderItems();
            Assert.Equal("True", l_dtabInbox.Select("Id = '" + SyntheticEdb.MailId + "'")[0]["Has Attachment"]);
        }
    }
}
