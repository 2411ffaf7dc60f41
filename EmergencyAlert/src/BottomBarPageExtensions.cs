/*
 * Registers an attached TabColor property that defaults to transparent, settable on any bindable
 * object through the paired static accessors.
 */
using Xamarin.Forms;

namespace EmergencyAlert {
    public static class BottomBarPageExtensions {

        public static readonly BindableProperty TabColorProperty =
            BindableProperty.CreateAttached ("TabColor", typeof(Color), typeof(BottomBarPageExtensions), Color.Transparent);

        public static void SetTabColor (BindableObject bindable, Color color) {
            bindable.SetValue (TabColorProperty, color);
        }

        public static Color GetTabColor (BindableObject bindable) {
            // The cast holds because the property is registered with type Color.
            return (Color)bindable.GetValue (TabColorProperty);
        }
    }
}
