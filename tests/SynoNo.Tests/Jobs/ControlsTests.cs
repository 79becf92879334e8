/*
 * Checks the highlights page's custom controls as the Android renderers draw them, then a link tap
 * and the gallery export. The loading overlay starts hidden, and a kept tile shows only its first
 * child, with a thumbnail read from the documents folder. Box views and the header entry get
 * gradient backgrounds. The upgrade view's last span opens the terms page, and saving copies the
 * video into the gallery folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using CommonServiceLocator;
using DLToolkit.Forms.Controls;
using SynoNo.Controls;
using SynoNo.Core;
using SynoNo.Core.Enums;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Pages.Organisation;
using SynoNo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace SynoNo.Tests.Jobs
{
    public class ControlsTests
    {
        [Fact]
        public async Task HighlightsPage_ShowsItsControls_AndAHighlightGoesToTheGallery()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                PhoneParts.Put("HighlightVideo/kept.mp4");
                Phone.Store(new Organisation { Id = 101, Name = "Harbour City Rugby Club" });
                Phone.Store(new Highlight { Name = "Try", Mode = HighlightType.Kept, AppRelativeVideoPath = "HighlightVideo/kept.mp4", AppRelativeThumbImagePath = "HighlightVideo/kept.jpg" });
            });
            var page = await phone.WaitForPage<OrganisationHighlights>();

            var loading = Phone.Find<Loading>(page).Single();
            Assert.Equal((false, "Please wait..."), (loading.IsVisible, Phone.Find<Label>(loading).Single().Text));

            var list = (ITemplatedItemsView<Cell>) Phone.Find<FlowListView>(page).Single();
            // Items are filled in after the page appears, so the test waits for all five rows
            // before indexing into them.
            await Phone.WaitUntil(() => list.TemplatedItems.Count == 5);
            // The grid on row 0 holds the kept highlight's tile. Of its three children only the
            // first is visible.
            var kept = (Layout<View>) ((Grid) ((ViewCell) list.TemplatedItems[0]).View).Children[0];
            Assert.Equal(new[] { true, false, false }, kept.Children.Select(c => c.IsVisible));
            Assert.Equal(Phone.Documents + "/HighlightVideo/kept.jpg", ((FileImageSource) Phone.Find<BetterImage>(kept).First().Source).File);
            // A tile on the last row. Its BetterBoxView renders as a GradientDrawable filled with
            // the app's ColourDarkGrey resource.
            var box = Phone.Find<BetterBoxView>(((Grid) ((ViewCell) list.TemplatedItems[4]).View).Children[1]).Single();
            Assert.Equal(((Color) Application.Current.Resources["ColourDarkGrey"]).ToAndroid(),
                Assert.IsType<GradientDrawable>(FormsPlatform.GetRenderer(box).View.Background).FillColor);
            var entry = Phone.Find<BetterEntry>(((ListView) list).HeaderElement).Single();
            Assert.IsType<GradientDrawable>(((EntryRenderer) FormsPlatform.GetRenderer(entry)).Control.Background);

            // An UpgradeView built on its own. The tappable link is the last span of its one
            // formatted label.
            var link = Phone.Find<Label>(new UpgradeView()).Single(l => l.FormattedText != null).FormattedText.Spans.Last();
            ((TapGestureRecognizer) link.GestureRecognizers.Single()).SendTapped(null);
            Assert.Equal(AppSettings.TermsUrl, Browser.LastUri.ToString());

            var saved = false;
            // The one stored highlight is addressed as id 1. The callback reports success, and the
            // copy lands under sdcard/DCIM/SynoNo in the documents folder.
            ServiceLocator.Current.GetInstance<IHighlightManager>().SaveToGallery(1, ok => saved = ok);
            Assert.True(saved && File.Exists(Phone.Documents + "/sdcard/DCIM/SynoNo/kept.mp4"));
        }
    }
}
