/*
 * Is the launcher activity. OnCreate lays out the screen and tints the status bar on Lollipop and
 * later, then calls mAccount.LoadAccount. With no saved customer it opens SignIn and finishes
 * itself. Otherwise it fills the menu list and wires the two buttons, each of which vibrates
 * briefly and then opens its taxi screen.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

using PELDERIX.Mobile.Adapter;
using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Login;
using PELDERIX.Mobile.Fragments.Taxi;

namespace PELDERIX.Mobile.Fragments.Base
{
    /// <summary>
    /// The home screen and the app's start. With no saved account it opens Sign In instead.
    /// </summary>
    [Activity(Label = "Dashboard", MainLauncher = true, Icon = "@drawable/icon")]
    public class Dashboard : FragmentActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Android accepts a window feature only if it is requested before SetContentView adds
            // the content.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Dashboard);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#1dc0dd"));
            }

            // LoadAccount also fills mAccount's static customer fields, such as mId_Customer,
            // which SQL.GetBookingHistory reads. This check must therefore run before the booking
            // screens are reachable.
            if (!mAccount.LoadAccount())
            {
                StartActivity(new Intent(this, typeof(SignIn)));
                // Finishing keeps Dashboard from staying under Sign In. The return stops OnCreate
                // before it looks up the menu and buttons.
                Finish();
                return;
            }

            ListView listMenu = FindViewById<ListView>(Resource.Id.listMenu);
            listMenu.Adapter = new AdapterMenu(this);

            Button btnFindTaxi = FindViewById<Button>(Resource.Id.btnFindTaxi);
            btnFindTaxi.Click += FindTaxiClick;
            Button btnBookingList = FindViewById<Button>(Resource.Id.btnBookingList);
            btnBookingList.Click += BookingListClick;
        }

        private void FindTaxiClick(object sender, EventArgs e)
        {
            Engine.Vibrate(this);
            StartActivity(new Intent(this, typeof(TaxiFind)));
        }

        private void BookingListClick(object sender, EventArgs e)
        {
            Engine.Vibrate(this);
            StartActivity(new Intent(this, typeof(TaxiBookingList)));
        }
    }
}
