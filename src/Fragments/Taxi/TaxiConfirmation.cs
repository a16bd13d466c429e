/*
 * Confirmation step before booking. It shows the route, one placeholder passenger row per seat and
 * an estimated total, and checks the passengers before opening TaxiBooking with JSON extras. Load
 * computes the tariff first, then the route, then the passengers. The passenger array is created
 * here rather than read from the intent, and IsValid checks every entry's IsValid flag before
 * ShowTaxiBooking sends the array on.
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
using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Taxi.Base;
using PELDERIX.Mobile.Booking;
using PELDERIX.Mobile.Fragments.Dialogs.Progress;

using Newtonsoft.Json;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "Confirmation", Icon = "@drawable/icon")]
    public class TaxiConfirmation : FragmentActivity
    {
        private Base.TaxiFind mTaxiFind;
        private TaxiResultSelected mTaxiResultSelected;
        private TaxiPassenger[] mTaxiPassengerColl;
        private ListView listViewRute, listViewPassenger;
        private TextView txtRute, txtTotTarif;
        private ProgressDlg progressDlg;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            // Create your application here
            SetContentView(Resource.Layout.fragment_taxi_confirmation);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Color.ParseColor("#1dc0dd"));
            }

            var txtNext = FindViewById<TextView>(Resource.Id.txtNext);
            listViewRute = FindViewById<ListView>(Resource.Id.listViewRute);
            listViewPassenger = FindViewById<ListView>(Resource.Id.listViewPassenger);
            txtRute = FindViewById<TextView>(Resource.Id.txtRute);
            txtTotTarif = FindViewById<TextView>(Resource.Id.txtTotTarif);

            // Events
            txtNext.Click += btnNext_Click;

            // get
            mTaxiFind = JsonConvert.DeserializeObject<Base.TaxiFind>(Intent.GetStringExtra("mTaxiFind"));
            mTaxiResultSelected = JsonConvert.DeserializeObject<TaxiResultSelected>(Intent.GetStringExtra("mTaxiResultSelected"));

            Load();
        }

        private void Load()
        {
            GetTaxiTarif();
            SetAdapterRute();
            SetAdapterPassenger();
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
            AddPassenger();

            var adpTaxiPassenger = new AdapterTaxiPassenger(this, mTaxiFind, mTaxiPassengerColl, false);
            listViewPassenger.Adapter = adpTaxiPassenger;
            Engine.SetListViewHeightBasedOnChildren(listViewPassenger);
        }
        private void AddPassenger()
        {
            // One passenger slot per seat.
            int totPassenger = mTaxiFind.TotPassenger;
            // A TotPassenger of 0 gives an empty array, which passes IsValid trivially; a negative
            // count throws OverflowException.
            mTaxiPassengerColl = new TaxiPassenger[totPassenger];
            for (int no = 1; no <= totPassenger; no++)
                mTaxiPassengerColl[no - 1] = AddPassenger(no, "1", "Fill Passenger", "-", "", "", "", "");
        }
        private TaxiPassenger AddPassenger(int no, string id_gender, string nama, string tlp, string alamatJemput1, string alamatTujuan1, string alamatJemput2, string alamatTujuan2)
        {
            var passenger = new TaxiPassenger
            {
                No = no,
                ID_Gender = id_gender,
                Nama = nama.Trim(),
                Tlp = tlp.Trim(),
                AlamatJemput1 = alamatJemput1,
                AlamatTujuan1 = alamatTujuan1,
                AlamatJemput2 = alamatJemput2,
                AlamatTujuan2 = alamatTujuan2
            };

            return passenger;
        }
        private void GetTaxiTarif()
        {
            var tarif = new Tarif(mTaxiFind, mTaxiResultSelected);
            // Only the total at index 1 is used, computed with a difference of 1.0.
            double totTarif = (double)tarif.GetTarif(1.0)[1];
            // One is added to the total before display. For example, 150000 shows as 150,001,-
            // when the group separator is a comma.
            totTarif++;
            txtTotTarif.Text = totTarif.ToString("#,##0") + ",-";
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            ShowTaxiBooking();
        }

        private bool IsValid()
        {
            // Stops at the first invalid passenger, and the message shows its 1-based position.
            for (int no = 0; no < mTaxiPassengerColl.Length; no++)
            {
                if (!mTaxiPassengerColl[no].IsValid)
                {
                    Engine.MessageBox("Not Valid", "Please fill data passenger (" + (no + 1) + ") !", this);
                    return false;
                }
            }

            return true;
        }
        private void ShowTaxiBooking()
        {
            Engine.Vibrate(this);
            if (!IsValid()) return;
            
            Intent intent = new Intent(this, typeof(TaxiBooking));
            intent.PutExtra("mTaxiFind", JsonConvert.SerializeObject(mTaxiFind));
            intent.PutExtra("mTaxiResultSelected", JsonConvert.SerializeObject(mTaxiResultSelected));
            intent.PutExtra("mTaxiPassenger", JsonConvert.SerializeObject(mTaxiPassengerColl));
            // Sent as JSON 0, which TaxiBooking reads back as a double difference.
            intent.PutExtra("mTotDiff", JsonConvert.SerializeObject(0));
            // Sent as true so that TaxiBooking's button actually creates the booking.
            intent.PutExtra("IsBookingMode", JsonConvert.SerializeObject(true));
            StartActivity(intent);
        }
    }
}
