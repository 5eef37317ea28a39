/*
 * Gives each list item an IsPressed dependency property that is true only while a mouse button is
 * held down over it. The list box swaps its item container for CustomListBoxItem, so every
 * generated item carries that property.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxveTix.UI.Controls
{
    /// <summary>
    /// 自定義的ListBox。
    /// </summary>
    public class CustomListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride() 
        { 
            // Called for each item that is not already its own container, so every item gets a
            // CustomListBoxItem.
            return new CustomListBoxItem(); 
        } 
    }

    /// <summary>
    /// 自定義的ListBoxItem。
    /// </summary>
    public class CustomListBoxItem : ListBoxItem
    {
        /// <summary>
        /// Registered with a default of false, so an item is unpressed until a mouse down reaches
        /// it.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register("IsPressed", typeof(bool), typeof(CustomListBoxItem), new PropertyMetadata(false));
        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Base handling runs first so normal selection still happens. Releasing the button or
            // moving the pointer off the item clears the flag again.
            this.IsPressed = true;
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            this.IsPressed = false;
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.IsPressed = false;
        }
    }
}
