// Stand-in for the company's web server and its database: the routes that the app's SQL and
// Engine.UploadWebServer/DownloadWebServer call, over customers, the seeded schedules, seats,
// booking files, statuses and payments, all held in memory. Tests start it in-process with Start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebServer
{
    public class Server : IDisposable
    {
        public class Customer
        {
            public string ID_Customer;
            public string Nama;
            public string Pass;
            public string Tlp;
            public bool IsAllowCash = true;
            public bool IsAllowCredit = true;
        }

        public class Payment
        {
            public string ID_Booking;
            public string ID_Payment_Type;
            public string ID_Bank;
            public string Bank;
            public string NoRek;
            public string Pengirim;
            public DateTime Tgl;
            public double Total;
        }

        class Booking
        {
            public string ID_Booking;
            public string ID_Customer;
            public int TotPassenger;
            public string[] Items;
            public DateTime TglLimit;
            public string ID_Status;
            public string KodeBooking = "";
            public DateTime TglApproveLimit;
            public string File;
            public List<Payment> Payments = new List<Payment>();
        }

        /// <summary>
        /// Leaves Ctrl+C and the process's lifetime to whoever hosts the server.
        /// </summary>
        class Lifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken token) { return Task.CompletedTask; }
            public Task StopAsync(CancellationToken token) { return Task.CompletedTask; }
        }

        readonly object mLock = new object();
        readonly TextWriter mConsole;
        readonly Seed mSeed;
        readonly Dictionary<string, Seed.Departure> mDepartures;
        readonly Dictionary<string, Customer> mCustomers = new Dictionary<string, Customer>();
        readonly SortedDictionary<string, Booking> mBookings = new SortedDictionary<string, Booking>();
        WebApplication mApp;

        public string Url { get; private set; }

        Server(TextWriter console, Seed seed)
        {
            mConsole = console;
            mSeed = seed;
            mDepartures = seed.Routes.SelectMany(r => r.Departures).ToDictionary(d => d.ID);
            foreach (Customer customer in seed.Customers)
                mCustomers.Add(customer.ID_Customer, customer);
        }

        /// <summary>
        /// Seeds from seed.json beside the program, listens on url (loopback only; port 0 takes a
        /// free one, see Url) and returns once listening.
        /// </summary>
        public static Server Start(string url, TextWriter console)
        {
            foreach (string one in url.Split(';'))
            {
                if (!new Uri(one).IsLoopback)
                    throw new ArgumentException("The web server stand-in listens on loopback only: " + one);
            }
            var server = new Server(console, Seed.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions() { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<IHostLifetime, Lifetime>();
            builder.WebHost.UseUrls(url);
            server.mApp = builder.Build();
            server.Map(server.mApp);
            server.mApp.StartAsync().GetAwaiter().GetResult();
            server.Url = server.mApp.Urls.First();
            return server;
        }

        public void Stop()
        {
            if (mApp == null)
                return;
            mApp.StopAsync().GetAwaiter().GetResult();
            mApp.DisposeAsync().AsTask().GetAwaiter().GetResult();
            mApp = null;
        }

        public void Dispose()
        {
            Stop();
        }

        void Map(WebApplication app)
        {
            app.MapPost("/customer/signin", async (HttpRequest req) =>
            {
                var c = await Body<Customer>(req);
                lock (mLock)
                    return Json(mCustomers.Values.Where(x => x.Tlp == c.Tlp && x.Pass == c.Pass)
                        .Select(x => new { x.ID_Customer, x.Nama, x.IsAllowCash, x.IsAllowCredit }).ToList());
            });
            app.MapPost("/customer/verification", async (HttpRequest req) =>
            {
                var o = await Body<JObject>(req);
                string tlp = (string)o["Tlp"];
                lock (mLock)
                {
                    if (mCustomers.Values.Any(x => x.Tlp == tlp))
                        return Json("Exist");
                    Say("SMS to " + tlp + ": kode verifikasi " + (string)o["Kode"]);
                    return Json("OK");
                }
            });
            app.MapPost("/customer/signup", async (HttpRequest req) =>
            {
                var c = await Body<Customer>(req);
                lock (mLock)
                    return Json(!string.IsNullOrEmpty(c.ID_Customer) && mCustomers.TryAdd(c.ID_Customer, c));
            });
            app.MapGet("/ticket/find", (string id_from, string id_to, string tgl, int tot, string id_vehicle_type) =>
                Json(FindTicket(id_from, id_to, DateTime.ParseExact(tgl, "yyyy-MM-dd", CultureInfo.InvariantCulture), tot, id_vehicle_type)));
            app.MapPost("/booking/{filename}", async (string filename, HttpRequest req) =>
            {
                using (var reader = new StreamReader(req.Body))
                    return Json(AddBooking(filename, await reader.ReadToEndAsync()));
            });
            app.MapGet("/booking/read/{filename}", (string filename) =>
            {
                lock (mLock)
                {
                    Booking b;
                    return filename.EndsWith(".txt") && mBookings.TryGetValue(filename[..^4], out b)
                        ? Results.Text(b.File, "application/json") : Results.NotFound();
                }
            });
            app.MapGet("/booking/status/{id_booking}", (string id_booking) => Json(Rows(b => b.ID_Booking == id_booking)));
            app.MapGet("/booking/history", (string id_customer, string id_booking) =>
                Json(Rows(b => b.ID_Customer == id_customer && (string.IsNullOrEmpty(id_booking) || b.ID_Booking == id_booking))));
            app.MapGet("/booking/kode/{id_booking}", (string id_booking) =>
            {
                lock (mLock)
                    return Json(mBookings.Values.Where(b => b.ID_Booking == id_booking).Select(b => new { b.KodeBooking }).ToList());
            });
            app.MapPost("/payment/confirm", async (HttpRequest req) => Json(ConfirmPay(await Body<Payment>(req))));
        }

        /// <summary>
        /// The operator's command: turns a paid booking ("2") into an issued one ("3") with a new
        /// KodeBooking, and says what it did.
        /// </summary>
        public string Issue(string id_booking)
        {
            lock (mLock)
            {
                Booking b;
                if (!mBookings.TryGetValue(id_booking, out b))
                    return "No booking " + id_booking;
                if (b.ID_Status != "2")
                    return "Booking " + id_booking + " has status " + b.ID_Status + "; only a paid booking (2) can be issued";
                b.ID_Status = "3";
                b.KodeBooking = RandomNumberGenerator.GetString("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 6);
                return "Booking " + id_booking + " issued: KodeBooking " + b.KodeBooking;
            }
        }

        List<object> FindTicket(string id_from, string id_to, DateTime date, int tot, string id_vehicle_type)
        {
            var result = new List<object>();
            lock (mLock)
            {
                foreach (var route in mSeed.Routes.Where(r => r.ID_From == id_from && r.ID_To == id_to))
                {
                    foreach (var dep in route.Departures)
                    {
                        var vehicle = mSeed.Vehicles.First(v => v.ID_Vehicle == dep.ID_Vehicle);
                        string item = dep.ID + "-" + date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                        if ((id_vehicle_type != "All" && vehicle.ID_Vehicle_Type != id_vehicle_type) || SeatsLeft(item) < tot)
                            continue;
                        result.Add(new
                        {
                            Id_RS_Detail_Item = item,
                            JamBerangkat = date.Date + TimeSpan.Parse(dep.Jam, CultureInfo.InvariantCulture),
                            Driver = mSeed.Drivers.First(d => d.ID_Driver == dep.ID_Driver).Nama,
                            vehicle.Vehicle,
                            vehicle.PlatNo,
                            route.Tarif,
                            route.TarifNormal
                        });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Seats left on a departure ("ID-yyyyMMdd") after the live bookings; -1 when there is no
        /// such departure. Call under mLock.
        /// </summary>
        int SeatsLeft(string item)
        {
            int dash = item.LastIndexOf('-');
            Seed.Departure dep;
            DateTime day;
            if (dash < 0 || !mDepartures.TryGetValue(item[..dash], out dep)
                || !DateTime.TryParseExact(item[(dash + 1)..], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
                return -1;
            DateTime now = DateTime.Now;
            return mSeed.Vehicles.First(v => v.ID_Vehicle == dep.ID_Vehicle).Seats
                - mBookings.Values.Where(b => b.Items.Contains(item) && (b.ID_Status == "2" || b.ID_Status == "3" || (b.ID_Status == "1" && b.TglLimit > now)))
                    .Sum(b => b.TotPassenger);
        }

        /// <summary>
        /// Stores an uploaded booking file ("ID_BOOKING.txt", the app's DataSet JSON with tables
        /// dtHD and dtDT) and books it: status "1" when each of its departures still has its seats,
        /// else "9". False for a bad name, a bad file or an id already used.
        /// </summary>
        bool AddBooking(string filename, string text)
        {
            var b = new Booking() { ID_Booking = Path.GetFileNameWithoutExtension(filename), File = text };
            if (filename != b.ID_Booking + ".txt" || b.ID_Booking == "" || !b.ID_Booking.All(char.IsLetterOrDigit))
                return false;
            try
            {
                var hd = JObject.Parse(text)["dtHD"][0];
                b.ID_Customer = (string)hd["ID_Customer"];
                b.TotPassenger = (int)hd["TotPassenger"];
                b.TglLimit = (DateTime)hd["TglLimit"];
                b.Items = new string[] { (string)hd["ID_RS_Detail_Item1"], (string)hd["ID_RS_Detail_Item2"] }
                    .Where(x => !string.IsNullOrEmpty(x) && x != "0").ToArray();
            }
            catch (Exception)
            {
                return false;
            }
            if (b.Items.Length == 0 || b.TotPassenger < 1)
                return false;
            lock (mLock)
            {
                if (mBookings.ContainsKey(b.ID_Booking))
                    return false;
                b.ID_Status = b.Items.All(i => SeatsLeft(i) >= b.TotPassenger) ? "1" : "9";
                mBookings.Add(b.ID_Booking, b);
                Say("Booking " + b.ID_Booking + " by " + b.ID_Customer + ": " + b.TotPassenger + " seat(s) on " + string.Join(", ", b.Items) + ", status " + b.ID_Status);
            }
            return true;
        }

        /// <summary>
        /// Records a payment confirmation for a booking waiting for payment ("1", before its
        /// TglLimit) and turns it into "2" with TglApproveLimit 20 minutes on; false otherwise.
        /// </summary>
        bool ConfirmPay(Payment p)
        {
            lock (mLock)
            {
                Booking b;
                if (p.ID_Booking == null || !mBookings.TryGetValue(p.ID_Booking, out b) || b.ID_Status != "1" || b.TglLimit < DateTime.Now)
                    return false;
                b.Payments.Add(p);
                b.ID_Status = "2";
                b.TglApproveLimit = DateTime.Now.AddMinutes(20);
                Say("Payment for booking " + b.ID_Booking + ": type " + p.ID_Payment_Type + " " + p.Bank + " from " + p.Pengirim
                    + ", total " + p.Total.ToString(CultureInfo.InvariantCulture) + "; status 2, to issue: issue " + b.ID_Booking);
                return true;
            }
        }

        List<object> Rows(Func<Booking, bool> filter)
        {
            lock (mLock)
                return mBookings.Values.Where(filter).Select(b => (object)new { b.ID_Booking, b.ID_Status, b.KodeBooking, b.TglApproveLimit }).ToList();
        }

        /// <summary>
        /// Writes a line on the server's console. Call under mLock.
        /// </summary>
        void Say(string line)
        {
            mConsole.WriteLine(line);
            mConsole.Flush();
        }

        static async Task<T> Body<T>(HttpRequest req)
        {
            using (var reader = new StreamReader(req.Body))
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
        }

        static IResult Json(object value)
        {
            return Results.Text(JsonConvert.SerializeObject(value), "application/json");
        }
    }
}
