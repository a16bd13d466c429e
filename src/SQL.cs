using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;

using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Fragments.Taxi.Base;

namespace PELDERIX.Mobile
{
    /// <summary>
    /// The calls to the company's web server (mSettings.mWebServer), one route each, HTTP + JSON.
    /// </summary>
    public static class SQL
    {
        public class Customers
        {
            public string ID_Customer;
            public string Nama;
            public bool IsAllowCash;
            public bool IsAllowCredit;
        }

        static readonly HttpClient mHttp = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };

        /// <summary>
        /// GET the route (POST the body when there is one) and return the answer's text; throws when
        /// the server can't be reached or refuses.
        /// </summary>
        internal static async Task<string> Send(string route, string body)
        {
            string url = mSettings.mWebServer.TrimEnd('/') + "/" + route;
            HttpResponseMessage response = body == null
                ? await mHttp.GetAsync(url)
                : await mHttp.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json"));
            using (response)
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        static async Task<T> Call<T>(string route, object body)
        {
            string text = await Send(route, body == null ? null : JsonConvert.SerializeObject(body));
            return JsonConvert.DeserializeObject<T>(text);
        }

        static string Query(params string[] pairs)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                sb.Append(i == 0 ? "?" : "&").Append(pairs[i]).Append("=").Append(Uri.EscapeDataString(pairs[i + 1] ?? ""));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The customers with this phone and password: empty when none, null when the server can't
        /// be reached.
        /// </summary>
        public static async Task<List<Customers>> SignIn(string tlp, string pass)
        {
            try
            {
                return await Call<List<Customers>>("customer/signin", new { Tlp = tlp, Pass = pass });
            }
            catch (Exception ex)
            {
                Engine.SetProgress("#ERROR (SignIn) : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The server texts the code to the phone: "Exist" when the phone is registered already,
        /// "Error" when the server can't be reached.
        /// </summary>
        public static async Task<string> SendVerificationCode(string phone, string kode)
        {
            try
            {
                return await Call<string>("customer/verification", new { Tlp = phone, Kode = kode });
            }
            catch (Exception ex)
            {
                Engine.SetProgress("#ERROR (SendVerificationCode) : " + ex.Message);
                return "Error";
            }
        }

        /// <summary>
        /// True when the customer is added; false when the id exists, and after telling the user
        /// when the server can't be reached (the caller then tries again).
        /// </summary>
        public static async Task<bool> SignUp(string id_customer, string nama, string pass, string tlp, Android.Content.Context context)
        {
            try
            {
                return await Call<bool>("customer/signup", new { ID_Customer = id_customer, Nama = nama, Pass = pass, Tlp = tlp });
            }
            catch (Exception ex)
            {
                Engine.SetProgress("#ERROR (SignUp) : " + ex.Message);
                Engine.MessageBox("Sign Up", "Koneksi terputus, silahkan coba lagi.", context);
                await Task.Delay(3000);
                return false;
            }
        }

        /// <summary>
        /// The departures on the route and day with totPassenger seats left, of the vehicle type
        /// ("All": any); empty when none or when the server can't be reached.
        /// </summary>
        public static async Task<List<TaxiResult>> FindTicket(string id_from, string id_to, DateTime date, int totPassenger, string id_vehicle_type)
        {
            try
            {
                return await Call<List<TaxiResult>>("ticket/find" + Query("id_from", id_from, "id_to", id_to, "tgl", date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    , "tot", totPassenger.ToString(), "id_vehicle_type", id_vehicle_type), null);
            }
            catch (Exception ex)
            {
                Engine.SetProgress("#ERROR (FindTicket) : " + ex.Message);
                return new List<TaxiResult>();
            }
        }

        public static Task<List<DataBookingHistory>> GetBookingStatus(string id_booking)
        {
            return Rows<DataBookingHistory>("booking/status/" + Uri.EscapeDataString(id_booking));
        }

        /// <summary>
        /// The signed-in customer's bookings; only this one unless id_booking is "".
        /// </summary>
        public static Task<List<DataBookingHistory>> GetBookingHistory(string id_booking)
        {
            return Rows<DataBookingHistory>("booking/history" + Query("id_customer", mAccount.mId_Customer, "id_booking", id_booking));
        }

        public static Task<List<DataBookingKode>> GetBookingKode(string id_booking)
        {
            return Rows<DataBookingKode>("booking/kode/" + Uri.EscapeDataString(id_booking));
        }

        static async Task<List<T>> Rows<T>(string route)
        {
            try
            {
                return await Call<List<T>>(route, null);
            }
            catch (Exception ex)
            {
                Engine.SetProgress("#ERROR (" + route + ") : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// True when the server records the payment (the booking then waits for its ticket).
        /// </summary>
        public static async Task<bool> SendConfirmPay(string id_booking, string id_payment_type, string id_bank, string bank, string norek, string pengirim, DateTime tgl, double total)
        {
            try
            {
                return await Call<bool>("payment/confirm", new { ID_Booking = id_booking, ID_Payment_Type = id_payment_type, ID_Bank = id_bank
                    , Bank = bank, NoRek = norek, Pengirim = pengirim, Tgl = tgl, Total = total });
            }
            catch (Exception ex)
            {
                Engine.SetProgress("#ERROR (SendConfirmPay) : " + ex.Message);
                return false;
            }
        }
    }
}
