/*
 * Checks the booking file the server keeps after a booking made through the screens, and the
 * booking list that BookingHistory.GetBookingData builds from such files. Each test books, then
 * reads the file back as a DataSet: dtHD holds one header row, and dtDT holds one row per
 * passenger on each leg. Some tests then upload edited copies under new ids to see how the list
 * treats them. Rows and Statuses flatten both sides into strings, so a whole result can be
 * compared with one Assert.Equal.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Booking;
using Xunit;

namespace PELDERIX.Mobile.Tests
{
    /// <summary>
    /// The booking file as the server holds it after a booking made through the screens, and the
    /// booking list the app builds from the server's history and those files.
    /// </summary>
    public class BookingFileTests : PhoneTest
    {
        [Fact]
        public async Task OneWayFileHasOneRowPerPassengerAndAZeroSecondLeg()
        {
            // The round-trip test passes a return date as well; here only the outbound leg is
            // booked.
            DataSet file = await Download(Book(2));
            DataRow hd = file.Tables["dtHD"].Rows[0];
            string item1 = (string)hd["ID_RS_Detail_Item1"];

            Assert.Contains("2 seat(s) on " + item1 + ", status 1", ServerLog.ToString());
            // A one-way header keeps the second-leg route, driver and item as the string "0"
            // rather than empty, with IsRoundTrip false.
            Assert.Equal(new object[] { false, "0", "0", "0" }, new[] { hd["IsRoundTrip"], hd["Rute2"], hd["Driver2"], hd["ID_RS_Detail_Item2"] });
            Assert.Equal(new[] { "Penumpang1 on " + item1 + ": Bandara > Jl. Penumpang1 1", "Penumpang2 on " + item1 + ": Bandara > Jl. Penumpang2 1" }, Rows(file));
            // TotalTarif is seats times the per-seat fare Total1. TotalDiff is a negative
            // two-digit amount, so a 300000 fare with a difference of -37 gives a Total of 299963.
            Assert.Equal(2 * (double)hd["Total1"], (double)hd["TotalTarif"]);
            Assert.InRange((double)hd["TotalDiff"], -99, -10);
            Assert.Equal((double)hd["TotalTarif"] + (double)hd["TotalDiff"], (double)hd["Total"]);
            // TglLimit lies about five minutes after the booking; the lower bound allows for the
            // time the test has taken since.
            Assert.InRange((DateTime)hd["TglLimit"], DateTime.Now.AddMinutes(4), DateTime.Now.AddMinutes(5));
        }

        [Fact]
        public async Task RoundTripFileHasOneRowPerPassengerOnEachLeg()
        {
            DataSet file = await Download(Book(2, DateTime.Today.AddDays(3)));
            DataRow hd = file.Tables["dtHD"].Rows[0];
            string item1 = (string)hd["ID_RS_Detail_Item1"], item2 = (string)hd["ID_RS_Detail_Item2"];

            // Both leg items share one server log line, separated by a comma, because both legs
            // are booked together.
            Assert.Contains("2 seat(s) on " + item1 + ", " + item2 + ", status 1", ServerLog.ToString());
            Assert.Equal("Terminal Selatan - Bandara", hd["Rute2"]);
            // Outbound rows come first, then return rows. On the return leg the passenger's second
            // address is the start and the airport is the end, the reverse of the outbound leg.
            Assert.Equal(new[]
            {
                "Penumpang1 on " + item1 + ": Bandara > Jl. Penumpang1 1",
                "Penumpang2 on " + item1 + ": Bandara > Jl. Penumpang2 1",
                "Penumpang1 on " + item2 + ": Jl. Penumpang1 2 > Bandara",
                "Penumpang2 on " + item2 + ": Jl. Penumpang2 2 > Bandara"
            }, Rows(file));
            // The fare total covers both legs: seats times (Total1 + Total2).
            Assert.Equal(2 * ((double)hd["Total1"] + (double)hd["Total2"]), (double)hd["TotalTarif"]);
        }

        [Fact]
        public async Task BookingListMapsStatusesExpiresUnpaidAndLeavesOutRefused()
        {
            string id = Book();
            DataSet file = await Download(id);
            DataRow hd = file.Tables["dtHD"].Rows[0];
            // The leading space matches how Statuses joins TotalTarif after the status
            // description.
            string total = " " + hd["Total"];
            // Moving the limit a minute into the past before uploading the copy as "1" + id makes
            // that copy expired, while the original stays unpaid.
            hd["TglLimit"] = DateTime.Now.AddMinutes(-1);
            await UploadCopy(file, "1" + id);
            // The same DataSet is edited again, so the "9" copy is also expired and now claims 99
            // seats; the server records it with status 9.
            hd["TotPassenger"] = 99;
            await UploadCopy(file, "9" + id);
            Assert.Contains("Booking 9" + id + " by " + mAccount.mId_Customer + ": 99 seat(s) on " + hd["ID_RS_Detail_Item1"] + ", status 9", ServerLog.ToString());

            // Only the expired copy and the original are listed, in that order; the status-9 copy
            // is left out.
            Assert.Equal(new[] { "1" + id + " Expired Booking Expired" + total, id + " Booking Waiting Payment" + total }, await Statuses());

            // A cash confirmation sent from outside the screens moves the original to Payment /
            // Waiting Ticket. Index 1 is the original because the expired copy stays first.
            Assert.True(await SQL.SendConfirmPay(id, "2", "2", "CASH", "", "Budi", DateTime.Now, (double)hd["Total"]));
            Assert.Equal(id + " Payment Waiting Ticket" + total, (await Statuses())[1]);

            // The last word of Server.Issue's reply is the booking code, which the list then shows
            // after the total.
            string kode = Server.Issue(id).Split(' ').Last();
            Assert.Equal(id + " Issud E-Ticket Issud" + total + " " + kode, (await Statuses())[1]);
        }

        [Fact]
        public async Task BookingListLeavesOutAFileThatStaysUnreadableAndIsEmptyWithoutTheServer()
        {
            string id = Book();
            string file = await Engine.DownloadWebServer("booking/read", id + ".txt");
            // A bare 1 inserted at the start of the dtDT array stops the "1" copy from reading as
            // tables. The server's "true" answer shows that the upload itself succeeded.
            var upload = await new HttpClient().PostAsync(mSettings.mWebServer + "booking/1" + id + ".txt", new StringContent(file.Replace("\"dtDT\":[", "\"dtDT\":[1,")));
            Assert.Equal("true", await upload.Content.ReadAsStringAsync());

            // The unreadable copy is left out, and the original still lists with a Booking status.
            Assert.StartsWith(id + " Booking", Assert.Single(await Statuses()));

            // With the server down, the list comes back empty rather than failing.
            Server.Stop();
            Assert.Empty(await Statuses());
        }

        static string[] Rows(DataSet file)
        {
            // Gives one string per passenger per leg, in table order, in the form "name on item:
            // from > to".
            return file.Tables["dtDT"].Rows.Cast<DataRow>()
                .Select(row => row["Nama1"] + " on " + row["ID_RS_Detail_Item"] + ": " + row["Alamat1"] + " > " + row["Alamat2"]).ToArray();
        }

        static async Task<string[]> Statuses()
        {
            // Trim drops the trailing space left when KodeBooking is still empty before issue.
            return (await new BookingHistory().GetBookingData())
                .Select(item => string.Join(" ", item.BookingData.ID_Booking, item.BookingStatus.Status, item.BookingStatus.StatusDesc, item.BookingData.TotalTarif, item.BookingData.KodeBooking).Trim())
                .ToArray();
        }
    }
}
