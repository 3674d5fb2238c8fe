/*
 * Code-behind for a WPF page that browses the system feed store, plus a select-all text box and a
 * template selector used with it. The page shares its state through the main window's properties:
 * the current feed, the current item and their indexes, and the HideDetail flag. The constructor
 * copies that state into the page resources. The add-folder and add-feed dialogs are opened by
 * making them hit-testable and closed by turning hit-testing off. Their confirm handlers find the
 * target folder, write to the feed store and refresh the frame. The selection handlers record the
 * choice on the main window and navigate the shared frame to RssFeedPage.xaml.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

using Microsoft.Feeds.Interop;
using System.IO;
using SmartCenter = IXVEVO.PelnoRex.Library;
using hp.BRANEREX.UI.Toolkit.Controls;

namespace RssCFLExplorer
{
	/// <summary>
	/// Interaction logic for FolderPage.xaml
	/// </summary>
	public partial class FolderPage : Page
	{
		public FolderPage()
		{
			// The resources are set before InitializeComponent so they already exist when the XAML
			// that may refer to them is loaded.
			this.Resources["FeedSelection"] = ((Window1)Application.Current.MainWindow).FeedSelected;
			this.Resources["FeedIndexSelection"] = ((Window1)Application.Current.MainWindow).FeedIndexSelected;
			this.Resources["ItemSelection"] = ((Window1)Application.Current.MainWindow).ItemSelected;
			this.Resources["ItemIndexSelection"] = ((Window1)Application.Current.MainWindow).ItemIndex;

			InitializeComponent();
			// The button names the action the next press will take: with detail hidden it offers
			// to show it, and the reverse.
			if (((Window1)Application.Current.MainWindow).HideDetail)
				DetailButton.Content = (string)Application.Current.Resources["strRssShowDetail"];
			else
				DetailButton.Content = (string)Application.Current.Resources["strRssHideDetail"];
		}

		private void FolderPageLoaded(object sender, System.Windows.RoutedEventArgs e)
		{
			TreeView TreeCtrl = FolderTree;
			ItemCollection Items = TreeCtrl.Items;
			// The tree's current item is taken as the root folder and selected on load, which
			// gives the tree a starting selection; an empty tree leaves nothing selected.
			Folder RootFolder = (Folder)Items.CurrentItem;
			if (RootFolder != null) RootFolder.IsSelected = true;
		}
		private void GoBack(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			SmartCenter.SmartCenter SmartCenter = ((Window1)Application.Current.MainWindow).TheSmartCenter;
			Frame LargeViewFrame = ((Window1)Application.Current.MainWindow).TheLargeViewFrame;
			// Frame.GoBack throws when there is no back history, so it is only called when
			// CanGoBack allows it.
			if (LargeViewFrame.CanGoBack)
			{
				LargeViewFrame.GoBack();
			}
		}
		private void GoToChangeDetailView(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			// This flips the shared HideDetail flag. Refreshing the frame then lets the page
			// constructor and TaskListDataTemplateSelector read the new value.
			if (((Window1)Application.Current.MainWindow).HideDetail)
				((Window1)Application.Current.MainWindow).HideDetail = false;
			else
				((Window1)Application.Current.MainWindow).HideDetail = true;

			SmartCenter.SmartCenter SmartCenter = ((Window1)Application.Current.MainWindow).TheSmartCenter;
			Frame LargeViewFrame = ((Window1)Application.Current.MainWindow).TheLargeViewFrame;
			LargeViewFrame.Refresh();
		}

		private void GoToAddFolder(object sender, RoutedEventArgs e)
		{
			// Revoke the hTest on the main body control box
			MainBodyControlContainer.Visibility = Visibility.Collapsed;

			// Being hit-testable is what marks the dialog as open: ConfirmNewFolder_Click checks
			// this flag and both cancel and confirm clear it.
			AddFolder.IsHitTestVisible = true;
			this.AddToFolderName.Focus();
		}

		/// <summary>
		/// Runs when the storyboard wired to it completes, so the main body comes back only after
		/// the dialog has finished hiding.
		/// </summary>
		private void HideAddFolderDialogSB_Completed(object sender, EventArgs e)
		{
			// Restore the hTest on the main body control box
			MainBodyControlContainer.Visibility = Visibility.Visible;
		}

		private void CancelNewFolder_Click(object sender, RoutedEventArgs e)
		{
			AddFolder.IsHitTestVisible = false;
		}
		/// <summary>
		/// Breadth-first search below rf for a folder whose Path equals path exactly. rf itself is
		/// never compared, and null comes back when no descendant matches. For example, a
		/// grandchild is matched on the second pass, after its parent has been dequeued.
		/// </summary>
		IFeedFolder GetSubFolderIfExists(IFeedFolder rf,string path)
		{
			Queue<IFeedFolder> qFolders = new Queue<IFeedFolder>();
			qFolders.Enqueue(rf);
			while(qFolders.Count>0)
			{
				IFeedFolder oFolder = qFolders.Dequeue();
				foreach(IFeedFolder f in oFolder.Subfolders)
				{
					qFolders.Enqueue(f);
				}
				foreach(IFeedFolder f in oFolder.Subfolders)
				{
					if(f.Path == path)
						return f;
				}
			}
			return null;
		}
		private void ConfirmNewFolder_Click(object sender, RoutedEventArgs e)
		{
			// The flag makes a confirm that arrives while the dialog is closed do nothing.
			if (AddFolder.IsHitTestVisible)
			{
				String AddToQualifiedFoldername = AddToFolderName.Text;
				String AddToFoldername = NewFolderName.Text;


				IFeedsManager managerLocal = new FeedsManager();
				IFeedFolder rfRoot = managerLocal.RootFolder;
				IFeedFolder rf = null;

				// An empty name or the literal "Rss Folders" targets the root folder. Any other
				// text must match a subfolder's Path, or rf stays null and nothing is created.
				if ((AddToQualifiedFoldername == "") || (AddToQualifiedFoldername == "Rss Folders"))
				{
					rf = rfRoot;
				}
				else
				{
					rf = GetSubFolderIfExists(rfRoot, AddToQualifiedFoldername);
				}

				if (rf != null)
				{
					// An empty name, or one already present under rf, is skipped without a
					// message.
					if (AddToFoldername != "")
					{
						bool bAlreadyExits = rf.ExistsSubfolder(AddToFoldername);

						if (!bAlreadyExits)
						{
							IFeedFolder rfNewChild = rf.CreateSubfolder(AddToFoldername);

							AddFolder.IsHitTestVisible = false;

							Frame LargeViewFrame = ((Window1)Application.Current.MainWindow).TheLargeViewFrame;
							LargeViewFrame.Refresh();
						}
					}
				}
				// The dialog closes whether or not a folder was created.
				AddFolder.IsHitTestVisible = false;
			}
		}

		private void GoToAddFeed(object sender, RoutedEventArgs e)
		{
			// Revoke the hTest on the main body control box
			MainBodyControlContainer.Visibility = Visibility.Collapsed;

			AddFeed.IsHitTestVisible = true;
			this.AddFeedToFolderName.Focus();
		}

		private void HideAddFeedDialogSB_Completed(object sender, EventArgs e)
		{
			// Restore the hTest on the main body control box
			MainBodyControlContainer.Visibility = Visibility.Visible;
		}

		private void CancelNewFeed_Click(object sender, RoutedEventArgs e)
		{
			AddFeed.IsHitTestVisible = false;
		}

		private void ConfirmNewFeed_Click(object sender, RoutedEventArgs e)
		{
			if (AddFeed.IsHitTestVisible)
			{
				String AddToQualifiedFoldername = this.AddFeedToFolderName.Text;
				String FeedURL = NewFeedUrlName.Text;
				String FeedName = NewFeedName.Text;

				IFeedsManager managerLocal = new FeedsManager();
				IFeedFolder rfRoot = managerLocal.RootFolder;
				IFeedFolder rf = null;

				if ((AddToQualifiedFoldername == "") || (AddToQualifiedFoldername == "Rss Folders"))
				{
					rf = rfRoot;
				}
				else
				{
					rf = GetSubFolderIfExists(rfRoot, AddToQualifiedFoldername);
				}

				// The target folder must resolve, and both the name and the URL must be non-empty.
				if (rf != null && FeedName != "" && FeedURL != "")
				{
					if (!(FeedURL.StartsWith("http://") || FeedURL.StartsWith("https://")))
					{
						FeedURL = "http://" + FeedURL;
						NewFeedUrlName.Text = FeedURL;
					}
					// A URL that is already subscribed is skipped, so the same feed is never added
					// twice.
					if (!managerLocal.IsSubscribed(FeedURL))
					{
						IFeed newFeed = null;
						try
						{
							newFeed = rf.CreateFeed(FeedName, FeedURL);
						}
						catch
						{
							// in case there the same feed name
						}

						// A failed CreateFeed leaves newFeed null, so no download is attempted.
						if (newFeed != null)
						{
							try
							{
								// The download runs before the dialog closes. If it throws, the
								// catch removes the feed that was just created, so the store does
								// not keep it.
								newFeed.Download();
								AddFeed.IsHitTestVisible = false;

								Frame LargeViewFrame = ((Window1)Application.Current.MainWindow).TheLargeViewFrame;
								LargeViewFrame.Refresh();
								
							}
							catch
							{	// It means that we cannot open this file as a valid RSS so we don't insert to our UI
								newFeed.Delete();
							}
						}
					}
				}
				AddFeed.IsHitTestVisible = false;
			}
		}

		/// <summary>
		/// Reloads the frame's content with no other change.
		/// </summary>
		private void GoToUpdate(object sender, System.Windows.RoutedEventArgs e)
		{
			Frame LargeViewFrame = ((Window1)Application.Current.MainWindow).TheLargeViewFrame;
			LargeViewFrame.Refresh();
		}

		private void ItemSelected(object sender, hp.BRANEREX.UI.Toolkit.Controls.SelectionChangedEventArgs e)
		{
			// The sender is cast to the list type and the selected item to IFeedItem. Any other
			// sender or item type throws here.
			DirectManipulationListSelector listBox = (DirectManipulationListSelector)sender;
			IFeedItem selectedItem = (IFeedItem)listBox.SelectedItem;

			// The item, its index and its parent feed are stored on the main window, and
			// FeedIndexSelected is set to 0. The item is then passed as navigation state to
			// RssFeedPage.xaml.
			if (selectedItem != null)
			{
				((Window1)Application.Current.MainWindow).ItemSelected = selectedItem;
				((Window1)Application.Current.MainWindow).ItemIndex = listBox.SelectedIndex;

				((Window1)Application.Current.MainWindow).FeedSelected = (IFeed)selectedItem.Parent;
				((Window1)Application.Current.MainWindow).FeedIndexSelected = 0;

				Frame LargeViewFrame = ((Window1)Application.Current.MainWindow).TheLargeViewFrame;
				LargeViewFrame.Navigate(new Uri("RssFeedPage.xaml", UriKind.Relative), selectedItem);

			}
		}

		private void FeedSelected(object sender, hp.BRANEREX.UI.Toolkit.Controls.SelectionChangedEventArgs e)
		{
			DirectManipulationListSelector listBox = (DirectManipulationListSelector)sender;
			// The items in this list are mFeed wrappers. The item selection is cleared, the feed
			// and its list index are stored, and the wrapper is passed as navigation state.
			mFeed selectedItem = (mFeed)listBox.SelectedItem;

			if (selectedItem != null)
			{
				((Window1)Application.Current.MainWindow).ItemSelected = null;
				((Window1)Application.Current.MainWindow).ItemIndex = 0;

				((Window1)Application.Current.MainWindow).FeedSelected = selectedItem.Feed;
				((Window1)Application.Current.MainWindow).FeedIndexSelected = listBox.SelectedIndex;

				Frame LargeViewFrame = ((Window1)Application.Current.MainWindow).TheLargeViewFrame;
				LargeViewFrame.Navigate(new Uri("RssFeedPage.xaml", UriKind.Relative), selectedItem);
			}
		}

	}


	/// <summary>
	/// A text box that selects all of its text when it gains focus.
	/// </summary>
	public class DefaultSelectedTextBox : System.Windows.Controls.TextBox
	{
		public DefaultSelectedTextBox()
			: base()
		{ }

		// needed occasionaly for default style on derived controls
		static DefaultSelectedTextBox()
		{
			// Makes this subclass use the standard TextBox style instead of looking for a style
			// keyed to its own type.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DefaultSelectedTextBox),
				new FrameworkPropertyMetadata(typeof(TextBox)));
		}

		private bool _firstFocus;

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			this.SelectAll();
			// The click that gives focus would otherwise place the caret on mouse up and drop the
			// selection. This flag lets OnMouseUp reselect once, after which clicks behave
			// normally.
			_firstFocus = true;

			base.OnGotFocus(e);
		}

		protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			if (_firstFocus)
			{
				this.SelectAll();
				_firstFocus = false;
			}

			base.OnMouseUp(e);
		}
	}

	public class TaskListDataTemplateSelector : DataTemplateSelector
	{

		/// <summary>
		/// The template comes from the resources of the page currently shown in the frame, not from
		/// the container: "myRssItem" when detail is hidden, "myRssItemDetail" otherwise. A missing
		/// key returns null, and frame content that is not a Page throws on the cast.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			Frame LargeViewFrame = ((Window1)Application.Current.MainWindow).TheLargeViewFrame;
			System.Windows.Controls.Page currentPage = (System.Windows.Controls.Page)LargeViewFrame.Content;

			DataTemplate DT = null;
			if(((Window1)Application.Current.MainWindow).HideDetail)
				DT = (DataTemplate)currentPage.Resources["myRssItem"];
			else
				DT = (DataTemplate)currentPage.Resources["myRssItemDetail"];
            
			return DT;
		}
	}
}
