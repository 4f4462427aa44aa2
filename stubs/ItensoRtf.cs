// Stand-in for Itenso.Rtf (an RTF parser, interpreter and HTML converter that no registry here
// serves): the types and members EDBPDFMapper calls. The RTF-to-HTML conversion is handed on to
// RtfPipe; the parse step keeps the RTF text of the root group.
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Itenso.Rtf
{
    public interface IRtfSource { }
    public interface IRtfParserListener { }
    public interface IRtfInterpreterListener { }

    /// <summary>
    /// A parsed RTF group; here its text.
    /// </summary>
    public interface IRtfGroup
    {
        string Text { get; }
    }

    public interface IRtfDocument
    {
        string Rtf { get; }
    }

    internal class RtfText : IRtfGroup, IRtfDocument
    {
        internal RtfText(string p_strText) { Text = p_strText; }
        public string Text { get; private set; }
        public string Rtf { get { return Text; } }
    }
}

namespace Itenso.Rtf.Parser
{
    public interface IRtfParser
    {
        bool IgnoreContentAfterRootGroup { set; }
        void AddParserListener(IRtfParserListener p_objListener);
        void Parse(IRtfSource p_objSource);
    }

    /// <summary>
    /// Finds the root group and hands its text to the structure builders among the listeners.
    /// </summary>
    public class RtfParser : IRtfParser
    {
        private readonly System.Collections.ArrayList m_alstListeners = new System.Collections.ArrayList();

        public RtfParser(params IRtfParserListener[] p_arrListeners)
        {
            m_alstListeners.AddRange(p_arrListeners);
        }

        public bool IgnoreContentAfterRootGroup { get; set; }

        public void AddParserListener(IRtfParserListener p_objListener)
        {
            m_alstListeners.Add(p_objListener);
        }

        public void Parse(IRtfSource p_objSource)
        {
            string l_strText = ((Itenso.Rtf.Support.RtfSource)p_objSource).Text;
            int l_intStart = l_strText.IndexOf('{');
            if (l_intStart < 0)
            {
                throw new InvalidDataException("No RTF group found.");
            }
            int l_intDepth = 0, l_intEnd = -1;
            for (int l_intPos = l_intStart; l_intPos < l_strText.Length && l_intEnd < 0; l_intPos++)
            {
                if (l_strText[l_intPos] == '\\')
                    l_intPos++;
                else if (l_strText[l_intPos] == '{')
                    l_intDepth++;
                else if (l_strText[l_intPos] == '}' && --l_intDepth == 0)
                    l_intEnd = l_intPos;
            }
            if (l_intEnd < 0 || (!IgnoreContentAfterRootGroup && l_strText.Substring(l_intEnd + 1).Trim().Length > 0))
            {
                throw new InvalidDataException("Unbalanced RTF groups.");
            }
            string l_strRoot = l_strText.Substring(l_intStart, l_intEnd - l_intStart + 1);
            foreach (object l_objListener in m_alstListeners)
            {
                if (l_objListener is RtfParserListenerStructureBuilder)
                    ((RtfParserListenerStructureBuilder)l_objListener).StructureRoot = new RtfText(l_strRoot);
                else if (l_objListener is RtfParserListenerFileLogger)
                    ((RtfParserListenerFileLogger)l_objListener).Log(l_strRoot);
            }
        }
    }

    public class RtfParserListenerStructureBuilder : IRtfParserListener
    {
        public IRtfGroup StructureRoot { get; internal set; }
    }

    /// <summary>
    /// Writes the parsed root group to a log file.
    /// </summary>
    public class RtfParserListenerFileLogger : IRtfParserListener
    {
        private readonly string m_strFileName;

        public RtfParserListenerFileLogger(string p_strFileName)
        {
            m_strFileName = p_strFileName;
        }

        /// <summary>
        /// This stub writes the whole root group's text once. Itenso.Rtf's file logger records the
        /// parser's events as they occur.
        /// </summary>
        internal void Log(string p_strRoot)
        {
            File.WriteAllText(m_strFileName, p_strRoot);
        }
    }
}

namespace Itenso.Rtf.Support
{
    /// <summary>
    /// RTF read from a stream, one character per byte.
    /// </summary>
    public class RtfSource : IRtfSource
    {
        public RtfSource(Stream p_objStream)
        {
            Text = new StreamReader(p_objStream, Encoding.GetEncoding(28591)).ReadToEnd();
        }

