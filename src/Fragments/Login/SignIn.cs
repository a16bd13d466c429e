/*
 * Shows the phone-and-password login screen. OnCreate wires the two fields and two click handlers.
 * SignInClick checks both fields, normalises the phone and queries SQL.SignIn; on a non-empty
 * result it saves the first customer row through mAccount and opens the Dashboard. SignUpClick
 * passes whatever has been typed to the SignUp activity as a JSON-serialised User. OnBackPressed
 * asks for confirmation before closing the app's activities.
 */
using System;
using System.Collections.Generic;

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
using PELDERIX.Mobile.Fragments.Dialogs;
using PELDERIX.Mobile.Fragments.Dialogs.Progress;

namespace PELDERIX.Mobile.Fragments.Login
{
    [Activity(Label = "Sign In", Icon = "@drawable/icon")]
    public class SignIn : FragmentActivity
    {
        TimeLimit mLimitSignIn;

        EditText txtPhone, txtPassword;
        TextView txtInfo, txtStatusLimit;

        string mFileSignIn;
        bool IsSignInEnd = false, IsSignInSuccess = false;

        ProgressDlg progressDlg;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Fragments_Login_SignIn);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#1dc0dd"));
            }

            Button btnSignIn = FindViewById<Button>(Resource.Id.btnSignIn);
            TextView txtSignUp = FindViewById<TextView>(Resource.Id.txtSignUp);
            txtPhone = FindViewById<EditText>(Resource.Id.txtPhone);
            // The Tag string labels the field; the same EditText is later passed to Engine.IsEmpty
            // and is the sender seen by Engine.OnFocus.
            txtPhone.Tag = "Phone";
            txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
            txtPassword.Tag = "Password";
            txtInfo = FindViewById<TextView>(Resource.Id.txtInfo);
            txtInfo.Text = "";

            txtStatusLimit = FindViewById<TextView>(Resource.Id.txtStatusLimit);
            
            btnSignIn.Click += new EventHandler(SignInClick);
            txtSignUp.Click += new EventHandler(SignUpClick);

            txtPhone.FocusChange += Engine.OnFocus;
            txtPassword.FocusChange += Engine.OnFocus;
        }

        private void SignUpClick(object sender, EventArgs e)
        {
            Engine.Vibrate(this);

            // The typed phone and password are forwarded under the "User" extra so the SignUp
            // screen starts with them. Only trimming is applied here, not the dash and space
            // stripping that GetPhone does.
            User user = new User();
            user.Phone = txtPhone.Text.Trim();
            user.Pass = txtPassword.Text.Trim();
            
            Intent intent = new Intent(this, typeof(SignUp));
            intent.PutExtra("User", JsonConvert.SerializeObject(user));
            StartActivity(intent);
        }

        /// <summary>
        /// async void is what the Click event signature allows. The await on SQL.SignIn resumes
        /// this handler after the query, so the message boxes and StartActivity below run only once
        /// the result is back.
        /// </summary>
        private async void SignInClick(object sender, EventArgs e)
        {
            Engine.Vibrate(this);

            // The checks stop at the first empty field, phone before password, and do no query.
            if (Engine.IsEmpty(txtPhone))
                return;

            if (Engine.IsEmpty(txtPassword))
                return;
            
            // The phone is normalised so the query and the stored account use the same form, e.g.
            // "0812-345 678" becomes "0812345678".
            string tlp = GetPhone();
            string pass = txtPassword.Text.Trim();

            List<SQL.Customers> cust = await SQL.SignIn(tlp, pass);

            // A null list and an empty list are both treated as no match and show the same
            // message.
            if (cust == null) 
            {
                Engine.MessageBox("Sign In", "Login gagal, username/pass salah !", this);
                return;
            }

            if (cust.Count == 0)
            {
                Engine.MessageBox("Sign In", "Login gagal, username/pass salah !", this);
                return;
            }

            // Only the first row is used if several match. Its cash and credit flags go through
            // Engine.ToBoolean and are saved with the normalised phone and the trimmed password.
            mAccount.SaveAccount(cust[0].ID_Customer, cust[0].Nama, tlp, pass, Engine.ToBoolean(cust[0].IsAllowCash), Engine.ToBoolean(cust[0].IsAllowCredit));

            // The Dashboard is started without finishing this activity, so the login screen stays
            // on the back stack.
            Intent intent = new Intent(this, typeof(Fragments.Base.Dashboard));
            StartActivity(intent);
        }


        private void SetStatus(string msg)
        {
            Engine.MessageBox("Sign In", msg, this);
        }

        private string GetPhone()
        {
            // Replace runs before Trim, so inner dashes and spaces are removed too; any other
            // character, such as a leading plus sign, is kept.
            return txtPhone.Text.Replace("-", "").Replace(" ", "").Trim();
        }

        public override void OnBackPressed()
        {
            // Back does not close the screen directly. It asks first, and the positive button
            // calls FinishAffinity, which finishes this activity and the ones below it in the same
            // task.
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle("Exit");
            alert.SetMessage("Anda ingin keluar dari aplikasi ini ?");
            alert.SetPositiveButton("Ya", (senderAlert, args) =>
            {
                FinishAffinity();
            });

            // The empty negative handler only dismisses the dialog and leaves the screen open.
            alert.SetNegativeButton("Batal", (senderAlert, args) =>
            {
            });

            alert.Create().Show();
        }
    }
}
