/*
 * Supplies flashcard-style item containers for a list box. Each item is wrapped in a
 * FlashcardListBoxItem unless it already is one, and each prepared container gets its own back
 * face built from ItemBackTemplate and bound to the item. The two display-side strings are
 * registered and stored as dependency properties but are not read in this class.
 */
using System.Windows;
using System.Windows.Controls;


namespace MelleTra.ListBoxControl
{
    public class FlashcardListBox : ListBox
    {
        public static DependencyProperty ItemBackTemplateProperty;
        public DataTemplate ItemBackTemplate
        {
            get => (DataTemplate) this.GetValue(ItemBackTemplateProperty);
            set => this.SetValue(ItemBackTemplateProperty, value);
        }

        public static DependencyProperty FrontDisplaySideProperty;
        public string FrontDisplaySide
        {
            get => (string) this.GetValue(FrontDisplaySideProperty);
            set => this.SetValue(FrontDisplaySideProperty, value);
        }

        public static DependencyProperty BackDisplaySideProperty;
        public string BackDisplaySide
        {
            get => (string) this.GetValue(BackDisplaySideProperty);
            set => this.SetValue(BackDisplaySideProperty, value);
        }


        static FlashcardListBox()
        {
            ItemBackTemplateProperty = DependencyProperty.Register(
                nameof(ItemBackTemplate),
                typeof(DataTemplate),
                typeof(FlashcardListBox),
                new FrameworkPropertyMetadata());

            FrontDisplaySideProperty = DependencyProperty.Register(
                nameof(FrontDisplaySide),
                typeof(string),
                typeof(FlashcardListBox),
                new FrameworkPropertyMetadata());

            BackDisplaySideProperty = DependencyProperty.Register(
                nameof(BackDisplaySide),
                typeof(string),
                typeof(FlashcardListBox),
                new FrameworkPropertyMetadata());
        }

        /// <summary>
        /// Items that already are FlashcardListBoxItem instances are used as their own containers,
        /// so no new container is generated for them.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is FlashcardListBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FlashcardListBoxItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var container = (FlashcardListBoxItem) element;
            // ItemBackTemplate must be set before containers are prepared, and the template's root
            // must be a FrameworkElement. LoadContent builds a new element tree on each call, so
            // every container gets its own back face rather than a shared one.
            container.CardBack = (FrameworkElement) ItemBackTemplate.LoadContent();
            // Setting the DataContext to the item lets bindings inside the back template resolve
            // against that item.
            container.CardBack.DataContext = item;

            base.PrepareContainerForItemOverride(element, item);
        }        
    }    
}
