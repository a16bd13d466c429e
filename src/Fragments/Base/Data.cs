/*
 * Field-only record types. DataArea, DataBank, DataGender and DataPaymentType are the shapes of
 * mSettings' reference lists. The last two are the rows that SQL's booking calls deserialize from
 * the server's JSON with Json.NET, which matches fields to JSON properties by name.
 */
using System;

namespace PELDERIX.Mobile.Fragments.Base
{
    public class DataArea
    {
        public string Id_Area;
        public string Kode;
        public string Area;
        public string Keterangan;
    }

    public class DataBank
    {
        public string Id_Payment_Type;
        public string Id_Bank;
        public string Bank;
        public string NoRekening;
        public string Pemilik;
    }

    public class DataGender
    {
        public string Id_Gender;
        public string Gender;
        public string Keterangan;
    }

    public class DataPaymentType
    {
        public string Id_Payment_Type;
        public string Nama;
        public string Keterangan;
    }

    /// <summary>
    /// One booking as the server's history holds it; SQL.GetBookingStatus returns the same rows.
    /// </summary>
    public class DataBookingHistory
    {
        public string ID_Booking;
        public string ID_Status;
        public string KodeBooking;
        /// <summary>
        /// When a row has no such property, Json.NET leaves this field at DateTime.MinValue.
        /// </summary>
        public DateTime TglApproveLimit;
    }

    public class DataBookingKode
    {
        public string KodeBooking;
    }
}
