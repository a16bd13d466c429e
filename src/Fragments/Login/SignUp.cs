/*
 * Runs a two-step phone registration on one button whose Tag holds the step. With Tag "0" it
 * generates a four-digit code and sends it with the phone through SQL.SendVerificationCode; on
 * success it shows the code panel and moves the Tag to "1". With Tag "1" it compares the typed
 * code with the stored one and opens SignUpInfo with the phone. The generated code lives only in
 * mKode, so both steps must happen in the same activity instance.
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

using PELDERIX.Mobile;
using PELDERIX.Mobile.Adapter;
using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Fragments.Dialogs;
using PELDERIX.Mobile.Fragments.Taxi;
using PELDERIX.Mobile.Fragments.Dialogs.Progress;

namespace PELDERIX.Mobile.Fragments.Login
{
    [Activity(Label = "Sign Up", Icon = "@drawable/icon")]
    public class SignUp : FragmentActivity
    {
        /// <summary>
        /// An empty mKode tells GetVerificationCode that no code has been generated yet.
        /// </summary>
        string mKode = "", mFileSignUp;
        EditText txtPhone, txtKode;
        TextView txtInfo, txtStatusLimit;

        Android.Widget.LinearLayout pnKode, pnLine2;
        Android.Widget.Button btnSignUp;

        bool IsGetCodeSuccess = false;

        TimeLimit mLimitGetCode;

        ProgressDlg progressDlg;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Fragments_Login_SignUp);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#1dc0dd"));
            }
            
            btnSignUp = FindViewById<Button>(Resource.Id.btnSignUp);
            txtPhone = FindViewById<EditText>(Resource.Id.txtPhone);
            txtKode = FindViewById<EditText>(Resource.Id.txtKode);
            pnKode = FindViewById<LinearLayout>(Resource.Id.pnKode);
            pnLine2 = FindViewById<LinearLayout>(Resource.Id.pnLine2);
            txtInfo = FindViewById<TextView>(Resource.Id.txtInfo);
            txtInfo.Text = "";

            txtStatusLimit = FindViewById<TextView>(Resource.Id.txtStatusLimit);

            // Tag "0" selects the request-code step. GetVerificationCode changes it to "1" only
            // after a send that is neither "Exist" nor "Error".
            btnSignUp.Tag = "0";
            btnSignUp.Click += new EventHandler(SignUpClick);

            txtPhone.FocusChange += Engine.OnFocus;
            txtPhone.Tag = "Phone";
            txtKode.FocusChange += Engine.OnFocus;
            txtKode.Tag = "Verification Code";
        }

        private void SignUpClick(object sender, EventArgs e)
        {
            Engine.Vibrate(this);
            // The Tag is cast to string and compared with "0"; any other value goes to the
            // code-entry step.
            if ((string)btnSignUp.Tag == "0")
                GetVerificationCode();
            else
                EnterVerificationCode();
        }



        #region SIGN UP


        private string GetPhone()
        {
            // Uses the same normalisation as the login screen, e.g. "0812 345-678" becomes
            // "0812345678".
            return txtPhone.Text.Replace("-", "").Replace(" ", "").Trim();
        }

        private async void GetVerificationCode()
        {
            if (Engine.IsEmpty(txtPhone))
                return;

            // A second tap while the first request is pending sends the same code again.
            if (mKode == "") mKode = Engine.GetRandomDigits(4);
            
            // The returned string decides the outcome. "Exist" and "Error" each show a message and
            // leave the button on step "0"; any other value counts as sent.
            string result = await SQL.SendVerificationCode(GetPhone(), mKode);
            if (result == "Exist")
            {
                Engine.MessageBox("Sign Up", "Maaf, no telepon ini sudah terdaftar !", this);
            }
            else if (result == "Error")
            {
                Engine.MessageBox("Sign Up", "Koneksi terputus, silahkan coba lagi.", this);
            }
            else
            {
                // Both panels are shown together, and the button text and Tag change so the next
                // tap checks the code instead of requesting another.
                pnKode.Visibility = pnLine2.Visibility = ViewStates.Visible;
                btnSignUp.Text = "Enter verification code";
                btnSignUp.Tag = "1";
            }
        }

        private void EnterVerificationCode()
        {
            string code = txtKode.Text.Trim();
            if (code == "")
                return;

            // The typed code must equal mKode exactly, including leading zeros such as "0427". On
            // a mismatch, focus returns to the code field for a retry.
            if (code != mKode)
            {
                Engine.MessageBox("Kode Registrasi", " Maaf, kode registrasi tdk valid !", this);
                txtKode.RequestFocus();
                return;
            }

            // The phone is read again through GetPhone at this point, so the field's current
            // content is what SignUpInfo receives.
            Intent intent = new Intent(this, typeof(SignUpInfo));
            intent.PutExtra("FileSignUp", mFileSignUp);
            intent.PutExtra("Tlp", GetPhone());

            StartActivity(intent);
        }

        private void SetStatus(string msg)
        {
            Engine.MessageBox("Sign Up", msg, this);
        }
        #endregion

    }
}
