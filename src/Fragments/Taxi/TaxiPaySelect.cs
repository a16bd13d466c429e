/*
 * Shows the payment choices for a taxi booking passed in as JSON, with its total fare and a
 * countdown to the payment deadline. OnCreate deserialises the booking and the IsFromBooking flag.
 * Load then fills the payment-type list from mSettings, formats the total and starts a TimeLimit.
 * Picking a row stops the countdown and opens the transfer, cash or credit screen, passing the
 * booking, a bank record and the payment type as JSON extras. The countdown is rebuilt on each
 * resume and released on pause and destroy; if it ends unsuccessfully, the screen leaves through
 * OnBackPressed.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Newtonsoft.Json;

using PELDERIX.Mobile;
using PELDERIX.Mobile.Adapter;
using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Fragments.Taxi;
using PELDERIX.Mobile.Fragments.Dialogs;
using PELDERIX.Mobile.Fragments.Dialogs.Picker;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "Payment", Icon = "@drawable/icon")]
    public class TaxiPaySelect : FragmentActivity
    {
        /// <summary>
        /// The default is replaced in OnCreate by the "IsFromBooking" extra, which must hold a JSON
        /// boolean.
        /// </summary>
        bool IsFromBooking = true;

        Base.TaxiBooking mBooking;

        TextView txtTotTarif, txtStatusLimit, txtTimeLimitEnd;
        ListView listViewPaymentType;

        TimeLimit mLimitPay;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Fragments_Taxi_TaxiPaySelect);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#1dc0dd"));
            }

            txtTotTarif = FindViewById<TextView>(Resource.Id.txtTotTarif);
            txtStatusLimit = FindViewById<TextView>(Resource.Id.txtStatusLimit);
            txtTimeLimitEnd = FindViewById<TextView>(Resource.Id.txtTimeLimitEnd);
            listViewPaymentType = FindViewById<ListView>(Resource.Id.listViewPaymentType);

            // Both extras are required: the booking supplies the TotalTarif and TglLimit used by
            // Load and StartLimit.
            mBooking = JsonConvert.DeserializeObject<Base.TaxiBooking>(Intent.GetStringExtra("mBooking"));
            IsFromBooking = JsonConvert.DeserializeObject<bool>(Intent.GetStringExtra("IsFromBooking"));

            Load();

            Engine.SetProgress("#U7");
        }

        private void Load()
        {
            SetAdapterPaymentType();
            // The format gives a group separator and no decimals, e.g. 150000 becomes "Rp.
            // 150,000,-" or "Rp. 150.000,-" depending on the current culture.
            txtTotTarif.Text = "Rp. " + mBooking.TotalTarif.ToString("#,##0") + ",-";
            StartLimit();
        }

        /// <summary>
        /// Each call builds a new TimeLimit, so the previous one has to be released first, as
        /// OnResume does through Engine.TimeDestroy.
        /// </summary>
        private void StartLimit()
        {
            DateTime tgl = mBooking.TglLimit;
            string dateLimit = tgl.ToString("HH:mm");
            // When the deadline falls on today's date only "HH:mm" is shown; on any other day the
            // "dd-MM-yy" date is added in front of the time.
            if (DateTime.Now.ToString("ddMMyy") != tgl.ToString("ddMMyy"))
                dateLimit = tgl.ToString("dd-MM-yy HH:mm");
            
            txtTimeLimitEnd.Text = dateLimit;
            mLimitPay = new TimeLimit();
            mLimitPay.Load(tgl, txtStatusLimit);
            // Both handlers make their view changes inside RunOnUiThread.
            mLimitPay.OnLimitTick += new TimeLimit.EventHandlerTick(PayTick);
            mLimitPay.OnLimitEnd += new TimeLimit.EventHandlerEnd(PayEnd);
        }

        private void PayTick(TimeLimit timeLimit, TextView txtLimit, string dateLimitPrev)
        {
            RunOnUiThread(async () =>
            {
                Engine.SetProgress("#PayTick");
                // The text prepared by TimeLimit is written to the view it was loaded with, which
                // is txtStatusLimit.
                txtLimit.Text = dateLimitPrev;
            });
        }

        private void PayEnd(TimeLimit timeLimit, TextView txtLimit, bool success, string msg)
        {
            RunOnUiThread(() =>
            {
                Engine.SetProgress("#PayEnd");
                // Only an unsuccessful end leaves the screen. A successful end does nothing beyond
                // the SetProgress call.
                if (!success)
                {
                    SetStatus("Limit waktu pembayaran telah habis !");
                    OnBackPressed();
                }
            });
        }

        private void SetStatus(string msg)
        {
        }

        private void PayStop()
        {
            mLimitPay.Stop(false, "");
        }

        private void SetAdapterPaymentType()
        {
            listViewPaymentType.DividerHeight = 0;
            // The rows come from the shared mSettings.mDataPaymentType list. The selection event
            // is attached before the adapter is assigned, and the list height is adjusted after
            // that.
            AdapterPaymentType adapterPaymentType = new AdapterPaymentType(this, mSettings.mDataPaymentType);
            adapterPaymentType.OnSelected += new AdapterPaymentType.EventHandlerSelected(SelectPaymentType);
            listViewPaymentType.Adapter = adapterPaymentType;

            Engine.SetListViewHeightBasedOnChildren(listViewPaymentType);
        }

        private void SelectPaymentType(DataPaymentType dataPaymentType)
        {
            string type = dataPaymentType.Id_Payment_Type.Trim();

            // Ids are trimmed before matching. Any id other than "1", "2" or "3" falls through and
            // nothing happens.
            switch (type)
            {
                case "1":  //TRANSFER
                    PaymentTransfer();
                    return;

                case "2":  //CASH
                    PaymentCash(dataPaymentType);
                    return;

                case "3":  //KREDIT
                    PaymentCredit(dataPaymentType);
                    return;
            }
        }

        private void PaymentTransfer()
        {
            // For a transfer a bank must be picked first. The DataBank overload runs on selection,
            // and only then is the countdown stopped.
            PickerBank pickerBankDlg = PickerBank.NewInstance();
            pickerBankDlg.OnSelected += new PickerBank.EventHandlerSelected(PaymentTransfer);
            pickerBankDlg.Show(SupportFragmentManager, "pickerBankDlg");
        }

        private void PaymentTransfer(DataBank dataBank)
        {
            PayStop();
            // The payment record passed on is the first entry of mSettings.mDataPaymentType rather
            // than the tapped row, so this relies on the transfer type being at index 0.
            DataPaymentType dataPaymentType = mSettings.mDataPaymentType[0];
            Intent intent = new Intent(this, typeof(TaxiPayTransfer));
            intent.PutExtra("mBooking", JsonConvert.SerializeObject(mBooking));
            intent.PutExtra("mDataBank", JsonConvert.SerializeObject(dataBank));
            intent.PutExtra("mDataPayment", JsonConvert.SerializeObject(dataPaymentType));
            StartActivity(intent);
        }

        private void PaymentCash(DataPaymentType dataPaymentType)
        {
            PayStop();
            DataBank dataBank = GetDataBank(dataPaymentType);
            Intent intent = new Intent(this, typeof(TaxiPayCash));
            intent.PutExtra("mBooking", JsonConvert.SerializeObject(mBooking));
            intent.PutExtra("mDataBank", JsonConvert.SerializeObject(dataBank));
            intent.PutExtra("mDataPayment", JsonConvert.SerializeObject(dataPaymentType));
            StartActivity(intent);
        }

        private void PaymentCredit(DataPaymentType dataPaymentType)
        {
            PayStop();
            DataBank dataBank = GetDataBank(dataPaymentType);
            Intent intent = new Intent(this, typeof(TaxiPayCredit));
            intent.PutExtra("mBooking", JsonConvert.SerializeObject(mBooking));
            intent.PutExtra("mDataBank", JsonConvert.SerializeObject(dataBank));
            intent.PutExtra("mDataPayment", JsonConvert.SerializeObject(dataPaymentType));
            StartActivity(intent);
        }

        private DataBank GetDataBank(DataPaymentType dataPaymentType)
        {
            // Cash and credit have no bank picker, so a bank record is built from the payment
            // type: both ids take Id_Payment_Type, Bank takes Nama, NoRekening takes Keterangan
            // and Pemilik stays empty.
            DataBank dataBank = new DataBank() {
                Id_Payment_Type = dataPaymentType.Id_Payment_Type,
                Id_Bank = dataPaymentType.Id_Payment_Type,
                Bank = dataPaymentType.Nama,
                NoRekening = dataPaymentType.Keterangan,
                Pemilik = ""
            };
            return dataBank;
        }


        public override void OnBackPressed()
        {
            // From a booking, back opens the Dashboard with ClearTop, which removes the activities
            // above an existing Dashboard instance. Otherwise the normal back step applies.
            if (IsFromBooking)
            {
                Intent intent = new Intent(this, typeof(Fragments.Base.Dashboard));
                intent.SetFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
            }
            else
                base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            Engine.SetProgress("#OnDestroy");
            Engine.TimeDestroy(mLimitPay);
            base.OnDestroy();
        }

        protected override void OnPause()
        {
            Engine.SetProgress("#OnPause");
            // The countdown is released whenever the screen leaves the foreground, including when
            // a payment screen is opened.
            Engine.TimeDestroy(mLimitPay);
            base.OnPause();
        }

        protected override void OnResume()
        {
            Engine.SetProgress("#OnResume");
            // OnResume also runs right after OnCreate, so the countdown Load started is released
            // and replaced here even on first start. After a pause, this recomputes the countdown
            // from TglLimit.
            Engine.TimeDestroy(mLimitPay);
            StartLimit();
            base.OnResume();
        }
    }
}
