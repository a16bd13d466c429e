// Stand-in for an Android phone: the UI thread, the activity stack, the resources and the host API
// that stubs/Device and the tests drive (tap, type, back, date, time, wait, show).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.Host
{
    /// <summary>
    /// A wrong host command (no such view, no picker open); the app itself is not at fault.
    /// </summary>
    public class HostException : Exception
    {
        public HostException(string message) : base(message)
        {
        }
    }

    public sealed class Phone : IDisposable
    {
        const int QuietMs = 250;
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        internal static Phone Current;

        readonly Looper mLooper;
        readonly string mDir;
        readonly Dictionary<string, int> mIds = new Dictionary<string, int>();
        readonly Dictionary<int, string> mNames = new Dictionary<int, string>();
        readonly List<Activity> mStack = new List<Activity>();
        readonly List<KeyValuePair<string, DateTime>> mToasts = new List<KeyValuePair<string, DateTime>>();
        readonly HashSet<ListView> mDirty = new HashSet<ListView>();
        internal readonly string FilesDir;
        internal readonly Context AppContext = new ContextWrapper();
        View mFocused;
        Exception mCrash;

        Phone(Assembly app)
        {
            mDir = Path.GetDirectoryName(app.Location);
            var designer = app.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
            foreach (Type kind in app.GetType(designer.FullName, true).GetNestedTypes())
            {
                foreach (FieldInfo field in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    string name = kind.Name.ToLowerInvariant() + "/" + field.Name;
                    int value = (int)field.GetValue(null);
                    mIds[name] = value;
                    mNames[value] = name;
                }
            }
            FilesDir = Environment.GetEnvironmentVariable("ANDROID_FILES_DIR")
                ?? Path.Combine(Path.GetTempPath(), "android-files", app.GetName().Name);
            Directory.CreateDirectory(FilesDir);
            mLooper = new Looper(LayoutPass, Crash);
        }

        /// <summary>
        /// Starts the app: the activity whose [Activity] has MainLauncher = true.
        /// </summary>
        public static Phone Start(Assembly app)
        {
            Type launcher = app.GetTypes().First(t => IsLauncher(t));
            var phone = new Phone(app);
            Current = phone;
            phone.Run(() => phone.StartActivity(new Intent(phone.AppContext, launcher)));
            return phone;
        }

        static bool IsLauncher(Type type)
        {
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            return attribute != null && attribute.MainLauncher;
        }

        public bool IsClosed { get; private set; }

        public Activity Top
        {
            get { lock (mStack) return mStack.LastOrDefault(); }
        }

        // ---------------------------------------------------------------- host API

        /// <summary>
        /// Taps the n-th shown view with this id in the top window, or the open alert's button with
        /// this text.
        /// </summary>
        public void Tap(string id, int n = 1)
        {
            Run(() =>
            {
                var alert = TopDialog() as AlertDialog;
                if (alert != null && alert.Press(id))
                    return;
                View view = FindShown(id, n);
                if (view is EditText)
                    view.RequestFocus();
                for (View v = view; v != null; v = v.Parent)
                {
                    if (v.Clickable)
                    {
                        v.PerformClick();
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Types into the n-th shown view with this id; with no n, into the focused one if it has
        /// this id.
        /// </summary>
        public void Type(string id, string text, int n = 0)
        {
            Run(() =>
            {
                var view = (n == 0 && mFocused != null && mFocused.IdName == id && FindAll(id).Contains(mFocused)
                    ? mFocused : FindShown(id, Math.Max(n, 1))) as TextView;
                if (view == null)
                    throw new HostException(id + " takes no text");
                view.RequestFocus();
                view.Text = text;
            });
        }

        public void Back()
        {
            Run(() =>
            {
                Dialog dialog = TopDialog();
                if (dialog != null)
                {
                    if (dialog.Cancelable)
                        dialog.Dismiss();
                }
                else if (Top != null)
                    Top.OnBackPressed();
            });
        }

        public void SetDate(DateTime date)
        {
            Run(() =>
            {
                var picker = TopDialog() as DatePickerDialog;
                if (picker == null)
                    throw new HostException("no date picker is open");
                picker.Pick(date);
            });
        }

        public void SetTime(int hourOfDay, int minute)
        {
            Run(() =>
            {
                var picker = TopDialog() as TimePickerDialog;
                if (picker == null)
                    throw new HostException("no time picker is open");
                picker.Pick(hourOfDay, minute);
            });
        }

        /// <summary>
        /// Lets time pass while the UI thread runs its queue.
        /// </summary>
        public void Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Settle();
        }

        public T Find<T>(string id, int n = 1) where T : View
        {
            View view = null;
            Run(() => view = FindShown(id, n), false);
            return (T)view;
        }

        /// <summary>
        /// The top window: its title, each shown view as "id: text" (images by resource name, list
        /// rows numbered), then any open dialog and toast.
        /// </summary>
        public string Screen()
        {
            var lines = new List<string>();
            Run(() => Describe(lines), false);
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        public void Dispose()
        {
            if (!IsClosed)
                Run(FinishAll);
            mLooper.Quit();
        }

        // ---------------------------------------------------------------- UI thread

        void Run(Action action, bool settle = true)
        {
            if (mCrash != null)
                throw new InvalidOperationException("The app has crashed.", mCrash);
            HostException error = null;
            var done = new ManualResetEventSlim();
            mLooper.Post(_ =>
            {
                try
                {
                    action();
                }
                catch (HostException e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            }, null);
            done.Wait();
            if (settle)
                Settle();
            if (error != null)
                throw error;
            if (mCrash != null)
                throw new InvalidOperationException("The app has crashed.", mCrash);
        }

        /// <summary>
        /// Waits until the UI thread has nothing queued, no async handler is running and nothing has
        /// run for a short while.
        /// </summary>
        void Settle()
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(30);
            // After 30 seconds Settle returns without error even if the app is still busy, so a
            // host call can go on before its work is done.
            while (!mLooper.IsIdle(QuietMs) && DateTime.UtcNow < deadline)
                Thread.Sleep(5);
        }

        void Crash(Exception e)
        {
            mCrash = e;
            IsClosed = true;
            Console.Error.WriteLine("E/AndroidRuntime: FATAL EXCEPTION: main" + Environment.NewLine + e);
        }

        internal void RunOnUiThread(Action action)
        {
            if (mLooper.IsCurrent)
                action();
            else
                mLooper.Post(_ => action(), null);
        }

        internal void RequestLayout(ListView list)
        {
            mDirty.Add(list);
        }

        /// <summary>
        /// After each event: lists whose adapter was set or changed get their rows.
        /// </summary>
        void LayoutPass()
        {
            while (mDirty.Count > 0)
            {
                var lists = mDirty.ToList();
                mDirty.Clear();
                foreach (ListView list in lists)
                    list.Layout();
            }
        }

        internal void MoveFocus(View view)
        {
            if (mFocused == view)
                return;
            View old = mFocused;
            mFocused = view;
            if (old != null)
                old.OnFocusChanged(false);
            view.OnFocusChanged(true);
        }

        internal void ShowToast(string text, double seconds)
        {
            mToasts.Add(new KeyValuePair<string, DateTime>(text, DateTime.UtcNow.AddSeconds(seconds)));
        }

        // ---------------------------------------------------------------- activity stack

        internal void StartActivity(Intent intent)
        {
            Activity top = Top;
            if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                // With ClearTop the newest instance of the target type is kept: activities above
                // it finish, and it is restarted and resumed. Android keeps the instance this way
                // only for singleTop launches; a standard-mode target is itself finished and
                // created again. OnNewIntent is never called here.
                Activity target = mStack.LastOrDefault(a => a.GetType() == intent.Component);
                if (target != null)
                {
                    while (Top != target)
                        Finish(Top, false);
                    if (!target.IsResumed)
                    {
                        target.PerformRestart();
                        target.PerformResume();
                    }
                    return;
                }
            }
            if (top != null && top.IsResumed)
                top.PerformPause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Phone = this;
            activity.Intent = intent;
            lock (mStack)
                mStack.Add(activity);
            activity.PerformCreate();
            if (!activity.IsFinished && Top == activity)
                activity.PerformResume();
        }

        internal void Finish(Activity activity, bool resumeBelow = true)
        {
            if (activity.IsFinished)
                return;
            activity.IsFinished = true;
            bool wasTop = Top == activity;
            if (activity.IsResumed)
                activity.PerformPause();
            lock (mStack)
                mStack.Remove(activity);
            activity.Dialogs.Clear();
            Activity below = Top;
            if (resumeBelow && wasTop && below != null && !below.IsResumed)
            {
                below.PerformRestart();
                below.PerformResume();
            }
            activity.PerformDestroy();
            if (below == null)
                IsClosed = true;
        }

        internal void FinishAll()
        {
            while (Top != null)
                Finish(Top, false);
        }

        Dialog TopDialog()
        {
            Activity top = Top;
            return top == null ? null : top.Dialogs.LastOrDefault();
        }

        // ---------------------------------------------------------------- resources

        internal View Inflate(int resource, Context context)
        {
            string name;
            if (!mNames.TryGetValue(resource, out name) || !name.StartsWith("layout/"))
                throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
            XElement root = XDocument.Load(ResourceFile(name + ".xml")).Root;
            return Build(root, context);
        }

        View Build(XElement element, Context context)
        {
            View view;
            switch (element.Name.LocalName)
            {
                case "LinearLayout": view = new LinearLayout(context); break;
                case "TextView": view = new TextView(context); break;
                case "EditText": view = new EditText(context); break;
                case "Button": view = new Button(context); break;
                case "ImageView": view = new ImageView(context); break;
                case "ListView": view = new ListView(context); break;
                case "WebView": view = new WebView(context); break;
                // Only these seven tags inflate; anything else throws InflateException here.
                // Android inflates any View class, including fully qualified custom ones.
                default: throw new InflateException("Error inflating class " + element.Name.LocalName);
            }
            string id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
            {
                view.IdName = id.Substring(id.IndexOf('/') + 1);
                int value;
                if (mIds.TryGetValue("id/" + view.IdName, out value))
                    view.Id = value;
            }
            var text = view as TextView;
            if (text != null)
            {
                text.Text = (string)element.Attribute(AndroidNs + "text");
                text.Hint = (string)element.Attribute(AndroidNs + "hint");
            }
            // Only gone is honoured; invisible, which Android supports, leaves the view visible
            // here.
            if ((string)element.Attribute(AndroidNs + "visibility") == "gone")
                view.Visibility = ViewStates.Gone;
            string src = (string)element.Attribute(AndroidNs + "src");
            if (src != null)
            {
                int resId;
                mIds.TryGetValue(src.Substring(1), out resId);
                ((ImageView)view).SetImageResource(resId);
            }
            foreach (XElement child in element.Elements())
                ((ViewGroup)view).AddView(Build(child, context));
            return view;
        }

        /// <summary>
        /// The drawable or mipmap name of an image resource; its file must exist.
        /// </summary>
        internal string Image(int resId)
        {
            string name;
            if (!mNames.TryGetValue(resId, out name) || !(name.StartsWith("drawable/") || name.StartsWith("mipmap/")))
                throw new Resources.NotFoundException("Resource ID #0x" + resId.ToString("x"));
            ResourceFile(name + ".png");
            return name.Substring(name.IndexOf('/') + 1);
        }

        internal void Asset(string url)
        {
            const string prefix = "file:///android_asset/";
            if (url.StartsWith(prefix) && !File.Exists(Path.Combine(mDir, "Assets", url.Substring(prefix.Length))))
                throw new Resources.NotFoundException(url);
        }

        string ResourceFile(string name)
        {
            string path = Path.Combine(mDir, "Resources", name);
            if (!File.Exists(path))
                throw new Resources.NotFoundException(name);
            return path;
        }

        // ---------------------------------------------------------------- the screen

        View FindShown(string id, int n)
        {
            List<View> found = FindAll(id);
            if (found.Count < n)
                throw new HostException("no shown view " + id + (n > 1 ? " #" + n : ""));
            return found[n - 1];
        }

        List<View> FindAll(string id)
        {
            Activity top = Top;
            if (top == null)
                throw new HostException("the app is closed");
            Dialog dialog = TopDialog();
            var found = new List<View>();
            Collect(dialog != null ? dialog.Content : top.Content, id, found);
            return found;
        }

        static void Collect(View view, string id, List<View> found)
        {
            if (view == null || view.Visibility == ViewStates.Gone)
                return;
            if (view.IdName == id)
                found.Add(view);
            var group = view as ViewGroup;
            if (group != null)
                foreach (View child in group.Children)
                    Collect(child, id, found);
        }

        void Describe(List<string> lines)
        {
            Activity top = Top;
            if (top == null)
            {
                lines.Add(mCrash != null ? "(app crashed: " + mCrash.Message + ")" : "(app closed)");
                return;
            }
            var attribute = top.GetType().GetCustomAttribute<ActivityAttribute>();
            lines.Add("== " + (attribute != null ? attribute.Label : top.GetType().Name) + " ==");
            if (top.Content != null)
                Describe(top.Content, lines);
            foreach (Dialog dialog in top.Dialogs)
                dialog.Describe(lines);
            mToasts.RemoveAll(t => t.Value < DateTime.UtcNow);
            foreach (var toast in mToasts)
                lines.Add("-- toast: " + toast.Key + " --");
        }

        internal static void Describe(View view, List<string> lines)
        {
            if (view.Visibility == ViewStates.Gone)
                return;
            if (view.IdName != null)
            {
                string text = null;
                if (view is TextView)
                    text = ((TextView)view).Text;
                else if (view is ImageView)
                    text = "[" + ((ImageView)view).ImageName + "]";
                else if (view is WebView)
                    text = "[" + ((WebView)view).Url + "]";
                else if (view is ListView)
                    text = "";
                if (view.Background.HasValue && view.Background.Value.A != 0)
                    text = (text == null ? "" : text + " ") + "{" + view.Background.Value + "}";
                if (text != null)
                    lines.Add((view.IdName + ": " + text).TrimEnd());
            }
            var list = view as ListView;
            if (list != null)
            {
                for (int i = 0; i < list.Children.Count; i++)
                {
                    var row = new List<string>();
                    Describe(list.Children[i], row);
                    string number = "  " + (i + 1) + ". ";
                    for (int j = 0; j < row.Count; j++)
                        lines.Add((j == 0 ? number : new string(' ', number.Length)) + row[j]);
                }
            }
            else if (view is ViewGroup && !(view is WebView))
            {
                foreach (View child in ((ViewGroup)view).Children)
                    Describe(child, lines);
            }
        }

        /// <summary>
        /// The UI thread: runs posted work one item at a time; await in a handler comes back here.
        /// </summary>
        sealed class Looper : SynchronizationContext
        {
            readonly BlockingCollection<Action> mQueue = new BlockingCollection<Action>();
            readonly Thread mThread;
            readonly Action mAfterEach;
            readonly Action<Exception> mCrash;
            int mPending, mOperations;
            long mLastRun = DateTime.UtcNow.Ticks;

            public Looper(Action afterEach, Action<Exception> crash)
            {
                mAfterEach = afterEach;
                mCrash = crash;
                mThread = new Thread(Loop) { IsBackground = true, Name = "main" };
                mThread.Start();
            }

            public bool IsCurrent
            {
                get { return Thread.CurrentThread == mThread; }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                Interlocked.Increment(ref mPending);
                try
                {
                    mQueue.Add(() => d(state));
                }
                catch (InvalidOperationException)
                {
                    // The phone is off: the work is dropped.
                    Interlocked.Decrement(ref mPending);
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref mOperations);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref mOperations);
            }

            public bool IsIdle(int quietMs)
            {
                return Volatile.Read(ref mPending) == 0 && Volatile.Read(ref mOperations) <= 0
                    && DateTime.UtcNow.Ticks - Interlocked.Read(ref mLastRun) >= TimeSpan.FromMilliseconds(quietMs).Ticks;
            }

            public void Quit()
            {
                mQueue.CompleteAdding();
            }

            void Loop()
            {
                SetSynchronizationContext(this);
                foreach (Action work in mQueue.GetConsumingEnumerable())
                {
                    try
                    {
                        work();
                        mAfterEach();
                    }
                    catch (Exception e)
                    {
                        // An exception from any posted work goes to the crash callback and the
                        // loop goes on. Android would end the process; here the phone marks itself
                        // closed, and later host calls throw InvalidOperationException.
                        mCrash(e);
                    }
                    Interlocked.Exchange(ref mLastRun, DateTime.UtcNow.Ticks);
                    Interlocked.Decrement(ref mPending);
                }
            }
        }
    }
}
