/*
 * A TextBox that selects its whole text whenever it gains focus, by keyboard or mouse, so typing
 * replaces the old value.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace RssCFLExplorer
{
    public class DefaultSelectedTextBox : TextBox
    {
        bool _firstFocus;

        static DefaultSelectedTextBox()
        {
            // Keeps the standard TextBox look; without this, the subclass would look for a style
            // keyed to its own type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DefaultSelectedTextBox), new FrameworkPropertyMetadata(typeof(TextBox)));
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            SelectAll();
            // Only a click that gives focus needs the reselect on mouse-up.
            _firstFocus = Mouse.LeftButton == MouseButtonState.Pressed;
            base.OnGotFocus(e);
        }

        /// <summary>
        /// A click that gives focus would otherwise place the caret on mouse-up and drop the
        /// selection made in OnGotFocus. The flag reselects once, so later clicks position the
        /// caret normally.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (_firstFocus)
            {
                SelectAll();
                _firstFocus = false;
            }

            base.OnMouseUp(e);
        }
    }
}
