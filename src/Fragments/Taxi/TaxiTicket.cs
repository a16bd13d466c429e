/*
 * Displays the e-ticket for a booking passed in as JSON. OnCreate deserialises the booking and
 * IsFromBooking. Load then fills the route heading and list, the passenger list and the booking
 * code. Both lists are sized after their adapters are set. Back goes home or takes the normal back
 * step, depending on the flag.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;

using PELDERIX.Mobile;
using PELDERIX.Mobile.Adapter;
using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Fragments.Taxi;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "E-Ticket", Icon = "@drawable/icon")]
    public class TaxiTicket : FragmentActivity
    {
        TextView txtRute;
        TextView txtKodeBooking;
        ImageView txtKodeBookingQR;
        ListView listViewRute, listViewPassenger;
        Base.TaxiBooking mBooking;

        bool IsFromBooking = true;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Fragments_Taxi_TaxiTicket);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#1dc0dd"));
            }

            listViewRute = FindViewById<ListView>(Resource.Id.listViewRute);
            listViewPassenger = FindViewById<ListView>(Resource.Id.listViewPassenger);
            txtRute = FindViewById<TextView>(Resource.Id.txtRute);
            txtKodeBooking = FindViewById<TextView>(Resource.Id.txtKodeBooking);
            txtKodeBookingQR = FindViewById<ImageView>(Resource.Id.txtKodeBookingQR);

            mBooking = JsonConvert.DeserializeObject<Base.TaxiBooking>(Intent.GetStringExtra("mBooking"));
            IsFromBooking = JsonConvert.DeserializeObject<bool>(Intent.GetStringExtra("IsFromBooking"));

            Load();
        }

        private void Load()
        {
            SetAdapterRute();
            SetAdapterPassenger();
            GenerateQR();
        }

        private void SetAdapterRute()
        {
            // The heading joins the search's From and To with a spaced dash, e.g. "A - B".
            txtRute.Text = mBooking.TaxiFind.From + " - " + mBooking.TaxiFind.To;

            listViewRute.DividerHeight = 0;
            // The route adapter receives the search and the selected schedules. Its last argument
            // is false, while the passenger adapter below receives true.
            AdapterTaxiRute adapter = new AdapterTaxiRute(this, mBooking.TaxiFind, mBooking.TaxiResultSelected, false);
            listViewRute.Adapter = adapter;

            Engine.SetListViewHeightBasedOnChildren(listViewRute);
        }

        private void SetAdapterPassenger()
        {
            listViewPassenger.DividerHeight = 0;
            AdapterTaxiPassenger adapter = new AdapterTaxiPassenger(this, mBooking.TaxiFind, mBooking.TaxiPassengerColl, true);
            listViewPassenger.Adapter = adapter;

            Engine.SetListViewHeightBasedOnChildren(listViewPassenger);
        }

        private void GenerateQR()
        {
            txtKodeBooking.Text = mBooking.KodeBooking;
        }

        public override void OnBackPressed()
        {
            // When the ticket was reached from a booking, back returns home through
            // Engine.BackHome instead of to the previous activity.
            if (IsFromBooking)
                Engine.BackHome(this);
            else
                base.OnBackPressed();
        }
    }
}
