/*
 * Shows the chosen trip as one row, or two for a round trip, each with the route codes, travel
 * date, departure time with the upper-cased vehicle, and the fare. Row 0 uses the first selected
 * result, the from-to codes and Date1. Row 1 uses the second result, the codes reversed and Date2,
 * and sets a different icon. The constructor flag can hide the price for the whole list.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PELDERIX.Mobile.Fragments.Taxi.Base;
using System;
using System.Diagnostics;
using System.Timers;

namespace PELDERIX.Mobile.Adapter
{
    public class AdapterTaxiRute : BaseAdapter
    {

        Android.App.Activity mActivity;
        TaxiFind mTaxiFind;
        /// <summary>
        /// Holds the first selected result and, for round trips, the second; TaxiResult2 is read
        /// only when row 1 is bound.
        /// </summary>
        TaxiResultSelected mTaxiResultSelected;
        /// <summary>
        /// Set from the constructor; false hides the fare on every row.
        /// </summary>
        bool IsShowPrice = true;

        // OnClick
        public delegate void EventHandlerSelected(TaxiResult taxiResult);
        public event EventHandlerSelected OnSelected;

        public AdapterTaxiRute(Android.App.Activity activity, TaxiFind taxiFind, TaxiResultSelected taxiResultSelected,
            bool isShowPrice)
        {
            mActivity = activity;
            mTaxiFind = taxiFind;
            mTaxiResultSelected = taxiResultSelected;
            IsShowPrice = isShowPrice;
        }

        #region Override BaseAdapter
        public override int Count
        {
            get
            {
                // One row per leg: the outbound leg, plus the return leg when the search is a
                // round trip.
                return mTaxiFind.IsRoundTrip ? 2 : 1;
            }
        }
        public override Java.Lang.Object GetItem(int position) { return null; }
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            // A recycled convertView is filled again for this position, so rows may be swapped
            // between positions.
            if (view == null)
            {
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.AdapterTaxiRute, parent, false);
            }
            var tvRute = view.FindViewById<TextView>(Resource.Id.tvRute);
            var tvTanggal = view.FindViewById<TextView>(Resource.Id.tvTanggal);
            var tvVehicle = view.FindViewById<TextView>(Resource.Id.tvIP);
            var tvPrice = view.FindViewById<TextView>(Resource.Id.tvStatus);
            var imgIcon = view.FindViewById<ImageView>(Resource.Id.imgIcon);

            //1 kali Perjalanan
            var taxiResult = mTaxiResultSelected.TaxiResult1;
            var alamatFrom = mTaxiFind.Id_From_Kode;
            var alamatTo = mTaxiFind.Id_To_Kode;
            // For example, codes X and Y give "X - Y", and row 1 turns this into "Y - X".
            var rute = alamatFrom + " - " + alamatTo;
            var tanggal = mTaxiFind.Date1;

            //2 kali Perjalanan
            if (position == 1)
            {
                taxiResult = mTaxiResultSelected.TaxiResult2;
                rute = alamatTo + " - " + alamatFrom;
                tanggal = mTaxiFind.Date2;
                imgIcon.SetImageResource(Resource.Drawable.ic_sync1);
            }

            // For example, a 07:30 departure on vehicle "van" shows "07:30 | VAN".
            var jamVehicle = taxiResult.JamBerangkat.ToString("HH:mm") + " | " + taxiResult.Vehicle.ToUpper();
            // Grouped by thousands with no trailing ",-", unlike the fares in the result list.
            var price = taxiResult.Tarif.ToString("#,##0");

            tvRute.Text = rute;
            // Full weekday and month names follow the current culture.
            tvTanggal.Text = tanggal.ToString("dddd, dd MMMM yyyy");
            tvVehicle.Text = jamVehicle;
            tvPrice.Text = price;

            if (!IsShowPrice)
                tvPrice.Visibility = ViewStates.Gone;

            return view;
        }
        #endregion
    }
}
