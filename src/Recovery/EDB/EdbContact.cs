/*
 * Builds one contact record from a dictionary of column values taken from an EDB table row, where
 * each key is a tag string such as S3a06 or T39 and the first element of each list holds the
 * value. SetMessageTableFields and SetMessageTableFields_2010 each clean every value with Validate
 * and then switch on the tag to fill properties, and some tags are mapped differently depending on
 * EdbFileHeader.m_intPageSize and EdbEngine.isPublicFolderScan. Hex columns are decoded into body
 * text, attachment ids are resolved through EdbAttachment, and file-time columns become dates.
 * AddItemToGlobalHash reads strFolderId and the other filled fields, so it only gives a useful row
 * after one of the fill methods has run. It appends a summary row to the DataTable kept for that
 * folder id in EdbFolder.hshFidDatatableMap, and creates that table's columns the first time a
 * folder is seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace PrinoVex.Recovery.Edb
{
    /// <summary>
    /// Each instance holds one contact's fields. All setters are internal except those of
    /// strRTFBody, strHtmlBody, btContactBody and Importance, so code outside this assembly can
    /// only read the record, apart from those four values.
    /// </summary>
    public class EdbContact
    {
        /// <summary>
        /// Static, so one Hashtable is shared by every EdbContact instance and is created once,
        /// when the type is first used.
        /// </summary>
        internal static Hashtable m_hshContactMap = new Hashtable();

        /// <summary>
        /// Filled by the N67b3 case of either fill method, with one slot per id returned by
        /// EdbAttachment.GetAttachmentIds, in that id order. It stays null when the contact has no
        /// N67b3 column or no ids. If a lookup throws partway, the empty catch keeps the array with
        /// the earlier slots filled and the later ones null.
        /// </summary>
        public EdbAttachment[] objContactAttachment = null;

        #region Contact Folder fields

        /// <summary>
        /// Backing fields for the properties below. The constructor sets most string fields to an
        /// empty string, but some are left null until a column fills them, such as
        /// m_strContactAccount, m_strFullName, m_strGender, m_strCompanies, m_strFolderId,
        /// m_strUser1 to m_strUser4 and the RTF and HTML body fields. Readers must therefore handle
        /// both null and empty.
        /// </summary>
        private string m_strContactAccount;
        /// <summary>
        /// Stays DateTime.MinValue, the struct's default, unless a T3a42 column, or a T3008 column
        /// with 4096-byte pages, is parsed successfully.
        /// </summary>
        private DateTime m_Birthday;
        private string m_strBillingInformation;
        private string m_strBusinesssFaxNumber;
        private string m_strChildren;
        private string m_strLanguage;
        private string m_strGender;
        private string m_strCategories;
        private string m_strComputerNetworkName;
        private string m_strCompanies;
        private string m_strFileAs;
        private string m_strLocation;
        private string m_strMileage;
        private string m_strCallbackTelephoneNumber;
        private string m_strPrimaryTelephoneNumber;
        private string m_strMobileTelephoneNumber;
        private string m_strOrganizationalIDNumber;
        private string m_strRadioTelephoneNumber;
        private string m_strRTFBody;
        private string m_strFolderId;
        private string m_strHtmlBody;
        private byte[] m_btContactBody;
        private int m_iImportance;
        private int m_intInternetCodePageID;
        private string m_strContactId;
        private string m_strMessageClass;
        private string m_strTitle;
        private string m_strSuffix;
        private string m_strDisplayName;
        private string m_strReferredBy;
        private string m_strSpouseName;
        private string m_strFullName;
        private string m_strFirstName;
        private string m_strMiddleName;
        private string m_strNickName;
        private string m_strLastName;
        private string m_strUser1;
        private string m_strUser2;
        private string m_strUser3;
        private string m_strUser4;
        private string m_strPersonalHomePage;
        private string m_strCompanyPhone;
        private string m_strBusinessPhone;
        private string m_strBusinessPhone2;
        private string m_strHomePhone;
        private string m_strHomePhone2;
        private string m_strHomeAddressStreet;
        private string m_strHomeAddressCity;
        private string m_strHomeAddressCountry;
        private string m_strHomeAddressPostalCode;
        private string m_strHomeAddressState;
        private string m_strHomeAddress;
        private string m_strOtherAddressCity;
        private string m_strOtherAddressCountry;
        private string m_strOtherAddressPostalCode;
        private string m_strOtherAddressState;
        private string m_strContacts;
        private string m_strOtherAddressStreet;
        private string m_strBody;
        private string m_strCountryOrRegion;
        private string m_strBusinessAddressCountry;
        private string m_strBusinessAddressPostOfficeBox;
        private string m_strBusinessAddressCity;
        private string m_strBusinessAddressPostalCode;
        private string m_strBusinessAddressState;
        private string m_strBusinessAddressStreet;
        private string m_strDepartment;
        private string m_strOffice;
        private string m_strProfession;
        private string m_strJobTitle;
        private string m_strAssistantName;
        private string m_strAssistantPhone;
        private string m_strManagerName;
        private string m_strPager;
        private string m_strCarPhoneNumber;
        private string m_strOtherPhoneNumber;
        private string m_strISDN;
        private string m_strIFBR;
        private string m_strHomeFax;
        private string m_strTelexNumber;
        private string m_strBusinessAddress;
        private string m_strOtherFax;
        private string m_strWebPageAddress1;
        private string m_strEmail1Address;
        private string m_strEmail2Address;
        private string m_strEmail3Address;
        private string m_strEmailAddress2DisplayAs;
        private string m_strEmailAddress3DisplayAs;
        private string m_strType;
        private string m_strDate;
        private string m_strAnniversaryDate;
        private string m_strIMAddress;
        private string m_strHobby;
        private string m_strTTYTDDTelephoneNumber;
        private string m_strZIPorPostalCode;

        /// <summary>
        /// Sets most string fields to "" so that the email guards in the fill methods, which treat
        /// empty as unset, let the first matching column through. It also means SetDatatableValues
        /// gets empty text rather than null for most of the fields it copies. Birthday and the
        /// fields not listed here keep their type defaults.
        /// </summary>
        public EdbContact()
        {
            m_strContactId = "";
            m_strMessageClass = "";
            m_strTitle = "";
            m_strSuffix = "";
            m_strDisplayName = "";
            m_strReferredBy = "";
            m_strSpouseName = "";
            m_strFirstName = "";
            m_strMiddleName = "";
            m_strNickName = "";
            m_strLastName = "";
            m_strCompanyPhone = "";
            m_strBusinessPhone = "";
            m_strBusinessPhone2 = "";
            m_strHomePhone = "";
            m_strHomePhone2 = "";
            m_strHomeAddressStreet = "";
            m_strHomeAddressCity = "";
            m_strHomeAddressCountry = "";
            m_strHomeAddressPostalCode = "";
            m_strHomeAddressState = "";
            m_strHomeAddress = "";
            m_strOtherAddressCity = "";
            m_strOtherAddressCountry = "";
            m_strOtherAddressPostalCode = "";
            m_strOtherAddressState = "";
            m_strContacts = "";
            m_strOtherAddressStreet = "";
            m_strBody = "";
            m_strCountryOrRegion = "";
            m_strBusinessAddressCountry = "";
            m_strBusinessAddressCity = "";
            m_strBusinessAddressPostalCode = "";
            m_strBusinessAddressState = "";
            m_strBusinessAddressStreet = "";
            m_strDepartment = "";
            m_strOffice = "";
            m_strProfession = "";
            m_strJobTitle = "";
            m_strAssistantName = "";
            m_strAssistantPhone = "";
            m_strManagerName = "";
            m_strPager = "";
            m_strCarPhoneNumber = "";
            m_strOtherPhoneNumber = "";
            m_strISDN = "";
            m_strIFBR = "";
            m_strHomeFax = "";
            m_strOtherFax = "";
            m_strWebPageAddress1 = "";
            m_strEmail1Address = "";
            m_strEmail2Address = "";
            m_strEmail3Address = "";
            m_strEmailAddress2DisplayAs = "";
            m_strEmailAddress3DisplayAs = "";
            m_strType = "";
            m_strDate = "";
            m_strAnniversaryDate = "";
            
            //contact folder
            Importance = 1; //ImportanceLow
            // -1 marks that no code page column has been read. Only a successful L3fde parse in
            // SetMessageTableFields replaces it; the 2010 method has no case for that tag.
            InternetCodePageID = -1;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each property is a plain pass-through to its field, with no checks or conversion. A
        /// later write simply replaces an earlier one, which is why the order in which the fill
        /// methods meet competing tags decides the final values.
        /// </summary>
        public string ContactAccount
        {
            get { return m_strContactAccount; }
            internal set { m_strContactAccount = value; }
        }

        public DateTime Birthday
        {
            get { return m_Birthday; }
            internal set { m_Birthday = value; }
        }

        public string BillingInformation
        {
            get { return m_strBillingInformation; }
            internal set { m_strBillingInformation = value; }
        }

        public string BusinesssFaxNumber
        {
            get { return m_strBusinesssFaxNumber; }
            internal set { m_strBusinesssFaxNumber = value; }
        }

        public string Children
        {
            get { return m_strChildren; }
            internal set { m_strChildren = value; }
        }

        public string Language
        {
            get { return m_strLanguage; }
            internal set { m_strLanguage = value; }
        }

        public string Gender
        {
            get { return m_strGender; }
            internal set { m_strGender = value; }
        }

        public string Categories
        {
            get { return m_strCategories; }
            internal set { m_strCategories = value; }
        }

        public string ComputerNetworkName
        {
            get { return m_strComputerNetworkName; }
            internal set { m_strComputerNetworkName = value; }
        }

        public string Companies
        {
            get { return m_strCompanies; }
            internal set { m_strCompanies = value; }
        }

        public string FileAs
        {
            get { return m_strFileAs; }
            internal set { m_strFileAs = value; }
        }

        public string Location
        {
            get { return m_strLocation; }
            internal set { m_strLocation = value; }
        }

        public string Mileage
        {
            get { return m_strMileage; }
            internal set { m_strMileage = value; }
        }

        public string CallbackTelephoneNumber
        {
            get { return m_strCallbackTelephoneNumber; }
            internal set { m_strCallbackTelephoneNumber = value; }
        }

        public string PrimaryTelephoneNumber
        {
            get { return m_strPrimaryTelephoneNumber; }
            internal set { m_strPrimaryTelephoneNumber = value; }
        }

        public string MobileTelephoneNumber
        {
            get { return m_strMobileTelephoneNumber; }
            internal set { m_strMobileTelephoneNumber = value; }
        }

        public string OrganizationalIDNumber
        {
            get { return m_strOrganizationalIDNumber; }
            internal set { m_strOrganizationalIDNumber = value; }
        }

        public string RadioTelephoneNumber
        {
            get { return m_strRadioTelephoneNumber; }
            internal set { m_strRadioTelephoneNumber = value; }
        }

        /// <summary>
        /// Set only when EdbHelper.LzfuDecoderVersion2 reports success on an N1009 column;
        /// otherwise it stays null.
        /// </summary>
        public string strRTFBody
        {
            get { return m_strRTFBody; }
            set { m_strRTFBody = value; }
        }

        /// <summary>
        /// Filled from the Q6748 column. AddItemToGlobalHash uses it as the key into
        /// EdbFolder.hshFidDatatableMap, so a contact without that column cannot be added there.
        /// </summary>
        public string strFolderId
        {
            get { return m_strFolderId; }
            internal set { m_strFolderId = value; }
        }

        /// <summary>
        /// Written by the N1013, S1000 and N827b cases, each with a different decoding: UTF-8 from
        /// hex, the text as is, and ASCII from hex. When a contact has more than one of these
        /// columns, the one enumerated last decides the value.
        /// </summary>
        public string strHtmlBody
        {
            get { return m_strHtmlBody; }
            set { m_strHtmlBody = value; }
        }

        /// <summary>
        /// The getter returns the stored array itself, not a copy, so any change a caller makes to
        /// its bytes is also seen through this contact.
        /// </summary>
        public byte[] btContactBody
        {
            get { return m_btContactBody; }
            set { m_btContactBody = value; }
        }

        /// <summary>
        /// Public setter. The fill methods store the parsed L26 value plus one, so a column value
        /// of 0 reads back as 1 and a value of 2 reads back as 3. Without an L26 column the
        /// constructor's value of 1 stays.
        /// </summary>
        public int Importance
        {
            get { return m_iImportance; }
            set { m_iImportance = value; }
        }

        public int InternetCodePageID
        {
            get { return m_intInternetCodePageID; }
            internal set { m_intInternetCodePageID = value; }
        }

        /// <summary>
        /// Comes from the N67b0 column and is copied into the Id column of the folder table by
        /// SetDatatableValues.
        /// </summary>
        public string strContactId
        {
            get { return m_strContactId; }
            internal set { m_strContactId = value; }
        }

        public string strMessageClass
        {
            get { return m_strMessageClass; }
            internal set { m_strMessageClass = value; }
        }

        public string Title
        {
            get { return m_strTitle; }
            internal set { m_strTitle = value; }
        }

        public string Suffix
        {
            get { return m_strSuffix; }
            internal set { m_strSuffix = value; }
        }

        public string strDisplayName
        {
            get { return m_strDisplayName; }
            internal set { m_strDisplayName = value; }
        }

        public string ReferredBy
        {
            get { return m_strReferredBy; }
            internal set { m_strReferredBy = value; }
        }

        public string strSpouseName
        {
            get { return m_strSpouseName; }
            internal set { m_strSpouseName = value; }
        }

        public string FullName
        {
            get { return m_strFullName; }
            internal set { m_strFullName = value; }
        }

        public string FirstName
        {
            get { return m_strFirstName; }
            internal set { m_strFirstName = value; }
        }

        public string strMiddleName
        {
            get { return m_strMiddleName; }
            internal set { m_strMiddleName = value; }
        }

        public string strNickName
        {
            get { return m_strNickName; }
            internal set { m_strNickName = value; }
        }

        public string strLastName
        {
            get { return m_strLastName; }
            internal set { m_strLastName = value; }
        }

        public string User1
        {
            get { return m_strUser1; }
            internal set { m_strUser1 = value; }
        }

        public string User2
        {
            get { return m_strUser2; }
            internal set { m_strUser2 = value; }
        }

        public string User3
        {
            get { return m_strUser3; }
            internal set { m_strUser3 = value; }
        }

        public string User4
        {
            get { return m_strUser4; }
            internal set { m_strUser4 = value; }
        }

        public string PersonalHomePage
        {
            get { return m_strPersonalHomePage; }
            internal set { m_strPersonalHomePage = value; }
        }

        public string strCompanyPhone
        {
            get { return m_strCompanyPhone; }
            internal set { m_strCompanyPhone = value; }
        }

        public string strBusinessPhone
        {
            get { return m_strBusinessPhone; }
            internal set { m_strBusinessPhone = value; }
        }

        public string strBusinessPhone2
        {
            get { return m_strBusinessPhone2; }
            internal set { m_strBusinessPhone2 = value; }
        }

        public string strHomePhone
        {
            get { return m_strHomePhone; }
            internal set { m_strHomePhone = value; }
        }

        public string strHomePhone2
        {
            get { return m_strHomePhone2; }
            internal set { m_strHomePhone2 = value; }
        }

        public string strHomeAddressStreet
        {
            get { return m_strHomeAddressStreet; }
            internal set { m_strHomeAddressStreet = value; }
        }

        public string strHomeAddressCity
        {
            get { return m_strHomeAddressCity; }
            internal set { m_strHomeAddressCity = value; }
        }

        public string strHomeAddressCountry
        {
            get { return m_strHomeAddressCountry; }
            internal set { m_strHomeAddressCountry = value; }
        }

        public string HomeAddressPostalCode
        {
            get { return m_strHomeAddressPostalCode; }
            internal set { m_strHomeAddressPostalCode = value; }
        }

        public string strHomeAddressState
        {
            get { return m_strHomeAddressState; }
            internal set { m_strHomeAddressState = value; }
        }

        public string strHomeAddress
        {
            get { return m_strHomeAddress; }
            internal set { m_strHomeAddress = value; }
        }

        public string strOtherAddressCity
        {
            get { return m_strOtherAddressCity; }
            internal set { m_strOtherAddressCity = value; }
        }

        public string strOtherAddressCountry
        {
            get { return m_strOtherAddressCountry; }
            internal set { m_strOtherAddressCountry = value; }
        }

        public string OtherAddressPostalCode
        {
            get { return m_strOtherAddressPostalCode; }
            internal set { m_strOtherAddressPostalCode = value; }
        }

        public string strOtherAddressState
        {
            get { return m_strOtherAddressState; }
            internal set { m_strOtherAddressState = value; }
        }

        public string Contacts
        {
            get { return m_strContacts; }
            internal set { m_strContacts = value; }
        }

        public string strOtherAddressStreet
        {
            get { return m_strOtherAddressStreet; }
            internal set { m_strOtherAddressStreet = value; }
        }

        public string strBody
        {
            get { return m_strBody; }
            internal set { m_strBody = value; }
        }

        public string CountryOrRegion
        {
            get { return m_strCountryOrRegion; }
            internal set { m_strCountryOrRegion = value; }
        }

        public string BusinessAddressCountry
        {
            get { return m_strBusinessAddressCountry; }
            internal set { m_strBusinessAddressCountry = value; }
        }

        public string BusinessAddressPostOfficeBox
        {
            get { return m_strBusinessAddressPostOfficeBox; }
            internal set { m_strBusinessAddressPostOfficeBox = value; }
        }

        public string strBusinessAddressCity
        {
            get { return m_strBusinessAddressCity; }
            internal set { m_strBusinessAddressCity = value; }
        }

        public string BusinessAddressPostalCode
        {
            get { return m_strBusinessAddressPostalCode; }
            internal set { m_strBusinessAddressPostalCode = value; }
        }

        public string strBusinessAddressState
        {
            get { return m_strBusinessAddressState; }
            internal set { m_strBusinessAddressState = value; }
        }

        public string strBusinessAddressStreet
        {
            get { return m_strBusinessAddressStreet; }
            internal set { m_strBusinessAddressStreet = value; }
        }

        public string strDepartment
        {
            get { return m_strDepartment; }
            internal set { m_strDepartment = value; }
        }

        public string strOffice
        {
            get { return m_strOffice; }
            internal set { m_strOffice = value; }
        }

        public string strProfession
        {
            get { return m_strProfession; }
            internal set { m_strProfession = value; }
        }

        public string strJobTitle
        {
            get { return m_strJobTitle; }
            internal set { m_strJobTitle = value; }
        }

        public string strAssistantName
        {
            get { return m_strAssistantName; }
            internal set { m_strAssistantName = value; }
        }

        public string strAssistantPhone
        {
            get { return m_strAssistantPhone; }
            internal set { m_strAssistantPhone = value; }
        }

        public string strManagerName
        {
            get { return m_strManagerName; }
            internal set { m_strManagerName = value; }
        }

        public string strPager
        {
            get { return m_strPager; }
            internal set { m_strPager = value; }
        }

        public string strCarPhoneNumber
        {
            get { return m_strCarPhoneNumber; }
            internal set { m_strCarPhoneNumber = value; }
        }

        public string strOtherPhoneNumber
        {
            get { return m_strOtherPhoneNumber; }
            internal set { m_strOtherPhoneNumber = value; }
        }

        public string strISDN
        {
            get { return m_strISDN; }
            internal set { m_strISDN = value; }
        }

        public string strIFBR
        {
            get { return m_strIFBR; }
            internal set { m_strIFBR = value; }
        }

        public string strHomeFax
        {
            get { return m_strHomeFax; }
            internal set { m_strHomeFax = value; }
        }

        public string TelexNumber
        {
            get { return m_strTelexNumber; }
            internal set { m_strTelexNumber = value; }
        }

        public string strBusinessAddress
        {
            get { return m_strBusinessAddress; }
            internal set { m_strBusinessAddress = value; }
        }

        public string strOtherFax
        {
            get { return m_strOtherFax; }
            internal set { m_strOtherFax = value; }
        }

        public string strWebPageAddress1
        {
            get { return m_strWebPageAddress1; }
            internal set { m_strWebPageAddress1 = value; }
        }

        /// <summary>
        /// Several tags compete for this value. In SetMessageTableFields, a value containing "@" is
        /// kept against later guarded candidates, and an S801f value overrides all of them at the
        /// end. In the 2010 method most tags overwrite it without a guard.
        /// </summary>
        public string Email1Address
        {
            get { return m_strEmail1Address; }
            internal set { m_strEmail1Address = value; }
        }

        public string Email2Address
        {
            get { return m_strEmail2Address; }
            internal set { m_strEmail2Address = value; }
        }

        public string Email3Address
        {
            get { return m_strEmail3Address; }
            internal set { m_strEmail3Address = value; }
        }

        public string strEmailAddress2DisplayAs
        {
            get { return m_strEmailAddress2DisplayAs; }
            internal set { m_strEmailAddress2DisplayAs = value; }
        }

        public string strEmailAddress3DisplayAs
        {
            get { return m_strEmailAddress3DisplayAs; }
            internal set { m_strEmailAddress3DisplayAs = value; }
        }

        public string strType
        {
            get { return m_strType; }
            internal set { m_strType = value; }
        }

        /// <summary>
        /// Local-time text of the T39 file time, formatted with the current culture by
        /// DateTime.ToString. It stays empty when T39 is absent or cannot be parsed.
        /// </summary>
        public string strDate
        {
            get { return m_strDate; }
            internal set { m_strDate = value; }
        }

        public string strAnniversaryDate
        {
            get { return m_strAnniversaryDate; }
            internal set { m_strAnniversaryDate = value; }
        }

        public string IMAddress
        {
            get { return m_strIMAddress; }
            internal set { m_strIMAddress = value; }
        }

        public string Hobby
        {
            get { return m_strHobby; }
            internal set { m_strHobby = value; }
        }

        public string TTYTDDTelephoneNumber
        {
            get { return m_strTTYTDDTelephoneNumber; }
            internal set { m_strTTYTDDTelephoneNumber = value; }
        }

        public string ZIPorPostalCode
        {
            get { return m_strZIPorPostalCode; }
            internal set { m_strZIPorPostalCode = value; }
        }

        #endregion

        #region Encoding Helpers

        /// <summary>
        /// to check whether the given text is not made of plain '?' replacement charecters in ascii.
        /// </summary>
        private bool IsUnicodeEncoding(string p_strText)
        {
            // Returns false unless the pattern test below finds no match. Any exception, including
            // the ArgumentNullException from a null input, is logged and also gives false.
            bool bIsUnicode = false;
            System.Text.ASCIIEncoding objAsciiEncoding = new System.Text.ASCIIEncoding();
            byte[] btText;
            string strHex, strPattern;
            try
            {
                // ASCIIEncoding replaces each character it cannot encode with a '?' byte (0x3F),
                // so non-ASCII text produces runs of that byte rather than failing.
                btText = objAsciiEncoding.GetBytes(p_strText);
                // BitConverter gives dash-separated uppercase pairs such as 48-69, so after the
                // dashes are removed the text "Hi" is tested as 4869, with one hex pair per byte.
                strHex = System.BitConverter.ToString(btText);
                strHex = strHex.Replace("-", "");
                // The quantifier takes the byte count, so a five-byte input builds the pattern
                // 63{5}. The regex is applied to the hex text, not to the original characters.
                strPattern = "63{" + btText.Length.ToString() + "}";
                if (!Regex.IsMatch(strHex, strPattern))
                {
                    bIsUnicode = true;
                }
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return bIsUnicode;
        }

        /// <summary>
        /// to check the unicode bytes of the given text for zero high bytes.
        /// </summary>
        private bool IsUnicodeEncodingAlternate(string p_strText)
        {
            // Checks only the first one or two characters. UnicodeEncoding defaults to
            // little-endian order, and GetBytes adds no byte order mark, so bytes 1 and 3 are the
            // high bytes of characters 0 and 1.
            bool bIsUnicode = false;
            System.Text.UnicodeEncoding objUnicodeEncoding = new System.Text.UnicodeEncoding();
            byte[] btText;
            try
            {
                btText = objUnicodeEncoding.GetBytes(p_strText);
                // For "AB" the bytes are 41 00 42 00, both high bytes are zero and the result is
                // true. For a string starting with U+0416 the bytes start 16 04 and the result is
                // false.
                if (btText.Length >= 4 && btText[1] == 0 && btText[3] == 0)
                    return true;
                // UTF-16 output always has an even length, so this branch only sees a single
                // character of two bytes. An empty string produces no bytes, skips both tests and
                // returns false.
                if (btText.Length < 4 && btText.Length >= 1 && btText[1] == 0)
                    return true;
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return bIsUnicode;
        }

        /// <summary>
        /// to read the unicode bytes of the given text as an ascii string.
        /// </summary>
        private string ConvertAssciStringFromUnicode(string strUnicode)
        {
            // Left as the result when encoding throws, so a failure yields an empty string after
            // the error is logged.
            string strAscii = "";
            System.Text.UnicodeEncoding objUnicodeEncoding = new System.Text.UnicodeEncoding();
            System.Text.ASCIIEncoding objAsciiEncoding = new System.Text.ASCIIEncoding();
            byte[] btText;
            try
            {
                // The text is encoded as UTF-16 little-endian and those bytes are read back as
                // ASCII, so each original character becomes two: "Hi" gives H, NUL, i, NUL. Any
                // byte above 0x7F comes back as '?'.
                btText = objUnicodeEncoding.GetBytes(strUnicode);
                strAscii = objAsciiEncoding.GetString(btText);
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return strAscii;
        }

        /// <summary>
        /// Appends one line, made of the column name, a space and the value, to a text file named
        /// after f_strFileName in a fixed folder on drive D. Nothing here catches exceptions, so a
        /// missing folder or a locked file surfaces to the caller.
        /// </summary>
        private void addColValues(string f_strFileName, string colName, string p_strValue)
        {
            StreamWriter objWriter = null;
            // Creates an empty file when none exists, and closes its writer at once so the handle
            // is released before AppendText opens the same path.
            if (!File.Exists("D:\\Column  Information\\" + f_strFileName + ".txt"))
            {
                objWriter = File.CreateText("D:\\Column  Information\\" + f_strFileName + ".txt");
                objWriter.Close();
            }
            using (objWriter = File.AppendText("D:\\Column  Information\\" + f_strFileName + ".txt"))
            {
                objWriter.Write(colName + " ");
                objWriter.WriteLine(p_strValue);
                objWriter.Close();
            }
        }

        #endregion

        /// <summary>
        /// Fills this contact from p_dictColVal, the tag-to-values map for one row, where element 0
        /// of each list is the value. Each entry is cleaned by Validate and dispatched on its tag,
        /// and a failure on one tag is logged without stopping the others. After the loop, empty
        /// business address parts are filled from fallback tags when pages are 8192 bytes, and
        /// S801f overrides Email1Address. Returns true when the whole run completes and false only
        /// when an exception reaches the outer catch. p_strTableName is passed on unchanged to
        /// EdbAttachment.GetAttachment.
        /// </summary>
        internal bool SetMessageTableFields(ref System.Collections.Generic.Dictionary<string, ArrayList> p_dictColVal, ref string p_strTableName)
        {
            EdbContact objContact = null;
            ArrayList arrColVal;
            try
            {
                // Keys come out in the Dictionary's enumeration order, which nothing here
                // controls. When several tags write the same property without a guard, whichever
                // tag is enumerated last wins.
                foreach (string strValueHex in p_dictColVal.Keys)
                {
                    arrColVal = p_dictColVal[strValueHex];
                    try
                    {
                        // The value is cleaned in place: the validated string replaces element 0
                        // of the caller's list, so later reads of that list, including the
                        // fallback blocks and the S801f step after the loop, see the cleaned text.
                        // Non-string values become strings here. A null or empty list throws at
                        // this index, and the inner catch logs it.
                        if (arrColVal[0] != null && null != arrColVal[0])
                        {
                            arrColVal[0] = Validate(arrColVal[0].ToString());
                        }
                        // A null element is never passed to Validate and is filtered out here. An
                        // empty string does pass, so an empty column can overwrite an earlier
                        // non-empty value for tags that have no guard.
                        if ((arrColVal != null) && (arrColVal[0] != null))
                        {
                            switch (strValueHex)
                            {
                                // Page size and isPublicFolderScan pick which tag counts for some
                                // address fields. S8029 sets the business address only with
                                // 8192-byte pages during a public folder scan.
                                case "S8029":
                                    if (8192 == EdbFileHeader.m_intPageSize && EdbEngine.isPublicFolderScan)
                                        strBusinessAddress = arrColVal[0].ToString();
                                    break;
                                // S8095 and S800f both set strHomeAddress but never in the same
                                // run: S8095 needs 4096-byte pages, while S800f needs 8192-byte
                                // pages with isPublicFolderScan false.
                                case "S8095":
                                    //HOmeAddress
                                    if (4096 == EdbFileHeader.m_intPageSize)
                                        strHomeAddress = arrColVal[0].ToString();
                                    break;
                                case "S800f":
                                    //HOmeAddress
                                    if (8192 == EdbFileHeader.m_intPageSize && !EdbEngine.isPublicFolderScan)
                                        strHomeAddress = arrColVal[0].ToString();
                                    break;
                                case "S3a2b":
                                    BusinessAddressPostOfficeBox = arrColVal[0].ToString();
                                    break;
                                // The business city is also written by S3a27, S8044, S8097 and
                                // S804C, and the business state by S816e, S8045, S80a5, S804E and
                                // the page-size-dependent tags. None of these checks the current
                                // value, so with several present the last one enumerated decides.
                                case "S80c0":
                                    //BusinessAddressCity
                                    strBusinessAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S816e":
                                    //BusinessAddressState
                                    strBusinessAddressState = arrColVal[0].ToString();
                                    break;
                                // S3a28 sets the business state only for an 8192-byte, non-public
                                // scan. S802a, further down, sets it for any other page size, so
                                // the two never compete in one run.
                                case "S3a28":
                                    if (8192 == EdbFileHeader.m_intPageSize && !EdbEngine.isPublicFolderScan)
                                        strBusinessAddressState = arrColVal[0].ToString();
                                    break;
                                case "S3a27":
                                    //BusinessAddressCity
                                    strBusinessAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S81c5":
                                    FullName = arrColVal[0].ToString();
                                    break;
                                case "S70":
                                    FileAs = arrColVal[0].ToString();
                                    break;
                                // S8043 writes BusinessAddressCountry without a guard; S808d,
                                // S804B and S3a26 further down write the same property.
                                case "S8043":
                                    //CountryOrRegion
                                    BusinessAddressCountry = arrColVal[0].ToString();
                                    break;
                                // S800d sets strBusinessAddress for every page size, while S8029
                                // does so only for 8192-byte public folder scans, so both can
                                // apply in the same run.
                                case "S800d":
                                    //BusinessAddress
                                    strBusinessAddress = arrColVal[0].ToString();
                                    break;
                                case "S8044":
                                    //BusinessAddressCity
                                    strBusinessAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S802a":
                                    if (8192 != EdbFileHeader.m_intPageSize)
                                        strBusinessAddressState = arrColVal[0].ToString();
                                    break;
                                case "S8045":
                                    //BusinessAddressState
                                    strBusinessAddressState = arrColVal[0].ToString();
                                    break;
                                case "S8046":
                                    //BusinessAddressPostalCode
                                    BusinessAddressPostalCode = arrColVal[0].ToString();
                                    break;
                                case "L26":
                                    try
                                    {
                                        // int.Parse throws on empty or non-numeric text. The catch
                                        // logs the error at Debug level, and Importance keeps its
                                        // earlier value, which is 1 from the constructor unless an
                                        // earlier L26 was read. On success the stored number is
                                        // one higher than the column, so 0 becomes 1.
                                        Importance = int.Parse(arrColVal[0].ToString());
                                        Importance = Importance + 1;
                                    }
                                    catch (Exception e)
                                    {
                                        EdbEngine.m_objLogFile.Debug(e.Message);
                                        EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                    }
                                    break;
                                case "S3a50":
                                    PersonalHomePage = arrColVal[0].ToString();
                                    break;
                                case "S3a1a":
                                    //PrimaryTelephoneNumber
                                    PrimaryTelephoneNumber = arrColVal[0].ToString();
                                    break;
                                case "L3fde":
                                    // No local try here. A non-numeric value throws to the per-tag
                                    // catch and is logged at Error level, and InternetCodePageID
                                    // stays -1.
                                    InternetCodePageID = int.Parse(arrColVal[0].ToString());
                                    break;
                                #region Contact Columns

                                case "MS3a58":
                                    Children = arrColVal[0].ToString();
                                    // The value is re-encoded as UTF-8 after Validate has removed
                                    // NUL, CR and LF, so the length bytes are read from that
                                    // cleaned text, not from the raw column.
                                    Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Children);
                                    //logic to get the exact hex value of perticular character from the perticular string.
                                    int intCount1 = 0;
                                    // The hex text has two characters per byte, so halving the
                                    // character position of the first "1A" converts it to a byte
                                    // offset into bytes.
                                    int index = System.BitConverter.ToString(bytes).Replace("-", "").IndexOf("1A", StringComparison.OrdinalIgnoreCase) / 2;
                                    if (index == -1)
                                        break;
                                    // IndexOf returns -1 when there is no marker, and C# integer
                                    // division turns that into 0. So both a missing marker and a
                                    // marker in the first byte end here, with Children holding the
                                    // whole cleaned string.
                                    if (index == 0)
                                        break;
                                    MemoryStream memStreamChildren = new MemoryStream(bytes);
                                    BinaryReader binReaderChildren = new BinaryReader(memStreamChildren);
                                    // Names start right after the marker, so reading begins one
                                    // byte past it. The length bytes before the marker are taken
                                    // directly from the array by index, not through the reader.
                                    binReaderChildren.BaseStream.Position = index + 1;
                                    Children = "";
                                    int intLenChild = 0;
                                    int intPrevLenChild = 0;
                                    // Each byte before the 0x1A marker gives a length for one
                                    // name, and the names start right after the marker. The
                                    // first length is reduced by one, and each
                                    // later one has the previous length subtracted. For example,
                                    // the bytes 04 1A 'T' 'o' 'm' 'A' 'n' 'n' give index 1, then 4
                                    // - 1 = 3 bytes "Tom", then a comma, and the remaining "Ann"
                                    // is appended after the loop. The result is "Tom,Ann".
                                    for (intCount1 = 0; intCount1 < index; intCount1++)
                                    {
                                        if (intCount1 != 0)
                                        {
                                            intLenChild = bytes[intCount1];
                                            intLenChild = intLenChild - intPrevLenChild;
                                        }
                                        else
                                        {
                                            intLenChild = bytes[intCount1] - 1;
                                        }
                                        // ReadBytes returns fewer bytes than requested at the end
                                        // of the stream. A negative count throws
                                        // ArgumentOutOfRangeException, which the per-tag catch
                                        // logs, and Children then keeps the names built so far.
                                        Children = Children + System.Text.Encoding.UTF8.GetString(binReaderChildren.ReadBytes(intLenChild));
                                        Children = Children + ",";
                                        intPrevLenChild = intLenChild;
                                    }
                                    // With n length bytes before the marker, the loop adds n names
                                    // each followed by a comma, and this step adds one more, so
                                    // the result lists n + 1 names.
                                    int intCurPosChild = (int)binReaderChildren.BaseStream.Position;
                                    Children = Children + System.Text.Encoding.UTF8.GetString(binReaderChildren.ReadBytes(bytes.Length - intCurPosChild));
                                    break;
                                case "S814a":
                                    Mileage = arrColVal[0].ToString();
                                    break;
                                case "S3a0d":
                                    Location = arrColVal[0].ToString();
                                    break;
                                // S814a and S8125 both fill Mileage without a guard, as do S808b
                                // and S800b for BillingInformation below, so enumeration order
                                // decides when both tags of a pair are present.
                                case "S8125":
                                    Mileage = arrColVal[0].ToString();
                                    break;
                                case "S3a49":
                                    ComputerNetworkName = arrColVal[0].ToString();
                                    break;
                                case "S808b":
                                    //BillingInformation
                                    BillingInformation = arrColVal[0].ToString();
                                    break;
                                case "S800b":
                                    //BillingInformation
                                    BillingInformation = arrColVal[0].ToString();
                                    break;
                                case "S3a00":
                                    ContactAccount = arrColVal[0].ToString();
                                    break;
                                case "S3a45":
                                    Title = arrColVal[0].ToString();
                                    break;
                                case "S3a05":
                                    Suffix = arrColVal[0].ToString();
                                    break;
                                case "Se1d":
                                    strDisplayName = arrColVal[0].ToString();
                                    Byte[] bytesEncod = System.Text.Encoding.UTF8.GetBytes(strDisplayName);
                                    string hex1 = System.BitConverter.ToString(bytesEncod);
                                    break;
                                case "S3a06":
                                    // FirstName, strMiddleName, strLastName and Companies have
                                    // '<', ';' and '?' removed after Validate, so "A<b;" becomes
                                    // "Ab". Other name fields, such as strNickName and
                                    // strSpouseName, keep those characters.
                                    FirstName = arrColVal[0].ToString();
                                    FirstName = FirstName.Replace("<", "");
                                    FirstName = FirstName.Replace(";", "");
                                    FirstName = FirstName.Replace("?", "");
                                    break;
                                case "S8091":
                                    // S8091 also sets FirstName with the same stripping. With both
                                    // S3a06 and S8091 present, enumeration order picks the one
                                    // that remains.
                                    FirstName = arrColVal[0].ToString();
                                    FirstName = FirstName.Replace("<", "");
                                    FirstName = FirstName.Replace(";", "");
                                    FirstName = FirstName.Replace("?", "");
                                    break;
                                case "S3a48":
                                    strSpouseName = arrColVal[0].ToString();
                                    break;
                                case "S3a44":
                                    strMiddleName = arrColVal[0].ToString();
                                    strMiddleName = strMiddleName.Replace("<", "");
                                    strMiddleName = strMiddleName.Replace(";", "");
                                    strMiddleName = strMiddleName.Replace("?", "");
                                    break;
                                case "S3a4f":
                                    strNickName = arrColVal[0].ToString();
                                    break;
                                case "S3a1d":
                                    //RadioTelephoneNumber
                                    RadioTelephoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a11":
                                    strLastName = arrColVal[0].ToString();
                                    strLastName = strLastName.Replace("<", "");
                                    strLastName = strLastName.Replace(";", "");
                                    strLastName = strLastName.Replace("?", "");
                                    break;
                                case "S3a1c":
                                    //MobileTelephoneNumber
                                    MobileTelephoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a08":
                                    //BusinessPhone
                                    strBusinessPhone = arrColVal[0].ToString();
                                    break;
                                case "S3a1b":
                                    //BusinessPhone2
                                    strBusinessPhone2 = arrColVal[0].ToString();
                                    break;
                                case "S3a09":
                                    strHomePhone = arrColVal[0].ToString();
                                    break;
                                case "S3a2f":
                                    //HomePhone2
                                    strHomePhone2 = arrColVal[0].ToString();
                                    break;
                                case "S3a59":
                                    //HomeAddressCity
                                    strHomeAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S3a5a":
                                    //HomeAddressCountry
                                    strHomeAddressCountry = arrColVal[0].ToString();
                                    break;
                                case "S3a5b":
                                    //HomeAdressPostalCode
                                    HomeAddressPostalCode = arrColVal[0].ToString(); ;
                                    break;
                                case "S3a5c":
                                    //HomeAddressState
                                    strHomeAddressState = arrColVal[0].ToString();
                                    break;
                                case "S3a5d":
                                    //HomeStreetAdress
                                    strHomeAddressStreet = arrColVal[0].ToString();
                                    break;
                                case "S3a5f":
                                    strOtherAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S3a60":
                                    strOtherAddressCountry = arrColVal[0].ToString();
                                    break;
                                case "S3a61":
                                    OtherAddressPostalCode = arrColVal[0].ToString();
                                    break;
                                case "S3a62":
                                    strOtherAddressState = arrColVal[0].ToString();
                                    break;
                                case "S3a63":
                                    strOtherAddressStreet = arrColVal[0].ToString();
                                    break;

                                //same value is stored by outlook in two different columns, so need to take care of all in same place
                                case "S808d":
                                    // S808d, S804B, S3a26 and S8043 all write
                                    // BusinessAddressCountry without a guard. Only S3a26 also sets
                                    // CountryOrRegion, so the two can differ when another of these
                                    // tags is enumerated after it. The case labels compare
                                    // ordinally, so "S804B" matches only that exact casing.
                                    BusinessAddressCountry = arrColVal[0].ToString(); 
                                    break;
                                case "S804B":
                                    BusinessAddressCountry = arrColVal[0].ToString();
                                    break;
                                case "S3a26":
                                    CountryOrRegion = arrColVal[0].ToString();
                                    BusinessAddressCountry = arrColVal[0].ToString();
                                    break;
                                case "S8097":
                                    strBusinessAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S804C":
                                    strBusinessAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S3a2a":
                                    //BusinessAdressPostalCode
                                    BusinessAddressPostalCode = arrColVal[0].ToString();
                                    break;
                                case "S804D":
                                    BusinessAddressPostalCode = arrColVal[0].ToString();
                                    break;
                                // S809e fills ZIPorPostalCode, which is a separate property from
                                // both BusinessAddressPostalCode and HomeAddressPostalCode.
                                case "S809e":
                                    ZIPorPostalCode = arrColVal[0].ToString();
                                    break;
                                case "S80a5":
                                    strBusinessAddressState = arrColVal[0].ToString();
                                    break;
                                case "S804E":
                                    strBusinessAddressState = arrColVal[0].ToString();
                                    break;
                                case "S80a6":
                                    strBusinessAddressStreet = arrColVal[0].ToString();
                                    break;
                                case "S804F":
                                    strBusinessAddressStreet = arrColVal[0].ToString();
                                    break;
                                //till here
                                
                                case "S3a16":
                                    //Companies
                                    Companies = arrColVal[0].ToString();
                                    Companies = Companies.Replace("<", "");
                                    Companies = Companies.Replace(";", "");
                                    Companies = Companies.Replace("?", "");
                                    break;
                                case "S3a57":
                                    strCompanyPhone = arrColVal[0].ToString();
                                    break;
                                case "S3a18":
                                    strDepartment = arrColVal[0].ToString(); ;
                                    break;
                                case "S3a19":
                                    strOffice = arrColVal[0].ToString();
                                    break;
                                case "I3a4d":
                                    Gender = arrColVal[0].ToString();
                                    break;
                                case "S3a46":
                                    strProfession = arrColVal[0].ToString();
                                    break;
                                case "S3a17":
                                    strJobTitle = arrColVal[0].ToString();
                                    break;
                                case "S3a30":
                                    strAssistantName = arrColVal[0].ToString();
                                    break;
                                case "S3a2e":
                                    strAssistantPhone = arrColVal[0].ToString();
                                    break;
                                case "S3a4e":
                                    strManagerName = arrColVal[0].ToString();
                                    break;
                                case "S3a21":
                                    strPager = arrColVal[0].ToString();
                                    break;
                                case "S3a1e":
                                    //CarPhoneNumber
                                    strCarPhoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a1f":
                                    //OtherPhoneNumber
                                    strOtherPhoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a2d":
                                    strISDN = arrColVal[0].ToString();
                                    break;
                                case "S8106":
                                    strIFBR = arrColVal[0].ToString();
                                    break;
                                case "S3a25":
                                    strHomeFax = arrColVal[0].ToString();
                                    break;
                                case "S3a24":
                                    //BusinessFaxNumber
                                    BusinesssFaxNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a23":
                                    strOtherFax = arrColVal[0].ToString();
                                    break;
                                case "S3a51":
                                    strWebPageAddress1 = arrColVal[0].ToString();
                                    break;

                                //same value is stored by outlook in two different columns, so need to take care of all in same place for Email1Address
                                case "S81b2":
                                    // Email1Address
                                    if ((Email1Address != null && !Email1Address.Contains("@") && !string.IsNullOrEmpty(Email1Address)) || string.IsNullOrEmpty(Email1Address))
                                        Email1Address = arrColVal[0].ToString();
                                    break;
                                // Like S81b2 above, this guard reduces to replacing Email1Address
                                // when it is null, empty or has no "@". Once a value with "@" is
                                // stored, no guarded tag can replace it. For example, the values
                                // "x", then "a@b", then "c@d" leave "a@b".
                                case "S81ae":
                                    //Email1Address
                                    if ((Email1Address != null && !Email1Address.Contains("@") && !string.IsNullOrEmpty(Email1Address)) || string.IsNullOrEmpty(Email1Address))
                                        Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S81af":
                                    //Email1Address
                                    if ((Email1Address != null && !Email1Address.Contains("@") && !string.IsNullOrEmpty(Email1Address)) || string.IsNullOrEmpty(Email1Address))
                                        Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S81b0":
                                    //Email1Address
                                    if ((Email1Address != null && !Email1Address.Contains("@") && !string.IsNullOrEmpty(Email1Address)) || string.IsNullOrEmpty(Email1Address))
                                        Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S81b1":
                                    //Email1Address
                                    if ((Email1Address != null && !Email1Address.Contains("@") && !string.IsNullOrEmpty(Email1Address)) || string.IsNullOrEmpty(Email1Address))
                                        Email1Address = arrColVal[0].ToString();
                                    break;
                                // S801f writes unconditionally inside the loop, and the step after
                                // the loop writes it again, so S801f wins no matter where it falls
                                // in the enumeration.
                                case "S801f":
                                    Email1Address = arrColVal[0].ToString();
                                    break;
                                //till here
                                
                                //same value is stored by outlook in two different columns, so need to take care of all in same place for Email1Address
                                case "S8014":
                                    //Email2Address
                                    if ((Email2Address != null && !Email2Address.Contains("@")) || string.IsNullOrEmpty(Email2Address))
                                        Email2Address = arrColVal[0].ToString();
                                    break;
                                // S8013 writes Email1Address, not the second address. Its guard
                                // and the one for S8014 above leave out the explicit non-empty
                                // test, but the OR with IsNullOrEmpty makes them behave the same
                                // as the others.
                                case "S8013":
                                    if ((Email1Address != null && !Email1Address.Contains("@")) || string.IsNullOrEmpty(Email1Address))
                                        Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S8015":
                                    //Email3Address
                                    if ((Email3Address != null && !Email3Address.Contains("@") && !string.IsNullOrEmpty(Email3Address)) || string.IsNullOrEmpty(Email3Address))
                                        Email3Address = arrColVal[0].ToString();
                                    break;
                                case "S81b8":
                                    //Email1Address
                                    if ((Email1Address != null && !Email1Address.Contains("@") && !string.IsNullOrEmpty(Email1Address)) || string.IsNullOrEmpty(Email1Address))
                                        Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S81b7":
                                    //Email2Address
                                    if ((Email2Address != null && !Email2Address.Contains("@") && !string.IsNullOrEmpty(Email2Address)) || string.IsNullOrEmpty(Email2Address))
                                        Email2Address = arrColVal[0].ToString();
                                    break;
                                case "S81b3":
                                    //Email2Address
                                    if ((Email2Address != null && !Email2Address.Contains("@") && !string.IsNullOrEmpty(Email2Address)) || string.IsNullOrEmpty(Email2Address))
                                        Email2Address = arrColVal[0].ToString();
                                    break;
                                case "S81b5":
                                    //Email2Address
                                    if ((Email2Address != null && !Email2Address.Contains("@") && !string.IsNullOrEmpty(Email2Address)) || string.IsNullOrEmpty(Email2Address))
                                        Email2Address = arrColVal[0].ToString();
                                    break;
                                case "S81b6":
                                    //Email2Address
                                    if ((Email2Address != null && !Email2Address.Contains("@") && !string.IsNullOrEmpty(Email2Address)) || string.IsNullOrEmpty(Email2Address))
                                        Email2Address = arrColVal[0].ToString();
                                    break;
                                case "S8011":
                                    //Email2Address
                                    if ((Email2Address != null && !Email2Address.Contains("@") && !string.IsNullOrEmpty(Email2Address)) || string.IsNullOrEmpty(Email2Address))
                                        Email2Address = arrColVal[0].ToString();
                                    break;
                                case "S81bc":
                                    //Email3Address
                                    if ((Email3Address != null && !Email3Address.Contains("@") && !string.IsNullOrEmpty(Email3Address)) || string.IsNullOrEmpty(Email3Address))
                                        Email3Address = arrColVal[0].ToString();
                                    break;
                                case "S81ba":
                                    //Email3Address
                                    if ((Email3Address != null && !Email3Address.Contains("@") && !string.IsNullOrEmpty(Email3Address)) || string.IsNullOrEmpty(Email3Address))
                                        Email3Address = arrColVal[0].ToString();
                                    break;
                                case "S81bb":
                                    //Email3Address
                                    if ((Email3Address != null && !Email3Address.Contains("@") && !string.IsNullOrEmpty(Email3Address)) || string.IsNullOrEmpty(Email3Address))
                                        Email3Address = arrColVal[0].ToString();
                                    break;
                                // With 8192-byte pages, these four tags follow the usual
                                // replace-unless-"@" rule. With any other page size the first
                                // clause is false, so they only fill an address that is still null
                                // or empty.
                                case "S8012":
                                    //Email3Address
                                    if ((EdbFileHeader.m_intPageSize == 8192 && Email3Address != null && !Email3Address.Contains("@") && !string.IsNullOrEmpty(Email3Address)) || string.IsNullOrEmpty(Email3Address))
                                        Email3Address = arrColVal[0].ToString();
                                    break;
                                case "S802c":
                                    //Email1Address
                                    if ((EdbFileHeader.m_intPageSize == 8192 && Email1Address != null && !Email1Address.Contains("@") && !string.IsNullOrEmpty(Email1Address)) || string.IsNullOrEmpty(Email1Address))
                                        Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S802d":
                                    //Email2Address
                                    if ((EdbFileHeader.m_intPageSize == 8192 && Email2Address != null && !Email2Address.Contains("@") && !string.IsNullOrEmpty(Email2Address)) || string.IsNullOrEmpty(Email2Address))
                                        Email2Address = arrColVal[0].ToString();
                                    break;
                                case "S802e":
                                    //Email3Address
                                    if ((EdbFileHeader.m_intPageSize == 8192 && Email3Address != null && !Email3Address.Contains("@") && !string.IsNullOrEmpty(Email3Address)) || string.IsNullOrEmpty(Email3Address))
                                        Email3Address = arrColVal[0].ToString();
                                    break;
                                //till here


                                case "S81b4":
                                    strEmailAddress2DisplayAs = arrColVal[0].ToString();
                                    break;
                                case "S81b9":
                                    //EmailAddress3DisplayAs
                                    strEmailAddress3DisplayAs = arrColVal[0].ToString();
                                    break;
                                case "S8022":
                                    IMAddress = arrColVal[0].ToString();
                                    break;

                                //Hidden in UI
                                case "Q6748":
                                    // Q6748 and N67b0 provide the identifiers that
                                    // AddItemToGlobalHash and SetDatatableValues use as the folder
                                    // key and the row Id.
                                    strFolderId = arrColVal[0].ToString();
                                    break;
                                case "N67b0":
                                    strContactId = arrColVal[0].ToString();
                                    break;
                                case "S1a":
                                    strType = arrColVal[0].ToString();
                                    break;

                                //Date Time
                                case "T39":
                                    try
                                    {
                                        // The text is read as a 64-bit Windows file time, and
                                        // DateTime.FromFileTime converts it to local time.
                                        // Convert.ToInt64 throws on non-numeric text, and
                                        // FromFileTime throws for negative or too-large values;
                                        // either failure is logged at Debug level and strDate is
                                        // left as it was.
                                        Int64 intTime = System.Convert.ToInt64(arrColVal[0].ToString());
                                        DateTime dateTime;
                                        dateTime = DateTime.FromFileTime(intTime);
                                        strDate = dateTime.ToString();

                                    }
                                    catch (Exception e)
                                    {
                                        EdbEngine.m_objLogFile.Debug(e.Message);
                                        EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                    }
                                    break;
                                case "T3008":
                                    try
                                    {
                                        // T3008 is used as a birthday only with 4096-byte pages.
                                        // For other page sizes this case does nothing, and
                                        // Birthday depends on T3a42 alone.
                                        if (4096 == EdbFileHeader.m_intPageSize)
                                        {
                                            Int64 intTime = System.Convert.ToInt64(arrColVal[0].ToString());
                                            Birthday = System.DateTime.FromFileTime(intTime);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        EdbEngine.m_objLogFile.Debug(e.Message);
                                        EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                    }
                                    break;
                                case "T3a42":
                                    try
                                    {
                                        Int64 intTime = System.Convert.ToInt64(arrColVal[0].ToString());
                                        // T3a42 sets Birthday for every page size. When T3008 also
                                        // applies, the tag enumerated later wins.
                                        Birthday = System.DateTime.FromFileTime(intTime);
                                    }
                                    catch (Exception e)
                                    {
                                        EdbEngine.m_objLogFile.Debug(e.Message);
                                        EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                    }
                                    break;
                                case "T3a41":
                                    try
                                    {
                                        Int64 intTime = System.Convert.ToInt64(arrColVal[0].ToString());
                                        DateTime dateTime;
                                        dateTime = DateTime.FromFileTime(intTime);
                                        // Stored as culture-formatted text, like strDate, whereas
                                        // Birthday keeps the DateTime value itself.
                                        strAnniversaryDate = dateTime.ToString();
                                    }
                                    catch (Exception e)
                                    {
                                        EdbEngine.m_objLogFile.Debug(e.Message);
                                        EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                    }
                                    break;
                                #endregion

                                #region Contact Attachment Handle

                                case "N67b3":
                                    /*N67B3 is for getting the attachments for contant folder Items*/
                                    try
                                    {
                                        ArrayList arrAttachment = null;
                                        // The list is fetched again by key. It is the same list
                                        // already held in arrColVal, so its value has already been
                                        // through Validate.
                                        arrAttachment = p_dictColVal["N67b3"];
                                        if (arrAttachment[0] != null)
                                        {
                                            string attachmentId = arrAttachment[0].ToString();
                                            string[] strAttachment_id;
                                            // GetAttachmentIds splits the column into individual
                                            // ids. The array is built only when the call reports
                                            // success and returns a non-null array; otherwise
                                            // objContactAttachment keeps its earlier value.
                                            if (EdbAttachment.GetAttachmentIds(attachmentId, out strAttachment_id))
                                            {
                                                /*if strAttachmentId is not NULL*/
                                                if (null != strAttachment_id)
                                                {
                                                    objContactAttachment = new EdbAttachment[strAttachment_id.Length];
                                                    for (int z = 0; z < strAttachment_id.Length; z++)
                                                    {
                                                        EdbAttachment cutAttachment = null;
                                                        // Each id is resolved against p_strTableName, and
                                                        // the out value is stored as given. Any exception
                                                        // ends the loop through the empty catch, keeping the
                                                        // slots already filled.
                                                        EdbAttachment.GetAttachment(strAttachment_id[z], false, p_strTableName, out cutAttachment);
                                                        objContactAttachment[z] = cutAttachment;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception) { }
                                    break;
                                #endregion

                                #region Get Contact Body
                                case "N1013":
                                    try
                                    {
                                        string strContactBody = "";
                                        objContact = new EdbContact();
                                        ArrayList ContactBody = null;
                                        ContactBody = p_dictColVal["N1013"];
                                        if (ContactBody[0] != null)
                                        {
                                            strContactBody = ContactBody[0].ToString();
                                            // The column is a hex string. Its bytes are kept raw
                                            // in btContactBody and also decoded as UTF-8 for
                                            // strHtmlBody.
                                            btContactBody = EdbHelper.HexStringToByteArray(strContactBody);
                                            // UTF8Encoding created this way replaces invalid
                                            // sequences with U+FFFD instead of throwing, so
                                            // strHtmlBody is always set once the hex conversion
                                            // succeeds.
                                            strHtmlBody = new System.Text.UTF8Encoding().GetString(btContactBody);
                                        }
                                    }
                                    catch { }
                                    break;
                                #endregion

                                #region Sumary Handle

                                case "S1000":
                                    try
                                    {
                                        ArrayList Body = null;
                                        Body = p_dictColVal["S1000"];
                                        if (Body[0] != null)
                                        {
                                            // The S1000 text goes into strHtmlBody with no
                                            // decoding, competing with N1013 and N827b for the
                                            // same property.
                                            strHtmlBody = Body[0].ToString();
                                        }
                                    }
                                    catch { }
                                    break;
                                case "N827b":
                                    try
                                    {
                                        ArrayList Body = null;
                                        Body = p_dictColVal["N827b"];
                                        if (Body[0] != null)
                                        {
                                            try
                                            {
                                                string strBody = Body[0].ToString();
                                                byte[] strTargetBuffer = EdbHelper.HexStringToByteArray(strBody);
                                                // ASCII decoding maps every byte above 0x7F to '?',
                                                // so non-ASCII text in this column loses those
                                                // characters. Conversion errors are swallowed, and
                                                // strHtmlBody keeps its previous value.
                                                strHtmlBody = new System.Text.ASCIIEncoding().GetString(strTargetBuffer);
                                            }
                                            catch (Exception E)
                                            {
                                            }
                                        }
                                    }
                                    catch { }
                                    break;
                                case "N1009":
                                    try
                                    {
                                        ArrayList Body = null;
                                        Body = p_dictColVal["N1009"];
                                        if (Body[0] != null)
                                        {
                                            try
                                            {
                                                byte[] strTargetBuffer = EdbHelper.HexStringToByteArray(Body[0].ToString());
                                                string strDecodedBuffer;
                                                // strRTFBody is replaced only when the decoder
                                                // returns true. A false result or an exception
                                                // leaves the earlier value, which is null by
                                                // default.
                                                if (EdbHelper.LzfuDecoderVersion2(strTargetBuffer, out strDecodedBuffer))
                                                {

                                                    strRTFBody = strDecodedBuffer;
                                                }
                                            }
                                            catch (Exception E)
                                            {
                                            }
                                        }
                                    }
                                    catch { }
                                    break;
                                #endregion
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // Per-tag failures, such as an empty list or a bad L3fde number, are
                        // logged here, and the loop moves on to the next key.
                        EdbEngine.m_objLogFile.Error(e.Message);
                        EdbEngine.m_objLogFile.Error(e.StackTrace);
                    }
                }

                // Fallbacks for 8192-byte pages outside public folder scans. Each field is filled
                // from its extra tag only if the loop left it null or empty, so the tags in the
                // switch take priority. For example, with no S3a2b value and S80c7 present,
                // BusinessAddressPostOfficeBox becomes the S80c7 value.
                if (8192 == EdbFileHeader.m_intPageSize && !EdbEngine.isPublicFolderScan)
                {
                    arrColVal = null;
                    if (BusinessAddressPostOfficeBox == null || "" == BusinessAddressPostOfficeBox)
                        if (p_dictColVal.TryGetValue("S80c7", out arrColVal) && null != arrColVal && 0 != arrColVal.Count && null != arrColVal[0])
                            BusinessAddressPostOfficeBox = arrColVal[0].ToString();

                    if (BusinessAddressPostalCode == null || "" == BusinessAddressPostalCode)
                        if (p_dictColVal.TryGetValue("S80c6", out arrColVal) && null != arrColVal && 0 != arrColVal.Count && null != arrColVal[0])
                            BusinessAddressPostalCode = arrColVal[0].ToString();

                    if (strBusinessAddressState == null || "" == strBusinessAddressState)
                        if (p_dictColVal.TryGetValue("S80cd", out arrColVal) && null != arrColVal && 0 != arrColVal.Count && null != arrColVal[0])
                            strBusinessAddressState = arrColVal[0].ToString();
                }

                // The public folder variant uses other tags (S80db, S80e1, S80e2, S80e8) for the
                // same kind of fallback, and it also covers the business city.
                if (8192 == EdbFileHeader.m_intPageSize && EdbEngine.isPublicFolderScan)
                {
                    // These checks do not test the fetched list for null. A key mapped to a null
                    // list makes the Count test throw, and the outer catch then logs it, skips the
                    // S801f step and returns false.
                    arrColVal = new ArrayList();
                    if (null == strBusinessAddressCity || "" == strBusinessAddressCity)
                        if (p_dictColVal.TryGetValue("S80db", out arrColVal))
                        {
                            if (0 != arrColVal.Count && null != arrColVal[0])
                                strBusinessAddressCity = arrColVal[0].ToString();
                        }

                    if (null == BusinessAddressPostalCode || "" == BusinessAddressPostalCode)
                        if (p_dictColVal.TryGetValue("S80e1", out arrColVal))
                        {
                            if (0 != arrColVal.Count && null != arrColVal[0])
                                BusinessAddressPostalCode = arrColVal[0].ToString();
                        }

                    if (null == BusinessAddressPostOfficeBox || "" == BusinessAddressPostOfficeBox)
                        if (p_dictColVal.TryGetValue("S80e2", out arrColVal))
                        {
                            if (0 != arrColVal.Count && null != arrColVal[0])
                                BusinessAddressPostOfficeBox = arrColVal[0].ToString();
                        }

                    if (null == strBusinessAddressState || "" == strBusinessAddressState)
                        if (p_dictColVal.TryGetValue("S80e8", out arrColVal))
                        {
                            if (0 != arrColVal.Count && null != arrColVal[0])
                                strBusinessAddressState = arrColVal[0].ToString();
                        }
                }
                try
                {
                    ArrayList arrEmailAddress = null;
                    // Runs after every case in the switch, so S801f overrides any Email1Address
                    // chosen in the loop. An empty list throws here and the bare catch ignores it,
                    // keeping the loop's choice.
                    if (p_dictColVal.TryGetValue("S801f", out arrEmailAddress))
                    {
                        if (arrEmailAddress[0] != null)
                            Email1Address = arrEmailAddress[0].ToString();
                    }
                }
                catch { }
                // True means the loop and the fallbacks ran to the end. It does not mean that any
                // particular field was found.
                return true;
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            // Reached only after the outer catch has logged an exception. Fields set before the
            // failure stay set on this contact.
            return false;
        }

        /// <summary>
        /// Same contract as SetMessageTableFields, but with its own tag mapping and without the
        /// post-loop fallbacks or the S801f override. Several tags mean something different here:
        /// S800f fills Email2Address rather than a home address, and S80c6, S80c7, S80e1 and S80e2
        /// set the business city, country, state and street, while the first method uses them only
        /// as fallbacks for the postal code and post office box. Most email tags have no guard, so
        /// among several the last enumerated wins.
        /// </summary>
        internal bool SetMessageTableFields_2010(ref System.Collections.Generic.Dictionary<string, ArrayList> p_dictColVal, ref string p_strTableName)
        {
            EdbContact objContact = null;
            ArrayList arrColVal;

            try
            {
                foreach (string strValueHex in p_dictColVal.Keys)
                {
                    arrColVal = p_dictColVal[strValueHex];
                    try
                    {
                        // As in the first method, a null or empty list throws at this index, and
                        // the inner catch logs it before the next key is processed.
                        if (arrColVal[0] != null && null != arrColVal[0])
                        {
                            arrColVal[0] = Validate(arrColVal[0].ToString());
                        }
                        if ((arrColVal != null) && (arrColVal[0] != null))
                        {
                            switch (strValueHex)
                            {
                                #region Contact Columns

                                // S800a always sets strHomeAddress. S8013 writes it too, but only
                                // during a public folder scan, so with both present the
                                // enumeration order decides.
                                case "S800a":
                                    strHomeAddress = arrColVal[0].ToString();
                                    break;

                                #region Email
                                case "S8013":
                                    if (EdbEngine.isPublicFolderScan)
                                        strHomeAddress = arrColVal[0].ToString();
                                    break;
                                // S8037, S8028, S800e, S81ae, S81b1, S8023, S801c and S81b8 all
                                // write Email1Address with no guard. Unlike the first method's
                                // rule of keeping a value that contains "@", the last one
                                // enumerated wins.
                                case "S8037":
                                case "S8028":
                                    Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S800e":
                                    Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S800f":
                                    Email2Address = arrColVal[0].ToString();
                                    break;

                                #endregion

                                case "I3a4d":
                                    Gender = arrColVal[0].ToString();
                                    break;
                                case "S3a0c":
                                    Language = arrColVal[0].ToString();
                                    break;
                                case "S802b":
                                    strDisplayName = arrColVal[0].ToString();
                                    break;
                                case "S811d":
                                    //BusinessAddressCity
                                    strBusinessAddressCity = arrColVal[0].ToString();
                                    break;
                                // The chained assignment sets CountryOrRegion first and then gives
                                // the same text to BusinessAddressCountry. S80c7, S80df and S815c
                                // can later overwrite only the business country.
                                case "S3a26":
                                    //CountryOrRegion
                                    BusinessAddressCountry = CountryOrRegion = arrColVal[0].ToString();
                                    break;
                                case "S8121":
                                    strBusinessAddressState = arrColVal[0].ToString();
                                    break;
                                case "S8122":
                                    strBusinessAddressStreet = arrColVal[0].ToString();
                                    break;
                                case "MS3a58":
                                    Children = arrColVal[0].ToString();
                                    Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Children);
                                    //logic to get the exact hex value of perticular character from the perticular string.
                                    int intCount1 = 0;
                                    int index = System.BitConverter.ToString(bytes).Replace("-", "").IndexOf("1A", StringComparison.OrdinalIgnoreCase) / 2;
                                    if (index == -1)
                                        break;
                                    // As in the first method, a missing marker or a marker in the
                                    // first byte ends the case here, leaving Children as the whole
                                    // cleaned string.
                                    if (index == 0)
                                        break;
                                    MemoryStream memStreamChildren = new MemoryStream(bytes);
                                    BinaryReader binReaderChildren = new BinaryReader(memStreamChildren);
                                    binReaderChildren.BaseStream.Position = index + 1;
                                    Children = "";
                                    int intLenChild = 0;
                                    int intLengthChild1 = 0;
                                    // Length bytes are made relative to the previous length.
                                    // See the worked example
                                    // in SetMessageTableFields, where 04 1A "TomAnn" gives
                                    // "Tom,Ann".
                                    for (intCount1 = 0; intCount1 < index; intCount1++)
                                    {
                                        if (intCount1 != 0)
                                        {
                                            intLenChild = bytes[intCount1];
                                            intLenChild = intLenChild - intLengthChild1;
                                        }
                                        else
                                        {
                                            intLenChild = bytes[intCount1] - 1;
                                        }
                                        Children = Children + System.Text.Encoding.UTF8.GetString(binReaderChildren.ReadBytes(intLenChild));
                                        Children = Children + ",";
                                        intLengthChild1 = intLenChild;
                                    }
                                    int intCurPosChild = (int)binReaderChildren.BaseStream.Position;
                                    Children = Children + System.Text.Encoding.UTF8.GetString(binReaderChildren.ReadBytes(bytes.Length - intCurPosChild));
                                    break;
                                case "N1009":
                                    try
                                    {
                                        arrColVal = null;
                                        arrColVal = p_dictColVal["N1009"];
                                        if (arrColVal[0] != null)
                                        {
                                            try
                                            {
                                                byte[] strTargetBuffer = EdbHelper.HexStringToByteArray(arrColVal[0].ToString());
                                                string strDecodedBuffer;
                                                if (EdbHelper.LzfuDecoderVersion2(strTargetBuffer, out strDecodedBuffer))
                                                {
                                                    strRTFBody = strDecodedBuffer;
                                                }
                                            }
                                            catch (Exception E)
                                            {
                                            }
                                        }
                                    }
                                    catch { }
                                    break;
                                case "L26":
                                    try
                                    {
                                        arrColVal = null;
                                        // Unlike the first method, this case looks the list up
                                        // again and skips an empty string, so an empty column
                                        // leaves Importance unchanged. Parse errors are swallowed
                                        // without logging. A value of 4 is stored as 5.
                                        if (p_dictColVal.TryGetValue("L26", out arrColVal))
                                        {
                                            string strIntValue = arrColVal[0].ToString();
                                            if (strIntValue != null && strIntValue != "")
                                            {
                                                Importance = int.Parse(strIntValue);
                                                Importance = Importance + 1;
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    break;
                                #region Get Contact Body
                                case "N1013":
                                    try
                                    {
                                        string strContactBody = "";
                                        objContact = new EdbContact();
                                        ArrayList ContactBody = null;
                                        ContactBody = p_dictColVal["N1013"];
                                        if (ContactBody[0] != null)
                                        {
                                            strContactBody = ContactBody[0].ToString();
                                            btContactBody = EdbHelper.HexStringToByteArray(strContactBody);
                                            strHtmlBody = new System.Text.UTF8Encoding().GetString(btContactBody);
                                        }
                                    }
                                    catch { }
                                    break;
                                #endregion
                                case "N67b0":
                                    strContactId = arrColVal[0].ToString();
                                    break;
                                #endregion

                                #region Contact Attachment Handle

                                case "N67b3":
                                    /*N67B3 is for getting the attachments for contant folder Items*/
                                    try
                                    {
                                        ArrayList arrAttachment = null;
                                        arrAttachment = p_dictColVal["N67b3"];
                                        if (arrAttachment[0] != null)
                                        {
                                            string attachmentId = arrAttachment[0].ToString();
                                            string[] strAttachment_id;
                                            if (EdbAttachment.GetAttachmentIds(attachmentId, out strAttachment_id))
                                            {
                                                /*if strAttachmentId is not NULL*/
                                                if (null != strAttachment_id)
                                                {
                                                    objContactAttachment = new EdbAttachment[strAttachment_id.Length];
                                                    for (int z = 0; z < strAttachment_id.Length; z++)
                                                    {
                                                        EdbAttachment cutAttachment = null;
                                                        EdbAttachment.GetAttachment(strAttachment_id[z], false, p_strTableName, out cutAttachment);
                                                        objContactAttachment[z] = cutAttachment;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception) { }
                                    break;
                                #endregion

                                #region Sumary Handle
                                case "N827b":
                                    try
                                    {
                                        ArrayList Body = null;
                                        Body = p_dictColVal["N827b"];
                                        if (Body[0] != null)
                                        {
                                            try
                                            {
                                                string strBody = Body[0].ToString();
                                                byte[] strTargetBuffer = EdbHelper.HexStringToByteArray(strBody);
                                                strHtmlBody = new System.Text.ASCIIEncoding().GetString(strTargetBuffer);
                                            }
                                            catch (Exception E)
                                            {
                                            }
                                        }
                                    }
                                    catch { }
                                    break;
                                #endregion

                                #region Hidden in UI
                                case "S3a00":
                                    ContactAccount = arrColVal[0].ToString();
                                    break;
                                case "S3a05":
                                    Suffix = arrColVal[0].ToString();
                                    break;
                                case "S3a10":
                                    OrganizationalIDNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a0d":
                                    Location = arrColVal[0].ToString();
                                    break;
                                case "S3001":
                                    FileAs = arrColVal[0].ToString();
                                    break;
                                case "S3a06":
                                    FirstName = arrColVal[0].ToString();
                                    FirstName = FirstName.Replace("<", "");
                                    FirstName = FirstName.Replace(";", "");
                                    FirstName = FirstName.Replace("?", "");
                                    break;
                                case "S3a08":
                                    //BusinessPhone
                                    strBusinessPhone = arrColVal[0].ToString();
                                    break;
                                case "S3a09":
                                    strHomePhone = arrColVal[0].ToString();
                                    break;
                                case "S3a16":
                                    //Companies
                                    Companies = arrColVal[0].ToString();
                                    Companies = Companies.Replace("<", "");
                                    Companies = Companies.Replace(";", "");
                                    Companies = Companies.Replace("?", "");
                                    break;
                                case "S3a17":
                                    strJobTitle = arrColVal[0].ToString();
                                    break;
                                case "S3a18":
                                    strDepartment = arrColVal[0].ToString(); ;
                                    break;
                                case "S3a19":
                                    strOffice = arrColVal[0].ToString();
                                    break;
                                case "S3a02":
                                    CallbackTelephoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a1a":
                                    //PrimaryTelephoneNumber
                                    PrimaryTelephoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a1c":
                                    //MobileTelephoneNumber
                                    MobileTelephoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a1d":
                                    //RadioTelephoneNumber
                                    RadioTelephoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a2c":
                                    TelexNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a23":
                                    strOtherFax = arrColVal[0].ToString();
                                    break;
                                case "S3a24":
                                    //BusinessFaxNumber
                                    BusinesssFaxNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a25":
                                    strHomeFax = arrColVal[0].ToString();
                                    break;
                                case "S3a30":
                                    strAssistantName = arrColVal[0].ToString();
                                    break;
                                case "S3a43":
                                    Hobby = arrColVal[0].ToString();
                                    break;
                                case "S3a44":
                                    strMiddleName = arrColVal[0].ToString();
                                    strMiddleName = strMiddleName.Replace("<", "");
                                    strMiddleName = strMiddleName.Replace(";", "");
                                    strMiddleName = strMiddleName.Replace("?", "");
                                    break;
                                case "S3a45":
                                    Title = arrColVal[0].ToString();
                                    break;
                                case "S3a46":
                                    strProfession = arrColVal[0].ToString();
                                    break;
                                case "S3a47":
                                    ReferredBy = arrColVal[0].ToString();
                                    break;
                                case "S3a48":
                                    strSpouseName = arrColVal[0].ToString();
                                    break;
                                case "S3a49":
                                    ComputerNetworkName = arrColVal[0].ToString();
                                    break;
                                case "S3a50":
                                    PersonalHomePage = arrColVal[0].ToString();
                                    break;
                                case "S3a4b":
                                    TTYTDDTelephoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a57":
                                    strCompanyPhone = arrColVal[0].ToString();
                                    break;
                                case "S3a59":
                                    strHomeAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S3a60":
                                    strOtherAddressCountry = arrColVal[0].ToString();
                                    break;
                                case "S3a61":
                                    OtherAddressPostalCode = arrColVal[0].ToString();
                                    break;
                                case "S3a62":
                                    strOtherAddressState = arrColVal[0].ToString();
                                    break;
                                case "S3a63":
                                    strOtherAddressStreet = arrColVal[0].ToString();
                                    break;
                                case "S3a11":
                                    strLastName = arrColVal[0].ToString();
                                    strLastName = strLastName.Replace("<", "");
                                    strLastName = strLastName.Replace(";", "");
                                    strLastName = strLastName.Replace("?", "");
                                    break;
                                case "S3a1b":
                                    //BusinessPhone2
                                    strBusinessPhone2 = arrColVal[0].ToString();
                                    break;
                                case "S3a2f":
                                    //HomePhone2
                                    strHomePhone2 = arrColVal[0].ToString();
                                    break;
                                case "S3a4f":
                                    strNickName = arrColVal[0].ToString();
                                    break;
                                case "S3a5a":
                                    //HomeAddressCountry
                                    strHomeAddressCountry = arrColVal[0].ToString();
                                    break;
                                case "S3a5b":
                                    //HomeAdressPostalCode
                                    HomeAddressPostalCode = arrColVal[0].ToString(); ;
                                    break;
                                case "S3a5c":
                                    //HomeAddressState
                                    strHomeAddressState = arrColVal[0].ToString();
                                    break;
                                case "S3a5d":
                                    //HomeStreetAdress
                                    strHomeAddressStreet = arrColVal[0].ToString();
                                    break;
                                case "S3a5f":
                                    strOtherAddressCity = arrColVal[0].ToString();
                                    break;
                                ////////////////////
                                case "S80c6":
                                    // Each business field has several unguarded tags here, for
                                    // example S811d, S80c6, S80de and S8159 for the city, so the
                                    // last one enumerated decides.
                                    strBusinessAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S80de":
                                    strBusinessAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S80c7":
                                    BusinessAddressCountry = arrColVal[0].ToString();
                                    break;
                                case "S80df":
                                    BusinessAddressCountry = arrColVal[0].ToString();
                                    break;
                                case "S3a2a":
                                    //BusinessAdressPostalCode
                                    BusinessAddressPostalCode = arrColVal[0].ToString();
                                    break;
                                case "S80c9":
                                    strBusinessAddressState = arrColVal[0].ToString();
                                    break;
                                case "S80e1":
                                    strBusinessAddressState = arrColVal[0].ToString();
                                    break;
                                case "S80c5":
                                    strBusinessAddressStreet = arrColVal[0].ToString();
                                    break;
                                case "S80e2":
                                    strBusinessAddressStreet = arrColVal[0].ToString();
                                    break;
                                case "S80ca":
                                    BusinessAddressPostOfficeBox = arrColVal[0].ToString();
                                    break;
                                ////////////////////
                                case "S3a2e":
                                    strAssistantPhone = arrColVal[0].ToString();
                                    break;
                                case "S3a4e":
                                    strManagerName = arrColVal[0].ToString();
                                    break;
                                case "S3a21":
                                    strPager = arrColVal[0].ToString();
                                    break;
                                case "S3a1e":
                                    //CarPhoneNumber
                                    strCarPhoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a1f":
                                    //OtherPhoneNumber
                                    strOtherPhoneNumber = arrColVal[0].ToString();
                                    break;
                                case "S3a2d":
                                    strISDN = arrColVal[0].ToString();
                                    break;
                                case "S8006":
                                    //BillingInformation
                                    BillingInformation = arrColVal[0].ToString();
                                    break;
                                case "S8091":
                                    FirstName = arrColVal[0].ToString();
                                    FirstName = FirstName.Replace("<", "");
                                    FirstName = FirstName.Replace(";", "");
                                    FirstName = FirstName.Replace("?", "");
                                    break;
                                case "S8106":
                                    strIFBR = arrColVal[0].ToString();
                                    break;
                                case "S80f9":
                                    FullName = arrColVal[0].ToString();
                                    break;
                                case "S3a51":
                                    strWebPageAddress1 = arrColVal[0].ToString();
                                    break;
                                // S81ae is the only email tag in this method that strips '<', ';'
                                // and '?', the same characters removed from the name fields.
                                case "S81ae":
                                    //Email1Address
                                    Email1Address = arrColVal[0].ToString();
                                    Email1Address = Email1Address.Replace("<", "");
                                    Email1Address = Email1Address.Replace(";", "");
                                    Email1Address = Email1Address.Replace("?", "");
                                    break;
                                // S801a and S801b accept a value only if it contains "@", so plain
                                // display text in these columns does not replace the address.
                                case "S801a":
                                    //Email1Address
                                    if (arrColVal[0].ToString().Contains("@"))
                                        Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S801b":
                                    //Email2Address
                                    if (arrColVal[0].ToString().Contains("@"))
                                        Email2Address = arrColVal[0].ToString();
                                    break;
                                case "S81b1":
                                    Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S8010":
                                    Email3Address = arrColVal[0].ToString();
                                    break;
                                case "S8159":
                                    strBusinessAddressCity = arrColVal[0].ToString();
                                    break;
                                case "S815c":
                                    BusinessAddressCountry = arrColVal[0].ToString();
                                    break;
                                case "S815a":
                                    strBusinessAddressState = arrColVal[0].ToString();
                                    break;
                                case "S8158":
                                    strBusinessAddressStreet = arrColVal[0].ToString();
                                    break;
                                case "S815b":
                                    BusinessAddressPostOfficeBox = arrColVal[0].ToString();
                                    break;

                                //same value is stored by outlook in two different columns, so need to take care of all in same place for Email1Address
                                case "S8017":
                                    //Email1Address
                                    if (string.IsNullOrEmpty(Email1Address))
                                        Email1Address = arrColVal[0].ToString();
                                    break;
                                // S8017 above, this tag and S8019 below fill an address only while
                                // it is still null or empty. Any earlier email tag for the same
                                // slot therefore takes priority, and the constructor's empty
                                // string lets the first one through.
                                case "S8018":
                                    //Email2Address
                                    if (string.IsNullOrEmpty(Email2Address))
                                        Email2Address = arrColVal[0].ToString();
                                    break;
                                case "S8019":
                                    //Email3Address
                                    if (string.IsNullOrEmpty(Email3Address))
                                        Email3Address = arrColVal[0].ToString();
                                    break;
                                //till here

                                case "S8023":
                                    //Email1Address
                                    Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S8024":
                                    Email2Address = arrColVal[0].ToString();
                                    break;
                                case "S8025":
                                    //Email3Address
                                    Email3Address = arrColVal[0].ToString();
                                    break;
                                case "S801c":
                                    //Email1Address
                                    Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S81b8":
                                    //Email1Address
                                    Email1Address = arrColVal[0].ToString();
                                    break;
                                case "S800c":
                                    Email2Address = arrColVal[0].ToString();
                                    break;
                                case "S81b6":
                                    Email2Address = arrColVal[0].ToString();
                                    break;

                                // S8010, S8025 and S81bb write Email3Address unconditionally, and
                                // S8019 only fills it when empty, so enumeration order settles
                                // which of the three unguarded tags remains.
                                case "S81bb":
                                    //Email3Address
                                    Email3Address = arrColVal[0].ToString();
                                    break;
                                case "S81b4":
                                    strEmailAddress2DisplayAs = arrColVal[0].ToString();
                                    break;
                                case "S81b9":
                                    //EmailAddress3DisplayAs
                                    strEmailAddress3DisplayAs = arrColVal[0].ToString();
                                    break;
                                case "S801d":
                                    IMAddress = arrColVal[0].ToString();
                                    break;
                                case "Se1d":
                                    strDisplayName = arrColVal[0].ToString();
                                    break;
                                case "Q6748":
                                    strFolderId = arrColVal[0].ToString();
                                    break;
                                case "S1a":
                                    strType = arrColVal[0].ToString();
                                    break;
                                case "T39":
                                    try
                                    {
                                        Int64 intTime = System.Convert.ToInt64(arrColVal[0].ToString());
                                        DateTime dateTime;
                                        dateTime = DateTime.FromFileTime(intTime);
                                        strDate = dateTime.ToString();

                                    }
                                    catch (Exception e)
                                    {
                                        EdbEngine.m_objLogFile.Debug(e.Message);
                                        EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                    }
                                    break;
                                case "T3a42":
                                    try
                                    {
                                        Int64 intTime = System.Convert.ToInt64(arrColVal[0].ToString());
                                        Birthday = System.DateTime.FromFileTime(intTime);
                                    }
                                    catch (Exception e)
                                    {
                                        EdbEngine.m_objLogFile.Debug(e.Message);
                                        EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                    }
                                    break;
                                case "T3a41":
                                    try
                                    {
                                        Int64 intTime = System.Convert.ToInt64(arrColVal[0].ToString());
                                        DateTime dateTime;
                                        dateTime = DateTime.FromFileTime(intTime);
                                        strAnniversaryDate = dateTime.ToString();
                                    }
                                    catch (Exception e)
                                    {
                                        EdbEngine.m_objLogFile.Debug(e.Message);
                                        EdbEngine.m_objLogFile.Debug(e.StackTrace);
                                    }
                                    break;
                                #endregion

                                // In this method strHomeAddress is unrelated, but strHtmlBody can
                                // also come from N1013 or N827b, and enumeration order decides
                                // between them.
                                case "S1000":
                                    try
                                    {
                                        ArrayList Body = null;
                                        Body = p_dictColVal["S1000"];
                                        if (Body[0] != null)
                                        {
                                            strHtmlBody = Body[0].ToString();
                                        }
                                    }
                                    catch { }
                                    break;
                                // Tags without a case fall through here with no effect on the
                                // contact.
                                default:
                                    break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        EdbEngine.m_objLogFile.Error(e.Message);
                        EdbEngine.m_objLogFile.Error(e.StackTrace);
                    }
                }
                // Returns true even if individual tags failed, since those failures were only
                // logged.
                return true;
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// to validate the inputs for the specail charecters and replace them.
        /// </summary>
        /// <param name="p_strValidate">the input string to validate</param>
        /// <returns>The result string after processing for the specail charecters.</returns>
        private string Validate(string p_strValidate)
        {
            // Null and empty input both come back as "", which the fill methods then store as an
            // empty value.
            if (p_strValidate == null || "" == p_strValidate)
                return "";
            string strvalidate = p_strValidate;

            try
            {
                // Removes every NUL, carriage return and line feed, in that order, so "A\r\nB\0"
                // becomes "AB". Multi-line text, such as an address, is joined with no separator.
                if (strvalidate.Contains("\x00"))
                {
                    strvalidate = strvalidate.Replace("\x00", "");
                }
                if (strvalidate.Contains("\r"))
                {
                    strvalidate = strvalidate.Replace("\r", "");
                }
                if (strvalidate.Contains("\n"))
                {
                    strvalidate = strvalidate.Replace("\n", "");
                }
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return strvalidate;
        }

        #region Common - Add and Create Datatables Functions

        /// <summary>
        /// to add an entry to the hashtable for the given folderId.
        /// </summary>
        internal bool AddItemToGlobalHash()
        {
            bool bIsSuccess = false;
            DataTable p_dtabFolderItems = null;
            try
            {
                // The map is keyed by strFolderId. Hashtable.Contains throws ArgumentNullException
                // for a null key, so a contact with no Q6748 value is logged here and not added.
                if (EdbFolder.hshFidDatatableMap.Contains(strFolderId))
                {
                    p_dtabFolderItems = (DataTable)EdbFolder.hshFidDatatableMap[strFolderId];
                    // DataTable is a reference type, so the row is added to the table already held
                    // in the map. Storing it back only reassigns the same instance.
                    bIsSuccess = SetDatatableValues(ref p_dtabFolderItems);
                    if (bIsSuccess)
                        EdbFolder.hshFidDatatableMap[strFolderId] = p_dtabFolderItems;
                }
                else
                {
                    // For the first contact of a folder, the columns are created before the row so
                    // that the names SetDatatableValues writes exist. The table enters the map
                    // only when both steps succeed.
                    p_dtabFolderItems = new DataTable();
                    bIsSuccess = InitializeDatatable(ref p_dtabFolderItems);
                    if (bIsSuccess)
                        bIsSuccess = SetDatatableValues(ref p_dtabFolderItems);
                    if (bIsSuccess)
                        EdbFolder.hshFidDatatableMap[strFolderId] = p_dtabFolderItems;
                }
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace.ToString());
            }
            // False when the table could not be set up or the row could not be filled; the failure
            // has already been logged.
            return bIsSuccess;
        }

        /// <summary>
        /// to create a datatable for the folder items.
        /// </summary>
        /// <param name="p_dtabFolderItems">the empty table that needs to be initialized</param>
        /// <returns>True if the initialization was successfull, False otherwise.</returns>
        internal bool InitializeDatatable(ref DataTable p_dtabFolderItems)
        {
            bool bIsSuccess = false;
            try
            {
                // Eleven columns, each typed as string by Columns.Add(name). The names must match
                // the keys used in SetDatatableValues exactly, or filling the row throws. Calling
                // this on a table that already has one of these columns throws
                // DuplicateNameException, which is logged here and returned as false.
                p_dtabFolderItems.Columns.Add("Id");
                p_dtabFolderItems.Columns.Add("Type");
                p_dtabFolderItems.Columns.Add("Date");
                p_dtabFolderItems.Columns.Add("Display Name");
                p_dtabFolderItems.Columns.Add("First Name");
                p_dtabFolderItems.Columns.Add("Middle Name");
                p_dtabFolderItems.Columns.Add("Last Name");
                p_dtabFolderItems.Columns.Add("Email Address 1");
                p_dtabFolderItems.Columns.Add("Company");
                p_dtabFolderItems.Columns.Add("Profession");
                p_dtabFolderItems.Columns.Add("Folder Id");
                bIsSuccess = true;
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return bIsSuccess;
        }

        /// <summary>
        /// to initialize the datatable with the data from the message object in the hashtable.
        /// </summary>
        /// <param name="p_dtabFolderItems">the datatable that needs to be filled.</param>
        /// <returns>True if the initialization was successfull, False otherwise.</returns>
        private bool SetDatatableValues(ref DataTable p_dtabFolderItems)
        {
            bool bIsSuccess = false;
            try
            {
                // NewRow takes the table's schema but does not add the row. The row joins the
                // table only at Rows.Add, so a failure while filling it leaves the table
                // unchanged.
                DataRow dtRow = p_dtabFolderItems.NewRow();
                dtRow["Display Name"] = strDisplayName;
                dtRow["First Name"] = FirstName;
                dtRow["Middle Name"] = strMiddleName;
                dtRow["Last Name"] = strLastName;
                dtRow["Email Address 1"] = Email1Address;
                dtRow["Company"] = Companies;
                dtRow["Profession"] = strProfession;
                dtRow["Id"] = strContactId;
                dtRow["Folder Id"] = strFolderId;
                // Date is written only for a non-null strDate. The constructor sets it to "", so
                // without a T39 column the cell holds an empty string.
                if (strDate != null)
                    dtRow["Date"] = strDate;
                dtRow["Type"] = strType;
                p_dtabFolderItems.Rows.Add(dtRow);
                bIsSuccess = true;
            }
            catch (Exception e)
            {
                EdbEngine.m_objLogFile.Error(e.Message);
                EdbEngine.m_objLogFile.Error(e.StackTrace);
            }
            return bIsSuccess;
        }

        #endregion

    }
}
