/*
 * Looks up a color name among conversion records loaded from the local database when the page is
 * built, suggests matches as the user types, and shows "MP" plus the matched record's number in a
 * result card. A bottom-sheet menu can be toggled by a button or dragged. Its resting offset is
 * kept in y and shared by the pan handler and by the open and dismiss methods, so each drag starts
 * from where the last snap or toggle left the sheet. Menu choices close the sheet and send a
 * "Navigate" message carrying a title string through MessagingCenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaZo.Models;
using WellaZo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WellaZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrossReferencePage : ContentPage
    {
        /// <summary>
        /// Filled once in the constructor, so suggestions and lookups run over this in-memory list
        /// and do not see database changes made while the page lives.
        /// </summary>
        private List<PMS_Conversion> crossReferences;
        private PMS_Conversion selectedRef;

        /// <summary>
        /// Flipped by openBottomSheet, dismissBottomSheet and getClosestLockState;
        /// MenuButton_Clicked reads it to decide which way to toggle.
        /// </summary>
        private bool menuIsOpen = false;
        /// <summary>
        /// y is the sheet's resting TranslationY, the base that each pan's TotalY is added to.
        /// </summary>
        double x, y;

        public CrossReferencePage()
        {
            InitializeComponent();
            crossReferences = LocalDatabase.Current.GetPMS_Conversions();

            btnClear.Clicked += BtnClear_Clicked;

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
            search.ItemsSource = null;
        }

        private void AutoSuggestBox_TextChanged(dotMorten.Xamarin.Forms.AutoSuggestBox sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs args)
        {
            // Only typed input re-filters, so setting Text in code, as the chosen-suggestion and
            // submit handlers do, does not rebuild the list or hide the card they just showed.
            if (args.Reason == dotMorten.Xamarin.Forms.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (string.IsNullOrEmpty(sender.Text))
                {
                    lblResult.Text = string.Empty;
                    resultCard.IsVisible = false;
                    search.ItemsSource = null;
                    return;
                }

                // Case-insensitive substring match, ordered by where the match starts, so typing
                // "red" lists "RED" (index 0) before "DARK RED" (index 5); ties keep list order
                // because OrderBy is stable.
                var suggestions = crossReferences.Where(res => res.COLOR_NAME.ToUpper().Contains(sender.Text.ToUpper())).OrderBy(n => n.COLOR_NAME.ToUpper().IndexOf(sender.Text.ToUpper())).ToList();
                sender.ItemsSource = suggestions;
                // Any edit hides the previous answer until a new one is chosen or submitted.
                lblResult.Text = string.Empty;
				resultCard.IsVisible = false;
            }
        }

        private void AutoSuggestBox_SuggestionChosen(dotMorten.Xamarin.Forms.AutoSuggestBox sender, dotMorten.Xamarin.Forms.AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            selectedRef = args.SelectedItem as PMS_Conversion;
			sender.Text = selectedRef.COLOR_NAME;
            lblResult.Text = "MP" + selectedRef.MPC_NUMBER;
            resultCard.IsVisible = true;
        }

        private void AutoSuggestBox_QuerySubmitted(dotMorten.Xamarin.Forms.AutoSuggestBox sender, dotMorten.Xamarin.Forms.AutoSuggestBoxQuerySubmittedEventArgs args)
        {
            // A submit that carries a chosen suggestion is skipped here because SuggestionChosen
            // has already shown the result, and an empty box shows nothing.
            if (args.ChosenSuggestion == null && !string.IsNullOrEmpty(sender.Text))
            {
                // Takes the first substring match in list order, not the position-sorted order the
                // suggestions use, so "red" can resolve to "DARK RED" if that record comes first.
                selectedRef = crossReferences.Where(res => res.COLOR_NAME.ToUpper().Contains(sender.Text.ToUpper())).FirstOrDefault();

                if (selectedRef == null)
                {
                    lblResult.Text = "Not Found. Please reach out to us using the Contact Us page.";
                    resultCard.IsVisible = true;
                    return;
                }

                sender.Text = selectedRef.COLOR_NAME;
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
                return; //ItemSelected is called on deselection, which results in SelectedItem being set to null
            }

            var item = (HomeMenuItem)e.SelectedItem;
            ((ListView)sender).SelectedItem = null; //de-select

            dismissBottomSheet();
            MessagingCenter.Send(this, "Navigate", item.Title);
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Keeps the drag between 0 and -0.75 of the page height; with Height 800 the
                    // sheet moves within -600..0.
                    double new_Y = Math.Max(Math.Min(0, y + e.TotalY), -Math.Abs(this.Height * 0.25 - this.Height));
                    bottomSheet.TranslateTo(bottomSheet.X, new_Y, 20);
                    break;
                case GestureStatus.Completed:
                    y = bottomSheet.TranslationY;
                    // Math.Min(0, -1000) is -1000, so the nearest lock offset is negated and
                    // capped at -1000; with Height 800 the 0.85 lock gives -680, with Height 1400
                    // it gives -1000 instead of -1190. This call also updates menuIsOpen.
                    double closestLockTranslationY = Math.Max(Math.Min(0, -1000), -Math.Abs(getClosestLockState(e.TotalY + y)));
                    // Direction only chooses the easing; the target offset is the same either way.
                    if (isSwipeUp(e))
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, closestLockTranslationY, 250, Easing.SpringIn);
                    }
                    else
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, closestLockTranslationY, 250, Easing.SpringOut);
                    }
                    // The next drag builds on the lock the sheet snaps to.
                    y = closestLockTranslationY;
                    break;
            }
        }

        public bool isSwipeUp(PanUpdatedEventArgs e)
        {
            // Screen Y grows downward, so a negative total drag means the finger moved up.
            if (e.TotalY < 0)
            {
                return true;
            }
            return false;
        }

        public double getClosestLockState(double TranslationY)
        {
            // Lock positions as fractions of page height: closed, half open, and mostly open.
            double[] proportions = { 0, 0.50, 0.85 };

            var absY = Math.Abs(TranslationY);
            var fraction = absY / this.Height;

            // Calculate the closest lock state
            var minValue = 10000.0;
            int minIndex = 0;

            // Picks the lock nearest the dragged fraction; with Height 800 and TranslationY -300,
            // the fraction is 0.375 and the diffs are 0.375, 0.125 and 0.475, so index 1 wins and
            // 400 is returned. Because the comparison is strict, a tie keeps the lower index.
            for (int i = 0; i < proportions.Length; ++i)
            {
                var diff = Math.Abs(proportions[i] - fraction);

                if (diff < minValue)
                {
                    minValue = diff;
                    minIndex = i;
                }
            }

            var closestProportion = proportions[minIndex];

            var TranslationCoordinate = getProportionCoordinate(closestProportion);
            // Any lock other than the closed one counts as open for the menu button.
            menuIsOpen = minIndex != 0;
            return TranslationCoordinate;
        }

        public double getProportionCoordinate(double proportion)
        {
            return proportion * this.Height;
        }

        private void dismissBottomSheet()
        {
            // Proportion 0 gives offset 0, the closed position; y is reset so the next drag starts
            // from there.
            double translationY = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0)));
            bottomSheet.TranslateTo(bottomSheet.X, translationY, 450, Easing.SpringOut);
            y = translationY;
            menuIsOpen = false;
        }

        private void openBottomSheet()
        {
            // Half the page height, negated and capped at -1000, the same rule the pan snap uses.
            double translationY = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0.50)));
            bottomSheet.TranslateTo(bottomSheet.X, translationY, 150, Easing.SpringIn);
            y = translationY;
            menuIsOpen = true;
        }

        /// <summary>
        /// Shared by the tap handlers so that every menu navigation closes the sheet before sending
        /// the title.
        /// </summary>
        private void MenuSelected(string item)
        {
            dismissBottomSheet();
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
            // Only expands or collapses the submenu; the sheet stays open and no message is sent.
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
