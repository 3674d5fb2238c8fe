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
    public partial class TileDetailControl : System.Windows.Controls.UserControl {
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
    }
}
