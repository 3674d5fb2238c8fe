/*
 * Checks StringResourceLoader's culture helpers by running each assertion under a chosen culture
 * and UI culture. GetLangCountryInfo is expected to return the chosen culture's full name and
 * split it into language and country, with the flag picking the UI culture when true. IsDoubleByte
 * is checked the same way against a Japanese UI culture.
 */
using System.Globalization;
using hp.SmartCenter.Lib;
using Xunit;

namespace Tests.Host
{
    // StringResourceLoader's culture helpers touch no WPF type, so they run here.
    public class StringResourceLoaderTests
    {
        /// <summary>
        /// Sets the current thread's cultures for the test and restores them in finally, so a
        /// failing assertion still leaves later tests on the old cultures.
        /// </summary>
        private static void WithCultures(string culture, string uiCulture, System.Action test)
        {
            CultureInfo oldCulture = CultureInfo.CurrentCulture, oldUICulture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                CultureInfo.CurrentUICulture = new CultureInfo(uiCulture);
                test();
            }
            finally
            {
                CultureInfo.CurrentCulture = oldCulture;
                CultureInfo.CurrentUICulture = oldUICulture;
            }
        }

        [Fact]
        public void GetLangCountryInfo_SplitsTheCultureNameOfTheChosenCulture()
        {
            // The two cultures differ, so each result shows which one the flag picked: true gives
            // fr-CA and false gives de-DE.
            WithCultures("de-DE", "fr-CA", () =>
            {
                string lang, country;
                Assert.Equal("fr-CA", StringResourceLoader.GetLangCountryInfo(out lang, out country, true));
                Assert.Equal("fr", lang);
                Assert.Equal("CA", country);

                Assert.Equal("de-DE", StringResourceLoader.GetLangCountryInfo(out lang, out country, false));
                Assert.Equal("de", lang);
                Assert.Equal("DE", country);
            });
        }

        [Fact]
        public void GetLangCountryInfo_LeavesCountryEmptyForAThreePartName()
        {
            // A name with a script part splits into three pieces; the test expects language zh and
            // an empty country rather than Hant or TW.
            WithCultures("zh-Hant-TW", "zh-Hant-TW", () =>
            {
                string lang, country;
                Assert.Equal("zh-Hant-TW", StringResourceLoader.GetLangCountryInfo(out lang, out country, true));
                Assert.Equal("zh", lang);
                Assert.Equal(string.Empty, country);
            });
        }

        [Fact]
        public void IsDoubleByte_IsTrueOnlyForKoreanChineseAndJapanese()
        {
            // Only the UI culture is Japanese, so true (UI culture) reports double-byte and false
            // (en-US) does not.
            WithCultures("en-US", "ja-JP", () =>
            {
                Assert.True(StringResourceLoader.IsDoubleByte(true));
                Assert.False(StringResourceLoader.IsDoubleByte(false));
            });
        }
    }
}
