using System.Windows.Controls;

namespace Ixvevo.SmartCenter.Controls
{
  /// <summary>
  /// Asks whether to delete a tile; ManageTiles fills the name and icon and handles Yes and No.
  /// </summary>
  public partial class DeleteConfirmation : UserControl
  {
    public DeleteConfirmation()
    {
      InitializeComponent();
    }
  }
}
