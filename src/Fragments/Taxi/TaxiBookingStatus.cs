/*
 * Shows the state of a single booking, passed in as a JSON extra, through a one-row list and three
 * status steps: booking, payment and ticket. Load chooses a status setter from
 * BookingStatus.Status. The setter updates texts, icons, the progress web views and the button
 * label, and that label later decides what btnComplete_Click does. The adapter raises OnPayEnd and
 * OnPayApproveEnd when its waits finish; these replace mBookingList and move the screen to the
 * next state. Lifecycle callbacks flag the adapter's timers to stop, and OnRestart rebuilds
 * everything.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Webkit;
using Android.Widget;

using PELDERIX.Mobile.Adapter;
using PELDERIX.Mobile.Booking;
using PELDERIX.Mobile.Base;

using Newtonsoft.Json;
using Android.Views;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "Booking Status", Icon = "@drawable/icon")]
    public class TaxiBookingStatus : FragmentActivity
    {
        private string mBookingNo = "";

        private Base.TaxiBookingList mBookingList;
        private TextView txtStatusBooking, txtStatusPayment, txtStatusTicket;
        private ListView listViewBooking;
        private ImageView imgBooking, imgPayment, imgTicket;
        private WebView wv1, wv2;
        private Button btnComplete;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            // Create your application here
            SetContentView(Resource.Layout.fragment_taxi_booking_status);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Color.ParseColor("#1dc0dd"));
            }

            Engine.SetProgress("#OnCreateAgain");
            // Find Views
            var txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            listViewBooking = FindViewById<ListView>(Resource.Id.listViewBooking);
            txtStatusBooking = FindViewById<TextView>(Resource.Id.txtStatusBooking);
            txtStatusPayment = FindViewById<TextView>(Resource.Id.txtStatusPayment);
            txtStatusTicket = FindViewById<TextView>(Resource.Id.txtStatusTicket);
            imgBooking = FindViewById<ImageView>(Resource.Id.imgBooking);
            imgPayment = FindViewById<ImageView>(Resource.Id.imgPayment);
            imgTicket = FindViewById<ImageView>(Resource.Id.imgTicket);
            btnComplete = FindViewById<Button>(Resource.Id.btnPay);

            wv1 = FindViewById<WebView>(Resource.Id.wv1);
            wv2 = FindViewById<WebView>(Resource.Id.wv2);

            Engine.SetProgress("#C1");

            mBookingList = JsonConvert.DeserializeObject<Base.TaxiBookingList>(Intent.GetStringExtra("mBookingList"));
            mBookingNo = mBookingList.BookingData.ID_Booking;
            // Substring(4, 10) takes ten characters starting at index 4, so ID_Booking needs at
            // least 14 characters or this throws ArgumentOutOfRangeException.
            txtTitle.Text = "Booking #" + mBookingList.BookingData.ID_Booking.Substring(4, 10);

            Engine.SetProgress("#C2");
            Load();
            Engine.SetProgress("#C3");
        }

        /// <summary>
        /// SetAdapterBooking contains no await, so this method runs to completion synchronously
        /// within OnCreate or OnRestart.
        /// </summary>
        private async void Load()
        {
            await SetAdapterBooking();
            txtStatusBooking.Text = "No. Booking : " + mBookingList.BookingData.ID_Booking.Substring(4, 10);
            // Defaults are reset before the switch because OnRestart reuses the same views. A
            // status that matches no case keeps these defaults and the BACK label.
            txtStatusPayment.Text = txtStatusTicket.Text = "-";
            btnComplete.Text = "BACK";

            switch (mBookingList.BookingStatus.Status)
            {
                case Base.TaxiBookingStatus.StatusEnum.Booking: SetStatusBooking(); break;
                case Base.TaxiBookingStatus.StatusEnum.Payment: SetStatusPayment(); break;
                case Base.TaxiBookingStatus.StatusEnum.Issud: SetStatusTicket(); break;
                case Base.TaxiBookingStatus.StatusEnum.Expired: SetStatusExpired(); break;
            }

            // The Tag marks that the handler is already attached, so repeated Loads from OnRestart
            // do not subscribe it again and fire one click several times.
            if (btnComplete.Tag == null)
            {
                btnComplete.Click += btnComplete_Click;
                btnComplete.Tag = "1";
            }
        }

        private void SetStatusBooking()
        {
            txtStatusPayment.Text = "Waiting for payment ";
            btnComplete.Text = "PAY NOW";

            // Shows the animated progress in the payment slot while payment is pending.
            SetViewProgress(wv1);
        }
        private void SetStatusPayment()
        {
            // Both progress views are hidden before the ticket-wait animation is turned back on in
            // wv2.
            wv1.Visibility =  wv2.Visibility = Android.Views.ViewStates.Gone;
            txtStatusPayment.Text = "Payment confirm";
            txtStatusTicket.Text = "Waiting ticket ...";
            imgPayment.SetImageResource(Resource.Drawable.icon_list_green);
            btnComplete.Text = "BACK";

            SetViewProgress(wv2);
        }
        private void SetStatusTicket()
        {
            wv1.Visibility =  wv2.Visibility = Android.Views.ViewStates.Gone;

            txtStatusPayment.Text = "Payment confirm";
            txtStatusTicket.Text = "Ticket Issud : " + mBookingList.BookingData.KodeBooking;
            imgTicket.SetImageResource(Resource.Drawable.icon_list_green);
            btnComplete.Text = "VIEW E-TICKET";
        }
        private void SetStatusExpired()
        {
            wv1.Visibility =  wv2.Visibility = Android.Views.ViewStates.Gone;

            txtStatusPayment.Text = "Booking Expired";
            btnComplete.Text = "BACK";
        }
        private void SetViewProgress(WebView wv)
        {
            wv.Visibility = Android.Views.ViewStates.Visible;

            DisplayMetrics metrics = new DisplayMetrics();
            this.WindowManager.DefaultDisplay.GetMetrics(metrics);

            // The initial scale percent is the screen width in pixels divided by 2000, then times
            // 100, floored. For example, 1080 px gives 54.
            float dp = (metrics.WidthPixels / 2000.0f) * 100;
            dp = (int)Math.Floor(dp);

            wv.SetInitialScale((int)dp);
            wv.SetBackgroundColor(Color.Transparent);
            wv.LoadUrl("file:///android_asset/Progress.gif");
        }

        private async Task SetAdapterBooking()
        {
            Engine.SetProgress("#U1");
            // The list adapter takes an array, so the single booking is wrapped in a one-element
            // array.
            Base.TaxiBookingList[] listBookingColl = new Base.TaxiBookingList[1];
            listBookingColl[0] = mBookingList;
            
            listViewBooking.DividerHeight = 0;
            var adpTaxiBooking = new AdapterTaxiBookingList(this, listBookingColl, AdapterTaxiBookingList.ActivityMode.BookingStatus);
            // Each Load creates a new adapter, and its end events are subscribed here on that new
            // instance.
            adpTaxiBooking.OnPayEnd += OnPayEnd;
            adpTaxiBooking.OnPayApproveEnd += OnPayApproveEnd;
            listViewBooking.Adapter = adpTaxiBooking;
            Engine.SetListViewHeightBasedOnChildren(listViewBooking);
        }
        private void OnPayEnd(bool success, Base.TaxiBookingList bookingList)
        {
            // Replaced so that later button actions and texts use the updated booking data.
            mBookingList = bookingList;
            wv1.Visibility = Android.Views.ViewStates.Gone;
            if (success) SetStatusPayment();
            else SetStatusExpired();
        }
        private void OnPayApproveEnd(bool success, Base.TaxiBookingList bookingList)
        {
            mBookingList = bookingList;
            wv2.Visibility = Android.Views.ViewStates.Gone;
            if (success) SetStatusTicket();
            else txtStatusTicket.Text = "Waiting ticket end !";
        }

        private void btnComplete_Click(object sender, EventArgs e)
        {
            Engine.Vibrate(this);

            string action = btnComplete.Text;
            // The action is chosen by substring of the button label: PAY NOW matches PAY, VIEW
            // E-TICKET matches TICKET, and BACK matches last. Any new label must keep these
            // substrings.
            if (action.Contains("PAY"))
            {
                Intent intent = new Intent(this, typeof(TaxiPaySelect));
                intent.PutExtra("mBooking", JsonConvert.SerializeObject(mBookingList.BookingData));
                intent.PutExtra("IsFromBooking", JsonConvert.SerializeObject(false));
                StartActivity(intent);
            }
            else if (action.Contains("TICKET"))
            {
                Intent intent = new Intent(this, typeof(TaxiTicket));
                intent.PutExtra("mBooking", JsonConvert.SerializeObject(mBookingList.BookingData));
                intent.PutExtra("IsFromBooking", JsonConvert.SerializeObject(false));
                StartActivity(intent);
            }
            else if (action.Contains("BACK"))
            {
                OnBackPressed();
            }
        }


        private void DestroyTimeLimit()
        {
            // Destroy timer thread
            var adapter = (AdapterTaxiBookingList)listViewBooking.Adapter;
            // There is no null check here; this relies on Load having assigned the adapter
            // synchronously during OnCreate.
            adapter.IsDestroyTimer = true;

        }


        protected override void OnPause()
        {
            Engine.SetProgress("#OnPause");
            DestroyTimeLimit();
            base.OnPause();
        }
        protected override void OnRestart()
        {
            Engine.SetProgress("#OnRestart");
            DestroyTimeLimit();
            // Flags the old adapter first, then Load replaces it with a new one and hooks up its
            // events.
            Load();
            base.OnRestart();
        }
        protected override void OnDestroy()
        {
            Engine.SetProgress("#OnDestroy");
            DestroyTimeLimit();
            base.OnDestroy();
        }
    }
}
