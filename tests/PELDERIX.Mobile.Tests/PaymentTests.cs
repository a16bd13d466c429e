/*
 * Drives the payment screen after a booking. It covers which payment types an account is offered,
 * confirming by transfer, cash or credit, a confirmation that cannot be sent, and the ticket that
 * opens once the server issues a booking code. Confirmations are checked in the line the server
 * writes to its log. A sent confirmation leaves the screen at Waiting Ticket with a Back Home
 * button, which AssertWaitingTicket checks.
 */
using System.Text.RegularExpressions;

using Android.Widget;
using Xunit;

namespace PELDERIX.Mobile.Tests
{
    public class PaymentTests : PhoneTest
    {
        void AssertWaitingTicket()
        {
            Assert.Equal("Waiting Ticket ...", Phone.Find<TextView>("txtStatus").Text);
            Assert.Equal("Back Home", Phone.Find<Button>("btnComplete").Text);
        }

        [Fact]
        public void PaymentListLeavesOutCashAndCreditTheAccountMayNotUse()
        {
            SignIn("0811000001", "koperasi");
            Find();
            Phone.Tap("tvNama", 1);
            FillPassenger(1, "Siti", "0813");
            Phone.Tap("txtNext");
            Phone.Tap("btnBooking");
            Phone.Wait(2);

            Assert.Equal("== Payment ==", Title);
            // This account is offered TRANSFER only; CASH and KREDIT are left out of the list.
            Assert.Contains("item_stock_alamat: TRANSFER", Screen);
            Assert.DoesNotContain("CASH", Screen);
            Assert.DoesNotContain("KREDIT", Screen);
        }

        [Fact]
        public void TransferConfirmsWithTheChosenBankAndSender()
        {
            string id = Book();
            // The total is cut down to its digits, so "Rp. 299,963,-" becomes 299963, the form the
            // server log uses.
            string total = Regex.Replace(Phone.Find<TextView>("txtTotTarif").Text, "\\D", "");
            Phone.Tap("item_stock_alamat", 1);
            // Picking bank item 1 fills Bank BCA; reopening txtBank lets the choice change to item
            // 3, Bank BNI.
            Phone.Tap("item_bank", 1);
            Assert.Equal("Bank BCA", Phone.Find<TextView>("txtBank").Text);
            Phone.Tap("txtBank");
            Phone.Tap("item_bank", 3);
            Phone.Type("txtPengirim", "Siti");
            Phone.Tap("btnComplete");

            // Transfer is logged as payment type 1, and the confirmation goes in with status 2.
            Assert.Contains("Payment for booking " + id + ": type 1 Bank BNI from Siti, total " + total + "; status 2", ServerLog.ToString());
            AssertWaitingTicket();
        }

        [Fact]
        public void RecycledRowsShowAndSelectTheirOwnPaymentTypeAndBank()
        {
            Book();
            // Position 0 built from position 2's view must show TRANSFER, and tapping it opens the
            // bank list checked next.
            var row = Recycle("listViewPaymentType", 2, 0);
            Assert.Equal("TRANSFER", row.FindViewById<TextView>(Resource.Id.item_stock_alamat).Text);
            Tap(row, Resource.Id.item_stock_alamat);

            row = Recycle("listViewBank", 0, 2);
            Assert.Equal("Bank BNI", row.FindViewById<TextView>(Resource.Id.item_bank).Text);
            Tap(row, Resource.Id.item_bank);
            Assert.Equal("Bank BNI", Phone.Find<TextView>("txtBank").Text);
        }

        [Theory]
        [InlineData(2, "CASH")]
        [InlineData(3, "KREDIT")]
        public void CashAndCreditConfirmInTheAccountName(int type, string nama)
        {
            string id = Book();
            // List positions match the logged type numbers, 2 for CASH and 3 for KREDIT. The
            // sender logged is Budi, although no sender is typed.
            Phone.Tap("item_stock_alamat", type);
            Assert.Equal(nama, Phone.Find<TextView>("item_stock_alamat").Text);
            Phone.Tap("btnComplete");

            Assert.Contains("Payment for booking " + id + ": type " + type + " " + nama + " from Budi", ServerLog.ToString());
            AssertWaitingTicket();
        }

        [Fact]
        public void ConfirmationThatCannotBeSentLeavesItUnpaid()
        {
            Book();
            Phone.Tap("item_stock_alamat", 2);
            // The server is stopped after cash is chosen, so sending fails.
            Server.Stop();
            Phone.Tap("btnComplete");

            Assert.Contains("-- toast: Upload confirm failed !\nCheck connection... --", Screen);
            // The button still reads CONFIRM PAYMENT rather than Back Home.
            Assert.Equal("CONFIRM PAYMENT", Phone.Find<Button>("btnComplete").Text);
        }

        [Fact]
        public void IssuedBookingCodeOpensTheTicket()
        {
            string id = Book();
            Phone.Tap("item_stock_alamat", 2);
            Phone.Tap("btnComplete");
            Phone.Wait(2);
            Assert.Equal("== Confirm Payment ==", Title);
            // After confirmation the wait screen shows a countdown near twenty minutes.
            Assert.Matches("^19:5\\d$", Phone.Find<TextView>("txtStatusLimit").Text);

            // Issuing moves the open screen on to the E-Ticket, which shows the code, the last
            // word of Server.Issue's reply.
            string kode = Server.Issue(id).Split(' ')[^1];
            Phone.Wait(2);
            Assert.Equal("== E-Ticket ==", Title);
            Assert.Equal(kode, Phone.Find<TextView>("txtKodeBooking").Text);
        }
    }
}
