// Stand-in for the phone's screen: it shows the app's current page at a phone's size, tells pages
// when they appear and disappear, answers alerts, and prints what lies on the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using dotMorten.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    class Screen
    {
        public const double Width = 360, Height = 640;

        readonly Application app;
        readonly MainLoop loop;
        // Suggestion lists close once a suggestion is chosen or the query submitted, and open
        // again when the user types.
        readonly HashSet<AutoSuggestBox> closedSuggestions = new HashSet<AutoSuggestBox>();
        readonly HashSet<VisualElement> focusable = new HashSet<VisualElement>();
        VisualElement focused;

        public Page Shown { get; private set; }

        public Screen(Application app, MainLoop loop)
        {
            this.app = app;
            this.loop = loop;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                // Alerts are answered at once, with Accept whenever the alert has one, where a
                // phone waits for the user's tap.
                Console.WriteLine($"ALERT {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                alert.SetResult(alert.Accept != null);
            });
        }

        /// <summary>
        /// Runs the app until it is idle, showing each new current page as it comes.
        /// </summary>
        public void Settle()
        {
            while (true)
            {
                loop.RunUntilIdle();
                var page = app.MainPage;
                while (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                if (page == Shown)
                    break;
                Shown?.SendDisappearing();
                Shown = page;
                for (Element e = page; e is Page p; e = e.Parent)
                {
                    p.IsPlatformEnabled = true;
                    // Every page is laid out at a fixed 360 by 640, whatever device or orientation
                    // it would have.
                    p.Layout(new Rectangle(0, 0, Width, Height));
                }
                page.SendAppearing();
            }
            foreach (var v in Descendants(Shown).OfType<VisualElement>())
            {
                v.IsPlatformEnabled = true;
                // The keyboard's focus goes where Focus() asks, as a renderer grants it.
                if ((v is Entry || v is Button) && focusable.Add(v))
                    v.FocusChangeRequested += (sender, args) =>
                    {
                        focused = args.Focus ? v : focused == v ? null : focused;
                        args.Result = true;
                    };
            }
            loop.RunUntilIdle();
        }

        public void Print()
        {
            var lines = new List<(double Y, string Text)>();
            foreach (var view in OnScreen())
            {
                double y = Position(view).Y;
                if (view.TranslationY != 0)
                    lines.Add((y, $"~ {NameOf(view) ?? view.GetType().Name} moved by {view.TranslationY:0}"));
                foreach (var text in Show(view))
                    lines.Add((y, view == focused ? "*" + text : text));
            }
            Console.WriteLine($"== {(string.IsNullOrEmpty(Shown.Title) ? Shown.GetType().Name : Shown.Title)} ==");
            foreach (var line in lines.OrderBy(l => Math.Round(l.Y)))
                Console.WriteLine(line.Text);
        }

        IEnumerable<string> Show(VisualElement view)
        {
            switch (view)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    yield return label.Text;
                    break;
                case Entry entry:
                    yield return Box(entry, entry.Text, entry.Placeholder);
                    break;
                case AutoSuggestBox box:
                    yield return Box(box, box.Text, box.PlaceholderText);
                    int n = 0;
                    foreach (var item in Suggestions(box) ?? new object[0])
                        yield return $"  {++n}. {item}";
                    break;
                case Button button:
                    yield return $"({button.Text})";
                    break;
                case ImageButton imageButton:
                    yield return $"({FileOf(imageButton.Source)})";
                    break;
                case Image image when image.Source != null || image.BackgroundColor != Color.Default:
                    yield return $"<image {FileOf(image.Source) ?? "none"}{(image.BackgroundColor == Color.Default ? "" : ", background " + Hex(image.BackgroundColor))}>";
                    break;
                case CollectionView list when list.ItemsSource != null:
                    int i = 0;
                    foreach (var item in list.ItemsSource)
                    {
                        var content = (View)list.ItemTemplate.CreateContent();
                        content.BindingContext = item;
                        yield return $"{++i}. " + string.Join(" | ", Descendants(content).OfType<Label>().Select(l => l.Text));
                    }
                    break;
            }
        }

        /// <summary>
        /// An input box as [NAME: text], with the placeholder in angle brackets when empty.
        /// </summary>
        string Box(Element box, string text, string placeholder)
        {
            return $"[{NameOf(box)}: {(string.IsNullOrEmpty(text) ? "<" + placeholder + ">" : text)}]";
        }

        /// <summary>
        /// The visible elements of the shown page that lie on the screen, in tree order.
        /// </summary>
        public IEnumerable<View> OnScreen()
        {
            return Descendants(Shown).OfType<View>().Where(v =>
            {
                for (Element e = v; e != Shown; e = e.Parent)
                    if (!((VisualElement)e).IsVisible)
                        return false;
                var at = Position(v);
                return at.Y < Height && at.Y + v.Height > 0 && at.X < Width && at.X + v.Width > 0;
            });
        }

        public IList Suggestions(AutoSuggestBox box)
        {
            return closedSuggestions.Contains(box) ? null : box.ItemsSource;
        }

        public void OpenSuggestions(AutoSuggestBox box, bool open)
        {
            if (open)
                closedSuggestions.Remove(box);
            else
                closedSuggestions.Add(box);
        }

        /// <summary>
        /// The element's x:Name: the page's field that holds it.
        /// </summary>
        public string NameOf(Element element)
        {
            return Shown.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .FirstOrDefault(f => f.GetValue(Shown) == element)?.Name;
        }

        public static string FileOf(ImageSource source) => (source as FileImageSource)?.File;

        static string Hex(Color c) => $"#{(int)(c.R * 255):X2}{(int)(c.G * 255):X2}{(int)(c.B * 255):X2}";

        static Point Position(VisualElement view)
        {
            double x = 0, y = 0;
            for (Element e = view; e is VisualElement v && !(e is Page); e = e.Parent)
            {
                x += v.X + v.TranslationX;
                y += v.Y + v.TranslationY;
            }
            return new Point(x, y);
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }
    }
}
