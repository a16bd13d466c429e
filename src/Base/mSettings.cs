/*
 * Holds the reference lists and the web server's address as public static fields that can be
 * changed at run time, so every screen shares one copy. Engine.GetArea and Engine.GetGender search
 * mDataArea and mDataGender by id. SQL.Send trims any trailing slash from mWebServer and then
 * appends each route to it.
 */
using System.Collections.Generic;

using PELDERIX.Mobile.Fragments.Base;

namespace PELDERIX.Mobile.Base
{
    /// <summary>
    /// The reference lists the app ships with, and the address of the company's web server.
    /// </summary>
    public static class mSettings
    {
        /// <summary>
        /// The web server's base address. The default is this machine, at the port the web server
        /// stand-in (stubs/WebServer) listens on.
        /// </summary>
        public static string mWebServer = "http://localhost:5080/";

        /// <summary>
        /// Engine.GetArea finds an area by Id_Area with List.Find, so it returns null for an id
        /// that is not listed, and only the first match when an id appears twice.
        /// </summary>
        public static List<DataArea> mDataArea = new List<DataArea>()
        {
            new DataArea() { Id_Area = "AR-00000", Kode = "BDR", Area = "Bandara", Keterangan = "Bandar udara" },
            new DataArea() { Id_Area = "AR-00001", Kode = "PKT", Area = "Pusat Kota", Keterangan = "Alun-alun kota" },
            new DataArea() { Id_Area = "AR-00002", Kode = "TRU", Area = "Terminal Utara", Keterangan = "Terminal bus utara" },
            new DataArea() { Id_Area = "AR-00003", Kode = "TRS", Area = "Terminal Selatan", Keterangan = "Terminal bus selatan" },
            new DataArea() { Id_Area = "AR-00004", Kode = "STS", Area = "Stasiun", Keterangan = "Stasiun kereta api" }
        };

        /// <summary>
        /// Every bank here carries Id_Payment_Type "1", which is the id of TRANSFER in
        /// mDataPaymentType below.
        /// </summary>
        public static List<DataBank> mDataBank = new List<DataBank>()
        {
            new DataBank() { Id_Payment_Type = "1", Id_Bank = "BK-001", Bank = "Bank BCA", NoRekening = "123-456-7890", Pemilik = "PT Shuttle Taxi" },
            new DataBank() { Id_Payment_Type = "1", Id_Bank = "BK-002", Bank = "Bank Mandiri", NoRekening = "987-654-3210", Pemilik = "PT Shuttle Taxi" },
            new DataBank() { Id_Payment_Type = "1", Id_Bank = "BK-003", Bank = "Bank BNI", NoRekening = "555-010-2020", Pemilik = "PT Shuttle Taxi" }
        };

        /// <summary>
        /// Engine.GetGender finds an entry by Id_Gender and returns null for an id that is not
        /// listed.
        /// </summary>
        public static List<DataGender> mDataGender = new List<DataGender>()
        {
            new DataGender() { Id_Gender = "1", Gender = "Tn.", Keterangan = "Tuan" },
            new DataGender() { Id_Gender = "2", Gender = "Ny.", Keterangan = "Nyonya" },
            new DataGender() { Id_Gender = "3", Gender = "Nn.", Keterangan = "Nona" }
        };

        /// <summary>
        /// The ids are strings and are compared as text, so "1" and "01" do not match.
        /// </summary>
        public static List<DataPaymentType> mDataPaymentType = new List<DataPaymentType>()
        {
            new DataPaymentType() { Id_Payment_Type = "1", Nama = "TRANSFER", Keterangan = "Transfer ke rekening bank" },
            new DataPaymentType() { Id_Payment_Type = "2", Nama = "CASH", Keterangan = "Bayar tunai ke driver" },
            new DataPaymentType() { Id_Payment_Type = "3", Nama = "KREDIT", Keterangan = "Tagihan ke akun perusahaan" }
        };
    }
}
