/*
 * Builds a Xamarin.Forms contact page whose buttons start an email draft or a phone call through
 * Xamarin.Essentials, and which hosts a draggable bottom-sheet menu. Pan gestures move the sheet
 * and snap it to one of three lock positions; the menu button opens it halfway or closes it, and
 * each menu tap closes it and broadcasts a "Navigate" message with a page title through
 * MessagingCenter. The fields y and menuIsOpen are shared by every sheet method: y is the resting
 * translation that the next drag builds on.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using WellaZo.Models;

namespace WellaZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPage
    {
        bool menuIsOpen = false;
        double x, y;
        public ContactPage()
        {
            InitializeComponent();
            btnEmail.Clicked += BtnEmail_Clicked;
            btnPhone.Clicked += BtnPhone_Clicked;
            // On tablets the spacer named buffer is made 80 units tall.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                buffer.HeightRequest = 80;
            }
        }
        void BtnPhone_Clicked(object sender, EventArgs e)
        {
            PlacePhoneCall("8005550199");
        }

        void BtnEmail_Clicked(object sender, EventArgs e)
        {
            // The task is not awaited; SendEmail catches its own exceptions, so failures end
            // silently.
            SendEmail("IXVOTRA Color Tool", "Hello, ", new List<string> { "contact@colortool.example" });
        }

        public async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients
                };
                // A device without email support throws FeatureNotSupportedException, which is
                // swallowed like any other failure.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
            }
            catch (Exception)
            {
                // Some other exception occurred
            }
        }
        public async Task PlacePhoneCall(string number)
        {
            // This method awaits nothing, so it runs synchronously and returns a completed task.
            try { PhoneDialer.Open(number); }
            catch (ArgumentNullException) { }
            catch (FeatureNotSupportedException) { }
            catch (Exception) { }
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
            // Setting SelectedItem to null below raises this event again with no item, and this
            // early return ends that second call.
            if (((ListView)sender).SelectedItem == null)
                return;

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
                    // The drag offset is added to the resting position and clamped between 0 and
                    // -0.75 of the page height; with Height 800 the sheet stays within -600 and 0.
                    double newY = Math.Max(Math.Min(0, y + e.TotalY), -Math.Abs((Height * 0.25) - Height));
                    bottomSheet.TranslateTo(bottomSheet.X, newY, 20);
                    break;

                case GestureStatus.Completed:
                    // The current translation is read back before the snap target is chosen.
                    y = bottomSheet.TranslationY;
                    // Calculate lock states and swipe behaviour here
                    double closestLockState = Math.Max(Math.Min(0, -1000), -Math.Abs(getClosestLockState(e.TotalY + y)));
                    // The swipe direction only picks the easing; both branches go to the same
                    // target.
                    if (isSwipeUp(e))
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, closestLockState, 250, easing: Easing.SpringIn);
                    }
                    else
                    {
                        bottomSheet.TranslateTo(bottomSheet.X, closestLockState, 250, easing: Easing.SpringOut);
                    }
                    // The next drag builds on the lock the sheet snaps to.
                    y = closestLockState;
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

        /// <summary>
        /// Returns a positive distance that callers negate. With Height 800 and an input of -350
        /// the ratio is 0.4375, whose nearest lock is 0.5 (gap 0.0625), so 400 is returned and
        /// menuIsOpen becomes true.
        /// </summary>
        public double getClosestLockState(double TranslationY)
        {
            var lockStates = new double[] { 0, 0.5, 0.85 };
            var ratio = Math.Abs(TranslationY) / Height;
            var compDist = 10000.0;
            var closestIndex = 0;

            for (int i = 0; i < lockStates.Length; i++)
            {
                var dist = Math.Abs(lockStates[i] - ratio);
                // The strict comparison keeps the earlier lock on a tie; a zero Height makes the
                // ratio NaN or infinity, which leaves index 0.
                if (dist < compDist)
                {
                    compDist = dist;
                    closestIndex = i;
                }
            }

            var target = lockStates[closestIndex];

            var coordinate = getProportionCoordinate(target);

            // Any lock other than fully closed counts as an open menu.
            menuIsOpen = closestIndex != 0;

            return coordinate;
        }
        public double getProportionCoordinate(double proportion)
        {
            return proportion * Height;
        }

        void dismissBottomSheet()
        {
            // A proportion of 0 gives a target of 0, the closed position.
            double newY = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0)));
            bottomSheet.TranslateTo(bottomSheet.X, newY, 450, easing: Easing.SpringOut);
            y = newY;
            menuIsOpen = false;
        }

        void openBottomSheet()
        {
            // Opens to half the page height, e.g. -400 when Height is 800, but never past -1000.
            double newY = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0.5)));
            bottomSheet.TranslateTo(bottomSheet.X, newY, 150, easing: Easing.SpringIn);
            y = newY;
            menuIsOpen = true;
        }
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
            // Shows or hides the cross-reference submenu without navigating or closing the sheet.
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
