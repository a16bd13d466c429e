/*
 * Exercises the Find Taxi form: the route and the area swap, dates and round trip, passenger
 * counts, vehicle choice and the validation messages. It also covers the results screens that
 * carry the outbound and return departures into the confirmation. The constructor signs in and
 * opens the form, and xUnit builds a new instance for each test, so every test starts from that
 * point. Lines builds expected screen blocks and PickCount drives the count picker.
 */
using System;

using Xunit;

namespace PELDERIX.Mobile.Tests
{
    public class FindTaxiTests : PhoneTest
    {
        public FindTaxiTests()
        {
            SignIn("0811000001", "koperasi");
            Phone.Tap("btnFindTaxi");
        }

        static string Lines(params string[] lines)
        {
            // Joining with Environment.NewLine lets an expected block match consecutive lines of
            // the screen dump.
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Each tap moves the count by one from its current value, within the limits
        /// PassengerCountStaysWithinZeroToThree checks.
        /// </summary>
        void PickCount(string id, int taps, string arrow = "imgUp")
        {
            Phone.Tap(id);
            for (int i = 0; i < taps; i++)
                Phone.Tap(arrow);
            Phone.Tap("btnSave");
        }

        [Fact]
        public void FindTakesRouteDatesRoundTripCountAndVehicleAndRefusesSameAreaOrEarlierReturn()
        {
            DateTime day = DateTime.Today.AddDays(2);
            Phone.Tap("txtFrom");
            // With only the origin set to area 4, Find gives the same-area message, so area 4 is
            // the default destination.
            Phone.Tap("item_area", 4);
            Phone.Tap("btnFind");
            Assert.Contains("Maaf, area tidak boleh sama !", Screen);
            Phone.Tap("OK");

            Phone.Tap("txtTo");
            Phone.Tap("item_area", 1);
            // Item 1 is Bandara. The swap puts it in From and the default destination, Terminal
            // Selatan, in To.
            Phone.Tap("imgUpDown");
            Phone.Tap("txtDatePrev1");
            Phone.SetDate(day);
            Phone.Tap("pnRoundTrip");
            Phone.Tap("txtDatePrev2");
            // A return one day before departure is refused; ReturnOnTheDepartureDayIsAccepted
            // shows that equal days pass.
            Phone.SetDate(day.AddDays(-1));
            Phone.Tap("btnFind");
            Assert.Contains("Maaf, tanggal pulang tidak bisa lebih kecil dari tanggal berangkat !", Screen);
            Phone.Tap("OK");

            Phone.Tap("txtDatePrev2");
            Phone.SetDate(day.AddDays(1));
            // One tap raises adults from the default 1 to 2.
            PickCount("txtAdult", 1);
            Phone.Tap("txtLivina");
            Assert.Contains(Lines("txtFrom: Bandara", "imgUpDown: []", "txtTo: Terminal Selatan",
                "txtDatePrev1: " + day.ToString("ddd, dd MMM yyyy"), "imgRoundTrip: [radio_active]", "txtRoundTrip: Round Trip",
                "txtDatePrev2: " + day.AddDays(1).ToString("ddd, dd MMM yyyy"), "txtAdult: 2",
                "txtChildren: 0", "txtInfants: 0", "imgYaris: [radio_default]", "txtYaris: Yaris", "imgLivina: [radio_active]"), Screen);

            // Only one departure, 15:00 with a Livina, matches this date and vehicle.
            Phone.Tap("btnFind");
            string screen = Screen;
            Assert.Contains(Lines("== Find Result ==", "txtTitle: Keberangkatan", "txtDate: " + day.ToString("ddd, dd MMM yyyy")), screen);
            Assert.Contains(Lines("  1. tvNama: 15:00", "     tvTlp: Livina"), screen);
            Assert.DoesNotContain("  2. ", screen);
        }

        [Fact]
        public void ResultsTakeTheOutboundThenTheReturnDepartureIntoTheConfirmation()
        {
            Phone.Tap("txtFrom");
            Phone.Tap("item_area", 1);
            Phone.Tap("imgAll");
            // With both vehicles and round trip on the default dates, the first results are
            // Keberangkatan, and picking one moves to Kepulangan.
            Phone.Tap("imgRoundTrip");
            Phone.Tap("btnFind");
            Assert.Contains("txtTitle: Keberangkatan", Screen);
            Phone.Tap("tvNama", 2);
            Assert.Contains("txtTitle: Kepulangan", Screen);
            // Either text of a row selects it: tvNama on row 2 for the outbound, tvTlp on row 3
            // for the return.
            Phone.Tap("tvTlp", 3);

            string screen = Screen;
            Assert.Equal("== Confirmation ==", Title);
            // Outbound is today and the return defaults to tomorrow, both in long date form with
            // the time and the vehicle in upper case.
            Assert.Contains(Lines("tvRute: BDR - TRS", "     tvTanggal: " + DateTime.Today.ToString("dddd, dd MMMM yyyy"),
                "     tvIP: 10:00 | YARIS"), screen);
            Assert.Contains(Lines("tvRute: TRS - BDR", "     tvTanggal: " + DateTime.Today.AddDays(1).ToString("dddd, dd MMMM yyyy"),
                "     tvIP: 17:30 | LIVINA"), screen);
        }

        [Fact]
        public void ReturnOnTheDepartureDayIsAccepted()
        {
            Phone.Tap("pnRoundTrip");
            Phone.Tap("txtDatePrev2");
            Phone.SetDate(DateTime.Today);
            Phone.Tap("btnFind");
            Assert.DoesNotContain("Maaf, tanggal pulang tidak bisa lebih kecil dari tanggal berangkat !", Screen);
            Assert.Equal("== Find Result ==", Title);
        }

        [Fact]
        public void SeatsAreAdultsPlusHalfTheChildrenRoundedUpWithInfantsFree()
        {
            // Worked case: 3 adults, 2 children and 3 infants need 3 + ceil(2 / 2) = 4 seats,
            // which the Yaris still offers.
            PickCount("txtAdult", 2);
            PickCount("txtChildren", 2);
            PickCount("txtInfants", 3);
            Phone.Tap("btnFind");
            Assert.Contains("tvTlp: Yaris", Screen);

            Phone.Back();
            // A third child makes 3 + ceil(3 / 2) = 5 seats; results still open, but without the
            // Yaris.
            PickCount("txtChildren", 1);
            Phone.Tap("btnFind");
            Assert.Equal("== Find Result ==", Title);
            Assert.DoesNotContain("tvTlp: Yaris", Screen);
        }

        [Fact]
        public void PassengerCountStaysWithinZeroToThree()
        {
            // Three taps from 1 would reach 4, but adults stop at 3.
            PickCount("txtAdult", 3);
            Assert.Contains("txtAdult: 3", Screen);

            Phone.Tap("txtInfants");
            // Down at 0 stays 0. An empty count steps up to 1, and an empty count saved becomes 0.
            Phone.Tap("imgDown");
            Assert.Equal("0", Phone.Find<Android.Widget.TextView>("txtCount").Text);
            Phone.Type("txtCount", "");
            Phone.Tap("imgUp");
            Assert.Equal("1", Phone.Find<Android.Widget.TextView>("txtCount").Text);
            Phone.Type("txtCount", "");
            Phone.Tap("btnSave");
            Assert.Contains("txtInfants: 0", Screen);

            Phone.Tap("txtChildren");
            // A typed 7 is saved as the cap, 3.
            Phone.Type("txtCount", "7");
            Phone.Tap("btnSave");
            Assert.Contains("txtChildren: 3", Screen);
        }

        [Fact]
        public void RecycledAreaRowShowsAndSelectsItsOwnArea()
        {
            Phone.Tap("txtTo");
            // Row 2's view is built from row 0's and must show and select its own area, Terminal
            // Utara.
            var row = Recycle("listViewArea", 0, 2);
            Assert.Equal("Terminal Utara", row.FindViewById<Android.Widget.TextView>(Resource.Id.item_area).Text);
            Tap(row, Resource.Id.item_area);
            Assert.Contains("txtTo: Terminal Utara", Screen);
        }
    }
}
