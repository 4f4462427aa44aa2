// Stand-in for the ADOX COM library (Microsoft ADO Ext. for DDL and Security), Windows only.
// LeafNodeDictionaryCollection's persisted mode (EDB files of 5 GB or more) names it; that mode
// also needs the Jet OLE DB provider, which Mono lacks, so it is not run here. Catalog.Create
// creates the empty database file that the connect string names; Tables lists nothing.
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace ADOX
{
    public class Table
    {
        public string Name { get; set; }
    }

    public class Tables
    {
        private readonly ArrayList m_alstTables = new ArrayList();

        public int Count
        {
            get { return m_alstTables.Count; }
        }

        public Table this[object p_objIndex]
        {
            get { return (Table)m_alstTables[(int)p_objIndex]; }
        }
    }

    public class Catalog
    {
        private readonly Tables m_objTables = new Tables();

        public Tables Tables
        {
            get { return m_objTables; }
        }

        /// <summary>
        /// The connect string of the database whose tables the catalog lists.
        /// </summary>
        public object ActiveConnection { get; set; }

        /// <summary>
        /// Creates the database file named by "Data Source=" in the connect string; throws when
        /// it exists, as the library does.
        /// </summary>
        public object Create(string p_strConnectString)
        {
            string l_strPath = Regex.Match(p_strConnectString, @"Data Source\s*=\s*([^;]+)").Groups[1].Value.Trim();
            if (File.Exists(l_strPath))
            {
                throw new IOException("Database already exists: " + l_strPath);
            }
            File.WriteAllBytes(l_strPath, new byte[0]);
            return null;
        }
    }
}
