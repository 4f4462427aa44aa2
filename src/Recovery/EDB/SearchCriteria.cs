/*
 * Parallel per-character arrays that searchSpecifiedChars reads, then fills with positions.
 */
namespace PrinoVex.Recovery.Edb
{
    struct SearchCriteria
    {
        public bool[] bResetPos;
        public bool[] bsearchDir;
        public short[] i16charsTosearch;
        public bool[] bIsUnicodeChar;
        public long[] lPosfound;
    }
}
