using System;
using System.Collections.Generic;
using System.Text;
using MailConverter;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using Chilkat;

namespace PrinoVex.IExporter.PDFLibrary
{
    #region PDFManager
    /// <summary>
    /// Every conversion writes a temporary .eml or .pdf under the Temp folder beside the assembly
    /// and deletes only its own files, so concurrent conversions in one process share the folder.
    /// </summary>
    internal class PDFManager
    {
        private MailConverterX objMailConvert;
        /// <summary>
        /// Constructor to Register Mail Converter Object
        /// </summary>
        internal PDFManager()
        {
            // Registration runs on every construction, and ConvertToPDF makes a new PDFManager for
            // each call.
            objMailConvert = new MailConverterXClass();
            objMailConvert.Register(MessageClass.RegName, MessageClass.RegKey);
        }

        /// <summary>
        /// Method to Convert EMl file to PDF format
        /// </summary>
        /// <param name="EMLPath">EML path (source to be converted)</param>
        /// <param name="PDFPath">PDF Path destination</param>
        /// <returns>True if Successfull otherwise False</returns>
        internal bool ConvertEMLToPDF(string EMLPath, string PDFPath)
        {
            return convertFileToPDF(EMLPath, PDFPath);
        }

        /// <summary>
        /// Method to Convert MIME content to PDF format
        /// </summary>
        /// <param name="MIMEContent">MIME content (To be converted)</param>
        /// <param name="PDFPath">PDF Path destination</param>
        /// <returns>True if Successfull otherwise False</returns>
        internal bool ConvertMIMEToPDF(string MIMEContent,string PDFPath)
        {
            string tempFilePath = null;
            Email objEmail = null;            
            bool result = false;
            try
            {
                // The temporary file name is a random integer under Temp. A collision overwrites
                // another file, and a fresh Random created at nearly the same time can repeat a
                // name.
                Random random = new Random();
                tempFilePath = Path.Combine(getApplicationPath(), "Temp");
                objEmail = new Email();
                objEmail.SetFromMimeText(MIMEContent);

                //Create Temp Directory If not exist.
                if (!Directory.Exists(tempFilePath))
                {
                    Directory.CreateDirectory(tempFilePath);
                }

                tempFilePath = Path.Combine(tempFilePath, random.Next() + ".eml");
                objEmail.SaveEml(tempFilePath);
                result = convertFileToPDF(tempFilePath, PDFPath);

                if (File.Exists(tempFilePath))
                    File.Delete(tempFilePath);
            }
            catch (Exception err)
            {
                if (MessageClass.ObjLogger != null)
                {
                    MessageClass.ObjLogger.Error("PDFManager Class -> ConvertMIMEToPDF :: " + err.Message);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                }
            }
            return result;
        }

        /// <summary>
        /// Method to Convert MSG file to PDF format
        /// </summary>
        /// <param name="MSGPath">MSG path (source to be converted)</param>
        /// <param name="PDFPath">PDF Path destination</param>
        /// <returns>True if Successfull otherwise False</returns>
        internal bool ConvertMSGToPDF(string MSGPath, string PDFPath)
        {
            return convertFileToPDF(MSGPath, PDFPath);
        }

        /// <summary>
        /// Method to Convert MsgProperties (class by user) to PDF format
        /// </summary>
        /// <param name="MailObject">Message Object to be converted</param>
        /// <param name="PDFPath">PDF Path destination</param>
        /// <returns>True if Successfull otherwise False</returns>
        internal bool SavePDF(Mail MailObject,string PDFPath)
        {
            string tempFilePath = null;
            bool result = false;

            try
            {
                // A null object returns false before anything is written to disk.
                if (MailObject == null || MailObject.objEmail == null)
                {
                    return false;
                }
                Random random = new Random();
                tempFilePath = Path.Combine(getApplicationPath(), "Temp");
    
                //Create Temp Directory If not exist.
                if (!Directory.Exists(tempFilePath))
                {
                    Directory.CreateDirectory(tempFilePath);
                }

                tempFilePath = Path.Combine(tempFilePath, random.Next() + ".eml");
                MailObject.objEmail.SaveEml(tempFilePath);
                result = convertFileToPDF(tempFilePath, PDFPath);

                if (File.Exists(tempFilePath))
                    File.Delete(tempFilePath);
            }
            catch (Exception err)
            {
                if (MessageClass.ObjLogger != null)
                {
                    MessageClass.ObjLogger.Error("PDFManager Class -> ConvertMIMEToPDF :: " + err.Message);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                }
            }
          
            return result;
        }

