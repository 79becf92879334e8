// Stand-in for Xamarin.Forms.Platform.Android's page host and FormsAppCompatActivity. It "shows" pages
// as the real platform does: when MainPage, a navigation page's current page or a flyout's pages change,
// the pages that leave get Disappearing and their renderer is detached; the pages that arrive get their
// registered renderer (and one for each of their elements that has one, lists' headers and cells
// included), attached, then Appearing.
// Page dialogs are answered by DialogHandler (whoever plays the user).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Internals;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        private Application _application;
        private bool _started;

        protected override void OnStart()
        {
            base.OnStart();
            if (_application != null && !_started)
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            var root = new FrameLayout(this);
            SetContentView(root);
            var size = Device.Info.PixelScreenSize;
            root.Layout(0, 0, (int) size.Width, (int) size.Height);
            new Platform(this, root, application);
        }
    }

    public class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> _renderers =
            new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        private static readonly object _dialogSubscriber = new object();
        private static readonly string[] _pageProperties = { "MainPage", "CurrentPage", "Detail", "Flyout", "Master" };
        private readonly Context _context;
        private readonly AViewGroup _root;
        private readonly Application _application;
        private readonly object _lock = new object();
        private List<Page> _shown = new List<Page>();

        internal Platform(Context context, AViewGroup root, Application application)
        {
            _context = context;
            _root = root;
            _application = application;
            application.PropertyChanged += OnShownPropertyChanged;
            Refresh();
        }

        /// <summary>
        /// Stand-in only: answers a page dialog (AlertArguments: bool; ActionSheetArguments: the button
        /// text; PromptArguments: the text or null). The default prints the dialog and takes the first
        /// choice: an alert's accept button, the first action sheet button, and no text for a prompt.
        /// </summary>
        public static Func<object, object> DialogHandler { get; set; } = TakeFirstChoice;

        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            element != null && _renderers.TryGetValue(element, out var renderer) ? renderer : null;

        /// <summary>Makes the renderer registered for the element's type (null when none is) and sets its element.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null) return null;
            var renderer = (IVisualElementRenderer) Activator.CreateInstance(type, context);
            _renderers.Remove(element);
            _renderers.Add(element, renderer);
            renderer.SetElement(element);
            return renderer;
        }

        internal static void SubscribeToDialogs()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(_dialogSubscriber, Page.AlertSignalName,
                (page, args) => args.SetResult(DialogHandler(args) is bool accepted && accepted));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(_dialogSubscriber, Page.ActionSheetSignalName,
                (page, args) => args.SetResult(DialogHandler(args) as string));
            MessagingCenter.Subscribe<Page, PromptArguments>(_dialogSubscriber, Page.PromptSignalName,
                (page, args) => args.SetResult(DialogHandler(args) as string));
        }

        private static object TakeFirstChoice(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    Console.WriteLine("[alert] " + alert.Title + ": " + alert.Message + " [" + alert.Accept + "|" + alert.Cancel
                        + "] -> " + (alert.Accept ?? alert.Cancel));
                    return alert.Accept != null;
                case ActionSheetArguments sheet:
                    var choice = sheet.Buttons?.FirstOrDefault() ?? sheet.Destruction ?? sheet.Cancel;
                    Console.WriteLine("[action sheet] " + sheet.Title + ": " + string.Join(" | ", sheet.Buttons ?? new string[0])
                        + " [" + sheet.Destruction + "|" + sheet.Cancel + "] -> " + choice);
                    return choice;
                case PromptArguments prompt:
                    Console.WriteLine("[prompt] " + prompt.Title + ": " + prompt.Message + " -> " + prompt.Cancel);
                    return null;
                default:
                    return null;
            }
        }

        private void OnShownPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_pageProperties.Contains(e.PropertyName)) Refresh();
        }

        private void Refresh()
        {
            lock (_lock)
            {
                var shown = new List<Page>();
                CollectShown(_application.MainPage, shown);
                var leaving = _shown.Where(p => !shown.Contains(p)).Reverse().ToList();
                var arriving = shown.Where(p => !_shown.Contains(p)).ToList();
                _shown = shown;
                foreach (var page in leaving)
                {
                    page.PropertyChanged -= OnShownPropertyChanged;
                    page.SendDisappearing();
                    var renderer = GetRenderer(page);
                    if (renderer != null) _root.RemoveView(renderer.View);
                }
                foreach (var page in arriving)
                {
                    page.PropertyChanged += OnShownPropertyChanged;
                    var renderer = Render(page);
                    if (renderer != null)
                    {
                        renderer.View.Layout(0, 0, _root.Width, _root.Height);
                        _root.AddView(renderer.View);
                    }
                }
                foreach (var page in arriving.Where(p => _shown.Contains(p))) page.SendAppearing();
            }
        }

        /// <summary>The pages on screen, outermost first: a flyout shows its flyout and detail pages.</summary>
        private static void CollectShown(Page page, List<Page> shown)
        {
            if (page == null) return;
            shown.Add(page);
            if (page is FlyoutPage flyoutPage)
            {
                CollectShown(flyoutPage.Flyout, shown);
                CollectShown(flyoutPage.Detail, shown);
            }
            else if (page is IPageContainer<Page> container)
            {
                CollectShown(container.CurrentPage, shown);
            }
        }

        private IVisualElementRenderer Render(Page page)
        {
            var renderer = GetRenderer(page);
            if (renderer != null) return renderer;
            renderer = CreateRendererWithContext(page, _context);
            page.IsPlatformEnabled = true;
            if (renderer == null) return null;
            foreach (var element in page.Descendants()) RenderElement(renderer, element);
            page.DescendantAdded += (sender, e) => RenderElement(renderer, e.Element);
            page.DescendantRemoved += (sender, e) => ((AViewGroup) renderer.View).RemoveView(GetRenderer(e.Element as VisualElement)?.View);
            return renderer;
        }

        /// <summary>
        /// Gives an element of the page (not of a page inside it) its registered renderer, if any; the
        /// element counts as shown on the platform either way, as every element has a renderer on a phone.
        /// </summary>
        private void RenderElement(IVisualElementRenderer pageRenderer, Element element)
        {
            var owner = element.Parent;
            while (owner != null && !(owner is Page)) owner = owner.Parent;
            if (!(element is VisualElement visual) || element is Page || owner != pageRenderer.Element) return;
            var renderer = GetRenderer(visual) ?? CreateRendererWithContext(visual, _context);
            visual.IsPlatformEnabled = true;
            if (renderer != null) ((AViewGroup) pageRenderer.View).AddView(renderer.View);
            if (element is ListView list) RenderList(pageRenderer, list);
        }

        /// <summary>
        /// A list draws its header and its cells' views itself, which are not among the page's elements:
        /// they get their renderers as the list shows them, and again when its header or items change.
        /// </summary>
        private void RenderList(IVisualElementRenderer pageRenderer, ListView list)
        {
            var cells = ((ITemplatedItemsView<Cell>) list).TemplatedItems;
            void RenderContent()
            {
                var cellViews = cells.OfType<ViewCell>().Select(c => c.View);
                foreach (var view in new[] { list.HeaderElement as View }.Concat(cellViews).Where(v => v != null).ToList())
                    foreach (var element in new Element[] { view }.Concat(view.Descendants())) RenderElement(pageRenderer, element);
            }
            list.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(ListView.HeaderElement)) RenderContent(); };
            ((INotifyCollectionChanged) cells).CollectionChanged += (sender, e) => RenderContent();
            RenderContent();
        }
    }
}
