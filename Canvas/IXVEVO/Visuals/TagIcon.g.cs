#pragma warning disable 1591

namespace IXVEVO.Visuals {
    
    
    /// <summary>
    /// Tagicon
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class TagIcon : System.Windows.Controls.UserControl, IVirtualizable {
        
        
        public string TagName { 
            get { return EnabledText.Text; } 

            set { EnabledText.Text = value;
                  DisabledText.Text = value;}
        }
        public TagIcon()
        {
            this.InitializeComponent();
        }

        public TagIcon(string text)
        {
            this.InitializeComponent();
            TagName = text;
        }

        public TagIcon(string text, bool showDelete)
        {
            this.InitializeComponent();
            if (showDelete)
                this.DeleteBtn.Visibility = System.Windows.Visibility.Visible;
            TagName = text;
        }

        private void DisableAnimation_Completed(object sender, System.EventArgs e)
        {
            DisabledView.Opacity = 1;
            EnabledView.Opacity = 0;
            DisabledView.Visibility = System.Windows.Visibility.Visible;
            EnabledView.Visibility = System.Windows.Visibility.Hidden;
        }

        private void EnableAnimation_Completed(object sender, System.EventArgs e)
        {
            EnabledView.Opacity = 1;
            DisabledView.Opacity = 0;
            EnabledView.Visibility = System.Windows.Visibility.Visible;
            DisabledView.Visibility = System.Windows.Visibility.Hidden;
        }
        public void Disable()
        {
            var animation = TryFindResource("DisableAnimation") as System.Windows.Media.Animation.Storyboard;
            if (animation != null)
            animation.Begin(this);
        }

        public void Enable()
        {
            var animation = TryFindResource("EnableAnimation") as System.Windows.Media.Animation.Storyboard;
            if (animation != null)
                animation.Begin(this);
        }


        #region IVirtualizable Member
        //===========================================================================
        public object GenerateData()
        {
            return TagName;
        }

        public void InitializeFromData(object data)
        {
            TagName = (string) data;
        }

        private bool _virtualized;

        public void Virtualize()
        {
            _virtualized = true;
        }

        public void UnVirtualize()
        {
            _virtualized = false;
        }

        public bool IsVirtualized()
        {
            return _virtualized;
        }
        //===========================================================================
        #endregion


    }
}

#pragma warning restore 1591
