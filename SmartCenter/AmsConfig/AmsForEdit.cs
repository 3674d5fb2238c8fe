/*
 * Holds an editable copy of an AppManagementSetting's fields for data binding. CopyFromAms loads
 * the values, and every property setter goes through Set, which stores the value and raises
 * PropertyChanged with that property's name.
 */
namespace hp.SmartCenter.AmsConfig
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Media;

    /// <summary>
    /// Editable copy of a tile's setting, bound by the tile detail and edit views.
    /// </summary>
    public class AmsForEdit : INotifyPropertyChanged
    {
        private string _appPath;
        private string _displayName;
        private string _appParameters;
        private string _iconPath;
        private AppType _amsType;
        private Color _chromeColor;
        private Color _customChromeColor;
        private bool _customColorSelected;
        private ImageSource _icon;

        public event PropertyChangedEventHandler PropertyChanged;

        public string AppPath { get { return _appPath; } set { Set(ref _appPath, value); } }
        public string DisplayName { get { return _displayName; } set { Set(ref _displayName, value); } }
        public string AppParameters { get { return _appParameters; } set { Set(ref _appParameters, value); } }
        public string IconPath { get { return _iconPath; } set { Set(ref _iconPath, value); } }
        public AppType AmsType { get { return _amsType; } set { Set(ref _amsType, value); } }
        public Color ChromeColor { get { return _chromeColor; } set { Set(ref _chromeColor, value); } }
        public Color CustomChromeColor { get { return _customChromeColor; } set { Set(ref _customChromeColor, value); } }
        public bool CustomColorSelected { get { return _customColorSelected; } set { Set(ref _customColorSelected, value); } }
        public ImageSource Icon { get { return _icon; } set { Set(ref _icon, value); } }

        /// <summary>
        /// Each assignment goes through a property setter, so bound views get one change notice per
        /// copied property. CustomColorSelected and Icon are left as they were, and a null
        /// AppParameters is stored as an empty string.
        /// </summary>
        public void CopyFromAms(AppManagementSetting ams)
        {
            AppPath = ams.AppPath;
            DisplayName = ams.DisplayName;
            AppParameters = ams.AppParameters ?? string.Empty;
            IconPath = ams.IconPath;
            AmsType = ams.AmsType;
            ChromeColor = ams.ChromeColor;
            CustomChromeColor = ams.CustomChromeColor;
        }

        /// <summary>
        /// Raises PropertyChanged on every call, even when the new value equals the old one. The
        /// compiler fills name with the calling property's name, for example "DisplayName" from
        /// that setter.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            // The handler is read into a local once, so a subscriber removed on another thread
            // between the null check and the call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
