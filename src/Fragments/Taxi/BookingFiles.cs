/*
 * Rebuilds saved taxi bookings from the server history and from local copies of their uploaded
 * files. DownloadBooking fetches the history and keeps each booking's file in a Booking folder,
 * downloading only files that are missing or unreadable. It reads each file into a DataSet held in
 * a BookingFiles entry. GetBookingData then turns every readable booking with status 1, 2 or 3
 * into a TaxiBookingList, rebuilding search, legs, passengers and tariff lines from the header and
 * detail tables. It also adjusts the status for deadlines that have passed.
 */
namespace PELDERIX.Mobile.Booking
{
    using PELDERIX.Mobile.Base;
    using PELDERIX.Mobile.Fragments.Base;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Threading.Tasks;
    using System.IO;
    using Android.Util;
    using PELDERIX.Mobile.Fragments.Taxi.Base;

    public class BookingHistory
    {
        /// <summary>
        /// Null before the first download and after any failure; otherwise one entry per history
        /// row, in history order.
        /// </summary>
        public BookingFiles[] mBookingFilesColl;
        /// <summary>
        /// Server history from the last download, searched by GetBookingHistory.
        /// </summary>
        public List<DataBookingHistory> mBookingHistory;

        /// <summary>
        /// Linear search that returns the first entry with that ID, or null.
        /// </summary>
        private DataBookingHistory GetBookingHistory(string id_booking)
        {
            for (int i = 0; i < mBookingHistory.Count; i++)
            {
                if (mBookingHistory[i].ID_Booking != id_booking)
                {
                    continue;
                }

                return mBookingHistory[i];
            }

            return null;
        }

        /// <summary>
        /// Every call fetches the history again and rereads every file.
        /// </summary>
        public async Task DownloadBooking()
        {
            mBookingFilesColl = null;

            try
            {
                // Files live in a Booking folder under mAccount.GetFolderDef(), created on first
                // use.
                string folderBooking = Path.Combine(mAccount.GetFolderDef(), "Booking");
                DirectoryInfo di = new DirectoryInfo(folderBooking);
                if (!di.Exists)
                {
                    di.Create();
                }
                mBookingFilesColl = null;
                // A null history returns with mBookingFilesColl still null, which GetBookingData
                // treats as no bookings.
                mBookingHistory = await SQL.GetBookingHistory("");
                if (mBookingHistory == null)
                {
                    return;
                }

                //Download booking yang belum ada
                for (int i = 0; i < mBookingHistory.Count; i++)
                {
                    // Files are named by booking ID plus ".txt", the name GenerateBooking uploads
                    // under; a file already present is not fetched again, and status always comes
                    // from the history, not the file.
                    var filename = mBookingHistory[i].ID_Booking + ".txt";
                    var pathFilename = Path.Combine(folderBooking, filename);
                    if (File.Exists(pathFilename))
                    {
                        continue;
                    }

                    await DownloadBooking(filename, folderBooking);
                }

                //Persiapan
                int index = 0;
                // Sized to the history so index matches i; every history row gets an entry,
                // readable or not.
                mBookingFilesColl = new BookingFiles[mBookingHistory.Count];

                //Signin booking yang ada
                for (int i = 0; i < mBookingHistory.Count; i++)
                {
                    string filename = mBookingHistory[i].ID_Booking + ".txt";

                    //Read booking yg ada
                    Engine.SetProgress("#ReadBooking...: " + filename);
                    DataSet ds = mAccount.Read(folderBooking, filename);

                    // A file that cannot be read is downloaded again once and read again; if it
                    // still fails, Ds stays null and GetBookingData leaves that entry out.
                    if (ds == null)
                    {
                        //Download kalo booking yg ada di folder gak berhasil di read
                        //(mungkin file rusak/error)
                        await DownloadBooking(filename, folderBooking);

                        //di read file
                        ds = mAccount.Read(folderBooking, filename);
                    }

                    BookingFiles bookingFiles = new BookingFiles();
                    // The ID is taken back from the file name.
                    bookingFiles.ID_Booking = filename.Replace(".txt", "");
                    bookingFiles.Ds = ds;

                    mBookingFilesColl[index] = bookingFiles;
                    index++;
                }
            }
            catch
            {
                // Any exception, from the folder, the query or a download, drops the whole file
                // list.
                mBookingFilesColl = null;
            }
        }

        private async Task DownloadBooking(string filename, string folder)
        {
            // The JSON text is saved as is; the save result is only logged and not returned, so
            // callers find out only when they read the file.
            Engine.SetProgress("#Download...: " + filename);
            string json = await Engine.DownloadWebServer("booking/read", filename);

            bool ok = mAccount.Save(folder, filename, json);
            Engine.SetProgress("#Download...: " + filename + " (" + ok.ToString() + ")");
        }

