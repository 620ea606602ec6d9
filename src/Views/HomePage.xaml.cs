/*
 * Drives a home page whose bottom-sheet menu slides vertically through a translation, either by a
 * menu button or by a pan gesture that snaps to fixed height fractions. The field y holds the
 * sheet's committed offset, and menuIsOpen records whether that offset is a non-zero lock; the
 * open, dismiss and pan handlers all update both. Menu taps close the sheet and publish a
 * "Navigate" message carrying a title string. When constructed with browser set, the first
 * appearance also opens an external web page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WellaZo.Models;
using System;
using Xamarin.Essentials;

namespace WellaZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
	{

		/// <summary>
		/// Kept in step by the open, dismiss and snap paths so the menu button can act as a toggle.
		/// </summary>
		bool menuIsOpen = false;
		/// <summary>
		/// Committed vertical translation of the sheet; zero is closed and more negative is higher.
		/// </summary>
		double x;
		double y;
		public bool OpenBrowser { get; set; }

		public HomePage(Boolean browser=false)
        {
            InitializeComponent();
			OpenBrowser = browser;
			image.Source = "splash.png";
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				buffer.HeightRequest = 80;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Clearing the flag first means the page is launched only once, not on every later
			// return to this page.
			if (OpenBrowser) { 
				OpenBrowser = false;
				LaunchBrowser();
			}
		}

		private void LaunchBrowser()
		{
			Xamarin.Essentials.Browser.OpenAsync("https://www.paintcompany.example", BrowserLaunchMode.SystemPreferred);
		}

		private void MenuButton_Clicked(object sender, EventArgs e)
		{
			if(menuIsOpen)
				dismissBottomSheet();
			else
				openBottomSheet();
		}
		void Handle_MenuItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (((ListView)sender).SelectedItem == null)
				return; //ItemSelected is called on deselection, which results in SelectedItem being set to null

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
					// Clamps the live offset to between 0 and -0.75·Height, e.g. Height 800 gives
					// a range of 0 to -600.
					double newY = Math.Max(Math.Min(0, y + e.TotalY), -Math.Abs(Height * 0.25 - Height));
					// Translate the view, visually changing its position
					bottomSheet.TranslateTo(bottomSheet.X, newY, 20);
					break;

				case GestureStatus.Completed:
					// Store the translation applied during the pan

					y = bottomSheet.TranslationY;
					// Snaps to the nearest lock and never goes below -1000, since Math.Min(0,
					// -1000) is -1000; with Height 1500 the 0.85 lock of 1275 is held at -1000.
					double returnToY = Math.Max(Math.Min(0, -1000), -Math.Abs(getClosestLockState(e.TotalY + y)));

					// Work out if opening upwards or downwards
					if (isSwipeUp(e))
					{
						// Translate from the Current Position (TranslationX,TranslationY)
						bottomSheet.TranslateTo(bottomSheet.X, returnToY, 250, Easing.SpringIn);
					}
					else
					{
						// Translate from the Current Position  (TranslationX, TranslationY)
						bottomSheet.TranslateTo(bottomSheet.X, returnToY, 250, Easing.SpringOut);

					}

					y = returnToY;
					break;
			}
		}

		/// <summary>
		/// Only chooses the easing; the snap target comes from the lock search.
		/// </summary>
		public bool isSwipeUp(PanUpdatedEventArgs e)
		{
			if (e.TotalY < 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Picks the lock fraction nearest the offset's share of Height, e.g. -300 of 800 is 0.375,
		/// which is nearest 0.5, giving 400; it also sets menuIsOpen as a side effect.
		/// </summary>
		public double getClosestLockState(double TranslationY)
		{
			var locks = new double[] { 0.0, 0.5, 0.85 };
			double fraction = (Math.Abs(TranslationY) / Height);

			double closest = 10000;
			int closestIndex = 0;
			for (int i = 0; i < locks.Length; ++i)
			{
				var current = Math.Abs(locks[i] - fraction);
				if (current < closest)
				{
					closest = current;
					closestIndex = i;
				}
			}
			var proportion = locks[closestIndex];
			var returnValue = getProportionCoordinate(proportion);

			menuIsOpen = closestIndex != 0;
			return returnValue;
		}

		public double getProportionCoordinate(double proportion)
		{
			return proportion * Height;
		}



		void dismissBottomSheet()
		{
			// Proportion 0 gives 0, so the sheet returns to its resting position.
			var returnToY = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0.0)));

			bottomSheet.TranslateTo(bottomSheet.X, returnToY, 450, Easing.SpringOut);
			y = returnToY;
			menuIsOpen = false;
		}

		void openBottomSheet()
		{
			var returnToY = Math.Max(Math.Min(0, -1000), -Math.Abs(getProportionCoordinate(0.5)));

			bottomSheet.TranslateTo(bottomSheet.X, returnToY, 150, Easing.SpringIn);
			y = returnToY;
			menuIsOpen = true;
		}

		private void MenuSelected(string item) {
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
			// Shows or hides the cross-reference submenu without navigating or closing the sheet.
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
