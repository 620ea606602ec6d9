/*
 * Checks the search pages on the shared logged-in phone. The chip search lists chips while text is
 * typed. The PMS, RAL, RGB and CMYK cross references turn a code or a set of values into an MP
 * number or the NotFound message. Each test reaches its section through In, which taps through
 * Home's menu and drops the screens before the section's own, so index 0 is the section page and
 * index i follows action i.
 */
using System.Linq;
using Xunit;

namespace WellaZo.Tests
{
    [Collection("Logged in")]
    public class SearchTests
    {
        /// <summary>
        /// This is the text the cross references show when nothing matches.
        /// </summary>
        const string NotFound = "Not Found. Please reach out to us using the Contact Us page.";
        /// <summary>
        /// These are chip rows as printed: name, MP number, CMYK values, then RGB values. Both red
        /// chips match "Red" and "12".
        /// </summary>
        const string SignalRed = "Signal Red | MP12 | CMYK | 0 / 90 / 80 / 0 | RGB | 235 / 34 / 11";
        const string DeepRed = "Deep Red | MP112 | CMYK | 0 / 100 / 100 / 30 | RGB | 160 / 20 / 20";

        readonly PhoneRun phone;

        public SearchTests(LoggedIn loggedIn)
        {
            phone = loggedIn.Phone;
        }

        /// <summary>
        /// Opens the section from Home's menu, takes the actions there, and returns the section's
        /// screen followed by what came after each action.
        /// </summary>
        string[] In(string section, params string[] actions)
        {
            var menu = LoggedIn.Menu(section);
            // Run returns one screen more than its actions, so skipping the menu's count leaves
            // the screen after the menu's last tap, then one screen per action here.
            return phone.Run(menu.Concat(actions).ToArray()).Skip(menu.Length).ToArray();
        }

        [Fact]
        public void ChipSearchListsTheChipsAsYouTypeAndOnReturn()
        {
            var screens = In("SOC Chip Search", "type search Red", "type search", "enter search", "type search Ocean", "tap Clear");

            // Typing lists matches at once, here the two red chips.
            Assert.Contains($"[search: Red]\n(Clear)\n1. {SignalRed}\n2. {DeepRed}\nActual color", screens[1]);
            // An emptied box prints as <> and lists no chips.
            Assert.Contains("[search: <>]\n(Clear)\nActual color", screens[2]);
            // Return queries the box's text as it is, so an empty box lists every chip.
            Assert.Contains($"[search: <>]\n(Clear)\n1. {SignalRed}\n2. {DeepRed}\n", screens[3]);
            // The list has at least five chips, with Snow White fifth.
            Assert.Contains("\n5. Snow White | MP90 |", screens[3]);
            Assert.Contains("[search: Ocean]\n(Clear)\n1. Ocean Blue | MP45 | CMYK | 100 / 70 / 0 / 10 | RGB | 0 / 51 / 160\nActual color", screens[4]);
            // Clear empties the box and the list.
            Assert.Contains("[search: <>]\n(Clear)\nActual color", screens[5]);
        }

        [Fact]
        public void PickingAChipPreviewsItsColourAndBackReturnsToTheList()
        {
            var screens = In("SOC Chip Search", "type search Red", "pick 2", "back", "pick 1", "back", "pick 1");

            // The second row previews Deep Red: its RGB 160 / 20 / 20 is #A01414 in hex, shown
            // under overlay1.png.
            Assert.Equal("== ColorPreviewPage ==\n<image overlay1.png, background #A01414>\n", screens[2]);
            Assert.Contains($"== SOC Chip Search ==\n", screens[3]);
            Assert.Contains($"2. {DeepRed}\n", screens[3]);
            // After back, the first row previews Signal Red: 235 / 34 / 11 is #EB220B, with no
            // overlay image.
            Assert.Equal("== ColorPreviewPage ==\n<image none, background #EB220B>\n", screens[4]);
            // The same chip opens again.
            Assert.Equal(screens[4], screens[6]);
        }

