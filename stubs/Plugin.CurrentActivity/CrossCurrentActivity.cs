// Stand-in for Plugin.CurrentActivity: keeps the activity the head hands over in Init.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        private static readonly Lazy<ICurrentActivity> _current = new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation());

        public static ICurrentActivity Current => _current.Value;
    }

    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        Context AppContext { get; }
        void Init(Activity activity, Bundle bundle);
    }

    internal class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }
        public Context AppContext => Activity?.ApplicationContext;

        public void Init(Activity activity, Bundle bundle)
        {
            // Only stores the activity; the plugin also tracks later activities through lifecycle
            // callbacks.
            Activity = activity;
        }
    }
}
