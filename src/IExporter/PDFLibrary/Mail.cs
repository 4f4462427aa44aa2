using System;
using System.Collections.Generic;
using Chilkat;
using PrinoVex.IExporter.PDFLibrary;

namespace PrinoVex.IExporter.PDFLibrary
{
    #region Mail
    /// <summary>
    /// Builds a message field by field for SavePDF. Every setter ignores null or empty values and
    /// logs failures instead of throwing, so a bad value leaves that field unchanged without
    /// telling the caller.
    /// </summary>
    public class Mail
    {
        internal Email objEmail;

        public Mail()
        {
            objEmail = new Email();
        }

        /// <summary>
        /// From is used to set "From" Property in PDF.
        /// </summary>
        public string From
        {
            // Write-only, like all properties here. Assigning again replaces the earlier sender.
            set
            {
                try
                {
                    if(!String.IsNullOrEmpty(value))
                    objEmail.From = value;
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> From :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// FromAddress is used to set "From Address" Property in PDF.
        /// </summary>
        public string FromAddress
        {
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    objEmail.FromAddress = value;
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> FromAddress :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// To is used to set "To" Property in PDF.
        /// </summary>
        public string To
        {
            // Each assignment adds one more recipient with an empty display name, so setting To
            // twice gives two recipients rather than replacing the first.
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    objEmail.AddTo("",value);
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> To :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// MultipleTo is used to set "To" Property in PDF with multiple Id in To.
        /// (Value should be comma seperated)
        /// </summary>
        public string MultipleTo
        {
            // The whole string goes to AddMultipleTo in one call; splitting the comma-separated
            // list is left to that call.
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    objEmail.AddMultipleTo(value);
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> MulyipleTo :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// CC is used to set "CC" Property in PDF.
        /// </summary>
        public string CC
        {
            // Adds one CC recipient per assignment, with an empty display name.
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    objEmail.AddCC("", value);
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> CC :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// MultipleCC is used to set "CC" Property in PDF with multiple Id in CC.
        /// (Value should be comma seperated)
        /// </summary>
        public string MultipleCC
        {
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    objEmail.AddMultipleCC(value);
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> MultipleCC :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// BCC is used to set "BCC" Property in PDF.
        /// </summary>
        public string BCC
        {
            // Adds one BCC recipient per assignment, with an empty display name.
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    objEmail.AddBcc("",value);
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> BCC :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// MultipleBcc is used to set "BCC" Property in PDF with multiple Id in BCC.
        /// (Value should be comma seperated)
        /// </summary>
        public string MultipleBcc
        {
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    objEmail.AddMultipleBcc(value);
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> MultipleBcc :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Subject is used to set "Subject" Property in PDF.
        /// </summary>
        public string Subject
        {
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    objEmail.Subject = value;
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> Subject :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Body is used to set "Message Body" Property in PDF.
        /// </summary>
        public string Body
        {
            // Plain-text body; HTMLBody sets the HTML part through SetHtmlBody.
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                    objEmail.Body = value;
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> Body :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// HTMLBody is used to set "HTML Message Body" Property in PDF.
        /// </summary>
        public string HTMLBody
        {
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(value))
                        objEmail.SetHtmlBody(value);
                }
                catch (Exception err)
                {
                    // The log tag here says LocalDate although the failure came from HTMLBody.
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> LocalDate :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// LocalDate is used to set "Local Date" Property in PDF.
        /// </summary>
        public DateTime LocalDate
        {
            // DateTime cannot be null, so unlike the string setters there is no empty check and
            // every value is passed on.
            set
            {
                try
                {
                    objEmail.LocalDate = value;
                }
                catch (Exception err)
                {
                    if (MessageClass.ObjLogger != null)
                    {
                        MessageClass.ObjLogger.Error("Mail Class -> LocalDate :: " + err.Message);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// AddAttachmentFile is used to add files as attachments in PDF.
        /// </summary>
        /// <param name="value">Attachment file path</param>
        public void AddAttachmentFile(string value)
        {
            try
            {
                if(!String.IsNullOrEmpty(value))
                objEmail.AddFileAttachment(value);
            }
            catch (Exception err)
            {
                if (MessageClass.ObjLogger != null)
                {
                    MessageClass.ObjLogger.Error("Mail Class -> AddAttachmentFile :: " + err.Message);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                }
            }
        }

        /// <summary>
        /// Returns the string from AddRelatedFile, or an empty string when the path is null or
        /// empty or the call throws.
        /// </summary>
        public string AddRelatedFile(string value)
        {
            try
            {
                if (!String.IsNullOrEmpty(value))
                return objEmail.AddRelatedFile(value);
            }
            catch (Exception err)
            {
                if (MessageClass.ObjLogger != null)
                {
                    MessageClass.ObjLogger.Error("Mail Class -> AddRelatedFile :: " + err.Message);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                }
            }
            return "";
        }

        /// <summary>
        /// AddAttachmentFile is used to add files as attachments in Converted PDF.
        /// </summary>
        /// <param name="value">Attachment file Name</param>
        /// <param name="AttachmentData">Attachment file byte Array</param>
        public void AddAttachmentFile(string value,byte[] AttachmentData)
        {
            try
            {
                // Both the name and the data are required; if either is missing the attachment is
                // skipped silently.
                if (!String.IsNullOrEmpty(value) && (AttachmentData!=null))
                objEmail.AddDataAttachment(value, AttachmentData);
            }
            catch (Exception err)
            {
                if (MessageClass.ObjLogger != null)
                {
                    MessageClass.ObjLogger.Error("Mail Class -> AddAttachmentFile(2) :: " + err.Message);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                }
            }
        }

        /// <summary>
        /// AttachMessage is used to add a message attachments in Converted PDF.
        /// </summary>
        /// <param name="Content">Attachment mail Content</param>
        public void AttachMessage(byte[] Content)
        {
            // No null check here: a null Content goes straight to AttachMessage, and any exception
            // is only logged.
            try
            {
                objEmail.AttachMessage(Content);
            }
            catch (Exception err)
            {
                if (MessageClass.ObjLogger != null)
                {
                    MessageClass.ObjLogger.Error("Mail Class -> AttachMessage :: " + err.Message);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
                }
            }
        }
    }
    #endregion
}
