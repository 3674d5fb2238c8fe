using System;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Markup;

namespace MivoNo.UserControls.WPF.PrintUserControl.Classes
{
    /// <summary>
    /// loads the String Resources for localization
    /// </summary>
    /// <remarks>
    /// Private class scoped to the assembly
    /// </remarks>
    internal class StringResourceLoader
    {
        /// <summary>
        /// Loads the resources that are associated with local installed apps
        /// </summary>
        /// <param name="culture">Current language culture for the system</param>
        internal static void LoadStringDictionaries(CultureInfo culture)
        {
            Application app = Application.Current;
            string lang = "en";
            string country = "us";
            // Overwritten below before use.
            string langCountry = "en-usS";

            //local
            const string galleryxaml = @"/MivoNo.UserControls.WPF;component/UserControls/WPF/Print/Resources/Localization Strings/{0}.xaml";

            const string localxaml = @"res/{0}.xaml";

            // Returns the lowercased culture name, for example "en-us", and sets lang to "en" and
            // country to "us".
            langCountry = GetLanguageCountryInfo(out lang, out country, culture);

            //Load localization string from local dll first
            try
            {
                ResourceDictionary resDictMain = new ResourceDictionary();
                StringBuilder strDictURI = new StringBuilder();
                // Produces, for example, \UserControls\WPF\Print\Resources\Localization
                // Strings\en-us.xaml.
                strDictURI.AppendFormat(galleryxaml, langCountry);

                resDictMain.Source = new Uri(strDictURI.ToString(), UriKind.RelativeOrAbsolute);
                // If loading throws, nothing is added, so the next fallback is tried: full name,
                // then language, then "en".
                app.Resources.MergedDictionaries.Add(resDictMain);
            }
            catch
            {
                //en-us might not have been found on the local machine so we look for en
                try
                {
                    ResourceDictionary resDictMain = new ResourceDictionary();
                    StringBuilder strDictURI = new StringBuilder();
                    strDictURI.AppendFormat(galleryxaml, lang);

                    resDictMain.Source = new Uri(strDictURI.ToString(), UriKind.RelativeOrAbsolute);
                    app.Resources.MergedDictionaries.Add(resDictMain);
                }
                catch
                {
                    //the language has not been found on the local machine so we look for en
                    try
                    {
                        ResourceDictionary resDictMain = new ResourceDictionary();
                        StringBuilder strDictURI = new StringBuilder();
                        strDictURI.AppendFormat(galleryxaml, "en");

                        resDictMain.Source = new Uri(strDictURI.ToString(), UriKind.RelativeOrAbsolute);
                        app.Resources.MergedDictionaries.Add(resDictMain);
                    }
                    catch
                    {
                        //we found nothing so just move on
                    }
                }
            }


            //then load localized strings from the site of origin
            try
            {
                StringBuilder localResourceXaml = new StringBuilder();
                localResourceXaml.AppendFormat(localxaml, langCountry);

                bool loadstatus = false;
                StreamResourceInfo resourceInfoA = null;

                XamlReader _myXamlReader = new XamlReader();

                try
                {
                    Uri sri = new Uri(localResourceXaml.ToString(), UriKind.RelativeOrAbsolute);

                    // Reads from the application's site of origin; a failure falls back to the
                    // language-only file. There is no "en" step here.
                    resourceInfoA = Application.GetRemoteStream(sri);

                    loadstatus = true;
                }
                catch
                {
                    //en-us might not of been found on the local machine so we look for en
                    localResourceXaml = new StringBuilder();
                    localResourceXaml.AppendFormat(localxaml, lang);
                    try
                    {
                        Uri sri = new Uri(localResourceXaml.ToString(), UriKind.RelativeOrAbsolute);

                        resourceInfoA = Application.GetRemoteStream(sri);

                        loadstatus = true;
                    }
                    catch
                    {
                        loadstatus = false;
                        //do nothing here
                    }
                }

                if (loadstatus)
                {
                    try
                    {
                        if (resourceInfoA != null)
                        {
                            ResourceDictionary localResourceDict;
                            // The stream is parsed asynchronously, and the dictionary is merged as
                            // soon as the call returns.
                            localResourceDict = (ResourceDictionary)_myXamlReader.LoadAsync(resourceInfoA.Stream);
                            app.Resources.MergedDictionaries.Add(localResourceDict);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                //We are done here, no localized resources here, no biggie, move on
            }
        }

        private static string GetLanguageCountryInfo(out string lang, out string country, CultureInfo culture)
        {
            string lc = GetLanguageInfo(out lang, culture);
            // The fallback "EN-US" also ends up lowercase here; lang stays "EN".
            lc = lc.ToLowerInvariant();
            country = string.Empty;

            //now get country
            if (!string.IsNullOrEmpty(lc))
            {
                string[] langParts = lc.Split('-');
                // Only two-part names give a country. "zh-hans-cn" has three parts and leaves
                // country empty.
                if (langParts.Length == 2)
                {
                    country = langParts[1];
                }
            }
            return lc;
        }

        /// <summary>
        /// Gets the id string the represents the current language
        /// </summary>
        /// <param name="lang"></param>
        /// <param name="uiCulture"></param>
        /// <returns></returns>
        private static string GetLanguageInfo(out string lang, CultureInfo uiCulture)
        {
            try
            {
                // if the user hasn't specified a particular culture, get one from the system
                if (uiCulture == null)
                {
                    uiCulture = System.Globalization.CultureInfo.CurrentUICulture;
                }

                lang = uiCulture.TwoLetterISOLanguageName;

                // The invariant culture has an empty name, which makes every file path end in
                // ".xaml" with no name part.
                return uiCulture.Name;
            }
            catch
            {
                // Used only if reading the culture throws.
                lang = "EN";
                return "EN-US";
            }
        }
    }
}
