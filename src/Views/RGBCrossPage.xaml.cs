/*
 * Looks up a paint number from three typed RGB values and hosts a draggable bottom-sheet menu that
 * sends navigation requests. The constructor loads the conversion list once, and Search builds a
 * text key from the three entries and matches it against that list. The sheet's resting offset is
 * kept in y and its state in menuIsOpen. Dragging, snapping and the open and dismiss helpers all
 * update both. Menu taps dismiss the sheet before sending a "Navigate" message that carries a menu
 * title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WellaZo.Services;
using WellaZo.Models;
using Acr.UserDialogs;
using Newtonsoft.Json;

namespace WellaZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RGBCrossPage : ContentPage
    {
        /// <summary>
        /// Filled once in the constructor; Search only reads it, so later database changes are not
        /// seen while the page lives.
        /// </summary>
        List<RGB_Conversion> crossReferences;
        RGB_Conversion selectedRef;
        bool menuIsOpen = false;
        /// <summary>
        /// y holds the sheet's resting vertical translation, the base that pan deltas are added to;
        /// every move or snap of the sheet resets it.
        /// </summary>
        double x, y = 0;

        public RGBCrossPage()
        {
            InitializeComponent();
            crossReferences = LocalDatabase.Current.GetRGB_Conversions();
            btnClear.Clicked += BtnClear_Clicked;
            btnSearch.Clicked += BtnSearch_Clicked;
            // Return in red focuses green, return in green focuses blue, and return in blue runs
            // the search.
            txtRed.Completed += TxtRed_Completed;
            txtGreen.Completed += TxtGreen_Completed;
            txtBlue.Completed += TxtBlue_Completed;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                buffer.HeightRequest = 80;
            }
        }

        private void TxtBlue_Completed(object sender, EventArgs e)
        {
            Search();
        }

        private void TxtGreen_Completed(object sender, EventArgs e)
        {
            txtBlue.Focus();
        }

        private void TxtRed_Completed(object sender, EventArgs e)
        {
            txtGreen.Focus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void BtnClear_Clicked(object sender, EventArgs e)
        {
            txtRed.Text = string.Empty;
            txtGreen.Text = string.Empty;
            txtBlue.Text = string.Empty;
            lblResult.Text = string.Empty;
            resultCard.IsVisible = false;
        }

        private void BtnSearch_Clicked(object sender, EventArgs e)
        {
            Search();
        }

        private void Search()
        {
            // For red 255, green 0, blue 0 the key is "R 255 G 0 B 0"; spaces typed into an entry
            // are kept, so " 0" gives a double space and no match.
            var searchTerm = "R " + txtRed.Text + " G " + txtGreen.Text + " B " + txtBlue.Text;
            // Matches the whole COLOR_ID_NUMBER on upper-cased text, so blue 4 does not find B 45.
            // The list is loaded once in the constructor.
            selectedRef = crossReferences.Where(res => res.COLOR_ID_NUMBER.ToUpper() == searchTerm.ToUpper()).FirstOrDefault();
            if (selectedRef == null)
            {
                // Both the not-found and found branches show the result card; only Clear hides it
                // again.
                lblResult.Text = "Not Found. Please reach out to us using the Contact Us page.";
                resultCard.IsVisible = true;
            }
            else
            {
                // The displayed paint number is MPC_NUMBER with "MP" in front.
                lblResult.Text = "MP" + selectedRef.MPC_NUMBER;
                resultCard.IsVisible = true;
            }
        }

        private void MenuButton_Clicked(object sender, EventArgs e)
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
            // Clearing SelectedItem below raises this handler again with a null selection, which
            // this check ignores.
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }
            // The item is read from the event args before the selection is cleared.
            var item = (HomeMenuItem)e.SelectedItem;
            ((ListView)sender).SelectedItem = null;
            dismissBottomSheet();
            MessagingCenter.Send(this, "Navigate", item.Title);
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Keeps the drag between 0 (closed) and minus three quarters of the page
                    // height; for Height 800 the sheet moves within -600 to 0.
                    var newY = Math.Max(Math.Min(0, y + e.TotalY), -Math.Abs((Height * 0.25) - Height));
                    bottomSheet.TranslateTo(bottomSheet.X, newY, 20);
                    break;

                case GestureStatus.Completed:
                    y = bottomSheet.TranslationY;
                    // Math.Min(0, -1000) is -1000, so the target is the negated nearest lock
                    // position, never below -1000; for Height 800 and a sum of -350 the fraction
                    // is 0.4375, the nearest state is 0.5, and calcY is -400.
                    var calcY = Math.Max(Math.Min(0, -1000), -Math.Abs(getClosestLockState(e.TotalY + y)));

                    // An upward drag (negative TotalY) snaps with SpringIn easing and a downward
                    // one with SpringOut, both over 250 ms.
                    if (isSwipeUp(e)) {
                        bottomSheet.TranslateTo(bottomSheet.X, calcY, 250, Easing.SpringIn);
                    } else {
                
                        bottomSheet.TranslateTo(bottomSheet.X, calcY, 250, Easing.SpringOut);
                    }
                           

                    // The snapped target, not the animation's in-progress position, becomes the
                    // base for the next drag.
                    y = calcY;
                    break;
            }
        }


        //Are we swiping up or down
        public bool isSwipeUp(PanUpdatedEventArgs e)
        {
            if (e.TotalY < 0.0)
            {
                return true;
            }
            return false;
        }

        //Calculate the closest Y point on the page that we can change our menu state of being closed
        public double getClosestLockState(double TranslationY) 
        {
            // Index 0 is the closed position; any other index counts as open.
            var states = new double[] { 0, 0.5, 0.85 }; // Allowable positions as a percentage of the screen height

            var fraction = Math.Abs(TranslationY) / Height; // Finds the pixel offset given as a percentage of the screen.

            var distance = 10000.0; //Start out with a very large value for finding the closest value.

            var closestIndex = 0; //Index of the closest value in the states array.


            for (int i = 0; i < states.Length; i++)
            {
                var calc = Math.Abs(states[i] - fraction);  //Calculate the distance that we are from the closest state.
                // Strict less-than keeps the earlier state on ties: a fraction of 0.25 is equally
                // near 0 and 0.5 and picks 0, closing the menu.
                if (calc < distance)
                {
                    distance = calc;
                    closestIndex = i;
                }
            }

            var closestState = states[closestIndex]; //State percentage where we need to lock off to.

            var coordinate = getProportionCoordinate(closestState);

            // Side effect of snapping: any state other than 0 marks the menu open, so the next
            // menu button press dismisses it.
            menuIsOpen = closestIndex != 0;

            return coordinate;
        }

        public double getProportionCoordinate(double proportion) 
        {
            return proportion * Height;
        }


        private void dismissBottomSheet()
        {
            // Proportion 0 gives 0, so dismissing always returns the sheet to translation 0.
            var newY = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0)));
            bottomSheet.TranslateTo(bottomSheet.X, newY, 450, Easing.SpringOut);
            y = newY;
            menuIsOpen = false;
        }

        private void openBottomSheet()
        {
            // Opens to half the page height upward, for example -400 for Height 800, but no higher
            // than -1000.
            var newY = Math.Max(Math.Min(0.0, -1000), -Math.Abs(getProportionCoordinate(0.5)));
            bottomSheet.TranslateTo(bottomSheet.X, newY, 150, Easing.SpringIn);
            y = newY;
            menuIsOpen = true;
        }

        private void MenuSelected(String item)
        {
            dismissBottomSheet();
            // The title string is the Navigate message payload; the page it leads to is decided by
            // whoever subscribes.
            MessagingCenter.Send(this, "Navigate", item);
        }

        private void Home_Tapped(object sender, EventArgs e)
        {
            MenuSelected("Home");
        }

        private void Chip_Tapped(object sender, EventArgs e)
        {
            MenuSelected("SOC Chip Search");
        }

        private void Cross_Tapped(object sender, EventArgs e)
        {
            // Toggles the cross-reference submenu in place without dismissing the sheet or
            // navigating.
            CrossMenu.IsVisible = !CrossMenu.IsVisible;
        }

        private void PMS_Tapped(object sender, EventArgs e)
        {
            MenuSelected("PMS Cross Reference");
        }

        private void RAL_Tapped(object sender, EventArgs e)
        {
            MenuSelected("RAL Cross Reference");
        }

        private void RGB_Tapped(object sender, EventArgs e)
        {
            MenuSelected("RGB Cross Reference");
        }

        private void CMYK_Tapped(object sender, EventArgs e)
        {
            MenuSelected("CMYK Cross Reference");
        }

        private void Web_Tapped(object sender, EventArgs e)
        {
            MenuSelected("MPC on the Web");
        }

        private void Contact_Tapped(object sender, EventArgs e)
        {
            MenuSelected("Contact Us");
        }
    }
}
