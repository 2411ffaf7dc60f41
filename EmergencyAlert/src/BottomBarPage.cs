/*
 * A tabbed page that carries a fixed-mode flag and a bar theme setting.
 */
using Xamarin.Forms;

namespace EmergencyAlert {
    public class BottomBarPage : TabbedPage {
        public bool FixedMode { get; set; }
        public BarThemeTypes BarTheme { get; set; }

        /// <summary>
        /// Public wrapper so code outside the page can invoke the protected OnCurrentPageChanged.
        /// </summary>
        public void RaiseCurrentPageChanged () {
            OnCurrentPageChanged ();
        }

        public enum BarThemeTypes {
            Light,
            DarkWithAlpha,
            DarkWithoutAlpha
        }
    }
}
