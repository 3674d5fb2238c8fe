namespace hp.SmartCenter.AmsConfig
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Keeps the app store: the user's copy in the application data folder, or on a first run the
    /// AppStore.xml shipped beside the program.
    /// </summary>
    public class AppStoreManager
    {
        private readonly string _userFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SmartCenter", "AppStore.xml");

        public AppStoreManager()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            AppStoreSettings = AppStoreSettings.Load(File.Exists(_userFile) ? _userFile : Path.Combine(baseDirectory, "AppStore.xml"), baseDirectory);
        }

        public AppStoreSettings AppStoreSettings { get; private set; }

        public AppManagementSetting FindAmsInSettingsBySearchKey(string value, SearchKey key)
        {
            // SearchKey.Type is the only key: it compares the setting's TypeId.
            return AppStoreSettings.Settings.FirstOrDefault(ams => string.Equals(ams.TypeId, value, StringComparison.OrdinalIgnoreCase));
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_userFile));
            AppStoreSettings.Save(_userFile);
        }
    }
}
