using System.Windows.Controls;

namespace SmartCenter_Hosted_Application
{
    /// <summary>
    /// The interactive view of the shell. Notes shows its large layout there, so this view
    /// stays empty and is hidden when the interactive state begins.
    /// </summary>
    public partial class InteractiveLayout : UserControl
    {
        public InteractiveLayout()
        {
            InitializeComponent();
        }
    }
}
