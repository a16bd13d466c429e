/*
 * Runs the last sign-up step: the user picks a username and password, and the account is created
 * with the phone number handed in through the intent. OnCreate binds the form and reads the phone
 * extra. SignUpClick checks the fields, generates a customer id and retries SQL.SignUp until it
 * succeeds, then saves the account locally and opens the dashboard. The lifecycle handlers close
 * progressDlg whenever it is set.
 */
using System;
using System.Net.Http;
using System.Data.SqlClient;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using PELDERIX.Mobile.Fragments.Dialogs.Picker;
using PELDERIX.Mobile.Fragments.Dialogs.Progress;
using Newtonsoft.Json;

namespace PELDERIX.Mobile.Fragments.Login
{
	[Activity (Label = "Personal Information", Icon = "@drawable/icon")]
	public class SignUpInfo : FragmentActivity
	{
		string mFileSignUp;

		private EditText txtUsername;
		private EditText txtPassword;
		private EditText txtPassword2;
		private TextView txtInfo;

		private TextView txtStatusLimit;
		private Button btnSignUp;

		/// <summary>
		/// Replaced in OnCreate by the "Tlp" intent extra, which is null when the extra is absent.
		/// </summary>
		string mTlp="";
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);


			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView (Resource.Layout.SignUpInfo);

			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop) {
				Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
				Window.SetStatusBarColor (Color.ParseColor("#1dc0dd"));
			}

			btnSignUp = this.FindViewById<Button> (Resource.Id.btnSignUp);

			txtUsername = this.FindViewById<EditText> (Resource.Id.txtUsername);
			txtPassword = this.FindViewById<EditText> (Resource.Id.txtPassword);
			txtPassword2 = this.FindViewById<EditText> (Resource.Id.txtPassword2);


			txtInfo = this.FindViewById<TextView> (Resource.Id.txtInfo);
			txtInfo.Text = "";


			txtStatusLimit = this.FindViewById<TextView> (Resource.Id.txtStatusLimit);

			btnSignUp.Click += SignUpClick;

			// Each box's Tag is set for Engine.OnFocus, the shared focus handler. Both password
			// boxes use the same tag.
			txtUsername.FocusChange += Engine.OnFocus;
			txtUsername.Tag = "Username";

			txtPassword.FocusChange += Engine.OnFocus;
			txtPassword.Tag = "Password";
			txtPassword2.FocusChange += Engine.OnFocus;
			txtPassword2.Tag = "Password";

			mTlp = this.Intent.GetStringExtra ("Tlp");
		}

		private async void SignUpClick(object sender, EventArgs e)
		{
			Engine.Vibrate (this);

			// Engine.IsEmpty checks the boxes in order, and the click stops at the first empty
			// one.
			if (Engine.IsEmpty (txtUsername))
				return;
			if (Engine.IsEmpty (txtPassword))
				return;
			if (Engine.IsEmpty (txtPassword2))
				return;


			string username = txtUsername.Text.Trim ();
			string password = txtPassword.Text.Trim ();
			string password2 = txtPassword2.Text.Trim ();
			// Passwords are compared after trimming, so leading or trailing spaces do not count.
			if (password != password2) {
				ShowMsg ("Please re-type password !");
				txtPassword2.RequestFocus ();
				return;
			}

			string id_customer = "";
			// The date is taken once, so every retry keeps the same year and month and only the
			// random digits change.
			DateTime date = DateTime.Now;
			bool isDone = false;
			while (isDone == false) {
				// The id is the two-digit year, the two-digit month, then the GetRandomDigits(4)
				// result, for example "2405" followed by that suffix.
				id_customer = date.ToString ("yy") + date.ToString ("MM") + Engine.GetRandomDigits(4);
				// When SQL.SignUp returns false, a new id is generated and the call is made again.
				// The loop ends once it returns true.
				isDone = await SQL.SignUp (id_customer, username, password, mTlp, this);
			}
			// The account is saved locally only after the server sign-up succeeds, using the final
			// id.
			PELDERIX.Mobile.Base.mAccount.SaveAccount (id_customer, username, mTlp, password, true, true);

			Intent act = new Intent (this, typeof(Base.Dashboard));
			this.StartActivity (act);
		
		}


		protected override void OnPause ()
		{
			Engine.SetProgress ("#OnPause");
			// progressDlg is closed here, in OnDestroy and in OnRestart whenever it is set.
			if (progressDlg != null)
				progressDlg.Dismiss ();
			
			base.OnPause ();
		}

		ProgressDlg progressDlg;
		protected override void OnDestroy ()
		{
			Engine.SetProgress ("#OnDestroy");
			if (progressDlg != null)
				progressDlg.Dismiss ();
			base.OnDestroy ();
		}
		protected override void OnRestart ()
		{
			Engine.SetProgress ("#OnRestart");

			if (progressDlg != null)
				progressDlg.Dismiss ();
			
			base.OnRestart ();
		}
		private void ShowMsg(string msg)
		{
			Engine.MessageBox ("Sign Up Info", msg, this);
		}


	}
	public class User
	{
		public string Phone;
		public string Pass;
	}
}
