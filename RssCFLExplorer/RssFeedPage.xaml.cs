using System.Windows;
using System.Windows.Controls;

namespace RssCFLExplorer
{
	/// <summary>
	/// Shows the feed selected in Window1, its items newest first, and the item selected, if any.
	/// </summary>
	public partial class RssFeedPage : Page
	{
		public RssFeedPage()
		{
			InitializeComponent();

			Window1 window = (Window1)Application.Current.MainWindow;
			mFeed feed = new mFeed();
			feed.Feed = window.FeedSelected;
			feed.Name = window.FeedSelected.Name;
			DataContext = feed;
			SelectedItemView.Content = window.ItemSelected;
		}
	}
}
