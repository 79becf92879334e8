/*
 * Renders BetterSlider on Android as the stock slider and forwards raw touch presses and releases
 * on the native SeekBar to the element. This lets shared code react when dragging starts and ends,
 * which the normal value-changed events do not show. On each element change the touch handler is
 * attached to the native control. Each touch event then calls OnTouchDown or OnTouchUp on
 * whichever element is current at that moment.
 */
using SynoNo.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Xamarin.Forms.Platform.Android.ViewExtensions;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Content;

[assembly: ExportRenderer(typeof(BetterSlider), typeof(SynoNo.Droid.CustomRenderers.BetterSliderRenderer))]

namespace SynoNo.Droid.CustomRenderers
{
    public class BetterSliderRenderer : Xamarin.Forms.Platform.Android.SliderRenderer
    {
        public BetterSliderRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);

            ApplyControlSettings();
            if (Control != null)
            {
                // Raw touches are watched so the BetterSlider hears about press and release; the
                // control is kept for a new element, so it is subscribed once.
                Control.Touch -= ControlOnTouch;
                Control.Touch += ControlOnTouch;
            }
        }

        private void ControlOnTouch(object sender, TouchEventArgs e)
        {
            var view = Element as BetterSlider;
            // Only Down and Up are forwarded; Move, Cancel and the other actions are ignored. If
            // the element is not a BetterSlider, the null-conditional call does nothing.
            if (e.Event.Action == MotionEventActions.Down)
            {
                view?.OnTouchDown();
            }

            if (e.Event.Action == MotionEventActions.Up)
            {
                view?.OnTouchUp();
            }

            // Leaving the event unhandled lets the SeekBar still process the touch, so the thumb
            // keeps dragging and the value keeps changing.
            e.Handled = false;
        }

        private void ApplyControlSettings()
        {
            var element = Element as BetterSlider;
            if (element == null) return;
        }
    }
}
