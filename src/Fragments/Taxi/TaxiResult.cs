/*
 * Lists taxi schedules for one leg of a trip and records the user's pick into a TaxiResultSelected
 * that is passed between screens as JSON. The mode extra chooses the leg: '1' shows the departure
 * list and date from mTaxiResult1, and '2' shows the return list and date from mTaxiResult2 with
 * the round-trip image. Selecting a row stores it in the matching slot. A round trip still on the
 * first leg then opens a new instance of this activity in mode '2' with all the state; otherwise
 * TaxiConfirmation opens with the search and the selections.
 */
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
using PELDERIX.Mobile.Fragments.Taxi;
using PELDERIX.Mobile.Fragments.Dialogs;
using PELDERIX.Mobile.Fragments.Dialogs.Progress;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "Find Result", Icon = "@drawable/icon")]
    public class TaxiResult : FragmentActivity
    {
        List<Base.TaxiResult> mTaxiResult1 = new List<Base.TaxiResult>();
        List<Base.TaxiResult> mTaxiResult2 = new List<Base.TaxiResult>();
        Base.TaxiFind mTaxiFind;
        Base.TaxiResultSelected mTaxiResultSelected;
        bool IsSelected = false;
        /// <summary>
        /// '1' is the departure leg and '2' the return leg. The "mMode" extra replaces this
        /// default.
        /// </summary>
        char mMode = '1';

        ListView mListViewTaxi;
        TextView txtTitle, txtDate;
        ImageView imgRute;

        ProgressDlg progressDlg;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Fragments_Taxi_TaxiResult);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#1dc0dd"));
            }

            txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            txtDate = FindViewById<TextView>(Resource.Id.txtDate);
            imgRute = FindViewById<ImageView>(Resource.Id.imgRute);
            mListViewTaxi = FindViewById<ListView>(Resource.Id.listViewTaxi);

            // All five extras are required and JSON-encoded. mMode is a serialised char, as
            // ShowTaxiResult writes it.
            mMode = JsonConvert.DeserializeObject<char>(Intent.GetStringExtra("mMode"));
            mTaxiFind = JsonConvert.DeserializeObject<Base.TaxiFind>(Intent.GetStringExtra("mTaxiFind"));
            mTaxiResultSelected = JsonConvert.DeserializeObject<Base.TaxiResultSelected>(Intent.GetStringExtra("mTaxiResultSelected"));
            mTaxiResult1 = JsonConvert.DeserializeObject<List<Base.TaxiResult>>(Intent.GetStringExtra("mTaxiResult1"));
            mTaxiResult2 = JsonConvert.DeserializeObject<List<Base.TaxiResult>>(Intent.GetStringExtra("mTaxiResult2"));

            Load();
        }

        private void Load()
        {
            string title = "Keberangkatan";
            string dateRute = mTaxiFind.DatePrev1;
            // Departure values are the default. Only mode '2' switches the title, date, image and
            // list, so any other mode behaves as '1'.
            List<Base.TaxiResult> taxiResultColl = mTaxiResult1;

            if (mMode == '2')
            {
                title = "Kepulangan";
                dateRute = mTaxiFind.DatePrev2;
                imgRute.SetImageResource(Resource.Drawable.Flight_Round2);
                taxiResultColl = mTaxiResult2;
            }

            txtTitle.Text = title;
            txtDate.Text = dateRute;
            SetAdapter(taxiResultColl);
        }

        private void SetAdapter(List<Base.TaxiResult> taxiResultColl)
        {
            mListViewTaxi.DividerHeight = 0;
            AdapterTaxiResult adapterTaxiResult = new AdapterTaxiResult(this, taxiResultColl);
            adapterTaxiResult.OnSelected += new AdapterTaxiResult.EventHandlerSelected(OnSelected);
            mListViewTaxi.Adapter = adapterTaxiResult;

            Engine.SetProgress("#B6");
        }

        private void OnSelected(Base.TaxiResult taxiResult)
        {
            // Any mode other than '1' writes the second slot. The first pick carries into the
            // second screen through the serialised mTaxiResultSelected.
            if (mMode == '1')
                mTaxiResultSelected.TaxiResult1 = taxiResult;
            else
                mTaxiResultSelected.TaxiResult2 = taxiResult;

            IsSelected = true;

            // Example: a round-trip pick in mode '1' opens a second TaxiResult in mode '2'. A pick
            // there, or any pick on a one-way trip, goes to confirmation.
            if (mTaxiFind.IsRoundTrip && mMode == '1')
                ShowTaxiResult('2');
            else
                ShowTaxiConfirmation();
        }

        private bool IsValid()
        {
            if (!IsSelected)
            {
                Engine.MessageBox("Taxi Result", "Please select schedule !", this);
                return false;
            }
            
            return true;
        }

        private void ShowTaxiResult(char mode)
        {
            // A new activity is started rather than reloading this one, so back from the return
            // list shows the departure list again.
            Intent intent = new Intent(this, typeof(TaxiResult));
            intent.PutExtra("mMode", JsonConvert.SerializeObject(mode));
            intent.PutExtra("mTaxiResultSelected", JsonConvert.SerializeObject(mTaxiResultSelected));
            intent.PutExtra("mTaxiResult1", JsonConvert.SerializeObject(mTaxiResult1));
            intent.PutExtra("mTaxiResult2", JsonConvert.SerializeObject(mTaxiResult2));
            intent.PutExtra("mTaxiFind", JsonConvert.SerializeObject(mTaxiFind));

            StartActivity(intent);
        }

        private void ShowTaxiConfirmation()
        {
            // Only the search and the selections are passed on; the result lists are not.
            Intent intent = new Intent(this, typeof(TaxiConfirmation));
            intent.PutExtra("mTaxiFind", JsonConvert.SerializeObject(mTaxiFind));
            intent.PutExtra("mTaxiResultSelected", JsonConvert.SerializeObject(mTaxiResultSelected));
            StartActivity(intent);
        }

    }
}
