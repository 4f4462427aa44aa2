using System;
using System.IO;
using System.Threading;
namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// This class encapsulate the required paramters to each thread scanning EDB file
    /// </summary>
    public class AdvScanThreadParam
    {
        /// <summary>
        /// Filestream 
        /// </summary>
        public System.IO.FileStream m_fileStream;
        /// <summary>
        /// ManualResetEvent object to signal the main thread on scan completion
        /// </summary>
        public ManualResetEvent m_objDoneEvent;
        /// <summary>
        /// Start offset of the portion to be scanned
        /// </summary>
        public Int64 m_lngStartOffset;
        /// <summary>
        /// End offset of the portion to be scanned
        /// </summary>
        public Int64 m_lngEndOffset;

        /// <summary>
        /// The range is stored as given; nothing here checks that the start lies before the end or
        /// that both fall inside the stream.
        /// </summary>
        public AdvScanThreadParam(Int64 p_lngStartOffset, Int64 p_lngEndOffset, FileStream p_objFileStream, ManualResetEvent p_objDoneEvent)
        {
            
            m_lngStartOffset = p_lngStartOffset;
            m_lngEndOffset = p_lngEndOffset;
            // The same FileStream object is kept by reference, so any thread given this parameter
            // moves the shared stream position when it seeks.
            m_fileStream = p_objFileStream;
            // The scanning thread is expected to set this event when its range is done, so the
            // main thread can wait on it.
            m_objDoneEvent = p_objDoneEvent;
        }
        /// <summary>
        /// Start offset of the EDB file portion to be scanned
        /// </summary>
        public Int64 StartOffset
        {
            get { return m_lngStartOffset; }
        }
        /// <summary>
        /// End offset of the EDB file portion to be scanned
        /// </summary>
        public Int64 EndOffset
        {
            get { return m_lngEndOffset; }
        }
        /// <summary>
        /// File stream object
        /// </summary>
        public FileStream FileStream
        {
            get { return m_fileStream; }
        }
        /// <summary>
        /// ManualResetEvent object
        /// </summary>
        public ManualResetEvent DoneEvent
        {
            get { return m_objDoneEvent; }
        }
    }
}
