// Stand-in for the phone: it starts the app as MainActivity or AppDelegate would, prints the
// screen, and takes the user's touches as typed lines on standard input, one action a line.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using dotMorten.Xamarin.Forms;
using WellaZo;
using WellaZo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    static class Program
    {
        static Screen screen;
        static MainLoop loop;

        static void Main(string[] args)
        {
            // A phone gives each app its own Documents folder; LocalDatabase keeps mpc.db there.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));

            // The web service's base address, when given.
            if (args.Length > 0)
                WebServiceClient.BaseUrl = args[0];

            loop = new MainLoop();
            SynchronizationContext.SetSynchronizationContext(loop);
            Device.PlatformServices = new PlatformServices(loop);
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Device.SetIdiom(TargetIdiom.Phone);

            screen = new Screen(new App(), loop);
            screen.Settle();
            screen.Print();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                Do(line);
                screen.Settle();
                screen.Print();
            }
            Environment.Exit(0);
        }

        static void Do(string line)
        {
            var words = line.Split(' ', 3);
            string what = line.Contains(' ') ? line.Substring(line.IndexOf(' ') + 1) : "";
            switch (words[0])
            {
                case "type":
                    Type(words[1], words.Length > 2 ? words[2] : "");
                    break;
                case "enter":
                    Enter(what);
                    break;
                case "tap":
                    Tap(what);
                    break;
                case "pick":
                    Pick(int.Parse(what));
                    break;
                case "drag":
                    Drag(double.Parse(what));
                    break;
                case "back":
                    // SendBackButtonPressed's result is ignored here. An unhandled back therefore
                    // leaves the app running, where an Android activity would close.
                    Application.Current.MainPage.SendBackButtonPressed();
                    break;
                case "show":
                    break;
                default:
                    Console.WriteLine("? " + line);
                    break;
            }
        }

        static View Named(string name)
        {
            var view = screen.OnScreen().FirstOrDefault(v => screen.NameOf(v) == name);
            if (view == null)
                Console.WriteLine("? nothing named " + name + " on the screen");
            return view;
        }

        static void Type(string name, string text)
        {
            switch (Named(name))
            {
                case Entry entry:
                    entry.Focus();
                    // The whole text is set in one change, so TextChanged fires once. A real
                    // keyboard changes it key by key.
                    entry.Text = text;
                    break;
                case AutoSuggestBox box:
                    screen.OpenSuggestions(box, true);
                    box.TypeText(text);
                    break;
            }
        }

        static void Enter(string name)
        {
            switch (Named(name))
            {
                case Entry entry:
                    entry.SendCompleted();
                    break;
                case AutoSuggestBox box:
                    screen.OpenSuggestions(box, false);
                    box.SubmitQuery();
                    break;
            }
        }

        /// <summary>
        /// Taps a button by its x:Name or text, an image button by its image file, or the
        /// tappable row whose label reads the text.
        /// </summary>
        static void Tap(string what)
        {
            foreach (var view in screen.OnScreen())
            {
                if (view is Button button && (button.Text == what || screen.NameOf(button) == what))
                {
                    button.SendClicked();
                    return;
                }
                if (view is ImageButton imageButton && Screen.FileOf(imageButton.Source) == what)
                {
                    imageButton.SendClicked();
                    return;
                }
                if (view is Label label && label.Text == what)
                {
                    for (Element e = label; e is View row; e = e.Parent)
                    {
                        var tap = row.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                        if (tap != null)
                        {
                            tap.SendTapped(row);
                            return;
                        }
                    }
                }
            }
            Console.WriteLine("? nothing to tap: " + what);
        }

        /// <summary>
        /// Taps the n-th item of the list on the screen, or of the search box's suggestions.
        /// </summary>
        static void Pick(int n)
        {
            foreach (var view in screen.OnScreen())
            {
                if (view is CollectionView list && list.ItemsSource is IList items && n <= items.Count)
                {
                    list.SelectedItem = items[n - 1];
                    return;
                }
                if (view is AutoSuggestBox box && screen.Suggestions(box) is IList suggestions && n <= suggestions.Count)
                {
                    screen.OpenSuggestions(box, false);
                    box.ChooseSuggestion(suggestions[n - 1]);
                    return;
                }
            }
            Console.WriteLine("? no item " + n + " on the screen");
        }

        /// <summary>
        /// Drags the menu sheet: the pan starts, runs to dy, and once that has moved the sheet it
        /// completes, with zero totals as Xamarin.Forms sends them.
        /// </summary>
        static void Drag(double dy)
        {
            var sheet = screen.OnScreen().FirstOrDefault(v => v.GestureRecognizers.OfType<PanGestureRecognizer>().Any());
            if (sheet == null)
            {
                Console.WriteLine("? nothing to drag");
                return;
            }
            var pan = sheet.GestureRecognizers.OfType<PanGestureRecognizer>().First();
            pan.SendPanStarted(sheet, 1);
            pan.SendPan(sheet, 0, dy, 1);
            loop.RunUntilIdle();
            pan.SendPanCompleted(sheet, 1);
        }
    }
}
