// Stand-in for Mono.Android (the Android SDK binding): activities, context, intents and the Java base
// types SynoNo.Droid calls. A tiny activity manager plays the phone's part in starting activities.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>Marks an activity; read by nobody here (there is no manifest to generate).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public Activity()
        {
            Window = new Window(this);
            LayoutInflater = new LayoutInflater(this);
        }

        public LayoutInflater LayoutInflater { get; }
        public IWindowManager WindowManager => Display.WindowManager;
        public Window Window { get; }

        /// <summary>No view takes input focus in the stand-in, so there is never a focused view.</summary>
        public View CurrentFocus => null;

        public virtual void SetContentView(View view)
        {
            Window.DecorView.RemoveAllViews();
            Window.DecorView.AddView(view);
        }

        /// <summary>Set by Finish: the activity leaves the back stack.</summary>
        public bool IsFinishing { get; private set; }
        public void Finish() => IsFinishing = true;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            OnStart();
            OnResume();
        }
    }

    /// <summary>
    /// Stand-in only: does the system's part of starting activities. Launch runs an activity's
    /// OnCreate, OnStart and OnResume; Context.StartActivity comes here with its intent.
    /// </summary>
    public static class StandInActivityManager
    {
        private static readonly List<Activity> _activities = new List<Activity>();

        /// <summary>The activities started so far, oldest first.</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get { lock (_activities) return _activities.ToArray(); }
        }

        public static Activity Launch(Activity activity, Bundle savedInstanceState = null)
        {
            lock (_activities) _activities.Add(activity);
            activity.PerformCreate(savedInstanceState);
            return activity;
        }

        internal static void Start(Intent intent)
        {
            if (intent?.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                Console.WriteLine("[activity manager] no activity handles " + intent);
                return;
            }
            Launch((Activity) Activator.CreateInstance(intent.ComponentType));
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string CameraService = "camera";
        public virtual Context ApplicationContext => this;

        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager()
            : name == CameraService ? new Android.Hardware.Camera2.CameraManager() : (Java.Lang.Object) null;

        public virtual void StartActivity(Intent intent) => Android.App.StandInActivityManager.Start(intent);
    }

    public class Intent : Java.Lang.Object
    {
        public Intent() { }
        public Intent(Context packageContext, Type type) => ComponentType = type;

        /// <summary>Stand-in only: the activity type the intent names, if any.</summary>
        public Type ComponentType { get; }
        public override string ToString() => "Intent { " + (ComponentType?.FullName ?? "no component") + " }";
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 16, KeyboardHidden = 32, Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024,
        SmallestScreenSize = 2048
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object { }

    public interface IBinder { }

    public static class Environment
    {
        public static string DirectoryDcim => "DCIM";

        /// <summary>The phone's shared storage: a "sdcard" folder in the user's personal folder.</summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Path.Combine(System.Environment.GetFolderPath(
            System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.DoNotVerify), "sdcard"));

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(Path.Combine(ExternalStorageDirectory.Path, type));
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids are the designer's constants already; nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            Console.WriteLine("E/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname) => Path = pathname;

        public string Path { get; }
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        /// <summary>Deletes the file (or empty folder); false when there was nothing to delete.</summary>
        public bool Delete()
        {
            var existed = Exists();
            if (System.IO.File.Exists(Path)) System.IO.File.Delete(Path);
            else if (existed) Directory.Delete(Path);
            return existed;
        }

        public override string ToString() => Path;
    }
}

namespace Java.Nio
{
    public class ByteBuffer : Java.Lang.Object
    {
        private ByteBuffer(int capacity) => Data = new byte[capacity];

        internal byte[] Data { get; }
        public static ByteBuffer Allocate(int capacity) => new ByteBuffer(capacity);
    }
}
