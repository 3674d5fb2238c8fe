#pragma warning disable 1591

namespace IXVEVO.Visuals {
    
    
    /// <summary>
    /// Tagicon
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class TagIcon : System.Windows.Controls.UserControl, IVirtualizable, System.Windows.Markup.IComponentConnector {
        
        
        #line 19 "..\..\..\..\Visuals\Tagicon.xaml"
        internal System.Windows.Controls.Grid EnabledView;
        
        #line default
        #line hidden
        
        
        #line 23 "..\..\..\..\Visuals\Tagicon.xaml"
        internal System.Windows.Controls.TextBlock EnabledText;
        
        #line default
        #line hidden
        
        
        #line 26 "..\..\..\..\Visuals\Tagicon.xaml"
        internal System.Windows.Controls.Button DeleteBtn;
        
        #line default
        #line hidden
        
        
        #line 32 "..\..\..\..\Visuals\Tagicon.xaml"
        internal System.Windows.Controls.Grid DisabledView;
        
        #line default
        #line hidden
        
        
        #line 36 "..\..\..\..\Visuals\Tagicon.xaml"
        internal System.Windows.Controls.TextBlock DisabledText;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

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
            DisabledView.Visibility = System.Windows.Visibility.Visible;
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


        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Canvas;component/visuals/tagicon.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Visuals\Tagicon.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 15 "..\..\..\..\Visuals\Tagicon.xaml"
            ((System.Windows.Media.Animation.Storyboard)(target)).Completed += new System.EventHandler(this.DisableAnimation_Completed);
            
            #line default
            #line hidden
            break;
            case 2:
            
            #line 16 "..\..\..\..\Visuals\Tagicon.xaml"
            ((System.Windows.Media.Animation.Storyboard)(target)).Completed += new System.EventHandler(this.EnableAnimation_Completed);
            
            #line default
            #line hidden
            break;
            case 3:
            this.EnabledView = ((System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this.EnabledText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.DeleteBtn = ((System.Windows.Controls.Button)(target));
            return;
            case 6:
            this.DisabledView = ((System.Windows.Controls.Grid)(target));
            return;
            case 7:
            this.DisabledText = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
