using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Media;
using System.Windows;

using BelreRio.DAL.Common;
using BelreRio.Objects;
using LorvoVan.Common;

namespace BelreRio.DAL.User
{
    /// <summary>
    /// Singleton that reads and writes the members' profile XML files. Each public method loads the
    /// file fresh, changes it and saves it, so no document is cached between calls. Every method
    /// catches its own exceptions, logs them and returns null or false instead of throwing.
    /// </summary>
    public class UserInteraction
    {
        /// <summary>
        /// Created once when the type is first used. The private constructor ensures Instance is
        /// the only object.
        /// </summary>
        private readonly static UserInteraction userInteraction = new UserInteraction();
        private CommonDataFunctions common = CommonDataFunctions.Instance;

        private UserInteraction() { }

        public static UserInteraction Instance
        {
            get
            {
                return userInteraction;
            }
        }


        /// <summary>
        /// Get Provider Settings
        /// </summary>
        /// <returns></returns>
        public List<ProviderSettingsObject> GetProviderSettings()
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.ProviderSettingsFile);
                if (xDoc == null)
                    return null;
                XmlElement root = xDoc.DocumentElement;
                // The absolute path matches only Provider elements that sit directly under a
                // DataRoot document element.
                XmlNodeList nodeProviderList = root.SelectNodes(@"/DataRoot/Provider");
                if (nodeProviderList != null && nodeProviderList.Count > 0)
                {
                    List<ProviderSettingsObject> listObjProivderSettings = new List<ProviderSettingsObject>();
                    for (int c = 0; c < nodeProviderList.Count; c++)
                    {
                        ProviderSettingsObject objProvider = new ProviderSettingsObject();
                        XmlElement element = (XmlElement)nodeProviderList.Item(c);
                        // The Id must be numeric and every flag attribute must be "True" or
                        // "False". A missing attribute reads as an empty string, which Convert
                        // rejects, so one bad Provider sends the whole call to the catch block,
                        // where it returns null.
                        objProvider.ProviderId = Convert.ToInt32(element.GetAttribute("Id"));
                        objProvider.ProviderName = element.GetAttribute("Name");
                        objProvider.ProviderSMTPSetting = element.GetAttribute("SMTPProvider");
                        // The attribute is spelled "UserForEmailSetting" in the file. The property
                        // name differs, so rename one only if the files are changed too.
                        objProvider.UseForEmailSetting = Convert.ToBoolean(element.GetAttribute("UserForEmailSetting"));
                        objProvider.UseForIntCal = Convert.ToBoolean(element.GetAttribute("UseForIntCal"));
                        objProvider.RequireAuthenication = Convert.ToBoolean(element.GetAttribute("RequireAuthenication"));
                        objProvider.IsDefault = Convert.ToBoolean(element.GetAttribute("IsDefault"));
                        objProvider.IsEnabled = Convert.ToBoolean(element.GetAttribute("IsEnabled"));
                        objProvider.IsSynchUse = Convert.ToBoolean(element.GetAttribute("IsSynchUse"));

                        listObjProivderSettings.Add(objProvider);
                    }

                    return listObjProivderSettings;
                }

