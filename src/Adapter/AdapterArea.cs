/*
 * Binds each entry of the shared list Base.mSettings.mDataArea to a list row showing its 1-based
 * number, id, area and keterangan, and raises OnSelected with that entry when a row is tapped. The
 * adapter keeps no copy of the data, so Count and the tap handler both read the same shared list.
 * Each bind stores the row position in the Tag of the tappable cells, and SelectArea reads that
 * Tag back to find the entry.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace PELDERIX.Mobile.Adapter
{
    public class AdapterArea : BaseAdapter
    {
        /// <summary>
        /// Used to inflate rows and passed to Engine.Vibrate on each tap.
        /// </summary>
        private Activity mActivity;
        public delegate void EventHandlerSelected(Fragments.Base.DataArea dataArea);
        public event EventHandlerSelected OnSelected;

        public AdapterArea(Activity activity)
        {
            mActivity = activity;
        }

        public override int Count
        {
            get { return Base.mSettings.mDataArea.Count; }
        }

        /// <summary>
        /// No item object is returned; callers get the chosen entry through OnSelected instead.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // The row id is the position itself, so the third row has id 2.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            var isNew = view == null;
            // A recycled convertView is filled again for this position; only a newly inflated row
            // gets the click handlers, so a tap selects once.
            if (isNew)
            {
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.Item_Select_Area, parent, false);
            }
            TextView tNo = view.FindViewById<TextView>(Resource.Id.item_no);
            TextView tId = view.FindViewById<TextView>(Resource.Id.item_area_id);
            TextView tArea = view.FindViewById<TextView>(Resource.Id.item_area);
            TextView tKeterangan = view.FindViewById<TextView>(Resource.Id.item_keterangan);

            var m = Base.mSettings.mDataArea[position];
            // The number is 1-based, so position 0 shows "1".
            tNo.Text = (position + 1).ToString().Trim();
            tId.Text = m.Id_Area;
            tArea.Text = m.Area;
            tKeterangan.Text = m.Keterangan;
            // Only the number, area and keterangan cells are clickable; the id cell gets no
            // handler.
            tNo.Clickable = tArea.Clickable = tKeterangan.Clickable = true;

            // The Tag is set on every bind, not just for new rows, so handlers on a recycled row
            // read the position it shows now.
            tArea.Tag = tKeterangan.Tag = tNo.Tag = position;
            if (isNew)
            {
                tNo.Click += SelectArea;
                tArea.Click += SelectArea;
                tKeterangan.Click += SelectArea;
            }
            return view;
        }

        void SelectArea(object sender, EventArgs e)
        {
            Engine.Vibrate(mActivity);
            // The Tag holds a boxed int, which is unboxed here and used as an index into the list
            // at tap time.
            int position = (int)((TextView)sender).Tag;
            // With no subscriber, a tap only vibrates.
            if (OnSelected != null)
                OnSelected(Base.mSettings.mDataArea[position]);
        }
    }
}
