namespace hp.SmartCenter.AmsConfig
{
    /// <summary>
    /// Kind of program a tile starts: a program of its own, or a website opened by the browser app.
    /// </summary>
    public enum AppType
    {
        Application,
        WebSite
    }

    /// <summary>
    /// Field of a setting that AppStoreManager.FindAmsInSettingsBySearchKey compares.
    /// </summary>
    public enum SearchKey
    {
        Type
    }
}
