using System;
using System.IO;
using System.Text;
using log4net;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// Reads the sender (From) held in the N67b6 column: its name and e-mail address.
    /// </summary>
    class EdbSenderReader
    {
        /// <summary>
        /// Exctracts From value with 67b6 tag
        /// </summary>
        static internal bool GetFromValue(byte[] p_btData, out EdbRecipient objFrom)
        {
            bool bResult = false;
            objFrom = null;
            System.IO.Stream ms = null;
            System.IO.BinaryReader br = null;
            System.Text.ASCIIEncoding encoding = null;
            int intStartPos;
            try
            {
                ms = new MemoryStream(p_btData);
                br = new BinaryReader(ms);
                encoding = new ASCIIEncoding();

                // Layout assumed: 4 bytes skipped, a 1-byte name length at offset 4, and the name
                // starting at offset 5. For example, a length of 3 takes bytes 5 to 7.
                ms.Position = 4;
                intStartPos = 5;
                int nameLen = br.ReadByte();
                // A sender with an empty name may still carry an address.
                objFrom = new EdbRecipient();
                if (nameLen > 0)
                {
                    string[] strarr;
                    
                    objFrom.strName = encoding.GetString(p_btData, intStartPos, nameLen);
                }

                // The position moves past the name even when nameLen is 0, so the email length
                // byte is always read next.
                br.BaseStream.Position += nameLen;
                
                //After the name is the size of the email preceeded by 1 byte. If the email size is less than 65 then
                //the size is stored as such followed by the email else 2 blank bytes are added followed by the string
                byte intEmailLenBytes = br.ReadByte();
                int emailLen = 0;

                if (intEmailLenBytes < 65) //EDB2007: if the email length is less than 65 then take value as such
                {
                    emailLen = intEmailLenBytes;
                    byte[] btEmail = br.ReadBytes(emailLen);
                    string strEmail = encoding.GetString(btEmail);
                    if (strEmail.Contains("@") && strEmail.Contains("."))
                        objFrom.strEmail = strEmail;
                }
                else //EDB2007: else if email length is more than 64 read till 00 00 00. The first zero belongs to last ASCII character(i.e. belong to email)
                {
                    string strName;
                    string strEmail;
                    // The length byte is stepped back over and read again as the first character
                    // of the address.
                    ms.Position--;
                    
                    StringBuilder stb = new StringBuilder();

                    strEmail = "";
                    byte emailnamebyte = br.ReadByte();
                    // The loop ends at a zero byte or at the end of the buffer. When the buffer
                    // runs out first, the next ReadByte throws and the result is false.
                    while (emailnamebyte != 0 && ms.Position < ms.Length)
                    {
                        stb.Append(char.ConvertFromUtf32(emailnamebyte));
                        emailnamebyte = br.ReadByte();
                    }
                    strEmail += stb.ToString();
                    if (strEmail.Contains("@") && strEmail.Contains("."))
                        objFrom.strEmail = strEmail;

                    stb.Length = 0;
                    emailnamebyte = br.ReadByte();
                    while (emailnamebyte != 0 && ms.Position < ms.Length)
                    {
                        stb.Append(char.ConvertFromUtf32(emailnamebyte));
                        emailnamebyte = br.ReadByte();
                    }

                    strName = stb.ToString();

                    // A second string that contains "@" replaces the address found before it.
                    if (strName.Contains("@") )
                        objFrom.strEmail = strName;
                }
                // True means the bytes parsed without an exception; the address may still be
                // empty.
                bResult = true;
            }
            catch(Exception)
            {
            }

            return bResult;
        }

        /// <summary>
        /// Exctracts From value with 67b6 tag and codepage encoding
        /// </summary>
        static internal bool GetFromValueWithCodePage(byte[] p_btData, out EdbRecipient objFrom, int p_intInternetCodePageId)
        {
            bool bResult = false;
            objFrom = null;

            System.IO.Stream ms = null;
            System.IO.BinaryReader br = null;
            System.Text.Encoding encoding = null;
            int intStartPos;
            try
            {
                ms = new MemoryStream(p_btData);
                br = new BinaryReader(ms);

                if (p_intInternetCodePageId != -1)
                {
                    encoding = System.Text.Encoding.GetEncoding(p_intInternetCodePageId);
                }
                else
                {
                    encoding = new ASCIIEncoding();
                }

                ms.Position = 4;
                intStartPos = 5;
                int nameLen = br.ReadByte();
                // A sender with an empty name may still carry an address.
                objFrom = new EdbRecipient();
                if (nameLen > 0)
                {
                    string[] strarr;
                    // A Unicode code page other than UTF-8 (65001) is swapped for 28591, so
                    // single-byte names are not decoded as UTF-16 pairs.
                    if (encoding.EncodingName.StartsWith("Unicode") && encoding.CodePage != 65001)
                    {
                        encoding = Encoding.GetEncoding(28591);
                    }
                    objFrom.strName = encoding.GetString(p_btData, intStartPos, nameLen);
                }

                br.BaseStream.Position += nameLen;

                //After the name is the size of the email preceeded by 1 byte. If the email size is less than 65 then
                //the size is stored as such followed by the email else 2 blank bytes are added followed by the string
                byte intEmailLenBytes = br.ReadByte();

                int emailLen = 0;

                if (intEmailLenBytes < 65) //EDB2007: if the email length is less than 65 then take value as such
                {
                    emailLen = intEmailLenBytes;
                    byte[] btEmail = br.ReadBytes(emailLen);
                    // The address uses the code page encoding, but the long form below is always
                    // built byte by byte through ConvertFromUtf32.
                    string strEmail = encoding.GetString(btEmail);
                    if (strEmail.Contains("@") && strEmail.Contains("."))
                        objFrom.strEmail = strEmail;
                }
                else //EDB2007: else if email length is more than 64 read till 00 00 00. The first zero belongs to last ASCII character(i.e. belong to email)
                {
                    string strName;
                    string strEmail;
                    ms.Position--;
                    
                    StringBuilder stb = new StringBuilder();
                    
                    strEmail = "";
                    byte emailnamebyte = br.ReadByte();
                    while (emailnamebyte != 0 && ms.Position < ms.Length)
                    {
                        stb.Append(char.ConvertFromUtf32(emailnamebyte));
                        emailnamebyte = br.ReadByte();
                    }
                    strEmail += stb.ToString();
                    if (strEmail.Contains("@") && strEmail.Contains("."))
                        objFrom.strEmail = strEmail;

                    stb.Length = 0;
                    emailnamebyte = br.ReadByte();
                    while (emailnamebyte != 0 && ms.Position < ms.Length)
                    {
                        stb.Append(char.ConvertFromUtf32(emailnamebyte));
                        emailnamebyte = br.ReadByte();
                    }

                    strName = stb.ToString();

                    if (strName.Contains("@") )
                        objFrom.strEmail = strName;

                }
                bResult = true;
            }
            catch (Exception)
            {
            }

            return bResult;
        }

    }
}
