// Stand-in for Android (Mono.Android): Android.Views, Android.Widget and Android.Webkit, the members the app calls.
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Text;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Gone = 8
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DrawsSystemBarBackgrounds = -2147483648
    }

    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    public class View : Java.Lang.Object
    {
        EventHandler mClick;
        internal string IdName;
        internal ViewGroup Parent;
        internal Color? Background;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; private set; }
        public int Id { get; set; } = -1;
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual bool Clickable { get; set; }
        public virtual ViewStates Visibility { get; set; }
        /// <summary>
        /// Starts as MatchParent by WrapContent here; on Android a view made in code has no layout
        /// params (null) until they are set or it is added to a parent.
        /// </summary>
        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        public int MeasuredHeight { get; private set; }

        /// <summary>
        /// Gives the height set by the last Measure call; Android's Height is the size from the
        /// last layout pass, and it is 0 before one.
        /// </summary>
        public int Height
        {
            get { return MeasuredHeight; }
        }

        /// <summary>
        /// As on Android, a view that gets a click handler becomes clickable.
        /// </summary>
        public event EventHandler Click
        {
            add { mClick += value; Clickable = true; }
            remove { mClick -= value; }
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        internal virtual bool Focusable
        {
            get { return false; }
        }

        /// <summary>
        /// FindView matches -1 like any other id, so a search for -1 can find a view left without
        /// an id; Android returns null for -1 (NO_ID).
        /// </summary>
        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindView(id);
        }

        internal virtual View FindView(int id)
        {
            return Id == id ? this : null;
        }

        public bool RequestFocus()
        {
            if (!Focusable)
                return false;
            Phone.Current.MoveFocus(this);
            return true;
        }

        /// <summary>
        /// Both measure specs are ignored and no width is measured; the height comes from
        /// MeasureHeight alone, whereas Android measures against the specs.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            MeasuredHeight = MeasureHeight();
        }

        internal virtual int MeasureHeight()
        {
            return 48;
        }

        /// <summary>
        /// Does nothing here, whereas Android schedules a new layout pass.
        /// </summary>
        public void RequestLayout()
        {
        }

        public virtual void SetBackgroundColor(Color color)
        {
            Background = color;
        }

        public virtual void RefreshDrawableState()
        {
        }

        public bool PerformClick()
        {
            if (mClick == null)
                return false;
            mClick(this, EventArgs.Empty);
            return true;
        }

        internal void OnFocusChanged(bool hasFocus)
        {
            if (FocusChange != null)
                FocusChange(this, new FocusChangeEventArgs(hasFocus));
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; private set; }
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public virtual void AddView(View child)
        {
            Children.Add(child);
            child.Parent = this;
        }

        internal override View FindView(int id)
        {
            if (Id == id)
                return this;
            foreach (View child in Children)
            {
                View found = child.FindView(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Every group type stacks its visible children vertically, so a FrameLayout sums their
        /// heights where Android's takes the tallest child; margins and padding are not counted.
        /// </summary>
        internal override int MeasureHeight()
        {
            int height = 0;
            foreach (View child in Children)
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                child.Measure(0, 0);
                height += child.MeasuredHeight;
            }
            return height;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public int WindowAnimations { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public Color StatusBarColor { get; private set; }
        public Drawable Background { get; private set; }
        public virtual WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        /// <summary>
        /// Always returns true and never throws, whereas Android throws once content has been added
        /// to the window.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId)
        {
            return true;
        }

        public virtual void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public virtual void SetStatusBarColor(Color color)
        {
            StatusBarColor = color;
        }

        public virtual void SetLayout(int width, int height)
        {
            Attributes.Width = width;
            Attributes.Height = height;
        }

        public virtual void SetBackgroundDrawable(Drawable drawable)
        {
            Background = drawable;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>
    /// The phone's screen: 1080 x 1920 pixels.
    /// </summary>
    public class Display : Java.Lang.Object
    {
        public virtual void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = 1080;
            outMetrics.HeightPixels = 1920;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context mContext;

        internal LayoutInflater(Context context)
        {
            mContext = context;
        }

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view = Phone.Current.Inflate(resource, mContext);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        string mText = "";

        public TextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Setting the text always raises TextChanged, as Android's setText does.
        /// </summary>
        public string Text
        {
            get { return mText; }
            set
            {
                mText = value ?? "";
                if (TextChanged != null)
                    TextChanged(this, new TextChangedEventArgs(mText));
            }
        }

        public string Hint { get; set; }
        public virtual PaintFlags PaintFlags { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Clickable = true;
        }

        internal override bool Focusable
        {
            get { return true; }
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }
    }

    public class ImageView : View
    {
        internal string ImageName = "";

        public ImageView(Context context) : base(context)
        {
        }

        public virtual void SetImageResource(int resId)
        {
            ImageName = Phone.Current.Image(resId);
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context)
        {
        }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context)
        {
        }
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal readonly List<ListView> Lists = new List<ListView>();

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual void NotifyDataSetChanged()
        {
            foreach (ListView list in Lists)
                Phone.Current.RequestLayout(list);
        }
    }

    public abstract class AbsListView : ViewGroup
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        public abstract IListAdapter Adapter { get; set; }
    }

    public class ListView : AbsListView
    {
        IListAdapter mAdapter;

        public ListView(Context context) : base(context)
        {
        }

        public virtual int DividerHeight { get; set; }

        /// <summary>
        /// The rows are built at the layout pass after the current event, not here.
        /// </summary>
        public override IListAdapter Adapter
        {
            get { return mAdapter; }
            set
            {
                if (mAdapter is BaseAdapter)
                    ((BaseAdapter)mAdapter).Lists.Remove(this);
                mAdapter = value;
                if (value is BaseAdapter)
                    ((BaseAdapter)value).Lists.Add(this);
                Phone.Current.RequestLayout(this);
            }
        }

        /// <summary>
        /// Builds one row for every position, each with a null convertView, so no row view is
        /// reused; Android builds only the rows that fit on screen and recycles old ones.
        /// </summary>
        internal void Layout()
        {
            Children.Clear();
            if (mAdapter == null)
                return;
            for (int i = 0; i < mAdapter.Count; i++)
                AddView(mAdapter.GetView(i, null, this));
        }

        internal override int MeasureHeight()
        {
            return LayoutParameters.Height >= 0 ? LayoutParameters.Height : base.MeasureHeight();
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        string mText;
        ToastLength mDuration;

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast { mText = text, mDuration = duration };
        }

        public virtual void Show()
        {
            Phone.Current.ShowToast(mText, mDuration == ToastLength.Long ? 3.5 : 2);
        }
    }
}

namespace Android.Webkit
{
    using Android.Views;
    using Android.Widget;

    public class WebView : AbsoluteLayout
    {
        internal string Url = "";

        public WebView(Context context) : base(context)
        {
        }

        public virtual void SetInitialScale(int scaleInPercent)
        {
        }

        public virtual void LoadUrl(string url)
        {
            Phone.Current.Asset(url);
            Url = url;
        }
    }
}
