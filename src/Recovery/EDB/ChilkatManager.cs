using System;
using System.IO;
using System.Text;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// This class handles operations on EML Creation
    /// </summary>
    class ChilkatManager
    {
        /// <summary>
        /// Create an email (EML) of the corresponding EDB record
        /// </summary>
        /// <param name="p_strEmlPath">Path of the corresponding EML file</param>
        /// <param name="p_objMessage">EdbMessage object of corresponsing EDB Msg record</param>
        /// <returns>true if the EML file was saved</returns>
        static internal bool CreateEml(string p_strEmlPath, EdbMessage p_objMessage)
        {
            bool res = false;
            Chilkat.Email eml = null;

            try
            {
                eml = new Chilkat.Email();

                // Verbose logging makes each Chilkat call record detail in the object's log.
                eml.VerboseLogging = true;               

                eml.Subject = p_objMessage.strSubject;                

                DateTime dt = p_objMessage.SentOn;
                                
                eml.EmailDate = p_objMessage.SentOn;                

                ///Following is required to mark a message as read, importatnt, or flagged
                eml.AddHeaderField("FlagRequest", p_objMessage.FlagRequest);
                
                // Importance is kept one above the stored value (1 low, 2 normal, 3 high) and is
                // mapped from its text form: 1 gives X-Priority 5, 2 gives 3, and 3 gives 1. Any
                // other value adds no priority header.
                switch (p_objMessage.Importance.ToString())
                {
                    case ("1"):
                        eml.AddHeaderField("X-Priority", "5");
                        break;
                    case ("2"):
                        eml.AddHeaderField("X-Priority", "3");
                        break;
                    case ("3"):
                        eml.AddHeaderField("X-Priority", "1");
                        break;
                    default:
                        break;
                }

                
                /* This will ensure that there is some text in the body of the email regardless of what is it that
                 * was found in the EDB */
                {
                    // The bodies are tried in this order: text, then raw bytes as HTML, then RTF
                    // text. Only the first one present is used.
                    if (p_objMessage.m_strMessageBody != "" && p_objMessage.m_strMessageBody != null)
                    {
                       
                        EdbEngine.m_objLogFile.Debug("Case 1");

                        EdbEngine.m_objLogFile.Debug(p_objMessage.m_strMessageBody);                        
                        eml.Body = p_objMessage.m_strMessageBody;

                    }
                    else if (p_objMessage.m_btMessageBody != null)
                    {

                        EdbEngine.m_objLogFile.Debug("Case 2");
                        //Message body has no text of its own 
                        //Hence detect the charset of the body bytes and set the body with that charset
                        //Else emails might come garbled
                        
                        ASCIIEncoding ascii = new ASCIIEncoding();
                        
                        // The bytes are set once as ASCII only so Chilkat can detect a charset.
                        // The body is then cleared and set again with that charset, or with utf-8
                        // if none is found.
                        eml.SetHtmlBody(ascii.GetString(p_objMessage.m_btMessageBody));
                        string strCharSet = eml.Charset;
                     
                        eml.SetHtmlBody("");                                                
                        if (strCharSet == "" || strCharSet==null)
                        {
                            eml.SetMbHtmlBody("utf-8",p_objMessage.m_btMessageBody);
                        }
                        else
                        {
                            eml.SetMbHtmlBody(strCharSet, p_objMessage.m_btMessageBody);
                        }                        
                    }
                    else if (p_objMessage.RTFBody != null && p_objMessage.RTFBody != "")
                    {

                        EdbEngine.m_objLogFile.Debug("Case 3");
                        EdbEngine.m_objLogFile.Debug(p_objMessage.RTFBody);
                        eml.Body = p_objMessage.RTFBody;
                    }
                }
               
                //Add the attachments
                if (p_objMessage.objAttachment != null)
                {
                    // strTempFile is built but not used afterwards.
                    string strTempFile = System.Environment.CurrentDirectory + @"\" + "temp2";

                    foreach (Object objecta in p_objMessage.objAttachment)
                    {

                        EdbAttachment objTempAtt = (EdbAttachment)objecta;

                        // A null file name passes this test and is handed to Chilkat as it is.
                        if (objTempAtt != null && objTempAtt.m_strAttachmentFileName != "")
                        {
                            eml.AddDataAttachment(objTempAtt.m_strAttachmentFileName, objTempAtt.m_btAttachmentData);
                        }
                    }
                }

                /*Logic added to appropriately add the To DL's*/
                if (p_objMessage.To != null)
                {
                    for (int row = 0; row < p_objMessage.To.Length; row++)
                    {
                        EdbRecipient objRecipient = p_objMessage.To[row];
                        bool boolTemp = false;
                        // A recipient with no address uses the display name as the address too.
                        if (objRecipient.strEmail == null || objRecipient.strEmail == "")
                        {
                            boolTemp = eml.AddTo(objRecipient.strName, objRecipient.strName);
                        }
                        else
                        {
                            boolTemp = eml.AddTo(objRecipient.strName, objRecipient.strEmail);
                        }
                    }
                }
                /*Logic added to appropriately add the CC DL's*/
                if (p_objMessage.CC != null)
                {
                    for (int row = 0; row < p_objMessage.CC.Length; row++)
                    {
                        EdbRecipient objRecipient = p_objMessage.CC[row];
                        bool boolTemp = false;
                        if (objRecipient.strEmail == null || objRecipient.strEmail == "")
                        {
                            boolTemp = eml.AddCC(objRecipient.strName, objRecipient.strName);
                        }
                        else
                        {
                            boolTemp = eml.AddCC(objRecipient.strName, objRecipient.strEmail);
                        }
                    }
                }
                /*Logic added to appropriately add the BCC DL's*/
                if (p_objMessage.BCC != null)
                {
                    for (int row = 0; row < p_objMessage.BCC.Length; row++)
                    {
                        EdbRecipient objRecipient = p_objMessage.BCC[row];
                        bool boolTemp = false;
                        if (objRecipient.strEmail == null || objRecipient.strEmail == "")
                        {
                            boolTemp = eml.AddBcc(objRecipient.strName, objRecipient.strName);
                        }
                        else
                        {
                            boolTemp = eml.AddBcc(objRecipient.strName, objRecipient.strEmail);
                        }
                    }
                }

                if (p_objMessage.From != null)
                {
                    eml.From = p_objMessage.From.strName;
                    if (!string.IsNullOrEmpty(p_objMessage.From.strEmail))
                        eml.FromAddress = p_objMessage.From.strEmail;
                }
                // Any exception is logged at debug level and the method returns false, so callers
                // see only a failed save.
                res = eml.SaveEml(p_strEmlPath);
            }
            catch(Exception ex )
            {
                EdbEngine.m_objLogFile.Debug(ex.Message);               
                
                if (ex.StackTrace != null)
                {
                    EdbEngine.m_objLogFile.Debug(ex.StackTrace);
                }
            }
            return res;
        }

       

    }
}
