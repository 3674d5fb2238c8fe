using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Globalization;
using System.Windows.Resources;
using System.Windows.Markup;
using System.IO;

namespace MivoNo.UserControls.WPF.PrintUserControl.Classes
{
    internal class StringResourceLoader
    {
        #region Internal Methods

        /*********************************************************************************
         * DESCRIPTION: Loads the string dictionaries.  First will attempt to load the correct culture.
         *              Second will attempt to load the next closest language.
         *              Third will load the English string dictionary by default.
         * 
         * ARGUMENTS:   System.Globalization.CultureInfo culture - The culture information object used to determine
         *              what strings to display.  When null, the current UI culture is used.
         * 
         * RETURN:      N/A
         *********************************************************************************/
        internal static void LoadStringDictionaries( CultureInfo culture )
        {
            // The embedded dictionaries are tried in order: full culture name, then language only,
            // then "en". Only the first that loads is merged.
            System.Windows.Application currentWindowsApp = System.Windows.Application.Current;
            String twoLetterLangCode = "en";
            String twoLetterCountryCode = "us";
            String langCountryCode = "en-usS";
            // EMBEDDED strings for providing localization for the printer friendly.
            String xamlResourceDictionaryLocationEmbedded = @"\Resources\Print\Resources\Localization Strings\{0}.xaml";

            // REMOTE - These strings are used to provide localizations for the printer friendly.
            String xamlResourceDictionaryLocationRemote = "res/{0}.xaml";

            // Check if the requested language is supported
            langCountryCode = GetLanguageCountryInfo(out twoLetterLangCode, out twoLetterCountryCode, culture);

            // First try and load translated resources based on system culture (en-uk)
            try
            {
                ResourceDictionary stringLocalizationDictionary = new ResourceDictionary();
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat(xamlResourceDictionaryLocationEmbedded, langCountryCode);
                // Setting Source loads the dictionary at once and throws when the file is missing,
                // which drives the fallback chain.
                stringLocalizationDictionary.Source = new Uri(builder.ToString(), UriKind.RelativeOrAbsolute);

                // Add the string resource dictionary to the application resources
                currentWindowsApp.Resources.MergedDictionaries.Add(stringLocalizationDictionary);
            }
            catch
            {
                // if we cant find the local language, look for a culture neutral (en)
                try
                {
                    ResourceDictionary stringLocalizationDictionary = new ResourceDictionary();
                    StringBuilder builder = new StringBuilder();
                    builder.AppendFormat(xamlResourceDictionaryLocationEmbedded, twoLetterLangCode);
                    stringLocalizationDictionary.Source = new Uri(builder.ToString(), UriKind.RelativeOrAbsolute);

                    // Add the string resource dictionary to the application resources
                    currentWindowsApp.Resources.MergedDictionaries.Add(stringLocalizationDictionary);
                }
                catch
                {
                    // if we cant find the culture neutral language, look for English (en)
                    try
                    {
                        ResourceDictionary stringLocalizationDictionary = new ResourceDictionary();
                        StringBuilder builder = new StringBuilder();
                        builder.AppendFormat(xamlResourceDictionaryLocationEmbedded, "en");
                        stringLocalizationDictionary.Source = new Uri(builder.ToString(), UriKind.RelativeOrAbsolute);

                        // Add the string resource dictionary to the application resources
                        currentWindowsApp.Resources.MergedDictionaries.Add(stringLocalizationDictionary);
                    }
                    catch
                    {
                        // hrm, cant find english
                    };
                };
            };


            // Second try and load translated resources based on system culture (en-uk)
            try
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat(xamlResourceDictionaryLocationRemote, langCountryCode);
                bool streamWasFound = false;
                StreamResourceInfo remoteSRI = null;

                XamlReader reader = new XamlReader();

                try
                {
                    Uri encodedUri = new Uri(builder.ToString(), UriKind.RelativeOrAbsolute);
                    // GetRemoteStream throws for a bad URI; a null result is caught by the null
                    // check below.
                    remoteSRI = System.Windows.Application.GetRemoteStream(encodedUri);
                    streamWasFound = true;
                }
                catch
                {
                    // if we cant find the local language, look for a culture neutral (en)
                    builder = new StringBuilder();
                    // The remote fallback stops at the language code and never falls back to
                    // English.
                    builder.AppendFormat(xamlResourceDictionaryLocationRemote, twoLetterLangCode);
                    try
                    {
                        Uri encodedUri = new Uri(builder.ToString(), UriKind.RelativeOrAbsolute);
                        remoteSRI = System.Windows.Application.GetRemoteStream(encodedUri);
                        streamWasFound = true;
                    }
                    catch
                    {
                        streamWasFound = false;
                    };
                };

                // assuming we have a style object
                if (streamWasFound)
                {
                    try
                    {
                        if (remoteSRI != null)
                        {
                            // Next, load the remote string dictionary from the stream
                            ResourceDictionary rd = (ResourceDictionary)reader.LoadAsync(remoteSRI.Stream);
                            currentWindowsApp.Resources.MergedDictionaries.Add(rd);
                        }
                    }
                    finally { }
                }
            }
            catch { };
        }

        #endregion Methods

        #region Private Methods

        /*********************************************************************************
         * DESCRIPTION: Gets the language country info.
         * 
         * ARGUMENTS:   System.Globalization.CultureInfo culture - The culture to inspect.
         * 
         * RETURN:      string twoLetterLang - returns the two letter language code.
         * RETURN:      string twoLetterCountry - returns the two letter country code.
         *********************************************************************************/
        private static String GetLanguageCountryInfo( out String lang, out String country, CultureInfo culture )
        {
            String LanguageCode = GetLanguageInfo( out lang, culture );
            LanguageCode = LanguageCode.ToLowerInvariant();
            country = String.Empty;
            if ( !String.IsNullOrEmpty( LanguageCode ) )
            {
                // A name such as "en-us" gives the country "us"; names with no part or more than
                // two parts leave the country empty.
                String[] LanguageCodeSet = LanguageCode.Split( new char[] { '-' } );
                if ( LanguageCodeSet.Length == 2 )
                {
                    country = LanguageCodeSet[1];
                };
            };
            return LanguageCode;
        }

        /*********************************************************************************
         * DESCRIPTION: Gets the OS language info.
         *              When no culture is given, CultureInfo.CurrentUICulture is used.
         * 
         * ARGUMENTS:   System.Globalization.CultureInfo uiCulture - The culture to inspect.
         * 
         * RETURN:      string languageInfo - returns the language code.
         * RETURN:      string twoLetterLang - returns the two letter language code.
         *********************************************************************************/
        private static String GetLanguageInfo( out String lang, CultureInfo uiCulture )
        {
            try
            {
                // A null culture means the current UI culture.
                if ( uiCulture == null )
                {
                    uiCulture = CultureInfo.CurrentUICulture;
                };
                lang = uiCulture.TwoLetterISOLanguageName;
                return uiCulture.Name;
            }
            catch
            {
                // These fallbacks are uppercase, unlike the normal return values.
                lang = "EN";
                return "EN-US";
            };
        }
        #endregion Methods
    }
}
