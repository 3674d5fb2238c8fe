using System.Windows;

namespace BelreRio.Controls
{
    /// <summary>
    /// Reads the display strings of the application's string dictionaries.
    /// </summary>
    public static class UpdateUI
    {
        public static string GetResourceValue(string key)
        {
            return Application.Current.FindResource(key).ToString();
        }
    }
}
