/*
 * Holds the tiles in insertion order, which Save writes back and lookups search from first to
 * last. Load fills in defaults for absent attributes, and Save writes every attribute of every
 * tile with nulls turned into empty strings. A saved file therefore reads back to the same values,
 * except that nulls come back as empty strings. A saved AppPath is already rooted, so Path.Combine
 * keeps it whole on the next load.
 */
namespace hp.SmartCenter.AmsConfig
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Media;
    using System.Xml.Linq;

    /// <summary>
    /// The tiles of the app store, read from and written to an XML data file:
    /// &lt;AppStore&gt;&lt;Setting TypeId=".." DisplayName=".." AppPath=".." ... /&gt;&lt;/AppStore&gt;.
    /// </summary>
    public class AppStoreSettings
    {
        private readonly List<AppManagementSetting> _settings = new List<AppManagementSetting>();

        /// <summary>
        /// Exposes the list itself, not a copy, so adding or removing a setting while a caller is
        /// still enumerating it throws.
        /// </summary>
        public IEnumerable<AppManagementSetting> Settings
        {
            get { return _settings; }
        }

        public void AddSetting(AppManagementSetting ams)
        {
            _settings.Add(ams);
        }

        /// <summary>
        /// AppManagementSetting does not override Equals, so only the same object is removed, and
        /// only its first occurrence. A setting not in the list is ignored.
        /// </summary>
        public void RemoveSetting(AppManagementSetting ams)
        {
            _settings.Remove(ams);
        }

        /// <summary>
        /// Reads the data file. Environment variables in AppPath are expanded and a relative AppPath
        /// is taken from baseDirectory.
        /// </summary>
        public static AppStoreSettings Load(string path, string baseDirectory)
        {
            var store = new AppStoreSettings();
            foreach (XElement element in XDocument.Load(path).Root.Elements("Setting"))
            {
                // An absent AmsType defaults to Application. An unknown name, or an unreadable
                // UserEditable, UserDeleted or colour value, throws, and no store is returned. For
                // AppPath, "Apps\Tool.exe" becomes baseDirectory\Apps\Tool.exe, a value that
                // expands to a rooted path is kept whole, and an absent AppPath leaves
                // baseDirectory itself.
                store.AddSetting(new AppManagementSetting
                {
                    TypeId = (string)element.Attribute("TypeId"),
                    DisplayName = (string)element.Attribute("DisplayName"),
                    AppPath = Path.Combine(baseDirectory, Environment.ExpandEnvironmentVariables((string)element.Attribute("AppPath") ?? string.Empty)),
                    AppParameters = (string)element.Attribute("AppParameters") ?? string.Empty,
                    IconPath = (string)element.Attribute("IconPath"),
                    AmsType = (AppType)Enum.Parse(typeof(AppType), (string)element.Attribute("AmsType") ?? "Application"),
                    UserEditable = (bool?)element.Attribute("UserEditable") ?? false,
                    ChromeColor = ReadColor(element, "ChromeColor"),
                    CustomChromeColor = ReadColor(element, "CustomChromeColor"),
                    UserDeleted = (bool?)element.Attribute("UserDeleted") ?? false
                });
            }
            return store;
        }

        public void Save(string path)
        {
            // AmsType is written by name, the booleans as true or false, and each Color in its
            // #AARRGGBB form, all of which Load parses back.
            new XDocument(new XElement("AppStore", _settings.Select(ams => new XElement("Setting",
                new XAttribute("TypeId", ams.TypeId ?? string.Empty),
                new XAttribute("DisplayName", ams.DisplayName ?? string.Empty),
                new XAttribute("AppPath", ams.AppPath ?? string.Empty),
                new XAttribute("AppParameters", ams.AppParameters ?? string.Empty),
                new XAttribute("IconPath", ams.IconPath ?? string.Empty),
                new XAttribute("AmsType", ams.AmsType),
                new XAttribute("UserEditable", ams.UserEditable),
                new XAttribute("ChromeColor", ams.ChromeColor),
                new XAttribute("CustomChromeColor", ams.CustomChromeColor),
                new XAttribute("UserDeleted", ams.UserDeleted))))).Save(path);
        }

        /// <summary>
        /// A missing colour is transparent black, which the shell reads as "not set".
        /// </summary>
        private static Color ReadColor(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            return string.IsNullOrEmpty(value) ? Color.FromArgb(0, 0, 0, 0) : (Color)ColorConverter.ConvertFromString(value);
        }
    }
}
