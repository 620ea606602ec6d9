// Stand-in for the dotMorten.Xamarin.Forms.AutoSuggestBox package, which no registry here serves:
// a search box with a suggestion list, holding only what the app's pages use, plus the entry
// points that a platform renderer calls when the user types, chooses a suggestion or presses Return.
using System.Collections;
using Xamarin.Forms;

namespace dotMorten.Xamarin.Forms
{
    /// <summary>
    /// The sender is the box itself, so handlers written as (AutoSuggestBox sender, args) bind,
    /// whether the XAML is compiled or loaded at run time.
    /// </summary>
    public delegate void AutoSuggestBoxEventHandler<TArgs>(AutoSuggestBox sender, TArgs args);

    public enum AutoSuggestionBoxTextChangeReason
    {
        UserInput,
        ProgrammaticChange,
        SuggestionChosen
    }

    public class AutoSuggestBoxTextChangedEventArgs
    {
        public AutoSuggestBoxTextChangedEventArgs(AutoSuggestionBoxTextChangeReason reason)
        {
            Reason = reason;
        }

        public AutoSuggestionBoxTextChangeReason Reason { get; }
    }

    public class AutoSuggestBoxSuggestionChosenEventArgs
    {
        public AutoSuggestBoxSuggestionChosenEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }

    public class AutoSuggestBoxQuerySubmittedEventArgs
    {
        public AutoSuggestBoxQuerySubmittedEventArgs(object chosenSuggestion)
        {
            ChosenSuggestion = chosenSuggestion;
        }

        /// <summary>
        /// The suggestion the user picked, or null when the query was submitted with Return.
        /// </summary>
        public object ChosenSuggestion { get; }
    }

    public class AutoSuggestBox : View
    {
        string text = string.Empty;

        public event AutoSuggestBoxEventHandler<AutoSuggestBoxTextChangedEventArgs> TextChanged;
        public event AutoSuggestBoxEventHandler<AutoSuggestBoxSuggestionChosenEventArgs> SuggestionChosen;
        public event AutoSuggestBoxEventHandler<AutoSuggestBoxQuerySubmittedEventArgs> QuerySubmitted;

        public string PlaceholderText { get; set; }

        /// <summary>
        /// The suggestions shown under the box; items show as their ToString().
        /// </summary>
        public IList ItemsSource { get; set; }

        /// <summary>
        /// Text set from code raises TextChanged with ProgrammaticChange.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { SetText(value, AutoSuggestionBoxTextChangeReason.ProgrammaticChange); }
        }

        /// <summary>
        /// Text typed by the user.
        /// </summary>
        public void TypeText(string value)
        {
            SetText(value, AutoSuggestionBoxTextChangeReason.UserInput);
        }

        /// <summary>
        /// A suggestion tapped by the user: the choice is announced, the box takes its text, and
        /// the query is submitted with it.
        /// </summary>
        public void ChooseSuggestion(object item)
        {
            SuggestionChosen?.Invoke(this, new AutoSuggestBoxSuggestionChosenEventArgs(item));
            SetText(item.ToString(), AutoSuggestionBoxTextChangeReason.SuggestionChosen);
            QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs(item));
        }

        /// <summary>
        /// The keyboard's Return: the typed text is submitted with no chosen suggestion.
        /// </summary>
        public void SubmitQuery()
        {
            QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs(null));
        }

        void SetText(string value, AutoSuggestionBoxTextChangeReason reason)
        {
            if (text == value)
                return;
            text = value;
            TextChanged?.Invoke(this, new AutoSuggestBoxTextChangedEventArgs(reason));
        }
    }
}
