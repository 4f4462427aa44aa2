/*
 * Checks ExportFactory.GetLogger. An empty path gives no exporter, while the PDF library's own
 * assembly path gives a MailToPDFConvertor. Its SaveAs returns false for an EML file, for a
 * property with no EML path and for null. It writes no PDF and leaves another file in the Temp
 * folder beside the library untouched.
 */
using System.IO;
using PrinoVex.IExporter;
using PrinoVex.Recovery.Tests.Helpers;
using Xunit;

namespace PrinoVex.Recovery.Tests
{
    public class ExportFactoryTests
    {
        /// <summary>
        /// The factory keeps its first exporter, so both cases run in order in one test.
        /// </summary>
        [Fact]
        public void GetLogger_EmptyPathGivesNull_PdfLibraryGivesAConvertorThatReportsTheRefusalAndNothingToConvert()
        {
            Assert.Null(ExportFactory.GetLogger(""));
            // The library is found through one of its types, so the path is wherever the test run
            // loaded it from.
            string l_strLibrary = typeof(PrinoVex.IExporter.PDFLibrary.Mail).Assembly.Location;
            IExport l_objExporter = ExportFactory.GetLogger(l_strLibrary);
            Assert.Equal("MailToPDFConvertor", l_objExporter.GetType().Name);
            string l_strEml = SyntheticEdb.NewPath(".eml"), l_strPdf = SyntheticEdb.NewPath(".pdf");
            File.WriteAllText(l_strEml, "From: a@example.com\r\nSubject: Hello\r\n\r\nBody\r\n");
            // Another conversion's file in the shared Temp folder stays.
            string l_strOther = Path.Combine(Path.GetDirectoryName(l_strLibrary), "Temp", "other.eml");
            Directory.CreateDirectory(Path.GetDirectoryName(l_strOther));
            File.WriteAllText(l_strOther, "");
            Assert.False(l_objExporter.SaveAs(new MailProperty { EMLPath = l_strEml }, l_strPdf));
            Assert.False(File.Exists(l_strPdf));
            Assert.True(File.Exists(l_strOther));
            Assert.False(l_objExporter.SaveAs(new MailProperty(), l_strPdf));
            Assert.False(l_objExporter.SaveAs(null, l_strPdf));
        }
    }
}
