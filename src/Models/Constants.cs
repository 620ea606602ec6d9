/*
 * Holds app-wide UI constants: the navigation bar color and the side-menu entries, which keep
 * their list order. Each entry pairs a MenuItemType with the title the user sees.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace WellaZo.Models
{
    public static class Constants
    {
        public static Color NavBarColor
        {
            get
            {
                return Xamarin.Forms.Color.FromRgb(235, 34, 11);
            }
        }

        /// <summary>
        /// Three entries (RAL, RGB and CMYK) carry MenuItemType.RAL and differ only by Title, so
        /// code that switches on Id gets the same value for all three.
        /// </summary>
        public static List<HomeMenuItem> MenuItems = new List<HomeMenuItem>
        {
            new HomeMenuItem {Id = MenuItemType.Home, Title="Home" },
            new HomeMenuItem {Id = MenuItemType.ChipSearch, Title="SOC Chip Search" },
            new HomeMenuItem {Id = MenuItemType.CrossReference, Title="PMS Cross Reference" },
            new HomeMenuItem {Id = MenuItemType.RAL, Title="RAL Cross Reference" },
            new HomeMenuItem {Id = MenuItemType.RAL, Title="RGB Cross Reference" },
            new HomeMenuItem {Id = MenuItemType.RAL, Title="CMYK Cross Reference" },
            new HomeMenuItem {Id = MenuItemType.Web, Title="MPC on the Web" },
            new HomeMenuItem {Id = MenuItemType.Contact, Title="Contact Us" }
        };
    }
}
