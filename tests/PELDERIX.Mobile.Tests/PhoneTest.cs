using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Android.Host;
using Newtonsoft.Json;
using PELDERIX.Mobile;
using PELDERIX.Mobile.Base;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELDERIX.Mobile.Tests
{
    /// <summary>
    /// Each test gets the web server stand-in on a free loopback port, its own files folder and a
    /// phone started on the app's launcher.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected readonly StringWriter ServerLog = new StringWriter();
        protected readonly WebServer.Server Server;
        protected readonly string FilesDir = Path.Combine(Path.GetTempPath(), "pelderix-tests", Guid.NewGuid().ToString("N"));
        protected Phone Phone;

        protected PhoneTest()
        {
            Console.SetError(TextWriter.Null);
            Server = WebServer.Server.Start("http://127.0.0.1:0", TextWriter.Synchronized(ServerLog));
            mSettings.mWebServer = Server.Url + "/";
            Environment.SetEnvironmentVariable("ANDROID_FILES_DIR", FilesDir);
            Phone = Phone.Start(typeof(Resource).Assembly);
        }

        public void Dispose()
        {
            Phone.Dispose();
            Server.Dispose();
        }

        protected string Screen
        {
            get { return Phone.Screen(); }
        }

        protected string Title
        {
            get { return Screen.Split('\n')[0].Trim(); }
        }

        /// <summary>
        /// Restarts the app on the same files folder, as after closing it.
        /// </summary>
        protected void Restart()
        {
            Phone.Dispose();
            Phone = Phone.Start(typeof(Resource).Assembly);
        }

        /// <summary>
        /// Signs up through the app's screens and lands on Dashboard.
        /// </summary>
        protected void SignUp(string tlp = "0812555", string nama = "Budi", string pass = "rahasia")
        {
            Phone.Tap("txtSignUp");
            Phone.Type("txtPhone", tlp);
            Phone.Tap("btnSignUp");
            Phone.Type("txtKode", SmsCode(tlp));
            Phone.Tap("btnSignUp");
            Phone.Type("txtUsername", nama);
            Phone.Type("txtPassword", pass);
            Phone.Type("txtPassword2", pass);
            Phone.Tap("btnSignUp");
        }

        protected void SignIn(string tlp, string pass)
        {
            Phone.Type("txtPhone", tlp);
            Phone.Type("txtPassword", pass);
            Phone.Tap("btnSignIn");
        }

        /// <summary>
        /// Asks the adapter of the shown list with this id for row `to`, handing it the row it
        /// builds for `from`, as a scrolled ListView hands back a row it recycles; returns the row.
        /// </summary>
        protected Android.Views.View Recycle(string listId, int from, int to)
        {
            var list = Phone.Find<Android.Widget.ListView>(listId);
            Android.Views.View row = null;
            Phone.Top.RunOnUiThread(() => row = list.Adapter.GetView(to, list.Adapter.GetView(from, null, list), list));
            Phone.Wait(0);
            return row;
        }

        /// <summary>
        /// Taps the view with this id in a row that Recycle returned.
        /// </summary>
        protected void Tap(Android.Views.View row, int id)
        {
            Phone.Top.RunOnUiThread(() => row.FindViewById<Android.Views.View>(id).PerformClick());
            Phone.Wait(0);
        }

        /// <summary>
        /// The booking file the web server holds for this booking id.
        /// </summary>
        protected static async Task<DataSet> Download(string id)
        {
            return JsonConvert.DeserializeObject<DataSet>(await Engine.DownloadWebServer("booking/read", id + ".txt"));
        }

        /// <summary>
        /// Uploads the file as the booking with this id, as the app uploads a booking.
        /// </summary>
        protected static async Task UploadCopy(DataSet file, string id)
        {
            Assert.True(await Engine.UploadWebServer("booking", id + ".txt", file.Tables.Cast<DataTable>().ToArray()));
        }

        protected string SmsCode(string tlp)
        {
            return Regex.Matches(ServerLog.ToString(), "SMS to " + tlp + ": kode verifikasi (\\d+)").Last().Groups[1].Value;
        }

        /// <summary>
        /// From Dashboard: Find Taxi from the airport to Terminal Selatan for the given adults, the
        /// return on the given date when there is one, then Find.
        /// </summary>
        protected void Find(int adults = 1, DateTime? returnDate = null)
        {
            Phone.Tap("btnFindTaxi");
            Phone.Tap("txtFrom");
            Phone.Tap("item_area", 1);
            if (returnDate.HasValue)
            {
                Phone.Tap("pnRoundTrip");
                Phone.Tap("txtDatePrev2");
                Phone.SetDate(returnDate.Value);
            }
            Phone.Tap("txtAdult");
            for (int i = 1; i < adults; i++)
                Phone.Tap("imgUp");
            Phone.Tap("btnSave");
            Phone.Tap("btnFind");
        }

        /// <summary>
        /// On the confirmation screen: fills passenger n (name, phone and the empty addresses of
        /// each leg).
        /// </summary>
        protected void FillPassenger(int n, string nama, string tlp, int legs = 1)
        {
            Phone.Tap("imgEdit", n);
            Phone.Type("txtNama", nama);
            Phone.Type("txtTlp", tlp);
            for (int leg = 1; leg <= legs; leg++)
            {
                foreach (string id in new[] { "txtJemput", "txtTujuan" })
                {
                    if (Phone.Find<Android.Widget.TextView>(id, leg).Text == "")
                        Phone.Type(id, "Jl. " + nama + " " + leg, leg);
                }
            }
            Phone.Tap("btnSave");
        }

        /// <summary>
        /// Signs up, finds a one-way trip for the given adults, takes the first departure, fills the
        /// passengers and books; returns the booking id the server got.
        /// </summary>
        protected string Book(int adults = 1, DateTime? returnDate = null)
        {
            SignUp();
            Find(adults, returnDate);
            Phone.Tap("tvNama", 1);
            if (returnDate.HasValue)
                Phone.Tap("tvNama", 1);
            for (int i = 1; i <= adults; i++)
                FillPassenger(i, "Penumpang" + i, "0813" + i, returnDate.HasValue ? 2 : 1);
            Phone.Tap("txtNext");
            Phone.Tap("btnBooking");
            Phone.Wait(2);
            return Regex.Matches(ServerLog.ToString(), "Booking (\\d+) by").Last().Groups[1].Value;
        }
    }
}
