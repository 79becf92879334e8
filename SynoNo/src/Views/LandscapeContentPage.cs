/*
 * Empty ContentPage subclass whose constructor adds no content or behaviour.
 */
using Xamarin.Forms;

namespace SynoNo.Views
{
    public class LandscapeContentPage : ContentPage
    {
        public LandscapeContentPage()
        {
        }
    }
}
