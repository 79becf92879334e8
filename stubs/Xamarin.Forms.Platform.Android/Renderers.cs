// Stand-in for Xamarin.Forms.Platform.Android's renderer bases: a renderer is an Android view group that
// gets its Xamarin.Forms element through SetElement (raising OnElementChanged); control renderers make a
// plain native control. Nothing is drawn.
using System;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using EditText = Android.Widget.EditText;
using SeekBar = Android.Widget.SeekBar;

[assembly: ExportRenderer(typeof(Page), typeof(PageRenderer))]
[assembly: ExportRenderer(typeof(BoxView), typeof(BoxRenderer))]
[assembly: ExportRenderer(typeof(Entry), typeof(EntryRenderer))]
[assembly: ExportRenderer(typeof(Slider), typeof(SliderRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;
        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement) element);

        /// <summary>
        /// Accepts null here, where the library throws ArgumentNullException. It only swaps Element
        /// and raises OnElementChanged, while the library also builds child renderers and keeps
        /// native properties in step.
        /// </summary>
        public void SetElement(TElement element)
        {
            var oldElement = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            AddView(control);
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context) { }
    }

    public class BoxRenderer : VisualElementRenderer<BoxView>
    {
        public BoxRenderer(Context context) : base(context) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Creates a bare EditText; the library's entry renderer also copies text, placeholder
            // and keyboard from the Entry and keeps them in step.
            if (e.NewElement != null && Control == null) SetNativeControl(new EditText(Context));
        }
    }

    public class SliderRenderer : ViewRenderer<Slider, SeekBar>
    {
        public SliderRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null) SetNativeControl(new SeekBar(Context));
        }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((byte) (255 * self.R), (byte) (255 * self.G), (byte) (255 * self.B), (byte) (255 * self.A));
    }

    /// <summary>Named by the head's usings; none of its members are called there.</summary>
    public static class ViewExtensions
    {
    }
}
