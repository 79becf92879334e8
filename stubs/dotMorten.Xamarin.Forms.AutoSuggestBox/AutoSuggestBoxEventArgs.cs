// Replacement for dotMorten's AutoSuggestBox: its event handler, event args and text change reasons.
using System;

namespace dotMorten.Xamarin.Forms
{
    /// <summary>
    /// Handler of the AutoSuggestBox events; the sender is the box.
    /// </summary>
    public delegate void AutoSuggestBoxEventHandler<TArgs>(AutoSuggestBox sender, TArgs e);

    /// <summary>
    /// Why the text of the box changed.
    /// </summary>
    public enum AutoSuggestionBoxTextChangeReason
    {
        UserInput,
        ProgrammaticChange,
        SuggestionChosen
    }

    public class AutoSuggestBoxTextChangedEventArgs : EventArgs
    {
        public AutoSuggestBoxTextChangedEventArgs(AutoSuggestionBoxTextChangeReason reason)
        {
            Reason = reason;
        }

        public AutoSuggestionBoxTextChangeReason Reason { get; }
    }

    public class AutoSuggestBoxQuerySubmittedEventArgs : EventArgs
    {
        public AutoSuggestBoxQuerySubmittedEventArgs(object chosenSuggestion)
        {
            ChosenSuggestion = chosenSuggestion;
        }

        /// <summary>
        /// The suggestion chosen from the list; null when the entry was completed without one.
        /// </summary>
        public object ChosenSuggestion { get; }
    }
}
