/*
 * Merges localized string dictionaries into the application's resources for the current culture,
 * and answers questions about that culture. LoadStringDictionaries runs in two stages. First it
 * merges a bundled XAML dictionary, trying the full culture name, then the two-letter language,
 * then EN. Then it merges a dictionary read from a res folder at the site of origin, trying the
 * full name and then the language. Both stages get their names from GetLangCountryInfo, which
 * IsDoubleByte and the three-argument overload also use, while GetSystemString reads a
 * string-table entry from a native module through Win32 calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Resources;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Resources;

using System.Windows.Controls;

namespace hp.SmartCenter.Lib
{
    public class StringResourceLoader
    {
        /// <summary>
        /// Used as the last bundled dictionary name, and returned when reading the culture throws.
        /// </summary>
        static readonly string DEFAULT_LANGUAGE = "EN";
        static readonly string DEFAULT_LANGUAGE_COUNTRY = "EN-US";

        static readonly string ZH = "ZH";
        static readonly string ZH_HK = "ZH-HK";
        static readonly string ZH_TW = "ZH-TW";
        static readonly string ZH_CN = "ZH-CN";

        static readonly string KO = "KO";
        static readonly string KO_KR = "KO-KR";

        static readonly string JA = "JA";
        static readonly string JA_JP = "JA-JP";

        /// <summary>
        /// Load up a xaml dictionary parameterized with a string representing "lang"
        /// </summary>
        /// <param name="loadGarbledFile">if true, the language is set to garbled</param>
        public static void LoadStringDictionaries(bool loadGarbledFile, bool useUICulture)
        {
            Application current = Application.Current;
            string lang = DEFAULT_LANGUAGE;
            string langCountry = DEFAULT_LANGUAGE_COUNTRY;
            // Overwrites both defaults. For a culture such as ko-KR, lang becomes "ko" and
            // langCountry "ko-KR", so the bundled order is ko-KR.xaml, ko.xaml, EN.xaml.
            langCountry = GetLangCountryInfo(out lang, useUICulture);

            // hardcode for the garbled
            if (loadGarbledFile)
            {
                // Only the full-name attempts use this literal; the language-only retries in both
                // stages still use the culture's two-letter code.
                langCountry = "garbled";
            }            

            // First, load the bundled xaml for the current culture
            try
            {
                ResourceDictionary rdSec = new ResourceDictionary();
                StringBuilder uriRef = new StringBuilder();
                uriRef.AppendFormat("\\resources\\strings\\{0}.xaml", langCountry);
                // Assigning Source loads the file at once, so a missing dictionary throws here and
                // control drops to the next catch before anything is merged.
                rdSec.Source = new Uri(uriRef.ToString(), UriKind.RelativeOrAbsolute);
                current.Resources.MergedDictionaries.Add(rdSec);
            }
            catch
            {
                try
                {
                    ResourceDictionary rdSec = new ResourceDictionary();
                    StringBuilder uriRef = new StringBuilder();
                    uriRef.AppendFormat("\\resources\\strings\\{0}.xaml", lang);
                    rdSec.Source = new Uri(uriRef.ToString(), UriKind.RelativeOrAbsolute);
                    current.Resources.MergedDictionaries.Add(rdSec);
                }
                catch
                {
                    try
                    {
                        ResourceDictionary rdSec = new ResourceDictionary();
                        StringBuilder uriRef = new StringBuilder();
                        uriRef.AppendFormat("\\resources\\strings\\{0}.xaml", DEFAULT_LANGUAGE);
                        rdSec.Source = new Uri(uriRef.ToString(), UriKind.RelativeOrAbsolute);
                        current.Resources.MergedDictionaries.Add(rdSec);
                    }
                    catch
                    {
                    }
                }
            }


            // Second, load xaml from shared location.  This will replace the values
            // loaded in the previous step
            try
            {
                // Merged dictionaries added later win key lookups over earlier ones, so this stage
                // has to run after the bundled one for its values to take effect.
                StringBuilder strPath = new StringBuilder();
                // siteoforigin resolves against the location the application was launched from, so
                // these files sit beside the application rather than inside its assembly.
                strPath.AppendFormat("pack://siteoforigin:,,,/res/{0}.xaml", langCountry);


                bool bLoadOk = false;
                StreamResourceInfo info = null;
                XamlReader reader = new XamlReader();

                try
                {
                    Uri uri = new Uri(strPath.ToString(), UriKind.RelativeOrAbsolute);
                    // If the full-name file can't be read, the catch retries with the language
                    // only (res/ko.xaml for ko-KR); unlike the bundled stage there is no EN
                    // attempt here.
                    info = Application.GetRemoteStream(uri);
                    bLoadOk = true;
                }
                catch
                {
                    bLoadOk = false;

                    // retry only language
                    strPath = new StringBuilder();
                    strPath.AppendFormat("pack://siteoforigin:,,,/res/{0}.xaml", lang);

                    try
                    {
                        Uri uri = new Uri(strPath.ToString(), UriKind.RelativeOrAbsolute);
                        info = Application.GetRemoteStream(uri);
                        bLoadOk = true;
                    }
                    catch
                    {
                        bLoadOk = false;
                    }
                }

                if (bLoadOk)
                {
                    try
                    {
                        // A null stream counts as nothing to load, and the bundled dictionary
                        // stays as the only source.
                        if (null != info)
                        {
                            // The file's root element must be a ResourceDictionary; a root of
                            // another type makes this cast throw, the catch below swallows it, and
                            // nothing is merged.
                            ResourceDictionary rdSec = (ResourceDictionary)reader.LoadAsync(info.Stream);
                            current.Resources.MergedDictionaries.Add(rdSec);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {
            }
        } // LoadStringDictionaries        

        #region GetLangCountryInfo
        /// <summary>
        /// Returns the current culture language and country arranged like en-US.
        /// </summary>
        /// <param name="lang"></param>
        /// <param name="country"></param>
        /// <returns></returns>
        public static string GetLangCountryInfo(out string lang, out string country, bool useUICulture)
        {
            // Country is whatever follows the hyphen when the name splits into exactly two parts:
            // "en-US" gives "US", while "en", "zh-Hant-TW" or the invariant culture's empty name
            // leave it empty.
            string strLangCountry = GetLangCountryInfo(out lang, useUICulture);
            country = string.Empty;

            if (false == string.IsNullOrEmpty(strLangCountry))
            {
                string[] strCulture = strLangCountry.Split('-');
                if (2 == strCulture.Length)
                {
                    country = strCulture[1];
                }
            }

            return strLangCountry;
        } // GetLangCountryInfo

        /// <summary>
        /// Returns the current culture language and country arranged like en-US
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static string GetLangCountryInfo(out string lang, bool useUICulture)
        {
            try
            {
                CultureInfo Culture;
                // useUICulture selects the display-language culture instead of the formatting
                // culture; the two can differ on the same machine, so callers get different file
                // names depending on this flag.
                if (useUICulture)
                {
                    Culture = CultureInfo.CurrentUICulture;
                }
                else
                {
                    Culture = CultureInfo.CurrentCulture;
                }

                // For the invariant culture this gives "iv" and an empty Name.
                lang = Culture.TwoLetterISOLanguageName;
                return Culture.Name;
            }
            catch
            {
                // Any failure while reading the culture falls back to English, the same name the
                // bundled stage uses as its last attempt.
                lang = DEFAULT_LANGUAGE;
                return DEFAULT_LANGUAGE_COUNTRY;
            }
        } // GetLangCountryInfo
        #endregion

        #region IsDoubleByte
        public static bool IsDoubleByte(bool useUICulture)
        {
            string lang = string.Empty;
            string langCountry = string.Empty;

            // True when the two-letter language is KO, ZH or JA, or the full name is one of the
            // listed culture names, all compared case-insensitively; "ja-JP", for example, already
            // matches in the first test on "ja".
            langCountry = GetLangCountryInfo(out lang, useUICulture);
            if (0 == string.Compare(lang, KO, true, CultureInfo.InvariantCulture) ||
                0 == string.Compare(lang, ZH, true, CultureInfo.InvariantCulture) ||
                0 == string.Compare(lang, JA, true, CultureInfo.InvariantCulture))
            {
                return true;
            }

            if (0 == string.Compare(langCountry, KO_KR, true, CultureInfo.InvariantCulture) ||
                0 == string.Compare(langCountry, ZH_HK, true, CultureInfo.InvariantCulture) ||
                0 == string.Compare(langCountry, ZH_TW, true, CultureInfo.InvariantCulture) ||
                0 == string.Compare(langCountry, ZH_CN, true, CultureInfo.InvariantCulture) ||
                0 == string.Compare(langCountry, JA_JP, true, CultureInfo.InvariantCulture))
            {
                return true;
            }

            return false;
        } // IsDoubleByte
        #endregion

        #region GetSystemString

        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(String lpFileName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("user32.dll")]
        private static extern int LoadString(IntPtr hInstance, uint uID, StringBuilder lpBuffer, int nBufferMax);

        /// <summary>
        /// 시스템 리소스에서 스트링을 얻어온다.
        /// </summary>
        /// <param name="strLib">라이브러리명 e.g.) shell32.dll, user32.dll</param>
        /// <param name="nStringID">e.g.) SHELL32.DLL, IDS_SYSTEM_LOGOFF</param>
        /// <returns></returns>
        public static string GetSystemString(string strLib, uint nStringID)
        {
            // The builder starts empty, so any failure below returns an empty string rather than
            // null.
            StringBuilder strRet = new StringBuilder(255);

            try
            {
                // load the requested library
                IntPtr handle = LoadLibrary(strLib);

                // A zero handle means the module could not be loaded, and the buffer stays empty.
                // The module is freed right after the read, because by then the text has been
                // copied into the managed buffer.
                if (IntPtr.Zero != handle)
                {
                    LoadString(handle, nStringID, strRet, strRet.Capacity + 1);
                    FreeLibrary(handle);
                }
            }
            catch (Exception)
            {
                ; // do nothing
            }

            return strRet.ToString();
        }
        #endregion

    } // class StringResourceLoader
} // namespace hp.SmartCenter.Lib
