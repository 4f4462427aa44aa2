/*
 * Converts one Edb.EdbMessage into a PDFLibrary Mail and saves it as a PDF through the
 * ConvertToPDF object it is given. EdbMailToPDFMail picks the body from the first form present:
 * raw body bytes decoded as HTML, then the plain MessageBody, then an RTF body. It turns the RTF
 * body into HTML by running ParseRtf, InterpretRtf and ConvertHtml in that order, and each step
 * uses the static settings object. It then copies the recipients, sender, subject, date and
 * attachments, and matches attachments to the "cid:" image references in the HTML. GetMail fills a
 * Mail the same way without saving it, and it calls itself for embedded messages, which it saves
 * as PDF attachments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Reflection;
namespace PrinoVex.Recovery.EdbExportLib
{
    /// <summary>
    /// Has no instance state: RemoveInvalidCharsFromFileName is its only instance method, and the
    /// conversion methods are static and share the static fields below.
    /// </summary>
    class EDBPDFMapper
    {
        static int m_intCount = 0;
        /// <summary>
        /// One settings instance serves every call to ParseRtf, InterpretRtf and ConvertHtml, and
        /// also builds the image adapter, so a change to it affects all later conversions.
        /// </summary>
        static EDBToEMLExporter.ProgramSettings settings = new EDBToEMLExporter.ProgramSettings();
        /// <summary>
        /// Replaces each character that is invalid in a file name with '_' and then keeps at most
        /// 50 characters. On Windows "Re: Q1/Q2" becomes "Re_ Q1_Q2".
        /// </summary>
        public string RemoveInvalidCharsFromFileName(string p_strFileName)
        {
            string strFixedFileName = p_strFileName;
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                strFixedFileName = strFixedFileName.Replace(c, '_');
            // The cut comes after the replacement, so the 50-character limit applies to the fixed
            // name. A shorter name is returned at its full length.
            if (strFixedFileName.Length > 50)
                strFixedFileName = strFixedFileName.Substring(0, 50);
            return strFixedFileName;
        }
        /// <summary>
        /// Returns true only when SavePDF succeeds. Any exception that is not caught in an inner
        /// handler is logged as Fatal, and the method then returns false. The ref parameters are
        /// never reassigned; only the members of p_objMail are set.
        /// </summary>
        internal static bool EdbMailToPDFMail(ref Edb.EdbMessage p_objEdbMail,ref PrinoVex.IExporter.PDFLibrary.Mail  p_objMail, string p_strDestPath, PrinoVex.IExporter.PDFLibrary.ConvertToPDF p_objPDFConvert)
        {
            bool blnStatus = false;
            string To = null;
            string strCC = null;
            string strBCC = null;
            int i = 1;

            // Parallel lists: the entry at index n in the content-id list belongs to the image
            // name at index n. The attachment loop later looks up an attachment's content id here
            // to find its file name.
            System.Collections.ArrayList objContentIdArrayList=null;
            System.Collections.ArrayList objImageNameArrayList=null;
            string strHtmlPage="";

            // Becomes true once the decoded HTML contains any "<img " tag. It decides whether
            // HTMLBody is set right away or only after the cid references are rewritten.
            bool isHtmlInsideRtf = false;
            string strHtmlBegin = "<img ";
            string strHtmlSrc = "cid:";
            try
            {
                objContentIdArrayList=new System.Collections.ArrayList();
                objImageNameArrayList=new System.Collections.ArrayList();
                if (p_objEdbMail.bytArrMessageBody != null && p_objEdbMail.bytArrMessageBody.Length > 0)
                {
                    // The bytes are first decoded as UTF-8 only to find a "charset=" declaration.
                    // The real decoding happens further down, once the encoding is chosen.
                    String strMailBody = new UTF8Encoding().GetString(p_objEdbMail.bytArrMessageBody);
                    string strCharSetValue = "";
                    string strCharSet = "charset=";
                    int iCharSetIndex = strMailBody.IndexOf(strCharSet, StringComparison.OrdinalIgnoreCase);
                    int iCharSetEndIndex = -1, iCharSetLength = 0;
                    System.Text.Encoding objEncoding = null;
                    if (iCharSetIndex != -1)
                    {
                        iCharSetIndex += strCharSet.Length;
                        // An opening quote right after "charset=" is not part of the value. For
                        // charset="utf-8" the value starts after it and ends at the closing quote.
                        if (iCharSetIndex < strMailBody.Length && strMailBody[iCharSetIndex] == '"')
                            iCharSetIndex++;
                        // The value ends at the first '"' after its first character, or failing
                        // that at ';', or failing that at a space. The quote search covers the
                        // whole rest of the body, so a later quote wins over a nearer ';'.
                        // Unquoted "charset=iso-8859-1;" with no quote after it gives
                        // "iso-8859-1".
                        iCharSetEndIndex = strMailBody.IndexOf("\"", iCharSetIndex + 1);
                        if (iCharSetEndIndex == -1)
                            iCharSetEndIndex = strMailBody.IndexOf(";", iCharSetIndex + 1);
                        if (iCharSetEndIndex == -1)
                            iCharSetEndIndex = strMailBody.IndexOf(" ", iCharSetIndex + 1);

                        // If no end marker is found the length stays 0 and the value stays empty,
                        // which leads to UTF-8 below.
                        if (iCharSetEndIndex != -1 && iCharSetEndIndex > iCharSetIndex)
                            iCharSetLength = iCharSetEndIndex - iCharSetIndex;
                        if (iCharSetLength > 0)
                            strCharSetValue = strMailBody.Substring(iCharSetIndex, iCharSetLength);
                    }
                    // A code page stored with the message takes priority over the declared
                    // charset. An empty value, or one containing "unicode", falls back to UTF-8.
                    // An unknown charset name makes GetEncoding throw, and the method then returns
                    // false from the outer catch.
                    if (p_objEdbMail.InternetCodePageID != -1)
                    {
                        objEncoding = System.Text.Encoding.GetEncoding(p_objEdbMail.InternetCodePageID);
                    }
                    else if (strCharSetValue.Contains("unicode") || strCharSetValue.Trim() == "")
                        objEncoding = System.Text.Encoding.GetEncoding("utf-8");
                    else
                        objEncoding = System.Text.Encoding.GetEncoding(strCharSetValue);
                    
                    // This decoded text is both the HTML body and the text whose cid references
                    // the attachment loop rewrites later.
                    strHtmlPage = objEncoding.GetString(p_objEdbMail.bytArrMessageBody);
                    int iStartIndex = 0, iFinalIndex = 0, iSrcBeginIndex = 0, iSrcFinalIndex = 0;
                    // The loop condition never changes inside the loop, so the loop ends only
                    // through a break: no further "cid:" or '>' is found, or iStartIndex reaches
                    // the end of the text.
                    while (strHtmlPage.Contains(strHtmlBegin))
                    {
                        if (strHtmlPage.Length <= iStartIndex)
                            break;
                        // Set before any cid is found, so a body with "<img " tags but no "cid:"
                        // still has its HTMLBody set after the attachment loop.
                        isHtmlInsideRtf = true;
                        String strImageCID = "";
                        String strImageName = "";
                        try
                        {
                            // Each pass searches from the '>' that ended the previous reference,
                            // so every "cid:" is handled once, in order.
                            iStartIndex = strHtmlPage.IndexOf(strHtmlSrc, iStartIndex);
                            if (iStartIndex < 0)
                                break;
                            iFinalIndex = strHtmlPage.IndexOf(">", iStartIndex);
                            if (iFinalIndex < 0)
                                break;
                            String strImgSrc = strHtmlPage.Substring(iStartIndex, (iFinalIndex - iStartIndex));
                            iSrcBeginIndex = strHtmlPage.IndexOf(strHtmlSrc, iStartIndex);
                            int iSrcIndex = iSrcBeginIndex;
                            // This scan always stops by iFinalIndex at the latest, because that
                            // '>' lies after the "cid:" position where the scan starts.
                            for (; ; iSrcIndex++)
                            {
                                if (' ' == strHtmlPage[iSrcIndex] || '\r' == strHtmlPage[iSrcIndex]
                                    || '\n' == strHtmlPage[iSrcIndex]
                                    || '\"' == strHtmlPage[iSrcIndex] || '>' == strHtmlPage[iSrcIndex])
                                {
                                    break;
                                }
                            }
                            iSrcFinalIndex = iSrcIndex;
                            // For src="cid:image001.png@01D2" the scan stops at the closing quote,
                            // giving "cid:image001.png@01D2". Trimming and removing the
                            // 4-character prefix then leave "image001.png@01D2", which is matched
                            // against attachment content ids.
                            strImageCID = strHtmlPage.Substring(iSrcBeginIndex, (iSrcFinalIndex - iSrcBeginIndex));
                            strImageCID = strImageCID.Trim('\\', '\"', '"');
                            strImageCID = strImageCID.Remove(0, strHtmlSrc.Length);

                            // The image name is the text between the last ':' before the next '@'
                            // and that '@'. For "cid:image001.png@01D2" this gives "image001.png".
                            // If no '@' follows, the index is -1 and Substring throws into the
                            // catch before either list gets an entry.
                            int iSrcEndIndex = strHtmlPage.IndexOf("@", iStartIndex);
                            int j = iSrcEndIndex;
                            for (; j > 0; j--)
                            {
                                if (':' == strHtmlPage[j])
                                {
                                    break;
                                }
                            }
                            j = j + 1;
                            strImageName = strHtmlPage.Substring(j, (iSrcEndIndex - j));
                            if (strImageName.Contains(strHtmlSrc))
                                strImageName = strImageName.Remove(0, strHtmlSrc.Length);
                            // Both lists are appended together only after both values are known,
                            // which keeps their indexes aligned.
                            objContentIdArrayList.Add(strImageCID);
                            objImageNameArrayList.Add(strImageName);
                            // The next search starts at this reference's '>', so it does not find
                            // the same "cid:" again.
                            iStartIndex = iFinalIndex;
                        }
                        catch (Exception objException)
                        {
                            EdbEngineExporter.m_objLogFile.Debug(objException.Message + ", f_strImageCID : " + strImageCID + ", f_strImageName : " + strImageName);
                            EdbEngineExporter.m_objLogFile.Debug(objException.StackTrace);
                            // Even after a failure the search moves past the '>' found in this
                            // pass, so a bad reference is skipped instead of retried.
                            iStartIndex = iFinalIndex;
                            continue;
                        }
                    }
                    // Without "<img " tags there is nothing to rewrite, so the decoded text
                    // becomes the HTML body at once.
                    if (!isHtmlInsideRtf)
                        p_objMail.HTMLBody = strHtmlPage;
                }
                else if (!string.IsNullOrEmpty(p_objEdbMail.MessageBody))
                    p_objMail.Body = p_objEdbMail.MessageBody;
                else if (!string.IsNullOrEmpty(p_objEdbMail.RTFBody))
                {
                    // The temp folder is a "temp" subfolder beside the entry assembly. Cutting at
                    // the file name's index leaves the directory with its trailing separator, so
                    // appending "temp" gives a subfolder of it.
                    string strTempFolder = Assembly.GetEntryAssembly().Location;
                    FileInfo l_objFileInfo = new FileInfo(strTempFolder);
                    strTempFolder = strTempFolder.Remove(strTempFolder.IndexOf(l_objFileInfo.Name));
                    strTempFolder = strTempFolder + "temp";
                    if (!Directory.Exists(strTempFolder))
                        Directory.CreateDirectory(strTempFolder);
                    // The path is fixed, so each call overwrites the same Temp.rtf, parses it and
                    // then deletes it.
                    StreamWriter sw = new StreamWriter(strTempFolder + "\\Temp.rtf");
                    sw.Write(p_objEdbMail.RTFBody);
                    sw.Close();
                    // The adapter takes its image file pattern and format from the shared
                    // settings, and InterpretRtf and ConvertHtml both get this same adapter.
                    Itenso.Rtf.Converter.Image.RtfVisualImageAdapter imageAdapter = new Itenso.Rtf.Converter.Image.RtfVisualImageAdapter(settings.ImageFileNamePattern, settings.ImageFormat);
                    Itenso.Rtf.IRtfGroup rtfStructure = ParseRtf(strTempFolder + "\\Temp.rtf");
                    Itenso.Rtf.IRtfDocument rtfDocument = InterpretRtf(rtfStructure, imageAdapter);
                    // ParseRtf, InterpretRtf and ConvertHtml each return null on failure, so the
                    // body can be null here.
                    string strHtmlBody = ConvertHtml(rtfDocument, imageAdapter);
                    p_objMail.HTMLBody = strHtmlBody;
                    // Copying the result into strHtmlPage has no effect on HTMLBody in this
                    // branch. isHtmlInsideRtf stays false, so HTMLBody is not set again after the
                    // attachments.
                    strHtmlPage = strHtmlBody;
                    if (File.Exists(strTempFolder + "\\Temp.rtf"))
                        File.Delete(strTempFolder + "\\Temp.rtf");
                }
                // Each recipient adds its email address, or its name if there is no address, or
                // nothing if it has neither. A comma follows each entry except the last in the
                // array. For [a@x, (empty), c@y] this gives "a@x,c@y".
                if (p_objEdbMail.BCC != null && p_objEdbMail.BCC.Length > 0)
                {
                    foreach (Edb.EdbRecipient objBCC in p_objEdbMail.BCC)
                    {
                        if (!string.IsNullOrEmpty(objBCC.strEmail))
                        {
                            strBCC += objBCC.strEmail;
                            // The counter i counts every array entry, including skipped ones. So
                            // if the last entry is empty, the entry before it keeps its comma: [a,
                            // b, (empty)] gives "a,b,".
                            if (i != p_objEdbMail.BCC.Length)
                                strBCC += ",";
                        }
                        else if (!string.IsNullOrEmpty(objBCC.strName))
                        {
                            strBCC += objBCC.strName;
                            if (i != p_objEdbMail.BCC.Length)
                                strBCC += ",";
                        }
                        i++;
                    }
                    // If no recipient has an address or a name, strBCC stays null and MultipleBcc
                    // is set to null.
                    p_objMail.MultipleBcc = strBCC;
                }
                if (p_objEdbMail.CC != null && p_objEdbMail.CC.Length > 0)
                {
                    // The counter is shared by all three lists and must be reset to 1, or the
                    // last-entry test would never match for CC.
                    i = 1;
                    foreach (Edb.EdbRecipient objCC in p_objEdbMail.CC)
                    {
                        if (!string.IsNullOrEmpty(objCC.strEmail))
                        {
                            strCC += objCC.strEmail;
                            if (i != p_objEdbMail.CC.Length)
                                strCC += ",";
                        }
                        else if (!string.IsNullOrEmpty(objCC.strName))
                        {
                            strCC += objCC.strName;
                            if (i != p_objEdbMail.CC.Length)
                                strCC += ",";
                        }
                        i++;
                    }
                    p_objMail.MultipleCC = strCC;
                }
                if (p_objEdbMail.To != null && p_objEdbMail.To.Length > 0)
                {
                    i = 1;
                    foreach (Edb.EdbRecipient objTo in p_objEdbMail.To)
                    {
                        if (!string.IsNullOrEmpty(objTo.strEmail))
                        {
                            To += objTo.strEmail;
                            if (i != p_objEdbMail.To.Length)
                                To += ",";
                        }
                        else if (!string.IsNullOrEmpty(objTo.strName))
                        {
                            To += objTo.strName;
                            if (i != p_objEdbMail.To.Length)
                                To += ",";
                        }
                        i++;
                    }
                    p_objMail.MultipleTo = To;
                }
                // For the sender, the display name is chosen over the address, which is the
                // reverse of the order used for recipients.
                if (p_objEdbMail.From != null)
                {
                    if (!string.IsNullOrEmpty(p_objEdbMail.From.strName))
                        p_objMail.From = p_objEdbMail.From.strName;
                    else if (!string.IsNullOrEmpty(p_objEdbMail.From.strEmail))
                        p_objMail.From = p_objEdbMail.From.strEmail;
                }
                if (p_objEdbMail.strSubject != null && !string.IsNullOrEmpty(p_objEdbMail.strSubject))
                    p_objMail.Subject = p_objEdbMail.strSubject;
                // LocalDate is copied only when SentOn exists and prints as non-empty text.
                if (p_objEdbMail.SentOn != null && !string.IsNullOrEmpty(p_objEdbMail.SentOn.ToString()))
                    p_objMail.LocalDate = p_objEdbMail.SentOn;
                if (p_objEdbMail.Attachments != null && p_objEdbMail.Attachments.Length > 0)
                {
                    foreach (Edb.EdbAttachment objEdbAttachment in p_objEdbMail.Attachments)
                    {
                        if (objEdbAttachment != null)
                        {
                            // Attachments that have neither data nor the embedded flag are
                            // skipped.
                            if (objEdbAttachment.m_btAttachmentData != null || objEdbAttachment.IsEmbedded)
                            {
                                // .vxd, .sys and .lib files are left out. A null name throws and
                                // skips the rest of the item through the outer catch.
                                if (!objEdbAttachment.m_strAttachmentFileName.Contains(".vxd") && !objEdbAttachment.m_strAttachmentFileName.Contains(".sys") && !objEdbAttachment.m_strAttachmentFileName.Contains(".lib"))
                                {

                                    try
                                    {
                                        // Embedded messages pass the filters above but are not
                                        // added to the PDF in this method. Only plain file
                                        // attachments are handled.
                                        if (!objEdbAttachment.IsEmbedded)
                                        {
                                            bool blnHtmlImagesAdded = false;
                                            String strAttachmentContentId = objEdbAttachment.m_strContentId;
                                            // An attachment whose content id matches a cid
                                            // collected from the HTML becomes an inline image
                                            // rather than a separate attachment.
                                            if (objContentIdArrayList.Contains(strAttachmentContentId))
                                            {
                                                int iHtmlIndex = objContentIdArrayList.IndexOf(strAttachmentContentId);
                                                // GetFileName removes any directory part, so the
                                                // image is written under its bare name in the
                                                // current working directory.
                                                string strAttachmentImageName = Path.GetFileName((string)objImageNameArrayList[iHtmlIndex]);
                                                // FileMode.CreateNew throws if the file exists, so
                                                // any file of that name is deleted first.
                                                if (File.Exists(strAttachmentImageName))
                                                    File.Delete(strAttachmentImageName);
                                                FileStream fs = File.Open(strAttachmentImageName, FileMode.CreateNew);
                                                fs.Write(objEdbAttachment.m_btAttachmentData, 0, objEdbAttachment.m_btAttachmentData.Length);
                                                fs.Close();
                                                // The file must exist when AddRelatedFile is called,
                                                // and it is deleted right after. The returned ID
                                                // then replaces the content id in the HTML.
                                                String strResourceID = p_objMail.AddRelatedFile(strAttachmentImageName);
                                                File.Delete(strAttachmentImageName);
                                                // Only the content id text is replaced, so the
                                                // "cid:" prefix before it stays in the HTML.
                                                strHtmlPage = strHtmlPage.Replace(strAttachmentContentId, strResourceID);
                                                blnHtmlImagesAdded = true;
                                            }
                                            // If anything above throws, blnHtmlImagesAdded stays
                                            // false but the catch skips this line, so that
                                            // attachment is neither inlined nor attached.
                                            if (!blnHtmlImagesAdded)
                                                p_objMail.AddAttachmentFile(objEdbAttachment.m_strAttachmentFileName, objEdbAttachment.m_btAttachmentData);

                                        }
                                    }
                                    catch (Exception objException)
                                    {
                                        EdbEngineExporter.m_objLogFile.Debug(objException.Message);
                                        EdbEngineExporter.m_objLogFile.Debug(objException.StackTrace);
                                    }
                                }
                            }
                        }
                    }
                }
                // An HTML body with "<img " tags is set once its cid values are rewritten.
                if (isHtmlInsideRtf)
                    p_objMail.HTMLBody = strHtmlPage;
                // The PDF is written only after the body, header fields and attachments are all
                // set on p_objMail.
                if (p_objPDFConvert.SavePDF(p_objMail, p_strDestPath))
                    blnStatus = true;
                else
                    blnStatus = false;
            }
            catch (System.Exception objException)
            {
                // A failure anywhere outside the inner handlers ends the conversion of this
                // message. Nothing is saved unless SavePDF has already run.
                EdbEngineExporter.m_objLogFile.Fatal(objException.Message);
                EdbEngineExporter.m_objLogFile.Fatal(objException.StackTrace);
            }
            return blnStatus;
        }
        /// <summary>
        /// Reads the RTF file into a tree of groups through a structure-builder listener. Any
        /// exception, including one from opening the file, returns null.
        /// </summary>
        private static Itenso.Rtf.IRtfGroup ParseRtf(string Path)
        {
            try
            {
                Itenso.Rtf.Parser.RtfParserListenerFileLogger rtfParserLogger = null;
                // A parser log file is written only when the settings turn logging on. Its name
                // comes from BuildDestinationFileName in the log directory.
                if (settings.LogParser)
                {
                    string rtfParserLogFile = settings.BuildDestinationFileName(settings.LogDirectory, ".parser.log");
                    rtfParserLogger = new Itenso.Rtf.Parser.RtfParserListenerFileLogger(rtfParserLogFile);
                }

                // FileShare.ReadWrite lets the file be opened even if another handle still has it
                // open for writing.
                using (FileStream rtfFileStream = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    Itenso.Rtf.Parser.RtfParserListenerStructureBuilder structureBuilder = new Itenso.Rtf.Parser.RtfParserListenerStructureBuilder();
                    Itenso.Rtf.Parser.IRtfParser rtfParser = new Itenso.Rtf.Parser.RtfParser(new[] { structureBuilder });
                    // Content after the closing brace of the root group is ignored rather than
                    // parsed.
                    rtfParser.IgnoreContentAfterRootGroup = true;
                    if (rtfParserLogger != null)
                        rtfParser.AddParserListener(rtfParserLogger);
                    rtfParser.Parse(new Itenso.Rtf.Support.RtfSource(rtfFileStream));
                    return structureBuilder.StructureRoot;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds an RTF document from the parsed tree. No interpreter logger is ever passed, and
        /// images are converted only when SaveImage is set. Any exception returns null.
        /// </summary>
        private static Itenso.Rtf.IRtfDocument InterpretRtf(Itenso.Rtf.IRtfGroup rtfStructure, Itenso.Rtf.Converter.Image.IRtfVisualImageAdapter imageAdapter)
        {
            try
            {
                Itenso.Rtf.IRtfDocument rtfDocument = null;
                Itenso.Rtf.Interpreter.RtfInterpreterListenerFileLogger rtfInterpreterLogger = null;

                Itenso.Rtf.Converter.Image.RtfImageConverter rtfImageConverter = null;
                if (settings.SaveImage)
                {
                    Itenso.Rtf.Converter.Image.RtfImageConvertSettings imageSettings = new Itenso.Rtf.Converter.Image.RtfImageConvertSettings(imageAdapter);
                    imageSettings.ImagesPath = settings.DestinationDirectory;
                    imageSettings.BackgroundColor = settings.ImageBackgroundColor;
                    // When ExtendedImageScale is on, images get a scale extension of 0.5;
                    // otherwise the library default is kept.
                    if (settings.ExtendedImageScale)
                        imageSettings.ScaleExtension = 0.5F;
                    rtfImageConverter = new Itenso.Rtf.Converter.Image.RtfImageConverter(imageSettings);
                }
                // With a null rtfImageConverter the document is built without converting images to
                // files.
                rtfDocument = Itenso.Rtf.Support.RtfInterpreterTool.BuildDoc(rtfStructure, rtfInterpreterLogger, rtfImageConverter);
                return rtfDocument;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Renders the document as HTML using the shared settings and the same image adapter. Any
        /// exception returns null, and so does a null document if the converter throws on it.
        /// </summary>
        private static string ConvertHtml(Itenso.Rtf.IRtfDocument rtfDocument, Itenso.Rtf.Converter.Image.IRtfVisualImageAdapter imageAdapter)
        {
            try
            {
                Itenso.Rtf.Converter.Html.RtfHtmlConvertSettings htmlSettings = new Itenso.Rtf.Converter.Html.RtfHtmlConvertSettings(imageAdapter);
                // CharacterSet, ConvertScope and VisualHyperlinkPattern are copied only when the
                // settings give a value, so the converter's defaults stay otherwise.
                if (settings.CharacterSet != null)
                    htmlSettings.CharacterSet = settings.CharacterSet;
                htmlSettings.Title = settings.SourceFileNameWithoutExtension;
                htmlSettings.ImagesPath = settings.ImagesPath;
                htmlSettings.IsShowHiddenText = settings.ShowHiddenText;
                htmlSettings.UseNonBreakingSpaces = settings.UseNonBreakingSpaces;
                if (settings.ConvertScope != Itenso.Rtf.Converter.Html.RtfHtmlConvertScope.None)
                    htmlSettings.ConvertScope = settings.ConvertScope;
                if (!string.IsNullOrEmpty(settings.StyleSheets))
                {
                    // StyleSheets holds a comma-separated list: "a.css,b.css" adds two stylesheet
                    // links. Spaces around the names are not trimmed.
                    string[] styleSheets = settings.StyleSheets.Split(',');
                    htmlSettings.StyleSheetLinks.AddRange(styleSheets);
                }
                htmlSettings.ConvertVisualHyperlinks = settings.ConvertVisualHyperlinks;
                if (!string.IsNullOrEmpty(settings.VisualHyperlinkPattern))
                    htmlSettings.VisualHyperlinkPattern = settings.VisualHyperlinkPattern;
                htmlSettings.SpecialCharsRepresentation = settings.SpecialCharsRepresentation;
                Itenso.Rtf.Converter.Html.RtfHtmlConverter l_objRtfHtmlConvertor = new Itenso.Rtf.Converter.Html.RtfHtmlConverter(rtfDocument, htmlSettings);
                return l_objRtfHtmlConvertor.Convert();
            }
            catch (Exception e)
            {
                return null;
            }
        }
        #region Methods

        /// <summary>
        /// Method is used to get Mail from EdbMessage
        /// </summary>
        /// <param name="p_objMail">(out) Mail:- Mail object which is used to get Mail from EdbMessage</param>
        /// <param name="p_objEdbMessage">(in) EdbMessage:- EdbMessage object which is used to create Mail from EdbMessage</param>
        private static void GetMail(ref PrinoVex.IExporter.PDFLibrary.Mail p_objMail, 
            ref Edb.EdbMessage p_objEdbMessage, string p_strDestPath, PrinoVex.IExporter.PDFLibrary.ConvertToPDF p_objPDFConvert)
        {
            // Fills p_objMail with body, recipients, sender, subject, date and attachments but
            // never saves it. p_strDestPath is only passed on to recursive calls for embedded
            // messages.
            string To = null;
            string strCC = null;
            string strBCC = null;
            int i = 1;
            try
            {
                // Unlike EdbMailToPDFMail, the raw bytes here become a plain-text Body decoded as
                // UTF-8, whatever charset they declare.
                if (p_objEdbMessage.bytArrMessageBody != null && p_objEdbMessage.bytArrMessageBody.Length > 0)
                {
                    String strMailBody = System.Text.Encoding.UTF8.GetString(p_objEdbMessage.bytArrMessageBody);
                    String strBodyText = new UTF8Encoding().GetString(p_objEdbMessage.bytArrMessageBody);
                    string strCharSetValue = "";
                    string strCharSet = "charset=";
                    int iCharSetIndex = strBodyText.IndexOf(strCharSet, StringComparison.OrdinalIgnoreCase);
                    int iCharSetEndIndex = -1, iCharSetLength = 0;
                    if (iCharSetIndex != -1)
                    {
                        iCharSetIndex += strCharSet.Length;
                        iCharSetEndIndex = strBodyText.IndexOf("\"", iCharSetIndex + 1);
                        if (iCharSetEndIndex == -1)
                            iCharSetEndIndex = strBodyText.IndexOf(";", iCharSetIndex + 1);
                        if (iCharSetEndIndex == -1)
                            iCharSetEndIndex = strBodyText.IndexOf(" ", iCharSetIndex + 1);

                        if (iCharSetEndIndex != -1 && iCharSetEndIndex > iCharSetIndex)
                            iCharSetLength = iCharSetEndIndex - iCharSetIndex;
                        if (iCharSetLength > 0)
                            strCharSetValue = strBodyText.Substring(iCharSetIndex, iCharSetLength);
                    }

                    // Body is set from UTF-8 bytes whatever the stored code page, so text in
                    // another encoding may decode differently.
                    p_objMail.Body = System.Text.Encoding.UTF8.GetString(p_objEdbMessage.bytArrMessageBody);
                }
                else if (!string.IsNullOrEmpty(p_objEdbMessage.MessageBody))
                    p_objMail.Body = p_objEdbMessage.MessageBody;
                else if (!string.IsNullOrEmpty(p_objEdbMessage.RTFBody))
                    p_objMail.Body = p_objEdbMessage.RTFBody;
                // Recipient strings are built by the same rules as in EdbMailToPDFMail, including
                // the shared counter i that is reset before CC and To.
                if (p_objEdbMessage.BCC != null && p_objEdbMessage.BCC.Length > 0)
                {
                    foreach (Edb.EdbRecipient objBCC in p_objEdbMessage.BCC)
                    {
                        if (!string.IsNullOrEmpty(objBCC.strEmail))
                        {
                            strBCC += objBCC.strEmail;
                            if (i != p_objEdbMessage.BCC.Length)
                                strBCC += ",";
                        }
                        else if (!string.IsNullOrEmpty(objBCC.strName))
                        {
                            strBCC += objBCC.strName;
                            if (i != p_objEdbMessage.BCC.Length)
                                strBCC += ",";
                        }
                        i++;
                    }
                    p_objMail.MultipleBcc = strBCC;
                }
                if (p_objEdbMessage.CC != null && p_objEdbMessage.CC.Length > 0)
                {
                    i = 1;
                    foreach (Edb.EdbRecipient objCC in p_objEdbMessage.CC)
                    {
                        if (!string.IsNullOrEmpty(objCC.strEmail))
                        {
                            strCC += objCC.strEmail;
                            if (i != p_objEdbMessage.CC.Length)
                                strCC += ",";
                        }
                        else if (!string.IsNullOrEmpty(objCC.strName))
                        {
                            strCC += objCC.strName;
                            if (i != p_objEdbMessage.CC.Length)
                                strCC += ",";
                        }
                        i++;
                    }
                    p_objMail.MultipleCC = strCC;
                }
                if (p_objEdbMessage.To != null && p_objEdbMessage.To.Length > 0)
                {
                    i = 1;
                    foreach (Edb.EdbRecipient objTo in p_objEdbMessage.To)
                    {
                        if (!string.IsNullOrEmpty(objTo.strEmail))
                        {
                            To += objTo.strEmail;
                            if (i != p_objEdbMessage.To.Length)
                                To += ",";
                        }
                        else if (!string.IsNullOrEmpty(objTo.strName))
                        {
                            To += objTo.strName;
                            if (i != p_objEdbMessage.To.Length)
                                To += ",";
                        }
                        i++;
                    }
                    p_objMail.MultipleTo = To;
                }
                if (p_objEdbMessage.From != null)
                {
                    if (!string.IsNullOrEmpty(p_objEdbMessage.From.strName))
                        p_objMail.From = p_objEdbMessage.From.strName;
                    else if (!string.IsNullOrEmpty(p_objEdbMessage.From.strEmail))
                        p_objMail.From = p_objEdbMessage.From.strEmail;
                }
                if (p_objEdbMessage.strSubject != null && !string.IsNullOrEmpty(p_objEdbMessage.strSubject))
                    p_objMail.Subject = p_objEdbMessage.strSubject;
                if (p_objEdbMessage.SentOn != null && !string.IsNullOrEmpty(p_objEdbMessage.SentOn.ToString()))
                    p_objMail.LocalDate = p_objEdbMessage.SentOn;
                if (p_objEdbMessage.Attachments != null && p_objEdbMessage.Attachments.Length > 0)
                {
                    foreach (Edb.EdbAttachment objEdbAttachment in p_objEdbMessage.Attachments)
                    {
                        if (objEdbAttachment != null)
                        {
                            // The same filters apply as in EdbMailToPDFMail: non-null, with data
                            // or the embedded flag, and no .vxd, .sys or .lib in the name.
                            if (objEdbAttachment.m_btAttachmentData != null || objEdbAttachment.IsEmbedded)
                            {
                                if (!objEdbAttachment.m_strAttachmentFileName.Contains(".vxd") && !objEdbAttachment.m_strAttachmentFileName.Contains(".sys") && !objEdbAttachment.m_strAttachmentFileName.Contains(".lib"))
                                {
                                    try
                                    {
                                        // Here embedded messages are converted: each becomes its
                                        // own PDF, which is then attached to the outer mail by
                                        // name.
                                        if (objEdbAttachment.IsEmbedded)
                                        {
                                            // Embedded PDFs go to a "tempPDF" folder beside the
                                            // entry assembly, separate from the "temp" folder used
                                            // for RTF.
                                            string strTempFolder = Assembly.GetEntryAssembly().Location;
                                            FileInfo l_objFileInfo = new FileInfo(strTempFolder);
                                            strTempFolder = strTempFolder.Remove(strTempFolder.IndexOf(l_objFileInfo.Name));
                                            strTempFolder = strTempFolder + "tempPDF";
                                            if (!Directory.Exists(strTempFolder))
                                                Directory.CreateDirectory(strTempFolder);
                                            PrinoVex.IExporter.PDFLibrary.Mail l_objEmbeddedPSTMail=new PrinoVex.IExporter.PDFLibrary.Mail();
                                            // Recursion covers nested embedded messages at any
                                            // depth. A failure in a nested call is logged there,
                                            // and this method still saves and attaches the partial
                                            // mail.
                                            GetMail(ref  l_objEmbeddedPSTMail, ref objEdbAttachment.Message, p_strDestPath, p_objPDFConvert);
                                            // The attachment name is the embedded subject plus
                                            // ".pdf"; a null subject gives just ".pdf".
                                            string strAttachName = objEdbAttachment.Message.strSubject + ".pdf";
                                            // The SavePDF result is not checked, so
                                            // AddAttachmentFile runs even when saving fails.
                                            p_objPDFConvert.SavePDF(l_objEmbeddedPSTMail, strTempFolder);
                                            p_objMail.AddAttachmentFile(strAttachName);
                                        }
                                        else
                                            p_objMail.AddAttachmentFile(objEdbAttachment.m_strAttachmentFileName, objEdbAttachment.m_btAttachmentData);
                                    }
                                    catch(Exception objException)
                                    {
                                        // An attachment that fails is logged and skipped, and the
                                        // loop goes on with the next one.
                                        EdbEngineExporter.m_objLogFile.Debug(objException.Message);
                                        EdbEngineExporter.m_objLogFile.Debug(objException.StackTrace);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception objException)
            {
                // Errors outside the attachment handler are logged as Fatal and not rethrown, so
                // the caller cannot tell that p_objMail is incomplete.
                EdbEngineExporter.m_objLogFile.Fatal(objException.Message);
                EdbEngineExporter.m_objLogFile.Fatal(objException.StackTrace);
            }
        }
        #endregion
    }
}
