using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using BelreRio.Objects;
using BelreRio.DAL.Common;
using System.ComponentModel;
using System.Windows.Threading;
using BelreRio.CommonControls;

namespace BelreRio.Controls
{
    /// <summary>
    /// Interaction logic for ToDoList.xaml
    /// </summary>
    /// 
    public partial class ToDoList : UserControl
    {
        //Start of variable declaration
        /// <summary>
        /// Default Display Items count when the List is displayed on the corkboard
        /// </summary>
        public static int DisplayItemCount = 10;

        /// <summary>
        /// Default Scale x for the List on the corkboard
        /// </summary>
        public static double DefaultScaleX = 0.65;

        /// <summary>
        /// Default Scale Y for the List on the corkboard
        /// </summary>
        public static double DefaultScaleY = 0.65;

        private Button btnAdd;
        private Button btnDelete;
        private Button btnCancel;
        /// <summary>
        /// Public, and also looked up again by GetImage after it switches style, because the new
        /// style may bring a different template.
        /// </summary>
        public TouchVerticalScroller scvMainTS;
        private ListBox spnlItems;
        private TextBox txtItem;
        /// <summary>
        /// The template's "inkCanvas" part; its stroke count is checked together with the text box
        /// to decide whether the editor holds any content.
        /// </summary>
        public InkCanvas icnv;
        /// <summary>
        /// Filled from the "Common_NewListItem" resource in Loaded; the other methods read that
        /// resource again instead of using this field.
        /// </summary>
        public string defaultText;

        /// <summary>
        /// Holds the list object
        /// </summary>
        private BelreRio.Objects.ToDoListObject _objList = new BelreRio.Objects.ToDoListObject();

        /// <summary>
        /// Holds the list
        /// </summary>
        public BelreRio.Objects.ToDoListObject ListObject
        {
            get { return _objList; }
            set { _objList = value; }
        }

        /// <summary>
        /// Holds the itmes in the list
        /// </summary>
        private List<ToDoListItem> _lstItem = new List<ToDoListItem>();

        /// <summary>
        /// Holds the image source of the crumple
        /// </summary>
        private ImageSource CrumpleImage
        {
            get
            {
                return (ImageSource)GetValue(CrumpleImageProperty);
            }
            // Code that assigns through this setter also raises CrumpleImageChanged; a binding
            // that writes the dependency property directly bypasses the setter and raises no
            // event.
            set
            {
                SetValue(CrumpleImageProperty, value);
                OnCrumpleImageChanged("CrumpleImage");
            }
        }

        /// <summary>
        /// After the CrumpleImagePath setter runs this holds a format pattern, not a path: a
        /// lowercased file name with "{0}" before each dot, for example "crumple{0}.png".
        /// </summary>
        private string _CrumpleImagePath;

        /// <summary>
        /// Counter to hold the crumple image number
        /// </summary>
        private int _intCrumplecount = 1;

        /// <summary>
        /// Timer which is used while crumpling
        /// </summary>
        private System.Windows.Threading.DispatcherTimer Crumpletimer;

        /// <summary>
        /// Holds the preview screen index of the list
        /// </summary>
        private int _intPreviewScreenIndex;

        //End of variable declaration

        public ToDoList()
        {
            Strokes = new StrokeCollection();
            InitializeComponent();
            // Runs the CrumpleImagePath setter, which loads the first crumple image and builds the
            // numbered frame pattern.
            CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;
            // Template parts are not reachable in the constructor, so lookups and event wiring
            // wait for the Loaded event.
            this.Loaded += new RoutedEventHandler(ToDoList_Loaded);
        }

        /// <summary>
        /// The Index of the screen where its preview is shown
        /// </summary>
        public int PreviewScreenIndex
        {
            get { return _intPreviewScreenIndex; }
            set { _intPreviewScreenIndex = value; }
        }

        /// <summary>
        /// Holds the no of completed itmes in the List
        /// </summary>
        private int _intCompleteItemsCount;

        /// <summary>
        /// Holds the number of completed items in the list
        /// </summary>
        public int CompleteItemsCount
        {
            // The same counter that checkbox clicks raise and lower and that deleting completed
            // items lowers; HasCompleteItems is derived from it.
            get { return _intCompleteItemsCount; }
            set { _intCompleteItemsCount = value; }
        }

        /// <summary>
        /// Holds all the Items in the List
        /// </summary>
        public List<ToDoListItem> ListToDoItem
        {
            get
            {
                // The value is a List reference: AddToList and btnDelete_Click change the same
                // instance and assign it back, and since the reference is unchanged no property
                // change is raised, which is why they call Items.Refresh afterwards.
                return (List<ToDoListItem>)GetValue(ListToDoItemProperty);
            }
            set
            {
                SetValue(ListToDoItemProperty, value);
            }
        }
        /// <summary>
        /// Indicates whether this List is in The Trash or not
        /// </summary>
        public bool IsTrashed
        {
            get
            {
                return (bool)GetValue(IsTrashedProperty);
            }
            set
            {
                SetValue(IsTrashedProperty, value);
            }
        }
        /// <summary>
        /// Indicates whether the Key Board is shown or not
        /// </summary>
        public bool IsKeyBoard
        {
            get
            {
                // While true, the ink canvas mouse handlers leave EditingMode as it is.
                return (bool)GetValue(KeyBoardProperty);
            }
            set
            {
                SetValue(KeyBoardProperty, value);
            }
        }

        /// <summary>
        /// Holds the font type of the currently selected item
        /// </summary>
        public FontFamily FontType
        {
            get
            {
                return (FontFamily)GetValue(FontTypeProperty);
            }
            set
            {
                // The value must not be null, because its Source is read on the next line.
                SetValue(FontTypeProperty, value);
                // FontWidth follows every font set through this setter, computed from the font's
                // Source text.
                FontWidth = CommonDataFunctions.GetFontSizeFromName(FontType.Source);
            }
        }

        /// <summary>
        /// Holds the font color of the currently selected item
        /// </summary>
        public Brush FontColor
        {
            get
            {
                return (Brush)GetValue(FontColorProperty);
            }
            set
            {
                SetValue(FontColorProperty, value);
            }
        }

        /// <summary>
        /// Finds whether the List is loaded on the Corkboard or preview or Active..
        /// </summary>
        public ListState ToDoListState
        {
            get
            {
                return (ListState)GetValue(ToDoListStateProperty);
            }
            set
            {
                SetValue(ToDoListStateProperty, value);
            }
        }

        /// <summary>
        /// Holds the Editing mode of the individual items in the list
        /// </summary>
        public InkCanvasEditingMode EditingMode
        {
            get
            {
                // Switched between Ink and None by the ink canvas mouse handlers; EraseByStroke is
                // left alone by them.
                return (InkCanvasEditingMode)GetValue(EditingModeProperty);
            }
            set
            {
                SetValue(EditingModeProperty, value);
            }
        }

        /// <summary>
        /// Holds the drawing attributes of the ink
        /// </summary>
        public DrawingAttributes DefaultDrawingAttributes
        {
            get
            {
                return (DrawingAttributes)GetValue(DefaultDrawingAttributesProperty);
            }
            set
            {
                SetValue(DefaultDrawingAttributesProperty, value);
            }
        }

        /// <summary>
        /// Holds the Current Strokes
        /// </summary>
        public StrokeCollection Strokes
        {
            get
            {
                // The editor's ink: selection copies an item's strokes in, AddToList copies them
                // out, and ResetControls replaces them with an empty collection.
                return (StrokeCollection)GetValue(StrokesProperty);
            }
            set
            {
                SetValue(StrokesProperty, value);
            }
        }