        [Fact]
        public void PmsCrossReferenceFindsTheNumber()
        {
            var screens = In("PMS", "type search 185", "pick 1", "type search 300", "enter search", "type search 999", "enter search", "type search", "type search 186", "pick 1", "tap Clear");

            // Suggestions print indented between the box and Clear. Picking one puts its full text
            // in the box and shows the MP number.
            Assert.Contains("[search: 185]\n  1. PMS 185 C\n(Clear)\n", screens[1]);
            Assert.Contains("[search: PMS 185 C]\n(Clear)\nMP12\n", screens[2]);
            // Return on 300 took the suggestion PMS 300 C and found MP45.
            Assert.Contains("[search: PMS 300 C]\n(Clear)\nMP45\n", screens[4]);
            // For 999 the box keeps the typed text and the NotFound message shows.
            Assert.Contains("[search: 999]\n(Clear)\n" + NotFound + "\n", screens[6]);
            // An emptied box shows its <Search> placeholder with nothing between Clear and the
            // hamburger; Clear after picking 186 gives the same screen.
            Assert.Contains("[search: <Search>]\n(Clear)\n(hamburger.png)", screens[7]);
            Assert.Contains("[search: <Search>]\n(Clear)\n(hamburger.png)", screens[10]);
        }

        [Fact]
        public void RalCrossReferenceFindsTheNumber()
        {
            var screens = In("RAL", "type search 302", "pick 1", "type search 501", "enter search", "type search 7", "enter search", "type search", "type search 9010", "pick 1", "tap Clear");

            // RAL follows the PMS pattern: 302 suggests 3020 for MP12, and Return on 501 takes
            // 5015 for MP45.
            Assert.Contains("[search: 302]\n  1. 3020\n(Clear)\n", screens[1]);
            Assert.Contains("[search: 3020]\n(Clear)\nMP12\n", screens[2]);
            Assert.Contains("[search: 5015]\n(Clear)\nMP45\n", screens[4]);
            // The box still holds 7, so Return took no suggestion and NotFound shows.
            Assert.Contains("[search: 7]\n(Clear)\n" + NotFound + "\n", screens[6]);
            Assert.Contains("[search: <Search>]\n(Clear)\n(hamburger.png)", screens[7]);
            Assert.Contains("[search: <Search>]\n(Clear)\n(hamburger.png)", screens[10]);
        }

        [Fact]
        public void RgbCrossReferenceSearchesFromTheBlueEntry()
        {
            var screens = In("RGB", "type txtRed 235", "enter txtRed", "type txtGreen 34", "enter txtGreen", "type txtBlue 11", "enter txtBlue",
                "type txtBlue 12", "tap Search", "tap Clear");

            // Return in an entry moves the star to the next one, shown with its empty placeholder;
            // screens 2 and 4 follow Return in Red and Green.
            Assert.Contains("\n*[txtGreen: <Green Value>]\n", screens[2]);
            Assert.Contains("\n*[txtBlue: <Blue Value>]\n", screens[4]);
            // Return in Blue runs the search: 235 / 34 / 11 are Signal Red's RGB values, which
            // give MP12.
            Assert.Contains("(Search)\n(Clear)\nMP12\n", screens[6]);
            // With Blue changed to 12, Search finds nothing.
            Assert.Contains("(Search)\n(Clear)\n" + NotFound + "\n", screens[8]);
            // Clear empties all three entries and leaves the star on Blue.
            Assert.Contains("[txtRed: <Red Value>]\n[txtGreen: <Green Value>]\n*[txtBlue: <Blue Value>]\n(Search)\n(Clear)\n(hamburger.png)", screens[9]);
        }

