using System;

namespace PrinoVex.IExporter.PDFLibrary
{
    #region ConvertToPDF
    /// <summary>
    /// Public entry point. Each call makes a fresh PDFManager, and every method returns a success
    /// flag instead of throwing.
    /// </summary>
    public class ConvertToPDF
    {
        /// <summary>
        /// Constructor to configure Log4net file
        /// </summary>
        public ConvertToPDF()
        {
            // Loads log4net settings from the application config. A failure is ignored, and
            // logging then stays unconfigured.
            try
            {
                log4net.Config.XmlConfigurator.Configure();
            }
            catch
            { }
        }

        /// <summary>
        /// Method to Convert EMl file to PDF format
        /// </summary>
        /// <param name="EMLPath">EML path (source to be converted)</param>
        /// <param name="PDFPath">PDF Path destination</param>
        /// <returns>True if Successfull otherwise False</returns>
        public bool ConvertEMLToPDF(string EMLPath, string PDFPath)
        {
            PDFManager objPDF = new PDFManager();
            return objPDF.ConvertEMLToPDF(EMLPath, PDFPath);
        }

        /// <summary>
        /// Method to Convert MIME content to PDF format
        /// </summary>
        /// <param name="MIMEContent">MIME content (To be converted)</param>
        /// <param name="PDFPath">PDF Path destination</param>
        /// <returns>True if Successfull otherwise False</returns>
        public bool ConvertMIMEToPDF(string MIMEContent, string PDFPath)
        {
            PDFManager objPDF = new PDFManager();
            return objPDF.ConvertMIMEToPDF(MIMEContent, PDFPath);
        }

        /// <summary>
        /// Method to Convert MSG file to PDF format
        /// </summary>
        /// <param name="MSGPath">MSG path (source to be converted)</param>
        /// <param name="PDFPath">PDF Path destination</param>
        /// <returns>True if Successfull otherwise False</returns>
        public bool ConvertMSGToPDF(string MSGPath, string PDFPath)
        {
            PDFManager objPDF = new PDFManager();
            return objPDF.ConvertMSGToPDF(MSGPath, PDFPath);
        }

        /// <summary>
        /// Method to Convert MsgProperties (class by user) to PDF format
        /// </summary>
        /// <param name="MailProperties">Message Object to be converted</param>
        /// <param name="PDFPath">PDF Path destination</param>
        /// <returns>True if Successfull otherwise False</returns>
        public bool SavePDF(Mail MailProperties, string PDFPath)
        {
            PDFManager objPDF = new PDFManager();
            return objPDF.SavePDF(MailProperties, PDFPath);
        }
    }
    #endregion
}
