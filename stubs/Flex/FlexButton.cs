// Replacement for Flex's FlexButton: a Xamarin.Forms Button that runs ClickedCommand, shows
// ForegroundColor as its text colour and HighlightBackgroundColor while pressed.
using System.Windows.Input;
using Xamarin.Forms;

namespace Flex.Controls
{
    /// <summary>
    /// A button with a click command, a foreground colour and a pressed background colour.
    /// </summary>
    public class FlexButton : Button
    {
        public static readonly BindableProperty ClickedCommandProperty =
            BindableProperty.Create(nameof(ClickedCommand), typeof(ICommand), typeof(FlexButton));

        public static readonly BindableProperty ForegroundColorProperty =
            BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(FlexButton), Color.Default,
                propertyChanged: (b, o, n) => ((FlexButton)b).TextColor = (Color)n);

        public static readonly BindableProperty HighlightBackgroundColorProperty =
            BindableProperty.Create(nameof(HighlightBackgroundColor), typeof(Color), typeof(FlexButton), Color.Default);

        private Color? _backgroundBeforePress;

        public FlexButton()
        {
            Clicked += OnClicked;
            Pressed += OnPressed;
            Released += OnReleased;
        }

        /// <summary>
        /// Runs (with no parameter) when the button is clicked, if it can execute.
        /// </summary>
        public ICommand ClickedCommand
        {
            get => (ICommand)GetValue(ClickedCommandProperty);
            set => SetValue(ClickedCommandProperty, value);
        }

        /// <summary>
        /// The colour of the text.
        /// </summary>
        public Color ForegroundColor
        {
            get => (Color)GetValue(ForegroundColorProperty);
            set => SetValue(ForegroundColorProperty, value);
        }

        /// <summary>
        /// The background shown while the button is held down; none when Default.
        /// </summary>
        public Color HighlightBackgroundColor
        {
            get => (Color)GetValue(HighlightBackgroundColorProperty);
            set => SetValue(HighlightBackgroundColorProperty, value);
        }

        private void OnClicked(object sender, System.EventArgs e)
        {
            var command = ClickedCommand;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        private void OnPressed(object sender, System.EventArgs e)
        {
            if (HighlightBackgroundColor == Color.Default || _backgroundBeforePress.HasValue)
                return;
            _backgroundBeforePress = BackgroundColor;
            BackgroundColor = HighlightBackgroundColor;
        }

        private void OnReleased(object sender, System.EventArgs e)
        {
            if (!_backgroundBeforePress.HasValue)
                return;
            BackgroundColor = _backgroundBeforePress.Value;
            _backgroundBeforePress = null;
        }
    }
}
