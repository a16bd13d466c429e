/*
 * Field-only classes that carry one booking between screens. TaxiFind is the search, TaxiResult is
 * one departure that SQL.FindTicket fills by name from the server's JSON, and TaxiResultSelected
 * holds two chosen departures. TaxiBooking ties these to the passengers, the price lines and the
 * booking's code and limits, and TaxiBookingList pairs a booking with its status. None of them
 * holds logic.
 */
using System;

namespace PELDERIX.Mobile.Fragments.Taxi.Base
{
    /// <summary>
    /// The search the user made on TaxiFind.
    /// </summary>
    public class TaxiFind
    {
        public bool IsRoundTrip;
        public DateTime Date1;
        public DateTime Date2;
        public string DatePrev1;
        public string DatePrev2;
        public string From;
        public string To;
        public string Id_From;
        public string Id_To;
        public string Id_From_Kode;
        public string Id_To_Kode;
        public int TotAdult;
        public int TotChildren;
        public int TotInfants;
        /// <summary>
        /// Nothing here sums TotAdult, TotChildren and TotInfants into this field, so whoever fills
        /// it must keep the four in step.
        /// </summary>
        public int TotPassenger;
        public string ID_Vehicle_Type;
    }

    /// <summary>
    /// One departure found by SQL.FindTicket.
    /// </summary>
    public class TaxiResult
    {
        public string Id_RS_Detail_Item;
        public DateTime JamBerangkat;
        public string Driver;
        public string Vehicle;
        public string PlatNo;
        public double Tarif;
        public double TarifNormal;
    }

    public class TaxiResultSelected
    {
        public TaxiResult TaxiResult1;
        public TaxiResult TaxiResult2;
    }

    public class TaxiPassenger
    {
        public int No;
        public string ID_Gender;
        public string Nama;
        public string Tlp;
        public string AlamatJemput1;
        public string AlamatTujuan1;
        public string AlamatJemput2;
        public string AlamatTujuan2;
        public DateTime JamBandara1;
        public DateTime JamBandara2;
        public bool IsValid;
    }

    public class TaxiTarif
    {
        public int No;
        public string TarifName;
        public string TarifDesc;
        public double Tarif;
    }

    public class TaxiBooking
    {
        public TaxiFind TaxiFind;
        public TaxiResultSelected TaxiResultSelected;
        public TaxiPassenger[] TaxiPassengerColl;
        public TaxiTarif[] TaxiTarifColl;
        public string ID_Booking;
        public string KodeBooking;
        public DateTime TglLimit;
        public DateTime TglLimitApprove;
        /// <summary>
        /// Both totals are stored rather than derived from TaxiTarifColl, so they must be updated
        /// whenever the price lines change.
        /// </summary>
        public double TotalTarif;
        public double TotalTarifDiff;
    }

    public class TaxiBookingList
    {
        public TaxiBookingStatus BookingStatus;
        public TaxiBooking BookingData;
    }

    public class TaxiBookingStatus
    {
        public StatusEnum Status;
        public string StatusDesc;

        public enum StatusEnum
        {
            /// <summary>
            /// The members take the values 0 to 3 in declaration order, so reordering them changes
            /// any number already stored or sent.
            /// </summary>
            Booking, Payment, Issud, Expired
        }
    }
}