        /// <summary>
        /// Holds todo text which has been modified
        /// </summary>
        public string ListText
        {
            get
            {
                return (string)GetValue(ListTextProperty);
            }
            set
            {
                SetValue(ListTextProperty, value);
            }
        }

        /// <summary>
        /// The item the editor is working on: set by the selection handlers, replaced by a new item
        /// when AddToList runs in add mode, and cleared by AddToList and Cancel.
        /// </summary>
        ToDoListItem selectedItem;

        /// <summary>
        /// Moves the edit-mode flag from the old item to the new one; assigning the item that is
        /// already current does nothing, even when its flag has since been cleared.
        /// </summary>
        public ToDoListItem EditItem
        {
            get
            {
                return editItem;
            }
            set
            {
                if (value != editItem)
                {
                    if (editItem != null)
                    {
                        editItem.IsInEditMode = false;
                    }
                    editItem = value;
                    if (editItem != null)
                    {
                        editItem.IsInEditMode = true;
                    }
                }
            }
        }

        /// <summary>
        /// Holds the rotation angle of the list
        /// </summary>
        public double RotateAngle
        {
            // Written by every TransformInk overload so the applied tilt can be read back.
            get
            {
                return (double)GetValue(RotateAngleProperty);
            }
            set
            {
                SetValue(RotateAngleProperty, value);
            }
        }

        /// <summary>
        /// Holds the image of the list
        /// </summary>
        public ImageSource ListImage
        {
            get
            {
                return (ImageSource)GetValue(ListImageProperty);
            }
            set
            {
                SetValue(ListImageProperty, value);
            }
        }


        /// <summary>
        /// ture if the todolist has  been dragged
        /// </summary>
        public bool IsDragged
        {
            get
            {
                return (bool)GetValue(IsDraggedProperty);
            }
            set
            {
                SetValue(IsDraggedProperty, value);
            }
        }

        /// <summary>
        /// ture if the todo has  been selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the has items property.
        /// </summary>
        /// <value>The has items.</value>
        public bool HasItems
        {
            // Set true by AddToList and recomputed from the item count after a delete;
            // SetItemStatus reports it to listeners.
            get
            {
                return (bool)GetValue(HasItemsProperty);
            }
            set
            {
                SetValue(HasItemsProperty, value);
            }
        }

