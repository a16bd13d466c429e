/*
 * Creates a taxi booking on the server and then watches its status until it is settled.
 * GenerateBooking gathers the search, the selected legs, the passengers and the tariff lines into
 * one TaxiBooking. It turns them into a one-row header table and a per-passenger detail table,
 * then uploads both under a new booking ID. After a successful upload, a TimeLimit with a
 * ten-minute deadline drives two callbacks. BookingTick polls the server status, and BookingEnd
 * closes the progress dialog, opens payment or shows a message, and raises OnResult.
 */
namespace PELDERIX.Mobile.Fragments.Taxi
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Support.V4.App;
    using Android.Support.V7.App;
    using Android.Views;
    using Newtonsoft.Json;
    using System;
    using System.Data;
    using System.Threading.Tasks;
    using Android.Widget;
    using PELDERIX.Mobile.Base;
    using PELDERIX.Mobile.Fragments.Base;
    using PELDERIX.Mobile.Fragments.Dialogs;
    using PELDERIX.Mobile.Fragments.Dialogs.Progress;
    using Base;

    /// <summary>
    /// Holds nothing but the nested Package type.
    /// </summary>
    public class Booking
    {
        /// <summary>
        /// One booking attempt: its activity, booking data, timer and dialog are kept in fields so
        /// the later timer callbacks can reach them.
        /// </summary>
        public class Package
        {
            public Package()
            {
            }

            private FragmentActivity mActivity;
            /// <summary>
            /// Filled by GenerateBooking before GetHD and GetDT run, since both read trips,
            /// passengers and tariff lines from it rather than from their parameters; it is later
            /// serialized whole for the payment screen.
            /// </summary>
            private Base.TaxiBooking mBooking;
            /// <summary>
            /// Created only after a successful upload, with its tick and end events wired to
            /// BookingTick and BookingEnd.
            /// </summary>
            public TimeLimit mLimitBooking;
            /// <summary>
            /// Raised from BookingEnd on the UI thread; not raised when the upload fails or when a
            /// successful end repeats.
            /// </summary>
            public event EventHandlerResult OnResult;
            private bool IsConfirm;
            /// <summary>
            /// Set after the first successful end so the payment screen opens once.
            /// </summary>
            private bool IsBookingEnd;

            /// <summary>
            /// Shown by GenerateBooking and dismissed either there, on upload failure, or in
            /// BookingEnd.
            /// </summary>
            private ProgressDlg progressDlg;
            /// <summary>
            /// Everything before the upload runs synchronously on the caller's thread, including
            /// showing the dialog on the activity's fragment manager, so call it from the UI
            /// thread.
            /// </summary>
            public async Task GenerateBooking(FragmentActivity activity, Base.TaxiFind taxiFind, TaxiResultSelected taxiResultSelected, TaxiPassenger[] taxiPassengerColl, TaxiTarif[] taxiTarifColl, double totTarif)
            {
                mActivity = activity;
                mBooking = new Base.TaxiBooking();
                mBooking.TaxiFind = taxiFind;
                mBooking.TaxiResultSelected = taxiResultSelected;
                mBooking.TaxiPassengerColl = taxiPassengerColl;
                mBooking.TaxiTarifColl = taxiTarifColl;

                // GetHD returns the header table plus the two leg IDs it settled on, "0" for an
                // absent leg; those IDs decide which legs GetDT writes passenger rows for.
                var ar = GetHD(taxiResultSelected.TaxiResult1, taxiResultSelected.TaxiResult2, totTarif);
                var dtHD = (DataTable)ar[0];
                var id_rs_detail_item1 = ar[1].ToString().Trim();
                var id_rs_detail_item2 = ar[2].ToString().Trim();
                var dtDT = GetDT(id_rs_detail_item1, id_rs_detail_item2);

                var dataTables = new DataTable[] { dtHD, dtDT };

                // Twelve digits from two-digit year down to seconds, then Engine.GetRandom(2); the
                // same ID names the uploaded file (ID plus ".txt") and is what BookingTick asks
                // the server about.
                string idBooking = DateTime.Now.ToString("yyMMddHHmmss") + Engine.GetRandom(2);
                mBooking.ID_Booking = idBooking;
                mBooking.TotalTarif = totTarif;
                //------------
                progressDlg = ProgressDlg.NewInstance("Booking", "Booking ticket, please wait...", false);
                progressDlg.Show(mActivity.SupportFragmentManager, "ProgressDlg");

                // Both tables go up in one file, which BookingHistory later fetches again by the
                // same name from booking/read.
                bool success = await Engine.UploadWebServer("booking", idBooking + ".txt", dataTables);
                if (success)
                {
                    // The dialog stays open through the whole wait and is only dismissed in
                    // BookingEnd.
                    DateTime tglLimit = DateTime.Now.AddMinutes(10);

                    // This ten-minute deadline is the one the timer runs to; the deadline from
                    // GetLimit only goes into the uploaded header.
                    mLimitBooking = new TimeLimit();
                    mLimitBooking.OnLimitTick += new TimeLimit.EventHandlerTick(BookingTick);
                    mLimitBooking.OnLimitEnd += new TimeLimit.EventHandlerEnd(BookingEnd);
                    mLimitBooking.Load(tglLimit);
                }
                else
                {
                    // On failure nothing else happens: no timer, no message and no OnResult.
                    progressDlg.Dismiss();
                }
            }

            //Make HD
            private object[] GetHD(Base.TaxiResult taxiResult1, Base.TaxiResult taxiResult2, double totTarif)
            {
                // Builds a single-row header whose column names and types are what BookingHistory
                // reads back, so renaming or retyping a column must be matched there.
                var tblName = "dtHD";
                var dt = new DataTable(tblName);

                dt.Columns.Add("IsRoundTrip", typeof(bool));
                dt.Columns.Add("ID_Customer");

                dt.Columns.Add("ID_From");
                dt.Columns.Add("ID_To");
                dt.Columns.Add("ID_Vehicle_Type");

                dt.Columns.Add("TotAdult", typeof(int));
                dt.Columns.Add("TotChildren", typeof(int));
                dt.Columns.Add("TotInfants", typeof(int));
                dt.Columns.Add("TotPassenger", typeof(int));

                dt.Columns.Add("TotalTarif", typeof(double));
                dt.Columns.Add("TotalDiff", typeof(double));
                dt.Columns.Add("Total", typeof(double));

                dt.Columns.Add("TglLimit", typeof(DateTime));

                dt.Columns.Add("Rute1");
                dt.Columns.Add("Driver1");
                dt.Columns.Add("Vehicle1");
                dt.Columns.Add("PlatNo1");
                dt.Columns.Add("Tgl1", typeof(DateTime));
                dt.Columns.Add("Jam1", typeof(DateTime));
                dt.Columns.Add("Total1", typeof(double));
                dt.Columns.Add("ID_RS_Detail_Item1");

                dt.Columns.Add("Rute2");
                dt.Columns.Add("Driver2");
                dt.Columns.Add("Vehicle2");
                dt.Columns.Add("PlatNo2");
                dt.Columns.Add("Tgl2", typeof(DateTime));
                dt.Columns.Add("Jam2", typeof(DateTime));
                dt.Columns.Add("Total2", typeof(double));
                dt.Columns.Add("ID_RS_Detail_Item2");

                DataRow row = dt.NewRow();
                row["IsRoundTrip"] = mBooking.TaxiFind.IsRoundTrip;
                row["ID_Customer"] = mAccount.mId_Customer;

                row["ID_From"] = mBooking.TaxiFind.Id_From;
                row["ID_To"] = mBooking.TaxiFind.Id_To;
                row["ID_Vehicle_Type"] = mBooking.TaxiFind.ID_Vehicle_Type;

                row["TotAdult"] = mBooking.TaxiFind.TotAdult;
                row["TotChildren"] = mBooking.TaxiFind.TotChildren;
                row["TotInfants"] = mBooking.TaxiFind.TotInfants;
                row["TotPassenger"] = mBooking.TaxiFind.TotPassenger;

                // Leg-2 columns get placeholders, "0" and the current time, so a one-way booking
                // still stores a value in each; an ID of "0" is how readers tell the leg is
                // absent.
                row["Tgl2"] = row["Jam2"] = DateTime.Now;

                row["Rute2"] = row["Driver2"] = row["Vehicle2"] = row["PlatNo2"] = row["ID_RS_Detail_Item2"] = "0";

                var id_rs_detail_item1 = "0";
                var id_rs_detail_item2 = "0";
                // A missing first leg leaves its columns null and skips GetLimit.
                if (taxiResult1 != null)
                {
                    id_rs_detail_item1 = taxiResult1.Id_RS_Detail_Item;

                    var tgl = mBooking.TaxiFind.Date1;
                    var jam = taxiResult1.JamBerangkat;

                    // The booking deadline is worked out only from the first leg.
                    mBooking.TglLimit = GetLimit(tgl, jam);

                    // Route text is "From - To" here and reversed for the second leg.
                    row["Rute1"] = mBooking.TaxiFind.From + " - " + mBooking.TaxiFind.To;
                    row["Driver1"] = taxiResult1.Driver;
                    row["Vehicle1"] = taxiResult1.Vehicle;
                    row["PlatNo1"] = taxiResult1.PlatNo;
                    row["Tgl1"] = tgl;
                    row["Jam1"] = jam;
                    row["Total1"] = taxiResult1.Tarif;
                    row["ID_RS_Detail_Item1"] = id_rs_detail_item1;
                }
                if (taxiResult2 != null)
                {
                    id_rs_detail_item2 = taxiResult2.Id_RS_Detail_Item;

                    row["Rute2"] = mBooking.TaxiFind.To + " - " + mBooking.TaxiFind.From;
                    row["Driver2"] = taxiResult2.Driver;
                    row["Vehicle2"] = taxiResult2.Vehicle;
                    row["PlatNo2"] = taxiResult2.PlatNo;
                    row["Tgl2"] = mBooking.TaxiFind.Date2;
                    row["Jam2"] = taxiResult2.JamBerangkat;
                    row["Total2"] = taxiResult2.Tarif;
                    row["ID_RS_Detail_Item2"] = id_rs_detail_item2;
                }

                double totalTarif = 0;
                double totalDiff = 0;
                // Lines named "Difference" after trimming set TotalDiff, the last such line
                // winning, and all other lines add to TotalTarif; lines of 400000, 400000 and a
                // Difference of -37 give TotalTarif 800000 and TotalDiff -37.
                int len = mBooking.TaxiTarifColl.Length;
                for (int i = 0; i < len; i++)
                {
                    var tarif = mBooking.TaxiTarifColl[i].Tarif;

                    var tarifName = mBooking.TaxiTarifColl[i].TarifName.Trim();
                    if (tarifName == "Difference")
                    {
                        totalDiff = tarif;
                    }
                    else
                    {
                        totalTarif += tarif;
                    }
                }
                row["TotalTarif"] = totalTarif;
                row["TotalDiff"] = totalDiff;
                // Total is the caller's figure and is not recomputed here.
                row["Total"] = totTarif;

                row["TglLimit"] = mBooking.TglLimit;

                dt.Rows.Add(row);

                // Callers read this by position: index 0 is the table, 1 and 2 the leg IDs.
                return new object[] { dt, id_rs_detail_item1, id_rs_detail_item2 };
            }


            //Make DT
            private DataTable GetDT(string id_rs_detail_item1, string id_rs_detail_item2)
            {
                // One layout for rows of both legs; Keterangan is declared but no row sets it.
                var tblName = "dtDT";
                var dt = new DataTable(tblName);

                dt.Columns.Add("Tlp1");
                dt.Columns.Add("Tlp11");
                dt.Columns.Add("Nama1");
                dt.Columns.Add("Alamat1");
                dt.Columns.Add("JamBandara1", typeof(DateTime));

                dt.Columns.Add("Tlp2");
                dt.Columns.Add("Nama2");
                dt.Columns.Add("Alamat2");
                dt.Columns.Add("JamBandara2", typeof(DateTime));
                
                dt.Columns.Add("Keterangan");
                dt.Columns.Add("ID_Gender");
                dt.Columns.Add("ID_RS_Detail_Item");

                // The departure pass runs first, so departure rows precede return rows; three
                // passengers on a round trip give six rows.
                dt = GetDT(dt, id_rs_detail_item1, true);
                dt = GetDT(dt, id_rs_detail_item2, false);

                return dt;
            }
            private DataTable GetDT(DataTable dtDT, string id_rs_detail_item, bool IsBerangkat)
            {
                // An absent leg adds no rows.
                if (id_rs_detail_item == "0" || id_rs_detail_item == "")
                {
                    return dtDT;
                }

                int len = mBooking.TaxiPassengerColl.Length;
                for (int i = 0; i < len; i++)
                {
                    TaxiPassenger passenger = mBooking.TaxiPassengerColl[i];
                    var row = dtDT.NewRow();

                    // Each passenger record holds both legs' addresses and the flag picks which
                    // pair, while phone, name and both airport times are copied the same for
                    // either leg.
                    string alamatJemput = IsBerangkat ? passenger.AlamatJemput1 : passenger.AlamatJemput2;
                    string alamatTujuan = IsBerangkat ? passenger.AlamatTujuan1 : passenger.AlamatTujuan2;

                    row["Tlp1"] = passenger.Tlp;
                    row["Tlp11"] = "";
                    row["Nama1"] = passenger.Nama;
                    row["Alamat1"] = alamatJemput;
                    row["JamBandara1"] = passenger.JamBandara1;

                    row["Tlp2"] = passenger.Tlp;
                    row["Nama2"] = passenger.Nama;
                    row["Alamat2"] = alamatTujuan;
                    row["JamBandara2"] = passenger.JamBandara2;

                    row["ID_Gender"] = passenger.ID_Gender;
                    // Tagging each row with its leg ID is what lets readers pick one leg's rows.
                    row["ID_RS_Detail_Item"] = id_rs_detail_item;

                    dtDT.Rows.Add(row);
                }

                return dtDT;
            }

            //GetLimit
            private DateTime GetLimit(DateTime tglBerangkat, DateTime jamBerangkat)
            {
                // Joins the departure date with the hour and minute of the departure time, seconds
                // dropped, and measures whole hours from now to it; the returned deadline is
                // counted from now, not from departure.
                var tgl = new DateTime(tglBerangkat.Year, tglBerangkat.Month, tglBerangkat.Day, jamBerangkat.Hour, jamBerangkat.Minute, 0);
                var now = DateTime.Now;

                var lap = (int)(tgl - now).TotalHours;
                var limit = 0;
                if (lap <= 6)
                {
                    limit = 30; //<= 6 jam => 30 minit
                }
                else
                {
                    limit = 60; //> 6 jam => 60 minit
                }

                limit = 5;

                return DateTime.Now.AddMinutes(limit);
            }

            private void BookingTick(TimeLimit timeLimit, TextView txtLimit, string dateLimitPrev)
            {
                // Work is posted to the UI thread, and the async lambda resumes there after the
                // status query.
                mActivity.RunOnUiThread(async () =>
                {
                    try
                    {
                        Engine.SetProgress("#BookingTick");

                        // Only the first status entry is read: "1" ends the wait as a success and
                        // "9" as a cancellation, while any other status or a null result leaves
                        // the timer running.
                        var bookingStatus = await SQL.GetBookingStatus(mBooking.ID_Booking);
                        if (bookingStatus != null)
                        {
                            var id_status = bookingStatus[0].ID_Status.Trim();

                            if (id_status == "1")
                            {
                                mLimitBooking.Stop(true, "Booking successfull !");
                                return;
                            }
                            if (id_status == "9")
                            {
                                //Driver Cancel
                                mLimitBooking.Stop(false, "Canceled !");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and swallowed, so this tick just ends.
                        Engine.SetProgress("#ERROR (BookingTick) : " + ex.Message);
                    }
                });
            }
            private void BookingEnd(TimeLimit timeLimit, TextView txtLimit, bool success, string msg)
            {
                mActivity.RunOnUiThread(() =>
                {
                    Engine.SetProgress("#BookingEnd");

                    // Dismissed on every end, before the repeat check.
                    progressDlg.Dismiss();

                    if (success)
                    {
                        // A repeated successful end returns here, before OnResult, so listeners
                        // hear of success once.
                        if (IsBookingEnd)
                        {
                            return;
                        }
                        ShowTaxiPaySelect();

                        IsBookingEnd = true;
                    }
                    else
                    {
                        // A failed end shows msg in a message box and still raises OnResult with
                        // success false.
                        SetStatus(msg);
                    }

                    if (OnResult != null)
                    {
                        OnResult(success, IsConfirm, this);
                    }
                });
            }
            /// <summary>
            /// Opens the payment screen just as a first successful end does.
            /// </summary>
            private void OnConfirmYes(object sender, EventArgs e)
            {
                //Payment Page
                ShowTaxiPaySelect();
            }
            /// <summary>
            /// Starts a fresh search screen and leaves the current booking as it is.
            /// </summary>
            private void OnConfirmNo(object sender, EventArgs e)
            {
                //New Booking
                var intent = new Intent(mActivity, typeof(TaxiFind));
                mActivity.StartActivity(intent);
            }

            private void ShowTaxiPaySelect()
            {
                Engine.SetProgress("#ShowTaxiPaySelect()");

                var intent = new Intent(mActivity, typeof(TaxiPaySelect));
                // The whole booking travels as JSON in the intent; the flag is also serialized, so
                // the receiver gets the text "true".
                intent.PutExtra("mBooking", JsonConvert.SerializeObject(mBooking));
                intent.PutExtra("IsFromBooking", JsonConvert.SerializeObject(true));
                mActivity.StartActivity(intent);
            }
            private void SetStatus(string msg)
            {
                Engine.MessageBox("Booking", msg, mActivity);
            }

            /// <summary>
            /// Listeners get the Package itself as the last argument, which gives them
            /// mLimitBooking.
            /// </summary>
            public delegate void EventHandlerResult(bool IsSuccess,bool IsConfirm, Package booking);
        }
    }
}
