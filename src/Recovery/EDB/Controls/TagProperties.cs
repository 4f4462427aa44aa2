namespace PrinoVex.Recovery.EDB.Controls
{
    /// <summary>
    /// What a node of the folder tree stands for: a folder of a mailbox, and whether it is ticked.
    /// </summary>
    public class TagProperties
    {
        public string folderID;
        public string MailboxName;
        public string MailboxID;
        public bool Checked;
    }

    /// <summary>
    /// The scan worker's argument.
    /// </summary>
    public class ScanThreadData
    {
        public string EdbPath;
        public string StmPath;
        public int ScanThreadCount;
        public bool IsAdvanceScan;
    }

    /// <summary>
    /// A folder's item grid and the folder's name.
    /// </summary>
    public class GridThreadData
    {
        public System.Windows.Forms.DataGridView Grid;
        public string FolderName;
    }

    /// <summary>
    /// The program's own configuration values.
    /// </summary>
    public static class ConfigurationManager
    {
        /// <summary>
        /// The charset setting, "" when none is set.
        /// </summary>
        public static string Charset
        {
            get { return PrinoVex.UIFramework.Settings.GetSettingValue("Charset") ?? ""; }
        }
    }
}
