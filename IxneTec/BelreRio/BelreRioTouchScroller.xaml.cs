/*
 * Code-behind whose constructor just loads the control's XAML-declared content.
 */
using System.Windows.Controls;

namespace BelreRio {
    public partial class BelreRioTouchScroller : UserControl {
        public BelreRioTouchScroller() {
            InitializeComponent();
        }
    }
}
