namespace MelleTra { 
    using System;
    
    
    /// <summary>
    ///FlashcardsDisplay 的相对路径
    ///相对起始路径为
    ///Tool Source/EvriVel/Flashcards/FlashcardsDisplay.xaml
    /// </summary>
    public partial class FlashcardsDisplay : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// _itemsControl Name Field
        /// </summary>
        internal MelleTra.ListBoxControl.FlashcardListBox _itemsControl;
        
        /// <summary>
        /// cardControls Name Field
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup cardControls;
        
        /// <summary>
        /// leftArrow Name Field
        /// </summary>
        internal System.Windows.Controls.Button leftArrow;
        
        /// <summary>
        /// rightArrow Name Field
        /// </summary>
        internal System.Windows.Controls.Button rightArrow;
        
        /// <summary>
        /// divider Name Field
        /// </summary>
        internal System.Windows.Shapes.Path divider;
        
        /// <summary>
        /// CloseButton Name Field
        /// </summary>
        internal System.Windows.Controls.Button CloseButton;
        
        /// <summary>
        /// multipleCardControls Name Field
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup multipleCardControls;

        /// <summary>
        /// showMultipleCheckbox Name Field
        /// </summary>
        internal System.Windows.Controls.CheckBox showMultipleCheckbox;

        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/MelleTra;component/flashcardsdisplay.xaml", System.UriKind.Relative);

            #line 1 "..\..\Flashcards\FlashcardsDisplay.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);

            #line default
            #line hidden
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification="Generated code.")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this._itemsControl = ((MelleTra.ListBoxControl.FlashcardListBox)(target));
            return;
            case 2:
            this.cardControls = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 3:
            this.leftArrow = ((System.Windows.Controls.Button)(target));
            return;
            case 4:
            this.rightArrow = ((System.Windows.Controls.Button)(target));
            return;
            case 5:
            this.divider = ((System.Windows.Shapes.Path)(target));
            return;
            case 6:
            this.CloseButton = ((System.Windows.Controls.Button)(target));
            return;
            case 7:
            this.multipleCardControls = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 8:
            this.showMultipleCheckbox = ((System.Windows.Controls.CheckBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
