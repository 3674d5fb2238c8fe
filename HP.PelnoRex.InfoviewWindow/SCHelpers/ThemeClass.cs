using System;
using System.Windows.Media;

namespace IXVEVO.PelnoRex.Library.SCHelpers
{
    /// <summary>
    /// The host theme's four colours. Two themes are equal when all values are equal.
    /// </summary>
    public class ThemeClass
    {
        public Color PrimaryForegroundColor { get; set; }
        public Color PrimaryBackgroundColor { get; set; }
        public Color SecondaryForegroundColor { get; set; }
        public Color SecondaryBackgroundColor { get; set; }
        /// <summary>
        /// Compared in Equals but left out of the hash. Equal themes still get equal hashes.
        /// </summary>
        public bool Valid { get; set; }

        public override bool Equals(object obj)
        {
            ThemeClass other = obj as ThemeClass;
            return other != null && Valid == other.Valid
                && PrimaryForegroundColor == other.PrimaryForegroundColor
                && PrimaryBackgroundColor == other.PrimaryBackgroundColor
                && SecondaryForegroundColor == other.SecondaryForegroundColor
                && SecondaryBackgroundColor == other.SecondaryBackgroundColor;
        }

        public override int GetHashCode()
        {
            // XOR of the four colours. The setters are public, so a theme must not change while it
            // is a key in a hashed collection.
            return PrimaryForegroundColor.GetHashCode() ^ PrimaryBackgroundColor.GetHashCode()
                ^ SecondaryForegroundColor.GetHashCode() ^ SecondaryBackgroundColor.GetHashCode();
        }
    }

    public class ThemeChangedArgs : EventArgs
    {
        public ThemeClass Theme { get; set; }

        public ThemeChangedArgs()
        {
            // Never null, so handlers may read Theme without a check.
            Theme = new ThemeClass();
        }
    }

    /// <summary>
    /// Theme.xml as the host writes it: each colour a string such as "#FF000000".
    /// </summary>
    public class Theme
    {
        public string PrimaryForegroundColor { get; set; }
        public string PrimaryBackgroundColor { get; set; }
        public string SecondaryForegroundColor { get; set; }
        public string SecondaryBackgroundColor { get; set; }
    }
}
