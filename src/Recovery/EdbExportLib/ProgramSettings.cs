using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Itenso.Rtf.Converter.Html;

namespace EDBToEMLExporter
{
    /// <summary>
    /// Settings of the RTF to HTML conversion. The defaults convert to HTML without saving images
    /// or logs.
    /// </summary>
    internal class ProgramSettings
    {
        internal string ImageFileNamePattern = "{0}{1}";
        internal ImageFormat ImageFormat = ImageFormat.Jpeg;
        internal bool LogParser = false;
        internal string LogDirectory = Path.GetTempPath();
        internal bool SaveImage = false;
        internal string DestinationDirectory = Path.GetTempPath();
        internal Color ImageBackgroundColor = Color.White;
        internal bool ExtendedImageScale = false;
        internal string CharacterSet = null;
        internal string SourceFileNameWithoutExtension = "Temp";
        internal string ImagesPath = null;
        internal bool ShowHiddenText = false;
        internal bool UseNonBreakingSpaces = false;
        internal RtfHtmlConvertScope ConvertScope = RtfHtmlConvertScope.None;
        internal string StyleSheets = null;
        internal bool ConvertVisualHyperlinks = false;
        internal string VisualHyperlinkPattern = null;
        internal string SpecialCharsRepresentation = null;

        /// <summary>
        /// A file in the directory named after the source file, with the extension.
        /// </summary>
        internal string BuildDestinationFileName(string p_strDirectory, string p_strExtension)
        {
            return Path.Combine(p_strDirectory ?? "", SourceFileNameWithoutExtension + p_strExtension);
        }
    }
}
