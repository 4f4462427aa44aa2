/*
 * Describes the public-folder root with a fixed name and an all-zero ID, plus lists for its
 * subfolder IDs and child folders. Each construction stores the new instance under key 0 in the
 * shared static table, replacing any earlier one. CloseEDBEngine clears that table between runs.
 */
using System.Collections;


namespace PrinoVex.Recovery.Edb
{
    public class EDBPublicFolder
    {
        public static Hashtable hshEDBPublicFolder = new Hashtable();

        private string m_strPublicFolderId;
        public string strPublicFolderId
        {
            get { return m_strPublicFolderId; }
            set { m_strPublicFolderId = value; }
        }
        public ArrayList alistSubFolderIds;


        private string m_strName;
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        private Hashtable m_hshPublicFolders;
        public Hashtable PublicFolders
        {
            get { return m_hshPublicFolders; }
            set { m_hshPublicFolders = value; }
        }

        public EDBPublicFolder()
        {
            this.Name = "Public folder";
            hshEDBPublicFolder[0] = this;
            this.strPublicFolderId = "0000000000000000";

            this.alistSubFolderIds = new ArrayList();

            this.PublicFolders = new Hashtable();
        }


    }
}
