using System.Windows;
using System.Windows.Controls;
using IXVEVO.PelnoRex.Library.SCHelpers;

namespace IXVEVO.Visuals
{
    /// <summary>
    /// The controls laid over the canvas: the bottom bar with the folder and tag strips (a drop
    /// zone for removing photos), the tag adder, the action buttons and the voice help.
    /// </summary>
    public partial class TouchCanvasUI : UserControl
    {
        private LayoutState _layout;

        public TouchCanvasUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The shell layout the app is shown in; the controls are shown again when the app is
        /// brought back to an updating layout.
        /// </summary>
        public LayoutState Layout
        {
            get { return _layout; }
            set
            {
                _layout = value;
                if (value == LayoutState.ShowUpdateDragging || value == LayoutState.ShowUpdateNonDragging)
                    Visibility = Visibility.Visible;
            }
        }

        private void VoiceHelpBtn_Click(object sender, RoutedEventArgs e)
        {
            VoiceHelpList.Visibility = VoiceHelpList.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
