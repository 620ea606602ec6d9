/*
 * Shows one SOC_Chip as a full page: the constructor copies the chip's image source and background
 * color onto the XAML image, and clicking that image pops this page from navigation.
 */
using WellaZo.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WellaZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPreviewPage : ContentPage
    {
        public ColorPreviewPage(SOC_Chip color)
        {
            // This must run before the next lines, because it creates the XAML-named image element
            // they assign to.
            InitializeComponent();
            image.Source = color.Source;
            image.BackgroundColor = color.BackgroundColor;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void Image_Clicked(object sender, EventArgs e)
        {
            // Returns to the page that pushed this one onto the navigation stack.
            Navigation.PopAsync();
        }
    }
}