        /// <summary>
        /// Downloads and reads everything first, then builds one TaxiBookingList per usable
        /// booking, in history order.
        /// </summary>
        public async Task<TaxiBookingList[]> GetBookingData()
        {
            await DownloadBooking();

            string id_bookingColl = "";

            var bookingListArr = new System.Collections.ArrayList();

            // DownloadBooking leaves mBookingFilesColl null on any failure, such as a history that
            // can't be had, which gives an empty list.
            if (mBookingFilesColl == null)
                return new TaxiBookingList[0];

            for (int i = 0; i < mBookingFilesColl.Length; i++)
            {
                BookingFiles bookingFiles = mBookingFilesColl[i];
                // A file that stays unreadable is left out, so the other bookings are still
                // listed.
                if (bookingFiles.Ds == null)
                    continue;
                string id_booking = bookingFiles.ID_Booking;

                string kodeBooking = "";

                TaxiBookingStatus bookingStatus = new TaxiBookingStatus();

                DateTime tglLimitApprove = DateTime.Now;
                // Status comes from the server history, not the file: "3" adds the booking code,
                // "2" the approval deadline, "1" neither, and any other status leaves the booking
                // out; for "1" and "3" tglLimitApprove stays the current time.
                DataBookingHistory bookingHistory = GetBookingHistory(id_booking);
                if (bookingHistory.ID_Status == "3")
                {
                    //Status : Issued, Waiting goes to the branch
                    bookingStatus.Status = TaxiBookingStatus.StatusEnum.Issud;
                    bookingStatus.StatusDesc = "E-Ticket Issud";
                    kodeBooking = bookingHistory.KodeBooking;
                }
                else if (bookingHistory.ID_Status == "2")
                {
                    //Status = Approved, Waiting Tiket
                    tglLimitApprove = bookingHistory.TglApproveLimit;

                    bookingStatus.Status = TaxiBookingStatus.StatusEnum.Payment;
                    bookingStatus.StatusDesc = "Waiting Ticket";
                }
                else if (bookingHistory.ID_Status == "1")
                {
                    //Status : Booking(no confirm), Waiting Payment
                    bookingStatus.Status = TaxiBookingStatus.StatusEnum.Booking;
                    bookingStatus.StatusDesc = "Waiting Payment";
                }
                else
                {
                    continue;
                }

                TaxiBookingList bookingList = new TaxiBookingList();
                bookingList.BookingStatus = bookingStatus;

                // May change bookingList.BookingStatus before returning, when a deadline has
                // passed.
                TaxiBooking bookingData = await GetBookingData(id_booking, kodeBooking, tglLimitApprove, bookingList, bookingFiles);
                bookingList.BookingData = bookingData;
                bookingListArr.Add(bookingList);

                id_bookingColl = id_bookingColl + ";" + id_booking;
            }

            // Copies the untyped list into the typed array that is returned.
            TaxiBookingList[] bookingListColl = new TaxiBookingList[bookingListArr.Count];
            for (int i = 0; i < bookingListArr.Count; i++)
            {
                TaxiBookingList bookingList = (TaxiBookingList)bookingListArr[i];
                bookingListColl[i] = bookingList;
            }

            return bookingListColl;
        }
        /// <summary>
        /// Expects the layout GenerateBooking uploads: a single header row and per-leg passenger
        /// rows.
        /// </summary>
        public async Task<TaxiBooking> GetBookingData(string id_booking, string kodeBooking, DateTime tglLimitApprove, TaxiBookingList bookingList, BookingFiles bookingFiles)
        {
            TaxiBooking booking = new TaxiBooking();
            DataSet ds = bookingFiles.Ds;
            // Tables are taken by position, header first, matching the order GenerateBooking
            // uploads them in.
            DataTable dtHD = ds.Tables[0];
            DataTable dtDT = ds.Tables[1];

            //Add Field ID_SI
            dtDT.Columns.Add("ID_SI");

            //-----------------------------------------------------------
            //TaxiFind
            DataRow rowHD = dtHD.DefaultView[0].Row;

            bool IsRoundTrip = Engine.ToBoolean(rowHD["IsRoundTrip"].ToString().Trim());

            string id_from = rowHD["ID_From"].ToString().Trim();
            // Area names and codes come from Engine.GetArea by ID; the codes are upper-cased and
            // later name the tariff lines.
            DataArea dataArea1 = Engine.GetArea(id_from);

            string id_to = rowHD["ID_To"].ToString().Trim();
            DataArea dataArea2 = Engine.GetArea(id_to);

            string id_vehicle_type = rowHD["ID_Vehicle_Type"].ToString().Trim();

            int totAdult = Engine.ToInt(rowHD["TotAdult"].ToString().Trim());
            int totChildren = Engine.ToInt(rowHD["TotChildren"].ToString().Trim());
            int totInfants = Engine.ToInt(rowHD["TotInfants"].ToString().Trim());
            int totPassenger = Engine.ToInt(rowHD["TotPassenger"].ToString().Trim());

            double total = Engine.ToDouble(rowHD["Total"].ToString().Trim());

            //HD
            DateTime tglLimit = Engine.ToDateTime(rowHD["TglLimit"]);

            // A booking still waiting for payment whose TglLimit has passed becomes Expired; an
            // approved booking past its approval deadline keeps Payment status and only gets a new
            // description.
            if (bookingList.BookingStatus.Status == TaxiBookingStatus.StatusEnum.Booking)
            {
                if (tglLimit < DateTime.Now)
                {
                    bookingList.BookingStatus.Status = TaxiBookingStatus.StatusEnum.Expired;
                    bookingList.BookingStatus.StatusDesc = "Booking Expired";
                }
            }
            else if (bookingList.BookingStatus.Status == TaxiBookingStatus.StatusEnum.Payment)
            {
                if (tglLimitApprove < DateTime.Now)
                {
                    bookingList.BookingStatus.StatusDesc = "Limit approve end, please contact operator.";
                }
            }

            string rute1 = rowHD["Rute1"].ToString().Trim();
            string driver1 = rowHD["Driver1"].ToString().Trim();
            string vehicle1 = rowHD["Vehicle1"].ToString().Trim();
            string platNo1 = rowHD["PlatNo1"].ToString().Trim();
            DateTime tgl1 = Engine.ToDateTime(rowHD["Tgl1"]);
            DateTime jam1 = Engine.ToDateTime(rowHD["Jam1"]);
            double total1 = Engine.ToDouble(rowHD["Total1"]);

            //Tarif Diff >> Tarif Manual Sementara, krn info tarif yg belum diparse (di hardcode)
            double totalDiff = Engine.ToDouble(rowHD["TotalDiff"]);
            // The Difference line is written as a negative amount by Tarif, so it is turned
            // positive here: -37 becomes 37, and GetTarif below makes it a -37 line again and
            // subtracts 37.
            if (totalDiff < 0)
            {
                totalDiff = totalDiff * -1;
            }

            string id_rs_detail_item1 = rowHD["ID_RS_Detail_Item1"].ToString().Trim();

            string rute2 = "";
            string driver2 = "";
            string vehicle2 = "";
            string platNo2 = "";
            DateTime tgl2 = tgl1;
            DateTime jam2 = jam1;
            double total2 = 0;

            string id_rs_detail_item2 = rowHD["ID_RS_Detail_Item2"].ToString().Trim();
            // Leg-2 values are read only when its ID is neither empty nor "0"; otherwise the
            // second leg copies leg 1's date and time, with empty texts and a zero total.
            if (id_rs_detail_item2 != "" && id_rs_detail_item2 != "0")
            {
                rute2 = rowHD["Rute2"].ToString().Trim();
                driver2 = rowHD["Driver2"].ToString().Trim();
                vehicle2 = rowHD["Vehicle2"].ToString().Trim();
                platNo2 = rowHD["PlatNo2"].ToString().Trim();
                tgl2 = Engine.ToDateTime(rowHD["Tgl2"]);
                jam2 = Engine.ToDateTime(rowHD["Jam2"]);
                total2 = Engine.ToDouble(rowHD["Total2"]);
            }

            TaxiFind taxiFind = new TaxiFind();
            taxiFind.IsRoundTrip = IsRoundTrip;

            taxiFind.Date1 = tgl1;
            taxiFind.Date2 = tgl2;
            taxiFind.DatePrev1 = Engine.GetDateFormat(tgl1);
            taxiFind.DatePrev2 = Engine.GetDateFormat(tgl2);

            taxiFind.Id_From = id_from;
            taxiFind.Id_To = id_to;
            taxiFind.From = dataArea1.Area;
            taxiFind.To = dataArea2.Area;
            taxiFind.Id_From_Kode = dataArea1.Kode.ToUpper();
            taxiFind.Id_To_Kode = dataArea2.Kode.ToUpper();

            taxiFind.TotAdult = totAdult;
            taxiFind.TotChildren = totChildren;
            taxiFind.TotInfants = totInfants;
            taxiFind.TotPassenger = totPassenger;
            taxiFind.ID_Vehicle_Type = id_vehicle_type;

            //TaxiResultSelected
            TaxiResult taxiRes1 = GetTaxiResult(jam1, driver1, vehicle1, platNo1, total1, id_rs_detail_item1);
            // A second TaxiResult is built even for a one-way booking, carrying those
            // placeholders.
            TaxiResult taxiRes2 = GetTaxiResult(jam2, driver2, vehicle2, platNo2, total2, id_rs_detail_item2);

            TaxiResultSelected taxiResultSelected = new TaxiResultSelected();
            taxiResultSelected.TaxiResult1 = taxiRes1;
            taxiResultSelected.TaxiResult2 = taxiRes2;

            //TaxiPassenger
            TaxiPassenger[] taxiPassengerColl = GetTaxiPassenger(dtDT, id_rs_detail_item1);

            //TaxiTarif
            object[] arTarifData = GetTaxiTarif(taxiFind, taxiResultSelected, totalDiff);
            // Tariff lines and their total are recomputed from the legs and passenger count rather
            // than read from the header totals.
            TaxiTarif[] taxiTarifColl = (TaxiTarif[])arTarifData[0];
            double totTarif = (double)arTarifData[1];

            //TaxiBook
            booking.TaxiFind = taxiFind;
            booking.TaxiResultSelected = taxiResultSelected;
            booking.TaxiPassengerColl = taxiPassengerColl;
            booking.TaxiTarifColl = taxiTarifColl;

            booking.ID_Booking = id_booking;
            booking.KodeBooking = kodeBooking;
            booking.TglLimit = tglLimit;
            booking.TglLimitApprove = tglLimitApprove;
            booking.TotalTarif = totTarif;
            booking.TotalTarifDiff = totalDiff;
            
            return booking;
        }

