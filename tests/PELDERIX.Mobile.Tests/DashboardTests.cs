/*
 * Signs in and checks that the menu highlight colour #CA5100 starts on item 2, moves to the tapped
 * item and marks only one item at a time. It then checks that the two buttons open Find Taxi and
 * the booking list.
 */
using System.Text.RegularExpressions;

using Xunit;

namespace PELDERIX.Mobile.Tests
{
    public class DashboardTests : PhoneTest
    {
        [Fact]
        public void MenuHighlightMovesAndButtonsOpenFindTaxiAndBookingList()
        {
            SignIn("0811000001", "koperasi");
            Assert.Contains("2. item_stock_menu: {#CA5100}", Screen);

            Phone.Tap("lblstocklistitem", 3);
            string screen = Screen;
            Assert.Contains("3. item_stock_menu: {#CA5100}", screen);
            Assert.Single(Regex.Matches(screen, "#CA5100"));

            Phone.Tap("btnFindTaxi");
            Assert.Equal("== Find Taxi ==", Title);
            Phone.Back();
            Phone.Tap("btnBookingList");
            Assert.Equal("== Booking List ==", Title);
        }
    }
}
