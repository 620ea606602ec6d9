/*
 * Drives Home's bottom-sheet menu on the logged-in phone shared through the "Logged in"
 * collection: opening, dragging and snapping the sheet, expanding the Cross Reference group, and
 * moving between section pages. Each test builds an action list, often with LoggedIn.Menu, and
 * runs it in one phone process. It then reads screens by index: index 0 is the start screen and
 * index i is the screen after action i.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace WellaZo.Tests
{
    [Collection("Logged in")]
    public class MenuTests
    {
        /// <summary>
        /// This is the same PhoneRun for every class in the collection, so its HOME, and with it
        /// the saved login, is shared between runs.
        /// </summary>
        readonly PhoneRun phone;

        public MenuTests(LoggedIn loggedIn)
        {
            phone = loggedIn.Phone;
        }

        [Fact]
        public void HamburgerOpensTheSheetHalfWayAndClosesIt()
        {
            var screens = phone.Run("tap hamburger.png", "tap hamburger.png");

            Assert.DoesNotContain("Contact Us", screens[0]);
            // The first tap moves the sheet to half of the 640-high screen, -320. The sheet lists
            // the rows from Home down to Contact Us.
            Assert.Contains("~ bottomSheet moved by -320\n(hamburger.png)\nHome\nSOC Chip Search\nCross Reference\n", screens[1]);
            Assert.Contains("Contact Us\n", screens[1]);
            // The second tap closes the sheet and gives back exactly the start screen.
            Assert.Equal(screens[0], screens[2]);
        }

        [Fact]
        public void DragSnapsToTheNearestOfClosedHalfAndMostlyOpen()
        {
            // On the 640-high screen, 0, 0.5 and 0.85 of the height are 0, -320 and -544. The
            // hamburger then closes an open sheet and opens a closed one.
            var closed = phone.Run("drag -150", "tap hamburger.png");
            // A drag of -250 is 70 from -320 and 250 from 0, so the sheet snaps half open; the
            // hamburger then closes it.
            var half = phone.Run("drag -250", "tap hamburger.png");
            // A drag of -450 is 94 from -544 and 130 from -320, so the sheet snaps mostly open.
            var mostlyOpen = phone.Run("drag -450");

            // A drag of -150 is 150 from 0 but 170 from -320, so the sheet stays closed and prints
            // no move.
            Assert.DoesNotContain("moved by", closed[1]);
            Assert.Contains("~ bottomSheet moved by -320\n", closed[2]);
            Assert.Contains("~ bottomSheet moved by -320\n", half[1]);
            Assert.DoesNotContain("moved by", half[2]);
            Assert.Contains("~ bottomSheet moved by -544\n", mostlyOpen[1]);
        }

        [Fact]
        public void EachSectionPageDragsOnFromWhereTheSheetSettled()
        {
            // A drag of -150 snaps back to 0, so the next -100 stays closed; the hamburger opens
            // to -320, so a drag of -50 from there stays half open.
            var actions = new List<string>();
            // ends holds the action count after each section's block, so screens[end] follows that
            // block's last hamburger tap. screens[end - 3] follows the drag of -100 and
            // screens[end - 1] the drag of -50.
            var ends = new List<int>();
            foreach (var section in new[] { "SOC Chip Search", "PMS", "RAL", "RGB", "CMYK", "Contact Us", "Home" })
            {
                // Each block ends by closing the sheet with the hamburger, so the next block's
                // drag of -500 starts from closed and snaps to -544, the mostly open position.
                actions.AddRange(LoggedIn.Menu(section).Concat(new[] { "drag -150", "drag -100", "tap hamburger.png", "drag -50", "tap hamburger.png" }));
                ends.Add(actions.Count);
            }

            var screens = phone.Run(actions.ToArray());

            foreach (var end in ends)
            {
                Assert.DoesNotContain("moved by", screens[end - 3]);
                Assert.Contains("~ bottomSheet moved by -320\n", screens[end - 1]);
            }
        }

        [Fact]
        public void CrossReferenceShowsAndHidesItsRows()
        {
            // screens[1] is the half-open sheet with the group collapsed; screens[2] adds an arrow
            // image and the four rows under Cross Reference.
            var screens = phone.Run("tap hamburger.png", "tap Cross Reference", "tap Cross Reference");

            Assert.DoesNotContain("\nPMS\n", screens[1]);
            Assert.Contains("Cross Reference\n<image arrow_a>\nPMS\nRAL\nRGB\nCMYK\n", screens[2]);
            // Tapping Cross Reference again collapses the group and restores the half-open screen
            // exactly.
            Assert.Equal(screens[1], screens[3]);
        }

        [Fact]
        public void EachRowOpensItsSectionFromEachSectionPage()
        {
            var rows = new[] { "SOC Chip Search", "PMS", "RAL", "RGB", "CMYK", "Contact Us", "Home" };
            var actions = new List<string>();
            var taps = new List<int>();
            foreach (var row in rows)
            {
                actions.AddRange(LoggedIn.Menu(row));
                // taps holds the action count after each row's block, so screens[i] is the page
                // that row's tap opened. Menu adds the Cross Reference tap only for the four
                // cross-reference rows.
                taps.Add(actions.Count);
            }

            var screens = phone.Run(actions.ToArray());

            // With Multiline, the pattern takes the first line of the form "== title ==" on each
            // of those screens.
            Assert.Equal(new[] { "SOC Chip Search", "PMS Cross Reference", "RAL Cross Reference", "RGB Cross Reference", "CMYK Cross Refrence", "Contact Us", "Home" },
                taps.Select(i => Regex.Match(screens[i], "^== (.*) ==$", RegexOptions.Multiline).Groups[1].Value));
        }

        [Fact]
        public void ASectionKeepsItsStateWhenYouComeBack()
        {
            // Home's Cross Reference group is still open from the first visit.
            var screens = phone.Run(LoggedIn.Menu("PMS").Concat(new[] { "type search 185", "pick 1" })
                .Concat(LoggedIn.Menu("Home")).Concat(new[] { "drag -500", "tap PMS" }).ToArray());

            // screens[^2] is the sheet after the last drag, already listing the four rows without
            // a Cross Reference tap. screens[^1] is the PMS page still holding its search for 185
            // and the MP12 result.
            Assert.Contains("\nPMS\nRAL\nRGB\nCMYK\n", screens[^2]);
            Assert.Contains("[search: PMS 185 C]\n(Clear)\nMP12\n", screens[^1]);
        }

        [Fact]
        public void TheWebRowOpensTheBrowserOnEveryVisit()
        {
            // Single requires exactly one line of the fully dragged sheet to end with " on the
            // Web"; that line's text is then tapped as a row.
            var web = phone.Run("drag -500")[1].Split('\n').Single(l => l.EndsWith(" on the Web"));

            // Each Menu call here yields two actions, so screens 2, 4 and 6 follow the taps on the
            // web row, Contact Us and the web row again.
            var screens = phone.Run(LoggedIn.Menu(web).Concat(LoggedIn.Menu("Contact Us")).Concat(LoggedIn.Menu(web)).ToArray());

            // Device lines print before the screen, so the browser line comes first and the page
            // shown stays Home.
            Assert.StartsWith("BROWSER https://www.paintcompany.example\n== Home ==\n", screens[2]);
            Assert.StartsWith("== Contact Us ==\n", screens[4]);
            Assert.StartsWith("BROWSER https://www.paintcompany.example\n== Home ==\n", screens[6]);
        }

        [Fact]
        public void ContactUsDialsAndComposesAnEmail()
        {
            var screens = phone.Run(LoggedIn.Menu("Contact Us").Concat(new[] { "tap Phone", "tap Email" }).ToArray());

            // screens[3] follows the Phone tap and screens[4] the Email tap; each prints its
            // device line and leaves Contact Us on screen.
            Assert.StartsWith("DIAL 8005550199\n== Contact Us ==\n", screens[3]);
            // \w+ accepts any single word before "Color Tool"; the text after the slash is "Hello,
            // ".
            Assert.Matches("^EMAIL to contact@colortool.example: \\w+ Color Tool / Hello, \n== Contact Us ==\n", screens[4]);
        }
    }
}
