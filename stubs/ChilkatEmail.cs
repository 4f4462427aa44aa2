// Stand-in for Chilkat.Email (Chilkat's e-mail component, native Windows code): the members the
// program calls, handing the MIME work to MimeKit. Like the component, it returns false where
// an operation fails instead of throwing.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;
using MimeKit.Utils;

namespace Chilkat
{
    /// <summary>
    /// One e-mail: built field by field and saved as .eml, or loaded from .eml or MIME text.
    /// </summary>
    public class Email
    {
        private MimeMessage m_objMessage = new MimeMessage();
        private BodyBuilder m_objBuilder = new BodyBuilder();
        private string m_strCharset;

        /// <summary>
        /// In this stub VerboseLogging is only stored and changes nothing, unlike Chilkat, where it
        /// makes LastErrorText more detailed.
        /// </summary>
        public bool VerboseLogging { get; set; }

        public string Subject
        {
            get { return m_objMessage.Subject; }
            set { m_objMessage.Subject = value ?? ""; }
        }

        /// <summary>
        /// The plain-text body.
        /// </summary>
        public string Body
        {
            // Body is write-only in this stub, unlike Chilkat, where it can also be read.
            set { m_objBuilder.TextBody = value; }
        }

        /// <summary>
        /// The sender as "Name &lt;address&gt;", an address, or a display name alone.
        /// </summary>
        public string From
        {
            get { return m_objMessage.From.Count > 0 ? m_objMessage.From[0].ToString() : ""; }
            set
            {
                m_objMessage.From.Clear();
                MailboxAddress l_objSender;
                if (MailboxAddress.TryParse(value ?? "", out l_objSender) && l_objSender.Address.Contains("@"))
                {
                    m_objMessage.From.Add(l_objSender);
                }
                else if (!string.IsNullOrEmpty(value))
                {
                    m_objMessage.From.Add(new MailboxAddress(value, ""));
                }
            }
        }

        public string FromAddress
        {
            get { return Sender == null ? "" : Sender.Address; }
            set
            {
                string l_strName = Sender == null ? "" : Sender.Name;
                m_objMessage.From.Clear();
                m_objMessage.From.Add(new MailboxAddress(l_strName, value ?? ""));
            }
        }

        public string FromName
        {
            get { return Sender == null ? "" : Sender.Name; }
        }

        private MailboxAddress Sender
        {
            get { return m_objMessage.From.Mailboxes.FirstOrDefault(); }
        }

        /// <summary>
        /// The charset that the last HTML body names in its meta tag, or null.
        /// </summary>
        public string Charset
        {
            get { return m_strCharset; }
        }

        /// <summary>
        /// The Date header in UTC.
        /// </summary>
        public DateTime EmailDate
        {
            get { return m_objMessage.Date.UtcDateTime; }
            set
            {
                DateTime l_dtUtc = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc);
                m_objMessage.Date = new DateTimeOffset(l_dtUtc, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// The Date header in local time.
        /// </summary>
        public DateTime LocalDate
        {
            set { m_objMessage.Date = new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Local)); }
        }

        public int NumAttachments { get { return m_objMessage.Attachments.Count(); } }
        public int NumTo { get { return m_objMessage.To.Mailboxes.Count(); } }
        public int NumCC { get { return m_objMessage.Cc.Mailboxes.Count(); } }
        public int NumBcc { get { return m_objMessage.Bcc.Mailboxes.Count(); } }

        public bool AddTo(string p_strName, string p_strAddress) { return AddRecipient(m_objMessage.To, p_strName, p_strAddress); }
        public bool AddCC(string p_strName, string p_strAddress) { return AddRecipient(m_objMessage.Cc, p_strName, p_strAddress); }
        public bool AddBcc(string p_strName, string p_strAddress) { return AddRecipient(m_objMessage.Bcc, p_strName, p_strAddress); }

