using System;
using System.Collections.Generic;
using BelreRio.DAL.Common;
using BelreRio.DAL.User;
using BelreRio.Objects;
using LorvoVan.Common;

namespace BelreRio.Classes
{
    /// <summary>
    /// Facade over UserInteraction for the current user. The static fields hold the pen, font,
    /// background and webcam in use; they start from the user's saved settings.
    /// </summary>
    public class UserClass
    {
        public static string _PenColor = "#FF000000";
        public static double _PenSize = 10;
        public static string _FontFamily = "Arial";
        public static string _NoteBackground = CommonDataFunctions.DefaultStationary;
        public static string _DefaultWebcam = string.Empty;

        UserInteraction objUserInteraction = UserInteraction.Instance;

        /// <summary>
        /// Loads the saved settings of the user into the static fields, once
        /// </summary>
        static UserClass()
        {
            try
            {
                UserObject user = UserInteraction.Instance.GetUserDetails(CommonDataFunctions.familyID);
                if (user != null)
                {
                    if (!string.IsNullOrEmpty(user.PenBrushColor)) _PenColor = user.PenBrushColor;
                    if (user.PenSize > 0) _PenSize = user.PenSize;
                    if (!string.IsNullOrEmpty(user.FontFamily)) _FontFamily = user.FontFamily;
                    if (!string.IsNullOrEmpty(user.NoteBackground)) _NoteBackground = user.NoteBackground;
                    if (!string.IsNullOrEmpty(user.DefaultWebCam)) _DefaultWebcam = user.DefaultWebCam;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        public UserObject GetUserDetails(int UserId)
        {
            return objUserInteraction.GetUserDetails(UserId);
        }

        /// <summary>
        /// E-mail addresses kept for the user, or null when there are none
        /// </summary>
        public List<string> GetUserEmailAddresses()
        {
            return objUserInteraction.GetEmailAddresses(CommonDataFunctions.familyID);
        }

        /// <summary>
        /// Keeps an address for the user; false if it was already kept or could not be saved
        /// </summary>
        public bool SaveEmailAddress(string EmailAddress)
        {
            return objUserInteraction.SaveEmailaddress(EmailAddress, CommonDataFunctions.familyID);
        }

        public bool SaveUserEmailSettings(bool UseCalendarSettings, string UserName, string Password, string Provider, string Port, bool IsSSLEnable)
        {
            return objUserInteraction.SaveUserEmailSettings(UseCalendarSettings, UserName, Password, Provider, Port, IsSSLEnable);
        }

        public bool SaveUserNoteColorSettings(int UserId, string PenColor, string PenSize, string NoteBackground, string Font)
        {
            return objUserInteraction.SaveUserNoteColorSettings(UserId, PenColor, PenSize, NoteBackground, Font);
        }

        public void SaveUserWebcamSettings(int UserId, string SelectedWebCam)
        {
            objUserInteraction.SaveUserWebcamSettings(UserId, SelectedWebCam);
        }

        public bool SetEnableFieldForNotes(bool IsEnabled)
        {
            return objUserInteraction.SetEnableFieldForNotes(IsEnabled);
        }
    }
}
