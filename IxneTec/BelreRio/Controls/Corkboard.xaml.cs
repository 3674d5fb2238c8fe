using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using BelreRio.Classes;
using BelreRio.CommonControls;
using BelreRio.DAL.Common;
using BelreRio.Objects;
using ControlImage;
using LorvoVan.Common;

namespace BelreRio.Controls
{
    /// <summary>
    /// The board of the large view. It shows every note and to-do list that is not trashed as a
    /// ControlStructure, pinned on the canvas (dragged, pinch-scaled, positions saved) or in the
    /// grid list (filtered by type). Items are trashed by dragging them onto the trash, where
    /// they crumple; a line drawn on the empty board selects the items it encloses.
    /// </summary>
    public partial class Corkboard : UserControl
    {
        #region Types, events

        public enum CorkBoardView
        {
            CanvasView,
            GridView
        }

        public delegate void openEdit(object CorkboardObject);
        public event openEdit OpenEditControl;

        public delegate void GetListForSmartlet(ToDoListObject toDoListObject);
        public event GetListForSmartlet getListForSmartlet;

        public delegate void crumpleComplete(object CorkboardObject);
        public event crumpleComplete CrumpleComplete;

        public delegate void corkboardLoaded();
        public event corkboardLoaded CorkboardLoaded;

        public delegate void trashingComplete();
        public event trashingComplete TrashingComplete;

        public delegate void openInEditMode(object Control);
        public event openInEditMode OpenInEditMode;

        #endregion

        #region Members

        /// <summary>
        /// True while dragged items crumple on their way into the trash.
        /// </summary>
        public static bool IsCrumpleStarted = false;

        /// <summary>
        /// False while the trash screen covers the board.
        /// </summary>
        public bool IsCorkBoardActive = true;

        /// <summary>
        /// The items under the current drag, or the items selected with a drawn line.
        /// </summary>
        public List<UIElement> lstVisualsHit = new List<UIElement>();

        /// <summary>
        /// The grid item selected last.
        /// </summary>
        public ListBoxItem CurrentListBoxItem;

        private NoteClass objNoteClass = new NoteClass();
        private ToDoListClass objListClass = new ToDoListClass();
        private bool _isFirstLoadDone = false;
        /// <summary>
        /// Raised for every item placed or pressed, so the latest one is drawn on top. It only
        /// grows.
        /// </summary>
        private int _maxZIndex = 0;

        /// <summary>
        /// Non-null from the press on a canvas item until EndDrag. A second press is ignored
        /// meanwhile.
        /// </summary>
        private ControlStructure _dragControl;
        /// <summary>
        /// False until the pointer passes the system drag distance. It decides between a tap, which
        /// opens the item, and a move, which is saved.
        /// </summary>
        private bool _dragMoved;
        /// <summary>
        /// True while DoDragDrop runs. The canvas move handler then stops moving items, and
        /// EndGesture leaves the drag alone.
        /// </summary>
        private bool _isDragDropStarted;
        private Point _dragStart;
        /// <summary>
        /// Canvas position of each carried item at the press. Moves are offsets from these, and
        /// RemoveObjectOnDrop puts the items back on them.
        /// </summary>
        private Dictionary<UIElement, Point> _dragStartPositions = new Dictionary<UIElement, Point>();

        private bool _isDrawing;
        private Polyline _line;
        /// <summary>
        /// Every point of the line, in canvas coordinates. They outlive the drawn line so
        /// CreateRectangle can use them.
        /// </summary>
        private List<Point> _selectedPoints = new List<Point>();
        private Rectangle _selectionRectangle;

        private List<ControlStructure> _crumpling = new List<ControlStructure>();
        /// <summary>
        /// The picture each crumpling item had, given back after the last frame.
        /// </summary>
        private Dictionary<ControlStructure, ImageSource> _crumpleOriginals = new Dictionary<ControlStructure, ImageSource>();
        private DispatcherTimer _crumpleTimer;
        private int _crumpleFrame;

        public Style ItemsStyle
        {
            get { return (Style)this.FindResource("ItemsStyle"); }
        }

        public Style MagnetItemsStyle
        {
            get { return (Style)this.FindResource("MagnetItemsStyle"); }
        }

        #endregion

