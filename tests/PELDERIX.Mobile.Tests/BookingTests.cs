/*
 * Runs the booking review through to its upload. It covers the fare lines and total the review
 * shows, the payment screen it opens, and two failures: another booking has taken the seats
 * meanwhile, or the server is down. Review carries a new account from sign-up to the review screen
 * for a given number of adults.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

using Android.Widget;
using Xunit;

namespace PELDERIX.Mobile.Tests
{
    public class BookingTests : PhoneTest
    {
        /// <summary>
        /// Signs up, takes the first departure for the adults, fills them in and opens the review.
        /// </summary>
        void Review(int adults)
        {
            SignUp();
            Find(adults);
            Phone.Tap("tvNama", 1);
            for (int i = 1; i <= adults; i++)
                FillPassenger(i, "Penumpang" + i, "0813" + i);
            Phone.Tap("txtNext");
        }

        [Fact]
        public void BookingShowsTheFareThenOpensPayment()
        {
            Review(2);
            // Two adults at 150,000 each give 300,000 before the difference line.
            Assert.Matches("tvNoBus: Taxi Regular BDR - TRS\\s+tvIP: 2 x @150,000,-\\s+tvStatus: 300,000", Screen);
            // The difference is a negative two-digit amount read off the screen; -37 gives 300000
            // - 37 = 299,963 once formatted with thousands separators.
            Match diff = Regex.Match(Screen, "tvNoBus: Difference\\s+tvIP: For Transfer Check\\s+tvStatus: -(\\d\\d)\n");
            string total = (300000 - int.Parse(diff.Groups[1].Value)).ToString("#,##0");
            Assert.Equal(total + ",-", Phone.Find<TextView>("txtTotTarif").Text);

            Phone.Tap("btnBooking");
            Phone.Wait(2);
            // The log shows a fourteen-digit booking id and an RS052 item with an eight-digit
            // date, the same item id form the next test builds from today's date.
            Assert.Matches("Booking \\d{14} by \\w+: 2 seat\\(s\\) on RS052-\\d{8}, status 1", ServerLog.ToString());
            Assert.Equal("== Payment ==", Title);
            Assert.Equal("Rp. " + total + ",-", Phone.Find<TextView>("txtTotTarif").Text);
        }

        [Fact]
        public void BookingOnSeatsTakenMeanwhileIsCanceled()
        {
            Review(1);
            // Before this booking is sent, another customer's booking file for four seats on
            // today's RS052 item, still within its limit, is placed on the server.
            var other = new DataTable("dtHD");
            other.Columns.Add("ID_Customer");
            other.Columns.Add("TotPassenger", typeof(int));
            other.Columns.Add("TglLimit", typeof(DateTime));
            other.Columns.Add("ID_RS_Detail_Item1");
            other.Rows.Add("2401CU01", 4, DateTime.Now.AddMinutes(5), "RS052-" + DateTime.Today.ToString("yyyyMMdd"));
            Assert.True(Engine.UploadWebServer("booking", "1.txt", new[] { other }).Result);

            Phone.Tap("btnBooking");
            Phone.Wait(2);
            // The server records the booking with status 9; the app stays on Booking and shows
            // Canceled ! instead of opening Payment.
            Assert.Contains(", status 9", ServerLog.ToString());
            Assert.Equal("== Booking ==", Title);
            Assert.Contains("-- Booking --\nCanceled !", Screen);
        }

        [Fact]
        public void BookingThatCannotBeUploadedClosesItsProgress()
        {
            Review(1);
            // With the server stopped the upload fails, and no progress dialog may stay open over
            // the Booking screen.
            Server.Stop();
            Phone.Tap("btnBooking");
            Assert.Equal("== Booking ==", Title);
            Assert.DoesNotContain("-- dialog --", Screen);
        }
    }
}
