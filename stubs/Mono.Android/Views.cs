// Stand-in for Mono.Android's views, widgets and graphics: a plain view tree (attach, layout, click and
// touch), a layout inflater that reads the app's Resources/layout XML, and bitmaps that are only sizes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// Does nothing here; on Android, ClearFocus takes focus from the view, and the framework may
    /// then give it to another view.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        private int _left, _top, _right, _bottom;

        public View(Context context) => Context = context;

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        public Context Context { get; }
        public int Id { get; set; } = NoId;
        public float Alpha { get; set; } = 1f;
        public float Rotation { get; set; }
        public Drawable Background { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public bool IsAttachedToWindow { get; private set; }
        public IBinder WindowToken => IsAttachedToWindow ? WindowBinder.Instance : null;
        public int Width => _right - _left;
        public int Height => _bottom - _top;
        internal ViewGroup ParentGroup { get; set; }
        public void SetBackground(Drawable background) => Background = background;

        /// <summary>Resources are not drawn in the stand-in; the id only replaces any drawable set before.</summary>
        public void SetBackgroundResource(int resid) => Background = null;
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        /// <summary>
        /// Does nothing here; on Android, ClearFocus takes focus from the view, and the framework
        /// may then give it to another view.
        /// </summary>
        public void ClearFocus() { }

        public bool PerformClick()
        {
            var handler = Click;
            handler?.Invoke(this, EventArgs.Empty);
            return handler != null;
        }

        /// <summary>Raises Touch; when no handler takes the event, OnTouchEvent gets it.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(true, e);
            Touch?.Invoke(this, args);
            return Touch != null && args.Handled || OnTouchEvent(e);
        }

        /// <summary>
        /// Always false here. Android's View.onTouchEvent consumes presses on clickable views and
        /// raises Click when the finger lifts, so in this stub a dispatched Up never clicks.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        /// <summary>Sizes come from Layout alone in the stand-in.</summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != _left || t != _top || r != _right || b != _bottom;
            _left = l; _top = t; _right = r; _bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        public T FindViewById<T>(int id) where T : View => (T) FindViewById(id);
        public virtual View FindViewById(int id) => id == Id ? this : null;
        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }

        internal virtual void DispatchAttached(bool attached)
        {
            if (IsAttachedToWindow == attached) return;
            IsAttachedToWindow = attached;
            if (attached) OnAttachedToWindow();
            else OnDetachedFromWindow();
        }

        public class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int) mode;
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        private sealed class WindowBinder : Java.Lang.Object, IBinder
        {
            public static readonly WindowBinder Instance = new WindowBinder();
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => _children[index];

        public virtual void AddView(View child)
        {
            // Silently moves a child that already has a parent. Android throws
            // IllegalStateException instead and asks for RemoveView on the old parent first.
            child.ParentGroup?.RemoveView(child);
            _children.Add(child);
            child.ParentGroup = this;
            if (IsAttachedToWindow) child.DispatchAttached(true);
        }

        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view))
            {
                view.ParentGroup = null;
                view.DispatchAttached(false);
            }
        }

        public void RemoveAllViews() => _children.ToList().ForEach(RemoveView);

        public override View FindViewById(int id) =>
            base.FindViewById(id) ?? _children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        internal override void DispatchAttached(bool attached)
        {
            base.DispatchAttached(attached);
            _children.ToList().ForEach(c => c.DispatchAttached(attached));
        }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    /// <summary>Reports its surface available once it has a listener and is attached; destroyed on detach.</summary>
    public class TextureView : View
    {
        private ISurfaceTextureListener _listener;
        private SurfaceTexture _surface;

        public TextureView(Context context) : base(context) { }

        public ISurfaceTextureListener SurfaceTextureListener
        {
            get => _listener;
            set
            {
                _listener = value;
                ReportAvailable();
            }
        }

        protected override void OnAttachedToWindow() => ReportAvailable();

        protected override void OnDetachedFromWindow()
        {
            var surface = _surface;
            _surface = null;
            // The bool the listener returns is ignored; on Android, true lets the view release the
            // surface itself.
            if (surface != null) _listener?.OnSurfaceTextureDestroyed(surface);
        }

        private void ReportAvailable()
        {
            if (_listener != null && IsAttachedToWindow && _surface == null)
            {
                _surface = new SurfaceTexture(0);
                // Width and Height are those of the last Layout, so 0 before any. Android raises
                // this during the first hardware-accelerated draw of the attached view, with its
                // laid-out size.
                _listener.OnSurfaceTextureAvailable(_surface, Width, Height);
            }
        }

        public interface ISurfaceTextureListener
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
    }

    /// <summary>Applies its end values when started (the stand-in does not animate).</summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View _view;
        private float? _rotation;

        internal ViewPropertyAnimator(View view) => _view = view;

        public ViewPropertyAnimator Rotation(float value)
        {
            _rotation = value;
            return this;
        }

        public ViewPropertyAnimator SetDuration(long duration) => this;
        public void Start() => _view.Rotation = _rotation ?? _view.Rotation;
    }

    /// <summary>A one-finger event; whoever plays the user makes one with Obtain.</summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly float _x, _y;

        private MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions Action { get; }
        public int PointerCount => 1;
        public float GetX(int pointerIndex) => _x;
        public float GetY(int pointerIndex) => _y;

        /// <summary>
        /// downTime, eventTime and metaState are dropped; Android keeps them as the event's
        /// DownTime, EventTime and MetaState.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) =>
            new MotionEvent(action, x, y);
    }

    [Flags]
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, PointerDown = 5, PointerUp = 6, Mask = 255 }

    [Flags]
    public enum MetaKeyStates { None = 0 }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        internal static readonly IWindowManager WindowManager = new StandInWindowManager();

        /// <summary>Rotation0 unless whoever plays the device turns it (a stand-in-only setter).</summary>
        public SurfaceOrientation Rotation { get; set; }

        private sealed class StandInWindowManager : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }

    /// <summary>An activity's window: its decor view is the attached root of everything shown.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new FrameLayout(context);
            DecorView.DispatchAttached(true);
        }

        public ViewGroup DecorView { get; }
    }

    /// <summary>
    /// Builds views from the app's layout XML (Resources/layout/NAME.xml embedded in the activity's
    /// assembly), naming them by the Resource.Layout and Resource.Id constants of that assembly.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly Context _context;

        internal LayoutInflater(Context context) => _context = context;

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var assembly = _context.GetType().Assembly;
            var name = ResourceFields(assembly, "Layout").FirstOrDefault(f => Equals(f.GetValue(null), resource))?.Name
                ?? throw new InvalidOperationException("No layout resource " + resource + " in " + assembly.GetName().Name);
            var stream = assembly.GetManifestResourceNames()
                .Where(n => n.Replace('\\', '.').Replace('/', '.').EndsWith("layout." + name + ".xml", StringComparison.Ordinal))
                .Select(assembly.GetManifestResourceStream).FirstOrDefault()
                ?? throw new InvalidOperationException("Layout " + name + ".xml is not embedded in " + assembly.GetName().Name);
            View view;
            using (stream)
            {
                view = Create(XDocument.Load(stream).Root, assembly);
            }
            // Always returns the inflated view. Android returns root when it attaches, and with a
            // root but attachToRoot false it also gives the view the root's layout params, which
            // this stub never does.
            if (root != null && attachToRoot) root.AddView(view);
            return view;
        }

        private View Create(XElement element, Assembly assembly)
        {
            var typeName = element.Name.LocalName.Split('.').Last();
            // A tag with no matching View type becomes a FrameLayout or a plain View here; Android
            // throws an InflateException for a class it cannot find.
            var type = typeof(View).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == typeName && !t.IsAbstract && typeof(View).IsAssignableFrom(t))
                ?? (element.HasElements ? typeof(FrameLayout) : typeof(View));
            var view = (View) Activator.CreateInstance(type, _context);
            var id = (string) element.Attribute(AndroidNs + "id");
            if (id != null)
            {
                var field = ResourceFields(assembly, "Id").FirstOrDefault(f => f.Name == id.Substring(id.IndexOf('/') + 1));
                view.Id = field != null ? (int) field.GetValue(null) : View.NoId;
            }
            foreach (var child in element.Elements()) ((ViewGroup) view).AddView(Create(child, assembly));
            return view;
        }

        private static IEnumerable<FieldInfo> ResourceFields(Assembly assembly, string kind) =>
            assembly.GetTypes().Where(t => t.Name == kind && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static));
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>There is no soft keyboard; reports whether a window was named.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }

    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
}

