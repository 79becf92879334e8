/*
 * Wraps the static Xamarin.Essentials display event and checks the current screen orientation.
 */
using System;
using Xamarin.Essentials;

namespace SynoNo.Services
{
    public class DeviceDisplayService
    {
        public void SubscribeScreenMetricsChanged(EventHandler<DisplayInfoChangedEventArgs> callBack)
        {
            // The event is static, so the handler stays registered until the same delegate
            // instance is passed to UnSubscribeScreenMetricsChanged.
            DeviceDisplay.MainDisplayInfoChanged += callBack;
        }

        public void UnSubscribeScreenMetricsChanged(EventHandler<DisplayInfoChangedEventArgs> callBack)
        {
            DeviceDisplay.MainDisplayInfoChanged -= callBack;
        }

        public bool Is(DisplayOrientation orientation)
        {
            // Compares against the orientation the display reports at the moment of the call.
            return DeviceDisplay.MainDisplayInfo.Orientation == orientation;
        }
    }
}
