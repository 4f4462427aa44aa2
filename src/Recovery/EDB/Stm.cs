/*
 * Rebuilds a message or an attachment as one byte array from fragments stored at given offsets in
 * the file named by the static strStmPath. Both extract methods walk the pointer's strtFragment
 * array in order, reject any fragment over the size cap, and pass each offset and length to
 * GetFragmentData, which appends the bytes to the shared output buffer. strStmPath must be set
 * before either method is called. Errors are logged through EdbEngine.m_objLogFile and reported as
 * a false return rather than thrown.
 */
using System;
using System.IO;

namespace PrinoVex.Recovery.Edb
{
    internal class Stm
    {
        /// <summary>
        /// Static path read by every method here on each call, so it must be set before extraction
        /// and is shared by all callers.
        /// </summary>
        internal static string strStmPath;
        /// <summary>
        /// Treats each fragment size as a running total, so the bytes read for a fragment are its
        /// size minus the previous one: sizes 100, 250, 400 read 100, 150 and 150 bytes. An empty
        /// fragment array leaves the data null and returns false.
        /// </summary>
        internal static bool ExtractEml(ref StmMessagePointer p_objPointer, out byte[] f_btEmlData)
        {
            bool blRet = false;
            f_btEmlData = null;
            BinaryReader objStreamReader = null;
            try
            {
                objStreamReader = new BinaryReader(new FileStream(strStmPath, FileMode.Open, FileAccess.Read, FileShare.Read));
                for (int intCount = 0; intCount < p_objPointer.strtFragment.Length; intCount++)
                {

                    // 52428800 is 50 MiB; a larger size stops the loop with false, leaving any
                    // bytes already appended in the output.
                    if (p_objPointer.strtFragment[intCount].ui64FragmentSize > 52428800ul)
                    {
                        EdbEngine.m_objLogFile.Error("Fragment size tool large " + (p_objPointer.strtFragment[intCount].ui64FragmentSize).ToString());
                        blRet = false;
                        break;
                    }

                    // The first fragment has no predecessor, so its size is read in full.
                    if (intCount == 0)
                    {
                        blRet = GetFragmentData(p_objPointer.strtFragment[intCount].ui64FragmentOffset, p_objPointer.strtFragment[intCount].ui64FragmentSize, ref f_btEmlData);
                    }
                    else
                    {
                        // The unsigned subtraction wraps when the total shrinks, and the cast to
                        // long turns that into a negative value, which fails the extraction.
                        if ((long)(p_objPointer.strtFragment[intCount].ui64FragmentSize - p_objPointer.strtFragment[intCount - 1].ui64FragmentSize) < 0)
                        {
                            blRet = false;
                        }
                        else
                        {
                            blRet = GetFragmentData(p_objPointer.strtFragment[intCount].ui64FragmentOffset, p_objPointer.strtFragment[intCount].ui64FragmentSize - p_objPointer.strtFragment[intCount - 1].ui64FragmentSize, ref f_btEmlData);
                        }
                    }

                    // Stops at the first failed read, so the output never skips over a missing
                    // fragment.
                    if (!blRet)
                    {
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                EdbEngine.m_objLogFile.Error(exp.Message);
                EdbEngine.m_objLogFile.Error(exp.StackTrace);
            }
            finally
            {
                if (objStreamReader != null)
                    objStreamReader.Close();
            }
            return blRet;
        }
        /// <summary>
        /// Unlike ExtractEml, each fragment size here is that fragment's own length, so sizes 100
        /// and 250 read 100 and then 250 bytes.
        /// </summary>
        internal static bool ExtractAttachment(ref StmAttachmentPointer p_objPointer, out byte[] f_btAttachmentData)
        {
            bool blRet = false;
            BinaryReader objStreamReader = null;
            f_btAttachmentData = null;
            try
            {
                objStreamReader = new BinaryReader(new FileStream(strStmPath, FileMode.Open, FileAccess.Read, FileShare.Read));
                for (int intCount = 0; intCount < p_objPointer.strtFragment.Length; intCount++)
                {
                    if (p_objPointer.strtFragment[intCount].ui64FragmentSize > 52428800ul)
                    {
                        EdbEngine.m_objLogFile.Error("Fragment size tool large " + (p_objPointer.strtFragment[intCount].ui64FragmentSize).ToString());
                        blRet = false;
                        break;
                    }

                    // Fragments are appended in array order, so the array order sets the byte
                    // order of the attachment.
                    blRet = GetFragmentData(p_objPointer.strtFragment[intCount].ui64FragmentOffset, p_objPointer.strtFragment[intCount].ui64FragmentSize, ref f_btAttachmentData);
                    if (!blRet)
                    {
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                EdbEngine.m_objLogFile.Error(exp.Message);
                EdbEngine.m_objLogFile.Error(exp.StackTrace);
            }
            finally
            {
                if (objStreamReader != null)
                    objStreamReader.Close();
            }
            return blRet;
        }
        /// <summary>
        /// Appends the bytes at the offset to the buffer, or creates the buffer when it is null.
        /// Each call opens the file again by path and closes it. A read near end of file can return fewer bytes
        /// than asked, so the resized array keeps zeros at its tail.
        /// </summary>
        private static bool GetFragmentData(ulong p_ui64Offset, ulong p_ui64Size, ref byte[] p_btData)
        {
            bool blRet = false;
            BinaryReader objStreamReader = null;
            try
            {
                objStreamReader = new BinaryReader(new FileStream(strStmPath, FileMode.Open, FileAccess.Read, FileShare.Read));
                // Seeks from the file start, so offsets are absolute positions in the file.
                objStreamReader.BaseStream.Seek((long)p_ui64Offset, SeekOrigin.Begin);
                if (p_btData == null)
                {
                    // The cast to int holds because both callers cap the size at 50 MiB.
                    p_btData = objStreamReader.ReadBytes((int)p_ui64Size);
                }
                else
                {
                    // Keeps the old length as the copy destination, since Array.Resize changes
                    // Length on the next line.
                    int count = p_btData.Length;
                    Array.Resize(ref p_btData, p_btData.Length + (int)p_ui64Size);
                    byte[] bBuf = objStreamReader.ReadBytes((int)p_ui64Size);
                    // Copies bBuf.Length rather than the requested size, so a short read near end
                    // of file does not throw.
                    Array.Copy(bBuf, 0, p_btData, count, bBuf.Length);
                }

                blRet = true;
            }
            catch (Exception exp)
            {
                EdbEngine.m_objLogFile.Error(exp.Message);
                EdbEngine.m_objLogFile.Error(exp.StackTrace);
            }
            finally
            {
                if (objStreamReader != null)
                    objStreamReader.Close();
            }
            return blRet;
        }
    }
}