        internal string Text { get; private set; }
    }

    public static class RtfInterpreterTool
    {
        public static IRtfDocument BuildDoc(IRtfGroup p_objGroup, params IRtfInterpreterListener[] p_arrListeners)
        {
            // BuildDoc here ignores its listeners and copies the group's text. Itenso.Rtf's
            // interpreter notifies listeners while it builds the document, so a passed
            // RtfImageConverter would save the pictures it meets; here no image files are written
            // and no interpreter log is kept.
            return new RtfText(p_objGroup.Text);
        }
    }
}

namespace Itenso.Rtf.Interpreter
{
    public class RtfInterpreterListenerFileLogger : IRtfInterpreterListener { }
}

namespace Itenso.Rtf.Converter.Image
{
    public interface IRtfVisualImageAdapter { }

    public class RtfVisualImageAdapter : IRtfVisualImageAdapter
    {
        public RtfVisualImageAdapter(string p_strFileNamePattern, ImageFormat p_objFormat) { }
    }

    public class RtfImageConvertSettings
    {
        public RtfImageConvertSettings(IRtfVisualImageAdapter p_objAdapter) { }
        public string ImagesPath { get; set; }
        public Color BackgroundColor { get; set; }
        public float ScaleExtension { get; set; }
    }

    public class RtfImageConverter : IRtfInterpreterListener
    {
        public RtfImageConverter(RtfImageConvertSettings p_objSettings) { }
    }
}

namespace Itenso.Rtf.Converter.Html
{
    public enum RtfHtmlConvertScope
    {
        None = 0x00,
        Document = 0x01,
        Html = 0x02,
        Head = 0x04,
        Body = 0x08,
        Content = 0x10,
        All = Document | Html | Head | Body | Content,
    }

    public class RtfHtmlConvertSettings
    {
        public RtfHtmlConvertSettings(Itenso.Rtf.Converter.Image.IRtfVisualImageAdapter p_objAdapter)
        {
            ConvertScope = RtfHtmlConvertScope.All;
            StyleSheetLinks = new StringCollection();
        }

        public string CharacterSet { get; set; }
        public string Title { get; set; }
        public string ImagesPath { get; set; }
        public bool IsShowHiddenText { get; set; }
        public bool UseNonBreakingSpaces { get; set; }
        public RtfHtmlConvertScope ConvertScope { get; set; }
        public bool ConvertVisualHyperlinks { get; set; }
        public string VisualHyperlinkPattern { get; set; }
        public string SpecialCharsRepresentation { get; set; }
        public StringCollection StyleSheetLinks { get; private set; }
    }

    /// <summary>
    /// Converts the document with RtfPipe; with the Head scope the result is a whole page with
    /// the title, charset and style sheet links.
    /// </summary>
    public class RtfHtmlConverter
    {
        private readonly IRtfDocument m_objDocument;
        private readonly RtfHtmlConvertSettings m_objSettings;

        public RtfHtmlConverter(IRtfDocument p_objDocument, RtfHtmlConvertSettings p_objSettings)
        {
            m_objDocument = p_objDocument;
            m_objSettings = p_objSettings;
        }

        /// <summary>
        /// RtfPipe does the conversion here, so the hidden-text, non-breaking-space, hyperlink,
        /// special-character and image settings are not used, unlike Itenso.Rtf's own converter,
        /// which applies them. Only the Head scope, title, charset and style sheet links change the
        /// output.
        /// </summary>
        public string Convert()
        {
            string l_strContent = RtfPipe.Rtf.ToHtml(m_objDocument.Rtf);
            if ((m_objSettings.ConvertScope & RtfHtmlConvertScope.Head) == 0)
            {
                return l_strContent;
            }
            StringBuilder l_objHtml = new StringBuilder("<html><head>");
            l_objHtml.Append("<meta http-equiv=\"content-type\" content=\"text/html; charset=" + (m_objSettings.CharacterSet ?? "UTF-8") + "\">");
            l_objHtml.Append("<title>" + System.Net.WebUtility.HtmlEncode(m_objSettings.Title ?? "") + "</title>");
            foreach (string l_strLink in m_objSettings.StyleSheetLinks)
            {
                l_objHtml.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + l_strLink + "\">");
            }
            return l_objHtml.Append("</head><body>").Append(l_strContent).Append("</body></html>").ToString();
        }
    }
}
