/*
 * Keeps in one place the fixed texts the program shows: its product name, the single-instance and
 * busy prompts, and the errors of Exchange export validation.
 */
namespace PrinoVex.Recovery.EDB
{
    /// <summary>
    /// Texts of the program's alerts.
    /// </summary>
    internal static class Message
    {
        internal const string PRODUCT_NAME = "PrinoVex EDB Recovery";
        internal const string ANOTHER_APP_RUNNING = "Another copy of the program is already running.";
        internal const string APP_BUSY = "The program is busy. Do you want to continue?";
        internal const string VALIDATE_MESSAGE_EXPORTEXCHANGE = "Enter an Exchange mailbox name for every recovered mailbox.";
        internal const string EXPORT_EXCH_VALIDATE = "Not every Exchange mailbox name could be validated.";
        internal const string MAILBOX_VALIDATE = "The mailbox could not be found in the directory.";
    }
}
