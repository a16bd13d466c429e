/*
 * Drives the booking list and booking status screens while the server changes a booking underneath
 * them. Payment is confirmed through SQL, as another phone would do it, and Server.Issue issues
 * the ticket. After each server change the tests wait a couple of seconds and then read the
 * visible text views, so they check that the open screens pick up new statuses without any tap.
 * OpenList, Pay and Text hold the shared steps.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Android.Widget;
using Xunit;

namespace PELDERIX.Mobile.Tests
{
    public class BookingListTests : PhoneTest
    {
        /// <summary>
        /// Books, goes home from the payment screen and opens the booking list; returns the booking id.
        /// </summary>
        string OpenList()
        {
            string id = Book();
            Phone.Back();
            Phone.Tap("btnBookingList");
            Phone.Wait(2);
            return id;
        }

        /// <summary>
        /// Pays the booking as another phone would, while this one shows it.
        /// </summary>
        void Pay(string id)
        {
            // Result waits for the confirmation, so it has succeeded before the screen is checked;
            // 149950 is sent as the amount paid.
            Assert.True(SQL.SendConfirmPay(id, "2", "2", "CASH", "", "Budi", DateTime.Now, 149950).Result);
        }

        string Text(string id)
        {
            return Phone.Find<TextView>(id).Text;
        }

        [Fact]
        public void BookingListFollowsTheServerStatus()
        {
            string id = OpenList();
            Assert.Equal("Passengers : Penumpang1", Text("txtPassengers"));
            Assert.Equal("Waiting Payment |", Text("txtGrandStatus"));
            // The payment countdown starts near five minutes, so any 04:5x reading passes.
            Assert.Matches("^04:5\\d$", Text("txtStatusLimit"));

            Pay(id);
            // The wait gives the open list time to show the confirmed payment; the countdown then
            // restarts near twenty minutes.
            Phone.Wait(2.5);
            Assert.Equal("Waiting Ticket |", Text("txtGrandStatus"));
            Assert.Matches("^19:5\\d$", Text("txtStatusLimit"));

            // The last word of Server.Issue's reply is the booking code, which the booking opened
            // from the list must show.
            string kode = Server.Issue(id).Split(' ')[^1];
            Phone.Wait(2);
            Assert.Equal("E-Ticket Issud", Text("txtGrandStatus"));
            Phone.Tap("txtRute", 1);
            Assert.Equal(kode, Text("txtKodeBooking"));
        }

        [Fact]
        public async Task RecycledRowShowsAndOpensItsOwnBooking()
        {
            string id = Book();
            DataSet file = await Download(id);
            // The copy under "1" + id is already past its limit, so it lists as Booking Expired in
            // the first row.
            file.Tables["dtHD"].Rows[0]["TglLimit"] = DateTime.Now.AddMinutes(-1);
            await UploadCopy(file, "1" + id);
            Phone.Back();
            Phone.Tap("btnBookingList");
            Phone.Wait(2);
            Assert.Equal("Booking Expired", Text("txtGrandStatus"));

            // Row 1's view is built from row 0's expired view, so a stale status or click target
            // would show Booking Expired or open the copy.
            var row = Recycle("listViewBooking", 0, 1);
            Assert.Equal("Waiting Payment |", row.FindViewById<TextView>(Resource.Id.txtGrandStatus).Text);
            Tap(row, Resource.Id.txtRute);
            // No. Booking shows ten characters of the id starting at index 4.
            Assert.Equal("No. Booking : " + id.Substring(4, 10), Text("txtStatusBooking"));
        }

        [Fact]
        public void BookingStatusOffersPaymentAndTheReadOnlyBooking()
        {
            string id = OpenList();
            Phone.Tap("txtRute", 1);
            Assert.Equal("No. Booking : " + id.Substring(4, 10), Text("txtStatusBooking"));
            // The payment text carries a trailing space, and the ticket line reads "-" until
            // payment.
            Assert.Equal("Waiting for payment ", Text("txtStatusPayment"));
            Assert.Equal("-", Text("txtStatusTicket"));

            // The route on the status screen opens the booking read-only. Its button reads INFO,
            // and tapping it sends no second booking, which the single "Booking ... by" log line
            // confirms.
            Phone.Tap("txtRute", 1);
            Assert.Contains("tvNoBus: Tn. Penumpang1", Screen);
            Assert.Equal("INFO", Text("btnBooking"));
            Phone.Tap("btnBooking");
            Assert.Single(Regex.Matches(ServerLog.ToString(), "Booking \\d+ by"));
            Phone.Back();

            // Back returns to the status screen, whose PAY NOW opens Payment; Back from Payment
            // then returns to the status screen, not the list.
            Assert.Equal("PAY NOW", Text("btnPay"));
            Phone.Tap("btnPay");
            Assert.Equal("== Payment ==", Title);
            Phone.Back();
            Assert.Equal("== Booking Status ==", Title);
        }

        [Fact]
        public void BookingStatusFollowsPaymentAndIssueToTheTicket()
        {
            string id = OpenList();
            Phone.Tap("txtRute", 1);
            Pay(id);
            Phone.Wait(2.2);
            Assert.Equal("Payment confirm", Text("txtStatusPayment"));
            Assert.Equal("Waiting ticket ...", Text("txtStatusTicket"));

            // The open status screen moves on to the ticket showing the code; Back then finds the
            // status screen reading Ticket Issud with that code.
            string kode = Server.Issue(id).Split(' ')[^1];
            Phone.Wait(2);
            Assert.Equal(kode, Text("txtKodeBooking"));
            Phone.Back();
            Assert.Equal("== Booking Status ==", Title);
            Assert.Equal("Ticket Issud : " + kode, Text("txtStatusTicket"));
            Assert.Equal("E-Ticket Issud", Text("txtGrandStatus"));

            // Once the ticket is issued, btnPay opens the ticket instead of payment.
            Phone.Tap("btnPay");
            Assert.Equal(kode, Text("txtKodeBooking"));
        }
    }
}
