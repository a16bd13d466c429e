/*
 * Confirms payment for a booking and waits for its booking code. OnCreate calls LoadDesign, which
 * sets up the view and reads mBooking and mDataBank from intent extras, and then calls Load, which
 * starts a countdown to the booking's payment limit. The complete button sends the confirmation
 * through SQL.SendConfirmPay. On success it switches the screen to a waiting state and starts a
 * second countdown, whose ticks poll for the booking code; ApproveEnd opens TaxiTicket once on
 * success. Subclasses override LoadDesign(int) to use their own layout.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Newtonsoft.Json;
using PELDERIX.Mobile.Fragments.Dialogs.Progress;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Fragments.Taxi.Base;
using System.Net.Http;
using PELDERIX.Mobile.Fragments.Dialogs;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Views;
using Android.Content;
using System.Collections.Generic;
using System;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "Confirm Payment", Icon = "@drawable/icon")]
    public class TaxiPayComplete : FragmentActivity
    {
        /// <summary>
        /// btnComplete is public because the payment subclasses read its text in OnBackPressed.
        /// </summary>
        public Base.TaxiBooking mBooking;
        public DataBank mDataBank;
        TextView txtStatus;
        LinearLayout pnInfoGeneral, pnLine1;
        public Button btnComplete;
        TextView txtStatusLimit, txtTimeLimitInfo;

        /// <summary>
        /// mLimitPay counts down to TglLimit, and mLimitApprove counts down to TglLimitApprove once
        /// a confirmation has been sent. Both write into txtStatusLimit.
        /// </summary>
        TimeLimit mLimitPay, mLimitApprove;
        /// <summary>
        /// IsApproveEnd is set once TaxiTicket has been started, so a repeated successful end does
        /// not open it again.
        /// </summary>
        public bool IsApproveEnd, IsPaySuccess, IsApproveSuccess;

        private ProgressDlg progressDlg;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // LoadDesign has to come first, because StartLimitPay reads mBooking and
            // txtStatusLimit, which are set there.
            LoadDesign();
            Load();
        }

        protected virtual void LoadDesign(int resId)
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(resId);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Color.ParseColor("#1dc0dd"));
            }

        }

        /// <summary>
        /// The inner LoadDesign(int) call dispatches virtually, so a subclass layout replaces
        /// TaxiPayComplete's. The lookups and extras below still run against whichever layout was
        /// set.
        /// </summary>
        protected virtual void LoadDesign()
        {
            LoadDesign(Resource.Layout.TaxiPayComplete);
            txtStatusLimit = FindViewById<TextView>(Resource.Id.txtStatusLimit);
            txtTimeLimitInfo = FindViewById<TextView>(Resource.Id.txtTimeLimitInfo);
            txtStatus = FindViewById<TextView>(Resource.Id.txtStatus);
            pnInfoGeneral = FindViewById<LinearLayout>(Resource.Id.pnInfoGeneral);
            pnLine1 = FindViewById<LinearLayout>(Resource.Id.pnLine1);

            mBooking = JsonConvert.DeserializeObject<Base.TaxiBooking>(Intent.GetStringExtra("mBooking"));
            mDataBank = JsonConvert.DeserializeObject<DataBank>(Intent.GetStringExtra("mDataBank"));

            btnComplete = FindViewById<Button>(Resource.Id.btnComplete);
            btnComplete.Click += btnComplete_Click;
        }

        protected virtual void Load()
        {
            StartLimitPay();
        }

        void StartLimitPay()
        {
            DateTime tglLimit = mBooking.TglLimit;

            //Time Limit
            mLimitPay = new TimeLimit();
            mLimitPay.Load(tglLimit, txtStatusLimit);
            mLimitPay.OnLimitTick += PayTick;
            mLimitPay.OnLimitEnd += PayEnd;
        }

        void StartLimitApprove()
        {
            // Uses TglLimitApprove, which OnComplete sets just before it calls this method.
            mLimitApprove = new TimeLimit();
            mLimitApprove.Load(mBooking.TglLimitApprove, txtStatusLimit);
            mLimitApprove.OnLimitTick += ApproveTick;
            mLimitApprove.OnLimitEnd += ApproveEnd;
        }

        void PayTick(TimeLimit timeLimit, TextView txtLimit, string dateLimitPrev)
        {
            // Timer callbacks go through RunOnUiThread before touching views, and any exception is
            // only reported through Engine.SetProgress.
            RunOnUiThread(() =>
            {
                try
                {
                    Engine.SetProgress("#ConfirmTick");
                    txtLimit.Text = dateLimitPrev;
                }
                catch (Exception ex)
                {
                    Engine.SetProgress("#ERROR (ConfirmTick) : " + ex.Message);
                }
            });
        }

        void PayEnd(TimeLimit timeLimit, TextView txtLimit, bool success, string msg)
        {
            RunOnUiThread(() =>
            {
                Engine.SetProgress("#PayEnd");
                IsPaySuccess = success;
            });
        }

        void ConfirmStop()
        {
            string msg = "";
            mLimitPay.Stop(false, msg);
        }

        async void btnComplete_Click(object sender, EventArgs e)
        {
            // After a successful confirmation the button text is "Back Home", so a second tap goes
            // home instead of sending the confirmation again.
            if (btnComplete.Text.Contains("Back Home"))
            {
                Engine.BackHome(this);
                return;
            }

            string pengirim = PELDERIX.Mobile.Base.mAccount.mNama;
            await OnComplete(pengirim);
        }

        protected virtual async Task OnComplete(string pengirim)
        {
            Engine.Vibrate(this);
            DateTime now = DateTime.Now;
            // The approval window starts 20 minutes after the tap. For example, a confirmation at
            // 10:00 gives 10:20 as TglLimitApprove.
            DateTime timeLimitApprove = now.AddMinutes(20);
            mBooking.TglLimitApprove = timeLimitApprove;


            progressDlg = ProgressDlg.NewInstance("Confirm to server", "Confirm payment, please wait...");
            progressDlg.OnDismissClick += OnDismiss;
            progressDlg.Show(this.SupportFragmentManager, "ProgressDlg");

            // Sends the booking id and total fare with the payment type and bank details from
            // mDataBank, plus pengirim and the tap time.
            bool success = await SQL.SendConfirmPay(mBooking.ID_Booking, mDataBank.Id_Payment_Type, mDataBank.Id_Bank, mDataBank.Bank, mDataBank.NoRekening
                , pengirim, now, mBooking.TotalTarif);

            // The progress dialog is closed before the result is checked, whether the call
            // succeeded or not.
            progressDlg.Dismiss();

            if (success)
            {
                txtStatusLimit.Text = "";
                txtTimeLimitInfo.Text = "Konfirmasi segera di proses.\nSilahkan tunggu sebentar...";
                btnComplete.Text = "Back Home";
                txtStatus.Text = "Waiting Ticket ...";
                // On success the general info and the first line panel are hidden, and the limit
                // text is cleared before the approval countdown writes into it.
                pnInfoGeneral.Visibility = pnLine1.Visibility = Android.Views.ViewStates.Gone;
                StartLimitApprove();
            }
            else
            {
                Toast.MakeText(this, "Upload confirm failed !\nCheck connection...", ToastLength.Long).Show();
            }
        }

        void OnDismiss(object sender, EventArgs e)
        {
            // Dismissing the progress dialog from its dismiss click hands the payment countdown to
            // Engine.TimeDestroy.
            Engine.TimeDestroy(mLimitPay);
        }

        protected override void OnDestroy()
        {
            Engine.SetProgress("#OnDestroy");
            // progressDlg is only created in OnComplete, so it can be null here.
            if (progressDlg != null)
                progressDlg.Dismiss();

            Engine.TimeDestroy(mLimitPay);
            Engine.TimeDestroy(mLimitApprove);

            base.OnDestroy();
        }

        void ApproveTick(TimeLimit timeLimit, TextView txtLimit, string dateLimitPrev)
        {
            RunOnUiThread(async () =>
            {
                try
                {
                    Engine.SetProgress("#ApproveTick");
                    txtLimit.Text = dateLimitPrev;
                    // Each tick asks the server for the booking code. When the first entry has a
                    // non-empty code that is not the text "null", it is stored in mBooking and the
                    // approval timer is stopped with success.
                    List<DataBookingKode> data = await SQL.GetBookingKode(mBooking.ID_Booking);
                    if (data != null)
                    {
                        string kode = data[0].KodeBooking.Trim();
                        if (kode != "" && kode.ToLower() != "null")
                        {
                            mBooking.KodeBooking = kode;
                            Engine.SetProgress("#KodeBooking : " + mBooking.KodeBooking);
                            mLimitApprove.Stop(true, "Kode booking received !");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Engine.SetProgress("#ERROR (ApproveTick) : " + ex.Message);
                }

            });
        }

        void ApproveEnd(TimeLimit timeLimit, TextView txtLimit, bool success, string msg)
        {
            RunOnUiThread(() =>
            {
                Engine.SetProgress("#ApproveEnd");
                IsApproveSuccess = success;
                // progressDlg was created in OnComplete, which always runs before
                // StartLimitApprove.
                progressDlg.Dismiss();
                if (success)
                {
                    if (IsApproveEnd)
                        return;
                    // TaxiTicket receives the booking, which now carries its KodeBooking, and
                    // IsFromBooking set to true.
                    Intent intent = new Intent(this, typeof(TaxiTicket));
                    intent.PutExtra("mBooking", JsonConvert.SerializeObject(mBooking));
                    intent.PutExtra("IsFromBooking", JsonConvert.SerializeObject(true));

                    StartActivity(intent);
                    IsApproveEnd = true;
                }
                else
                {
                    SetStatus(msg);
                }
            });
        }

        void ApproveStop()
        {
            mLimitApprove.Stop(false, "");
        }

        void SetStatus(string msg)
        {
        }
    }
}
