/*
 * Binds an array of passengers to list rows. Each row shows the passenger's number, a
 * gender-prefixed name, the phone, and a route built from the pickup and destination addresses
 * plus the from and to codes of a shared TaxiFind. For a round trip a second route line shows the
 * return leg with the codes swapped; otherwise that line stays hidden.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PELDERIX.Mobile;
using PELDERIX.Mobile.Fragments.Taxi.Base;
using Java.Net;
using Java.Util;
using System;
using System.Net.Http.Headers;
using System.Timers;

namespace PELDERIX.Mobile.Adapter
{
    public class AdapterTaxiPassengerDetail : BaseAdapter
    {
        FragmentActivity mActivity;
        TaxiPassenger[] mTaxiPassengerColl;
        /// <summary>
        /// Shared search criteria that supply the from and to codes and the round-trip flag used by
        /// every row.
        /// </summary>
        TaxiFind mTaxiFind;

        public AdapterTaxiPassengerDetail(FragmentActivity activity, TaxiPassenger[] taxiPassengerColl, TaxiFind taxiFind)
        {
            mActivity = activity;
            mTaxiPassengerColl = taxiPassengerColl;
            mTaxiFind = taxiFind;
        }

        #region Override BaseAdapter
        public override int Count { get { return mTaxiPassengerColl.Length; } }
        /// <summary>
        /// GetItem yields null, so callers read passengers by position from the array rather than
        /// through the adapter.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) { return null; }
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            if (view == null)
            {
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.AdapterPassenger, parent, false);
            }

            var tvNo = view.FindViewById<TextView>(Resource.Id.tvMessage);
            var tvNama = view.FindViewById<TextView>(Resource.Id.tvNoBus);
            var tvTlp = view.FindViewById<TextView>(Resource.Id.tvUserName);
            var tvRoute = view.FindViewById<TextView>(Resource.Id.tvRoute);
            var tvRoute2 = view.FindViewById<TextView>(Resource.Id.tvRoute2);
            // Hidden on every bind, so a recycled round-trip row does not keep showing its return
            // leg when the search is one-way.
            tvRoute2.Visibility = ViewStates.Gone;

            var item = mTaxiPassengerColl[position];
            var strGender = Engine.GetGender(item.ID_Gender).Gender;
            // For example, No 3 is shown as "3.".
            tvNo.Text = item.No.ToString().Trim() + ".";
            tvNama.Text = strGender + " " + item.Nama.Trim();
            tvTlp.Text = item.Tlp.Trim();

            var alamatFrom = mTaxiFind.Id_From_Kode;
            var alamatTo = mTaxiFind.Id_To_Kode;
            // For example, pickup "A", destination "B" and codes X and Y give "A (X) > B (Y)".
            var route = item.AlamatJemput1 + " (" + alamatFrom + ") > " + item.AlamatTujuan1 + " (" + alamatTo + ")";
            tvRoute.Text = route;

            if (mTaxiFind.IsRoundTrip)
            {
                // The return leg pairs the second addresses with the codes reversed, for example
                // "C (Y) > D (X)".
                var route2 = item.AlamatJemput2 + " (" + alamatTo + ") > " + item.AlamatTujuan2 + " (" + alamatFrom + ")";
                tvRoute2.Text = route2;
                tvRoute2.Visibility = ViewStates.Visible;
            }

            return view;
        }
        #endregion
    }
}
