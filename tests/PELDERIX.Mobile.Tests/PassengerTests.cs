/*
 * Fills in passengers after a search. It covers the editor for gender, name, phone, airport time
 * and addresses, the check that every passenger is filled before the review, and the review lines
 * built from the entries. Each test signs up a new account, uses Find to reach the results and
 * taps a departure to open the passenger list. The recycled-row test checks that rows reused for
 * another position show and edit their own data.
 */
using System;

using Android.Widget;
using Xunit;

namespace PELDERIX.Mobile.Tests
{
    public class PassengerTests : PhoneTest
    {
        [Fact]
        public void EditedPassengersOpenTheReview()
        {
            SignUp();
            Find(2);
            Phone.Tap("tvNama", 1);
            Phone.Tap("imgEdit", 1);
            Phone.Tap("txtGender");
            // Gender item 2 gives the Ny. title, which the list then shows before the name.
            Phone.Tap("item_gender", 2);
            Phone.Type("txtNama", "Siti");
            Phone.Type("txtTlp", "0813");
            Phone.Tap("txtJamPrev");
            Phone.SetTime(9, 30);
            Phone.Type("txtTujuan", "Jl. Mawar");
            Phone.Tap("btnSave");
            Assert.Equal("Ny. Siti", Phone.Find<TextView>("txtPassenger").Text);
            Phone.Tap("imgEdit", 1);
            // Reopening the editor shows that the picked airport time was kept.
            Assert.Equal("09:30", Phone.Find<TextView>("txtJamPrev").Text);
            Phone.Back();

            // Next is refused while passenger 2 is unfilled, and the message names its number.
            Phone.Tap("txtNext");
            Assert.Contains("Please fill data passenger (2) !", Screen);
            Phone.Tap("OK");
            FillPassenger(2, "Budi", "0814");
            Phone.Tap("txtNext");

            Assert.Equal("== Booking ==", Title);
            // The route starts at the airport with the chosen time and its area code, then gives
            // the typed address with its area code.
            Assert.Matches("tvNoBus: Ny. Siti\\s+tvUserName: 0813\\s+tvRoute: Bandara : 09:30 \\(BDR\\) > Jl. Mawar \\(TRS\\)", Screen);
            Assert.Matches("tvNoBus: Tn. Budi\\s+tvUserName: 0814", Screen);
        }

        [Fact]
        public void PassengerStaysUnfilledUntilEveryAddressIsGiven()
        {
            SignUp();
            Find();
            Phone.Tap("tvNama", 1);
            Phone.Tap("imgEdit", 1);
            Phone.Type("txtNama", "Siti");
            Phone.Type("txtTlp", "0813");
            // With a name and a phone but no address, Save leaves the editor open.
            Phone.Tap("btnSave");
            Assert.Contains("btnSave: SAVE", Screen);

            Phone.Back();
            // Going back discards the edit, so the slot keeps its placeholder title and name.
            Assert.Equal("Tn. Fill Passenger", Phone.Find<TextView>("txtPassenger").Text);
        }

        [Fact]
        public void EverySeatGetsAPassengerSlot()
        {
            SignUp();
            Phone.Tap("btnFindTaxi");
            Phone.Tap("txtFrom");
            Phone.Tap("item_area", 1);
            Phone.Tap("pnAll");
            // Adults go from 1 to 3 and children from 0 to 2.
            foreach (string count in new[] { "txtAdult", "txtChildren" })
            {
                Phone.Tap(count);
                Phone.Tap("imgUp");
                Phone.Tap("imgUp");
                Phone.Tap("btnSave");
            }
            Phone.Tap("btnFind");
            Phone.Tap("tvNama", 1);

            // 3 adults and 2 children need 3 + ceil(2 / 2) = 4 seats, and the list has a fourth
            // slot numbered "4.".
            Assert.Equal("4.", Phone.Find<TextView>("txtNo", 4).Text);
        }

        [Fact]
        public void RecycledRowsShowAndEditTheirOwnLegPassengerGenderAndAddress()
        {
            SignUp();
            Find(2, DateTime.Today.AddDays(2));
            // The second tap takes the return departure, so the passenger list opens for a round
            // trip.
            Phone.Tap("tvNama", 1);
            Phone.Tap("tvNama", 1);
            // Route row 1 shows the return leg even when built from row 0's view.
            Assert.Equal("TRS - BDR", Recycle("listViewRute", 0, 1).FindViewById<TextView>(Resource.Id.tvRute).Text);

            var row = Recycle("listViewPassenger", 0, 1);
            Assert.Equal("2.", row.FindViewById<TextView>(Resource.Id.txtNo).Text);
            Tap(row, Resource.Id.imgEdit);
            // The editor opened from the recycled row is for passenger 2.
            Assert.Equal("2", Phone.Find<TextView>("txtNo").Text);

            Phone.Tap("txtGender");
            row = Recycle("listViewGender", 0, 2);
            // Gender position 2 is Nn., and selecting it through the recycled view sets that
            // title.
            Assert.Equal("Nn.", row.FindViewById<TextView>(Resource.Id.item_gender).Text);
            Tap(row, Resource.Id.item_gender);
            Assert.Equal("Nn.", Phone.Find<TextView>("txtGender").Text);

            // The address list's second row belongs to the return leg, Kepulangan.
            Assert.Equal("Kepulangan", Recycle("listPassengerAddress", 0, 1).FindViewById<TextView>(Resource.Id.txtRuteInfo).Text);
        }

        [Fact]
        public void RoundTripPassengerGetsTheReturnAddressesAndAirportTime()
        {
            SignUp();
            Find(1, DateTime.Today.AddDays(2));
            Phone.Tap("tvNama", 1);
            Phone.Tap("tvNama", 1);
            Phone.Tap("imgEdit", 1);
            Phone.Type("txtNama", "Siti");
            Phone.Type("txtTlp", "0813");
            // Index 1 fields belong to the outbound leg and index 2 to the return: outbound
            // destination, then return pickup and return airport time.
            Phone.Type("txtTujuan", "Jl. Mawar", 1);
            Phone.Type("txtJemput", "Hotel Melati", 2);
            Phone.Tap("txtJamPrev", 2);
            Phone.SetTime(18, 5);
            Phone.Tap("btnSave");
            Phone.Tap("imgEdit", 1);
            Assert.Equal("18:05", Phone.Find<TextView>("txtJamPrev", 2).Text);
            Phone.Back();
            Phone.Tap("txtNext");

            Assert.Contains("tvRoute: Bandara (BDR) > Jl. Mawar (TRS)", Screen);
            // The return route reads pickup, then airport with its time, the reverse of the
            // outbound line.
            Assert.Contains("tvRoute2: Hotel Melati (TRS) > Bandara : 18:05 (BDR)", Screen);
        }
    }
}
