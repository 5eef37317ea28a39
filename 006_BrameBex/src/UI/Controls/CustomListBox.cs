/*
 * A ListBox whose generated item containers are CustomListBoxItem. Each item has an IsPressed
 * dependency property that is true from mouse down until mouse up, or until the pointer leaves, so
 * templates can style an item while it is held. Resetting on leave keeps an item from staying
 * pressed when the button is released outside it. Without the container override, generated items
 * would be plain ListBoxItem objects without the property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xaml;

namespace BrameBex.UI.Controls
{
    public class CustomListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CustomListBoxItem();
        }
    }

    public class CustomListBoxItem : ListBoxItem
    {
        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.Register
            (
                "IsPressed",
                typeof(bool),
                typeof(CustomListBoxItem),
                new PropertyMetadata(false)
            );

        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            IsPressed = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            IsPressed = false;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IsPressed = false;
        }
    }
}
