/*
 * Holds a tag ID, an offset, and a flag ID with a boolean marking it present; the constructor sets
 * all of them to zero or false.
 */
namespace PrinoVex.Recovery.Edb
{
    class EdbTaggedColumn
    {
        internal ushort m_ui16TagID;
        internal ushort m_ui16Offset;

        internal bool m_blTagFlgPresent;
        internal int m_intTagFlagId;

        internal EdbTaggedColumn()
        {
            m_ui16TagID = 0;
            m_ui16Offset = 0;
            m_intTagFlagId = 0;
            m_blTagFlgPresent = false;
        }
    }
}
