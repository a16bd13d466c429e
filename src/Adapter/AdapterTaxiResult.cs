/*
 * Binds a list of taxi search results to rows showing departure time, vehicle, fare and the normal
 * fare struck through. Tapping a row raises OnSelected with the tapped result. Each of the four
 * text views stores the row position in its Tag, and one SelectItem handler reads that Tag back to
 * pick the result from the same list the adapter displays.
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
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;

namespace PELDERIX.Mobile.Adapter
{
    public class AdapterTaxiResult : BaseAdapter
    {
        Android.App.Activity mActivity;

        List<TaxiResult> mTaxiResultColl;
        // OnClick
        public delegate void EventHandlerSelected(TaxiResult taxiResult);
        /// <summary>
        /// Raised with the tapped result; with no subscriber a tap still runs the Engine calls but
        /// selects nothing.
        /// </summary>
        public event EventHandlerSelected OnSelected;

        public AdapterTaxiResult(Android.App.Activity activity, List<TaxiResult> taxiResultColl)
        {
            mActivity = activity;
            mTaxiResultColl = taxiResultColl;
        }

        #region Override BaseAdapter
        public override int Count { get { return mTaxiResultColl.Count; } }
        public override Java.Lang.Object GetItem(int position) { return null; }
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // Recorded before inflating so that click handlers are attached only to freshly
            // inflated views.
            var isNew = view == null;

            if (isNew)
            {
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.AdapterTaxiResult, parent, false);
            }

            var tvJam = view.FindViewById<TextView>(Resource.Id.tvNama);
            var tvType = view.FindViewById<TextView>(Resource.Id.tvTlp);
            var tvTarif = view.FindViewById<TextView>(Resource.Id.tvStatus);
            var tvTarifNormal = view.FindViewById<TextView>(Resource.Id.tvAlamatTujuan);
            // Assigns the flag outright rather than combining it, so the normal fare always
            // appears struck through and any other paint flags on that view are replaced.
            tvTarifNormal.PaintFlags = PaintFlags.StrikeThruText;

            var item = mTaxiResultColl[position];
            tvJam.Text = item.JamBerangkat.ToString("HH:mm");
            tvType.Text = item.Vehicle;
            // For example, 150000 formats as "150,000,-" where the current culture's group
            // separator is a comma.
            tvTarif.Text = item.Tarif.ToString("#,##0") + ",-";
            tvTarifNormal.Text = item.TarifNormal.ToString("#,##0") + ",-";

            // Events
            tvJam.Clickable = tvType.Clickable = tvTarif.Clickable = tvTarifNormal.Clickable = true;
            // Refreshed on every bind, so a recycled view reports the position it now shows, not
            // the one it was created for.
            tvJam.Tag = tvType.Tag = tvTarif.Tag = tvTarifNormal.Tag = position;
            // Subscribing only on new views keeps a recycled view from firing SelectItem several
            // times per tap.
            if (isNew)
            {
                tvJam.Click += SelectItem;
                tvType.Click += SelectItem;
                tvTarif.Click += SelectItem;
                tvTarifNormal.Click += SelectItem;
            }

            return view;
        }

        private void SelectItem(object sender, EventArgs e)
        {
            Engine.SetProgress(sender.ToString());
            Engine.Vibrate(mActivity);

            // The Tag holds the position stored in GetView; the sender is one of the four
            // TextViews wired there.
            var pos = (int)((TextView)sender).Tag;
            if (OnSelected != null)
                OnSelected(mTaxiResultColl[pos]);
        }
        #endregion
    }
}
