/*
 * Watches the theme data folder and, whenever a file in it or its subfolders is created or
 * changed, reloads Theme.xml and raises ThemeChanged with its BackgroundPicture text. The
 * constructor starts the watcher, and both watcher events call ApplyTheme, which can also be
 * called directly.
 */
using System;
using BelreRio.DAL.Common;
using System.Xml;
using LorvoVan.Common;
using System.IO;

namespace BelreRio.Classes
{
    /// <summary>
    /// Theme Data.
    /// </summary>
    public class ThemeData
    {
        #region variables

        /// <summary>
        /// Shared singleton that loads the XML file and checks for tags.
        /// </summary>
        CommonDataFunctions common = CommonDataFunctions.Instance;
        public delegate void ThemeChangeHandler(string strThemeDataPath);

        public event ThemeChangeHandler ThemeChanged;

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ThemeData()
        {
            // The watcher starts here, before any handler can subscribe, so ApplyTheme checks
            // ThemeChanged for null.
            AddThemeWatcher();
        }

        public void AddThemeWatcher()
        {           
            try
            {
                // The watcher is created only when the XML folder exists; errors such as a missing
                // theme folder are logged, and then no watcher is attached.
                if (Directory.Exists(CommonDataFunctions.strXMLPath))
                {
                    FileSystemWatcher filmEx = new FileSystemWatcher();
                    filmEx = new FileSystemWatcher(CommonDataFunctions.strThemeDataPath.ToLower());
                    filmEx.IncludeSubdirectories = true;
                    filmEx.EnableRaisingEvents = true;
                    filmEx.Changed += new FileSystemEventHandler(chkXmlThemesFiles_Changed);
                    filmEx.Created += new FileSystemEventHandler(chkXmlThemesFiles_Created);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Any created file under the folder triggers a reload, not only Theme.xml; watcher
        /// callbacks run on thread-pool threads, so ThemeChanged subscribers do too.
        /// </summary>
        private void chkXmlThemesFiles_Created(object sender, FileSystemEventArgs e)
        {
            ApplyTheme();
        }

        private void chkXmlThemesFiles_Changed(object sender, FileSystemEventArgs e)
        {
            ApplyTheme();
        }

        public void ApplyTheme()
        {
            try
            {
                string strThemePic;
                XmlDocument xmlDoc = common.LoadXMLFile(CommonDataFunctions.strThemeDataPath + @"\Theme.xml");
                if (xmlDoc != null)
                {
                    XmlElement xmlTheme = xmlDoc.DocumentElement;
                    XmlElementEx xmlTheme1 = new XmlElementEx(xmlTheme);

                    // If the tag is missing, no event is raised and subscribers keep their current
                    // theme.
                    if (common.CheckTagExists("BackgroundPicture", xmlTheme1))
                    {
                        strThemePic = xmlTheme1.GetFirstElementByTagName("BackgroundPicture").InnerText;
                        // Untrimmed text is passed on; a whitespace-only value such as "  " falls
                        // to the branch below and raises string.Empty.
                        if (strThemePic.Trim() != string.Empty)
                        {
                            if (ThemeChanged != null)
                            {
                                ThemeChanged(strThemePic);
                            }
                        }
                        if (strThemePic.Trim() == string.Empty)
                        {
                            if (ThemeChanged != null)
                            {
                                ThemeChanged(string.Empty);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including any thrown by subscribers, are logged and swallowed.
                ExceptionLogger.AppendToLog(ex);
            }
        }
        #endregion

    }
}
