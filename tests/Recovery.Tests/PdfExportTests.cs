/*
 * Drives recovered EDB mails through EDBPDFMapper.EdbMailToPDFMail, which returns false and writes
 * no PDF in these runs, and checks what still lands in the Mail object. Each test builds a
 * synthetic database, scans it, opens the inbox folder and maps one message. It then reads the
 * Mail's private email field back as MIME through a temporary .eml file. The last test runs the
 * main window's save-as-PDF path and expects every mail counted as failed.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using MimeKit;
using PrinoVex.IExporter.PDFLibrary;
using PrinoVex.Recovery.Edb;
using PrinoVex.Recovery.EDB.Presentation;
using PrinoVex.Recovery.EdbExportLib;
using PrinoVex.Recovery.Tests.Helpers;
using Xunit;
using E = PrinoVex.Recovery.Tests.Helpers.EdbFileWriter;

namespace PrinoVex.Recovery.Tests
{
    /// <summary>
    /// Saving recovered mails as PDF: the Mail is filled, and the unlicensed converter's refusal
    /// is reported as a failure.
    /// </summary>
    public class PdfExportTests : EngineTestBase
    {
        /// <summary>
        /// What EdbMailToPDFMail put into the Mail, read back as MIME.
        /// </summary>
        private static MimeMessage Content(Mail p_objMail)
        {
            // Reflection reaches the private objEmail field by name, so renaming that field in
            // Mail makes GetField return null and the test throw before any assertion.
            Chilkat.Email l_objEmail = (Chilkat.Email)typeof(Mail).GetField("objEmail", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p_objMail);
            string l_strPath = SyntheticEdb.NewPath(".eml");
            // Asserting the save keeps a failed write from surfacing later as a confusing MIME
            // load error.
            Assert.True(l_objEmail.SaveEml(l_strPath));
            return MimeMessage.Load(l_strPath);
        }

        /// <summary>
        /// Every content test goes through this helper, so a Mail is inspected only after the
        /// message loaded, the mapper returned false and nothing appeared at the PDF path.
        /// </summary>
        private static Mail Map(EdbFolder p_objFolder, string p_strId, string p_strPdf)
        {
            EdbMessage l_objMessage;
            Assert.True(p_objFolder.GetMessageAsObject(p_strId, false, out l_objMessage));
            Mail l_objMail = new Mail();
            Assert.False(EDBPDFMapper.EdbMailToPDFMail(ref l_objMessage, ref l_objMail, p_strPdf, new ConvertToPDF()));
            // The refused conversion must leave no file behind at the target path.
            Assert.False(File.Exists(p_strPdf));
            return l_objMail;
        }

        [Fact]
        public void EdbMailToPDFMail_FillsTheMail_AndReportsTheRefusal()
        {
            // Composed inside out, this uses the default synthetic database, which already holds
            // SyntheticEdb.MailId in the inbox.
            MimeMessage l_objMail = Content(Map(Folder(ScanMailbox(SyntheticEdb.Create(4096)), SyntheticEdb.InboxId), SyntheticEdb.MailId, SyntheticEdb.NewPath(".pdf")));
            Assert.Equal("Quarterly report", l_objMail.Subject);
            Assert.Equal("bob@example.com", l_objMail.To.Mailboxes.Single().Address);
            Assert.Equal("carol@example.com", l_objMail.Cc.Mailboxes.Single().Address);
            // Both sides are trimmed so only trailing whitespace may differ between the stored
            // body and the MIME text part.
            Assert.Equal(SyntheticEdb.LongBody.TrimEnd(), l_objMail.TextBody.TrimEnd());
            Assert.Equal("report.bin", l_objMail.Attachments.Cast<MimePart>().Single().FileName);
        }

        [Fact]
        public void EdbMailToPDFMail_HtmlBodyWithQuotedCharsetAndImage_AndNoDriverAttachment()
        {
            const string l_strId = "010000000000100B", l_strAttachment = "0100000000002002";
            // The charset value sits inside an extra pair of quotes and the text has non-ASCII
            // letters, so the later Contains check shows the body still comes through readable.
            string l_strHtml = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=\"utf-8\"\"></head><body>Gr\u00fc\u00dfe <img src=\"cid:logo.png@01\"></body></html>";
            string l_strPath = SyntheticEdb.Create(4096, false, w =>
            {
                // Rows are written by hand: the 1-101 row links the message id to the inbox, the
                // Msg row carries the HTML bytes and the attachment id padded with eight zeros,
                // and the 1-23 row holds that attachment.
                w.AddRow("1-101", E.Hex("7F0000100B"), SyntheticEdb.Row("Q6748", SyntheticEdb.Id(SyntheticEdb.InboxId), "N67b0", SyntheticEdb.Id(l_strId), "S1a", "IPM.Note", "Se1d", "Html"));
                w.AddRow("Msg", E.Hex("7F" + l_strId + "08"), SyntheticEdb.Row("N67b0", SyntheticEdb.Id(l_strId), "Q6748", SyntheticEdb.Id(SyntheticEdb.InboxId),
                    "S1a", "IPM.Note", "N1013", System.Text.Encoding.UTF8.GetBytes(l_strHtml), "N67b3", SyntheticEdb.Id(l_strAttachment + "00000000")));
                w.AddRow("1-23", E.Hex("7F" + l_strAttachment + "08"), SyntheticEdb.Row("Q3f88", SyntheticEdb.Id(l_strAttachment), "L3705", 1, "S3707", "driver.sys",
                    "N3701", new E.Lv(new byte[] { 1, 2, 3 })));
            });
            MimeMessage l_objMail = Content(Map(Folder(ScanMailbox(l_strPath), SyntheticEdb.InboxId), l_strId, SyntheticEdb.NewPath(".pdf")));
            Assert.Contains("Gr\u00fc\u00dfe", l_objMail.HtmlBody);
            // The only attachment row is driver.sys, and the cid image has no matching attachment,
            // so the Mail must end up with no attachments.
            Assert.Empty(l_objMail.Attachments);
        }

        private static void AddHtmlMail(E p_objEdb, string p_strId, string p_strHtml, string p_strAttachment)
        {
            // The key uses the id's last four characters, so 010000000000100C gives 7F0000100C,
            // the same form as the hand-written key in the previous test.
            p_objEdb.AddRow("1-101", E.Hex("7F0000" + p_strId.Substring(12)), SyntheticEdb.Row("Q6748", SyntheticEdb.Id(SyntheticEdb.InboxId), "N67b0", SyntheticEdb.Id(p_strId), "S1a", "IPM.Note", "Se1d", "Html"));
            System.Collections.Generic.Dictionary<string, object> l_dicRow = SyntheticEdb.Row("N67b0", SyntheticEdb.Id(p_strId), "Q6748", SyntheticEdb.Id(SyntheticEdb.InboxId),
                "S1a", "IPM.Note", "N1013", System.Text.Encoding.UTF8.GetBytes(p_strHtml));
            // With a null attachment, the reference column is left out of the row entirely.
            if (p_strAttachment != null)
                l_dicRow["N67b3"] = SyntheticEdb.Id(p_strAttachment + "00000000");
            p_objEdb.AddRow("Msg", E.Hex("7F" + p_strId + "08"), l_dicRow);
        }

        [Fact]
        public void EdbMailToPDFMail_HtmlWithImages_KeepsTheBody_AndAnImageWhoseIdHasNoAt()
        {
            const string l_strNoAttachment = "010000000000100C", l_strPlainId = "010000000000100D", l_strAttachment = "0100000000002003";
            string l_strPath = SyntheticEdb.Create(4096, false, w =>
            {
                AddHtmlMail(w, l_strNoAttachment, "<html><body>Only a remote image <img src=\"cid:logo.png@01\"></body></html>", null);
                AddHtmlMail(w, l_strPlainId, "<html><body>Chart <img src=\"cid:chart.png\"></body></html>", l_strAttachment);
                w.AddRow("1-23", E.Hex("7F" + l_strAttachment + "08"), SyntheticEdb.Row("Q3f88", SyntheticEdb.Id(l_strAttachment), "L3705", 1, "S3707", "chart.png",
                    "S3712", "chart.png", "N3701", new E.Lv(new byte[] { 1, 2, 3 })));
            });
            EdbFolder l_objInbox = Folder(ScanMailbox(l_strPath), SyntheticEdb.InboxId);
            // This mail's image content id contains an at sign but no attachment row exists, so
            // only the body text is checked.
            Assert.Contains("Only a remote image", Content(Map(l_objInbox, l_strNoAttachment, SyntheticEdb.NewPath(".pdf"))).HtmlBody);
            // Here the cid chart.png has no at sign, and the attachment row carries chart.png in
            // both string columns, so exactly one attachment with that file name must come
            // through.
            Assert.Equal("chart.png", Content(Map(l_objInbox, l_strPlainId, SyntheticEdb.NewPath(".pdf"))).Attachments.Cast<MimePart>().Single().FileName);
        }

        [Fact]
        public void MainWindow_SaveAsPdf_CountsTheRefusedMailsAsFailed()
        {
            // The using block disposes the form even when an assertion fails.
            using (Frmain l_objForm = MainWindowTests.Scan(SyntheticEdb.Create(8192)))
            {
                // A fresh GUID-named folder keeps runs apart, and the final empty-folder check
                // relies on it starting empty.
                string l_strFolder = Path.Combine(Path.GetTempPath(), "pdf-" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(l_strFolder);
                Assert.True(l_objForm.m_btnSavePdf.Enabled);
                l_objForm.SaveMailsAsPdf(l_strFolder);
                // The status text asserts that two mails were attempted and both refused, none
                // saved.
                Assert.Equal("Saved as PDF: 0, failed: 2", l_objForm.m_lblStatus.Text);
                Assert.Empty(Directory.GetFiles(l_strFolder));
            }
        }
    }
}
