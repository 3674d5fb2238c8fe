namespace Ixvevo.SmartCenter.Controls {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// TileDetailControl
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class TileDetailControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        internal System.Windows.Controls.Image iconApplication;
        internal System.Windows.Controls.Button ButtonChange;
        internal System.Windows.Controls.Button ButtonDelete;
        internal System.Windows.Controls.Image iconApplicationChrome;
        internal System.Windows.Controls.StackPanel PanelColors;
        internal System.Windows.Controls.StackPanel PanelCustomColor;
        internal System.Windows.Controls.RadioButton RadioButtonCustomColor;
        internal Ixvevo.SmartCenter.Controls.ColorPicker ColorPickerUI;
        internal System.Windows.Controls.TextBlock moveInstructionMessage;
        private bool _contentLoaded;
        /// <summary>
        /// Default Constructor
        /// </summary>
        public TileDetailControl() {
            InitializeComponent();
        }
        public void InitializeData() {
            this.ColorPickerUI.LoadColors();
        }
        public void CheckColor(System.Windows.Media.Color c) {
            foreach(System.Windows.Controls.Panel customColors in this.PanelColors.Children) {
                foreach (System.Windows.Controls.RadioButton rb in customColors.Children) {

					if ((rb.Background as System.Windows.Media.SolidColorBrush).Color.Equals(c)) 					
					{
						rb.IsChecked = true;
					}
					else
					{
						rb.IsChecked = false;
					}
                }
            }
        }

        /// <summary>
        /// Uncheck previously selected color
        /// </summary>
        public void UnCheckPreSelectedColor() {
            foreach(System.Windows.Controls.Panel customColors in this.PanelColors.Children) {
                foreach (System.Windows.Controls.RadioButton rb in customColors.Children) {
					if (rb.IsChecked == true)
                    {
                       rb.IsChecked = false;
                    }
                }
            }
        }

        public void CleanUpData() {
			if(null != ColorPickerUI) {
				this.ColorPickerUI.Clear();
			}
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/SmartCenter;component/personalizeuicontrols/tiledetailcontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\PersonalizeUiControls\TileDetailControl.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.iconApplication = ((System.Windows.Controls.Image)(target));
            return;
            case 2:
            this.ButtonChange = ((System.Windows.Controls.Button)(target));
            return;
            case 3:
            this.ButtonDelete = ((System.Windows.Controls.Button)(target));
            return;
            case 4:
            this.iconApplicationChrome = ((System.Windows.Controls.Image)(target));
            return;
            case 5:
            this.PanelColors = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 6:
            this.PanelCustomColor = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 7:
            this.RadioButtonCustomColor = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 8:
            this.ColorPickerUI = ((Ixvevo.SmartCenter.Controls.ColorPicker)(target));
            return;
            case 9:
            this.moveInstructionMessage = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
