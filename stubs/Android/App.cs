// Stand-in for Android (Mono.Android and the Xamarin support library): Android.App and Android.Support.V4.App, the members the app calls.
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Database;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context
        {
            get { return Phone.Current.AppContext; }
        }
    }

    public class Activity : ContextThemeWrapper
    {
        internal Phone Phone;
        internal View Content;
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        internal bool IsResumed, IsFinished;
        readonly Window mWindow = new Window();

        public virtual Window Window
        {
            get { return mWindow; }
        }

        public virtual Intent Intent { get; set; }

        public bool IsFinishing
        {
            get { return IsFinished; }
        }

        public virtual IWindowManager WindowManager
        {
            get { return new WindowManagerImpl(); }
        }

        public virtual LayoutInflater LayoutInflater
        {
            get { return new LayoutInflater(this); }
        }

        public virtual FragmentManager FragmentManager
        {
            get { return new FragmentManager(this); }
        }

        /// <summary>
        /// Android's Activity.OnCreate does setup of its own and throws SuperNotCalledException
        /// when an override skips base.OnCreate. This stub's empty body does neither.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// This stub always passes a null bundle, so no saved state ever reaches OnCreate, unlike
        /// Android after an activity is recreated.
        /// </summary>
        internal void PerformCreate() { OnCreate(null); }
        internal void PerformResume() { IsResumed = true; OnResume(); }
        internal void PerformPause() { IsResumed = false; OnPause(); }
        internal void PerformRestart() { OnRestart(); }
        internal void PerformDestroy() { OnDestroy(); }

        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return mWindow.RequestFeature(featureId);
        }

        public virtual void SetContentView(int layoutResID)
        {
            Content = LayoutInflater.Inflate(layoutResID, null, false);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Content == null ? null : Content.FindViewById<T>(id);
        }

        public override void StartActivity(Intent intent)
        {
            Phone.StartActivity(intent);
        }

        /// <summary>
        /// Runs the action now when called on the UI thread, else posts it there.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            Phone.RunOnUiThread(action);
        }

        public virtual void Finish()
        {
            Phone.Finish(this);
        }

        public virtual void FinishAffinity()
        {
            Phone.FinishAll();
        }

        /// <summary>
        /// The phone has no contacts.
        /// </summary>
        public ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // This stub ignores every argument and returns a cursor with no rows, where Android
            // queries the content provider at the uri.
            return new EmptyCursor();
        }

        class WindowManagerImpl : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay
            {
                get { return new Display(); }
            }
        }

        class EmptyCursor : ICursor
        {
            public bool MoveToFirst() { return false; }
            public bool MoveToNext() { return false; }
            public int GetColumnIndex(string columnName) { return -1; }
            public long GetLong(int columnIndex) { throw new IndexOutOfRangeException(); }
            public string GetString(int columnIndex) { throw new IndexOutOfRangeException(); }
        }
    }

    /// <summary>
    /// A window over its activity. Show puts it on top of the activity's windows.
    /// </summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly Activity Owner;
        internal View Content;
        internal Action Dismissed;
        internal bool IsShowing, Cancelable = true;
        readonly Window mWindow = new Window();

        public Dialog(Context context)
        {
            Owner = context as Activity;
            // This stub throws here for any context that is not an Activity. Android builds such a
            // dialog and fails only at Show, with WindowManager.BadTokenException.
            if (Owner == null)
                throw new InvalidOperationException("Unable to add window -- token null is not valid; is your activity running?");
        }

        public virtual Window Window
        {
            get { return mWindow; }
        }

        public virtual void Show()
        {
            if (IsShowing || Owner.IsFinished)
                return;
            IsShowing = true;
            Owner.Dialogs.Add(this);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            Owner.Dialogs.Remove(this);
            if (Dismissed != null)
                Dismissed();
        }

        internal virtual void Describe(List<string> lines)
        {
            lines.Add("-- dialog --");
            if (Content != null)
                Phone.Describe(Content, lines);
        }
    }

    public class AlertDialog : Dialog
    {
        internal string Title, Message;
        internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        protected internal AlertDialog(Context context) : base(context)
        {
        }

        /// <summary>
        /// Runs the button's handler, then closes the dialog.
        /// </summary>
        internal bool Press(string text)
        {
            for (int i = 0; i < Buttons.Count; i++)
            {
                if (Buttons[i].Key != text)
                    continue;
                if (Buttons[i].Value != null)
                    Buttons[i].Value(this, new DialogClickEventArgs(-1 - i));
                Dismiss();
                return true;
            }
            return false;
        }

        internal override void Describe(List<string> lines)
        {
            lines.Add("-- " + Title + " --");
            if (!string.IsNullOrEmpty(Message))
                lines.Add(Message);
            string buttons = "";
            foreach (var button in Buttons)
                buttons += "[" + button.Key + "] ";
            lines.Add(buttons.TrimEnd());
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog mDialog;

            public Builder(Context context)
            {
                mDialog = new AlertDialog(context);
            }

            public virtual Builder SetTitle(string title)
            {
                mDialog.Title = title;
                return this;
            }

            public virtual Builder SetMessage(string message)
            {
                mDialog.Message = message;
                return this;
            }

            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                // Each call in this stub inserts another button at the front, where Android
                // replaces the earlier positive button. Press passes -1 minus the button's place
                // as which, so Android's -1 for positive and -2 for negative hold only with one
                // button of each.
                mDialog.Buttons.Insert(0, new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                mDialog.Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public virtual AlertDialog Create()
            {
                // This stub returns the same dialog on every call, where Android's Create builds a
                // new one each time.
                return mDialog;
            }
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly IOnDateSetListener mListener;
        readonly DateTime mDate;

        /// <summary>
        /// The month runs from 0 to 11, as on Android.
        /// </summary>
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            mListener = listener;
            mDate = new DateTime(year, month + 1, dayOfMonth);
        }

        internal void Pick(DateTime date)
        {
            // This stub passes null for the view, where Android passes its DatePicker.
            mListener.OnDateSet(null, date.Year, date.Month - 1, date.Day);
            Dismiss();
        }

        internal override void Describe(List<string> lines)
        {
            lines.Add("-- date picker: " + mDate.ToString("yyyy-MM-dd") + " --");
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly IOnTimeSetListener mListener;
        readonly TimeSpan mTime;

        /// <summary>
        /// This stub ignores is24HourView, and its Pick passes null for the view, where Android
        /// passes its TimePicker.
        /// </summary>
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            mListener = listener;
            mTime = new TimeSpan(hourOfDay, minute, 0);
        }

        internal void Pick(int hourOfDay, int minute)
        {
            mListener.OnTimeSet(null, hourOfDay, minute);
            Dismiss();
        }

        internal override void Describe(List<string> lines)
        {
            lines.Add("-- time picker: " + mTime.ToString(@"hh\:mm") + " --");
        }

        public interface IOnTimeSetListener
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }
    }

    public class Fragment : FragmentCore
    {
        public Activity Activity
        {
            get { return Attached; }
        }
    }

    public class DialogFragment : Fragment
    {
        public virtual void Show(FragmentManager manager, string tag)
        {
            // This stub ignores the tag and runs the whole fragment lifecycle and shows the dialog
            // before returning. Android instead commits a fragment transaction that does this
            // later.
            ShowOn(manager.Activity);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Activity Activity;

        internal FragmentManager(Activity activity)
        {
            Activity = activity;
        }
    }
}

