/*
 * Holds one recipient's display name and email address, both empty strings at first and settable
 * only within the assembly. GetRecepients converts a hex string to bytes and has
 * EdbRecipientReader split the recipients into To, CC and BCC lists. It hands each non-empty list
 * back as an array.
 */
using System;
using System.Collections;
using log4net;


namespace PrinoVex.Recovery.Edb
{
    public class EdbRecipient
    {
        private string m_strName;
        private string m_strEmail;

        public string strName
        {
            get { return m_strName; }
            internal set { m_strName = value; }
        }

        public string strEmail
        {
            get { return m_strEmail; }
            internal set { m_strEmail = value; }
        }

        internal EdbRecipient()
        {
            strName = "";
            strEmail = "";
        }

        /// <summary>
        /// All three outputs are set to null first, so an empty list, a null byte array or an
        /// exception leaves them null rather than holding earlier values. The method returns false
        /// on every path, success included, so callers learn the outcome from the arrays;
        /// exceptions are logged through the engine's logger.
        /// </summary>
        internal static bool GetRecepients(string p_strBinData, ref EdbRecipient[] p_objTo, ref EdbRecipient[] p_objCC, ref EdbRecipient[] p_objBCC)
        {
            bool l_booRetVal = false;
            p_objTo = null;
            p_objCC = null;
            p_objBCC = null;

            ArrayList l_objTo = null;
            ArrayList l_objCC = null;
            ArrayList l_objBCC = null;

            try
            {
                byte[] l_bytBin = EdbHelper.HexStringToByteArray(p_strBinData);
                if (l_bytBin != null)
                {
                    EdbRecipientReader.ExtractRecipients(ref l_bytBin, out l_objTo, out l_objCC, out l_objBCC);

                    if ((l_objTo != null) && (l_objTo.Count != 0))
                        p_objTo = (EdbRecipient[])l_objTo.ToArray(typeof(EdbRecipient));

                    if ((l_objCC != null) && (l_objCC.Count != 0))
                        p_objCC = (EdbRecipient[])l_objCC.ToArray(typeof(EdbRecipient));

                    if ((l_objBCC != null) && (l_objBCC.Count != 0))
                        p_objBCC = (EdbRecipient[])l_objBCC.ToArray(typeof(EdbRecipient));
                }
            }
            catch (Exception ex)
            {
                EdbEngine.m_objLogFile.Error(ex.Message);
                EdbEngine.m_objLogFile.Error(ex.StackTrace);
            }
            return l_booRetVal;
        }
    }
}
