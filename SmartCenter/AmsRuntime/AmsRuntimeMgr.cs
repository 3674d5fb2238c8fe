namespace hp.SmartCenter.AmsRuntime
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using hp.SmartCenter.AmsConfig;

    /// <summary>
    /// The app store at run time: the stored settings and a tile for each one not deleted.
    /// </summary>
    public class AmsRuntimeMgr
    {
        /// <summary>
        /// Type of the browser app that opens website tiles.
        /// </summary>
        public const string BrowserTypeId = "f1a457c4-42cc-434c-bb9e-4aaeb4521956";

        public AmsRuntimeMgr()
        {
            StoreManager = new AppStoreManager();
            HostedAppColl = new ObservableCollection<HostedApplicationInfo>(
                StoreManager.AppStoreSettings.Settings.Where(ams => !ams.UserDeleted).Select(ams => new HostedApplicationInfo(ams)));
        }

        public AppStoreManager StoreManager { get; private set; }

        public ObservableCollection<HostedApplicationInfo> HostedAppColl { get; private set; }

        public HostedApplicationInfo FindHostedApplicationInfo(AppManagementSetting ams)
        {
            return HostedAppColl.FirstOrDefault(hostedApp => hostedApp.Ams == ams);
        }

        public HostedApplicationInfo AddHostedApplication(AppManagementSetting ams)
        {
            var hostedApp = new HostedApplicationInfo(ams);
            HostedAppColl.Add(hostedApp);
            return hostedApp;
        }

        /// <summary>
        /// Adds a website tile that the browser app opens with "chromeless &lt;url&gt;".
        /// </summary>
        public HostedApplicationInfo AddWebSite(string name, string url)
        {
            AppManagementSetting browser = StoreManager.FindAmsInSettingsBySearchKey(BrowserTypeId, SearchKey.Type);
            var ams = new AppManagementSetting
            {
                TypeId = Guid.NewGuid().ToString(),
                DisplayName = name,
                AppPath = browser.AppPath,
                AppParameters = "chromeless " + url,
                AmsType = AppType.WebSite,
                UserEditable = true,
                ChromeColor = browser.ChromeColor,
                CustomChromeColor = browser.CustomChromeColor
            };
            StoreManager.AppStoreSettings.AddSetting(ams);
            return AddHostedApplication(ams);
        }
    }
}
