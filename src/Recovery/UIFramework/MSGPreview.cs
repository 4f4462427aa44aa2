using System.Windows.Forms;

namespace PrinoVex.UIFramework
{
    /// <summary>
    /// Shows one item: its sender, recipients, subject, date and body.
    /// </summary>
    public class MSGPreview : UserControl
    {
        private readonly Label m_lblHeader;
        private readonly RichTextBox m_txtBody;

        public MSGPreview()
        {
            m_txtBody = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, ScrollBars = RichTextBoxScrollBars.Both };
            m_lblHeader = new Label { Dock = DockStyle.Top, Height = 64 };
            Controls.Add(m_txtBody);
            Controls.Add(m_lblHeader);
        }

        /// <summary>
        /// The header lines shown above the body.
        /// </summary>
        public string HeaderText
        {
            get { return m_lblHeader.Text; }
        }

        public string BodyText
        {
            get { return m_txtBody.Text; }
        }

        public void ShowItem(string p_strFrom, string p_strTo, string p_strSubject, string p_strDate, string p_strBody)
        {
            m_lblHeader.Text = "From: " + p_strFrom + "\r\nTo: " + p_strTo + "\r\nSubject: " + p_strSubject + "\r\nDate: " + p_strDate;
            // An RTF body (RTFBody) is shown as its text; any other body as it is.
            if (p_strBody != null && p_strBody.StartsWith(@"{\rtf"))
                m_txtBody.Rtf = p_strBody;
            else
                m_txtBody.Text = p_strBody;
        }
    }
}
