namespace hp.SmartCenter.AmsConfig
{
    using System.Windows.Media;

    /// <summary>
    /// One tile of the app store: the program it starts and how the shell shows it.
    /// </summary>
    public class AppManagementSetting
    {
        /// <summary>
        /// Identifies the kind of program (searched with SearchKey.Type).
        /// </summary>
        public string TypeId { get; set; }
        public string DisplayName { get; set; }
        public string AppPath { get; set; }
        /// <summary>
        /// Command-line arguments; hosted programs get "chromeless", websites "chromeless &lt;url&gt;".
        /// </summary>
        public string AppParameters { get; set; }
        /// <summary>
        /// Image shown for the tile; when empty the program's own icon is used.
        /// </summary>
        public string IconPath { get; set; }
        public AppType AmsType { get; set; }
        public bool UserEditable { get; set; }
        public Color ChromeColor { get; set; }
        public Color CustomChromeColor { get; set; }
        /// <summary>
        /// A deleted tile stays in the store with this flag, so it can be restored.
        /// </summary>
        public bool UserDeleted { get; set; }
    }
}
