using System;
using System.Collections.Generic;

namespace PrinoVex.IExporter.PDFLibrary
{
    #region MailToPDFConvertor class
    /// <summary>
    /// Chooses the source in a fixed order: an EML path wins over MIME content, and other fields
    /// are not used.
    /// </summary>
    public class MailToPDFConvertor : IExport
    {
        /// <summary>
        /// Constructor to Configure Log4net File
        /// </summary>
        public MailToPDFConvertor()
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure();
            }
            catch
            { }
        }

        /// <summary>
        /// Mail given in class mail object will be converted to PDF 
        /// and saved at location given in destination file path
        /// </summary>
        /// <param name="MailObj">Total mail information will be passed via this parameter</param>
        /// <param name="DestinationFilePath">Path where converted pdf file physically be saved (Path must have physically folders created already)</param>
        /// <returns>Returns True If pdf creation is successful else false</returns>
        public override bool SaveAs(MailProperty MailObj, string DestinationFilePath)
        {
            return Convert(MailObj, DestinationFilePath);
        }

        /// <summary>
        /// Internal Method to Convert Mail Property to PDF
        /// </summary>
        private bool Convert(MailProperty MailObj, string DestinationFilePath)
        {
            try
            {
                if (MailObj != null)
                {
                    if (!String.IsNullOrEmpty(MailObj.EMLPath))
                    {
                        PDFManager objPDF = new PDFManager();
                        return objPDF.ConvertEMLToPDF(MailObj.EMLPath, DestinationFilePath);
                    }
                    else if (!String.IsNullOrEmpty(MailObj.MIMEContent))
                    {
                        PDFManager objPDF = new PDFManager();
                        return objPDF.ConvertMIMEToPDF(MailObj.MIMEContent, DestinationFilePath);
                    }
                }
            }
            catch (Exception err)
            {
                if (MessageClass.ObjLogger != null)
                {
                    MessageClass.ObjLogger.Error("MailToPDFConvertor Class -> Convert :: " + err.Message);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                }
                return false;
            }
            // Reached when MailObj is null or has neither an EML path nor MIME content: nothing
            // was converted.
            return false;
        }
        #endregion
    }
}
