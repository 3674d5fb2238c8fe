/*
 * Decodes image files on a background thread and hands each bitmap to its Image control through
 * that control's Dispatcher. Callers add tasks under a shared lock. Enqueue starts a new worker
 * thread only while the Working flag is clear. The worker drains the queue, pausing 100 ms after
 * each task, and HasTasks clears Working inside the same lock once the queue is empty, so a later
 * task starts a fresh thread. A task whose decode throws goes back to the tail up to five more
 * times.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using IXVEVO.Helpers;
using System.Collections;
using System.Windows.Threading;

namespace PhotoCanvas.Workers
{
    public class ImageWorker
    {
        #region Fields (3)

        // Private Fields (3) 

        private const int IMAGE_WAIT_TIME = 100;
        /// <summary>
        /// Retries after the first failure, so a task is tried at most six times in all.
        /// </summary>
        private const int MAX_ATTEMPTS = 5;
        private Thread ImageThread;
        private Queue UpdateTasks;
        private readonly object SyncRoot = new object();
        private bool Working;

        #endregion Fields

        #region Constructors (1)

        // Public Constructors (1) 

        public ImageWorker()
        {
            UpdateTasks = new Queue();
            ImageThread = new Thread(new ThreadStart(StartWorking));
        }

        #endregion Constructors

        #region Methods (4)

        // Public Methods (2) 

        public void InitializeImage(Image img, string filename, int decodePixelWidth)
        {
            Enqueue(new Task(img, filename, decodePixelWidth));
        }
        public void InitializeImage(Image img, string filename)
        {
            Enqueue(new Task(img, filename));
        }
        // Private Methods (2) 

        private void Enqueue(Task task)
        {
            lock (SyncRoot)
            {
                UpdateTasks.Enqueue(task);
                // Working is still true while a thread drains the queue, so the new task is left
                // for that thread.
                if (!Working)
                {
                    Working = true;
                    ImageThread = new Thread(new ThreadStart(StartWorking));
                    ImageThread.Start();
                }
            }
        }

        private void StartWorking()
        {
            while (HasTasks())
            {
                Task task;
                // The queue cannot be empty here: only this thread removes items, and HasTasks has
                // just seen at least one.
                lock (SyncRoot) task = (Task)UpdateTasks.Dequeue();
                Image taskedImage = task.ImageControl;
                try
                {
                    BitmapImage bmi;
                    // Tasks made without a width carry -1, and a width of zero also falls through
                    // to a full-size decode.
                    if (task.DecodePixelWidth > 0)
                    {
                        bmi = ImageCreation.GetFrozenImageSource(task.Filename, task.DecodePixelWidth);
                    }
                    else
                    {
                        bmi = ImageCreation.GetFrozenImageSource(task.Filename);
                    }
                    // Source may only be set on the control's own thread, so the assignment is
                    // posted to its Dispatcher.
                    Dispatcher dispatcher = taskedImage.Dispatcher;
                    dispatcher.BeginInvoke(new ThreadStart(() =>
                    {
                        taskedImage.Source = bmi;
                    }));
                }
                catch
                {
                    if (task.Attempts < MAX_ATTEMPTS)
                    {
                        // Task is a struct, so this increments the local copy, and that copy is
                        // what goes back on the queue.
                        task.Attempts++;
                        lock (SyncRoot) UpdateTasks.Enqueue(task);
                    }
                }
                Thread.Sleep(IMAGE_WAIT_TIME);
            }
        }

        private bool HasTasks()
        {
            lock (SyncRoot)
            {
                if (UpdateTasks.Count > 0)
                {
                    return true;
                }
                // Clearing Working under the same lock that Enqueue takes means each new task is
                // either picked up by this loop or starts a new thread.
                Working = false;
                return false;
            }
        }

        #endregion Methods

        // Structs (1) 

        private struct Task
        {
            public int Attempts;

            public string Filename;

            public Image ImageControl;

            public int DecodePixelWidth;

            #region Constructors (2)

            // Public Constructors (2) 

            public Task(Image imageControl, string filename, int decodePixelWidth)
            {
                ImageControl = imageControl;
                Filename = filename;
                DecodePixelWidth = decodePixelWidth;
                Attempts = 0;
            }
            public Task(Image imageControl, string filename)
            {
                ImageControl = imageControl;
                Filename = filename;
                // -1 marks that no width was requested, which StartWorking treats as a full-size
                // decode.
                DecodePixelWidth = -1;
                Attempts = 0;
            }

            #endregion Constructors
        }
    }
}