        /// <summary>
        /// Reads only rows tagged with the given leg ID, doubling any single quote in the filter
        /// and treating null as empty; the caller passes the departure ID, so return addresses are
        /// leg 1's pickup and destination swapped rather than read from return-leg rows.
        /// </summary>
        private TaxiPassenger[] GetTaxiPassenger(DataTable dtDT, string id_rs_detail_item)
        {
            DataRow[] arrPassengers = dtDT.Select("ID_RS_Detail_Item = '" + (id_rs_detail_item ?? "").Replace("'", "''") + "'");

            TaxiPassenger[] taxiPassengerColl = new TaxiPassenger[arrPassengers.Length];
            for (int i = 0; i < arrPassengers.Length; i++)
            {
                DataRow rowPassenger = arrPassengers[i];

                string alamatJemput1 = rowPassenger["Alamat1"].ToString().Trim();
                string alamatTujuan1 = rowPassenger["Alamat2"].ToString().Trim();

                TaxiPassenger passenger = new TaxiPassenger();
                // Numbered from 1 in row order.
                passenger.No = i + 1;
                passenger.ID_Gender = rowPassenger["ID_Gender"].ToString().Trim();
                passenger.Nama = rowPassenger["Nama1"].ToString().Trim();
                passenger.Tlp = rowPassenger["Tlp1"].ToString().Trim();

                passenger.AlamatJemput1 = alamatJemput1;
                passenger.AlamatTujuan1 = alamatTujuan1;
                try
                {
                    // If conversion throws, the property keeps its initial value and reading goes
                    // on.
                    passenger.JamBandara1 = Engine.ToDateTime(rowPassenger["JamBandara1"]);
                }
                catch
                {
                    //jam gak ada
                }

                // Balik
                passenger.AlamatJemput2 = alamatTujuan1;
                passenger.AlamatTujuan2 = alamatJemput1;
                try
                {
                    passenger.JamBandara2 = Engine.ToDateTime(rowPassenger["JamBandara2"]);
                }
                catch
                {
                    //jam gak ada
                }

                taxiPassengerColl[i] = passenger;
            }

            return taxiPassengerColl;
        }
        /// <summary>
        /// Returns GetTarif's pair unchanged: the TaxiTarif array, then the total as a double.
        /// </summary>
        private object[] GetTaxiTarif(TaxiFind taxiFind, TaxiResultSelected taxiResultSelected, double tarifDiff)
        {
            Fragments.Taxi.Tarif tarif = new Fragments.Taxi.Tarif(taxiFind, taxiResultSelected);
            return tarif.GetTarif(tarifDiff);
        }
        /// <summary>
        /// Only the stored header values are set; other TaxiResult members keep their defaults.
        /// </summary>
        private TaxiResult GetTaxiResult(DateTime jamBerangkat, string driver, string vehicle, string platNo, double total, string id_rs_detail_item)
        {
            TaxiResult taxiResult = new TaxiResult();
            taxiResult.Id_RS_Detail_Item = id_rs_detail_item;
            taxiResult.JamBerangkat = jamBerangkat;
            taxiResult.Driver = driver;
            taxiResult.Vehicle = vehicle;
            taxiResult.PlatNo = platNo;
            taxiResult.Tarif = total;

            return taxiResult;
        }
    }


    /// <summary>
    /// Ds is null when the file could not be read even after a fresh download.
    /// </summary>
    public class BookingFiles
    {
        public string ID_Booking;
        public DataSet Ds;
    }
}
