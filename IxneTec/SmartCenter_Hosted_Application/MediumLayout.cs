/*
 * Shows the most recent items, up to four notes and to-do lists, as a fanned stack of images on
 * the canvas cnvDisplay, with a count and an age label beside it. On Loaded, the control builds
 * the timer and, if the canvas is empty, fills it through DisplayTodo. DisplayNotes is a
 * notes-only variant that follows the same steps. Each fill clears the canvas, adds one
 * ControlImage.ControlStructure per item with its own rotation, left offset and bottom offset, and
 * then starts the timer. Every 30 minutes the timer refreshes the age text of the top card and the
 * count, but only while the control is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using BelreRio.Classes;
using BelreRio.Objects;
using System.Threading;
using LorvoVan.Common;
using BelreRio.Controls;
using BelreRio.DAL.Common;

namespace SmartCenter_Hosted_Application
{
    public partial class MediumLayout : UserControl
    {

        /// <summary>
        /// Created in the Loaded handler and started only after a fill that finds at least one
        /// item. It raises Elapsed on a worker thread, so the handler must marshal to the
        /// dispatcher before it touches any UI element.
        /// </summary>
        System.Timers.Timer dt;

        public MediumLayout()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(MediumLayout_Loaded);
        }

        void MediumLayout_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire again after the control is re-added to the visual tree. This
                // guard keeps one timer and one Elapsed subscription.
                if (dt == null)
                {
                    dt = new System.Timers.Timer();
                    dt.Interval = 30 * 60000;//every 30 mins
                    dt.Elapsed += new System.Timers.ElapsedEventHandler(dt_Elapsed);
                }
                if (cnvDisplay != null)
                {
                    // Redraws only when the canvas is empty. After ClearObjects, the next Loaded
                    // rebuilds the stack from DisplayTodo.
                    if (cnvDisplay.Children.Count == 0)
                    {
                        DisplayTodo();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        void dt_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The UI update is queued on the dispatcher because the timer callback runs off the UI
            // thread. IsVisible is checked there, on the UI thread.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                   new ThreadStart(delegate
                   {
                       if (this.IsVisible)
                       {
                           UpdateNotesAge();
                           this.ToDoCount();
                       }
                   }));
        }

        /// <summary>
        /// Writes the sum of last-day note and list counts to tblCount, the same total that
        /// DisplayTodo shows.
        /// </summary>
        private void ToDoCount()
        {
            int iCount = objnote.GetNotesCountForLastDay() + objtodo.GetListsCountForLastDay();
            tblCount.Text = iCount.ToString();
        }

        public void ClearObjects()
        {
            if (this.cnvDisplay != null)
            {
                cnvDisplay.Children.Clear();
            }
        }

        /// <summary>
        /// Refreshes only the last child. Because both fill loops run from the end of the list down
        /// to index 0, that child is the card for item 0, which is added last and drawn on top.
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
                            ControlImage.ControlStructure cs = (ControlImage.ControlStructure)cnvDisplay.Children[cnvDisplay.Children.Count - 1];
                            cs.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(cs.ObjectInstance);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        NoteClass objnote = new NoteClass();
        List<NoteObject> lstNotes = new List<NoteObject>();

        public void DisplayNotes()
        {
            try
            {
                cnvDisplay.Children.Clear();
                InkNote ucInk = new InkNote();

                // Asks for at most four notes. A null or empty result shows imgNoImage and hides
                // the count and the time label.
                lstNotes = objnote.GetLastDayCreatedNotes(4);

                if (lstNotes != null)
                {
                    if (lstNotes.Count > 0)
                    {
                        double spaceTop = 300;

                        imgNoImage.Visibility = Visibility.Collapsed;
                        // Walks backwards, so item 0 is added last and lies on top of the stack.
                        for (int i = lstNotes.Count - 1; i >= 0; i--)
                        {
                            ucInk = new InkNote();

                            ucInk.GetInkNoteFromNoteObject(lstNotes[i]);
                            ucInk.UpdateLayout();

                            ControlImage.ControlStructure cs = new ControlImage.ControlStructure();
                            cs.ObjectInstance = ucInk.Note;
                            cs.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(cs.ObjectInstance);
                            cs.ID = ucInk.Note.NoteID;
                            cs.ControlImageSource = ucInk.NoteStrokeImage;

                            // Falls back to rendering the note itself when it has no stroke image.
                            // Text notes first get a negative margin, then the ink is scaled to
                            // 0.30. The bitmap is stored on the note control and on the card.
                            if (ucInk.NoteStrokeImage == null)
                            {
                                if (ucInk.Note.NoteState == NoteObject.NoteType.Text)
                                {
                                    ucInk.Margin = new Thickness(-185, -50, -20, -15);
                                }
                                ucInk.TransformInk(0, 0.30, 0.30);
                                ucInk.UpdateLayout();
                                cs.ControlImageSource = ucInk.NoteStrokeImage = BelreRio.CommonControls.Common.GetBitMapFromVisual(ucInk);
                            }

                            cnvDisplay.Children.Add(cs);

                            int space = 7;
                            // Count / 2 is integer division. With 4 notes, i = 3, 2, 1, 0 gives
                            // -14, -7, 0, 7, and the next step lowers the last value to 5. The
                            // result is passed as the first argument to the card's TransformInk.
                            double val = (lstNotes.Count / 2) * -1 * space + (lstNotes.Count - i - 1) * space;
                            if (i == 0 && lstNotes.Count == 4)
                            {
                                val -= (((double)lstNotes.Count / 2));
                            }

                            cs.RenderTransformOrigin = new Point(0.0, 1.0);
                            cs.TransformInk(val, 1, 1);

                            // Shifts each deeper card left by 10. With 4 notes, i = 3 to 0 gives
                            // lefts of 50, 60, 70, 80.
                            Canvas.SetLeft(cs, 50 + ((lstNotes.Count - 1) * 10) - (i * 10));
                            // Starting at 300, each card lowers spaceTop by 30 while i + 1 >=
                            // Count / 2, and otherwise raises it by 40. With 4 notes this gives
                            // 270, 240, 210, 250. With 3 notes it gives 270, 240, 210, and the
                            // step below adds 46 for the last card to reach 256.
                            if ((i + 1) >= (lstNotes.Count / 2))
                            {
                                spaceTop -= 30;
                            }
                            else if ((i + 1) < (lstNotes.Count / 2))
                            {
                                spaceTop += 40;
                            }
                            if (lstNotes.Count != 4 && lstNotes.Count != 1)
                            {
                                if (i == 0)
                                {
                                    spaceTop += (lstNotes.Count + 1) * 11.5;
                                }
                            }
                            // The bottom offset is negative, so the cards sit below the canvas's
                            // bottom edge.
                            Canvas.SetBottom(cs, -spaceTop);
                        }

                        // Shows the age of item 0, the newest card on top.
                        tblNoteTime.Text = CommonDataFunctions.GetObjectCreatedDuration(lstNotes[0]);

                        grdEventNumber.Visibility = Visibility.Visible;
                        // Unlike DisplayTodo, this total counts notes only.
                        int iCount = objnote.GetNotesCountForLastDay();
                        tblCount.Text = iCount.ToString();

                        dt.Start();
                    }
                    else
                    {
                        imgNoImage.Visibility = Visibility.Visible;
                        grdEventNumber.Visibility = Visibility.Collapsed;
                        tblNoteTime.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    imgNoImage.Visibility = Visibility.Visible;
                    grdEventNumber.Visibility = Visibility.Collapsed;
                    tblNoteTime.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Builds a group of translate (0, 0), scale and rotate, where angle is in degrees. A scale
        /// of 0 is replaced by 0.28. The callers set RenderTransformOrigin to (0, 1), so the
        /// rotation pivots on the card's bottom-left corner.
        /// </summary>
        public TransformGroup TransformInk(double angle, double XScale, double YScale)
        {
            if (XScale == 0)
                XScale = .28;
            if (YScale == 0)
                YScale = .28;
            TransformGroup group = new TransformGroup();

            TranslateTransform tt = new TranslateTransform();
            tt.X = 0;
            tt.Y = 0;
            group.Children.Add(tt);

            ScaleTransform st = new ScaleTransform();
            st.ScaleX = XScale;
            st.ScaleY = YScale;
            group.Children.Add(st);
            RotateTransform rt = new RotateTransform();
            rt.Angle = angle;
            group.Children.Add(rt);

            return group;
        }

        /// <summary>
        /// Supplies the mixed note and to-do cache that DisplayTodo reads.
        /// </summary>
        MediumViewClass mvList = new MediumViewClass();
        ToDoListClass objtodo = new ToDoListClass();

        public void DisplayTodo()
        {
            try
            {
                cnvDisplay.Children.Clear();
                InkNote ucInk = new InkNote();

                List<MediumViewDisplayObject> lstMvd = new List<MediumViewDisplayObject>();
                List<UIElement> lstUIe = new List<UIElement>();

                // Loads up to four mixed items. If the cache comes back empty, the method loads
                // the last day's notes and then reads the cache a second time.
                lstMvd = mvList.GetRecentCache(4);

                if (lstMvd != null)
                {
                    if (lstMvd.Count <= 0)
                    {
                        List<NoteObject> lstNotes = new List<NoteObject>();

                        lstNotes = objnote.GetLastDayCreatedNotes(4);
                        lstMvd = mvList.GetRecentCache(4);
                    }

                    if (lstMvd.Count > 0)
                    {
                        double spaceTop = 280;
                        double xmargin = 7.5;

                        // The starting angle centres the fan on zero. With 4 items, -7.5 × 1.5 =
                        // -11.25, and the step below lowers it by 2 to -13.25. Adding 7.5 per card
                        // then gives -13.25, -5.75, 1.75, 9.25 for i = 3 to 0.
                        double xpos = ((Double)xmargin) * ((lstMvd.Count - 1) * 1.0 / 2) * -1;

                        if (lstMvd.Count > 1)
                        {
                            xpos -= 2;
                        }
                        double val = xpos;

                        imgNoImage.Visibility = Visibility.Collapsed;

                        for (int i = lstMvd.Count - 1; i >= 0; i--)
                        {
                            // val is the vertical step for this card, chosen by comparing i + 1
                            // with the integer Count / 2. With 4 items, spaceTop moves from 280 to
                            // 272.5, 265, 265, 272.5.
                            if ((i + 1) == lstMvd.Count / 2)
                            {
                                val = 0;
                            }
                            if ((i + 1) < (lstMvd.Count / 2))
                            {
                                val = Math.Abs(xmargin);
                            }
                            if ((i + 1) > (lstMvd.Count / 2))
                            {
                                val = -1 * xmargin;
                            }

                            spaceTop += val;

                            if (lstMvd[i].MediumViewDisplayObjectType.ToString() == "Todo")
                            {

                                ToDoList ucList = new ToDoList();
                                ucList.ListObject = (ToDoListObject)lstMvd[i].Content;
                                ucList.GetToDoListFromListObject(ucList.ListObject, ToDoList.DisplayItemCount);
                                ucList.UpdateLayout();

                                ControlImage.ControlStructure cs = new ControlImage.ControlStructure();
                                cs.ObjectInstance = ucList.ListObject;
                                cs.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(cs.ObjectInstance);
                                cs.ID = ucList.ListObject.Id;
                                cs.IsToDoList = true;
                                cs.ControlImageSource = ucList.ListImage;

                                // When the list has no cached image, one is rendered with
                                // GetImage(true). That image is stored on the list object, the
                                // list control and the card, so later fills can reuse it.
                                if (cs.ControlImageSource == null)
                                {
                                    cs.ControlImageSource = ucList.ListObject.ListImage = ucList.ListImage = ucList.GetImage(true);
                                }
                                cnvDisplay.Children.Add(cs);

                                cs.RenderTransformOrigin = new Point(0.0, 1.0);
                                cs.RenderTransform = TransformInk(xpos, 1, 1);
                                Canvas.SetLeft(cs, 50 + ((lstMvd.Count - 1) * 10) - (i * 10));
                                Canvas.SetBottom(cs, -spaceTop);
                            }
                            else
                            {
                                // Notes take their stroke image as it stands. This branch has no
                                // render fallback, unlike the list branch and DisplayNotes.
                                ucInk = new InkNote((NoteObject)lstMvd[i].Content);
                                ucInk.UpdateLayout();

                                ControlImage.ControlStructure cs = new ControlImage.ControlStructure();
                                cs.ObjectInstance = ucInk.Note;
                                cs.CreatedDurationText = CommonDataFunctions.GetObjectCreatedDurationOnCorkboard(cs.ObjectInstance);
                                cs.ID = ucInk.Note.NoteID;
                                cs.ControlImageSource = ucInk.NoteStrokeImage;

                                cnvDisplay.Children.Add(cs);

                                cs.RenderTransformOrigin = new Point(0.0, 1.0);
                                cs.RenderTransform = TransformInk(xpos, 1, 1);
                                Canvas.SetLeft(cs, 50 + ((lstMvd.Count - 1) * 10) - (i * 10));
                                Canvas.SetBottom(cs, -spaceTop);
                            }

                            xpos += xmargin;

                            // Overwritten on each pass, so the label ends up showing the age of
                            // item 0, the card on top.
                            tblNoteTime.Text = CommonDataFunctions.GetObjectCreatedDuration(lstMvd[i].Content);

                        }

                        grdEventNumber.Visibility = Visibility.Visible;
                        tblNoteTime.Visibility = Visibility.Visible;

                        // The badge counts all notes and lists from the last day, not only the
                        // cards shown.
                        int iCount = objnote.GetNotesCountForLastDay() + objtodo.GetListsCountForLastDay();

                        tblCount.Text = iCount.ToString();

                        dt.Start();
                    }
                    else
                    {
                        imgNoImage.Visibility = Visibility.Visible;
                        grdEventNumber.Visibility = Visibility.Collapsed;
                        tblNoteTime.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    imgNoImage.Visibility = Visibility.Visible;
                    grdEventNumber.Visibility = Visibility.Collapsed;
                    tblNoteTime.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }
    }
}