        public Corkboard()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Corkboard_Loaded);
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Corkboard_PreviewMouseLeftButtonDown);
            cnvDisplay.MouseLeftButtonDown += new MouseButtonEventHandler(cnvDisplay_MouseLeftButtonDown);
            cnvDisplay.MouseMove += new MouseEventHandler(cnvDisplay_MouseMove);
            cnvDisplay.MouseLeftButtonUp += new MouseButtonEventHandler(cnvDisplay_MouseLeftButtonUp);
            lstGridDisplay.SelectionChanged += new SelectionChangedEventHandler(lstGridDisplay_SelectionChanged);
        }

        /// <summary>
        /// The first load runs after every Loaded handler, so the host has created the data files
        /// and subscribed to CorkboardLoaded, which enables its navigation.
        /// </summary>
        private void Corkboard_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded is raised again each time the control re-enters the tree; only the first time
            // loads.
            if (_isFirstLoadDone)
            {
                return;
            }
            _isFirstLoadDone = true;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(FirstLoad));
        }

        private void FirstLoad()
        {
            LoadCorkboard(CorkBoardView.CanvasView, NoteClass.NoteType.All, Common.IsMagnetChecked);
            if (CorkboardLoaded != null)
            {
                CorkboardLoaded();
            }
        }

        #region Loading

        /// <summary>
        /// Fills the canvas or the grid with the notes and lists of the given type: Ink means the
        /// plain stationery notes, ToDoList the lists alone, All everything.
        /// </summary>
        public void LoadCorkboard(CorkBoardView View, NoteClass.NoteType NoteType, bool IsMagnetChecked)
        {
            try
            {
                List<ControlStructure> items = new List<ControlStructure>();
                if (NoteType != NoteClass.NoteType.ToDoList)
                {
                    int intNotesNotFound = 0;
                    // Ink is queried as Stationery; every other type is passed through.
                    List<NoteObject> notes = objNoteClass.GetNotes(false, 0, (NoteType == NoteClass.NoteType.Ink) ? NoteClass.NoteType.Stationery : NoteType, NoteClass.OrderBy.None, -1, out intNotesNotFound);
                    if (notes != null)
                    {
                        foreach (NoteObject note in notes)
                        {
                            items.Add(CreateItemFor(note, null));
                        }
                    }
                }
                if (NoteType == NoteClass.NoteType.All || NoteType == NoteClass.NoteType.ToDoList)
                {
                    List<ToDoListObject> lists = objListClass.GetCorkBoardListsByCreationDate();
                    if (lists != null)
                    {
                        foreach (ToDoListObject list in lists)
                        {
                            items.Add(CreateItemFor(list, null));
                        }
                    }
                }
                // Pictures are filled in before the items go on the canvas or the grid.
                foreach (ControlStructure item in items)
                {
                    FillImage(item);
                }

                if (View == CorkBoardView.CanvasView)
                {
                    // The drag, line and selection of the old contents end before Children.Clear,
                    // so no state points at removed elements.
                    EndDrag();
                    ClearSelectedPoints();
                    ClearSelection();
                    cnvDisplay.Children.Clear();
                    foreach (ControlStructure item in items)
                    {
                        PlaceOnCanvas(item, IsMagnetChecked);
                    }
                }
                else
                {
                    lstGridDisplay.Items.Clear();
                    foreach (ControlStructure item in items)
                    {
                        AddToGrid(item, IsMagnetChecked);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// An item without a picture gets the stored one, or one rendered from its note or list.
        /// </summary>
        private void FillImage(ControlStructure control)
        {
            // A picture already supplied, for instance by the editor, is kept.
            if (control.ControlImageSource != null)
            {
                return;
            }
            NoteObject note = control.ObjectInstance as NoteObject;
            ToDoListObject list = control.ObjectInstance as ToDoListObject;
            if (note != null)
            {
                if (note.ImageFromStroke == null)
                {
                    // Stored on the note, so later loads reuse the rendering.
                    note.ImageFromStroke = RenderNoteImage(note);
                }
                control.ControlImageSource = note.ImageFromStroke;
            }
            else if (list != null)
            {
                if (list.ListImage == null)
                {
                    ToDoList todolist = new ToDoList();
                    todolist.GetToDoListFromListObject(list, ToDoList.DisplayItemCount);
                    list.ListImage = todolist.ListImage ?? todolist.GetImage(true);
                }
                control.ControlImageSource = list.ListImage;
            }
        }

        /// <summary>
        /// Renders the note at its editing size (598 by 598) scaled into the 260 by 260 picture.
        /// </summary>
        private ImageSource RenderNoteImage(NoteObject note)
        {
            InkNote inkNote = new InkNote(note);
            inkNote.InkNoteState = InkNote.NoteState.Active;
            Size size = new Size(598, 598);
            // The note is never in a visual tree, so it is measured and arranged by hand. Without
            // layout it has no size to render.
            inkNote.Measure(size);
            inkNote.Arrange(new Rect(size));
            inkNote.UpdateLayout();
            inkNote.TransformInk(0.0, 0.444, 0.444);
            inkNote.UpdateLayout();
            return Common.GetBitMapFromVisual(inkNote);
        }

        private void PlaceOnCanvas(ControlStructure control, bool IsMagnetChecked)
        {
            control.RenderTransformOrigin = new Point(0.5, 0.5);
            // The same 0.63 is used when the stored scale is 0 or less.
            double scale = 0.63;
            double left = 0, top = 0;
            if (control.ObjectInstance is NoteObject)
            {
                NoteObject note = (NoteObject)control.ObjectInstance;
                scale = note.ScaleX;
                left = note.PositionX;
                top = note.PositionY;
            }
            else if (control.ObjectInstance is ToDoListObject)
            {
                ToDoListObject list = (ToDoListObject)control.ObjectInstance;
                scale = list.ScaleX;
                left = list.PositionX;
                top = list.PositionY;
            }
            if (scale <= 0)
            {
                scale = 0.63;
            }
            control.TransformInk(0, scale, scale);
            Canvas.SetLeft(control, left);
            Canvas.SetTop(control, top);
            // Load order sets the stacking, with later items on top.
            Panel.SetZIndex(control, ++_maxZIndex);
            cnvDisplay.Children.Add(control);
            if (IsMagnetChecked)
            {
                // ApplyTemplate lets Template.FindName find the label before the item has been
                // laid out.
                control.ApplyTemplate();
                Label magnet = control.Template.FindName("CreateCanvasMagnet", control) as Label;
                if (magnet != null)
                {
                    magnet.Visibility = Visibility.Visible;
                }
            }
        }

        private void AddToGrid(ControlStructure control, bool IsMagnetChecked)
        {
            ListBoxItem item = new ListBoxItem();
            item.DataContext = control;
            // Off the canvas the item has no parent to fetch its style from; Trash.AddToTrash
            // reads its template when the item is dropped on the trash in magnet mode.
            control.Style = (Style)FindResource(typeof(ControlStructure));
            item.Style = IsMagnetChecked ? MagnetItemsStyle : ItemsStyle;
            lstGridDisplay.Items.Add(item);
        }

        #endregion

        #region Refresh

        /// <summary>
        /// Puts a saved, restored or trashed note or list (a ControlStructure, InkNote or ToDoList)
        /// on the canvas: a trashed one leaves it, a saved one is updated or added.
        /// </summary>
        public void RefreshObject(object CorkboardObject, bool IsSaved)
        {
            try
            {
                ControlStructure incoming = ToControlStructure(CorkboardObject);
                if (incoming == null)
                {
                    return;
                }
                ControlStructure existing = null;
                foreach (UIElement child in cnvDisplay.Children)
                {
                    // Matched by reference, or by ID and kind, since a note and a list can share
                    // an ID number.
                    if (child == incoming || IsSameItem(child as ControlStructure, incoming))
                    {
                        existing = (ControlStructure)child;
                        break;
                    }
                }
                // The trash check comes before IsSaved, so a trashed item leaves the board whether
                // saved or not.
                if (IsTrashed(incoming))
                {
                    if (existing != null)
                    {
                        cnvDisplay.Children.Remove(existing);
                        lstVisualsHit.Remove(existing);
                    }
                    return;
                }
                if (!IsSaved)
                {
                    return;
                }
                FillImage(incoming);
                if (existing == null)
                {
                    PlaceOnCanvas(incoming, Common.IsMagnetChecked);
                }
                else if (existing != incoming)
                {
                    // A different ControlStructure for the same item. Its data is copied onto the
                    // one on the board, which keeps its place, scale and selection.
                    UpdateItem(existing, incoming);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// The grid counterpart of RefreshObject; an item restored from the trash is added back.
        /// </summary>
        public void RefreshGridView(object CorkboardObject, bool IsSaved, bool IsRestored)
        {
            try
            {
                ControlStructure incoming = ToControlStructure(CorkboardObject);
                if (incoming == null)
                {
                    return;
                }
                ListBoxItem existing = null;
                foreach (object item in lstGridDisplay.Items)
                {
                    ListBoxItem listItem = item as ListBoxItem;
                    if (listItem != null && (listItem.DataContext == incoming || IsSameItem(listItem.DataContext as ControlStructure, incoming)))
                    {
                        existing = listItem;
                        break;
                    }
                }
                // As on the canvas, a trashed item leaves the grid whatever IsSaved says.
                if (IsTrashed(incoming))
                {
                    if (existing != null)
                    {
                        lstGridDisplay.Items.Remove(existing);
                    }
                    return;
                }
                if (!IsSaved)
                {
                    return;
                }
                FillImage(incoming);
                if (existing != null)
                {
                    UpdateItem((ControlStructure)existing.DataContext, incoming);
                }
                else if (IsRestored)
                {
                    // A newly saved item reaches the grid through the host's filtered reload.
                    AddToGrid(incoming, Common.IsMagnetChecked);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private ControlStructure ToControlStructure(object CorkboardObject)
        {
            if (CorkboardObject is ControlStructure)
            {
                return (ControlStructure)CorkboardObject;
            }
            if (CorkboardObject is InkNote)
            {
                InkNote note = (InkNote)CorkboardObject;
                ControlStructure control = CreateItemFor(note.Note, note.NoteStrokeImage);
                control.IsTrashed = note.Note.IsTrashed;
                return control;
            }
            if (CorkboardObject is ToDoList)
            {
                ToDoList list = (ToDoList)CorkboardObject;
                ControlStructure control = CreateItemFor(list.ListObject, list.ListImage);
                control.IsTrashed = list.ListObject.IsTrashed;
                return control;
            }
            return null;
        }

        private ControlStructure CreateItemFor(object Instance, ImageSource Image)
        {
            ControlStructure control = new ControlStructure();
            control.ObjectInstance = Instance;
            control.ControlImageSource = Image;
            control.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(Instance);
            if (Instance is NoteObject)
            {
                control.ID = ((NoteObject)Instance).NoteID;
                control.IsSmartLetExists = ((NoteObject)Instance).IsSmartLetExists;
            }
            else if (Instance is ToDoListObject)
            {
                control.ID = ((ToDoListObject)Instance).Id;
                control.IsToDoList = true;
                control.IsSmartLetExists = ((ToDoListObject)Instance).IsSmartLetExists;
            }
            return control;
        }

        /// <summary>
        /// An ID alone is not unique across notes and lists, so the kind must match too.
        /// </summary>
        private static bool IsSameItem(ControlStructure Item, ControlStructure Other)
        {
            return Item != null && Other != null && Item.ID == Other.ID
                && (Item.ObjectInstance is ToDoListObject) == (Other.ObjectInstance is ToDoListObject);
        }

        private static bool IsTrashed(ControlStructure Item)
        {
            if (Item.IsTrashed)
            {
                return true;
            }
            if (Item.ObjectInstance is NoteObject)
            {
                return ((NoteObject)Item.ObjectInstance).IsTrashed;
            }
            if (Item.ObjectInstance is ToDoListObject)
            {
                return ((ToDoListObject)Item.ObjectInstance).IsTrashed;
            }
            return false;
        }

        private static void UpdateItem(ControlStructure Item, ControlStructure Saved)
        {
            // Only data, picture, age text and widget flag are copied. Canvas position, transform,
            // z-order and selection stay as they are.
            Item.ObjectInstance = Saved.ObjectInstance;
            Item.ControlImageSource = Saved.ControlImageSource;
            Item.CreatedDurationText = Saved.CreatedDurationText;
            Item.IsSmartLetExists = Saved.IsSmartLetExists;
        }

        /// <summary>
        /// Items of both views; one of the two is often empty.
        /// </summary>
        private List<ControlStructure> GetAllItems()
        {
            List<ControlStructure> items = new List<ControlStructure>();
            foreach (UIElement child in cnvDisplay.Children)
            {
                if (child is ControlStructure)
                {
                    items.Add((ControlStructure)child);
                }
            }
            foreach (object item in lstGridDisplay.Items)
            {
                ListBoxItem listItem = item as ListBoxItem;
                if (listItem != null && listItem.DataContext is ControlStructure)
                {
                    items.Add((ControlStructure)listItem.DataContext);
                }
            }
            return items;
        }

        public void UpdateNotesAge()
        {
            try
            {
                foreach (ControlStructure item in GetAllItems())
                {
                    item.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(item.ObjectInstance);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// The stationery of the note with this id was deleted: the note gets the default one,
        /// and its picture is rendered again and stored.
        /// </summary>
        public void UpdateCorkbord(int ID)
        {
            try
            {
                foreach (ControlStructure item in GetAllItems())
                {
                    NoteObject note = item.ObjectInstance as NoteObject;
                    // The NoteObject check keeps a list with the same ID number untouched.
                    if (note != null && item.ID == ID)
                    {
                        note.NoteBGColor = CommonDataFunctions.DefaultStationary;
                        item.ControlImageSource = note.ImageFromStroke = RenderNoteImage(note);
                        objNoteClass.UpdateStationary(ID, item.ControlImageSource);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        #endregion

        #region Position and size

        /// <summary>
        /// Stores where an item sits and how large it is. A scale of 0 keeps the current size.
        /// </summary>
        public void SaveObjectLocationSize(UIElement Element, double Scale, double Left, double Top)
        {
            try
            {
                TransformGroup group = Element.RenderTransform as TransformGroup;
                // Expects a TransformGroup with the scale at index 1. Any other transform is left
                // as it is, and only the stored values change.
                if (group != null && group.Children.Count > 1)
                {
                    if (Scale > 0)
                    {
                        group.Children[1] = new ScaleTransform(Scale, Scale);
                    }
                    else if (group.Children[1] is ScaleTransform)
                    {
                        // Scale 0 reads the present scale back. The 0 that EndGesture passes after
                        // a drag becomes, say, the item's current 0.8.
                        Scale = ((ScaleTransform)group.Children[1]).ScaleX;
                    }
                }
                object instance = null;
                if (Element is ControlStructure)
                {
                    instance = ((ControlStructure)Element).ObjectInstance;
                }
                else if (Element is ToDoList)
                {
                    instance = ((ToDoList)Element).ListObject;
                }
                if (instance is NoteObject)
                {
                    NoteObject note = (NoteObject)instance;
                    note.PositionX = Left;
                    note.PositionY = Top;
                    // Scale is still 0 when none could be read, and the stored scale then stays.
                    if (Scale > 0)
                    {
                        note.ScaleX = note.ScaleY = Scale;
                    }
                    objNoteClass.SaveNotesLocationSize(note);
                }
                else if (instance is ToDoListObject)
                {
                    ToDoListObject list = (ToDoListObject)instance;
                    list.PositionX = Left;
                    list.PositionY = Top;
                    if (Scale > 0)
                    {
                        list.ScaleX = list.ScaleY = Scale;
                    }
                    objListClass.SaveListLocationSize(list);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        #endregion

        #region Dragging and selecting on the canvas

        private void cnvDisplay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // If no ControlStructure lies between the source and the canvas, the press counts as
            // one on the empty board.
            UIElement touched = cnvDisplay;
            DependencyObject source = e.OriginalSource as DependencyObject;
            while (source != null && source != cnvDisplay)
            {
                if (source is ControlStructure)
                {
                    touched = (ControlStructure)source;
                    break;
                }
                source = VisualTreeHelper.GetParent(source);
            }
            // The point is relative to the touched element, as DoMouseDown expects.
            DoMouseDown(touched, e.GetPosition(touched));
        }

        /// <summary>
        /// Starts dragging the pressed item (with the selected ones, if it is one of them), or
        /// starts drawing a selection line on the empty board. Point is relative to Touched.
        /// </summary>
        public void DoMouseDown(UIElement Touched, Point TouchedPoint)
        {
            try
            {
                // Ignored while the trash covers the board, while items crumple, during a drag or
                // line already begun, or while the canvas is hidden.
                if (!IsCorkBoardActive || IsCrumpleStarted || Touched == null || _dragControl != null || _isDrawing || cnvDisplay.Visibility != Visibility.Visible)
                {
                    return;
                }
                // Converted to canvas coordinates, so drags and lines work in one frame.
                Point point = Touched.TranslatePoint(TouchedPoint, cnvDisplay);
                ControlStructure control = Touched as ControlStructure;
                if (control != null && cnvDisplay.Children.Contains(control))
                {
                    // Pressing a selected item carries the whole selection. Pressing any other
                    // item drops the selection and carries that item alone.
                    if (!control.IsSelectedOnCorkboard)
                    {
                        ClearSelection();
                        lstVisualsHit.Add(control);
                    }
                    // The rectangle would no longer surround the moving items.
                    RemoveSelectionRectangle();
                    _dragControl = control;
                    _dragMoved = false;
                    _dragStart = point;
                    _dragStartPositions.Clear();
                    foreach (UIElement element in lstVisualsHit)
                    {
                        _dragStartPositions[element] = new Point(Canvas.GetLeft(element), Canvas.GetTop(element));
                        // The carried items come on top, stacked in list order.
                        Panel.SetZIndex(element, ++_maxZIndex);
                    }
                    // With the capture, moves and the release keep reaching the canvas after the
                    // pointer leaves it. Without it the edge test below could never pass.
                    cnvDisplay.CaptureMouse();
                }
                else if (Touched == cnvDisplay || Touched == this)
                {
                    ClearSelection();
                    _selectedPoints.Clear();
                    _selectedPoints.Add(point);
                    _isDrawing = true;
                    _line = new Polyline();
                    _line.Stroke = Brushes.White;
                    _line.StrokeThickness = 2;
                    _line.StrokeDashArray = new DoubleCollection(new double[] { 4, 2 });
                    // Not hit-testable, so the line never becomes the source of a press.
                    _line.IsHitTestVisible = false;
                    _line.Points.Add(point);
                    cnvDisplay.Children.Add(_line);
                    cnvDisplay.CaptureMouse();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void cnvDisplay_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Moves without the button held change nothing, even if the release was missed.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    return;
                }
                Point point = e.GetPosition(cnvDisplay);
                // While DoDragDrop runs, the drag and drop moves the pointer, not this handler.
                if (_dragControl != null && !_isDragDropStarted)
                {
                    Vector moved = point - _dragStart;
                    // Below the system drag distance on both axes the press is still a tap. Once
                    // passed, _dragMoved keeps it a drag even if the pointer comes back.
                    if (!_dragMoved && Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                    {
                        return;
                    }
                    _dragMoved = true;
                    foreach (KeyValuePair<UIElement, Point> start in _dragStartPositions)
                    {
                        // Offsets are taken from the press positions, so no error builds up: an
                        // item at (100, 50) moved by (30, -10) sits at (130, 40).
                        Canvas.SetLeft(start.Key, start.Value.X + moved.X);
                        Canvas.SetTop(start.Key, start.Value.Y + moved.Y);
                    }
                    // Leaving the board carries the items on as a drag and drop (to the trash).
                    if (point.X < 0 || point.Y < 0 || point.X > cnvDisplay.ActualWidth || point.Y > cnvDisplay.ActualHeight)
                    {
                        // Called while the items still stand where the pointer left the board;
                        // RemoveObjectOnDrop may move them back.
                        StartDragToTrash();
                    }
                }
                else if (_isDrawing && _line != null)
                {
                    _selectedPoints.Add(point);
                    _line.Points.Add(point);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void cnvDisplay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ControlStructure tapped = EndGesture();
                // A tap without a move opens the item.
                if (tapped != null && OpenEditControl != null)
                {
                    OpenEditControl(tapped);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void StartDragToTrash()
        {
            _isDragDropStarted = true;
            // The canvas gives up its capture before the drag and drop takes over the pointer.
            cnvDisplay.ReleaseMouseCapture();
            // Opacity goes from 1 to 0.5 in 400 ms and back, so one pulse lasts 800 ms.
            DoubleAnimation pulse = new DoubleAnimation(1, 0.5, TimeSpan.FromMilliseconds(400));
            pulse.AutoReverse = true;
            pulse.RepeatBehavior = RepeatBehavior.Forever;
            foreach (UIElement element in lstVisualsHit)
            {
                element.BeginAnimation(UIElement.OpacityProperty, pulse);
            }
            // The drop handlers (the trash, or RemoveObjectOnDrop elsewhere) run inside DoDragDrop.
            DragDrop.DoDragDrop(cnvDisplay, new DataObject(typeof(ControlStructure), _dragControl), DragDropEffects.Move);
            // Runs once DoDragDrop has returned, after the drop handlers.
            StopNoteAnimation();
            // Does nothing if the drop began a crumple, which then owns the items.
            RemoveObjectOnDrop();
            // Clears _dragControl, so the next press can start a gesture.
            EndDrag();
        }

        /// <summary>
        /// Stops the pulse of the items being carried (a drag over the trash).
        /// </summary>
        public void StopNoteAnimation()
        {
            foreach (UIElement element in lstVisualsHit)
            {
                element.BeginAnimation(UIElement.OpacityProperty, null);
            }
        }

        /// <summary>
        /// A drag carried off the board and dropped anywhere but the trash puts the items back
        /// where the drag started.
        /// </summary>
        public void RemoveObjectOnDrop()
        {
            // Once crumpling, the items stay where they were dropped.
            if (!_isDragDropStarted || IsCrumpleStarted)
            {
                return;
            }
            _isDragDropStarted = false;
            foreach (KeyValuePair<UIElement, Point> start in _dragStartPositions)
            {
                Canvas.SetLeft(start.Key, start.Value.X);
                Canvas.SetTop(start.Key, start.Value.Y);
            }
        }

        /// <summary>
        /// A mouse-up outside the board ends a drag or a line begun on it.
        /// </summary>
        public void OnMouseOutFromCorkboard()
        {
            Point point = Mouse.GetPosition(this);
            // Inside the board, the canvas's own mouse-up ends the gesture, so nothing is done
            // here.
            if (point.X >= 0 && point.Y >= 0 && point.X <= ActualWidth && point.Y <= ActualHeight)
            {
                return;
            }
            EndGesture();
        }

        /// <summary>
        /// Ends the drag (the moved items' places are saved) or the line begun on the board, and
        /// returns the item pressed and released without a move.
        /// </summary>
        private ControlStructure EndGesture()
        {
            ControlStructure tapped = null;
            // A drag that became a drag and drop ends in StartDragToTrash, not here.
            if (_dragControl != null && !_isDragDropStarted)
            {
                tapped = _dragMoved ? null : _dragControl;
                if (_dragMoved)
                {
                    foreach (UIElement element in lstVisualsHit)
                    {
                        // Scale 0 keeps each item's size; only its new place is saved.
                        SaveObjectLocationSize(element, 0, Canvas.GetLeft(element), Canvas.GetTop(element));
                    }
                }
                EndDrag();
            }
            else if (_isDrawing)
            {
                // ClearLine keeps _selectedPoints, which CreateRectangle still needs, so it must
                // come first.
                ClearLine();
                CreateRectangle();
            }
            return tapped;
        }

        /// <summary>
        /// A pinch took over: the drag of the pressed item ends where it is.
        /// </summary>
        public void RemoveDragOnScaleStart()
        {
            EndDrag();
        }

        private void EndDrag()
        {
            _dragControl = null;
            _dragMoved = false;
            _isDragDropStarted = false;
            _dragStartPositions.Clear();
            // The capture stays while a line is drawn, since the line needs it too.
            if (cnvDisplay.IsMouseCaptured && !_isDrawing)
            {
                cnvDisplay.ReleaseMouseCapture();
            }
            // A plain drag holds only the pressed item; a drawn selection stays selected.
            if (lstVisualsHit.Count > 0 && !IsSelected(lstVisualsHit[0]))
            {
                // Not selected means a plain drag, so its single item is dropped.
                lstVisualsHit.Clear();
            }
        }

        private static bool IsSelected(UIElement Element)
        {
            return Element is ControlStructure && ((ControlStructure)Element).IsSelectedOnCorkboard;
        }

        /// <summary>
        /// Removes the drawn line; its points stay for CreateRectangle.
        /// </summary>
        public void ClearLine()
        {
            _isDrawing = false;
            if (_line != null)
            {
                cnvDisplay.Children.Remove(_line);
                _line = null;
            }
            // The capture stays with a drag in progress.
            if (cnvDisplay.IsMouseCaptured && _dragControl == null)
            {
                cnvDisplay.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Forgets the points of the line being drawn (a two-finger pan took over).
        /// </summary>
        public void ClearSelectedPoints()
        {
            _selectedPoints.Clear();
            ClearLine();
        }

        /// <summary>
        /// Closes the drawn line into its bounding rectangle: the items whose centre lies inside
        /// are selected, and the rectangle is shown around them.
        /// </summary>
        public void CreateRectangle()
        {
            try
            {
                // Fewer than two points, a tap on the empty board, selects nothing.
                if (_selectedPoints.Count < 2)
                {
                    _selectedPoints.Clear();
                    return;
                }
                // Starts from the first two points and grows over all of them. (10, 20), (50, 5)
                // and (30, 80) give x 10 to 50 and y 5 to 80.
                Rect area = new Rect(_selectedPoints[0], _selectedPoints[1]);
                foreach (Point point in _selectedPoints)
                {
                    area.Union(point);
                }
                _selectedPoints.Clear();
                // Clears lstVisualsHit before it is filled again.
                ClearSelection();
                foreach (UIElement child in cnvDisplay.Children)
                {
                    ControlStructure control = child as ControlStructure;
                    if (control == null)
                    {
                        continue;
                    }
                    // The bounds include the item's render transform, so the centre tested is
                    // where the item is drawn.
                    Rect bounds = control.TransformToAncestor(cnvDisplay).TransformBounds(new Rect(control.RenderSize));
                    // An item partly outside the area is still selected when its centre lies
                    // inside.
                    if (area.Contains(new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2)))
                    {
                        control.IsSelectedOnCorkboard = true;
                        lstVisualsHit.Add(control);
                    }
                }
                // No rectangle is shown when the line enclosed no item.
                if (lstVisualsHit.Count > 0)
                {
                    _selectionRectangle = new Rectangle();
                    _selectionRectangle.Width = area.Width;
                    _selectionRectangle.Height = area.Height;
                    _selectionRectangle.Stroke = Brushes.White;
                    _selectionRectangle.StrokeDashArray = new DoubleCollection(new double[] { 4, 2 });
                    _selectionRectangle.IsHitTestVisible = false;
                    Canvas.SetLeft(_selectionRectangle, area.X);
                    Canvas.SetTop(_selectionRectangle, area.Y);
                    cnvDisplay.Children.Add(_selectionRectangle);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        private void RemoveSelectionRectangle()
        {
            if (_selectionRectangle != null)
            {
                cnvDisplay.Children.Remove(_selectionRectangle);
                _selectionRectangle = null;
            }
        }

        private void ClearSelection()
        {
            foreach (UIElement element in lstVisualsHit)
            {
                if (element is ControlStructure)
                {
                    ((ControlStructure)element).IsSelectedOnCorkboard = false;
                }
            }
            lstVisualsHit.Clear();
            RemoveSelectionRectangle();
        }

        #endregion

        #region Trash

        /// <summary>
        /// Crumples the items dropped on the trash (the dragged grid item, or the items dragged
        /// off the canvas) and hands each to CrumpleComplete, which moves it into the trash.
        /// </summary>
        public void SendToTrash(CorkBoardView View, bool IsMagnetChecked)
        {
            try
            {
                // A second drop while items crumple is ignored.
                if (IsCrumpleStarted)
                {
                    return;
                }
                _crumpling.Clear();
                _crumpleOriginals.Clear();
                if (View == CorkBoardView.GridView)
                {
                    // In the grid only the dragged item crumples, never a selection.
                    if (lstGridDisplay.DraggedItem != null && lstGridDisplay.DraggedItem.DataContext is ControlStructure)
                    {
                        _crumpling.Add((ControlStructure)lstGridDisplay.DraggedItem.DataContext);
                    }
                }
                else
                {
                    foreach (UIElement element in lstVisualsHit)
                    {
                        if (element is ControlStructure)
                        {
                            _crumpling.Add((ControlStructure)element);
                        }
                    }
                }
                if (_crumpling.Count == 0)
                {
                    return;
                }
                // Static, so from here on drags, drops and magnet taps are ignored on every
                // Corkboard.
                IsCrumpleStarted = true;
                RemoveSelectionRectangle();
                // Frame "" first, then 01 to 10, one per 80 ms tick, and an eleventh tick to
                // finish: about 880 ms before the items are handed on.
                ImageSource first = GetCrumpleImage(string.Empty);
                foreach (ControlStructure control in _crumpling)
                {
                    _crumpleOriginals[control] = control.ControlImageSource;
                    control.IsCrumpled = true;
                    control.IsSelectedOnCorkboard = false;
                    // Removes the drag pulse, so the crumple is shown fully opaque.
                    control.BeginAnimation(UIElement.OpacityProperty, null);
                    control.ControlImageSource = first;
                }
                _crumpleFrame = 1;
                _crumpleTimer = new DispatcherTimer();
                _crumpleTimer.Interval = TimeSpan.FromMilliseconds(80);
                _crumpleTimer.Tick += new EventHandler(CrumpleTimer_Tick);
                _crumpleTimer.Start();
            }
            catch (Exception ex)
            {
                IsCrumpleStarted = false;
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Shows the frames 01 to 10, then gives each item its picture back, marks it trashed and
        /// raises CrumpleComplete for it.
        /// </summary>
        private void CrumpleTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_crumpleFrame <= 10)
                {
                    ImageSource frame = GetCrumpleImage(_crumpleFrame.ToString("00"));
                    foreach (ControlStructure control in _crumpling)
                    {
                        control.ControlImageSource = frame;
                    }
                    _crumpleFrame++;
                    return;
                }
                _crumpleTimer.Stop();
                // _crumpling is emptied before the handlers run, and the loop walks a copy.
                List<ControlStructure> trashed = new List<ControlStructure>(_crumpling);
                _crumpling.Clear();
                foreach (ControlStructure control in trashed)
                {
                    // The item's own picture returns before CrumpleComplete, so the trash never
                    // receives a crumple frame.
                    control.ControlImageSource = _crumpleOriginals[control];
                    control.IsCrumpled = false;
                    control.IsTrashed = true;
                    if (control.ObjectInstance is NoteObject)
                    {
                        ((NoteObject)control.ObjectInstance).IsTrashed = true;
                    }
                    else if (control.ObjectInstance is ToDoListObject)
                    {
                        ((ToDoListObject)control.ObjectInstance).IsTrashed = true;
                    }
                    // Taken out so that ClearSelection and later drags leave trashed items alone.
                    lstVisualsHit.Remove(control);
                    if (CrumpleComplete != null)
                    {
                        CrumpleComplete(control);
                    }
                }
                _crumpleOriginals.Clear();
                // Cleared only after every CrumpleComplete handler has run.
                IsCrumpleStarted = false;
                ClearSelection();
                lstGridDisplay.DetachWrapPanelContent(false);
                if (TrashingComplete != null)
                {
                    TrashingComplete();
                }
            }
            catch (Exception ex)
            {
                // Reset on failure, so a broken crumple does not lock the board.
                IsCrumpleStarted = false;
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Frame "" is CommonDataFunctions.CrumpleImagePath itself, frame "01" the same name with
        /// 01 before the extension, from the Images folder of this assembly.
        /// </summary>
        private ImageSource GetCrumpleImage(string Frame)
        {
            try
            {
                // For the pack URI, backslashes become slashes: "a\b.png" with frame "03" becomes
                // "a/b03.png". A name without '.' makes Insert throw, and the frame is null.
                string path = CommonDataFunctions.CrumpleImagePath.Replace("\\", "/");
                path = path.Insert(path.LastIndexOf('.'), Frame);
                return new BitmapImage(new Uri("pack://application:,,,/Images/" + path));
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        #endregion

        #region Grid and widgets

        private void lstGridDisplay_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = lstGridDisplay.SelectedItem as ListBoxItem;
            // Also raised when the selection clears; a null selection does nothing.
            if (item == null || !(item.DataContext is ControlStructure))
            {
                return;
            }
            CurrentListBoxItem = item;
            Common.IsInEditMode = true;
            if (OpenInEditMode != null)
            {
                OpenInEditMode(item.DataContext);
            }
        }

        /// <summary>
        /// A tap on an item's magnet label (shown in magnet mode) makes a desktop widget of it.
        /// </summary>
        private void Corkboard_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject source = e.OriginalSource as DependencyObject;
            while (source != null && source != this)
            {
                Label magnet = source as Label;
                // Matched by the names the item templates give their magnet labels.
                if (magnet != null && (magnet.Name == "CreateCanvasMagnet" || magnet.Name == "CreateIndividualMagnet"))
                {
                    // Marked handled even when the label is disabled, so the tap never also starts
                    // a drag or a line underneath.
                    e.Handled = true;
                    if (!magnet.IsEnabled || IsCrumpleStarted)
                    {
                        return;
                    }
                    if (magnet.TemplatedParent is ControlStructure)
                    {
                        CreateSmartlet((ControlStructure)magnet.TemplatedParent, CorkBoardView.CanvasView, true, null);
                    }
                    else if (magnet.TemplatedParent is ListBoxItem && ((ListBoxItem)magnet.TemplatedParent).DataContext is ControlStructure)
                    {
                        ListBoxItem item = (ListBoxItem)magnet.TemplatedParent;
                        CreateSmartlet((ControlStructure)item.DataContext, CorkBoardView.GridView, true, item);
                    }
                    return;
                }
                source = VisualTreeHelper.GetParent(source);
            }
        }

        /// <summary>
        /// Links the note or list to a desktop widget: it is saved with IsSmartLetExists, which
        /// makes the data layer write the widget files (for a list, with the picture that
        /// getListForSmartlet has the list editor render). The board's copy of the item shows its
        /// magnet as used.
        /// </summary>
        public void CreateSmartlet(ControlStructure Instance, CorkBoardView View, bool IsMagnetChecked, ListBoxItem CurrentItem)
        {
            try
            {
                if (Instance == null)
                {
                    return;
                }
                Common.IsNewSmartLetFileNeeded = false;
                Common.IsRemovedFromSmartCenter = false;
                NoteObject note = Instance.ObjectInstance as NoteObject;
                ToDoListObject list = Instance.ObjectInstance as ToDoListObject;
                if (note != null)
                {
                    note.IsSmartLetExists = true;
                    note.SmartLetNoteID = 0;
                    if (note.ImageFromStroke == null)
                    {
                        // A note not rendered in this session takes the board's picture.
                        note.ImageFromStroke = Instance.ControlImageSource;
                    }
                    objNoteClass.CurrentNote = note;
                    objNoteClass.SaveNote();
                }
                else if (list != null)
                {
                    list.IsSmartLetExists = true;
                    list.SmartLetListId = 0;
                    if (getListForSmartlet != null)
                    {
                        // Runs before SaveListImage, so the list editor has rendered the picture
                        // that is saved.
                        getListForSmartlet(list);
                    }
                    // For list Id 7 the file is strSmartLetImagePath followed by
                    // "\ImageList_7.jpg".
                    objListClass.SaveListImage(list, CommonDataFunctions.strSmartLetImagePath + "\\ImageList_" + list.Id.ToString() + ".jpg");
                }
                else
                {
                    return;
                }
                // The item templates' IsSmartLetExists triggers disable the magnet labels.
                Instance.IsSmartLetExists = true;
                // Every copy of the item in both views shows the magnet as used, not only the one
                // tapped.
                foreach (ControlStructure item in GetAllItems())
                {
                    if (item == Instance || IsSameItem(item, Instance))
                    {
                        item.IsSmartLetExists = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        #endregion
    }
}
