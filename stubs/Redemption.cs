// Stand-in for Outlook Redemption's RDO objects, the COM library through which the exporter
// writes into Exchange mailboxes; neither it nor an Exchange server can be had here. Only the
// members the exporter calls. A logged-on mailbox is a folder named after the account under the
// folder that the setting "ExchangeStoreFolder" names (appSettings; default: ExchangeStore in the
// temporary folder); each mail folder is a folder in it, and each item a file of its properties,
// mails as the .eml they were imported from.
using System;
using System.IO;
using System.Linq;

namespace Redemption
{
    public enum rdoSaveAsType
    {
        olRFC822 = 1024
    }

    public class RDOSession
    {
        private string m_strMailboxPath;

        /// <summary>
        /// Opens the account's mailbox, creating it on first use.
        /// </summary>
        public void LogonExchangeMailbox(string p_strUserName, string p_strServerName)
        {
            string l_strRoot = System.Configuration.ConfigurationManager.AppSettings["ExchangeStoreFolder"]
                ?? Path.Combine(Path.GetTempPath(), "ExchangeStore");
            m_strMailboxPath = Path.Combine(l_strRoot, p_strUserName);
            Directory.CreateDirectory(m_strMailboxPath);
        }

        public RDOStores Stores
        {
            get { return new RDOStores(m_strMailboxPath); }
        }

        public void Logoff()
        {
            m_strMailboxPath = null;
        }
    }

    public class RDOStores
    {
        private readonly string m_strMailboxPath;

        internal RDOStores(string p_strMailboxPath)
        {
            m_strMailboxPath = p_strMailboxPath;
        }

        public RDOStore DefaultStore
        {
            get
            {
                if (m_strMailboxPath == null)
                    throw new InvalidOperationException("Not logged on.");
                return new RDOStore(m_strMailboxPath);
            }
        }
    }

    public class RDOStore
    {
        private readonly string m_strPath;

        internal RDOStore(string p_strPath)
        {
            m_strPath = p_strPath;
        }

        public RDOFolder IPMRootFolder
        {
            get { return new RDOFolder(m_strPath); }
        }
    }

    public class RDOFolder
    {
        private readonly string m_strPath;

        internal RDOFolder(string p_strPath)
        {
            m_strPath = p_strPath;
        }

        public string Name
        {
            get { return Path.GetFileName(m_strPath); }
        }

        public RDOFolders Folders
        {
            get { return new RDOFolders(m_strPath); }
        }

        public RDOItems Items
        {
            get { return new RDOItems(m_strPath); }
        }
    }

    public class RDOFolders
    {
        private readonly string m_strPath;

        internal RDOFolders(string p_strPath)
        {
            m_strPath = p_strPath;
        }

        /// <summary>
        /// The subfolder of that name, or null.
        /// </summary>
        public RDOFolder Item(string p_strName)
        {
            string l_strPath = Path.Combine(m_strPath, p_strName);
            return Directory.Exists(l_strPath) ? new RDOFolder(l_strPath) : null;
        }

        public RDOFolder Add(string p_strName)
        {
            string l_strPath = Path.Combine(m_strPath, p_strName);
            Directory.CreateDirectory(l_strPath);
            return new RDOFolder(l_strPath);
        }
    }

    public class RDOItems
    {
        private readonly string m_strPath;

        internal RDOItems(string p_strPath)
        {
            m_strPath = p_strPath;
        }

        public int Count
        {
            get { return Directory.GetFiles(m_strPath).Length; }
        }

        /// <summary>
        /// A new, unsaved item of the message class.
        /// </summary>
        public RDOMail Add(string p_strMessageClass)
        {
            RDOMail l_objItem;
            switch (p_strMessageClass)
            {
                case "IPM.Contact": l_objItem = new RDOContactItem(); break;
                case "IPM.Appointment": l_objItem = new RDOAppointmentItem(); break;
                case "IPM.Task": l_objItem = new RDOTaskItem(); break;
                case "IPM.Activity": l_objItem = new RDOJournalItem(); break;
                default: l_objItem = new RDOMail(); break;
            }
            l_objItem.MessageClass = p_strMessageClass;
            l_objItem.m_strFolderPath = m_strPath;
            return l_objItem;
        }
    }

    public class RDOMail
    {
        internal string m_strFolderPath;
        private string m_strImportedPath;

        public string MessageClass { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// Takes the item's content from a file; only RFC 822 (.eml) files.
        /// </summary>
        public void Import(string p_strPath, rdoSaveAsType p_enmType)
        {
            if (!File.Exists(p_strPath))
                throw new FileNotFoundException("Nothing to import", p_strPath);
            m_strImportedPath = p_strPath;
        }

        /// <summary>
        /// Writes the item into its folder: the imported .eml, else a file of its properties.
        /// </summary>
        public void Save()
        {
            string l_strName = Path.Combine(m_strFolderPath, (Directory.GetFiles(m_strFolderPath).Length + 1).ToString("D4"));
            if (m_strImportedPath != null)
            {
                File.Copy(m_strImportedPath, l_strName + ".eml", true);
                return;
            }
            File.WriteAllLines(l_strName + ".txt", GetType().GetProperties()
                .Select(p => p.Name + ": " + p.GetValue(this, null)).ToArray());
        }
    }

    public class RDOContactItem : RDOMail
    {
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email1Address { get; set; }
        public string CompanyName { get; set; }
    }

    public class RDOAppointmentItem : RDOMail
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Location { get; set; }
    }

    public class RDOTaskItem : RDOMail
    {
        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public int PercentComplete { get; set; }
    }

    public class RDOJournalItem : RDOMail
    {
        public DateTime Start { get; set; }
    }
}
