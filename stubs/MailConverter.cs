// Stand-in for the licensed MailConverterX EML-to-PDF converter (a Windows COM component).
// The project holds no licence key, so the registration check stays in force: Register accepts
// no name and key, and Convert, while unregistered, writes nothing and sets ErrorMessage.
// It renders no PDF.
namespace MailConverter
{
    /// <summary>
    /// The converter's interface, as the PDF library calls it.
    /// </summary>
    public interface MailConverterX
    {
        void Register(string p_strName, string p_strKey);
        void Convert(string p_strSource, string p_strDestination, string p_strOptions);
        string ErrorMessage { get; }
    }

    /// <summary>
    /// The creatable converter class.
    /// </summary>
    public class MailConverterXClass : MailConverterX
    {
        private bool m_blRegistered = false;
        private string m_strErrorMessage = "";

        /// <summary>
        /// No licence is held here, so no name and key are accepted.
        /// </summary>
        public void Register(string p_strName, string p_strKey)
        {
            m_blRegistered = false;
            m_strErrorMessage = "Registration refused: no valid licence for '" + p_strName + "'.";
        }

        public void Convert(string p_strSource, string p_strDestination, string p_strOptions)
        {
            if (!m_blRegistered)
            {
                m_strErrorMessage = "The converter is not registered; " + p_strSource + " was not converted.";
            }
        }

        public string ErrorMessage
        {
            get { return m_strErrorMessage; }
        }
    }
}
