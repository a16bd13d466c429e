// Stand-in for Android's Java bridge types (Mono.Android's Java.Lang, Java.IO, Java.Net, Java.Util): only what the app calls.
using System;

namespace Java.Lang
{
    /// <summary>
    /// The root of every Android object. It also boxes the int and string values that the app
    /// keeps in a view's Tag.
    /// </summary>
    public class Object
    {
        object value;

        public static implicit operator Object(int value)
        {
            return new Object { value = value };
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new Object { value = value };
        }

        public static explicit operator int(Object value)
        {
            return Convert.ToInt32(value.value);
        }

        public static explicit operator string(Object value)
        {
            return value == null ? null : value.ToString();
        }

        public override string ToString()
        {
            return value != null ? value.ToString() : GetType().FullName;
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; private set; }
    }
}

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
    }
}
