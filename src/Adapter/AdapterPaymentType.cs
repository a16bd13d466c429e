/*
 * Builds the list of payment types the current account may use and raises OnSelected with the
 * chosen entry. The constructor reads Base.mAccount.IsAllowCash and IsAllowCredit once. It drops
 * id "2" when cash is not allowed and id "3" when credit is not allowed, and copies the remaining
 * entries with trimmed ids into its own list. GetView binds each copy's id, name and keterangan,
 * picks an icon by id, and stores the position in the Tag of the four tappable views.
 * SelectPaymentType reads that Tag back to index the same filtered list. Marker strings are passed
 * to Engine.SetProgress at several steps.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PELDERIX.Mobile.Fragments.Base;

namespace PELDERIX.Mobile.Adapter
{
    public class AdapterPaymentType : BaseAdapter
    {
        private Activity mActivity;
        public delegate void EventHandlerSelected(Fragments.Base.DataPaymentType dataPaymentType);
        public event EventHandlerSelected OnSelected;
        List<DataPaymentType> mDataPaymentTypeColl;

        public AdapterPaymentType(Activity activity, List<DataPaymentType> dataPaymentTypeColl)
        {
            mActivity = activity;
            mDataPaymentTypeColl = dataPaymentTypeColl;

            var count = 0;
            // The permission flags are read only here, so changing them later does not alter an
            // adapter that already exists.
            var isAllowCash = Base.mAccount.IsAllowCash;
            var isAllowCredit = Base.mAccount.IsAllowCredit;
            // The first pass only counts survivors to size the list. For example, ids "1", " 2"
            // and "3" with cash allowed and credit not allowed give a count of 2.
            for (int i = 0; i < dataPaymentTypeColl.Count; i++)
            {
                // Ids are compared after trimming, so an id with spaces such as " 2" is filtered
                // out too.
                if (dataPaymentTypeColl[i].Id_Payment_Type.Trim() == "2" && !isAllowCash)
                    continue;

                if (dataPaymentTypeColl[i].Id_Payment_Type.Trim() == "3" && !isAllowCredit)
                    continue;

                count += 1;
            }


            // The second pass applies the same two tests, so the list ends up with exactly count
            // entries; in the example, "1" and "2".
            mDataPaymentTypeColl = new List<DataPaymentType>(count);
            for (int i = 0; i < dataPaymentTypeColl.Count; i++)
            {
                if (dataPaymentTypeColl[i].Id_Payment_Type.Trim() == "2" && !isAllowCash)
                    continue;

                if (dataPaymentTypeColl[i].Id_Payment_Type.Trim() == "3" && !isAllowCredit)
                    continue;

                // New objects are built, so the caller's list and its untrimmed ids are left
                // unchanged; only the id, name and keterangan are carried over.
                mDataPaymentTypeColl.Add(new DataPaymentType()
                {
                    Id_Payment_Type = dataPaymentTypeColl[i].Id_Payment_Type.Trim(),
                    Nama = dataPaymentTypeColl[i].Nama,
                    Keterangan = dataPaymentTypeColl[i].Keterangan
                });
            }

            // Passes the filtered length to Engine.SetProgress as a marker string.
            Engine.SetProgress("#LEN : " + mDataPaymentTypeColl.Count.ToString());
        }

        public override int Count
        {
            // This is the length after filtering, not the length of the list passed in.
            get { return mDataPaymentTypeColl.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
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
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.Item_Payment_Type, parent, false);
                Engine.SetProgress("#E1");
            }
            TextView tPaymentTypeKode = view.FindViewById<TextView>(Resource.Id.item_sale_tanggal);
            TextView tPaymentTypeName = view.FindViewById<TextView>(Resource.Id.item_stock_alamat);
            TextView tPaymentTypeKeterangan = view.FindViewById<TextView>(Resource.Id.item_sale_tenggat);
            ImageView ivPaymentTypeIcon = view.FindViewById<ImageView>(Resource.Id.item_paymentType_icon);
            Engine.SetProgress("#E2");
            var m = mDataPaymentTypeColl[position];
            tPaymentTypeKode.Text = m.Id_Payment_Type;
            tPaymentTypeName.Text = m.Nama;
            tPaymentTypeKeterangan.Text = m.Keterangan;
            Engine.SetProgress("#E3");
            // The ids were trimmed in the constructor, so exact matches work. Any other id sets no
            // icon here, and the image view keeps what it showed before.
            switch (m.Id_Payment_Type)
            {
                case "1":
                    ivPaymentTypeIcon.SetImageResource(Resource.Drawable.icons_price_tag);
                    break;
                case "2":
                    ivPaymentTypeIcon.SetImageResource(Resource.Drawable.icons_price);
                    break;
                case "3":
                    ivPaymentTypeIcon.SetImageResource(Resource.Drawable.icons_profit);
                    break;
            }

            // The icon is tappable as well as the three text cells.
            tPaymentTypeKode.Clickable = tPaymentTypeName.Clickable = tPaymentTypeKeterangan.Clickable = ivPaymentTypeIcon.Clickable = true;

            // The Tag is rewritten on every bind, so the handlers of a recycled row report the
            // position it currently shows.
            tPaymentTypeKode.Tag = tPaymentTypeName.Tag = tPaymentTypeKeterangan.Tag = ivPaymentTypeIcon.Tag = position;
            if (isNew)
            {
                tPaymentTypeKode.Click += SelectPaymentType;
                tPaymentTypeName.Click += SelectPaymentType;
                tPaymentTypeKeterangan.Click += SelectPaymentType;
                ivPaymentTypeIcon.Click += SelectPaymentType;
                Engine.SetProgress("#E4");
            }
            return view;
        }

        void SelectPaymentType(object sender, EventArgs e)
        {
            Engine.Vibrate(mActivity);
            var position = 0;
            // Both view types carry the position in their Tag; the type test picks the matching
            // cast.
            if (sender is TextView)
                position = (int)((TextView)sender).Tag;
            else if (sender is ImageView)
                position = (int)((ImageView)sender).Tag;

            // This indexes the filtered list that GetView used, so the entry matches the displayed
            // row.
            if (OnSelected != null)
                OnSelected(mDataPaymentTypeColl[position]);
        }
    }
}