        /// <summary>
        /// Writes the stylesheet only when it is missing, so an edited mc.css beside the assembly
        /// is kept and used.
        /// </summary>
        private void createCSSFile(string path)
        {
            try
            {
              if (!File.Exists(path))
              {
                  File.WriteAllText(path, MessageClass.CSSString);
              }
            }
            catch (Exception err)
            {
                if (MessageClass.ObjLogger != null)
                {
                    MessageClass.ObjLogger.Error("PDFManager Class -> createCSSFile :: " + err.Message);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);        
                }
            }
        }
        
        /// <summary>
        /// Converts a message file to an intermediate PDF, then runs pdftk to stamp the creator
        /// details while writing the final file to PDFPath. Returns false if the source is missing,
        /// an exception occurs, or the converter reports an error.
        /// </summary>
        private bool convertFileToPDF(string SourceFilePath,string PDFPath)
        {
            string cssString, pdfFilePath = "";
            string tempFilePath="";
            try
            {
                if (!File.Exists(SourceFilePath))
                {
                    // Logs without the null check used elsewhere, so a null logger would throw
                    // here and be caught below.
                    MessageClass.ObjLogger.Error("PDFManager Class -> ConvertFileToPDF :: Source File Does not exist:: " + SourceFilePath);
                    return false;
                }

                string cssFilePath = Path.Combine(getApplicationPath(), "mc.css");
                createCSSFile(cssFilePath);
                // Without the stylesheet file, conversion goes ahead with the default look.
                if (File.Exists(cssFilePath))
                {
                    cssString = " -css \"" + cssFilePath + "\"";
                }
                else
                {
                    cssString = "";
                }

                
                Random random = new Random();
                tempFilePath = Path.Combine(getApplicationPath(), "Temp");
                
                //Create Temp Directory If not exist.
                if (!Directory.Exists(tempFilePath))
                {
                    Directory.CreateDirectory(tempFilePath);
                }

                pdfFilePath = Path.Combine(tempFilePath, random.Next() + ".pdf");                

                //Convert MSG/EML to pdf API by MajorSoft.
                objMailConvert.Convert(SourceFilePath, pdfFilePath, MessageClass.OptionString + cssString);
                // data.txt is the pdftk update_info input, written from UpdateInfo once and kept
                // for later conversions.
                string dataFile = Path.Combine(tempFilePath, "data.txt");

                //Create data.txt file if not exist.
                if (!File.Exists(dataFile))
                {
                    File.WriteAllLines(dataFile, MessageClass.UpdateInfo);
                }
                string pdfTkPath = Path.Combine(getApplicationPath(), "pdftk.exe");

                string scriptParaString = "\"" + pdfFilePath + "\" update_info \"" + dataFile + "\" output \"" + PDFPath + "\"";

                Process proc = new Process();
                proc.StartInfo.FileName = pdfTkPath;
                proc.StartInfo.Arguments = scriptParaString;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.Start();

                // Waits by polling every 500 ms with no timeout, so a hung pdftk blocks this call.
                while (proc.HasExited == false)
                {
                    System.Threading.Thread.Sleep(500);
                }

                if (File.Exists(pdfFilePath))
                    File.Delete(pdfFilePath);

                // The converter error is checked only after pdftk has run and the intermediate
                // file is deleted. A failed conversion is still reported as false.
                if (!String.IsNullOrEmpty(objMailConvert.ErrorMessage))
                {
                    MessageClass.ObjLogger.Error("PDFManager Class -> ConvertFileToPDF :: " + objMailConvert.ErrorMessage);
                    return false;
                }
                // A pdftk failure, such as an unwritable destination, leaves no PDF behind.
                if (proc.ExitCode != 0 || !File.Exists(PDFPath))
                {
                    MessageClass.ObjLogger.Error("PDFManager Class -> ConvertFileToPDF :: pdftk exit code " + proc.ExitCode + ", no PDF at " + PDFPath);
                    return false;
                }
            }
            catch (Exception err)
            {
                MessageClass.ObjLogger.Error("PDFManager Class -> ConvertFileToPDF :: " + err.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                return false;
            }
            finally
            {
                // Cleanup failures are ignored so they do not replace the method's result. Only this
                // conversion's intermediate PDF is removed; other conversions may be using Temp.
                try
                {
                    if (File.Exists(pdfFilePath))
                        File.Delete(pdfFilePath);
                }
                catch
                { }
            }
            return true;
        }

        /// <summary>
        /// Method to Get ApplicationPath
        /// </summary>
        /// <returns>Application Path</returns>
        private string getApplicationPath()
        {
            // Returns an empty string on failure, so the Temp and mc.css paths become relative to
            // the current directory.
            string applicationPath = "";
            try
            {
                applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            catch (Exception err)
            {
                if (MessageClass.ObjLogger != null)
                {
                    MessageClass.ObjLogger.Error("PDFManager Class -> getApplicationPath :: " + err.Message);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                }
            }
            return applicationPath;
        }
    }
    #endregion
}
