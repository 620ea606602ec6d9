/*
 * Looks up RAL colour entries loaded once from the local database, suggests matches as the user
 * types, and shows the matching entry's MPC number, prefixed with "MP", in a result card. The page
 * also drives a draggable bottom-sheet menu. Pan gestures move the sheet, and on release it snaps
 * to the nearest of three height proportions. The fields y and menuIsOpen carry the sheet's
 * resting offset and open state between gestures and button taps. Menu taps close the sheet and
 * publish a "Navigate" message with the chosen title through MessagingCenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dotMorten.Xamarin.Forms;
using WellaZo.Models;
using WellaZo.Services;
using Xamarin.Forms;

namespace WellaZo.Views
{
    public partial class RALCrossPage : ContentPage
    {
        /// <summary>
        /// Filled once in the constructor; every suggestion and submit search filters this
        /// in-memory list.
        /// </summary>
        private List<RAL_Conversion> crossReferences;
        private RAL_Conversion selectedRef;
        /// <summary>
        /// Read by MenuButton_Clicked to choose between closing and opening the sheet; set by the
        /// snap, open and dismiss paths.
        /// </summary>
        private bool menuIsOpen = false;
        /// <summary>
        /// y is the sheet's last resting vertical translation (0 or negative); each pan adds its
        /// drag distance to it.
        /// </summary>
        double x, y = 0;

        public RALCrossPage()
        {
            InitializeComponent();
            crossReferences = LocalDatabase.Current.GetRAL_Conversions();
            btnClear.Clicked += BtnClear_Clicked;

            // Hack for tablets
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                buffer.HeightRequest = 80;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void BtnClear_Clicked(object sender, EventArgs e)
        {
            search.Text = string.Empty;
            lblResult.Text = string.Empty;
            resultCard.IsVisible = false;
            // Nulling the source also removes any suggestion list still showing.
            search.ItemsSource = null;
        }

        private void AutoSuggestBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            // Ignores text set from code, such as the assignment in SuggestionChosen, so picking a
            // suggestion does not clear the card it just filled.
            if (args.Reason != AutoSuggestionBoxTextChangeReason.UserInput)
                return;

            if (String.IsNullOrEmpty(sender.Text))
            {
                lblResult.Text = string.Empty;
                resultCard.IsVisible = false;
                search.ItemsSource = null;
                return;
            }

            // The match is a case-insensitive substring test, ordered by where the match starts.
            // For example, typing "30" lists "3000" (index 0) before "1030" (index 2).
            var suggestions = crossReferences
                .Where(res => res.COLOR_ID_NUMBER.ToUpper().Contains(sender.Text.ToUpper()))
                .OrderBy(n => n.COLOR_ID_NUMBER.ToUpper().IndexOf(sender.Text.ToUpper()))
                .ToList();

            sender.ItemsSource = suggestions;
            lblResult.Text = string.Empty;
            resultCard.IsVisible = false;
        }

        private void AutoSuggestBox_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            selectedRef = args.SelectedItem as RAL_Conversion;
            sender.Text = selectedRef.COLOR_ID_NUMBER;
            lblResult.Text = "MP" + selectedRef.MPC_NUMBER;
            resultCard.IsVisible = true;
        }

        private void AutoSuggestBox_QuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
        {
            // When a suggestion was chosen, SuggestionChosen has already filled the result; an
            // empty box shows nothing.
            if (args.ChosenSuggestion == null && !String.IsNullOrEmpty(sender.Text))
            {
                // Free-text submit takes the first entry in database order that contains the text.
                // It does not use the match-position ordering of the suggestion list.
                selectedRef = crossReferences.Where(res => res.COLOR_ID_NUMBER.ToUpper().Contains(sender.Text.ToUpper())).FirstOrDefault();

                if (selectedRef == null)
                {
                    // A miss reuses the result card to show the message instead of a number.
                    lblResult.Text = "Not Found. Please reach out to us using the Contact Us page.";
                    resultCard.IsVisible = true;
                    return;
                }

                sender.Text = selectedRef.COLOR_ID_NUMBER;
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
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }

            var item = ((HomeMenuItem)e.SelectedItem);
            ((ListView)sender).SelectedItem = null;
            dismissBottomSheet();
            MessagingCenter.Send(this, "Navigate", item.Title);
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Clamps the offset between 0 and -0.75 × Height. For a height of 800, the
                    // sheet can be dragged between 0 and -600.
                    double maxY1 = Math.Max(Math.Min(0, y + e.TotalY), -Math.Abs(Height * 0.25 - Height));

                    bottomSheet.TranslateTo(bottomSheet.X, maxY1, 20);
                    break;
                case GestureStatus.Completed:
                    // On release, the current translation becomes the base, and the sheet snaps to
                    // the nearest lock. Math.Min(0, -1000) is -1000, so the target is never above
                    // -1000. For example, with Height 800 and an input of -420, the proportion is
                    // 0.525, the nearest lock is 0.5, and the target is -400.
                    y = bottomSheet.TranslationY;
                    double maxY = Math.Max(Math.Min(0, -1000), -Math.Abs(getClosestLockState(e.TotalY + y)));
                    // Direction only picks the easing; both branches animate to the same target.
                    if (isSwipeUp(e))
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, maxY, 250, Easing.SpringIn);
                    }
                    else
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, maxY, 250, Easing.SpringOut);

                    }
                    y = maxY;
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



        public double getClosestLockState(double TranslationY)
        {
            double[] animationLocks = new double[]
            {
                0.0,
                0.5,
                0.85,
            };

            // Compares the offset as a fraction of page height with each lock. Because the test
            // uses a strict less-than, a tie goes to the earlier lock.
            double proportion = Math.Abs(TranslationY) / Height;
            double closestLock = 10000;
            int closestLockIndex = 0;
            for (int i = 0; i < animationLocks.Length; i++)
            {
                double lockProportion = Math.Abs(animationLocks[i] - proportion);
                if (lockProportion < closestLock)
                {
                    closestLock = lockProportion;
                    closestLockIndex = i;
                }
            }

            double closestProportion = animationLocks[closestLockIndex];
            double translationY = getProportionCoordinate(closestProportion);

            // This method also updates menuIsOpen as a side effect: the 0.0 lock counts as closed,
            // and any other lock counts as open.
            if (closestLockIndex == 0)
            {
                menuIsOpen = false;
            }
            else
            {
                menuIsOpen = true;
            }

            return translationY;
        }

        public double getProportionCoordinate(double proportion)
        {
            return proportion * Height;
        }



        //-------------------------------------
        // Hide Bottom Sheet

        private void dismissBottomSheet()
        {
            // The 0.0 proportion gives 0, so the sheet returns to its resting, fully lowered
            // position.
            double maxY = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0.0)));

            bottomSheet.TranslateTo(bottomSheet.X, maxY, 450, Easing.SpringOut);
            y = maxY;
            menuIsOpen = false;
        }
        //-------------------------------------
        // Show Bottom Sheet
        private void openBottomSheet()
        {
            // Opens the sheet to half the page height, capped at 1000 units.
            double maxY = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0.5)));

            bottomSheet.TranslateTo(bottomSheet.X, maxY, 150, Easing.SpringIn);
            y = maxY;
            menuIsOpen = true;
        }

        private void MenuSelected(string item)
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
            // Shows or hides the submenu of cross-reference entries in place, without navigating
            // or closing the sheet.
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