        /// <summary>
        /// Whether List has completed items or not.
        /// </summary>
        public bool HasCompleteItems
        {
            get
            {
                // Only ever assigned as CompleteItemsCount greater than zero by the handlers
                // below.
                return (bool)GetValue(HasCompleteItemsProperty);
            }
            set
            {
                SetValue(HasCompleteItemsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text showing how long ago the list was created.
        /// </summary>
        public string ListCreatedDurationText
        {
            get
            {
                return (string)GetValue(ListCreatedDurationTextProperty);
            }
            set
            {
                SetValue(ListCreatedDurationTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the current font.
        /// </summary>
        public double FontWidth
        {
            get
            {
                return (double)GetValue(FontWidthProperty);
            }
            set
            {
                SetValue(FontWidthProperty, value);
            }
        }


        public void ClearList()
        {
            // Works on the list box found in Loaded, so it needs the control to have loaded.
            spnlItems.Items.Clear();
        }

        /// <summary>
        /// Whether the a List has been crumpled or not.
        /// </summary>
        public bool IsCrumpled
        {

            get
            {
                // Set true when Crumple starts the animation.
                return (bool)GetValue(IsCrumpledProperty);
            }
            set
            {
                SetValue(IsCrumpledProperty, value);
            }
        }
        /// <summary>
        ///  Whether the ToDo is Selected On the Corkboard
        /// </summary>
        public bool IsSelectedOnCorkboard
        {
            get
            {
                return (bool)GetValue(IsSelectedOnCorkboardProperty);
            }
            set
            {
                SetValue(IsSelectedOnCorkboardProperty, value);
            }
        }

        /// <summary>
        /// Returns the current size of the list..
        /// </summary>
        /// <returns></returns>
        public Size GetListSize()
        {
            // Looks the part up by name on each call instead of using the field set in Loaded;
            // when the template holds no element of that name, a zero size is returned.
            ListBox lstItems = (ListBox)this.Template.FindName("spnlItems", this);
            if (lstItems != null)
            {
                return lstItems.RenderSize;
            }
            return new Size(0, 0);
        }
        /// <summary>
        /// Returns the Path of the Crumple images..
        /// </summary>
        public string CrumpleImagePath
        {
            // Returns the frame pattern built by the setter, not the value that was assigned.
            get { return _CrumpleImagePath; }
            set
            {
                // A null assignment is ignored and the previous pattern and image are kept.
                if (value != null)
                {
                    // Keeps only the text after the last slash, so "Images/Crumple.png" becomes
                    // "Crumple.png"; a value without a slash is kept whole.
                    _CrumpleImagePath = value.Substring(value.LastIndexOf("/") + 1);
                    // The first image shown is the unnumbered file, loaded before the name is
                    // lowercased.
                    CrumpleImage = AssignResourceImage(_CrumpleImagePath);
                    // Replace acts on every dot: "Crumple.png" becomes "crumple{0}.png", and frame
                    // 3 later formats to "crumple03.png"; a name with two dots gets two
                    // placeholders, both filled with the same number.
                    _CrumpleImagePath = _CrumpleImagePath.ToLower().Replace(".", "{0}.");
                }
            }
        }


        /// <summary>
        /// Backing field for EditItem; btnCancel_Click and btnAdd_Click clear the item's flag
        /// through it without changing the reference.
        /// </summary>
        ToDoListItem editItem;

        /// <summary>
        /// Returns the image of the ToDo List as required by the ToDoListSmartlet
        /// </summary>
        public ImageSource GetImage(bool ToSetItemSize)
        {
            // The two values are passed crosswise below, so the control is measured, sized and
            // rendered 590 wide by 700 tall.
            double width = 700;
            double height = 590;
            // Switching to the corkboard style and updating layout applies its template before any
            // part is looked up by name.
            this.Style = (Style)this.FindResource("ToDoListTemplateOnCorkboard");
            this.UpdateLayout();
            this.Margin = new Thickness(0, 0, 0, 0);
            this.Measure(new Size(height, width));
            this.Arrange(new Rect(0, 0, height, width));
            this.UpdateLayout();
            this.Height = (int)width;
            this.Width = (int)height;
            this.UpdateLayout();

            // Looked up again because the style change can replace the template, leaving the part
            // found in Loaded detached.
            scvMainTS = (TouchVerticalScroller)this.Template.FindName("scvMainTS", this);
            scvMainTS.ChildSize = new Size(600, 120000);
            scvMainTS.Measure(scvMainTS.ChildSize);
            scvMainTS.UpdateLayout();

            // Angle 0 with scale 1 so the captured image is neither tilted nor shrunk.
            TransformInk(0, 1, 1);
            this.UpdateLayout();

            if (ToSetItemSize)
            {
                // Only the items that can be shown are sized: with 14 items and DisplayItemCount
                // 10, items 0 to 9 get SetItemHeight.
                for (int i = 0; i < ((ListToDoItem.Count < DisplayItemCount) ? ListToDoItem.Count : DisplayItemCount); i++)
                {
                    ListToDoItem[i].SetItemHeight();
                }

                this.UpdateLayout();
            }
            // The bitmap is taken after the final layout pass so item heights and the transform
            // are reflected.
            return CommonControls.Common.GetTargetBitmapBySize(this, (int)height, (int)width);
        }

        /// <summary>
        /// This Method transforms the ink according the todo status
        /// </summary>
        /// <param name="List">Todo object to be scaled</param>
        /// <remarks></remarks>
        /// 
        public void TransformInk(ref ToDoList List)
        {
            // Applies to this control: a zero translation, the default scale, and no rotation,
            // with RotateAngle reset to 0 as well.
            TransformGroup transformGroup = new TransformGroup();
            TranslateTransform transTransform = new TranslateTransform();

            transTransform.X = 0;
            transTransform.Y = 0;
            transformGroup.Children.Add(transTransform);

            ScaleTransform scale = new ScaleTransform();
            scale.ScaleX = DefaultScaleX;
            scale.ScaleY = DefaultScaleY;
            transformGroup.Children.Add(scale);
            RotateTransform rotate = new RotateTransform();

            rotate.Angle = RotateAngle = 0;
            transformGroup.Children.Add(rotate);

            this.RenderTransform = transformGroup;
        }

        /// <summary>
        /// A scale of 0 means the default 0.65; the list then gets a small random tilt.
        /// </summary>
        public void TransformInk(double XScale, double YScale)
        {
            if (XScale == 0) XScale = DefaultScaleX;
            if (YScale == 0) YScale = DefaultScaleY;

            TransformGroup transformGroup = new TransformGroup();
            TranslateTransform transTransform = new TranslateTransform();

            transTransform.X = 0;
            transTransform.Y = 0;
            transformGroup.Children.Add(transTransform);

            ScaleTransform scale = new ScaleTransform();
            scale.ScaleX = XScale;
            scale.ScaleY = YScale;
            transformGroup.Children.Add(scale);
            RotateTransform rotate = new RotateTransform();
            Random rnd = new Random();
            int i;
            // Next(2) returns 0 or 1 and picks the sign, Next(5) returns 0 to 4 degrees, so the
            // tilt is a whole number from -4 to 4; sign -1 with 3 gives -3 degrees.
            if (rnd.Next(2) == 1)
                i = 1;
            else
                i = -1;
            rotate.Angle = RotateAngle = Convert.ToDouble(i * rnd.Next(5));
            transformGroup.Children.Add(rotate);

            // The group applies translate, then scale, then rotate, so rotation is about the
            // origin after scaling.
            this.RenderTransform = transformGroup;
        }

        /// <summary>
        /// Same as the overload above but with a caller-given angle instead of a random one.
        /// </summary>
        public void TransformInk(double angle, double XScale, double YScale)
        {
            if (XScale == 0) XScale = DefaultScaleX;
            if (YScale == 0) YScale = DefaultScaleY;
            TransformGroup transformGroup = new TransformGroup();
            TranslateTransform transTransform = new TranslateTransform();

            transTransform.X = 0;
            transTransform.Y = 0;
            transformGroup.Children.Add(transTransform);

            ScaleTransform scale = new ScaleTransform();
            scale.ScaleX = XScale;
            scale.ScaleY = YScale;
            transformGroup.Children.Add(scale);
            RotateTransform rotate = new RotateTransform();
            rotate.Angle = RotateAngle = angle;
            transformGroup.Children.Add(rotate);

            this.RenderTransform = transformGroup;
        }

        /// <summary>
        /// Used to get the Preview List from the ListCorkboard
        /// </summary>
        /// <param name="todoList"></param>
        /// <param name="NoOfItemsToShow"></param>
        /// <returns></returns>

        public ToDoList GetToDoListFromList(ToDoList todoList, int NoOfItemsToShow)
        {
            // ListObject is taken by reference, so the removals of trashed items below also change
            // the source list's data object.
            ListObject = todoList.ListObject;
            ListCreatedDurationText = todoList.ListCreatedDurationText;
            CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;
            IsTrashed = todoList.IsTrashed;
            PreviewScreenIndex = todoList.PreviewScreenIndex;
            List<ToDoListItem> lstItem = new List<ToDoListItem>();

            // Walks at most DisplayItemCount source items; trashed ones are skipped, so 10 items
            // with 2 trashed yield a preview of 8.
            for (int i = 0; i < ((todoList.ListToDoItem.Count < DisplayItemCount) ? todoList.ListToDoItem.Count : DisplayItemCount); i++)
            {
                var objItem = todoList.ListToDoItem[i];

                if (!objItem.ListItemObject.IsTrashed)
                {
                    // The copy constructor is used, then the display fields are set from the
                    // source item; ItemStrokes is the same collection reference, not a copy.
                    var newItem = new ToDoListItem(objItem);

                    newItem.ItemID = objItem.ItemID;
                    newItem.ItemText = objItem.ItemText;
                    newItem.CompletionStatus = objItem.CompletionStatus;
                    newItem.ItemStrokes = objItem.ItemStrokes;
                    newItem.FontType = objItem.FontType;
                    newItem.FontColor = objItem.FontColor;
                    newItem.ItemHeight = objItem.ItemHeight;
                    lstItem.Add(newItem);
                }
                else
                {
                    // Find returns null when no data object has that Id, and List.Remove of null
                    // returns false without throwing.
                    ToDoItemObject toDoItemObject = ListObject.ItemList.Find((obj) => { return obj.Id == objItem.ListItemObject.Id; });
                    ListObject.ItemList.Remove(toDoItemObject);
                }
            }

            // The preview gets a new list, so later changes to it do not touch the source
            // control's items.
            ListToDoItem = lstItem;
            return this;
        }

        /// <summary>
        /// Get all the Todos which are supposed to display on the corkboard for perticular todo list
        /// </summary>
        /// <param name="todoList">ToDo List Objectrs</param>
        /// <param name="NoOfItemsToShow">Itmes to be displayed for perticular todo</param>
        /// <returns></returns>
        public ToDoList GetToDoListFromListObject(BelreRio.Objects.ToDoListObject todoList, int NoOfItemsToShow)
        {
            // Builds display items from stored data objects, keeping the list's own image and
            // trash state.
            ListObject = todoList;
            IsTrashed = todoList.IsTrashed;
            ListImage = todoList.ListImage;
            List<ToDoListItem> lstItem = new List<ToDoListItem>();
            CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;

            int i = 0;
            if (todoList.ItemList !=null && todoList.ItemList.Count > 0)
            {
                // The window is the first DisplayItemCount data objects; those with Id of 0 or
                // less are skipped but still use a slot, so 10 objects with one unsaved give 9
                // items.
                while (i < ((todoList.ItemList.Count < DisplayItemCount) ? todoList.ItemList.Count : DisplayItemCount))
                {
                    ToDoItemObject toDoItemObject = todoList.ItemList[i];
                    if (toDoItemObject.Id > 0)
                    {
                        var newItem = new ToDoListItem();

                        newItem.ItemID = toDoItemObject.Id;
                        newItem.ItemText = toDoItemObject.Title;
                        newItem.CompletionStatus = toDoItemObject.ItemCompletionStatus;
                        newItem.ItemStrokes = toDoItemObject.Strokes;
                        // The stored font name is turned back into a font resource; AddToList
                        // stores "Futura" for the condensed face, which this lookup receives as
                        // is.
                        newItem.FontType = BelreRio.CommonControls.Common.GetFontResource(toDoItemObject.FontType.ToString());
                        // The stored color string is parsed by ColorConverter, which throws
                        // FormatException when the text is not a recognised color.
                        newItem.FontColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(toDoItemObject.FontColor));
                        newItem.ListItemObject = toDoItemObject;
                        newItem.ItemHeight = toDoItemObject.ItemHeight;
                        lstItem.Add(newItem);
                    }
                    i++;
                }
                ListToDoItem = lstItem;
            }
            else
            {
                // A null or empty item list still leaves ListToDoItem as an empty list, not null.
                ListToDoItem = new List<ToDoListItem>();
            }
            return this;
        }

        /// <summary>
        /// Get the image of the ToDoItems..
        /// </summary>
        /// <param name="objList">ToDoListObject</param>
        /// <param name="ToDoItems">ListtoDoItem</param>
        /// <param name="ToDoItemsCount">Itmes to Display on the todo</param>
        /// <returns>Path of the Image</returns>
        public string ToDoItemListForSmartlet(BelreRio.Objects.ToDoListObject objList, List<ToDoListItem> ToDoItems, int ToDoItemsCount)
        {
            // Renders a stripped-down copy of the list's items into a JPEG for a smartlet and
            // returns the file path; any exception is logged and the static path is returned as it
            // stands, which can be a previous call's path if the failure came early.
            try
            {
                double height = 0;
                double width = 670;
                var ListView = new List<System.Windows.Media.Visual>();
                int index = 0;
                // A new control outside the visual tree; Measure below applies its template so the
                // named parts exist.
                ToDoList objToDoItems = new ToDoList();
                ToDoList objToDoItemsList = objToDoItems.GetToDoListFromListObjectForSmartlet(objList, ToDoItems, ToDoItemsCount);

                // The loader has summed item heights into this shared value; it is raised to at
                // least 670, so five 62-high items (310) still lay out at 670, while twelve (744)
                // keep 744.
                if (BelreRio.CommonControls.Common.HeightofListItemForSmartlet < 670)
                {
                    BelreRio.CommonControls.Common.HeightofListItemForSmartlet = 670;
                }

                objToDoItemsList.Measure(new Size(width, BelreRio.CommonControls.Common.HeightofListItemForSmartlet));
                objToDoItemsList.Arrange(new Rect(0, 0, width, BelreRio.CommonControls.Common.HeightofListItemForSmartlet));
                objToDoItemsList.UpdateLayout();

                // The final image size comes from the laid-out control rather than the requested
                // size.
                height = objToDoItemsList.RenderSize.Height;
                width = objToDoItemsList.RenderSize.Width;

                ListBox ListBoxItems = objToDoItemsList.Template.FindName("spnlItems", objToDoItemsList) as ListBox;
                Grid gridToAddItems = new Grid();

                StackPanel mainPanel = new StackPanel();
                gridToAddItems.Children.Add(mainPanel);
                for (index = 0; index < ListBoxItems.Items.Count; index++)
                {
                    // A copy is added because an element can have only one parent and the
                    // originals belong to the list box.
                    ToDoListItem itemToAdd = new ToDoListItem(ListBoxItems.Items[index] as ToDoListItem);
                    var myBrush = new ImageBrush(CommonDataFunctions.GetNoteImageSource(new Uri("pack://application:,,,/Images/todo_list_bg.png")));
                    myBrush.Stretch = Stretch.Fill;
                    myBrush.TileMode = TileMode.Tile;
                    myBrush.ViewportUnits = BrushMappingMode.Absolute;
                    mainPanel.Width = width;
                    mainPanel.Children.Add(itemToAdd);
                    mainPanel.UpdateLayout();
                    // The background image tiles every 62 units down the panel, matching the
                    // smallest item height that AddToList assigns.
                    myBrush.Viewport = new Rect(0, 0, width, 62);

                    // The brush is rebuilt and reassigned on every pass; only the last one stays
                    // on the panel.
                    mainPanel.Background = myBrush;
                }

                gridToAddItems.Measure(new Size(width, height));
                gridToAddItems.Arrange(new Rect(0, 0, width, height));
                gridToAddItems.UpdateLayout();
                ListView.Add(gridToAddItems);
                // Stored in shared statics so other code can read the size of the most recent
                // smartlet image.
                BelreRio.CommonControls.Common.HeightofListItemForSmartlet = height;
                BelreRio.CommonControls.Common.WidthofListItemForSmartlet = width;

                if (!System.IO.Directory.Exists(CommonDataFunctions.strSmartLetImagePath))
                {
                    System.IO.Directory.CreateDirectory(CommonDataFunctions.strSmartLetImagePath);
                }
                // The default file name is "ImageList_" plus the list Id, for example
                // "ImageList_7.jpg" in the smartlet folder.
                strPath = CommonDataFunctions.strSmartLetImagePath + "\\ImageList_" + objList.Id.ToString() + ".jpg";
                int iCounter = 1;
                // If the old file cannot be deleted, the returned path is an alternative numbered
                // name instead.
                strPath = DeleteSmartLetImage(strPath, iCounter, objList.Id.ToString());


                // The list holds just the one grid, so a single image is written.
                foreach (System.Windows.Media.Visual visItems in ListView)
                {
                    BelreRio.CommonControls.Common.GetBitMapFromVisualForSmartlet(visItems, width, height, strPath);
                }
               
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
            return strPath;
        }
        private static string strPath = string.Empty;
        /// <summary>
        /// This function Deletes the Smartlet Image
        /// </summary>
        /// <param name="strPath1">
        /// Path of the image to delete
        /// </param>
        /// <param name="Count">
        /// Used to form dynamic image Name, helps on increamenting naming..
        /// </param>
        /// <param name="ID">
        /// Required for dynamic image Name
        /// </param>
        /// <returns>
        /// Final Path to which the image needs to be saved
        /// </returns>
        private static string DeleteSmartLetImage(string strPath1, int Count, string ID)
        {
            // Sets the static path before each delete attempt, so whichever call runs last decides
            // the result; the recursive call's return value is not needed because the static field
            // carries it.
            try
            {
                strPath = strPath1;
                if (System.IO.File.Exists(strPath1))
                {
                    System.IO.File.Delete(strPath1);
                }
            }
            catch (Exception ex)
            {
                // Only an IOException, as when the file is in use, leads to another name:
                // "ImageList_7.jpg" locked gives "ImageList1_7.jpg", then "ImageList2_7.jpg", and
                // so on; other exceptions leave the path that was tried.
                if (ex is System.IO.IOException)
                {
                    strPath1 = CommonDataFunctions.strSmartLetImagePath + "\\ImageList" + Count + "_" + ID + ".jpg";
                    Count++;
                    DeleteSmartLetImage(strPath1, Count, ID);
                }
            }
            return strPath;
        }

        /// <summary>
        /// Used to get the Preview List from listcorkboard control
        /// </summary>
        /// <param name="todoList"></param>
        /// <param name="NoOfItemsToShow"></param>
        /// <returns></returns>

        public ToDoList GetToDoListFromListObjectForSmartlet(BelreRio.Objects.ToDoListObject todoList, List<ToDoListItem> ToDoItems, int NoOfItemsToShow)
        {
            // Chooses where the items come from using the static IsItemDeleted and IsItemAdded
            // flags, which any instance's add or delete buttons set; && binds tighter than || in
            // the conditions below.
            ListObject = todoList;
            IsTrashed = todoList.IsTrashed;
            ListImage = todoList.ListImage;
            List<ToDoListItem> lstItem = new List<ToDoListItem>();
            CrumpleImagePath = CommonDataFunctions.CrumpleImagePath;
            int i = 0;
            BelreRio.CommonControls.Common.HeightofListItemForSmartlet = 0;

            // Items are only added, nothing deleted, so they are rebuilt from the data objects;
            // NoOfItemsToShow must not exceed ItemList.Count because the index is not checked.
            if (ToDoItems != null && !IsItemDeleted && IsItemAdded)
            {
                for (; i < NoOfItemsToShow; i++)
                {
                    ToDoItemObject toDoItemObject = todoList.ItemList[i];
                    if (toDoItemObject.Id > 0)
                    {
                        var newItem = new ToDoListItem();

                        newItem.ItemID = toDoItemObject.Id;
                        newItem.ItemText = toDoItemObject.Title;
                        newItem.CompletionStatus = toDoItemObject.ItemCompletionStatus;
                        newItem.ItemStrokes = toDoItemObject.Strokes;
                        newItem.FontType = BelreRio.CommonControls.Common.GetFontResource(toDoItemObject.FontType.ToString());
                        newItem.FontColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(toDoItemObject.FontColor));
                        newItem.ListItemObject = toDoItemObject;
                        newItem.ItemHeight = newItem.ListItemObject.ItemHeight;
                        BelreRio.CommonControls.Common.HeightofListItemForSmartlet = BelreRio.CommonControls.Common.HeightofListItemForSmartlet + newItem.ItemHeight;
                        newItem.UpdateLayout();
                        lstItem.Add(newItem);
                    }
                }

            }
            else if (ToDoItems != null && (IsItemDeleted || IsItemAdded))
            {
                foreach (ToDoListItem item in ToDoItems)
                {
                    ToDoListItem newItem = item;
                    BelreRio.CommonControls.Common.HeightofListItemForSmartlet = BelreRio.CommonControls.Common.HeightofListItemForSmartlet + newItem.ItemHeight;
                    newItem.UpdateLayout();
                    lstItem.Add(newItem);
                }
            }
            else if (!IsItemDeleted && IsItemAdded || !todoList.IsSmartLetExists)
            {
                for (; i < NoOfItemsToShow; i++)
                {
                    ToDoItemObject toDoItemObject = todoList.ItemList[i];
                    if (toDoItemObject.Id > 0)
                    {
                        var newItem = new ToDoListItem();

                        newItem.ItemID = toDoItemObject.Id;
                        newItem.ItemText = toDoItemObject.Title;
                        newItem.CompletionStatus = toDoItemObject.ItemCompletionStatus;
                        newItem.ItemStrokes = toDoItemObject.Strokes;
                        newItem.FontType = BelreRio.CommonControls.Common.GetFontResource(toDoItemObject.FontType.ToString());
                        newItem.FontColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(toDoItemObject.FontColor));
                        newItem.ListItemObject = toDoItemObject;
                        newItem.ItemHeight = newItem.ListItemObject.ItemHeight;
                        BelreRio.CommonControls.Common.HeightofListItemForSmartlet = BelreRio.CommonControls.Common.HeightofListItemForSmartlet + newItem.ItemHeight;
                        newItem.UpdateLayout();
                        lstItem.Add(newItem);
                    }
                }
            }
            else if (!IsItemDeleted && !IsItemAdded || todoList.IsSmartLetExists)
            {
                for (; i < NoOfItemsToShow; i++)
                {
                    ToDoItemObject toDoItemObject = todoList.ItemList[i];
                    if (toDoItemObject.Id > 0)
                    {
                        var newItem = new ToDoListItem();

                        newItem.ItemID = toDoItemObject.Id;
                        newItem.ItemText = toDoItemObject.Title;
                        newItem.CompletionStatus = toDoItemObject.ItemCompletionStatus;
                        newItem.ItemStrokes = toDoItemObject.Strokes;
                        newItem.FontType = BelreRio.CommonControls.Common.GetFontResource(toDoItemObject.FontType.ToString());
                        newItem.FontColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(toDoItemObject.FontColor));
                        newItem.ListItemObject = toDoItemObject;
                        newItem.ItemHeight = newItem.ListItemObject.ItemHeight;
                        BelreRio.CommonControls.Common.HeightofListItemForSmartlet = BelreRio.CommonControls.Common.HeightofListItemForSmartlet + newItem.ItemHeight;
                        newItem.UpdateLayout();
                        lstItem.Add(newItem);
                    }
                }
            }
            ListToDoItem = lstItem;
            return this;
        }

        /// <summary>
        /// Delegate to hold List Controls set font method
        /// </summary>
        /// <param name="Font"></param>
        public delegate void setListFont(string Font);

        /// <summary>
        /// Raised on selection with the item's stored font name, so a font picker elsewhere can
        /// match the editor.
        /// </summary>
        public event setListFont SetListFont;

        public delegate void setItemColor(string FontColor);

        /// <summary>
        /// Raised on selection with the item's stored color text.
        /// </summary>
        public event setItemColor SetItemFontColor;

        public delegate void setItemStatus(bool IfItemsPresent);

        /// <summary>
        /// Raised after adding or deleting, passing whether the list now has items.
        /// </summary>
        public event setItemStatus SetItemStatus;

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Raises CrumpleImageChanged with the given property name when anyone has subscribed.
        /// </summary>
        private void OnCrumpleImageChanged(string propName)
        {
            if (CrumpleImageChanged != null)
            {
                CrumpleImageChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Event raised when the crumple image is changed
        /// </summary>
        public event PropertyChangedEventHandler CrumpleImageChanged;

        #endregion //INotifyPropertyChanged implementation

        /// <summary>
        /// Starts the crumpling animation of the ToDoList
        /// </summary>
        public void Crumple()
        {
            // Shows the unnumbered image first, then the timer swaps in frames 01 to 10 at 80 ms
            // each and finishes on the eleventh tick, about 880 ms after starting.
            CrumpleImage =AssignResourceImage(CrumpleImagePath.Replace("{0}", ""));
            Crumpletimer = new DispatcherTimer();
            Crumpletimer.Interval = new System.TimeSpan(0, 0, 0, 0, 80);
            Crumpletimer.IsEnabled = true;
            // The timer is enabled before the handler is attached, which is harmless because the
            // first tick comes only after the interval.
            Crumpletimer.Tick += new EventHandler(Crumpletimer_Tick);
            IsCrumpled = true;
            _intCrumplecount = 1;
        }

        /// <summary>
        /// Get the Crumple Image...
        /// </summary>
        /// <param name="relPath">Name of the Crumple Image</param>
        /// <returns></returns>
        private ImageSource AssignResourceImage(string relPath)
        {
            // Loads the named file from the application's Images folder as a BitmapImage.
            ImageSource bmi = new BitmapImage(new Uri(@"pack://application:,,/Images/" + relPath));
            return bmi;
        }

        #region CrumpleEnvet

        /// <summary>
        /// Raised once per Crumple call, after the last frame, with this control as sender.
        /// </summary>
        public delegate void crumpleComplete(object sender);

        /// <summary>
        /// Occurs when crumple is complete..
        /// </summary>
        public event crumpleComplete CrumpleComplete;

        #endregion

        void txtItem_LostFocus(object sender, RoutedEventArgs e)
        {
            // Puts the placeholder text back when the editor is left with no text and no ink, but
            // only while no list item is selected, so an item being edited keeps its blank text.
            if (txtItem.Text.Trim() == string.Empty && icnv.Strokes.Count == 0)
            {
                if (spnlItems.SelectedItems != null)
                {
                    if (spnlItems.SelectedItems.Count == 0)
                    {
                        txtItem.Text = this.FindResource("Common_NewListItem").ToString();
                        btnAdd.IsEnabled = true;
                    }
                }
                else
                {
                    txtItem.Text = this.FindResource("Common_NewListItem").ToString();
                    btnAdd.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Incrementally move the Crumple images....
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Crumpletimer_Tick(object sender, EventArgs e)
        {
            // Counts below 10 get a leading zero, so the pattern "crumple{0}.png" yields
            // "crumple01.png" through "crumple10.png".
            if (_intCrumplecount < 11)
            {
                CrumpleImage = AssignResourceImage(string.Format(CrumpleImagePath, ((_intCrumplecount < 10) ? string.Format("0{0}", _intCrumplecount) : _intCrumplecount.ToString())));
                _intCrumplecount += 1;
            }
            else
            {
                // Stopping and nulling the timer makes completion fire only once for each timer.
                if (Crumpletimer != null)
                {
                    Crumpletimer.Stop();
                    Crumpletimer = null;
                    if (CrumpleComplete != null)
                    {
                        CrumpleComplete(this);
                    }
                }
            }
        }
        #region Upadate:Crumple,Add,Delete

        #region ToDoControl Events
        /// <summary>
        /// Event raised at the load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ToDoList_Loaded(object sender, RoutedEventArgs e)
        {
            // If the list box is not found yet, layout is forced so the template is applied and
            // the lookup is tried once more.
            spnlItems = (ListBox)this.Template.FindName("spnlItems", this);
            if (spnlItems == null)
            {
                this.Measure(this.RenderSize);
                this.UpdateLayout();
                spnlItems = (ListBox)this.Template.FindName("spnlItems", this);
            }
            btnAdd = (Button)this.Template.FindName("btnAdd", this);
            btnDelete = (Button)this.Template.FindName("btnDelete", this);
            btnCancel = (Button)this.Template.FindName("btnCancel", this);
            txtItem = (TextBox)this.Template.FindName("txtItem", this);
            icnv = (InkCanvas)this.Template.FindName("inkCanvas", this);

            scvMainTS = (TouchVerticalScroller)this.Template.FindName("scvMainTS", this);
            scvMainTS.ButtomScrollOffSet = 400;
            // Same child size as GetImage uses, measured right away so the scroller starts with
            // it.
            scvMainTS.ChildSize = new Size(600, 120000);
            scvMainTS.Measure(scvMainTS.ChildSize);
            Grid grdDelete_AddButtons = (Grid)this.Template.FindName("grdDeleteAddButtonContainer", this);
            // All editor behaviour depends on these handlers, which is why the methods below need
            // Loaded to have run.
            btnAdd.Click += new RoutedEventHandler(btnAdd_Click);
            btnDelete.Click += new RoutedEventHandler(btnDelete_Click);
            btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            spnlItems.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(spnlItems_PreviewMouseLeftButtonUp);
            txtItem.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(txtItem_PreviewMouseDown);
            txtItem.LostFocus += new RoutedEventHandler(txtItem_LostFocus);
            icnv.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(icnv_PreviewMouseDown);
            icnv.MouseEnter += new System.Windows.Input.MouseEventHandler(icnv_MouseEnter);
            icnv.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(icnv_MouseLeftButtonUp);
            txtItem.TextChanged += new TextChangedEventHandler(txtItem_TextChanged);
            icnv.StrokeCollected += new InkCanvasStrokeCollectedEventHandler(icnv_StrokeCollected);
            icnv.StrokeErased += new RoutedEventHandler(icnv_StrokeErased);
            defaultText = this.FindResource("Common_NewListItem").ToString();

        }

        void icnv_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the mouse returns the canvas to drawing unless the keyboard is shown or
            // the eraser is active.
            if (!IsKeyBoard && EditingMode != InkCanvasEditingMode.EraseByStroke)
            {
                EditingMode = InkCanvasEditingMode.Ink;
            }
        }

        void icnv_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering with the left button held sets None, so a press that began outside the
            // canvas draws nothing; entering with it released allows drawing.
            if (!IsKeyBoard && EditingMode != InkCanvasEditingMode.EraseByStroke)
            {
                if (e.LeftButton == MouseButtonState.Released)
                {
                    EditingMode = InkCanvasEditingMode.Ink;
                }
                else
                { EditingMode = InkCanvasEditingMode.None; }
            }
        }

        void icnv_StrokeErased(object sender, RoutedEventArgs e)
        {
            // Enables add first, then disables it only when the erase left no strokes and the text
            // is blank.
            btnAdd.IsEnabled = true;
            if (((InkCanvas)e.Source).Strokes.Count == 0 && txtItem.Text.Trim() == string.Empty)
            {
                btnAdd.IsEnabled = false;
            }
        }

        void icnv_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            btnAdd.IsEnabled = true;
        }

        void txtItem_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Add is enabled whenever there is non-blank text or ink; the placeholder text counts
            // as text here.
            if (txtItem.Text.Trim() == string.Empty && icnv.Strokes.Count == 0)
            {
                btnAdd.IsEnabled = false;
            }
            else
            {
                btnAdd.IsEnabled = true;
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel returns the editor to add mode; the edit flag is cleared on the item but
            // editItem still points to it.
            Cancel();
            if (editItem != null)
            {
                editItem.IsInEditMode = false;
            }
        }

        void icnv_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Pressing the canvas or the text box clears the placeholder so the user starts from
            // an empty editor.
            ClearText();
        }

        void txtItem_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearText();
        }

        /// <summary>
        /// Selection changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void spnlItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A scroll gesture drops the selection instead of loading an item into the editor.
            if (CommonDataFunctions.HasScrolled)
            {
                spnlItems.SelectedItem = null;
            }
            else
            {
                if (spnlItems.SelectedItems.Count == 1)
                {
                    selectedItem = (ToDoListItem)spnlItems.SelectedItem;
                }
                else if (spnlItems.SelectedItems.Count > 1)
                {
                    // With several items selected, only the last entry is kept and the rest
                    // cleared, so the editor works on one item.
                    selectedItem = (ToDoListItem)spnlItems.SelectedItems[spnlItems.SelectedItems.Count - 1];
                    spnlItems.SelectedItems.Clear();
                }
                if (selectedItem != null)
                {
                    // Reselects the kept item after the Clear above removed it.
                    spnlItems.SelectedItem = selectedItem;
                    if (selectedItem.ItemStrokes != null)
                    {
                        // A new collection with the same Stroke objects is given to the editor, so
                        // drawing or erasing there leaves the item's collection unchanged until
                        // AddToList copies it back.
                        StrokeCollection sc = new StrokeCollection();
                        sc.Add(selectedItem.ItemStrokes);
                        Strokes = sc;
                    }
                    if (SetListFont != null)
                    {
                        SetListFont(selectedItem.ListItemObject.FontType);
                    }
                    if (SetItemFontColor != null)
                    {
                        SetItemFontColor(selectedItem.ListItemObject.FontColor);
                    }
                    txtItem.Text = selectedItem.ItemText;
                    FontType = selectedItem.FontType;
                    FontColor = selectedItem.FontColor;
                    // The update caption is what AddToList checks to edit this item instead of
                    // adding a new one.
                    btnAdd.Content = this.FindResource("ToDo_btnAdd_Update").ToString();
                    btnCancel.Visibility = Visibility.Visible;
                }
            }
        }


        void spnlItems_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //if item has scrolled skip selection..
            if (CommonDataFunctions.HasScrolled && !(e.OriginalSource is CheckBox))
                return;

            // To check if Check box IsChecked property..

            if (e.OriginalSource is CheckBox)
            {
                CheckBox chk = (CheckBox)e.OriginalSource;
                // The release must fall strictly inside the checkbox, so a press that slides off
                // it is not counted.
                Point pnt = Mouse.GetPosition(chk);
                if (pnt.X > 0 && pnt.X < chk.RenderSize.Width && pnt.Y > 0 && pnt.Y < chk.RenderSize.Height)
                {
                    // This preview event runs before the checkbox toggles itself, so an unchecked
                    // box is about to become checked: with 2 complete, clicking an unchecked box
                    // makes 3.
                    if (!chk.IsChecked.Value)
                    {
                        _intCompleteItemsCount = _intCompleteItemsCount + 1;
                    }
                    else
                    {
                        _intCompleteItemsCount = _intCompleteItemsCount - 1;
                    }
                    HasCompleteItems = _intCompleteItemsCount > 0 ? true : false;
                }
                // Returning keeps a checkbox click from loading the item into the editor.
                return;
            }

            if (spnlItems.SelectedItems.Count == 1)
            {
                selectedItem = (ToDoListItem)spnlItems.SelectedItem;
            }
            else if (spnlItems.SelectedItems.Count > 1)
            {
                selectedItem = (ToDoListItem)spnlItems.SelectedItems[spnlItems.SelectedItems.Count - 1];
                spnlItems.SelectedItems.Clear();
            }

            if (selectedItem != null)
            {
                spnlItems.SelectedItem = selectedItem;
                // EditItem moves the edit flag from any previous item to this one.
                EditItem = selectedItem;
                // Set directly as well because EditItem's setter does nothing when the same item
                // is chosen again after Cancel or Add cleared its flag.
                selectedItem.IsInEditMode = true;
                if (selectedItem.ItemStrokes != null)
                {
                    StrokeCollection sc = new StrokeCollection();
                    sc.Add(selectedItem.ItemStrokes);
                    Strokes = sc;
                }
                if (SetListFont != null)
                {
                    SetListFont(selectedItem.ListItemObject.FontType);
                }
                if (SetItemFontColor != null)
                {
                    SetItemFontColor(selectedItem.ListItemObject.FontColor);
                }
                txtItem.Text = selectedItem.ItemText;
                FontType = selectedItem.FontType;
                FontColor = selectedItem.FontColor;
                btnAdd.Content = this.FindResource("ToDo_btnAdd_Update").ToString();
                // Unlike the selection-changed path, this also enables add, since a selected item
                // always has content to update.
                btnAdd.IsEnabled = true;
                btnCancel.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Deletes the Completed Tasks..
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (ListToDoItem != null)
            {
                int count = ListToDoItem.Count;
                List<ToDoListItem> lstItems = new List<ToDoListItem>();
                // Refers to the same list instance as ListToDoItem, so removals change it in
                // place.
                lstItems = ListToDoItem;
                bool isSelectedItem = false;
                for (int i = 0; i < count; i++)
                {
                    if (lstItems[i].CompletionStatus)
                    {
                        // Find runs the lambda before the loop moves on, so lstItems[i] is the
                        // item being examined; the data object is only marked trashed, not
                        // removed.
                        ToDoItemObject toDoItemObject = ListObject.ItemList.Find((obj) => { return lstItems[i].ListItemObject.Id == obj.Id; });
                        if (toDoItemObject != null)
                        {
                            toDoItemObject.IsTrashed = true;
                        }

                        if (lstItems[i] == selectedItem)
                        {
                            isSelectedItem = true;
                        }

                        // After RemoveAt the next item slides into index i, so i and count are
                        // both lowered; for [A done, B, C done] the loop removes A, checks B at
                        // index 0, then removes C.
                        lstItems.RemoveAt(i);
                        count -= 1;
                        i -= 1;
                        _intCompleteItemsCount = _intCompleteItemsCount - 1;
                    }
                }

                ListToDoItem = lstItems;
                // Refresh is needed because the same list instance was assigned back and raises no
                // change.
                spnlItems.Items.Refresh();
                spnlItems.UpdateLayout();
                HasItems = ListToDoItem.Count > 0 ? true : false;
                if (SetItemStatus != null)
                {
                    SetItemStatus(HasItems);
                }

                // If the item open in the editor was deleted, the editor returns to add mode.
                if (isSelectedItem)
                {
                    ResetControls();
                }
                scvMainTS.AdjustScrollPosition();
            }
            HasCompleteItems = _intCompleteItemsCount > 0 ? true : false;
            // Set even when there is no list; the smartlet loader reads it to choose its item
            // source.
            IsItemDeleted = true;
        }
        /// <summary>
        /// Static, so one flag is shared by all lists and read by
        /// GetToDoListFromListObjectForSmartlet.
        /// </summary>
        public static bool IsItemDeleted = false;
        public static bool IsItemAdded = false;




        /// <summary>
        /// Add button Click... 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Set before any checks, so even an ignored click marks an addition for the smartlet
            // loader.
            IsItemAdded = true;
            // While the email control is open, the click only takes effect if the canvas, text box
            // or add button has focus.
            if (BelreRio.CommonControls.Common.IsEmailControlOpen == false || (BelreRio.CommonControls.Common.IsEmailControlOpen == true && (icnv.IsFocused || txtItem.IsFocused || btnAdd.IsFocused)))
            {
                AddToList();
                // Re-measures the scroller so its extent reflects the added or changed item.
                scvMainTS.Measure(scvMainTS.ChildSize);
                if (editItem != null)
                {
                    editItem.IsInEditMode = false;
                }
            }
        }

        /// <summary>
        /// Adding the List...
        /// </summary>
        public void AddToList()
        {
            // The button caption decides the mode: the plain add caption starts a new item, while
            // the update caption set on selection edits selectedItem in place.
            if (btnAdd.Content.ToString() == this.FindResource("ToDo_btnAdd").ToString())
            {
                selectedItem = new ToDoListItem();
            }
            if (txtItem.Text.Trim() == "" && Strokes.Count == 0)
            {
                // With no text and no ink nothing changes; a new item created just above is simply
                // dropped.
                return;
            }
            selectedItem.ItemText = txtItem.Text.Trim();
            if (Strokes != null)
            {
                // Copies the editor's strokes into a new collection, so ResetControls replacing
                // Strokes does not empty the item's ink.
                StrokeCollection sc = new StrokeCollection();
                sc.Add(Strokes);
                selectedItem.ItemStrokes = sc;
            }
            selectedItem.CompletionStatus = selectedItem.CompletionStatus;
            selectedItem.FontType = FontType;
            selectedItem.FontColor = FontColor;
            selectedItem.ListItemObject.Author = CommonDataFunctions.familyID;
            // Takes the font name after '#' in the font Source: "./Fonts/#Futura-Condensed-Normal"
            // gives "Futura-Condensed-Normal", stored as "Futura"; with no '#', IndexOf returns -1
            // and the whole Source is kept.
            string fontToSave = (selectedItem.FontType.Source.Substring(selectedItem.FontType.Source.IndexOf(@"#") + 1));
            selectedItem.ListItemObject.FontType = (fontToSave == "Futura-Condensed-Normal") ? "Futura" : fontToSave;
            selectedItem.ListItemObject.ItemCompletionStatus = selectedItem.CompletionStatus;
            selectedItem.ListItemObject.Strokes = selectedItem.ItemStrokes;
            selectedItem.ListItemObject.Title = selectedItem.ItemText;
            selectedItem.ListItemObject.Id = selectedItem.ItemID;
            // A SolidColorBrush formats as "#AARRGGBB", which ColorConverter parses again when the
            // list is loaded.
            selectedItem.ListItemObject.FontColor = selectedItem.FontColor.ToString();

            if (btnAdd.Content.ToString() == this.FindResource("ToDo_btnAdd").ToString())
            {
                List<ToDoListItem> lstItems = new List<ToDoListItem>();
                // The same list instance as ListToDoItem; a loader must have set it before an add.
                lstItems = ListToDoItem;
                lstItems.Add(selectedItem);

                // A list whose data object has no item list yet gets one here before the first
                // add.
                if (ListObject.ItemList == null)
                {
                    ListObject.ItemList = new List<ToDoItemObject>();
                }
                ListObject.ItemList.Add(selectedItem.ListItemObject);

                ListToDoItem = lstItems;
                // Refresh shows the new item because assigning the same list back raises no
                // change.
                spnlItems.Items.Refresh();
                selectedItem.UpdateLayout();
                Storyboard storyboard = (Storyboard)this.FindResource("OnlistBoxItemClick");
                // The item template must be applied first, hence the UpdateLayout, so "grdItem"
                // can be found for the storyboard.
                storyboard.Begin((Grid)selectedItem.Template.FindName("grdItem", selectedItem), true);
                scvMainTS.ScrollToLastElement();
            }
            // NaN lets the item size to its content, then the height is snapped to 62, 124 or 186:
            // a rendered 40 gives 62, 100 gives 124, and 150 gives 186.
            selectedItem.Height = double.NaN;
            selectedItem.UpdateLayout();
            if (selectedItem.RenderSize.Height > 62)
            {
                selectedItem.Height = selectedItem.RenderSize.Height <= 124 ? 124 : 186;
            }
            else
            {
                selectedItem.Height = 62;
            }
            // The snapped height is saved on the data object, where the smartlet loader sums it.
            selectedItem.ListItemObject.ItemHeight = selectedItem.Height;
            HasItems = true;
            if (selectedItem != null)
            {
                // Clearing the selection ends the edit so the next click starts fresh.
                selectedItem = null;
                spnlItems.SelectedItem = null;
            }
            if (SetItemStatus != null)
            {
                SetItemStatus(HasItems);
            }
            ResetControls();
        }

        /// <summary>
        /// Cancels any updation made in the items.
        /// </summary>

        private void Cancel()
        {
            // Drops the current selection and returns the editor to add mode without saving.
            if (selectedItem != null)
            {
                selectedItem = null;
                spnlItems.SelectedItem = null;
            }
            ResetControls();
        }

        public void ClearText()
        {
            string str = this.FindResource("Common_NewListItem").ToString();
            // Only the placeholder is cleared, compared trimmed and ignoring case; real text is
            // kept.
            if (this.txtItem.Text.Trim().ToLower() == str.ToLower())
            {
                this.txtItem.Text = string.Empty;
            }
        }
        #endregion

        private void BindStrokes()
        {
            InkCanvas icItems = (InkCanvas)this.Template.FindName("inkCanvas", this);
            // Pushes the canvas strokes to the source of its Strokes binding.
            System.Windows.Data.BindingExpression bind = icItems.GetBindingExpression(InkCanvas.StrokesProperty);
            bind.UpdateSource();
        }

        public void RefreshList()
        {
            // Needed after ListToDoItem's items change inside the same list instance.
            spnlItems.Items.Refresh();
        }

        public void ResetControls()
        {
            // Puts the editor in add mode: the add caption is what AddToList checks, and the
            // placeholder text and empty ink are restored.
            btnCancel.Visibility = Visibility.Collapsed;
            btnAdd.Content = this.FindResource("ToDo_btnAdd").ToString();
            txtItem.Text = this.FindResource("Common_NewListItem").ToString();
            StrokeCollection sc = new StrokeCollection();
            Strokes = sc;
        }

        /// <summary>
        /// Removes all the items that are trashed
        /// </summary>
        public void RemoveTrashedItemsAfterSave()
        {
            // Purges data objects marked trashed by btnDelete_Click; for [A trashed, B, C trashed]
            // the same step-back removal leaves [B].
            int count = ListObject.ItemList.Count;
            for (int i = 0; i < count; i++)
            {
                if (ListObject.ItemList[i].IsTrashed)
                {
                    ListObject.ItemList.RemoveAt(i);
                    i--;
                    count--;
                }
            }
        }
        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty ListTextProperty = DependencyProperty.Register("ListText", typeof(string), typeof(ToDoList));
        /// <summary>
        /// This default collection is shared by every instance, which is why the constructor
        /// assigns each control its own.
        /// </summary>
        public static readonly DependencyProperty StrokesProperty = DependencyProperty.Register("Strokes", typeof(StrokeCollection), typeof(ToDoList), new PropertyMetadata(new StrokeCollection()));
        /// <summary>
        /// The default font resource is fetched once, when the type is set up.
        /// </summary>
        public static readonly DependencyProperty FontTypeProperty = DependencyProperty.Register("FontType", typeof(FontFamily), typeof(ToDoList), new PropertyMetadata(BelreRio.CommonControls.Common.GetFontResource("Arial")));
        public static readonly DependencyProperty EditingModeProperty = DependencyProperty.Register("EditingMode", typeof(InkCanvasEditingMode), typeof(ToDoList));
        /// <summary>
        /// The default DrawingAttributes instance is shared by all controls until
        /// one sets its own.
        /// </summary>
        public static readonly DependencyProperty DefaultDrawingAttributesProperty = DependencyProperty.Register("DefaultDrawingAttributes", typeof(DrawingAttributes), typeof(ToDoList), new PropertyMetadata(new DrawingAttributes()));
        public static readonly DependencyProperty ToDoListStateProperty = DependencyProperty.Register("ToDoListState", typeof(ListState), typeof(ToDoList));
        /// <summary>
        /// No default, so ListToDoItem is null until a loader or caller sets it; btnDelete_Click
        /// checks for that, AddToList does not.
        /// </summary>
        public static readonly DependencyProperty ListToDoItemProperty = DependencyProperty.Register("ListToDoItem", typeof(List<ToDoListItem>), typeof(ToDoList));
        public static readonly DependencyProperty IsDraggedProperty = DependencyProperty.Register("IsDragged", typeof(bool), typeof(ToDoList));
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ToDoList));
        public static readonly DependencyProperty HasItemsProperty = DependencyProperty.Register("HasItems", typeof(bool), typeof(ToDoList));
        /// <summary>
        /// Registered under the name "IsKeyBoard" to match the CLR property that wraps it.
        /// </summary>
        public static readonly DependencyProperty KeyBoardProperty = DependencyProperty.Register("IsKeyBoard", typeof(bool), typeof(ToDoList));
        public static readonly DependencyProperty ListCreatedDurationTextProperty = DependencyProperty.Register("ListCreatedDurationText", typeof(string), typeof(ToDoList));
        public static readonly DependencyProperty FontWidthProperty = DependencyProperty.Register("FontWidth", typeof(double), typeof(ToDoList));
        /// <summary>
        /// CrumpleImage's CLR wrapper is private, but the property is registered publicly, so the
        /// template can bind to it.
        /// </summary>
        public static readonly DependencyProperty CrumpleImageProperty = DependencyProperty.Register("CrumpleImage", typeof(ImageSource), typeof(ToDoList));
        public static readonly DependencyProperty IsCrumpledProperty = DependencyProperty.Register("IsCrumpled", typeof(bool), typeof(ToDoList));
        public static readonly DependencyProperty IsTrashedProperty = DependencyProperty.Register("IsTrashed", typeof(bool), typeof(ToDoList));
        public static readonly DependencyProperty FontColorProperty = DependencyProperty.Register("FontColor", typeof(Brush), typeof(ToDoList));
        public static readonly DependencyProperty HasCompleteItemsProperty = DependencyProperty.Register("HasCompleteItems", typeof(bool), typeof(ToDoList));
        public static readonly DependencyProperty IsSelectedOnCorkboardProperty = DependencyProperty.Register("IsSelectedOnCorkboard", typeof(bool), typeof(ToDoList));
        public static readonly DependencyProperty RotateAngleProperty = DependencyProperty.Register("RotateAngle", typeof(double), typeof(ToDoList));
        public static readonly DependencyProperty ListImageProperty = DependencyProperty.Register("ListImage", typeof(ImageSource), typeof(ToDoList));

        #endregion

        /// <summary>
        /// States in which a list can be shown
        /// </summary>
        public enum ListState
        {
            /// <summary>
            /// Explicit numbers fix each state's value, so reordering the members does not change
            /// them.
            /// </summary>
            LoadedOnCorkboard = 0,
            Preview = 1,
            Active = 2,
            EmailAttachment = 3,
        }

    }
}
