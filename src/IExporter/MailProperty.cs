/*
 * Carries one mail item's header name/value map, MIME content and EML path; the constructor starts
 * the header map empty, not null.
 */
using System.Collections.Generic;

namespace PrinoVex.IExporter
{
    public class MailProperty
    {
        public Dictionary<string, string> MailHeaders;

        /// <summary>
        /// Property for MIMEContent
        /// </summary>
        public string MIMEContent;

        public string EMLPath;

        public MailProperty()
        {
            MailHeaders = new Dictionary<string, string>();
        }

    }
}
