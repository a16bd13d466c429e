using System;
using System.Data;
using System.Globalization;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;

using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Base;

namespace PELDERIX.Mobile
{
    /// <summary>
    /// Helpers every screen shares: the log, messages, field checks, list sizing, conversions, the
    /// web server's files and the reference lookups.
    /// </summary>
    public static class Engine
    {
        public static void SetProgress(string msg)
        {
            Log.Debug("PELDERIX", msg);
        }

        public static void Vibrate(Context context)
        {
            Vibrator vibrator = (Vibrator)context.GetSystemService(Context.VibratorService);
            vibrator.Vibrate(50);
        }

        public static void MessageBox(string title, string msg, Context context)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(context);
            alert.SetTitle(title);
            alert.SetMessage(msg);
            alert.SetPositiveButton("OK", (senderAlert, args) =>
            {
            });
            alert.Create().Show();
        }

        public static void BackHome(Activity activity)
        {
            Intent intent = new Intent(activity, typeof(Dashboard));
            intent.SetFlags(ActivityFlags.ClearTop);
            activity.StartActivity(intent);
        }

        /// <summary>
        /// An empty field is named to the user by its Tag and gets the focus.
        /// </summary>
        public static bool IsEmpty(EditText txt)
        {
            if (txt.Text.Trim() != "")
                return false;

            Toast.MakeText(txt.Context, "Please fill " + (string)txt.Tag + " !", ToastLength.Long).Show();
            txt.RequestFocus();
            return true;
        }

        /// <summary>
        /// While a field has the focus its hint is empty; an empty field that loses it shows its Tag.
        /// </summary>
        public static void OnFocus(object sender, View.FocusChangeEventArgs e)
        {
            EditText txt = (EditText)sender;
            if (e.HasFocus)
                txt.Hint = "";
            else if (txt.Text.Trim() == "")
                txt.Hint = (string)txt.Tag;
        }

        public static void SetListViewHeightBasedOnChildren(ListView listView)
        {
            IListAdapter listAdapter = listView.Adapter;
            if (listAdapter == null)
                return;

            int totalHeight = 0;
            for (int i = 0; i < listAdapter.Count; i++)
            {
                View listItem = listAdapter.GetView(i, null, listView);
                listItem.Measure(0, 0);
                totalHeight += listItem.MeasuredHeight;
            }

            ViewGroup.LayoutParams layoutParams = listView.LayoutParameters;
            layoutParams.Height = totalHeight + (listView.DividerHeight * Math.Max(0, listAdapter.Count - 1));
            listView.LayoutParameters = layoutParams;
            listView.RequestLayout();
        }

        public static void TimeDestroy(TimeLimit timeLimit)
        {
            if (timeLimit != null)
                timeLimit.Destroy();
        }

        /// <summary>
        /// A number of n digits, the first one not zero.
        /// </summary>
        public static string GetRandom(int n)
        {
            string result = Random.Shared.Next(1, 10).ToString();
            return result + GetRandomDigits(n - 1);
        }

        /// <summary>
        /// n random digits.
        /// </summary>
        public static string GetRandomDigits(int n)
        {
            string result = "";
            for (int i = 0; i < n; i++)
                result += Random.Shared.Next(0, 10).ToString();
            return result;
        }

        /// <summary>
        /// Reads a DateTime back from DateTime.ToString() text or a DataRow value.
        /// </summary>
        public static DateTime ToDateTime(object value)
        {
            if (value is DateTime)
                return (DateTime)value;
            return DateTime.Parse(value.ToString().Trim(), CultureInfo.CurrentCulture);
        }

        public static double ToDouble(object value)
        {
            if (IsBlank(value))
                return 0;
            if (value is string)
                return double.Parse((string)value, CultureInfo.CurrentCulture);
            return Convert.ToDouble(value);
        }

        public static int ToInt(object value)
        {
            if (IsBlank(value))
                return 0;
            if (value is string)
                return int.Parse((string)value, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture);
            return Convert.ToInt32(value);
        }

        public static bool ToBoolean(object value)
        {
            if (value is bool)
                return (bool)value;
            if (IsBlank(value))
                return false;
            string text = value.ToString().Trim();
            bool result;
            return bool.TryParse(text, out result) ? result : text == "1";
        }

        static bool IsBlank(object value)
        {
            return value == null || value is DBNull || value.ToString().Trim() == "";
        }

        /// <summary>
        /// The date as the screens show it, e.g. "Mon, 14 Dec 2026".
        /// </summary>
        public static string GetDateFormat(DateTime date)
        {
            return date.ToString("ddd, dd MMM yyyy");
        }

        /// <summary>
        /// Uploads the tables, as one DataSet's JSON (what mAccount.Read reads back), as the file
        /// folder/filename on the web server; true when the server takes it.
        /// </summary>
        public static async Task<bool> UploadWebServer(string folder, string filename, DataTable[] tables)
        {
            try
            {
                var ds = new DataSet();
                foreach (DataTable table in tables)
                {
                    ds.Tables.Add(table.Copy());
                }
                string text = await SQL.Send(folder + "/" + Uri.EscapeDataString(filename), JsonConvert.SerializeObject(ds));
                return JsonConvert.DeserializeObject<bool>(text);
            }
            catch (Exception ex)
            {
                SetProgress("#ERROR (UploadWebServer) : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The text of the file folder/filename on the web server; "" when it can't be had.
        /// </summary>
        public static async Task<string> DownloadWebServer(string folder, string filename)
        {
            try
            {
                return await SQL.Send(folder + "/" + Uri.EscapeDataString(filename), null);
            }
            catch (Exception ex)
            {
                SetProgress("#ERROR (DownloadWebServer) : " + ex.Message);
                return "";
            }
        }

        public static DataArea GetArea(string id_area)
        {
            return mSettings.mDataArea.Find(area => area.Id_Area == id_area);
        }

        public static DataGender GetGender(string id_gender)
        {
            return mSettings.mDataGender.Find(gender => gender.Id_Gender == id_gender);
        }
    }
}
