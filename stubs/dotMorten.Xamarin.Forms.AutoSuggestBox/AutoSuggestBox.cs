// Replacement for dotMorten's AutoSuggestBox: an Entry for typing plus a ListView of suggestions;
// reports why the text changed and which suggestion was chosen.
using System.Collections;
using Xamarin.Forms;

namespace dotMorten.Xamarin.Forms
{
    /// <summary>
    /// Text entry with a suggestion list. Content is a StackLayout holding the Entry (typed into)
    /// and the ListView (suggestions, chosen by selecting an item).
    /// </summary>
    public class AutoSuggestBox : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(AutoSuggestBox), string.Empty,
                propertyChanged: (b, o, n) => ((AutoSuggestBox)b).OnTextPropertyChanged((string)n));

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(AutoSuggestBox),
                propertyChanged: (b, o, n) => ((AutoSuggestBox)b)._suggestions.ItemsSource = (IEnumerable)n);

        private readonly Entry _entry = new Entry();
        private readonly ListView _suggestions = new ListView { IsVisible = false };
        private AutoSuggestionBoxTextChangeReason _nextReason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;
        private bool _syncingEntry;
        private string _displayMemberPath;

        public AutoSuggestBox()
        {
            _entry.TextChanged += OnEntryTextChanged;
            _entry.Completed += (s, e) => QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs(null));
            _suggestions.ItemSelected += OnSuggestionSelected;
            UpdateItemTemplate();
            Content = new StackLayout { Spacing = 0, Children = { _entry, _suggestions } };
        }

        /// <summary>
        /// Raised after Text changed, with the reason.
        /// </summary>
        public event AutoSuggestBoxEventHandler<AutoSuggestBoxTextChangedEventArgs> TextChanged;

        /// <summary>
        /// Raised when a suggestion is chosen (ChosenSuggestion set) or the entry is completed (null).
        /// </summary>
        public event AutoSuggestBoxEventHandler<AutoSuggestBoxQuerySubmittedEventArgs> QuerySubmitted;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string PlaceholderText
        {
            get => _entry.Placeholder;
            set => _entry.Placeholder = value;
        }

        public Color TextColor
        {
            get => _entry.TextColor;
            set => _entry.TextColor = value;
        }

        /// <summary>
        /// Property of a suggestion shown in the list; the whole item when null.
        /// </summary>
        public string DisplayMemberPath
        {
            get => _displayMemberPath;
            set
            {
                _displayMemberPath = value;
                UpdateItemTemplate();
            }
        }

        /// <summary>
        /// Property of a chosen suggestion put into Text; DisplayMemberPath when null.
        /// </summary>
        public string TextMemberPath { get; set; }

        private void UpdateItemTemplate()
        {
            var path = string.IsNullOrEmpty(_displayMemberPath) ? "." : _displayMemberPath;
            _suggestions.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, path);
                return cell;
            });
        }

        private void SetText(string text, AutoSuggestionBoxTextChangeReason reason)
        {
            _nextReason = reason;
            Text = text;
            _nextReason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;
        }

        private void OnTextPropertyChanged(string text)
        {
            var reason = _nextReason;
            if (_entry.Text != text)
            {
                _syncingEntry = true;
                _entry.Text = text;
                _syncingEntry = false;
            }
            _suggestions.IsVisible = reason == AutoSuggestionBoxTextChangeReason.UserInput;
            TextChanged?.Invoke(this, new AutoSuggestBoxTextChangedEventArgs(reason));
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_syncingEntry)
                SetText(e.NewTextValue, AutoSuggestionBoxTextChangeReason.UserInput);
        }

        private void OnSuggestionSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var chosen = e.SelectedItem;
            if (chosen == null)
                return;
            _suggestions.SelectedItem = null;
            _suggestions.IsVisible = false;
            SetText(TextOf(chosen), AutoSuggestionBoxTextChangeReason.SuggestionChosen);
            QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs(chosen));
        }

        /// <summary>
        /// The chosen item's TextMemberPath (or DisplayMemberPath) value, following dotted paths.
        /// </summary>
        private string TextOf(object item)
        {
            var path = string.IsNullOrEmpty(TextMemberPath) ? _displayMemberPath : TextMemberPath;
            if (string.IsNullOrEmpty(path))
                return item.ToString();
            foreach (var name in path.Split('.'))
                item = item?.GetType().GetProperty(name)?.GetValue(item);
            return item?.ToString() ?? string.Empty;
        }
    }
}
