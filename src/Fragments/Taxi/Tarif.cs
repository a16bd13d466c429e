/*
 * Prices a taxi booking as tariff lines: one per leg, each the passenger count times that leg's
 * per-seat tarif, then a Difference line subtracted from the total. GetTarif resets the shared
 * line index and total, fills the array in order and returns it with the total.
 */
namespace PELDERIX.Mobile.Fragments.Taxi
{
    using PELDERIX.Mobile.Base;
    using Base;

    public class Tarif
    {
        private Base.TaxiFind mTaxiFind;
        private TaxiResultSelected mTaxiResultSelected;
        private TaxiTarif[] mTaxiTarifColl = new TaxiTarif[0];
        public double mTotTarif;
        private int iTarif;

        public Tarif(Base.TaxiFind taxiFind, TaxiResultSelected taxiResultSelected)
        {
            mTaxiFind = taxiFind;
            mTaxiResultSelected = taxiResultSelected;
        }
        public object[] GetTarif(double tarifDiff)
        {
            mTotTarif = 0;
            iTarif = 0;

            int max = 1; //Max Tarif
            if (mTaxiFind.IsRoundTrip)
            {
                max++;
            }

            // One slot per leg plus one for Difference: 2 for one-way, 3 for a round trip.
            mTaxiTarifColl = new TaxiTarif[max + 1]; //+Tambahan

            Base.TaxiResult result = mTaxiResultSelected.TaxiResult1;
            string dari = mTaxiFind.Id_From_Kode;
            string ke = mTaxiFind.Id_To_Kode;
            string tarifName = dari + " - " + ke;
            mTotTarif += AddTarif(result, tarifName);

            if (mTaxiFind.IsRoundTrip)
            {
                result = mTaxiResultSelected.TaxiResult2;
                tarifName = ke + " - " + dari;
                mTotTarif += AddTarif(result, tarifName);
            }

            // Three passengers at 150000 on both legs give 450000 twice, 900000, and a diff of 37
            // leaves 899963.
            mTotTarif -= AddTarifDiff(tarifDiff);
            
            Engine.SetProgress("#IsRoundTrip : " + mTaxiFind.IsRoundTrip);
            Engine.SetProgress("#TotalTarif : " + mTotTarif.ToString("#,##0"));

            return new object[] { mTaxiTarifColl, mTotTarif };
        }
        private double AddTarif(Base.TaxiResult taxiResult, string rute)
        {
            double tarifTanpaPajak = 0;

            int totPassenger = mTaxiFind.TotPassenger;
            double tarif = taxiResult.Tarif;

            double tarifxPenumpang = totPassenger * tarif;
            string tarifName = "Taxi Regular " + rute;
            // Reads like "3 x @150,000,-", with grouping set by the current culture.
            string tarifDesc = totPassenger.ToString().Trim() + " x @" + tarif.ToString("#,##0") + ",-";

            // iTarif is the next free slot, shared with AddTarifDiff; the line number is the slot
            // plus one.
            mTaxiTarifColl[iTarif] = AddTarif(iTarif + 1, tarifName, tarifDesc, tarifxPenumpang);

            var totTarif = tarifTanpaPajak + tarifxPenumpang; 
            iTarif++;

            return totTarif;
        }
        private TaxiTarif AddTarif(int no, string tarifName, string tarifDesc, double tarif)
        {
            TaxiTarif taxiTarif = new TaxiTarif();
            taxiTarif.No = no;
            taxiTarif.TarifName = tarifName;
            taxiTarif.TarifDesc = tarifDesc;
            taxiTarif.Tarif = tarif;

            return taxiTarif;
        }
        private double AddTarifDiff(double tarifDiff)
        {
            // A zero diff is swapped for Engine.GetRandom(2) converted to double.
            if (tarifDiff == 0)
            {
                tarifDiff = System.Convert.ToDouble(Engine.GetRandom(2));
            }
            // Stored as a negative line but returned positive, and the caller subtracts it.
            mTaxiTarifColl[iTarif] = AddTarif(iTarif + 1, "Difference", "For Transfer Check", -tarifDiff);

            return tarifDiff;
        }
    }
}
