/*
 * Holds the settings of one provider as plain fields behind get/set properties. There is no
 * validation and no change notification, so each value is exactly what the last setter stored.
 */
namespace BelreRio.Objects
{
    /// <summary>
    /// One mail/calendar provider from ProviderSettings.xml.
    /// </summary>
    public class ProviderSettingsObject
    {
        /// <summary>
        /// Starts at 0, and the strings below start as null until a setter runs. Nothing here keeps
        /// ids unique or names non-empty.
        /// </summary>
        private int _providerId;
        private string _providerName;
        private string _providerSMTPSetting;
        /// <summary>
        /// Every flag from here down starts false. A new object is therefore not enabled, not the
        /// default, and not used for mail, the calendar or sync until these are set.
        /// </summary>
        private bool _useForEmailSetting;
        private bool _useForIntCal;
        private bool _requireAuthenication;
        private bool _isDefault;
        private bool _isEnabled;
        private bool _isSynchUse;

        public int ProviderId
        {
            get { return _providerId; }
            set { _providerId = value; }
        }
        public string ProviderName
        {
            get { return _providerName; }
            set { _providerName = value; }
        }
        /// <summary>
        /// SMTP host of the provider
        /// </summary>
        public string ProviderSMTPSetting
        {
            get { return _providerSMTPSetting; }
            set { _providerSMTPSetting = value; }
        }
        public bool UseForEmailSetting
        {
            get { return _useForEmailSetting; }
            set { _useForEmailSetting = value; }
        }
        public bool UseForIntCal
        {
            get { return _useForIntCal; }
            set { _useForIntCal = value; }
        }
        public bool RequireAuthenication
        {
            get { return _requireAuthenication; }
            set { _requireAuthenication = value; }
        }
        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
        public bool IsSynchUse
        {
            get { return _isSynchUse; }
            set { _isSynchUse = value; }
        }
    }
}
