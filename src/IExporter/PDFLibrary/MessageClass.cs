/*
 * Holds settings shared by PDFManager and Mail: the registration values PDFManager passes to the
 * converter when it is built, the logger each class writes errors to, and the text for converter
 * options, stylesheet and pdftk metadata.
 */
using log4net;

namespace PrinoVex.IExporter.PDFLibrary
{
    internal static class MessageClass
    {
        /// <summary>
        /// Written as lines to Temp/data.txt only when that file is missing, so edits here do not
        /// reach an existing file.
        /// </summary>
        internal static string[] UpdateInfo = new string[]{"InfoKey: Creator\r\nInfoValue: SelriVel Technology",
                                                         "InfoKey: Producer\r\nInfoValue: SelriVel Technology",
                                                         "InfoKey: Author\r\nInfoValue: SelriVel Technology"};

        internal static string RegName = "<REGISTRATION_NAME>";
        internal static string RegKey = "<REGISTRATION_KEY>";

        internal static ILog ObjLogger = log4net.LogManager.GetLogger("");

        internal static string OptionString = "-c PDF -sender -rcpt -cc -date -attach -images -ps A4 -po Landscape";

        /// <summary>
        /// Copied to mc.css beside the assembly only when that file is missing; PDFManager then
        /// adds it to OptionString as a -css option.
        /// </summary>
        internal static string CSSString = "body {\r\n  font-family: Calibri, Sans-serif;\r\n}\r\nhr {\r\n  \r\n}\r\n" +
    "#header_table, #image_table {\r\n\r\n}\r\n#empty_cell {\r\n\r\n}\r\n#from_row, #header_row_odd {\r\n  \r\n}\r\n#to_row, #header_row_even {\r\n\r\n}\r\n" +
    "#cc_row {\r\n\r\n}\r\n#bcc_row {\r\n\r\n}\r\n#date_row {\r\n\r\n}\r\n#subject_row {\r\n\r\n}\r\n#attach_row {\r\n\r\n}\r\n#from_caption, #to_caption, #cc_caption," +
    " #bcc_caption, #date_caption, #subject_caption, #attach_caption {\r\n\r\n}\r\n#from_text, #to_text, #cc_text, #bcc_text, #date_text, #subject_text, #attach_text {\r\n\r\n}\r\n" +
    "#msg_body {\r\n\r\n}\r\n#attach_table {\r\n\r\n}";
    }
}
