/*
 * Drives a bottom-sheet menu that slides up over the page. A menu button toggles the sheet between
 * closed and half height. A pan gesture drags it and then snaps it to the nearest of three height
 * fractions. Taps on menu entries close it and broadcast a "Navigate" message carrying a title.
 * The field y holds the sheet's last resting translation: drags start from it, and every open,
 * close and snap rewrites it, alongside menuIsOpen, which the button reads to choose its
 * direction.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WellaZo.Models;

namespace WellaZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseBottomMenuPage : ContentPage
    {
        bool menuIsOpen;

        public BaseBottomMenuPage()
        {
            InitializeComponent();
        }

        void MenuButton_Clicked(object sender, EventArgs e)
        {
            if (menuIsOpen)
            {
                dismissBottomSheet();
            }
            else
            {
                openBottomSheet();
            }
        }

        void Handle_MenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with a null item, which this
            // guard ignores; the clearing lets the same row be picked twice in a row.
            if (((ListView)sender).SelectedItem == null) return;
            HomeMenuItem item = (HomeMenuItem)e.SelectedItem;
            ((ListView)sender).SelectedItem = null;

            dismissBottomSheet();
            MessagingCenter.Send(this, "Navigate", item.Title);
        }

        double x, y;

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:

                    // Keeps the drag between 0 (closed) and -0.75 of the page height, for example
                    // between 0 and -600 when Height is 800.
                    double translatedY = Math.Max(Math.Min(0, y + e.TotalY), -Math.Abs(this.Height * 0.25 - this.Height));

                    bottomSheet.TranslateTo(bottomSheet.X, translatedY, 20);
                    break;

                case GestureStatus.Completed:

                    // Stores where the sheet sits, from which the snap target is worked out.
                    y = bottomSheet.TranslationY;

                    // Math.Min(0, -1000) is -1000, so a snap target never goes above -1000.
                    // With Height 800, anchor 0.85 gives -680, and with Height 1200 it gives
                    // -1020, which is clamped to -1000.
                    double state = Math.Max(Math.Min(0, -1000), -Math.Abs(getClosestLockState(e.TotalY + y)));

                    // A negative TotalY means the finger moved up the screen, so upward releases
                    // snap with SpringIn and downward ones with SpringOut.
                    if (isSwipeUp(e))
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, state, 250, Easing.SpringIn);
                    }
                    else
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, state, 250, Easing.SpringOut);
                    }

                    y = state;
                    break;
            }
        }

        public bool isSwipeUp(PanUpdatedEventArgs e)
        {
            if (e.TotalY < 0) { return true; }
            return false;
        }

        /// <summary>
        /// Turns a translation into the nearest anchor's offset, and sets menuIsOpen as a side
        /// effect. With Height 800 and -300, the proportion is 0.375; the distances are 0.375,
        /// 0.125 and 0.475, so 0.5 wins and 400 is returned. If Height is zero, the proportion is
        /// not finite, no distance is below 10000, and the closed anchor is kept.
        /// </summary>
        public double getClosestLockState(double TranslationY)
        {
            double[] anchors = new double[] { 0.00, 0.5, 0.85 };

            double proportion = Math.Abs(TranslationY) / this.Height;

            double currentMinDistance = 10000;

            int currentIndex = 0;

            for (int i = 0; i < anchors.Length; i++)
            {
                double distance = Math.Abs(anchors[i] - proportion);

                // The strict comparison means a tie keeps the earlier, lower anchor.
                if (distance < currentMinDistance)
                {
                    currentMinDistance = distance;

                    currentIndex = i;
                }
            }

            double resultant = anchors[currentIndex];

            double coordinate = getProportionCoordinate(resultant);

            // Only the first anchor, 0, counts as closed.
            menuIsOpen = currentIndex != 0;

            return coordinate;
        }

        public double getProportionCoordinate(double proportion)
        {
            return proportion * this.Height;
        }

        void dismissBottomSheet()
        {
            // The 0 anchor gives 0, so the sheet returns to its resting position, out of view.
            double state = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0.00)));

            bottomSheet.TranslateTo(bottomSheet.X, state, 450, Easing.SpringOut);
            y = state;

            menuIsOpen = false;
        }

        void openBottomSheet()
        {
            // Half height, for example -400 when Height is 800.
            double state = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0.5)));

            bottomSheet.TranslateTo(bottomSheet.X, state, 150, Easing.SpringIn);
            y = state;

            menuIsOpen = true;
        }

        void MenuSelected(string item)
        {
            dismissBottomSheet();
            MessagingCenter.Send(this, "Navigate", item);
        }

        void Home_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("Home");
        }
        void Chip_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("SOC Chip Search");
        }
        void Cross_Tapped(System.Object sender, System.EventArgs e)
        {
            // Shows or hides the nested list of entries instead of navigating.
            CrossMenu.IsVisible = !CrossMenu.IsVisible;
        }

        /// <summary>
        /// PMS, RAL, RGB and CMYK all send the same "SOC Chip Search" title as the chip entry.
        /// </summary>
        void PMS_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("SOC Chip Search");
        }

        void RAL_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("SOC Chip Search");
        }
        void RGB_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("SOC Chip Search");
        }
        void CMYK_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("SOC Chip Search");
        }
        void Web_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("MPC on the Web");
        }
        void Contact_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("Contact Us");
        }
    }
}
