/*
 * Shows a scrollable column of note background images, one NotesStationaryItem per file in the
 * stationary images folder. Items sit in grdStationary and are placed by a top margin of 95 per
 * position, while scvMainTS's child height grows by childHeight for each item. The list is built
 * when the control loads, and again through the dispatcher whenever the restore service reports
 * that stationary data was restored. A mouse-up on an item that did not follow a scroll stores
 * that item's file name as the note background, selects it and raises SetNoteBackground. Its
 * delete button stores the item and raises DeleteButtonClicked, and DeleteStationary later acts on
 * that stored item.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using BelreRio.CommonControls;
using BelreRio.DAL.Common;
using BelreRio.Classes;
using System.IO;
using BelreRio.Objects;
using System.Windows.Threading;
using System.Collections.Generic;
using LorvoVan.Common;

namespace BelreRio.Controls
{
    /// <summary>
    /// Interaction logic for NotesStationary.xaml
    /// </summary>
    public class NotesStationaryItem : RadioButton
    {
        /// <summary>
        /// Registered without metadata, so IsSelected starts false; SetSelection is what changes
        /// it, separately from RadioButton's own checked state.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly DependencyProperty SourceProperty;
        /// <summary>
        /// Defaults to UniformToFill; the Source setter recalculates it for each image.
        /// </summary>
        public static readonly DependencyProperty ImageStretchProperty;

        static NotesStationaryItem()
        {
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(NotesStationaryItem));
            SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(NotesStationaryItem));
            ImageStretchProperty = DependencyProperty.Register("ImageStretch", typeof(Stretch), typeof(NotesStationaryItem), new PropertyMetadata(Stretch.UniformToFill));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NotesStationaryItem), new FrameworkPropertyMetadata(typeof(NotesStationaryItem)));

        }
        public NotesStationaryItem()
            : base()
        {
            // Every item is a 650 by 650 square whose style is looked up by key, and FindResource
            // throws if that key is not found.
            double ImageSize = 650;
            this.Height = ImageSize;
            this.Width = ImageSize;
            this.Style = (Style)this.FindResource("EditNoteListBoxFirstItemStyle");
        }
        public Boolean IsSelected
        {
            get { return (Boolean)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        public ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue(SourceProperty);
            }
            set
            {
                // The image is stored first and the stretch is then picked from its size: an image
                // under 500 in either dimension is shown at natural size instead of being scaled
                // to fill, e.g. 400x800 gives None and 600x600 gives UniformToFill; the value must
                // not be null because its Width is read.
                SetValue(SourceProperty, value);
                this.ImageStretch = System.Windows.Media.Stretch.UniformToFill;
                if (value.Width < 500 || value.Height < 500)
                {
                    this.ImageStretch = System.Windows.Media.Stretch.None;
                }
            }
        }
        public Stretch ImageStretch
        {
            get
            {
                return (Stretch)GetValue(ImageStretchProperty);
            }
            set
            {
                SetValue(ImageStretchProperty, value);
            }
        }

    }
    public partial class NotesStationary : UserControl
    {
        #region Variable Declaration
        private UserClass objUser;
        /// <summary>
        /// Holds the delete button most recently wired up; each button's Tag points back to its own
        /// item, so the shared click handler can tell items apart.
        /// </summary>
        Button _btnDelete;
        /// <summary>
        /// Set by a delete-button click and consumed, then cleared, by DeleteStationary.
        /// </summary>
        private NotesStationaryItem _noteItemDeleted = null;
        /// <summary>
        /// Height added to the scroller's ChildSize for each item and subtracted for each item
        /// removed.
        /// </summary>
        private double childHeight = 590d;
        #endregion
        /// <summary>
        /// File names of the built-in stationary; a selected item whose name is in this list never
        /// shows its delete button.
        /// </summary>
        List<String> lstDefaltImageNames = new List<string>();

        #region Event Declaration
        public delegate void setNoteBackground(string Background);
        public delegate void deleteButtonClicked();

        public event setNoteBackground SetNoteBackground;
        public event deleteButtonClicked DeleteButtonClicked;

        RestoreData restoreDataFiles = RestoreData.GetInstance(RestoreData.fileFilter.Stationary);
        #endregion

        public NotesStationary()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(NotesStationary_Loaded);
            // A restore notification leads to a full rebuild through RefreshStationary.
            restoreDataFiles.DataRestoredStationary+=new RestoreData.DataRestoreStationaryHandler(restoreDataFiles_DataRestoredStationary);
        }

        void restoreDataFiles_DataRestoredStationary()
        {
            RefreshStationary();
        }

        private void RefreshStationary()
        {
            try
            {
                // The rebuild is queued on the application dispatcher at Background priority, so
                // it runs on the UI thread; exceptions thrown later inside LoadStationary do not
                // reach this catch, which only covers queuing.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(LoadStationary));
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
        private void LoadStationary()
        {
            objUser = new BelreRio.Classes.UserClass();
            
            lstDefaltImageNames.Add("guitar.jpg");
            lstDefaltImageNames.Add("note-lined_paper.jpg");
            lstDefaltImageNames.Add("parchment.jpg");
            lstDefaltImageNames.Add("post-it_blue.jpg");
            lstDefaltImageNames.Add("post-it_green.jpg");
            lstDefaltImageNames.Add("post-it_pink.jpg");
            lstDefaltImageNames.Add("post-it_purple.jpg");
            lstDefaltImageNames.Add("post-it_white.jpg");
            lstDefaltImageNames.Add("post-it_yellow.jpg");
            lstDefaltImageNames.Add("recycled_paper.jpg");
            lstDefaltImageNames.Add("flower.jpg");
            lstDefaltImageNames.Add("frog.jpg");

            // Existing items are cleared so the list is rebuilt from the folder, and the scroller
            // size is reset to a baseline below.
            grdStationary.Children.Clear();

            // Baseline before any items; each file adds childHeight, so 3 files give 1200 + 3 *
            // 590 = 2970.
            scvMainTS.ChildSize = new Size(85, 1200);
            scvMainTS.CenterOffset = 30;
            scvMainTS.ButtomScrollOffSet = 0;
            scvMainTS.ForceScrolling = true;
            NotesStationaryItem imgTemp = new NotesStationaryItem();

            // set Source for image
            foreach (string imageFile in Directory.GetFiles(CommonDataFunctions.StationaryImagesPath))
            {
                // Tag keeps the full path, which deletion and duplicate checks use, while the
                // image itself is loaded through GetImageSource by file name only.
                string Source = imageFile;
                string fileName = System.IO.Path.GetFileName(imageFile);
                imgTemp = new NotesStationaryItem();
                imgTemp.Source = CommonDataFunctions.GetImageSource(fileName);
                imgTemp.GroupName = "stationary";
                imgTemp.Tag = Source;
                //Set margin top when scrolling stationary
                imgTemp.Margin = new Thickness(0, grdStationary.Children.Count * 95, 0, 0);
                imgTemp.VerticalAlignment = VerticalAlignment.Top;
                imgTemp.HorizontalAlignment = HorizontalAlignment.Left;
                grdStationary.Children.Add(imgTemp);

                // Forces a layout pass so the item's template is applied before FindName looks up
                // the delete button inside it.
                imgTemp.UpdateLayout();
                _btnDelete = (imgTemp.Template.FindName("btnDeleteStationary", imgTemp) as Button);
                _btnDelete.Tag = imgTemp;
                _btnDelete.Click += _btnDelete_Click;

                double height = scvMainTS.ChildSize.Height + childHeight;
                scvMainTS.ChildSize = new Size(scvMainTS.ChildSize.Width, height);
                scvMainTS.UpdateLayout();
            }

            this.UpdateLayout();

            // Selection is handled on mouse-up over the scroller rather than on radio-button
            // checking, so a scroll gesture can be filtered out.
            scvMainTS.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(scvMainTS_PreviewMouseUp);
            // Runs once all items exist, so the item matching the current background can be found
            // and selected.
            LoadSettings();
            scvMainTS.VerticalScrollBarrier = 380;
        }

        void NotesStationary_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds synchronously on load; failures are logged rather than thrown.
                LoadStationary();
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        void _btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button li = e.Source as Button;
                if (li != null)
                {
                    // Only records the item; nothing is removed until DeleteStationary is called,
                    // and without a subscriber the item stays pending.
                    _noteItemDeleted = li.Tag as NotesStationaryItem;
                    if (_noteItemDeleted != null)
                    {
                        if (DeleteButtonClicked != null)
                        {
                            DeleteButtonClicked();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Returns the list from UpdateStationary, which is called whether or not the file delete
        /// succeeded; returns null when no item is pending, when the path is empty, or when an
        /// exception is logged, and it changes the layout only if the delete succeeded.
        /// </summary>
        public List<NotesGenericType<int, Boolean>> DeleteStationary()
        {
            try
            {
                NoteClass objNote = new NoteClass();
                List<NotesGenericType<int, Boolean>> ListOfThemeImages = null;
                if (_noteItemDeleted != null)
                {
                    string currentImage = _noteItemDeleted.Tag.ToString();
                    if (!String.IsNullOrEmpty(currentImage))
                    {
                        Boolean isDeleted = objNote.DeleteStationary(currentImage);

                        String GetCurrentImageFileName = System.IO.Path.GetFileName(currentImage);

                        ListOfThemeImages = new List<NotesGenericType<int, Boolean>>();
                        ListOfThemeImages = objNote.UpdateStationary(GetCurrentImageFileName);

                        if (isDeleted)
                        {
                            // Removes the item, then moves each later item up by 95 so the stack
                            // has no gap: removing index 1 of 4 moves items at 190 and 285 to 95
                            // and 190.
                            int index = grdStationary.Children.IndexOf(_noteItemDeleted);
                            grdStationary.Children.RemoveAt(index);
                            grdStationary.UpdateLayout();
                            for (int i = index; i < (grdStationary.Children.Count); i++)
                            {                                
                                NotesStationaryItem temp = (grdStationary.Children[i] as NotesStationaryItem);
                                temp.Margin = new Thickness(0, (temp.Margin.Top) - 95, 0, 0);
                            }

                            // Shrinks the scroll height by the same childHeight that was added
                            // when the item was inserted.
                            scvMainTS.ChildSize = new Size(scvMainTS.ChildSize.Width, scvMainTS.ChildSize.Height - childHeight);
                            scvMainTS.UpdateLayout();
                        }
                    }
                    // Cleared whether or not the delete worked, so a second call without a new
                    // click returns null.
                    _noteItemDeleted = null;
                }
                return ListOfThemeImages;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        void scvMainTS_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (e.Source is NotesStationaryItem)
                {
                    // HasScrolled being false separates a tap from the end of a drag, so scrolling
                    // does not change the background.
                    if (CommonDataFunctions.HasScrolled == false)
                    {
                        string currentImagePath = ((NotesStationaryItem)e.Source).Tag.ToString();
                        // Stores only the file name globally; LoadSettings and SetSelection
                        // compare against it, so it must be set before SetSelection runs.
                        UserClass._NoteBackground = System.IO.Path.GetFileName(currentImagePath);
                        SetSelection((NotesStationaryItem)e.Source);
                        
                        if (SetNoteBackground != null)
                        {
                            SetNoteBackground(UserClass._NoteBackground);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Deselects every child and hides its delete button, then selects the given item; the cast
        /// in the loop assumes every child is a NotesStationaryItem. The delete button shows only
        /// when UserClass._NoteBackground, not the item's own name, is outside the default list.
        /// </summary>
        private void SetSelection(NotesStationaryItem Image)
        {

            foreach (NotesStationaryItem item in grdStationary.Children)
            {
                item.IsSelected = false;                
                ((item.Template.FindName("btnDeleteStationary", item) as Button)).Visibility = Visibility.Hidden;
            }

            Image.IsSelected = true;

            if (!lstDefaltImageNames.Contains(UserClass._NoteBackground))
            {
                ((Image.Template.FindName("btnDeleteStationary", Image) as Button)).Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Matches existing items by full path; a match is removed and later items are shifted up,
        /// so adding the same image again moves it to the end instead of duplicating it.
        /// </summary>
        public void AddStationary(string Image)
        {
            if (Image != String.Empty)
            {
                String newImageName=System.IO.Path.GetFileName(Image);

                foreach (UIElement item in grdStationary.Children)
                {
                    NotesStationaryItem notesStationaryItem = item as NotesStationaryItem;
                    if (notesStationaryItem.Tag.ToString() == Image)
                    {
                        int index = grdStationary.Children.IndexOf(notesStationaryItem);
                        grdStationary.Children.RemoveAt(index);
                        grdStationary.UpdateLayout();
                        for (int i = index; i < (grdStationary.Children.Count); i++)
                        {
                            NotesStationaryItem temp = (grdStationary.Children[i] as NotesStationaryItem);
                            temp.Margin = new Thickness(0, (temp.Margin.Top) - 95, 0, 0);
                        }
                        scvMainTS.ChildSize = new Size(scvMainTS.ChildSize.Width, scvMainTS.ChildSize.Height-childHeight);
                        scvMainTS.UpdateLayout();

                        // Ends the loop right after the collection changes, so at most one
                        // matching item is removed.
                        break;
                    }
                }

                NotesStationaryItem imgTemp1 = new NotesStationaryItem();
                imgTemp1.Source = CommonDataFunctions.GetImageSource(newImageName);
                imgTemp1.GroupName = "stationary";
                imgTemp1.Tag = Image;
                // The new item goes to the bottom, e.g. with 5 existing children its top margin is
                // 475.
                imgTemp1.Margin = new Thickness(0, grdStationary.Children.Count * 95, 0, 0);
                imgTemp1.VerticalAlignment = VerticalAlignment.Top;
                imgTemp1.HorizontalAlignment = HorizontalAlignment.Left;
                grdStationary.Children.Add(imgTemp1);

                imgTemp1.UpdateLayout();
                _btnDelete = (imgTemp1.Template.FindName("btnDeleteStationary", imgTemp1) as Button);
                _btnDelete.Tag = imgTemp1;
                _btnDelete.Click += _btnDelete_Click;

                double height = scvMainTS.ChildSize.Height + childHeight;
                scvMainTS.ChildSize = new Size(scvMainTS.ChildSize.Width, height);
                scvMainTS.UpdateLayout();
                // Shows the new item, then makes it the current background and selects it through
                // LoadSettings.
                scvMainTS.ScrollToLastElement();
                
                UserClass._NoteBackground = newImageName;                
                LoadSettings();
            }
            
            // Rendering is bound even when an empty path skipped the add.
            scvMainTS.BindContentRendring();
        }

        /// <summary>
        /// Counterpart to Open, releasing the scroller's content rendering.
        /// </summary>
        public void Close()
        {
            scvMainTS.ReleaseContentRendring();
        }
        /// <summary>
        /// Scans the items in order and selects the first whose file name equals the stored
        /// background; if none matches, the selection is left as it is.
        /// </summary>
        public void LoadSettings()
        {
            try
            {
                for (int lp = 0; lp < grdStationary.Children.Count; lp++)
                {
                    NotesStationaryItem imgSelected = ((NotesStationaryItem)grdStationary.Children[lp]);
                    string crntBackgroundImageName = imgSelected.Tag.ToString();
                    crntBackgroundImageName = System.IO.Path.GetFileName(crntBackgroundImageName);

                    if (crntBackgroundImageName == UserClass._NoteBackground)
                    {
                        SetSelection(imgSelected);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Binds the scroller's content rendering again after Close released it.
        /// </summary>
        public void Open()
        {
           scvMainTS.BindContentRendring();
        }
    }
}