                // Returns null rather than an empty list when no Provider elements exist, so
                // callers must check for null.
                return null;
            }
            catch (System.Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }

        /// <summary>
        /// Sync can be on for at most one provider. The matching provider gets the requested value
        /// and every other provider is forced to False. For example, ProviderId 2 with true leaves
        /// only Id 2 at True. With false, all providers end up False.
        /// </summary>
        public bool UpdateProviderSetting(int ProviderId, bool IsSynchEnable)
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.ProviderSettingsFile);
                XmlElement root = xDoc.DocumentElement;
                // Walks every child of the root, not only Provider elements. Each child is treated
                // as an element with a numeric Id.
                foreach (XmlNode node in root)
                {
                    XmlElement elProvider = node as XmlElement;
                    XmlElementEx elementEx = new XmlElementEx(elProvider);
                    if (Convert.ToInt32(elProvider.GetAttribute("Id")) == ProviderId)
                        elProvider.SetAttribute("IsSynchUse", IsSynchEnable.ToString());
                    else
                        elProvider.SetAttribute("IsSynchUse", false.ToString());
                }

                xDoc.Save(CommonDataFunctions.ProviderSettingsFile);
                return true;
            }
            catch (System.Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Add the User
        /// </summary>
        /// <param name="objUser"></param>
        /// <returns>Boolean Value. Success/Fail</returns>
        public bool AddUser(UserObject objUser)
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                if (xDoc != null && objUser != null)
                {
                    XmlElement root = xDoc.DocumentElement;
                    XmlElement userE = xDoc.CreateElement("User");
                    XmlAttribute attrFar = xDoc.CreateAttribute("Id");
                    attrFar.Value = objUser.Id;
                    userE.SetAttributeNode(attrFar);
                    // The icon is stored as the ImageSource's string form. GetUserDetails converts
                    // that string back through ImageSourceConverter.
                    string imgIcon = objUser.Icon == null ? string.Empty : objUser.Icon.ToString();
                    // The values are placed into InnerXml. The name and email are escaped; the
                    // other values are parsed as markup, so one containing '<' or '&' must be
                    // well-formed XML or the call lands in the catch block and returns false.
                    // UserFont is not written here, so
                    // GetUserDetails falls back to "Arial" until SaveUserNoteColorSettings adds
                    // it.
                    userE.InnerXml = "<IsSelected>" + objUser.IsSelected.ToString() + "</IsSelected><UserName>" + System.Security.SecurityElement.Escape(objUser.Name) +
                        "</UserName><UserpenBrushColor>" + objUser.PenBrushColor +
                        "</UserpenBrushColor><UserPenSize>" + objUser.PenSize +
                        "</UserPenSize><UserNoteBackgroundColor>" + objUser.NoteBackground +
                        "</UserNoteBackgroundColor><UserEmail>" + System.Security.SecurityElement.Escape(objUser.Email) +
                        "</UserEmail><DefaultWebCam>" + objUser.DefaultWebCam +
                        "</DefaultWebCam><IsFamily>" + objUser.IsFamily.ToString() +
                        "</IsFamily><UserIconImage>" +
                        imgIcon +
                        "</UserIconImage>";
                    // The new User is appended without checking for an existing Id, so calling
                    // this twice with one Id leaves two User elements. The Id lookups elsewhere
                    // use SelectSingleNode and read only the first of them.
                    root.AppendChild(userE);
                    xDoc.Save(CommonDataFunctions.UsersFile);
                    return true;
                }

                return false;
            }
            catch (Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Builds a UserObject from the User element whose Id attribute equals UserId. Returns null
        /// when the file cannot be loaded or no such user exists.
        /// </summary>
        public UserObject GetUserDetails(int UserId)
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                if (xDoc == null)
                    return null;

                XmlElement root = xDoc.DocumentElement;
                // The XPath starts at the document root, so it finds the user wherever the search
                // starts. Later queries on this element rely on the same absolute path.
                root = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']");
                XmlElementEx UserHelper = new XmlElementEx(root);

                UserObject objUser = new UserObject();
                if (root != null)
                {
                    objUser.Id = root.GetAttribute("Id");
                    // Each field follows the same rule: a missing tag or empty text gives the
                    // default. Booleans default to false, strings to empty, pen size to 10 and
                    // font to "Arial". Boolean text that is present must parse as a bool, or the
                    // whole call returns null.
                    objUser.IsSelected = common.CheckTagExists("IsSelected", UserHelper) ?
                        (UserHelper.GetFirstElementByTagName("IsSelected").InnerText != null && UserHelper.GetFirstElementByTagName("IsSelected").InnerText != string.Empty ? Convert.ToBoolean(UserHelper.GetFirstElementByTagName("IsSelected").InnerText) : false) : false;
                    objUser.Name = common.CheckTagExists("UserName", UserHelper) ?
                        (UserHelper.GetFirstElementByTagName("UserName").InnerText != null ? UserHelper.GetFirstElementByTagName("UserName").InnerText : string.Empty) : string.Empty;
                    objUser.PenBrushColor = common.CheckTagExists("UserpenBrushColor", UserHelper) ?
                        (UserHelper.GetFirstElementByTagName("UserpenBrushColor").InnerText != null ? UserHelper.GetFirstElementByTagName("UserpenBrushColor").InnerText : string.Empty) : string.Empty;
                    objUser.PenSize = common.CheckTagExists("UserPenSize", UserHelper) ?
                        (UserHelper.GetFirstElementByTagName("UserPenSize").InnerText != null ? common.ConvertStringToPosition(UserHelper.GetFirstElementByTagName("UserPenSize").InnerText) : 10) : 10;
                    objUser.FontFamily = common.CheckTagExists("UserFont", UserHelper) ?
                        (UserHelper.GetFirstElementByTagName("UserFont").InnerText != null ? UserHelper.GetFirstElementByTagName("UserFont").InnerText : "Arial") : "Arial";
                    objUser.NoteBackground = common.CheckTagExists("UserNoteBackgroundColor", UserHelper) ?
                        (UserHelper.GetFirstElementByTagName("UserNoteBackgroundColor").InnerText != null ? UserHelper.GetFirstElementByTagName("UserNoteBackgroundColor").InnerText : string.Empty) : string.Empty;
                    objUser.DefaultWebCam = common.CheckTagExists("DefaultWebCam", UserHelper) ?
                        (UserHelper.GetFirstElementByTagName("DefaultWebCam").InnerText != null ? UserHelper.GetFirstElementByTagName("DefaultWebCam").InnerText : string.Empty) : string.Empty;
                    objUser.IsFamily = common.CheckTagExists("IsFamily", UserHelper) ?
                            (UserHelper.GetFirstElementByTagName("IsFamily").InnerText != null && UserHelper.GetFirstElementByTagName("IsFamily").InnerText != "" ? Convert.ToBoolean(UserHelper.GetFirstElementByTagName("IsFamily").InnerText) : false) : false;

                    if (common.CheckTagExists("CalendarSettings", UserHelper))
                    {
                        // Calendar credentials are read only when a CalendarSettings element
                        // exists. Otherwise all three are cleared in the else branch.
                        XmlElement xCalendarSetting = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']/CalendarSettings");
                        objUser.IsSameAsInternetCalendar = false;
                        if (xCalendarSetting.GetAttribute("isSameAsCal") != null && Convert.ToString(xCalendarSetting.GetAttribute("isSameAsCal")) != string.Empty)
                            objUser.IsSameAsInternetCalendar = Convert.ToBoolean(xCalendarSetting.GetAttribute("isSameAsCal"));

                        objUser.InternetCalendar = common.CheckTagExists("Calendar", UserHelper) ?
                          (UserHelper.GetFirstElementByTagName("Calendar").InnerText != null && UserHelper.GetFirstElementByTagName("Calendar").InnerText != string.Empty ? UserHelper.GetFirstElementByTagName("Calendar").InnerText : string.Empty) : string.Empty;
                        objUser.InternetCalUserName = common.CheckTagExists("CalendarUserName", UserHelper) ?
                            (UserHelper.GetFirstElementByTagName("CalendarUserName").InnerText != null && UserHelper.GetFirstElementByTagName("CalendarUserName").InnerText != string.Empty ? UserHelper.GetFirstElementByTagName("CalendarUserName").InnerText : string.Empty) : string.Empty;
                        objUser.InternetCalPassword = common.CheckTagExists("CalendarPassword", UserHelper) ?
                            (UserHelper.GetFirstElementByTagName("CalendarPassword").InnerText != null && UserHelper.GetFirstElementByTagName("CalendarPassword").InnerText != string.Empty ? UserHelper.GetFirstElementByTagName("CalendarPassword").InnerText : string.Empty) : string.Empty;
                        // The stored password is encrypted. It is decrypted only after the
                        // empty-string default has been applied, so an empty value also goes
                        // through UnprotectData.
                        objUser.InternetCalPassword = CommonDataFunctions.UnprotectData(objUser.InternetCalPassword);
                    }
                    else
                    {
                        objUser.InternetCalendar = string.Empty;
                        objUser.InternetCalPassword = string.Empty;
                        objUser.InternetCalUserName = string.Empty;
                    }

                    // When EmailSettings is absent or has no children, none of the mail fields
                    // below are assigned. They keep whatever UserObject sets by default.
                    XmlElement Eroot = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']/EmailSettings");
                    if (Eroot != null)
                    {
                        XmlNodeList EmailSettings = Eroot.ChildNodes;
                        if (EmailSettings != null && EmailSettings.Count > 0)
                        {
                            bool blnNoteEmailSettingFound = false;
                            bool blnCalendarEmailSettingFound = false;

                            // Each child is cast to XmlElement, so a comment or text node inside
                            // EmailSettings makes the cast fail and the method return null. Only
                            // the first EmailSettingsForCalendar and the first
                            // EmailSettingsForNotes are read. Later duplicates are ignored through
                            // the found flags.
                            for (int cnt = 0; cnt < EmailSettings.Count; cnt++)
                            {
                                XmlElement xparent = (XmlElement)EmailSettings.Item(cnt);
                                XmlElementEx Helper = new XmlElementEx(xparent);

                                if (xparent.Name == @"EmailSettingsForCalendar" && !blnCalendarEmailSettingFound)
                                {
                                    blnCalendarEmailSettingFound = true;

                                    objUser.CalendarUserNameforMail = common.CheckTagExists("UserName", Helper) ? (Helper.GetFirstElementByTagName("UserName").InnerText != null && Helper.GetFirstElementByTagName("UserName").InnerText != string.Empty
                                        ? Helper.GetFirstElementByTagName("UserName").InnerText : string.Empty) : string.Empty;
                                    objUser.CalendarUserPassword = common.CheckTagExists("Password", Helper) ? (Helper.GetFirstElementByTagName("Password").InnerText != null && Helper.GetFirstElementByTagName("Password").InnerText != string.Empty
                                        ? Helper.GetFirstElementByTagName("Password").InnerText : string.Empty) : string.Empty;
                                    objUser.CalendarProvider = common.CheckTagExists("Provider", Helper) ? (Helper.GetFirstElementByTagName("Provider").InnerText != null && Helper.GetFirstElementByTagName("Provider").InnerText != string.Empty
                                        ? Helper.GetFirstElementByTagName("Provider").InnerText : string.Empty) : string.Empty;
                                    objUser.CalendarPort = common.CheckTagExists("Port", Helper) ? (Helper.GetFirstElementByTagName("Port").InnerText != null && Helper.GetFirstElementByTagName("Port").InnerText != string.Empty
                                        ? Helper.GetFirstElementByTagName("Port").InnerText : string.Empty) : string.Empty;

                                    // A missing or empty isCalSettingEnable or isCalSSLEnable
                                    // attribute means enabled. The same holds for
                                    // isEmailSettingEnable and isSSLEnable below, while
                                    // isSameAsCalendar defaults to false.
                                    objUser.IsCalEmailSettingEnable = true;
                                    if (xparent.GetAttribute("isCalSettingEnable") != null && Convert.ToString(xparent.GetAttribute("isCalSettingEnable")) != string.Empty)
                                        objUser.IsCalEmailSettingEnable = Convert.ToBoolean(xparent.GetAttribute("isCalSettingEnable"));

                                    objUser.IsCalSSLEnable = true;
                                    if (xparent.GetAttribute("isCalSSLEnable") != null && Convert.ToString(xparent.GetAttribute("isCalSSLEnable")) != string.Empty)
                                        objUser.IsCalSSLEnable = Convert.ToBoolean(xparent.GetAttribute("isCalSSLEnable"));

                                    // Decrypt last, after the empty default. The stored value is
                                    // the output of ProtectData from SaveUserEmailSettings.
                                    objUser.CalendarUserPassword = CommonDataFunctions.UnprotectData(objUser.CalendarUserPassword);
                                }

                                if (xparent.Name == @"EmailSettingsForNotes" && !blnNoteEmailSettingFound)
                                {
                                    blnNoteEmailSettingFound = true;

                                    objUser.UserNameForMail = common.CheckTagExists("UserName", Helper) ? (Helper.GetFirstElementByTagName("UserName").InnerText != null && Helper.GetFirstElementByTagName("UserName").InnerText != string.Empty
                                        ? Helper.GetFirstElementByTagName("UserName").InnerText : string.Empty) : string.Empty;
                                    objUser.Password = common.CheckTagExists("Password", Helper) ? (Helper.GetFirstElementByTagName("Password").InnerText != null && Helper.GetFirstElementByTagName("Password").InnerText != string.Empty
                                        ? Helper.GetFirstElementByTagName("Password").InnerText : string.Empty) : string.Empty;
                                    objUser.Provider = common.CheckTagExists("Provider", Helper) ? (Helper.GetFirstElementByTagName("Provider").InnerText != null && Helper.GetFirstElementByTagName("Provider").InnerText != string.Empty
                                        ? Helper.GetFirstElementByTagName("Provider").InnerText : string.Empty) : string.Empty;
                                    objUser.Port = common.CheckTagExists("Port", Helper) ? (Helper.GetFirstElementByTagName("Port").InnerText != null && Helper.GetFirstElementByTagName("Port").InnerText != string.Empty
                                        ? Helper.GetFirstElementByTagName("Port").InnerText : string.Empty) : string.Empty;

                                    objUser.IsSameAsCalendarSetting = false;
                                    if (xparent.GetAttribute("isSameAsCalendar") != null && Convert.ToString(xparent.GetAttribute("isSameAsCalendar")) != string.Empty)
                                        objUser.IsSameAsCalendarSetting = Convert.ToBoolean(xparent.GetAttribute("isSameAsCalendar"));

                                    objUser.IsNotesEmailSettingEnable = true;
                                    if (xparent.GetAttribute("isEmailSettingEnable") != null && Convert.ToString(xparent.GetAttribute("isEmailSettingEnable")) != string.Empty)
                                        objUser.IsNotesEmailSettingEnable = Convert.ToBoolean(xparent.GetAttribute("isEmailSettingEnable"));

                                    objUser.IsSSLEnable = true;
                                    if (xparent.GetAttribute("isSSLEnable") != null && Convert.ToString(xparent.GetAttribute("isSSLEnable")) != string.Empty)
                                        objUser.IsSSLEnable = Convert.ToBoolean(xparent.GetAttribute("isSSLEnable"));

                                    objUser.Password = CommonDataFunctions.UnprotectData(objUser.Password);
                                }
                            }

                            // The missing sections are cleared here so that a UserObject never
                            // mixes values from another member. This happens only when
                            // EmailSettings has at least one child.
                            if (!blnCalendarEmailSettingFound)
                            {
                                objUser.CalendarUserNameforMail = string.Empty;
                                objUser.CalendarUserPassword = string.Empty;
                                objUser.CalendarProvider = string.Empty;
                                objUser.CalendarPort = string.Empty;
                            }

                            if (!blnNoteEmailSettingFound)
                            {
                                objUser.UserNameForMail = string.Empty;
                                objUser.Password = string.Empty;
                                objUser.Provider = string.Empty;
                                objUser.Port = string.Empty;
                                objUser.IsSameAsCalendarSetting = false;
                            }
                        }
                    }

                    ImageSourceConverter converter = new ImageSourceConverter();
                    // An icon tag that is empty or holds only whitespace gives a null Icon rather
                    // than a conversion error.
                    if (common.CheckTagExists("UserIconImage", UserHelper) && UserHelper.GetFirstElementByTagName("UserIconImage").InnerText != null)
                    {
                        objUser.Icon = null;
                        if (UserHelper.GetFirstElementByTagName("UserIconImage").InnerText.Trim() != string.Empty)
                            objUser.Icon = (ImageSource)converter.ConvertFrom(UserHelper.GetFirstElementByTagName("UserIconImage").InnerText);
                    }
                    else
                    {
                        objUser.Icon = null;
                    }
                    return objUser;
                }

                return null;
            }
            catch (Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }

        /// <summary>
        /// Update user Details
        /// </summary>
        /// <param name="User"></param>
        /// <returns></returns>
        public bool UpdateUserDetails(UserObject User)
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                if (xDoc != null && User != null)
                {
                    XmlElement root = xDoc.DocumentElement;
                    // User.Id must be numeric. A non-numeric Id throws, so the call returns false.
                    root = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + Convert.ToInt32(User.Id) + @"']");
                    XmlElementEx UserHelper = new XmlElementEx(root);
                    if (root != null)
                    {
                        XmlNode name = null, imageNode = null;
                        if (common.CheckTagExists("UserName", UserHelper))
                        {
                            // InnerText stores the name as plain text, escaped as in AddUser.
                            UserHelper.GetFirstElementByTagName("UserName").InnerText = User.Name;
                        }
                        else
                        {
                            name = xDoc.CreateElement("UserName");
                            name.InnerText = User.Name;
                            root.AppendChild(name);
                        }

                        if (common.CheckTagExists("UserIconImage", UserHelper))
                        {
                            UserHelper.GetFirstElementByTagName("UserIconImage").InnerXml = User.Icon == null ? string.Empty : User.Icon.ToString();
                        }
                        else
                        {
                            imageNode = xDoc.CreateElement("UserIconImage");
                            imageNode.InnerXml = User.Icon == null ? string.Empty : User.Icon.ToString();
                            root.AppendChild(imageNode);
                        }
                        xDoc.Save(CommonDataFunctions.UsersFile);
                        return true;
                    }
                    else
                    {
                        bool retStatus = AddUser(User);
                        return retStatus;
                    }
                }

                return false;
            }
            catch (Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Enable or disable the notes email settings of the family member
        /// </summary>
        /// <param name="IsEnabled"></param>
        /// <returns></returns>
        public bool SetEnableFieldForNotes(bool IsEnabled)
        {
            try
            {
                int UserId = CommonDataFunctions.familyID;
                if (UserId != 0)
                {
                    XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                    if (xDoc != null)
                    {
                        XmlElement root = xDoc.DocumentElement;
                        root = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']");
                        if (root != null)
                        {
                            XmlElementEx UserHelper = new XmlElementEx(root);
                            if (common.CheckTagExists("EmailSettings", UserHelper))
                            {
                                XmlNodeList EmailSettings = root.GetElementsByTagName("EmailSettings");
                                if (EmailSettings != null)
                                {
                                    // Uses the first EmailSettings element only. Only the first
                                    // EmailSettingsForNotes inside it is updated, matching the one
                                    // GetUserDetails reads.
                                    XmlNodeList EmailSettingsNode = EmailSettings[0].ChildNodes;
                                    for (int cnt = 0; cnt < EmailSettingsNode.Count; cnt++)
                                    {
                                        XmlElement xparent = (XmlElement)EmailSettingsNode.Item(cnt);
                                        if (xparent.Name == @"EmailSettingsForNotes")
                                        {
                                            xparent.SetAttribute("isEmailSettingEnable", IsEnabled.ToString());
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // The file is saved and true is returned even when the member or its notes
                        // section was not found, so true does not prove that a flag changed.
                        xDoc.Save(CommonDataFunctions.UsersFile);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Save the user's default webcam
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="SelectedWebCam"></param>
        public void SaveUserWebcamSettings(int UserId, string SelectedWebCam)
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                XmlElement root = xDoc.DocumentElement;
                root = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']");
                XmlElementEx UserHelper = new XmlElementEx(root);
                if (root != null)
                {
                    if (common.CheckTagExists("DefaultWebCam", UserHelper))
                    {
                        UserHelper.GetFirstElementByTagName("DefaultWebCam").InnerXml = SelectedWebCam;
                    }
                    else
                    {
                        XmlNode dWebCam = xDoc.CreateElement("DefaultWebCam");
                        dWebCam.InnerXml = SelectedWebCam;
                        root.AppendChild(dWebCam);
                    }
                }
                xDoc.Save(CommonDataFunctions.UsersFile);
            }
            catch (Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
            }
        }

        /// <summary>
        /// Persist the user's note colour.
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="PenColor"></param>
        /// <param name="PenSize"></param>
        /// <param name="NoteBackground"></param>
        /// <param name="Font"></param>
        /// <returns></returns>
        public bool SaveUserNoteColorSettings(int UserId, string PenColor, string PenSize, string NoteBackground, string Font)
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                XmlElement root = xDoc.DocumentElement;
                root = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']");
                XmlElementEx UserHelper = new XmlElementEx(root);
                if (root != null)
                {
                    XmlNode xParent;
                    if (common.CheckTagExists("UserpenBrushColor", UserHelper))
                    {
                        UserHelper.GetFirstElementByTagName("UserpenBrushColor").InnerXml = PenColor;
                    }
                    else
                    {
                        xParent = xDoc.CreateElement("UserpenBrushColor");
                        xParent.InnerXml = PenColor;
                        root.AppendChild(xParent);
                    }

                    if (common.CheckTagExists("UserPenSize", UserHelper))
                    {
                        UserHelper.GetFirstElementByTagName("UserPenSize").InnerXml = PenSize;
                    }
                    else
                    {
                        xParent = xDoc.CreateElement("UserPenSize");
                        xParent.InnerXml = PenSize;
                        root.AppendChild(xParent);
                    }

                    if (common.CheckTagExists("UserNoteBackgroundColor", UserHelper))
                    {
                        UserHelper.GetFirstElementByTagName("UserNoteBackgroundColor").InnerXml = NoteBackground;
                    }
                    else
                    {
                        xParent = xDoc.CreateElement("UserNoteBackgroundColor");
                        xParent.InnerXml = NoteBackground;
                        root.AppendChild(xParent);
                    }

                    if (common.CheckTagExists("UserFont", UserHelper))
                    {
                        UserHelper.GetFirstElementByTagName("UserFont").InnerXml = Font;
                    }
                    else
                    {
                        xParent = xDoc.CreateElement("UserFont");
                        xParent.InnerXml = Font;
                        root.AppendChild(xParent);
                    }

                    xDoc.Save(CommonDataFunctions.UsersFile);
                    return true;
                }

                return false;
            }
            catch (Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Delete a user if available - If that users is selected the make default user as selected
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public bool DeleteUser(int UserId)
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                XmlElement root = xDoc.DocumentElement;

                XmlElement element = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']");
                if (element != null)
                {
                    // The check reads both the IsSelected attribute and the IsSelected child
                    // element written by AddUser, which holds "True".
                    XmlElementEx DeleteHelper = new XmlElementEx(element);
                    if (element.GetAttribute("IsSelected").ToString() == "true" ||
                        (common.CheckTagExists("IsSelected", DeleteHelper) && string.Equals(DeleteHelper.GetFirstElementByTagName("IsSelected").InnerText, "true", StringComparison.OrdinalIgnoreCase)))
                    {
                        XmlElement rootUser = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + CommonDataFunctions.familyID + @"']");
                        rootUser.SetAttribute("IsSelected", "true");
                        XmlElementEx RootHelper = new XmlElementEx(rootUser);
                        if (common.CheckTagExists("IsSelected", RootHelper))
                            RootHelper.GetFirstElementByTagName("IsSelected").InnerText = true.ToString();
                        else
                        {
                            XmlNode selNode = xDoc.CreateElement("IsSelected");
                            selNode.InnerText = true.ToString();
                            rootUser.AppendChild(selNode);
                        }
                    }
                    root.RemoveChild(element);
                    xDoc.Save(CommonDataFunctions.UsersFile);
                    return true;
                }

                return false;
            }
            catch (System.Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        #region Email Addresses

        /// <summary>
        /// GetEmailAddresses
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public List<string> GetEmailAddresses(int UserId)
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersEmailFile);
                if (xDoc == null)
                    return null;
                XmlElement root = xDoc.DocumentElement;
                root = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']");
                List<string> strList = new List<string>();
                if (root != null)
                {
                    string strCont;
                    XmlNodeList rootNodeList = root.GetElementsByTagName("Email");
                    if (rootNodeList.Count > 0)
                    {
                        for (int i = 0; i < rootNodeList.Count; i++)
                        {
                            strCont = rootNodeList.Item(i).InnerText;
                            strList.Add(strCont);
                        }
                        return strList;
                    }
                    else
                    {
                        return null;
                    }
                }

                return null;
            }
            catch (Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return null;
            }
        }

        /// <summary>
        /// Delete the Specified Email Address
        /// </summary>
        /// <param name="strEmailAddress"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public bool DeleteEmailAddress(string strEmailAddress, int UserId)
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersEmailFile);
                XmlElement root = xDoc.DocumentElement;
                string strCont;
                bool flag = false;
                XmlElement element = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']");
                if (element != null)
                {
                    XmlNodeList nodeList = element.GetElementsByTagName("Email");
                    if (nodeList.Count > 0)
                    {
                        for (int i = 0; i < nodeList.Count; i++)
                        {
                            XmlElement e = (XmlElement)nodeList.Item(i);
                            strCont = e.InnerText;
                            // CompareTo is culture-sensitive and case-sensitive, so "A@x" does not
                            // match "a@x". Only the first match is removed, and the file is saved
                            // right away.
                            if (strEmailAddress.CompareTo(strCont) == 0)
                            {
                                element.RemoveChild(e);
                                xDoc.Save(CommonDataFunctions.UsersEmailFile);
                                flag = true;
                                break;
                            }
                        }
                        return flag;

                    }
                    return false;
                }

                return false;
            }
            catch (Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        /// <summary>
        /// Save Email Address
        /// </summary>
        /// <param name="strEmail"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public bool SaveEmailaddress(string strEmail, int UserId)
        {
            try
            {
                XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersEmailFile);
                if (xDoc != null && strEmail != string.Empty && UserId != 0)
                {
                    bool blnFlag = true;
                    XmlElement userElement;
                    XmlElement root = xDoc.DocumentElement;
                    userElement = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']");
                    if (userElement != null)
                    {
                        XmlElementEx UserHelper = new XmlElementEx(userElement);
                        string strCont;
                        XmlNodeList liEmail = userElement.GetElementsByTagName("Email");
                        for (int i = 0; i < liEmail.Count; i++)
                        {
                            XmlElement e = (XmlElement)liEmail.Item(i);
                            strCont = e.InnerText;
                            // Duplicate check uses the same culture-sensitive, case-sensitive
                            // comparison as DeleteEmailAddress, so addresses differing only in
                            // case are both kept.
                            if (strEmail.CompareTo(strCont) == 0)
                            {
                                blnFlag = false;
                                break;
                            }
                        }

                        if (blnFlag)
                        {
                            XmlNode detail = xDoc.CreateElement("Email");
                            // The address goes in as InnerXml, so characters like '&' must already
                            // be valid markup or the save fails.
                            detail.InnerXml = strEmail;
                            userElement.AppendChild(detail);
                        }
                    }
                    else
                    {
                        // First address for this member. The User element is created holding just
                        // this Email, and blnFlag stays true.
                        root = xDoc.DocumentElement;
                        userElement = xDoc.CreateElement("User");
                        XmlAttribute attrFar = xDoc.CreateAttribute("Id");
                        attrFar.Value = UserId.ToString();
                        userElement.SetAttributeNode(attrFar);
                        userElement.InnerXml = "<Email>" + strEmail + "</Email>";
                        root.AppendChild(userElement);
                    }
                    xDoc.Save(CommonDataFunctions.UsersEmailFile);
                    return blnFlag;
                }

                return false;
            }
            catch (Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }

        #endregion

        /// <summary>
        /// SaveUserEmailSettings of Family Member/User
        /// </summary>
        /// <param name="boolUseCalendarSettings">Use Calendar Settings or Notes Email Settings</param>
        /// <param name="strUserName">UserName/ Email to be used for Connection</param>
        /// <param name="strPassword">Password to be used for Connection</param>
        /// <param name="strProvider">SMTP Address to be used</param>
        /// <param name="strPort">Port to be used for conncetion</param>
        /// <param name="boolIsSSLEnable">SSL Enable or not</param>
        /// <returns></returns>
        public bool SaveUserEmailSettings(bool boolUseCalendarSettings, string strUserName, string strPassword, string strProvider, string strPort, bool boolIsSSLEnable)
        {
            try
            {
                int UserId = CommonDataFunctions.familyID;
                if (UserId != 0)
                {
                    XmlDocument xDoc = common.LoadXMLFile(CommonDataFunctions.UsersFile);
                    if (xDoc != null)
                    {
                        XmlElement root = xDoc.DocumentElement;
                        root = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']");
                        if (root != null)
                        {
                            XmlElementEx UserHelper = new XmlElementEx(root);

                            if (common.CheckTagExists("EmailSettings", UserHelper))
                            {
                                XmlNodeList EmailSettings = root.GetElementsByTagName("EmailSettings");

                                if (EmailSettings != null)
                                {
                                    // Uses the first EmailSettings element, as GetUserDetails
                                    // does.
                                    XmlNodeList EmailSettingsNode = EmailSettings[0].ChildNodes;
                                    bool blnFlag = false;

                                    for (int cnt = 0; cnt < EmailSettingsNode.Count; cnt++)
                                    {
                                        XmlElement xparent = (XmlElement)EmailSettingsNode.Item(cnt);
                                        if (xparent.Name == @"EmailSettingsForNotes")
                                        {
                                            blnFlag = true;
                                            xparent.SetAttribute("isSSLEnable", boolIsSSLEnable.ToString());
                                            xparent.SetAttribute("isSameAsCalendar", boolUseCalendarSettings.ToString());
                                            // When the calendar settings are reused, only the two
                                            // flags change. The stored provider, user name,
                                            // password and port are kept for a later switch back.
                                            if (!boolUseCalendarSettings)
                                            {
                                                if (!string.IsNullOrEmpty(strPassword))
                                                    strPassword = CommonDataFunctions.ProtectData(strPassword);

                                                XmlElementEx EmailHelper = new XmlElementEx(xparent);
                                                // An existing notes section must already hold
                                                // Provider, UserName, Password and Port children. A
                                                // missing one makes the call return false before
                                                // anything is saved.
                                                EmailHelper.GetFirstElementByTagName("Provider").InnerXml = strProvider;
                                                EmailHelper.GetFirstElementByTagName("UserName").InnerXml = strUserName;
                                                EmailHelper.GetFirstElementByTagName("Password").InnerXml = strPassword;
                                                EmailHelper.GetFirstElementByTagName("Port").InnerXml = strPort;
                                            }

                                            break;
                                        }
                                    }

                                    if (!blnFlag)
                                    {
                                        // No notes section yet. A new one is built inside the
                                        // existing EmailSettings and always gets the connection
                                        // fields, even when isSameAsCalendar is true.
                                        XmlElement EmailSetting = (XmlElement)root.SelectSingleNode(@"/DataRoot/User[@Id='" + UserId + @"']/EmailSettings");

                                        XmlElement eparent = xDoc.CreateElement("EmailSettingsForNotes");
                                        XmlAttribute attrSameAsCalendar = xDoc.CreateAttribute("isSameAsCalendar");
                                        attrSameAsCalendar.Value = boolUseCalendarSettings.ToString();
                                        eparent.SetAttributeNode(attrSameAsCalendar);
                                        XmlAttribute attrSSLEnable = xDoc.CreateAttribute("isSSLEnable");
                                        attrSSLEnable.Value = boolIsSSLEnable.ToString();
                                        eparent.SetAttributeNode(attrSSLEnable);
                                        if (!string.IsNullOrEmpty(strPassword))
                                            strPassword = CommonDataFunctions.ProtectData(strPassword);
                                      
                                        eparent.InnerXml = "<Provider>" + strProvider + "</Provider><UserName>" + strUserName + "</UserName><Password>" + strPassword 
                                            + "</Password><Port>" + strPort + "</Port>";
                                        EmailSetting.AppendChild(eparent);
                                        // Appending a node that is already a child of root moves
                                        // it to the end of root rather than copying it.
                                        root.AppendChild(EmailSetting);
                                    }
                                }
                            }
                            else
                            {
                                // No EmailSettings yet. The whole section is created with a notes
                                // entry. isEmailSettingEnable is not written, so it reads back as
                                // enabled by default.
                                XmlElement EmailSetting = xDoc.CreateElement("EmailSettings");
                                XmlElement eparent = xDoc.CreateElement("EmailSettingsForNotes");
                                XmlAttribute attrSameAsCalendar = xDoc.CreateAttribute("isSameAsCalendar");
                                attrSameAsCalendar.Value = boolUseCalendarSettings.ToString();
                                eparent.SetAttributeNode(attrSameAsCalendar);
                                XmlAttribute attrSSLEnable = xDoc.CreateAttribute("isSSLEnable");
                                attrSSLEnable.Value = boolIsSSLEnable.ToString();
                                eparent.SetAttributeNode(attrSSLEnable);
                                if (!string.IsNullOrEmpty(strPassword))
                                    strPassword = CommonDataFunctions.ProtectData(strPassword);

                                eparent.InnerXml = "<Provider>" + strProvider + "</Provider><UserName>" + strUserName + "</UserName><Password>" + strPassword  
                                    + "</Password><Port>" + strPort + "</Port>";
                                EmailSetting.AppendChild(eparent);
                                root.AppendChild(EmailSetting);
                            }

                            xDoc.Save(CommonDataFunctions.UsersFile);
                            return true;
                        }

                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                ExceptionLogger.AppendToLog(exp);
                return false;
            }
        }
    }
}
