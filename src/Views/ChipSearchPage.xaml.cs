/*
 * A Xamarin.Forms page that searches chips from LocalDatabase, shows matches in a list and opens a
 * ColorPreviewPage for the one tapped. It also drives a draggable bottom-sheet menu that snaps to
 * 0, 0.5 or 0.85 of page height and sends MessagingCenter "Navigate" messages for menu choices.
 * The fields y and menuIsOpen hold the sheet's resting offset and open state, and openBottomSheet,
 * dismissBottomSheet and OnPanUpdated each update both so the next drag or menu-button tap starts
 * from the right place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using WellaZo.Models;
using WellaZo.ViewModels;
using WellaZo.Services;
using Acr.UserDialogs;

namespace WellaZo.Views
{
    public partial class ChipSearchPage : ContentPage
    {
        ChipSearchViewModel model;

        /// <summary>
        /// Read by MenuButton_Clicked to choose between opening and dismissing; set by the open,
        /// dismiss and lock-snapping code.
        /// </summary>
        bool menuIsOpen = false;



        double x;
        /// <summary>
        /// Resting vertical translation of the bottom sheet: 0 when closed, negative when raised.
        /// Each pan adds its TotalY to this value.
        /// </summary>
        double y;

        public ChipSearchPage()
        {
            InitializeComponent();

            // The page keeps the view model in model so the search handlers can replace Chips on
            // the same object the bindings read.
            BindingContext = model = new ChipSearchViewModel();

            list.SelectionMode = SelectionMode.Single;
            list.SelectionChanged += List_SelectionChanged;

            btnClear.Clicked += BtnClear_Clicked;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                // Gives phones 80 units of extra space; other idioms keep the XAML height.
                buffer.HeightRequest = 80;
            }
        }

        private void BtnClear_Clicked(object sender, EventArgs e)
        {
            search.Text = string.Empty;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var chip = list.SelectedItem as SOC_Chip;
            if (chip == null)
                return;
            // Cleared so the same chip can be tapped again; that null pass returns above.
            list.SelectedItem = null;

            Navigation.PushAsync(new NavigationPage(new ColorPreviewPage(chip)));
        }

        public void Search_TextChanged(object sender, EventArgs e)
        {
            // Returns the list to the top so new results are not shown mid-scroll.
            list.ScrollTo(0, -1, ScrollToPosition.Start, true);
            if (search.Text == string.Empty)
            {
                // Empty text shows no results instead of querying the database.
                model.Chips = new List<SOC_Chip>();
            }
            else
            {
                model.Chips = LocalDatabase.Current.GetSOC_Chips(search.Text);
            }
        }

        public void Search_Completed(object sender, EventArgs e)
        {
            // Unlike Search_TextChanged, this queries even when the text is empty.
            model.Chips = LocalDatabase.Current.GetSOC_Chips(search.Text);
            list.ScrollTo(0, -1, ScrollToPosition.Start, true);
        }

        void MenuButton_Clicked(object sender, EventArgs e)
        {
            if (menuIsOpen)
                dismissBottomSheet();
            else
                openBottomSheet();
        }

        void Handle_MenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (((ListView)sender).SelectedItem == null) return; //needed when an item in the listview is selected, then we move away from that page, then reutrn

            var item = (HomeMenuItem)e.SelectedItem;
            ((ListView)sender).SelectedItem = null;
            dismissBottomSheet();
            MessagingCenter.Send(this, "Navigate", item.Title);
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    //apply transform
                    var pannedY = Math.Max(Math.Min(0, y + e.TotalY), -Math.Abs(Height * .25 - Height));
                    bottomSheet.TranslateTo(bottomSheet.X, pannedY, 20);


                    break;
                case GestureStatus.Completed:
                    //store delta 
                    y = bottomSheet.TranslationY;

                    //On lift of touch and completion of the gesture, determine which position is closest and lock the state there.
                    var closestLockCoordinates = Math.Max(Math.Min(0, -1000), -Math.Abs(getClosestLockState(e.TotalY + y)));

                    // A negative TotalY means the finger moved up, so the sheet springs in;
                    // downward drags spring out.
                    if (isSwipeUp(e))
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, closestLockCoordinates, 250, Easing.SpringIn);
                    }
                    else
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, closestLockCoordinates, 250, Easing.SpringOut);
                    }
                    // The next drag builds on the lock the sheet snaps to.
                    y = closestLockCoordinates;
                    break;
            }
        }

        public bool isSwipeUp(PanUpdatedEventArgs e)
        {
            if(e.TotalY < 0)
            {
                return true;
            }
            return false;
        }

        public double getClosestLockState(double TranslationY)
        {
            // Lock positions as fractions of page height: closed, half and 85 percent.
            var states = new double[] { 0, 0.5, 0.85 };

            // Example: Height 800 and TranslationY -520 give ratio 0.65; the deltas are 0.65, 0.15
            // and 0.2, so index 1 wins and the method returns 400.
            var ratio = Math.Abs(TranslationY) / Height;

            var closestDelta = 10000d;
            var state = 0;

            for (var i = 0; i < states.Length; i++)
            {
                var delta = Math.Abs(states[i] - ratio);
                // Strict less-than means a tie keeps the lower state.
                if (delta < closestDelta)
                {
                    closestDelta = delta;
                    state = i;
                }
            }

            var translationRatio = states[state];
            var translationCoordinate = getProportionCoordinate(translationRatio); 
            // A side effect: any lock other than 0 marks the menu open, so MenuButton_Clicked then
            // dismisses it.
            menuIsOpen = state != 0;
            return translationCoordinate;
        }


        public double getProportionCoordinate(double proportion)
        {
            return proportion * Height;
        }

        void dismissBottomSheet()
        {
            // The coordinate for proportion 0 is 0, so the sheet returns to its untranslated,
            // closed position.
            var closedTranslation = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0)));
            bottomSheet.TranslateTo(bottomSheet.X, closedTranslation, 450, Easing.SpringOut);
            y = closedTranslation;
            menuIsOpen = false;
        }

        void openBottomSheet()
        {
            // With Height 800 this gives -400, the half-height lock that getClosestLockState also
            // uses.
            var openedTranslation = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(.5)));
            bottomSheet.TranslateTo(bottomSheet.X, openedTranslation, 150, Easing.SpringIn);
            y = openedTranslation;
            menuIsOpen = true;
        }

        /// <summary>
        /// The string is sent as the "Navigate" message payload, so it must match what the receiver
        /// expects.
        /// </summary>
        void MenuSelected(string item)
        {
            dismissBottomSheet();
            MessagingCenter.Send(this, "Navigate", item);
        }

        void Home_Tapped(object sender, EventArgs e)
        {
            MenuSelected("Home");
        }

        void Chip_Tapped(object sender, EventArgs e)
        {
            MenuSelected("SOC Chip Search");
        }

        void Cross_Tapped(object sender, EventArgs e)
        {
            // Toggles the cross-reference submenu without closing the sheet or navigating.
            CrossMenu.IsVisible = !CrossMenu.IsVisible;
        }

        void PMS_Tapped(object sender, EventArgs e)
        {
            MenuSelected("PMS Cross Reference");
        }

        void RAL_Tapped(object sender, EventArgs e)
        {
            MenuSelected("RAL Cross Reference");
        }

        void RGB_Tapped(object sender, EventArgs e)
        {
            MenuSelected("RGB Cross Reference");
        }

        void CMYK_Tapped(object sender, EventArgs e)
        {
            MenuSelected("CMYK Cross Reference");
        }

        void Web_Tapped(object sender, EventArgs e)
        {
            MenuSelected("MPC on the Web");
        }

        void Contact_Tapped(object sender, EventArgs e)
        {
            MenuSelected("Contact Us");
        }
    }
}
