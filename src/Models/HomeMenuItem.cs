/*
 * Defines the kinds of menu destination, and a menu entry that pairs one kind with the title shown
 * for it.
 */
namespace WellaZo.Models
{
    public enum MenuItemType
    {
        Home,
        ChipSearch,
        CrossReference,
        Web,
        Contact,
        RAL,
        RGB,
        CMYK
    }

    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
