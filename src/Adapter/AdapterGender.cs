/*
 * Binds each entry of the shared list Base.mSettings.mDataGender to a row showing its 1-based
 * number, id, gender and keterangan, and raises OnSelected with that entry when a row is tapped.
 * The adapter holds no data of its own: Count, GetView and SelectGender all index the same shared
 * list. The position travels from GetView to SelectGender through the Tag of each tappable cell.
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
    public class AdapterGender : BaseAdapter
    {
        /// <summary>
        /// Used to inflate rows and to vibrate on a tap.
        /// </summary>
        private Activity mActivity;
        public delegate void EventHandlerSelected(Fragments.Base.DataGender dataGender);
        public event EventHandlerSelected OnSelected;

        public AdapterGender(Activity activity)
        {
            mActivity = activity;
        }

        public override int Count
        {
            get { return Base.mSettings.mDataGender.Count; }
        }

        /// <summary>
        /// No item object is returned; selection is reported through OnSelected.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // The row id is the position, so the first row has id 0.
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
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.Item_Select_Gender, parent, false);
            }
            TextView tNo = view.FindViewById<TextView>(Resource.Id.item_no);
            TextView tId = view.FindViewById<TextView>(Resource.Id.item_gender_id);
            TextView tGender = view.FindViewById<TextView>(Resource.Id.item_gender);
            TextView tKeterangan = view.FindViewById<TextView>(Resource.Id.item_keterangan);

            var m = Base.mSettings.mDataGender[position];
            // The number is 1-based, so position 0 shows "1".
            tNo.Text = (position + 1).ToString().Trim();
            tId.Text = m.Id_Gender;
            tGender.Text = m.Gender;
            tKeterangan.Text = m.Keterangan;
            // The id cell is left out, so tapping it selects nothing.
            tNo.Clickable = tGender.Clickable = tKeterangan.Clickable = true;

            // The Tag is set on every bind, so handlers attached when the row was first inflated
            // read the current position after recycling.
            tGender.Tag = tKeterangan.Tag = tNo.Tag = position;
            if (isNew)
            {
                tNo.Click += SelectGender;
                tGender.Click += SelectGender;
                tKeterangan.Click += SelectGender;
            }
            return view;
        }

        void SelectGender(object sender, EventArgs e)
        {
            Engine.Vibrate(mActivity);
            // The boxed int from the Tag is unboxed and used as an index into the shared list.
            int position = (int)((TextView)sender).Tag;
            // With no subscriber, a tap only vibrates.
            if (OnSelected != null)
                OnSelected(Base.mSettings.mDataGender[position]);
        }
    }
}
