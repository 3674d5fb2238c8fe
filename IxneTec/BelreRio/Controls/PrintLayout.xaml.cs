/*
 * Defines a user control whose Heading text lives in a dependency property, so it can be set from
 * XAML, styled or bound.
 */
using System.Windows;

using System.Windows.Controls;

namespace BelreRio.Controls
{
    public partial class PrintLayout : UserControl
    {
        public string Heading
        {
            get
            {
                return (string)GetValue(HeadingProperty);
            }
            set
            {
                SetValue(HeadingProperty, value);
            }
        }
        /// <summary>
        /// Registered without metadata, so Heading defaults to null with no change callback; WPF
        /// bindings bypass the wrapper above.
        /// </summary>
        public static readonly DependencyProperty HeadingProperty =
        DependencyProperty.Register("Heading",
        typeof(string), typeof(PrintLayout));

        /// <summary>
        /// PrintLayout Constructor. 
        /// </summary>
        public PrintLayout()
        {
            this.InitializeComponent();
        }
    }

}
