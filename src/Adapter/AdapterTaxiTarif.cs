/*
 * Binds an array of fare entries to rows showing the entry number, the trimmed name and
 * description, and the fare amount grouped by thousands. The row count follows the array length,
 * and each row reads the entry at its own position.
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
    public class AdapterTaxiTarif : BaseAdapter
    {
        Android.App.Activity mActivity;

        TaxiTarif[] mTaxiTarifColl;
        // OnClick
        public delegate void EventHandlerSelected(TaxiResult taxiResult);
        public event EventHandlerSelected OnSelected;

        public AdapterTaxiTarif(Android.App.Activity activity, TaxiTarif[] taxiTarifColl)
        {
            mActivity = activity;
            mTaxiTarifColl = taxiTarifColl;
        }

        #region Override BaseAdapter
        public override int Count { get { return mTaxiTarifColl.Length; } }
        /// <summary>
        /// GetItem yields null, so entries are read from the array by position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) { return null; }
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            if (view == null)
            {
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.AdapterTaxiTarif, parent, false);
            }

            var tvNo = view.FindViewById<TextView>(Resource.Id.tvMessage);
            var tvTarifName = view.FindViewById<TextView>(Resource.Id.tvNoBus);
            var tvTarifDesc = view.FindViewById<TextView>(Resource.Id.tvIP);
            var tvTarif = view.FindViewById<TextView>(Resource.Id.tvStatus);

            var item = mTaxiTarifColl[position];
            // For example, No 2 is shown as "2.".
            tvNo.Text = item.No.ToString().Trim() + ".";
            tvTarifName.Text = item.TarifName.Trim();
            tvTarifDesc.Text = item.TarifDesc.Trim();
            // For example, 75000 shows as "75,000" where the group separator is a comma; no
            // currency suffix is added.
            tvTarif.Text = item.Tarif.ToString("#,##0");

            return view;
        }
        #endregion
    }
}
