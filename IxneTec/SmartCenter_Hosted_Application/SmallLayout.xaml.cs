/*
 * Shows up to two recent to-do lists or ink notes on the cnvDisplay canvas as small pinned images,
 * or the imgNoImage placeholder when there are none. On Loaded the control creates its timer once
 * and fills the canvas through DisplayTodo, but only while the canvas is empty; DisplayNotes is a
 * second filler that reads notes only. Each filler clears the canvas, builds one ControlStructure
 * per item from a cached or freshly rendered image, fans the items by a per-index offset and
 * starts the timer. Every 30 minutes the timer hops to the UI thread and refreshes the age text of
 * the top item. Exceptions are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Resources;
using BelreRio.Classes;
using BelreRio.Controls;
using BelreRio.DAL.Common;
using BelreRio.Objects;
using ExceptionLogger = LorvoVan.Common.ExceptionLogger;


using ControlImage;
using System.Windows.Threading;
using BelreRio.CommonControls;
using System.Threading;


namespace SmartCenter_Hosted_Application
{
    /// <summary>
    /// Interaction logic for SmallLayout.xaml
    /// </summary>
    public partial class SmallLayout : UserControl
    {

        /// <summary>
        /// Created lazily in the Loaded handler and started only after a display method has put at
        /// least one item on the canvas.
        /// </summary>
        private System.Timers.Timer dt;
       
        /// <summary>
        /// Source of recently created notes; DisplayTodo also calls it when the recent cache comes
        /// back empty.
        /// </summary>
        NoteClass objnote = new NoteClass();
        /// <summary>
        /// Supplies the recent mixed list of to-do and note items read by DisplayTodo.
        /// </summary>
        MediumViewClass mvList = new MediumViewClass();

        public SmallLayout()
        {
            InitializeComponent();
            // WPF raises Loaded each time the control enters the visual tree, so the handler must
            // tolerate running more than once.
            this.Loaded += new RoutedEventHandler(SmallLayout_Loaded);
        }




        void SmallLayout_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Creating the timer only once keeps repeated Loaded events from attaching
                // duplicate Elapsed handlers.
                if (dt == null)
                {
                    dt = new System.Timers.Timer();
                    // 1,800,000 ms is 30 minutes.
                    dt.Interval = 1800000;
                    dt.Elapsed += new System.Timers.ElapsedEventHandler(dt_Elapsed);
                }
                if (cnvDisplay != null)
                {
                    // Filling only an empty canvas keeps the items already shown when the control
                    // is loaded again.
                    if (cnvDisplay.Children.Count == 0)
                    {
                        DisplayTodo();
                    }
                }
            }
            catch (Exception lException)
            {
                ExceptionLogger.AppendToLog(lException);
            }
        }

        /// <summary>
        /// The try only covers queueing the call; once the call runs on the UI thread,
        /// UpdateNotesAge catches its own errors.
        /// </summary>
        void dt_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // update Notes create duration every 30 min on  async mode
                // Elapsed runs on a thread-pool thread, so IsVisible is read on the UI thread.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)(() => { if (this.IsVisible) UpdateNotesAge(); }));
            }
            catch (Exception lException)
            {
                ExceptionLogger.AppendToLog(lException);
            }
        }

        /// <summary>
        /// Removes every pinned item but leaves imgNoImage visibility and the timer untouched.
        /// </summary>
        public void ClearObjects()
        {
            if (cnvDisplay != null)
            {
                cnvDisplay.Children.Clear();
            }
        }

        /// <summary>
        /// Refreshes the age text of the last canvas child only, which both display methods add for
        /// list index 0; any other pinned item keeps its earlier text. Does nothing when the canvas
        /// is empty or when the last child is not a ControlStructure.
        /// </summary>
        public void UpdateNotesAge()
        {
            try
            {
                if (cnvDisplay != null)
                {
                    if (cnvDisplay.Children.Count > 0)
                    {
                        if (cnvDisplay.Children[cnvDisplay.Children.Count - 1] is ControlImage.ControlStructure)
                        {
                            ControlImage.ControlStructure ctrl = (ControlImage.ControlStructure)cnvDisplay.Children[cnvDisplay.Children.Count - 1];
                            ctrl.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(ctrl.ObjectInstance);

                        }
                    }
                }
               
            }
            catch (Exception lException)
            {
                ExceptionLogger.AppendToLog(lException);
            }
        }


        /// <summary>
        /// Clears the canvas and pins at most two of the notes returned by GetLastDayCreatedNotes,
        /// or shows the placeholder when none come back.
        /// </summary>
        public void DisplayNotes()
        {

            try
            {
                
                cnvDisplay.Children.Clear();

                InkNote inkNote = new InkNote();

                List<NoteObject> SelectedAllDayListObjects = new List<NoteObject>();
                
                SelectedAllDayListObjects = objnote.GetLastDayCreatedNotes(4);

                if (SelectedAllDayListObjects != null)
                {
                    if (SelectedAllDayListObjects.Count > 0)
                    {
                        imgNoImage.Visibility = Visibility.Hidden;

                        int ListCount = 0;

                        //too small layout just show 2 obj
                        if (SelectedAllDayListObjects.Count > 2)
                        {
                            ListCount = 2;
                        }
                        else
                        {
                            ListCount = SelectedAllDayListObjects.Count;
                        }

                        // Counting down means list item 0 is added last, so it is drawn on top and
                        // is the one UpdateNotesAge refreshes.
                        for (int i = ListCount - 1; i >= 0; i--)
                        {
                            inkNote = new InkNote();

                            inkNote.Note = SelectedAllDayListObjects[i];
                            inkNote.GetInkNoteFromNoteObject(SelectedAllDayListObjects[i]);
                            inkNote.UpdateLayout();


                            ControlImage.ControlStructure PinUpImg = new ControlImage.ControlStructure();
                            PinUpImg.ObjectInstance = inkNote.Note;
                            PinUpImg.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(PinUpImg.ObjectInstance);
                            PinUpImg.ID = inkNote.Note.NoteID;
                            PinUpImg.ControlImageSource = GetStrokeImage(inkNote);
                            cnvDisplay.Children.Add(PinUpImg);

                            int innerLeftMargin = 10;

                            // Integer division, and it uses the full list count rather than the
                            // number drawn. With 4 notes: 4/2*-1*10 = -20, so i=1 gives -20+20 = 0
                            // and i=0 gives -20+30 = 10; the even count then adds 5, for 5 and 15.
                            // With 3 notes: i=1 gives 0 and i=0 gives 10, with nothing added.
                            double iMargin = SelectedAllDayListObjects.Count / 2 * -1 * innerLeftMargin + (SelectedAllDayListObjects.Count - i - 1) * innerLeftMargin;
                            if (SelectedAllDayListObjects.Count % 2 == 0)
                            {

                                // innerLeftMargin / 2 is integer division, giving 5.
                                iMargin = iMargin + innerLeftMargin / 2;
                            }
                            // (0,1) is the bottom-left corner, so the transform pivots there.
                            PinUpImg.RenderTransformOrigin = new Point(0, 1);
                            PinUpImg.TransformInk(iMargin, 0.25, 0.25);
                            // Every item gets the same anchor; only the transform sets them apart.
                            Canvas.SetLeft(PinUpImg, -8);
                            Canvas.SetBottom(PinUpImg, 2);

                        }
                        dt.Start();
                        return;
                    }
                    else
                    {
                        // The canvas was already cleared above, so only the placeholder stays
                        // visible.
                        imgNoImage.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    imgNoImage.Visibility = Visibility.Visible;
                }
                

               
              
            }
            catch (Exception lException)
            {
                ExceptionLogger.AppendToLog(lException);
            }
        }

        /// <summary>
        /// The note's cached stroke image. When none is cached, the ink is scaled down and rendered
        /// to a bitmap, which is stored back on the note so later calls reuse it.
        /// </summary>
        private static ImageSource GetStrokeImage(InkNote inkNote)
        {
            if (inkNote.NoteStrokeImage == null)
            {
                if (inkNote.Note.NoteState == NoteObject.NoteType.Handwriting)
                {
                    // Applied only to handwriting notes, before the layout pass and the capture
                    // below.
                    inkNote.Margin = new Thickness(-185, -50, -20, -15);
                }
                inkNote.TransformInk(0, 0.3, 0.3);
                // The layout pass follows the margin and transform so the bitmap is taken from the
                // updated visual.
                inkNote.UpdateLayout();
                inkNote.NoteStrokeImage = BelreRio.CommonControls.Common.GetBitMapFromVisual(inkNote);
            }
            return inkNote.NoteStrokeImage;
        }

        /// <summary>
        /// Builds a zero translate, then a scale, then a rotation by angle degrees; a zero scale on
        /// either axis is replaced by 0.28. For example, TransformInk(5, 0.25, 0.25) draws the
        /// element at a quarter of its size, turned 5 degrees about its RenderTransformOrigin.
        /// </summary>
        public TransformGroup TransformInk(double angle, double XScale, double YScale)
        {
            if (XScale == 0)
                XScale = 0.28;
            if (YScale == 0)
                YScale = 0.28;
            TransformGroup tg1 = new TransformGroup();

            var translate = new TranslateTransform();
            translate.X = 0;
            translate.Y = 0;

            tg1.Children.Add(translate);
            ScaleTransform s1 = new ScaleTransform();
            s1.ScaleX = XScale;
            s1.ScaleY = YScale;
            tg1.Children.Add(s1);

            RotateTransform t1 = new RotateTransform();
            t1.Angle = angle;
            tg1.Children.Add(t1);

            return tg1;
        }


        /// <summary>
        /// Reads up to two recent items from the cache, each either a to-do list or a note, and
        /// pins them; if the cache is empty it is refreshed once through GetLastDayCreatedNotes and
        /// read again.
        /// </summary>
        public void DisplayTodo()
        {

            try
            {

                cnvDisplay.Children.Clear();

                InkNote inkNote = new InkNote();

                List<MediumViewDisplayObject> mvList1 = new List<MediumViewDisplayObject>();
                // Set ToDo item

                List<UIElement> SortedCollection = new List<UIElement>();

                mvList1 = mvList.GetRecentCache(2);
                if (mvList1 != null)
                {
                    // the Set didn't have any data, then fresh the cache first, and read from db again
                    if (mvList1.Count <= 0)
                    {
                        List<NoteObject> NoteObjectList = new List<NoteObject>();
                        
                        NoteObjectList = objnote.GetLastDayCreatedNotes(4);
                   
                        // If this second read is still empty, the placeholder is shown below.
                        mvList1 = mvList.GetRecentCache(2);
                    }

                    if (mvList1.Count > 0)
                    {
                        imgNoImage.Visibility = Visibility.Hidden;
                        int ListCount = 0;
                        //too small layout just show 2 obj
                        if (mvList1.Count > 2)
                        {
                            ListCount = 2;
                        }
                        else
                        {
                            ListCount = mvList1.Count;
                        }

                        for (int i = ListCount - 1; i >= 0; i--)
                        {
                            int innerLeftMargin = 10;

                            // This uses the drawn count, while the parity check below uses the
                            // full count. With two items: i=1 gives -10+0 = -10 and i=0 gives
                            // -10+10 = 0, and the even count adds 5, so the angles are -5 and 5
                            // degrees. With one item: 1/2 = 0, so the angle is 0 and the item
                            // stands upright.
                            double iMargin = (ListCount) / 2 * -1 * innerLeftMargin + (ListCount - i - 1) * innerLeftMargin;
                            if (mvList1.Count % 2 == 0)
                            {

                                iMargin = iMargin + innerLeftMargin / 2;
                            }
                            // Compares the enum's name; any other type falls to the note branch
                            // and is cast to NoteObject.
                            if (mvList1[i].MediumViewDisplayObjectType.ToString() == "Todo")
                            {
                                ToDoList toDoList = new ToDoList();

                                toDoList.ListObject = (ToDoListObject)mvList1[i].Content;
                                toDoList.GetToDoListFromListObject(toDoList.ListObject, ToDoList.DisplayItemCount);
                                toDoList.ListCreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(toDoList.ListObject);
                                toDoList.UpdateLayout();
                                ControlImage.ControlStructure PinUpImg = new ControlImage.ControlStructure();
                                PinUpImg.ObjectInstance = toDoList.ListObject;
                                PinUpImg.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(PinUpImg.ObjectInstance);
                                PinUpImg.ID = toDoList.ListObject.Id;
                                PinUpImg.ControlImageSource = toDoList.ListImage;
                                // When no image is cached, one is generated and stored on both the
                                // control and the list object, so later displays of the same list
                                // object reuse it.
                                if (PinUpImg.ControlImageSource == null)
                                {
                                    PinUpImg.ControlImageSource = toDoList.ListImage
                                                                = toDoList.ListObject.ListImage 
                                                                = toDoList.GetImage(true);
                                }

                                cnvDisplay.Children.Add(PinUpImg);
                                PinUpImg.RenderTransformOrigin = new Point(0, 1);
                                // Here iMargin is the rotation angle in degrees, applied through
                                // this class's TransformInk at quarter scale.
                                PinUpImg.RenderTransform = TransformInk(iMargin, 0.25, 0.25);
                                Canvas.SetLeft(PinUpImg, -8);
                                Canvas.SetBottom(PinUpImg, 2);
                            }
                            else
                            {
                                
                                // Matches the DisplayNotes body, except the transform is assigned
                                // directly instead of through the control's own TransformInk.
                                inkNote = new InkNote();

                                inkNote.Note = (NoteObject)mvList1[i].Content;
                               
                                inkNote.GetInkNoteFromNoteObject(inkNote.Note);

                                inkNote.UpdateLayout();

                                ControlImage.ControlStructure PinUpImg = new ControlImage.ControlStructure();
                                PinUpImg.ObjectInstance = inkNote.Note;
                                PinUpImg.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(PinUpImg.ObjectInstance);
                                PinUpImg.ID = inkNote.Note.NoteID;
                                PinUpImg.ControlImageSource = GetStrokeImage(inkNote);
                                cnvDisplay.Children.Add(PinUpImg);
                                
                                PinUpImg.RenderTransformOrigin = new Point(0, 1);
                                PinUpImg.RenderTransform = TransformInk(iMargin, 0.25, 0.25); ;
                                Canvas.SetLeft(PinUpImg, -8);
                                Canvas.SetBottom(PinUpImg, 2);
                            }

                        }


                        // Started only when something was pinned, so the age refresh has an item
                        // to update.
                        dt.Start();
                    }
                    else
                    {
                        imgNoImage.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // A null cache result skips the refresh attempt and shows the placeholder
                    // directly.
                    imgNoImage.Visibility = Visibility.Visible;
                }

            }
            catch (Exception lException)
            {

                ExceptionLogger.AppendToLog(lException);
            }
        }


    }
}
