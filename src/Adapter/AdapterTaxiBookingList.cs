/*
 * Shows a list of taxi bookings, one row each, and keeps unfinished bookings counting down.
 * GetView fills each row once and, by status, starts a TimeLimit for a Booking row (PayTick and
 * PayEnd) or for a Payment row (AddWaitingTicket, then PayApproveTick and PayApproveEnd). The tick
 * handlers poll the booking history and stop the timer once the expected status code appears. The
 * end handlers change the booking's status and recolor the row, chain the Booking countdown into
 * the waiting-ticket one on success, and raise OnPayEnd or OnPayApproveEnd. A tapped row opens
 * another screen, chosen by ActivityMode and by the booking's status.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using PELDERIX.Mobile.Fragments.Base;
using TaxiBooking = PELDERIX.Mobile.Fragments.Taxi.TaxiBooking;
using TaxiTicket = PELDERIX.Mobile.Fragments.Taxi.TaxiTicket;
using PELDERIX.Mobile.Fragments.Taxi.Base;
using Newtonsoft.Json;
using System;
using TaxiBookingStatus = PELDERIX.Mobile.Fragments.Taxi.Base.TaxiBookingStatus;

namespace PELDERIX.Mobile.Adapter
{
    public class AdapterTaxiBookingList : BaseAdapter
    {
        /// <summary>
        /// Used to inflate rows, to run timer callbacks on the UI thread and to start the screens a
        /// tap opens.
        /// </summary>
        Android.App.Activity mActivity;
        /// <summary>
        /// Set by the owner. Each tick of a running countdown checks it and calls Destroy on its
        /// TimeLimit when it is true, but the rest of that tick still runs.
        /// </summary>
        public bool IsDestroyTimer;

        /// <summary>
        /// Raised from PayEnd after the booking's status has changed: true when payment was
        /// confirmed, false when the booking expired.
        /// </summary>
        public event EventHandlerPayEnd OnPayEnd;
        /// <summary>
        /// Raised from PayApproveEnd with its success flag. A repeated success for the same row
        /// returns early, so it is not raised again.
        /// </summary>
        public event EventHandlerPayApproveEnd OnPayApproveEnd;
        /// <summary>
        /// The bookings shown, one row each. Count is its length, and a row's position indexes it.
        /// </summary>
        TaxiBookingList[] mBookingListColl = new TaxiBookingList[0];
        /// <summary>
        /// Chooses which screen SelectBooking opens, and whether a ticket issued during the waiting
        /// countdown opens the ticket screen.
        /// </summary>
        ActivityMode mActivityMode;
        public AdapterTaxiBookingList(Android.App.Activity activity, TaxiBookingList[] bookingListColl, ActivityMode activityMode)
        {
            mActivity = activity;
            mActivityMode = activityMode;
            mBookingListColl = bookingListColl;
        }
        public override int Count
        {
            get
            {
                return mBookingListColl.Length;
            }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // A row is filled and wired only when it is first inflated, and runs the countdown of
            // its booking. So a recycled convertView is returned unchanged only when it was built
            // for this position, which its Tag holds; any other position gets a new row.
            if (view == null || (int)view.Tag != position)
            {
                // The new row is tagged with its position so that a later call can tell whether a
                // recycled view belongs here.
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.TaxiBookingListRow, parent, false);
                view.Tag = position;
                var txtNo = view.FindViewById<TextView>(Resource.Id.txtNo);
                var txtRute = view.FindViewById<TextView>(Resource.Id.txtRute);
                var txtRuteInfo = view.FindViewById<TextView>(Resource.Id.txtRuteInfo);
                var txtRuteInfoTo = view.FindViewById<TextView>(Resource.Id.txtRuteInfoTo);
                var txtPassengers = view.FindViewById<TextView>(Resource.Id.txtPassengers);
                var txtGrandTotal = view.FindViewById<TextView>(Resource.Id.txtGrandTotal);
                var txtStatus = view.FindViewById<TextView>(Resource.Id.txtGrandStatus);
                var txtStatusLimit = view.FindViewById<TextView>(Resource.Id.txtStatusLimit);
                // Hidden by default; only Booking rows and Payment rows show a countdown in it.
                txtStatusLimit.Visibility = ViewStates.Gone;
                var panelLeft = view.FindViewById<LinearLayout>(Resource.Id.panelBookLeft);
                var panelRight = view.FindViewById<LinearLayout>(Resource.Id.panelBookRight);

                var item = mBookingListColl[position];
                var isRoundTrip = item.BookingData.TaxiFind.IsRoundTrip;
                // Rows are numbered from one, so position 0 shows 1.
                txtNo.Text = (position + 1).ToString().Trim();
                txtStatus.Text = item.BookingStatus.StatusDesc;
                txtPassengers.Text = "Passengers : " + GetPassengerName(item);
                // Grouped with no decimals and ending in ",-". For example, 150000 shows as
                // 150,000,- where the current culture groups digits with commas.
                txtGrandTotal.Text = item.BookingData.TotalTarif.ToString("#,##0") + ",-";
                var color = "#1ba0e2";
                // Both countdowns of this row share this one-element array as their Tag. The timer
                // callbacks receive only the TimeLimit and the limit text, so this is how they
                // reach the same BookingClass, with its status view and booking.
                var obj = new object[]
                {
                    new BookingClass()
                    {
                        txtStatus = txtStatus, bookingList = item
                    }
                };
                // The status picks the row color and which countdown starts, if any. Any other
                // status keeps the default color and starts none.
                switch (item.BookingStatus.Status)
                {
                    case TaxiBookingStatus.StatusEnum.Booking:
                        var dateLimit = item.BookingData.TglLimit;
                        txtStatus.Text += " |";
                        color = "#1ba0e2";
                        Engine.SetProgress("#A1");
                        txtStatusLimit.Visibility = ViewStates.Visible;

                        // Counts down to TglLimit in txtStatusLimit. PayTick polls for payment,
                        // and PayEnd moves the row to Payment or to Expired.
                        var timeLimit = new TimeLimit()
                        {
                            Tag = obj
                        };
                        timeLimit.Load(dateLimit, txtStatusLimit);
                        timeLimit.OnLimitTick += PayTick;
                        timeLimit.OnLimitEnd += PayEnd;
                        Engine.SetProgress("#A2");
                        Engine.SetProgress("#A3");
                        break;
                    case TaxiBookingStatus.StatusEnum.Payment:
                        // A booking already in Payment skips the first countdown and goes straight
                        // to waiting for the ticket.
                        AddWaitingTicket(obj, txtStatusLimit);
                        color = "#1ba0e2";
                        break;
                    case TaxiBookingStatus.StatusEnum.Issud:
                        color = "#00a651";
                        break;
                    case TaxiBookingStatus.StatusEnum.Expired:
                        color = "#f34646";
                        break;
                }
                SetStatusColor(txtStatus, txtStatusLimit, color);
                txtRute.Text = item.BookingData.TaxiFind.From + " - " + item.BookingData.TaxiFind.To;
                // The outbound leg is marked ">"; the return leg below uses "<" with the second
                // result and the second date.
                txtRuteInfo.Text = "> " + GetRuteDesc(item.BookingData.TaxiResultSelected.TaxiResult1, item.BookingData.TaxiFind.DatePrev1);
                if (isRoundTrip)
                {
                    txtRuteInfoTo.Text = "< " + GetRuteDesc(item.BookingData.TaxiResultSelected.TaxiResult2, item.BookingData.TaxiFind.DatePrev2);
                    txtRute.Text += " (PP)";
                }
                else txtRuteInfoTo.Visibility = ViewStates.Gone;
                // Every clickable part carries the position, because SelectBooking reads it from
                // the sender's Tag.
                panelLeft.Tag = panelRight.Tag = txtNo.Tag = txtRute.Tag = txtRuteInfo.Tag = txtRuteInfoTo.Tag = txtStatus.Tag = position;
                panelLeft.Clickable = panelRight.Clickable = txtStatus.Clickable = txtRuteInfoTo.Clickable = txtRuteInfo.Clickable = txtRute.Clickable = txtNo.Clickable = true;
                // Handlers are attached only here, on a freshly inflated row, so a reused row
                // never gets them twice.
                txtNo.Click += SelectBooking; txtRute.Click += SelectBooking; txtRuteInfo.Click += SelectBooking; txtRuteInfoTo.Click += SelectBooking; txtStatus.Click += SelectBooking; panelLeft.Click += SelectBooking; panelRight.Click += SelectBooking;
            }
            return view;
        }
        /// <summary>
        /// Joins trimmed passenger names with ", ". For the names "Ann " and "Bo" it returns "Ann,
        /// Bo"; an empty collection gives an empty string.
        /// </summary>
        string GetPassengerName(TaxiBookingList bookingList)
        {
            var passName = "";
            var passengerColl = bookingList.BookingData.TaxiPassengerColl;
            for (int i = 0; i < passengerColl.Length; i++)
            {
                if (passName != "") passName += ", ";
                passName += passengerColl[i].Nama.Trim();
            }
            return passName;
        }
        /// <summary>
        /// Gives the status text and its countdown the same background color.
        /// </summary>
        private void SetStatusColor(TextView txtStatus, TextView txtStatusLimit, string colorHex)
        {
            txtStatus.SetBackgroundColor(Color.ParseColor(colorHex));
            txtStatusLimit.SetBackgroundColor(Color.ParseColor(colorHex));
        }
        /// <summary>
        /// Opens a screen for the tapped row. In BookingStatus mode it opens the booking screen
        /// with IsBookingMode false. Otherwise it opens the ticket screen for an Issud booking and
        /// the status screen for any other status.
        /// </summary>
        private void SelectBooking(object sender, EventArgs e)
        {
            Engine.Vibrate(mActivity);
            var position = 0;
            // The position comes from the sender's Tag. A sender of any other type leaves it at 0,
            // the first booking.
            if (sender is TextView) position = (int)((TextView)sender).Tag;
            else if (sender is LinearLayout) position = (int)((LinearLayout)sender).Tag;
            var bookingList = mBookingListColl[position];

            Intent intent;
            if (mActivityMode == ActivityMode.BookingStatus)
            {
                intent = new Intent(mActivity, typeof(TaxiBooking));
                // Each extra is JSON text, so the receiving screen has to deserialize it back to
                // the same types.
                intent.PutExtra("mTaxiFind", JsonConvert.SerializeObject(bookingList.BookingData.TaxiFind));
                intent.PutExtra("mTaxiResultSelected", JsonConvert.SerializeObject(bookingList.BookingData.TaxiResultSelected));
                intent.PutExtra("mTaxiPassenger", JsonConvert.SerializeObject(bookingList.BookingData.TaxiPassengerColl));
                intent.PutExtra("mTotDiff", JsonConvert.SerializeObject(bookingList.BookingData.TotalTarifDiff));
                intent.PutExtra("IsBookingMode", JsonConvert.SerializeObject(false));
            }
            else if (bookingList.BookingStatus.Status == TaxiBookingStatus.StatusEnum.Issud)
            {
                intent = new Intent(mActivity, typeof(TaxiTicket));
                intent.PutExtra("mBooking", JsonConvert.SerializeObject(bookingList.BookingData));
                intent.PutExtra("IsFromBooking", JsonConvert.SerializeObject(false));
            }
            else
            {
                intent = new Intent(mActivity, typeof(Fragments.Taxi.TaxiBookingStatus));
                intent.PutExtra("mBookingList", JsonConvert.SerializeObject(bookingList));
            }
            mActivity.StartActivity(intent);
        }

        /// <summary>
        /// Builds "Vehicle | date | HH:mm" from the result's Vehicle, the given date text and
        /// JamBerangkat. For example, a 07:30 departure ends in "| 07:30".
        /// </summary>
        private string GetRuteDesc(TaxiResult taxiResult, string date)
        {
            var kendaraan = taxiResult.Vehicle;
            var jam = taxiResult.JamBerangkat.ToString("HH:mm");
            return kendaraan + " | " + date + " | " + jam;
        }
        /// <summary>
        /// Timer callbacks get back to the row's BookingClass through the object[] stored as the
        /// TimeLimit's Tag. Element 0 is always the BookingClass built in GetView, because
        /// AddWaitingTicket and PayEnd only pass that same array on.
        /// </summary>
        BookingClass GetBookingClass(TimeLimit timeLimit)
        {
            object[] obj = (object[])timeLimit.Tag;
            return GetBookingClass(obj);
        }
        BookingClass GetBookingClass(object[] obj)
        {
            return (BookingClass)obj[0];
        }

        /// <summary>
        /// Runs for each countdown tick, on the UI thread. It writes the text the timer passes into
        /// the limit view, then reads the booking history for this ID_Booking. If the first entry
        /// has ID_Status "2", it copies TglApproveLimit into the booking and calls Stop with true.
        /// </summary>
        private void PayTick(TimeLimit timeLimit, TextView txtLimit, string dateLimitPrev)
        {
            mActivity.RunOnUiThread(async () => {
                try
                {
                    Engine.SetProgress("#PayTick XX");
                    if (IsDestroyTimer) timeLimit.Destroy();
                    txtLimit.Text = dateLimitPrev;
                    BookingClass bookingClass = GetBookingClass(timeLimit);
                    // Because of the await, this lookup completes after the tick handler has
                    // returned. Any exception here or above is caught and reported through
                    // SetProgress.
                    var bookingHistoryList = await SQL.GetBookingHistory(bookingClass.bookingList.BookingData.ID_Booking);
                    if (bookingHistoryList != null && bookingHistoryList[0].ID_Status == "2")
                    {
                        // AddWaitingTicket starts the waiting countdown from TglLimitApprove. For
                        // rows that began in Booking, this is the only place in the adapter where
                        // that value is set.
                        bookingClass.bookingList.BookingData.TglLimitApprove = bookingHistoryList[0].TglApproveLimit;
                        timeLimit.Stop(true, "Payment confirmed...!");
                    }
                }
                catch (Exception ex)
                {
                    Engine.SetProgress("#ERROR (ApproveTick) : " + ex.Message);
                }
            });
        }
        /// <summary>
        /// Ends the Booking countdown. On true, it moves the row to Payment and starts the
        /// waiting-ticket countdown on the same Tag and limit view. On false, it marks the row
        /// Expired and hides the limit text. Either way, it then raises OnPayEnd.
        /// </summary>
        private void PayEnd(TimeLimit timeLimit, TextView txtLimit, bool success, string msg)
        {
            mActivity.RunOnUiThread(() =>
            {
                Engine.SetProgress("#PayEnd");
                var bookingClass = GetBookingClass(timeLimit);
                if (success)
                {
                    bookingClass.bookingList.BookingStatus.Status = TaxiBookingStatus.StatusEnum.Payment;
                    bookingClass.bookingList.BookingStatus.StatusDesc = "Waiting Ticket";
                    var color = "#1ba0e2";
                    SetStatusColor(bookingClass.txtStatus, txtLimit, color);
                    bookingClass.txtStatus.Text = "Waiting Ticket";
                    // Reusing timeLimit.Tag keeps the same BookingClass, so its IsApproveEnd flag
                    // also covers the second countdown.
                    AddWaitingTicket((object[])timeLimit.Tag, txtLimit);
                }
                else
                {
                    bookingClass.bookingList.BookingStatus.Status = TaxiBookingStatus.StatusEnum.Expired;
                    bookingClass.bookingList.BookingStatus.StatusDesc = "Booking Expired";
                    SetStatusColor(bookingClass.txtStatus, txtLimit, "#f34646");
                    bookingClass.txtStatus.Text = "Booking Expired";
                    txtLimit.Text = "";
                    txtLimit.Visibility = ViewStates.Gone;
                }

                if (OnPayEnd != null) OnPayEnd(success, bookingClass.bookingList);
            });
        }


        /// <summary>
        /// Starts the waiting-ticket countdown to TglLimitApprove in txtLimit. It is called from
        /// GetView for Payment rows and from PayEnd on success.
        /// </summary>
        private void AddWaitingTicket(object[] obj, TextView txtLimit)
        {
            var bookingClass = GetBookingClass(obj);
            var dateLimitApprove = bookingClass.bookingList.BookingData.TglLimitApprove;
            Engine.SetProgress("#TglLimitApprove (AddWaitingTicket) : " + dateLimitApprove.ToString("HH:mm:ss"));
            bookingClass.txtStatus.Text = "Waiting Ticket |";
            txtLimit.Visibility = ViewStates.Visible;
            var timeLimit = new TimeLimit()
            {
                Tag = obj
            };
            timeLimit.Load(dateLimitApprove, txtLimit);
            timeLimit.OnLimitTick += PayApproveTick;
            timeLimit.OnLimitEnd += PayApproveEnd;
        }
        /// <summary>
        /// Works like PayTick but waits for ID_Status "3". It then stores the returned KodeBooking,
        /// shows "E-Ticket Issud" and calls Stop with true. Only the first history entry is
        /// checked.
        /// </summary>
        private void PayApproveTick(TimeLimit timeLimit, TextView txtLimit, string dateLimitPrev)
        {
            mActivity.RunOnUiThread(async () => {
                try
                {
                    Engine.SetProgress("#PayApproveTick XX");
                    if (IsDestroyTimer) timeLimit.Destroy();
                    BookingClass bookingClass = GetBookingClass(timeLimit);
                    txtLimit.Text = dateLimitPrev;
                    var bookingHistoryList = await SQL.GetBookingHistory(bookingClass.bookingList.BookingData.ID_Booking);

                    if (bookingHistoryList != null && bookingHistoryList[0].ID_Status == "3")
                    {

                        bookingClass.bookingList.BookingData.KodeBooking = bookingHistoryList[0].KodeBooking;
                        bookingClass.txtStatus.Text = "E-Ticket Issud";

                        timeLimit.Stop(true, "Kode booking received !");
                    }
                }
                catch (Exception ex)
                {
                    Engine.SetProgress("#ERROR (ApproveTick) : " + ex.Message);
                }
            });
        }
        /// <summary>
        /// On success this marks the booking Issud and, in BookingStatus mode, opens the ticket
        /// screen. IsApproveEnd makes this run once per booking row, and only the first row of a
        /// booking to end opens the ticket, so the ticket screen does not open twice.
        /// </summary>
        private void PayApproveEnd(TimeLimit timeLimit, TextView txtLimit, bool success, string msg)
        {
            mActivity.RunOnUiThread(() =>
            {
                Engine.SetProgress("#PayEnd");
                var bookingClass = GetBookingClass(timeLimit);
                if (success)
                {
                    if (bookingClass.IsApproveEnd) return;

                    txtLimit.Visibility = ViewStates.Gone;
                    // Read before the status is overwritten, so a booking that was already Issud
                    // does not open the ticket screen again.
                    var isIssued = bookingClass.bookingList.BookingStatus.Status == TaxiBookingStatus.StatusEnum.Issud;
                    bookingClass.bookingList.BookingStatus.Status = TaxiBookingStatus.StatusEnum.Issud;
                    bookingClass.bookingList.BookingStatus.StatusDesc = "E-Ticket Issud";
                    var color = "#00a651";
                    SetStatusColor(bookingClass.txtStatus, txtLimit, color);

                    if (mActivityMode == ActivityMode.BookingStatus && !isIssued)
                    {
                        var intent = new Intent(mActivity, typeof(TaxiTicket));
                        intent.PutExtra("mBooking", JsonConvert.SerializeObject(bookingClass.bookingList.BookingData));
                        intent.PutExtra("IsFromBooking", JsonConvert.SerializeObject(false));
                        mActivity.StartActivity(intent);
                    }
                    bookingClass.IsApproveEnd = true;
                }
                else bookingClass.txtStatus.Text = "Waiting ticket end !";

                if (OnPayApproveEnd != null)
                {
                    OnPayApproveEnd(success, bookingClass.bookingList);
                }
            });
        }
        /// <summary>
        /// Per-row state shared by both countdowns through the TimeLimit Tag: the status view to
        /// update and the booking to change.
        /// </summary>
        class BookingClass
        {
            public TextView txtStatus;
            public TaxiBookingList bookingList;
            public bool IsPayEnd;
            public bool IsApproveEnd;
        }
        /// <summary>
        /// Tells SelectBooking and PayApproveEnd which screen to open for a row.
        /// </summary>
        public enum ActivityMode
        {
            BookingList, BookingStatus
        }
        /// <summary>
        /// Handlers receive the success flag and the booking whose countdown ended.
        /// </summary>
        public delegate void EventHandlerPayApproveEnd(bool success, TaxiBookingList bookingList);
        public delegate void EventHandlerPayEnd(bool success, TaxiBookingList bookingList);
    }
}
