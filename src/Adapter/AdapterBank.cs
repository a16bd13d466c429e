/*
 * Binds each entry of the shared list Base.mSettings.mDataBank to a row showing its 1-based
 * number, id, bank, account number and owner, and raises OnSelected with that entry when any of
 * those five cells is tapped. Count and the tap handler both read the shared list directly, so
 * they stay in step with it. The position is written into each cell's Tag on every bind, and
 * SelectBank uses it to find the entry.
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
    public class AdapterBank : BaseAdapter
    {
        /// <summary>
        /// Used for inflating rows and for the vibration on a tap.
        /// </summary>
        private Activity mActivity;
        public delegate void EventHandlerSelected(Fragments.Base.DataBank dataBank);
        public event EventHandlerSelected OnSelected;

        public AdapterBank(Activity activity)
        {
            mActivity = activity;
        }

        public override int Count
        {
            get { return Base.mSettings.mDataBank.Count; }
        }

        /// <summary>
        /// No item object is returned; the selected entry reaches callers through OnSelected.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // The row id equals the position.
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
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.Item_Select_Bank, parent, false);
            }
            TextView tNo = view.FindViewById<TextView>(Resource.Id.item_no);
            TextView tId = view.FindViewById<TextView>(Resource.Id.item_bank_id);
            TextView tBank = view.FindViewById<TextView>(Resource.Id.item_bank);
            TextView tNoRekening = view.FindViewById<TextView>(Resource.Id.item_bank_norekening);
            TextView tPemilik = view.FindViewById<TextView>(Resource.Id.item_bank_pemilik);

            var m = Base.mSettings.mDataBank[position];
            // The number is 1-based, so position 4 shows "5".
            tNo.Text = (position + 1).ToString().Trim();
            tId.Text = m.Id_Bank;
            tBank.Text = m.Bank;
            tNoRekening.Text = m.NoRekening;
            tPemilik.Text = m.Pemilik; 
            // Unlike the area and gender lists, the id cell is tappable here too, so all five
            // cells select the row.
            tId.Clickable = tNo.Clickable = tBank.Clickable = tNoRekening.Clickable = tPemilik.Clickable = true;

            // The Tag is rewritten on each bind, so a reused row reports the position it currently
            // shows, not the one it was created for.
            tId.Tag = tNo.Tag = tBank.Tag = tNoRekening.Tag = tPemilik.Tag = position;
            if (isNew)
            {
                tId.Click += SelectBank;
                tNo.Click += SelectBank;
                tBank.Click += SelectBank;
                tNoRekening.Click += SelectBank;
                tPemilik.Click += SelectBank;
            }
            return view;
        }

        void SelectBank(object sender, EventArgs e)
        {
            Engine.Vibrate(mActivity);
            // The boxed int from the Tag indexes the shared list as it is at the moment of the
            // tap.
            int position = (int)((TextView)sender).Tag;
            // Without a subscriber, a tap only vibrates.
            if (OnSelected != null)
                OnSelected(Base.mSettings.mDataBank[position]);
        }
    }
}
