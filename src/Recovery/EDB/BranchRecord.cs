/*
 * Plain holder of two key sizes, a key string and a child page number.
 */
namespace PrinoVex.Recovery.Edb
{
    class BranchRecord
    {
        internal ushort m_ui16CommonPgKeySize, m_ui16LocalPgKeySz;
        internal string m_strLocalPgKey;
        internal int m_intChildPgNo;
    }
}