        [Fact]
        public void CmykCrossReferenceSearchesFromTheBlackEntry()
        {
            var screens = In("CMYK", "type txtCyan 0", "enter txtCyan", "type txtMagenta 90", "enter txtMagenta", "type txtYellow 80", "enter txtYellow",
                "type txtBlack 0", "enter txtBlack", "type txtBlack 5", "tap Search", "tap Clear");

            // This follows the RGB pattern with four entries; 0 / 90 / 80 / 0 are Signal Red's
            // CMYK values.
            Assert.Contains("\n*[txtMagenta: <Magenta Value>]\n", screens[2]);
            Assert.Contains("\n*[txtYellow: <Yellow Value>]\n", screens[4]);
            Assert.Contains("\n*[txtBlack: <Black Value>]\n", screens[6]);
            // Return in Black runs the search and gives MP12; screens[10] follows Search with
            // Black at 5.
            Assert.Contains("(Search)\n(Clear)\nMP12\n", screens[8]);
            Assert.Contains("(Search)\n(Clear)\n" + NotFound + "\n", screens[10]);
            // Clear empties all four entries and leaves the star on Black.
            Assert.Contains("[txtCyan: <Cyan Value>]\n[txtMagenta: <Magenta Value>]\n[txtYellow: <Yellow Value>]\n*[txtBlack: <Black Value>]\n(Search)\n(Clear)\n(hamburger.png)", screens[11]);
        }

        [Fact]
        public void SuggestionsStartingWithTheTextComeFirstWhileReturnTakesTheFirstInTheList()
        {
            var pms = In("PMS", "type search 48", "enter search");
            var ral = In("RAL", "type search 10", "enter search");

            // For 48, PMS 485 C starts with the text and lists before PMS 1485 C, which only
            // contains it.
            Assert.Contains("[search: 48]\n  1. PMS 485 C\n  2. PMS 1485 C\n", pms[1]);
            // Return takes PMS 1485 C, the second suggestion shown, which gives MP88.
            Assert.Contains("[search: PMS 1485 C]\n(Clear)\nMP88\n", pms[2]);
            // For 10, 1015 starts with the text and lists first.
            Assert.Contains("[search: 10]\n  1. 1015\n  2. 3010\n  3. 9010\n", ral[1]);
            // Return takes 3010, the second suggestion shown, which gives MP112.
            Assert.Contains("[search: 3010]\n(Clear)\nMP112\n", ral[2]);
        }

        [Fact]
        public void RgbAndCmykMatchTheWholeId()
        {
            // Blue 16 is only the start of Ocean Blue's B 160.
            var rgb = In("RGB", "type txtRed 0", "type txtGreen 51", "type txtBlue 16", "tap Search", "type txtBlue 160", "tap Search");
            var cmyk = In("CMYK", "type txtCyan 0", "type txtMagenta 0", "type txtYellow 0", "type txtBlack 10", "tap Search", "type txtBlack 100", "tap Search");

            // rgb[4] follows Search with 0 / 51 / 16, and rgb[^1] follows Search with Blue at 160.
            Assert.Contains("(Clear)\n" + NotFound + "\n", rgb[4]);
            Assert.Contains("(Clear)\nMP45\n", rgb[^1]);
            // Black 10 is only the start of 100: Search with 10 finds nothing, while 0 / 0 / 0 /
            // 100 gives MP99.
            Assert.Contains("(Clear)\n" + NotFound + "\n", cmyk[5]);
            Assert.Contains("(Clear)\nMP99\n", cmyk[^1]);
        }

        [Fact]
        public void AChipIsFoundByAnyPartOfItsMpNumber()
        {
            var screens = In("SOC Chip Search", "type search 12", "type search 45");

            // 12 occurs inside both MP12 and MP112, so both red chips list; 45 lists Ocean Blue,
            // MP45, first.
            Assert.Contains($"[search: 12]\n(Clear)\n1. {SignalRed}\n2. {DeepRed}\nActual color", screens[1]);
            Assert.Contains("[search: 45]\n(Clear)\n1. Ocean Blue | MP45 |", screens[2]);
        }
    }
}