        private static bool AddRecipient(InternetAddressList p_objList, string p_strName, string p_strAddress)
        {
            try
            {
                p_objList.Add(new MailboxAddress(p_strName ?? "", p_strAddress ?? ""));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds every address of a comma-separated list.
        /// </summary>
        public void AddMultipleTo(string p_strList) { AddList(m_objMessage.To, p_strList); }
        public void AddMultipleCC(string p_strList) { AddList(m_objMessage.Cc, p_strList); }
        public void AddMultipleBcc(string p_strList) { AddList(m_objMessage.Bcc, p_strList); }

        private static void AddList(InternetAddressList p_objList, string p_strList)
        {
            InternetAddressList l_objParsed;
            if (InternetAddressList.TryParse(p_strList ?? "", out l_objParsed))
            {
                p_objList.AddRange(l_objParsed);
            }
        }

        public void SetHtmlBody(string p_strHtml)
        {
            m_objBuilder.HtmlBody = p_strHtml;
            Match l_objMatch = Regex.Match(p_strHtml ?? "", "<meta[^>]*charset\\s*=\\s*[\"']?([A-Za-z0-9_:.-]+)", RegexOptions.IgnoreCase);
            m_strCharset = l_objMatch.Success ? l_objMatch.Groups[1].Value : null;
        }

        /// <summary>
        /// Sets the HTML body from bytes in the given charset.
        /// </summary>
        public void SetMbHtmlBody(string p_strCharset, byte[] p_btBody)
        {
            Encoding l_objEncoding;
            try
            {
                l_objEncoding = Encoding.GetEncoding(p_strCharset);
            }
            catch (Exception)
            {
                l_objEncoding = Encoding.UTF8;
            }
            m_objBuilder.HtmlBody = l_objEncoding.GetString(p_btBody ?? new byte[0]);
        }

        public void AddHeaderField(string p_strName, string p_strValue)
        {
            m_objMessage.Headers.Add(p_strName, p_strValue ?? "");
        }

        public void AddFileAttachment(string p_strPath)
        {
            m_objBuilder.Attachments.Add(p_strPath);
        }

        /// <summary>
        /// Adds a file that the HTML body shows inline; returns its new Content-ID.
        /// </summary>
        public string AddRelatedFile(string p_strPath)
        {
            MimeEntity l_objResource = m_objBuilder.LinkedResources.Add(p_strPath);
            l_objResource.ContentId = MimeUtils.GenerateMessageId();
            return l_objResource.ContentId;
        }

        public void AddDataAttachment(string p_strFileName, byte[] p_btData)
        {
            m_objBuilder.Attachments.Add(p_strFileName, p_btData ?? new byte[0]);
        }

        /// <summary>
        /// Attaches a whole message given as MIME bytes; null adds nothing.
        /// </summary>
        public void AttachMessage(byte[] p_btMime)
        {
            if (p_btMime == null)
            {
                return;
            }
            MessagePart l_objPart = new MessagePart { Message = MimeMessage.Load(new MemoryStream(p_btMime)) };
            l_objPart.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
            m_objBuilder.Attachments.Add(l_objPart);
        }

        public bool SaveEml(string p_strPath)
        {
            try
            {
                m_objMessage.Body = m_objBuilder.ToMessageBody();
                m_objMessage.WriteTo(p_strPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool LoadEml(string p_strPath)
        {
            try
            {
                Load(MimeMessage.Load(p_strPath));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void SetFromMimeText(string p_strMime)
        {
            Load(MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(p_strMime ?? ""))));
        }

        /// <summary>
        /// Takes over a parsed message, keeping its bodies and attachments for a later save.
        /// </summary>
        private void Load(MimeMessage p_objMessage)
        {
            m_objMessage = p_objMessage;
            m_objBuilder = new BodyBuilder { TextBody = p_objMessage.TextBody, HtmlBody = p_objMessage.HtmlBody };
            foreach (MimeEntity l_objAttachment in p_objMessage.Attachments)
            {
                m_objBuilder.Attachments.Add(l_objAttachment);
            }
        }

        private MimeEntity Attachment(int p_intIndex)
        {
            return m_objMessage.Attachments.ElementAt(p_intIndex);
        }

        public string GetAttachmentFilename(int p_intIndex)
        {
            MimeEntity l_objEntity = Attachment(p_intIndex);
            MimePart l_objPart = l_objEntity as MimePart;
            return l_objPart != null ? l_objPart.FileName : l_objEntity.ContentDisposition?.FileName;
        }

        public byte[] GetAttachmentData(int p_intIndex)
        {
            MemoryStream l_objStream = new MemoryStream();
            MimeEntity l_objEntity = Attachment(p_intIndex);
            MimePart l_objPart = l_objEntity as MimePart;
            if (l_objPart != null)
            {
                l_objPart.Content.DecodeTo(l_objStream);
            }
            else
            {
                ((MessagePart)l_objEntity).Message.WriteTo(l_objStream);
            }
            return l_objStream.ToArray();
        }

        public string GetAttachmentContentID(int p_intIndex)
        {
            return Attachment(p_intIndex).ContentId;
        }

        public string GetTo(int p_intIndex) { return m_objMessage.To.Mailboxes.ElementAt(p_intIndex).Address; }
        public string GetCC(int p_intIndex) { return m_objMessage.Cc.Mailboxes.ElementAt(p_intIndex).Address; }
        public string GetBcc(int p_intIndex) { return m_objMessage.Bcc.Mailboxes.ElementAt(p_intIndex).Address; }

        public bool HasPlainTextBody() { return m_objMessage.TextBody != null; }
        public string GetPlainTextBody() { return m_objMessage.TextBody; }
        public bool HasHtmlBody() { return m_objMessage.HtmlBody != null; }
        public string GetHtmlBody() { return m_objMessage.HtmlBody; }
    }
}
