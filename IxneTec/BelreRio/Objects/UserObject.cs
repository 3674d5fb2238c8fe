using System.Windows.Media;

namespace BelreRio.Objects
{
    /// <summary>
    /// Profile of one user from Users.xml: pen and note defaults, the internet calendar and the
    /// calendar and notes mail accounts.
    /// </summary>
    public class UserObject
    {
        /// <summary>
        /// Numeric user id as text, e.g. "1001"
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string PenBrushColor { get; set; }
        public double PenSize { get; set; }
        public string FontFamily { get; set; }
        /// <summary>
        /// Stationery file name used as the note background
        /// </summary>
        public string NoteBackground { get; set; }
        public string Email { get; set; }
        public string DefaultWebCam { get; set; }
        public bool IsSelected { get; set; }
        public bool IsFamily { get; set; }
        public ImageSource Icon { get; set; }

        // Internet calendar
        public bool IsSameAsInternetCalendar { get; set; }
        public string InternetCalendar { get; set; }
        public string InternetCalUserName { get; set; }
        public string InternetCalPassword { get; set; }

        // Mail account of the calendar
        public string CalendarUserNameforMail { get; set; }
        public string CalendarUserPassword { get; set; }
        public string CalendarProvider { get; set; }
        public string CalendarPort { get; set; }
        public bool IsCalEmailSettingEnable { get; set; }
        public bool IsCalSSLEnable { get; set; }

        // Mail account of the notes
        public string UserNameForMail { get; set; }
        public string Password { get; set; }
        public string Provider { get; set; }
        public string Port { get; set; }
        public bool IsSameAsCalendarSetting { get; set; }
        public bool IsNotesEmailSettingEnable { get; set; }
        public bool IsSSLEnable { get; set; }
    }
}