namespace Android.Support.V4.App
{
    using Android.App;

    public class FragmentActivity : Activity
    {
        public virtual FragmentManager SupportFragmentManager
        {
            get { return new FragmentManager(this); }
        }
    }

    public class Fragment : FragmentCore
    {
        public FragmentActivity Activity
        {
            get { return Attached as FragmentActivity; }
        }
    }

    public class DialogFragment : Fragment
    {
        public virtual void Show(FragmentManager manager, string tag)
        {
            ShowOn(manager.Activity);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Activity Activity;

        internal FragmentManager(Activity activity)
        {
            Activity = activity;
        }
    }
}

namespace Android.Host
{
    using Android.App;

    /// <summary>
    /// What Android.App's and the support library's fragments share here: the lifecycle a
    /// DialogFragment runs when it is shown, and its dialog.
    /// </summary>
    public abstract class FragmentCore : Java.Lang.Object
    {
        internal Activity Attached;
        Dialog mDialog;

        /// <summary>
        /// Kept for the app; this stand-in never recreates an activity, so it changes nothing.
        /// </summary>
        public bool RetainInstance { get; set; }

        /// <summary>
        /// False: back closes the dialog no more.
        /// </summary>
        public bool Cancelable { get; set; } = true;

        public virtual Dialog Dialog
        {
            get { return mDialog; }
        }

        public virtual void OnAttach(Activity activity)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Attached);
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void Dismiss()
        {
            if (mDialog != null)
                mDialog.Dismiss();
        }

        public virtual void OnDismiss(Android.Content.IDialogInterface dialog)
        {
        }

        internal void ShowOn(Activity activity)
        {
            Attached = activity;
            OnAttach(activity);
            OnCreate(null);
            mDialog = OnCreateDialog(null);
            View view = OnCreateView(activity.LayoutInflater, null, null);
            if (view != null)
            {
                mDialog.Content = view;
                OnViewCreated(view, null);
            }
            OnStart();
            Dialog dialog = mDialog;
            dialog.Dismissed = () => OnDismiss(dialog);
            dialog.Cancelable = Cancelable;
            dialog.Show();
        }
    }
}
