// Stand-in for Android (Mono.Android): Android.Content, OS, Util, Graphics, Runtime, Text and the other small namespaces the app calls or imports.
using System;
using System.Collections.Generic;
using System.Globalization;

using Android.Host;

namespace Android.Runtime
{
    /// <summary>
    /// Names the generated Resource class that maps resource names to ids.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; private set; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string VibratorService = "vibrator";

        /// <summary>
        /// The app's own files folder (the device host picks it).
        /// </summary>
        public virtual Java.IO.File FilesDir
        {
            // The folder comes from the host Phone (ANDROID_FILES_DIR or a temp folder), not from
            // an app-private data directory as on a device.
            get { return new Java.IO.File(Phone.Current.FilesDir); }
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // Only the vibrator name gives a service here; every other name gives null, whereas
            // Android also returns its other system services.
            return name == VibratorService ? new Android.OS.Vibrator() : null;
        }

        public virtual void StartActivity(Intent intent)
        {
            Phone.Current.StartActivity(intent);
        }
    }

    public class ContextWrapper : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 67108864
    }

    public class Intent : Java.Lang.Object
    {
        internal readonly Type Component;
        readonly Dictionary<string, string> mExtras = new Dictionary<string, string>();

        /// <summary>
        /// packageContext is ignored; the intent keeps only the activity type.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public ActivityFlags Flags { get; set; }

        public virtual Intent PutExtra(string name, string value)
        {
            mExtras[name] = value;
            return this;
        }

        public virtual Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public virtual string GetStringExtra(string name)
        {
            string value;
            return mExtras.TryGetValue(name, out value) ? value : null;
        }
    }

    public interface IDialogInterface
    {
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; private set; }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Thrown when a resource or asset the app names has no file.
        /// </summary>
        public class NotFoundException : Exception
        {
            public NotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        long GetLong(int columnIndex);
        string GetString(int columnIndex);
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string mUri;

        internal Uri(string uri)
        {
            mUri = uri;
        }

        public override string ToString()
        {
            return mUri;
        }
    }
}

namespace Android.Provider
{
    public class ContactsContract : Java.Lang.Object
    {
        public class Contacts : Java.Lang.Object
        {
            public static Android.Net.Uri ContentUri
            {
                get { return new Android.Net.Uri("content://com.android.contacts/contacts"); }
            }

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
                public const string PhotoId = "photo_id";
            }
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23
    }

    public class Build : Java.Lang.Object
    {
        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt
            {
                // Always API 23, whereas a device reports its own level.
                get { return BuildVersionCodes.M; }
            }
        }
    }

    public class Vibrator : Java.Lang.Object
    {
        internal Vibrator()
        {
        }

        public virtual void Vibrate(long milliseconds)
        {
            // Only logs the request; nothing vibrates.
            Android.Util.Log.Debug("Vibrator", "vibrate " + milliseconds + " ms");
        }
    }
}

namespace Android.Util
{
    /// <summary>
    /// The device log: one line per entry on stderr.
    /// </summary>
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            // Returns 0 rather than the byte count that Android's Log.d returns.
            Console.Error.WriteLine("D/" + tag + ": " + msg);
            return 0;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint mArgb;

        Color(uint argb)
        {
            mArgb = argb;
        }

        public Color(int r, int g, int b) : this(0xFF000000u | (uint)((r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF)))
        {
        }

        public static Color Transparent
        {
            get { return new Color(0u); }
        }

        public byte A
        {
            get { return (byte)(mArgb >> 24); }
        }

        public static Color ParseColor(string colorString)
        {
            // Unlike Android's parseColor, the # is optional and colour names such as red are not
            // accepted; a non-hex string throws FormatException from uint.Parse, not
            // ArgumentException.
            string hex = colorString.TrimStart('#');
            uint argb = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6)
                argb |= 0xFF000000u;
            else if (hex.Length != 8)
                throw new ArgumentException("Unknown color");
            return new Color(argb);
        }

        public override string ToString()
        {
            return "#" + (mArgb & 0xFFFFFF).ToString("X6");
        }
    }

    [Flags]
    public enum PaintFlags
    {
        StrikeThruText = 16
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Android.Graphics.Color color)
        {
            Color = color;
        }

        public Android.Graphics.Color Color { get; private set; }
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}

// Namespaces the app only imports: one real type each.
namespace Android.Text.Method
{
    public class PasswordTransformationMethod : Java.Lang.Object
    {
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
    }
}

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.View
{
    public class ViewPager : Android.Views.ViewGroup
    {
        public ViewPager(Android.Content.Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
    }
}

namespace Android.Support.V7.Widget
{
    public class CardView : Android.Widget.FrameLayout
    {
        public CardView(Android.Content.Context context) : base(context)
        {
        }
    }
}
