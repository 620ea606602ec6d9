/*
 * Looks up a CMYK color in a table loaded from the local database and shows its matching MP
 * number, and runs a draggable bottom sheet menu. The four entry fields pass focus from cyan to
 * black on Completed, and the last field or the search button runs Search. Search builds a key
 * string and compares it, ignoring case, with each entry's COLOR_ID_NUMBER. The pan handler, the
 * open and dismiss helpers and getClosestLockState share y and menuIsOpen, and y holds the sheet's
 * resting translation so each drag starts from where the last one ended. Menu taps close the sheet
 * and then send a "Navigate" message carrying the item's title.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using dotMorten.Xamarin.Forms;
using Xamarin.Essentials;
using Newtonsoft.Json;
using SQLite;

using WellaZo.Models;
using WellaZo.Services;
using Acr.UserDialogs;


namespace WellaZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CMYKCrossPage : ContentPage
    {
        /// <summary>
        /// Loaded once in the constructor, so entries added to the database later are not seen
        /// until the page is created again.
        /// </summary>
        List<CMYK_Conversion> crossReferences;
        CMYK_Conversion selectedRef;
        bool menuIsOpen = false;
        double x = 0;
        /// <summary>
        /// Resting vertical translation of the bottom sheet: 0 when collapsed and negative as the
        /// sheet moves up. The pan handler adds each drag's offset to it.
        /// </summary>
        double y = 0;
        public CMYKCrossPage()
        {
            InitializeComponent();

            crossReferences = LocalDatabase.Current.GetCMYK_Conversions();

            btnClear.Clicked += BtnClear_Clicked;
            btnSearch.Clicked += BtnSearch_Clicked;
            txtCyan.Completed += TxtCyan_Completed;
            txtMagenta.Completed += TxtMagenta_Completed;
            txtYellow.Completed += TxtYellow_Completed;
            txtBlack.Completed += TxtBlack_Completed;

            // Tablets get a taller buffer element, 80 units.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                buffer.HeightRequest = 80;
            }
        }

        private void TxtBlack_Completed(object sender, EventArgs e)
        {
            Search();
        }

        private void TxtYellow_Completed(object sender, EventArgs e)
        {
            txtBlack.Focus();
        }

        private void TxtMagenta_Completed(object sender, EventArgs e)
        {
            txtYellow.Focus();
        }

        private void TxtCyan_Completed(object sender, EventArgs e)
        {
            txtMagenta.Focus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void BtnClear_Clicked(object sender, EventArgs e)
        {
            txtCyan.Text = string.Empty;
            txtMagenta.Text = string.Empty;
            txtYellow.Text = string.Empty;
            txtBlack.Text = string.Empty;
            lblResult.Text = string.Empty;
            resultCard.IsVisible = false;
        }

        private void BtnSearch_Clicked(object sender, EventArgs e)
        {
            Search();
        }

        void Search()
        {
            // A null Text joins as empty. With cyan 10, magenta 20, yellow 30 and black 40 the key
            // is "C 10 M 20 Y 30 K 40", so stray spaces or leading zeros typed into a field stop
            // it from matching.
            string searchTerm = "C " + txtCyan.Text + " M " + txtMagenta.Text + " Y " + txtYellow.Text + " K " + txtBlack.Text;
            var results = from res in crossReferences
                          where res.COLOR_ID_NUMBER.ToUpper() == searchTerm.ToUpper()
                          select res;
            // The query is deferred and runs here, so an exception it raises, such as ToUpper on a
            // null COLOR_ID_NUMBER, is caught and treated as not found.
            try
            {
                selectedRef = results.FirstOrDefault();
            }
            catch
            {
                selectedRef = null;
            }
            if (selectedRef == null)
            {
                lblResult.Text = "Not Found. Please reach out to us using the Contact Us page.";
                resultCard.IsVisible = true;
                return;
            }
            // The match is shown as "MP" followed by its MPC_NUMBER.
            lblResult.Text = "MP" + selectedRef.MPC_NUMBER;
            resultCard.IsVisible = true;
        }

        void MenuButton_Clicked(System.Object sender, System.EventArgs e)
        {
            if (menuIsOpen)
                dismissBottomSheet();
            else
                openBottomSheet();
        }

        void Handle_MenuItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with no item, and this
            // check makes that second call return at once.
            if (((ListView)sender).SelectedItem == null)
                return;
            HomeMenuItem item = (HomeMenuItem)e.SelectedItem;
            ((ListView)sender).SelectedItem = null; //de-select
            dismissBottomSheet();

            MessagingCenter.Send(this, "Navigate", item.Title);
        }

        void OnPanUpdated(System.Object sender, Xamarin.Forms.PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Clamps between 0 (collapsed) and -0.75 of the page height. With Height 800,
                    // y 0 and TotalY -700 the result is max(-700, -600) = -600.
                    double newYPosition = Math.Max(Math.Min(0, y + e.TotalY), -Math.Abs(Height * 0.25 - Height));
                    bottomSheet.TranslateTo(bottomSheet.X, newYPosition, 20, null);
                    break;

                case GestureStatus.Completed:
                    y = bottomSheet.TranslationY;
                    // With Height 800, TranslationY -300 and TotalY -300 the argument is -600,
                    // which is a fraction of 0.75. The nearest lock is then 0.85, so closest is
                    // -680. The -1000 floor caps very tall pages, and the snap can go past the
                    // -0.75 drag limit.
                    double closest = Math.Max((Math.Min(0, -1000)), -Math.Abs(getClosestLockState(e.TotalY + y)));
                    // Upward drags (negative TotalY) snap with SpringIn, all others with
                    // SpringOut.
                    if (isSwipeUp(e))
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, closest, 250, Easing.SpringIn);
                    }
                    else
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, closest, 250, Easing.SpringOut);
                    }

                    // The next drag builds on the lock the sheet snaps to.
                    y = closest;
                    break;
            }
        }

        public bool isSwipeUp(PanUpdatedEventArgs e)
        {
            if (e.TotalY < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a translation to the nearest of three locks, given as fractions of page height, and
        /// returns that lock as a positive distance in units. Ties go to the lower lock because the
        /// comparison is strict. It also sets menuIsOpen, which is true for any lock but 0.
        /// </summary>
        public double getClosestLockState(double TranslationY)
        {
            double[] locks = new double[] { 0, .5, .85 };
            double fractionMoved = Math.Abs(TranslationY) / Height;

            double currentClosest = 10000;
            int currentClosestIndex = 0;

            for (int i = 0; i < locks.Length; i++)
            {
                double distance = Math.Abs(locks[i] - fractionMoved);
                if (distance < currentClosest)
                {
                    currentClosest = distance;
                    currentClosestIndex = i;
                }
            }

            double proportion = locks[currentClosestIndex];
            double final = getProportionCoordinate(proportion);

            menuIsOpen = currentClosestIndex != 0;

            return final;
        }

        public double getProportionCoordinate(double proportion)
        {
            return proportion * Height;
        }

        void dismissBottomSheet()
        {
            // getProportionCoordinate(0) is 0, so this always returns the sheet to translation 0.
            double minimized = Math.Max((Math.Min(0, -1000)), -Math.Abs(getProportionCoordinate(0)));

            bottomSheet.TranslateTo(bottomSheet.X, minimized, 450, Easing.SpringOut);
            y = minimized;
            menuIsOpen = false;
        }

        void openBottomSheet()
        {
            // Half the page height upward, at most 1000 units: Height 800 gives -400.
            double opened = Math.Max((Math.Min(0, -1000)), -Math.Abs(getProportionCoordinate(.5)));
            bottomSheet.TranslateTo(bottomSheet.X, opened, 150, Easing.SpringIn);
            y = opened;
            menuIsOpen = true;
        }

        /// <summary>
        /// Closes the sheet before sending the message.
        /// </summary>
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
            // Toggles the nested cross-reference submenu instead of navigating, so the sheet stays
            // open.
            if (CrossMenu.IsVisible)
                CrossMenu.IsVisible = false;
            else
                CrossMenu.IsVisible = true;
        }

        void PMS_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("PMS Cross Reference");
        }

        void RAL_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("RAL Cross Reference");
        }

        void RGB_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("RGB Cross Reference");
        }

        void CMYK_Tapped(System.Object sender, System.EventArgs e)
        {
            MenuSelected("CMYK Cross Reference");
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
