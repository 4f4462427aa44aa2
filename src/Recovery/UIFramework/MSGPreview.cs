using System.Windows.Forms;

namespace PrinoVex.UIFramework
{
    /// <summary>
    /// Shows one item: its sender, recipients, subject, date and body.
    /// </summary>
    public class MSGPreview : UserControl
    {
        private readonly Label m_lblHeader;
        private readonly TextBox m_txtBody;

        public MSGPreview()
        {
            m_txtBody = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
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
            m_txtBody.Text = p_strBody;
        }
    }
}
