/*
 * Shows the user's bookings, fetched through BookingHistory, in an AdapterTaxiBookingList whose
 * countdown timers stop once IsDestroyTimer is set. The list stays hidden while the fetch runs and
 * is shown again after the adapter is attached and sized. OnPause and OnDestroy stop the current
 * adapter's timers. OnRestart stops them too, then reloads, which builds a fresh adapter from new
 * data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Widget;

using PELDERIX.Mobile.Adapter;
using PELDERIX.Mobile.Fragments.Dialogs.Progress;
using PELDERIX.Mobile.Booking;
using PELDERIX.Mobile.Base;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "Booking List", Icon = "@drawable/icon")]
    public class TaxiBookingList : FragmentActivity
    {
        private ListView listViewBooking;
        private ProgressDlg progressDlg;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            // Create your application here
            SetContentView(Resource.Layout.fragment_taxi_booking);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Color.ParseColor("#1dc0dd"));
            }

            listViewBooking = FindViewById<ListView>(Resource.Id.listViewBooking);
            
            // Not awaited, so OnCreate returns while the fetch is still running, and the adapter
            // is attached later.
            Load();
        }

        private async Task Load()
        {
            await SetAdapterBooking();
        }
        private async Task SetAdapterBooking()
        {
            // Hidden until the new adapter is set and its height recalculated, so that partial
            // content is never shown.
            listViewBooking.Visibility = Android.Views.ViewStates.Gone;
            var booking = new BookingHistory();
            Base.TaxiBookingList[] listBookingColl = await booking.GetBookingData();
            listViewBooking.DividerHeight = 0;
            var adpTaxiBooking = new AdapterTaxiBookingList(this, listBookingColl, AdapterTaxiBookingList.ActivityMode.BookingList);
            // A screen closed while the fetch ran has no OnDestroy left to stop these countdowns.
            adpTaxiBooking.IsDestroyTimer = IsFinishing;
            listViewBooking.Adapter = adpTaxiBooking;
            Engine.SetListViewHeightBasedOnChildren(listViewBooking);
            listViewBooking.Visibility = Android.Views.ViewStates.Visible;
        }
        private void DestroyTimeLimit()
        {
            // Destroy timer thread
            var adapter = (AdapterTaxiBookingList)listViewBooking.Adapter;
            // The adapter can still be null if a lifecycle callback runs before the async fetch
            // has attached one.
            if (adapter != null) adapter.IsDestroyTimer = true;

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
            // Builds a new adapter; the old one has already been flagged above, so its timers
            // stop.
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
