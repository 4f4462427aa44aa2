using System;


namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// Values read from the database file header, held in static fields so one file's layout is
    /// shared by all parsing code.
    /// </summary>
    internal static class EdbFileHeader
    {

        internal static uint m_ui32Checksum = 0;
        internal static uint m_ui32Signature = 0;
        internal static uint m_ui32FileFormatVer = 0;
        internal static uint m_ui32FileType = 0;
        internal static UInt64 m_ui64DatebaseTime = 0;
        internal static uint m_intEdbFormat = 0;
        internal static int m_intPageSize = 0;
        internal static int m_intHeaderSize = 0;
        internal static int m_intPgBodySize = 0;


        /// <summary>
        /// Fixed size used for the body of the EdbPage buffer.
        /// </summary>
        internal static readonly int intBodySize = 456;
    }
    /// <summary>
    /// One database page: a fixed header plus a raw body buffer that parsing reads from.
    /// </summary>
    internal struct EdbPage
    {

        internal struct Header
        {
            internal int CheckSumPriority;
            internal int PageNumber;
            internal long LastModified;
            internal int PreviousPageNumber;
            internal int NextPageNumber;
            internal int FDPno;
            internal short FreePageSpace;
            internal short PageCommittedSpace;
            internal short MicFree;
            internal short TagMicFree;
            internal int Flags;
        }

        internal Header m_pgHead;

        internal byte[] pageBody;

        /// <summary>
        /// The caller chooses the body length; the header starts with all fields zero.
        /// </summary>
        internal EdbPage(int intBodySize)
        {
            pageBody = new byte[intBodySize];

            m_pgHead = new EdbPage.Header();
        }
    }
    /// <summary>
    /// Describes one column of a table definition, used to find and decode its values in data
    /// pages.
    /// </summary>
    internal class EdbColumn
    {
        internal string m_strColName;

        internal string m_strColType;

        internal string m_strDefualt;

        //Number	of the	column order	in the	tabledef
        internal int m_i32ColOrder;

        //Number	of	the	column	offset	in a data	page
        internal int m_i32RecordOffset;

        //Column size	in	bytes
        internal int m_i32Length;



        internal int m_i32Flag;




        //True if	the	column is	a	tagged data	type
        internal bool m_blIsTagged;

        //True if	the	column is	a	varying	data	type
        internal bool m_blIsVariable;


        internal int m_intTypeId;

        internal int m_intLocale;

        /// <summary>
        /// Zeroes the layout fields; the name, type and default strings stay null until set by the
        /// caller.
        /// </summary>
        internal EdbColumn()
        {
            m_i32ColOrder = 0;
            m_i32RecordOffset = 0;
            m_i32Length = 0;
            m_i32Flag = 0;
            m_intLocale = 0;
            m_blIsTagged = false;
            m_blIsVariable = false;
        }
    }
}
