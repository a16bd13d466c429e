/*
 * Shows a taxi booking summary of route, passengers and tariff lines, built from JSON intent
 * extras, and in booking mode passes everything to Booking.Package to create the booking. OnCreate
 * deserializes every extra before calling Load, because each adapter setter reads those fields.
 * SetAdapterTarif fills the tariff collection and writes the total as text, and the click handler
 * later parses that text back into a number. When the IsBookingMode extra is false, the button
 * reads INFO and a click only vibrates.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Widget;

using PELDERIX.Mobile.Adapter;
using PELDERIX.Mobile.Booking;
using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Taxi.Base;

using Newtonsoft.Json;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "Booking", Icon = "@drawable/icon")]
    public class TaxiBooking : FragmentActivity
    {
        private Base.TaxiFind mTaxiFind;
        private TaxiResultSelected mTaxiResultSelected;
        private TaxiPassenger[] mTaxiPassengerColl;
        private TaxiTarif[] mTaxiTarifColl;
        private ListView listViewRute, listViewPassenger, listViewTarif;
        private TextView txtRute, txtTotTarif;
        /// <summary>
        /// Starts as true but is always overwritten in OnCreate from the IsBookingMode extra, which
        /// is sent as the JSON text true or false.
        /// </summary>
        private bool IsBookingMode = true;
        /// <summary>
        /// Passed unchanged to Tarif.GetTarif; the confirmation screen sends 0 here.
        /// </summary>
        private double mTotDiff;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            // Create your application here
            SetContentView(Resource.Layout.fragment_taxi_booking_payment);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Color.ParseColor("#1dc0dd"));
            }

            var btnBooking = FindViewById<TextView>(Resource.Id.btnBooking);

            listViewRute = FindViewById<ListView>(Resource.Id.listViewRute);
            listViewPassenger = FindViewById<ListView>(Resource.Id.listViewPassenger);
            listViewTarif = FindViewById<ListView>(Resource.Id.listViewTarif);

            txtRute = FindViewById<TextView>(Resource.Id.txtRute);
            txtTotTarif = FindViewById<TextView>(Resource.Id.txtTotTarif);

            
            // Get
            mTaxiFind = JsonConvert.DeserializeObject<Base.TaxiFind>(Intent.GetStringExtra("mTaxiFind"));
            mTaxiResultSelected = JsonConvert.DeserializeObject<TaxiResultSelected>(Intent.GetStringExtra("mTaxiResultSelected"));
            mTaxiPassengerColl = JsonConvert.DeserializeObject<TaxiPassenger[]>(Intent.GetStringExtra("mTaxiPassenger"));
            IsBookingMode = JsonConvert.DeserializeObject<bool>(Intent.GetStringExtra("IsBookingMode"));
            mTotDiff = JsonConvert.DeserializeObject<double>(Intent.GetStringExtra("mTotDiff"));
            if (!IsBookingMode)
            {
                btnBooking.Text = "INFO";
            }

            // Must follow the deserialization above, since the route, passenger and tariff setters
            // all read those fields.
            Load();


            // Events
            btnBooking.Click += btnBooking_Click;
        }

        private void Load()
        {
            SetAdapterRute();
            SetAdapterPassenger();
            SetAdapterTarif();
        }
        private void SetAdapterRute()
        {
            txtRute.Text = mTaxiFind.From + " - " + mTaxiFind.To;
            listViewRute.DividerHeight = 0;
            var adpTaxiRute = new AdapterTaxiRute(this, mTaxiFind, mTaxiResultSelected, true);
            listViewRute.Adapter = adpTaxiRute;
            Engine.SetListViewHeightBasedOnChildren(listViewRute);
        }
        private void SetAdapterPassenger()
        {
            listViewPassenger.DividerHeight = 0;
            var adpTaxiPassenger = new AdapterTaxiPassengerDetail(this, mTaxiPassengerColl, mTaxiFind);
            listViewPassenger.Adapter = adpTaxiPassenger;
            Engine.SetListViewHeightBasedOnChildren(listViewPassenger);
            listViewPassenger.RefreshDrawableState();
        }
        private void SetAdapterTarif()
        {
            // Runs first because it fills mTaxiTarifColl, which the tariff adapter below is built
            // from.
            GetTaxiTarif();
            listViewTarif.DividerHeight = 0;
            var adpTaxiTarif = new AdapterTaxiTarif(this, mTaxiTarifColl);
            listViewTarif.Adapter = adpTaxiTarif;
            Engine.SetListViewHeightBasedOnChildren(listViewTarif);
        }
        private void GetTaxiTarif()
        {
            var tarif = new Tarif(mTaxiFind, mTaxiResultSelected);
            // GetTarif returns an object array with the tariff rows at index 0 and the total at
            // index 1; both casts throw if either element has a different type.
            object[] result = tarif.GetTarif(mTotDiff);
            mTaxiTarifColl = (TaxiTarif[])result[0];
            double totTarif = (double)result[1];
            // Formats with the current culture's group separator. For example, 125000 shows as
            // 125,000,- when that separator is a comma.
            txtTotTarif.Text = totTarif.ToString("#,##0") + ",-";
        }

        private async void btnBooking_Click(object sender, EventArgs e)
        {
            Engine.Vibrate(this);
            // In info mode the click only gives feedback; nothing is booked.
            if (!IsBookingMode) return;

            // The total is taken from the displayed text, so the booked amount is the rounded
            // figure shown, after the trailing ",-" is removed.
            double totTarif = Engine.ToDouble(txtTotTarif.Text.Replace(",-", "").Trim());
            var booking = new Booking.Package();
            await booking.GenerateBooking(this, mTaxiFind, mTaxiResultSelected, mTaxiPassengerColl, mTaxiTarifColl, totTarif);
        }


        protected override void OnRestart()
        {
            base.OnRestart();
        }
    }
}
