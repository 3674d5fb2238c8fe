/*
 * Keeps a single busy indicator in a static field, built when the type is first used, and lets any
 * code show or hide it and learn of those changes through static events. showpreloaderevent and
 * hidepreloaderevent set the shared instance's visibility and then raise onShowPreloader or
 * onHidePreloader. The close button hides nothing itself; it only raises OnCloseLoader. StartAnim
 * and StopAnim show and hide the LayoutChangeWaiter element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorvoVan.Common;

namespace BelreRio.Controls
{
    public partial class Loader : UserControl
    {
        /// <summary>
        /// Registered as an attached property but read and written only through the
        /// PreloaderAnimation instance wrapper.
        /// </summary>
        private static readonly DependencyProperty PreloaderProperty = DependencyProperty.RegisterAttached("PreloaderAnimation", typeof(string), typeof(Loader));

        //delegate

        public delegate void showpreloader();        
        public static event showpreloader onShowPreloader;


        public delegate void hidepreloader();
        public static event hidepreloader onHidePreloader;

        public static event CloseLoader OnCloseLoader;

        public delegate void CloseLoader();
        
        /// <summary>
        /// The private constructor makes this the only instance; it is created on the thread that
        /// first touches the type, which must be able to create WPF elements.
        /// </summary>
        public static Loader _loaderInstance = new Loader();

        private Loader()
        {
            InitializeComponent();
            btnClose.Click += new RoutedEventHandler(btnClose_Click);
        }

        /// <summary>
        /// Closing is left to subscribers, for example by calling hidepreloaderevent.
        /// </summary>
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (OnCloseLoader != null)
            {
                OnCloseLoader();
            }
        }

        public string PreloaderAnimation
        {
            set { this.SetValue(PreloaderProperty, value); }
            get { return ((string)this.GetValue(PreloaderProperty)); }
        }

        /// <summary>
        /// To start rotate the animation
        /// </summary>
        public void StartAnim()
        {
            try
            {
                // Failures here are swallowed silently, while StopAnim lets its exceptions reach
                // the caller.
                LayoutChangeWaiter.Show();
            }
            catch(Exception)
            {}
        }

        /// <summary>
        /// To stop rotate the animation
        /// </summary>
        public void StopAnim()
        {
            LayoutChangeWaiter.Hide();
        }

        /// <summary>
        /// To Display Preloader
        /// </summary>
        public static void showpreloaderevent()
        {
            try
            {
                // The show event is raised on every call, whether or not the visibility changed.
                if (!_loaderInstance.IsVisible)
                {

                    _loaderInstance.Visibility = Visibility.Visible; 
                }
                if (onShowPreloader != null)
                {
                    onShowPreloader();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// To Hide Preloader
        /// </summary>
        public static void hidepreloaderevent()
        {
            try
            {
                // Hidden rather than Collapsed, so the loader keeps its layout space while
                // invisible.
                _loaderInstance.Visibility = Visibility.Hidden;    
                if (onHidePreloader != null)
                {
                    onHidePreloader();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// To Get instance of preloader
        /// </summary>
        public static Loader getpreloaderinstance()
        {
            return _loaderInstance;
        }
    }
}
