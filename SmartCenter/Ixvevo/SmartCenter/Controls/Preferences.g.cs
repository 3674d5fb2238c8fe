namespace Ixvevo.SmartCenter.Controls {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class Preferences : System.Windows.Controls.UserControl {
        
        private hp.SmartCenter.Properties.Settings _settings = hp.SmartCenter.Properties.Settings.Default;
        
        public Preferences() {
            this.InitializeComponent();
            InitializeData();
            InitializeEvents();
        }
        
        internal void InitializeData() {
            CheckBoxMagicMenuOnFirstClick.IsChecked = _settings.FirstClickShowsMagicMenu;
            CheckBoxSmartletAlertsEnabled.IsChecked = _settings.SmartletAlertsEnabled;
        }
        
        private void InitializeEvents() {
            this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(Preferences_IsVisibleChanged);
            ButtonDefaults.Click += new System.Windows.RoutedEventHandler(ButtonDefaults_Click);
        }
        
        private void ButtonDefaults_Click(object sender, System.Windows.RoutedEventArgs e) {
            CheckBoxMagicMenuOnFirstClick.IsChecked = true;
            CheckBoxSmartletAlertsEnabled.IsChecked = true;
        }
        
        private void Preferences_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            if (!IsVisible)
            {
              _settings.FirstClickShowsMagicMenu = (bool)(CheckBoxMagicMenuOnFirstClick.IsChecked == true);
              _settings.SmartletAlertsEnabled = (bool)(CheckBoxSmartletAlertsEnabled.IsChecked == true);
        
              hp.SmartCenter.Properties.Settings.Default.Save();
            }
        	else
        	{
        	  var mainWindow = Application.Current.MainWindow as hp.SmartCenter.ControlWindow;
        	  mainWindow.WaitIndicatorElement.StopAnimation();
        	}
                
        }
        
        private int ParseTextBoxToInt(TextBox box, int oldValue)
        {
            int val;
            if (Int32.TryParse(box.Text, out val))
            {
                return val;
            }
        
            return oldValue;
        }
    }
}
