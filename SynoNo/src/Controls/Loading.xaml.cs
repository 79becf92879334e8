/*
 * Reusable loading view built from its XAML, exposing a bindable Message text that defaults to
 * "Please wait...".
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SynoNo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loading : ContentView
	{
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(
            propertyName: "Message",
            returnType: typeof(string),
            declaringType: typeof(Loading),
            defaultValue: "Please wait...",
            propertyChanged: null);

        public Loading ()
		{
			InitializeComponent ();
		}
        
        public string Message
        {
            get { return GetValue(MessageProperty).ToString(); }
            set
            {
                // Ordinal comparison, so a value that differs only in letter case still counts as
                // new and is stored.
                if (string.Equals(Message, value, StringComparison.Ordinal))
                    return;

                SetValue(MessageProperty, value);
                // Called with no name, so the caller member name, Message, is the name reported.
                OnPropertyChanged();
            }
        }
    }
}
