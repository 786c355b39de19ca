/*
 * A list box item that carries an extra element, CardBack, as a dependency property, so it can be
 * set, styled and bound from XAML like the built-in properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelleTra.ListBoxControl
{
    public class FlashcardListBoxItem : ListBoxItem
    {
        #region Dependency Properties
        public static DependencyProperty CardBackProperty = DependencyProperty.Register(
            "CardBack", typeof(FrameworkElement), typeof(FlashcardListBoxItem), new PropertyMetadata());

        public FrameworkElement CardBack
        {
            get { return (FrameworkElement)this.GetValue(CardBackProperty); }
            set { this.SetValue(CardBackProperty, value); }
        }
        #endregion
    }
}
