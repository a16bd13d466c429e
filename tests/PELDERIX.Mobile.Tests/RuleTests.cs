/*
 * Checks rules of the app directly on its classes rather than through its screens: the fare lines
 * and total that Tarif builds from a search and the chosen taxis, which payment types the adapter
 * shows for the account's flags, and how TimeLimit raises its tick and end events. Each test still
 * starts from PhoneTest, since the adapter and text views need Phone.Top as their context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.Widget;
using PELDERIX.Mobile.Adapter;
using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Fragments.Taxi.Base;
using Xunit;

using Tarif = PELDERIX.Mobile.Fragments.Taxi.Tarif;

namespace PELDERIX.Mobile.Tests
{
    public class RuleTests : PhoneTest
    {
        [Fact]
        public void TarifOneWayTakesTheGivenDifferenceOff()
        {
            // Two passengers at 150,000 give 300,000; the difference of 37 comes back as a
            // negative line, so the total in slot 1 is 300000 - 37 = 299963.
            object[] tarif = GetTarif(false, 37);

            Assert.Equal(new[] { "1 Taxi Regular BDR - TRS: 2 x @150,000,- = 300000", "2 Difference: For Transfer Check = -37" }, Lines(tarif));
            Assert.Equal(299963.0, (double)tarif[1]);
        }

        [Fact]
        public void TarifRoundTripAddsTheReturnLegAndARandomDifferenceForZero()
        {
            object[] tarif = GetTarif(true, 0);
            // With a difference of 0 the tarif picks its own amount; the third line holds it as a
            // negative fare, so negating it gives the amount, which must fall in 10 to 99.
            double diff = -((TaxiTarif[])tarif[0])[2].Tarif;

            Assert.InRange(diff, 10, 99);
            Assert.Equal(new[]
            {
                "1 Taxi Regular BDR - TRS: 2 x @150,000,- = 300000",
                "2 Taxi Regular TRS - BDR: 2 x @120,000,- = 240000",
                "3 Difference: For Transfer Check = " + -diff
            }, Lines(tarif));
            // The return leg is priced from TaxiResult2 at 120,000, so 2 x 150,000 + 2 x 120,000 =
            // 540,000 before the difference comes off.
            Assert.Equal(540000 - diff, (double)tarif[1]);
        }

        [Fact]
        public void PaymentTypesLeaveOutWhatTheAccountDisallowsAndKeepIdsTrimmed()
        {
            // The flags live on mAccount beyond this test, so they are saved and put back in
            // finally even when an assertion fails.
            bool isAllowCash = mAccount.IsAllowCash, isAllowCredit = mAccount.IsAllowCredit;
            try
            {
                // With cash off id 2 is left out, with credit off id 3; id 1 stays in both cases.
                Assert.Equal("1 3", PaymentTypeIds(false, true));
                Assert.Equal("1 2", PaymentTypeIds(true, false));
            }
            finally
            {
                mAccount.IsAllowCash = isAllowCash;
                mAccount.IsAllowCredit = isAllowCredit;
            }
        }

        [Fact]
        public void TimeLimitTicksThenEndsUnsuccessfullyWhenTheLimitPasses()
        {
            var txtLimit = new TextView(Phone.Top);
            Countdown(txtLimit, 2.5);
            Thread.Sleep(4500);

            // A 2.5 second limit, watched for 4.5 seconds, ticks at 00:01 and 00:00 and then ends
            // with false and the message Time limit end !.
            Assert.Equal("00:01 00:00 False Time limit end !", txtLimit.Text);
        }

        [Fact]
        public void TimeLimitStopEndsWithTheGivenResultAndDestroyRaisesNothing()
        {
            TextView txtStopped = new TextView(Phone.Top), txtDestroyed = new TextView(Phone.Top);
            // The text shows the end event with the given result and message and no tick, so
            // stopping also ends the ticks.
            Countdown(txtStopped, 3600).Stop(true, "Booking successfull !");
            // Destroy raises neither event, so this text stays empty.
            Countdown(txtDestroyed, 3600).Destroy();
            // The wait is longer than the one-second gap between ticks seen in the test above, so
            // a timer still running would show in the text.
            Thread.Sleep(1500);

            Assert.Equal("True Booking successfull !", txtStopped.Text);
            Assert.Equal("", txtDestroyed.Text);
        }

        static object[] GetTarif(bool isRoundTrip, double tarifDiff)
        {
            // BDR and TRS name the legs in the line texts, BDR - TRS out and TRS - BDR back;
            // TotPassenger is the 2 in each line.
            var taxiFind = new TaxiFind() { IsRoundTrip = isRoundTrip, Id_From_Kode = "BDR", Id_To_Kode = "TRS", TotPassenger = 2 };
            var selected = new TaxiResultSelected() { TaxiResult1 = new TaxiResult() { Tarif = 150000 }, TaxiResult2 = new TaxiResult() { Tarif = 120000 } };
            return new Tarif(taxiFind, selected).GetTarif(tarifDiff);
        }

        static string[] Lines(object[] tarif)
        {
            // Each line is flattened to number, name, description and fare, so a whole tarif
            // compares as one string array.
            return ((TaxiTarif[])tarif[0]).Select(line => line.No + " " + line.TarifName + ": " + line.TarifDesc + " = " + line.Tarif).ToArray();
        }

        string PaymentTypeIds(bool isAllowCash, bool isAllowCredit)
        {
            mAccount.IsAllowCash = isAllowCash;
            mAccount.IsAllowCredit = isAllowCredit;
            // The first id carries spaces, so the expected strings also show that the adapter
            // trims ids before showing them.
            var types = new List<DataPaymentType>()
            {
                new DataPaymentType() { Id_Payment_Type = " 1 " },
                new DataPaymentType() { Id_Payment_Type = "2" },
                new DataPaymentType() { Id_Payment_Type = "3" }
            };
            var adapter = new AdapterPaymentType(Phone.Top, types);
            // Reads the id text each row shows, so the result lists the shown types in order,
            // joined by spaces.
            return string.Join(" ", Enumerable.Range(0, adapter.Count)
                .Select(i => adapter.GetView(i, null, null).FindViewById<TextView>(Resource.Id.item_sale_tanggal).Text));
        }

        static TimeLimit Countdown(TextView txtLimit, double seconds)
        {
            var timeLimit = new TimeLimit();
            // The handlers append to the text view handed to Load, so the text records each tick's
            // remaining time and then the result and message.
            timeLimit.OnLimitTick += (limit, txt, left) => txt.Text += left + " ";
            timeLimit.OnLimitEnd += (limit, txt, success, msg) => txt.Text += success + " " + msg;
            timeLimit.Load(DateTime.Now.AddSeconds(seconds), txtLimit);
            return timeLimit;
        }
    }
}
