/*
 * Slider that adds touch-down and touch-up events, raised only when a caller invokes OnTouchDown
 * or OnTouchUp.
 */
using System;
using Xamarin.Forms;

namespace SynoNo.Controls
{
    public class BetterSlider : Slider
    {
        public event EventHandler TouchDown;
        public event EventHandler TouchUp;

        /// <summary>
        /// The null-conditional invoke makes a call with no subscribers do nothing.
        /// </summary>
        public void OnTouchDown()
            => TouchDown?.Invoke(this, EventArgs.Empty);

        public void OnTouchUp()
            => TouchUp?.Invoke(this, EventArgs.Empty);

    }
}
