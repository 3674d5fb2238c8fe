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
    public class Preferences : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.ContentControl PreferencesUI;
        
        internal System.Windows.Controls.CheckBox CheckBoxMagicMenuOnFirstClick;
        
        internal System.Windows.Controls.TextBlock TextBlockSmartletAlertsEnabled;
        
        internal System.Windows.Controls.CheckBox CheckBoxSmartletAlertsEnabled;
        
        internal System.Windows.Controls.Button ButtonDefaults;
        
        private bool _contentLoaded;
        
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
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/SmartCenter;component/personalizeuicontrols/preferences.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\personalizeuicontrols\Preferences.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute(), 
         System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.PreferencesUI = ((System.Windows.Controls.ContentControl)(target));
            return;
            case 2:
            this.CheckBoxMagicMenuOnFirstClick = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 3:
            this.TextBlockSmartletAlertsEnabled = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 4:
            this.CheckBoxSmartletAlertsEnabled = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 5:
            this.ButtonDefaults = ((System.Windows.Controls.Button)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
