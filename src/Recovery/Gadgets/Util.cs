using System.Windows.Forms;

namespace PrinoVex.Gadgets
{
    /// <summary>
    /// Buttons of an alert.
    /// </summary>
    public enum Choice
    {
        OK,
        YESNO
    }

    /// <summary>
    /// Modal alerts of the program.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Shows a modal alert and returns the button the user chose.
        /// </summary>
        public static DialogResult ShowAlert(string p_strCaption, string p_strText, Choice p_enmChoice = Choice.OK)
        {
            return MessageBox.Show(p_strText, p_strCaption,
                p_enmChoice == Choice.YESNO ? MessageBoxButtons.YesNo : MessageBoxButtons.OK,
                p_enmChoice == Choice.YESNO ? MessageBoxIcon.Question : MessageBoxIcon.Information);
        }
    }
}