namespace Android.Widget
{
    using Android.Views;

    /// <summary>Lays every child out over its whole area.</summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            // Android's FrameLayout sizes each child by its measure and places it by gravity,
            // top-left by default. Here LayoutParameters are ignored and every child fills the
            // area.
            for (var i = 0; i < ChildCount; i++) GetChildAt(i).Layout(0, 0, right - left, bottom - top);
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class SeekBar : View
    {
        public SeekBar(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        internal Bitmap ImageBitmap { get; private set; }
        public void SetImageBitmap(Bitmap bm) => ImageBitmap = bm;
    }
}

namespace Android.Text
{
    /// <summary>Present so the head's `using Android.Text` resolves; nothing here is called.</summary>
    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1 }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r; G = g; B = b; A = a;
        }

        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }
    }

    public class SurfaceTexture : Java.Lang.Object
    {
        public SurfaceTexture(int texName) { }
    }

    /// <summary>A bitmap of a size only; Compress writes a one-line stand-in picture file.</summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        internal const string Magic = "standin-bitmap";

        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // quality is written as given; Android's Compress throws for a quality outside 0 to
            // 100.
            var bytes = Encoding.ASCII.GetBytes(Magic + " " + Width + "x" + Height + " " + format + " " + quality + "\n");
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }

        /// <summary>
        /// Empty here; Android frees the pixels, and a recycled bitmap then throws when it is drawn
        /// or read.
        /// </summary>
        public void Recycle() { }

        public enum CompressFormat { Jpeg, Png, Webp }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        /// <summary>Reads a stand-in picture file; null for a missing file or any other content.</summary>
        public static Bitmap DecodeFile(string pathName)
        {
            var words = File.Exists(pathName) ? (File.ReadLines(pathName).FirstOrDefault() ?? "").Split(' ', 'x') : new string[0];
            return words.Length > 2 && words[0] == Bitmap.Magic && int.TryParse(words[1], out var w) && int.TryParse(words[2], out var h)
                ? new Bitmap(w, h)
                : null;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object { }

    /// <summary>Nothing is drawn in the stand-in; fill, stroke and corners are taken and not shown.</summary>
    public class GradientDrawable : Drawable
    {
        /// <summary>Stand-in only: the fill colour SetColor gave, as a phone would draw it.</summary>
        public Color FillColor { get; private set; }

        public void SetColor(Color color) => FillColor = color;
        public void SetStroke(int width, Color color) { }
        public void SetCornerRadius(float radius) { }
    }
}
