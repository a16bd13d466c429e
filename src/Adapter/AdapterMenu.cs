/*
 * Drives a fixed four-entry menu whose labels and icons come from two parallel arrays indexed by
 * position. GetView fills and wires a row only when it inflates a new one, and keeps each row's
 * LinearLayout in pnMenuColl at that row's position. Tapping a label clears every stored row
 * background to transparent, paints the tapped row in the highlight colour, and then raises
 * OnClick with the position. Row 1 starts out highlighted. FillContacts separately loads the id,
 * display name and photo id of each device contact into _contactList.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Provider;
using Android.Database;
using Android.Net;
using Android.Graphics;
using PELDERIX.Mobile.Fragments.Base;

namespace PELDERIX.Mobile.Adapter
{
    public class AdapterMenu : BaseAdapter
    {
        private Activity mActivity;
        public delegate void EventHandlerClick(int position);
        public event EventHandlerClick OnClick;

        /// <summary>
        /// Index i of this array and of _menuLeftArrayImg describe the same row, so both must keep
        /// the same length and order.
        /// </summary>
        private string[] _menuLeftArray = { "Profile", "Dashboard", "Customer Care", "About" };
        private int[] _menuLeftArrayImg = new int[]
                                    {   
                                        Resource.Drawable.icons_user,
                                        Resource.Drawable.icons_time,
                                        Resource.Drawable.icons_contact,
                                        Resource.Drawable.icons_info
                                    };

        /// <summary>
        /// FillContacts replaces this list with a new one on each call.
        /// </summary>
        private List<Contact> _contactList;

        public AdapterMenu(Activity activity)
        {
            mActivity = activity;
            // One slot for each menu entry; GetView fills a slot when it creates the row for that
            // position.
            pnMenuColl = new LinearLayout[_menuLeftArray.Length];
        }

        void FillContacts()
        {
            Android.Net.Uri uri = ContactsContract.Contacts.ContentUri;
            string[] projection = { ContactsContract.Contacts.InterfaceConsts.Id,
                             ContactsContract.Contacts.InterfaceConsts.DisplayName,                                
                             ContactsContract.Contacts.InterfaceConsts.PhotoId };

            // With no selection, arguments or sort order, the query returns every contact with
            // just the three projected columns, and the Activity manages the cursor's lifetime.
            ICursor contactsCursor = mActivity.ManagedQuery(uri, projection, null, null, null);
            _contactList = new List<Contact>();
            // An empty result makes MoveToFirst return false, which leaves _contactList empty.
            if (contactsCursor.MoveToFirst())
            {
                do
                {
                    // Column indices are looked up by name from the projection, so they do not
                    // depend on column order.
                    _contactList.Add(new Contact
                    {
                        Id = contactsCursor.GetLong(contactsCursor.GetColumnIndex(projection[0])),
                        DisplayName = contactsCursor.GetString(contactsCursor.GetColumnIndex(projection[1])),
                        PhotoId = contactsCursor.GetString(contactsCursor.GetColumnIndex(projection[2]))
                    });
                } while (contactsCursor.MoveToNext());
            }
        }

        public override int Count
        {
            // The count comes from the label array, so adding a menu entry means extending both
            // arrays.
            get { return _menuLeftArray.Length; }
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
            // The label, icon, Tag and click handler are set only when a row is first inflated.
            if (view == null)
            {
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.Item_List_Menu, parent, false);
                LinearLayout ln = view.FindViewById<LinearLayout>(Resource.Id.item_stock_menu);
                TextView tv = view.FindViewById<TextView>(Resource.Id.lblstocklistitem);
                ImageView iv = view.FindViewById<ImageView>(Resource.Id.iconstockitem);
                tv.Text = _menuLeftArray[position].Trim();
                iv.SetImageResource(_menuLeftArrayImg[position]);

                // Uses the same RGB colour (202, 81, 0) that OnMenuClick applies to the tapped
                // row.
                if (position == 1) // Dashboard
                    ln.SetBackgroundColor(new Android.Graphics.Color(202, 81, 00));

                pnMenuColl[position] = ln;
                tv.Tag = position;
                // Only the label text view is wired, so the tap target is the label and not the
                // whole row.
                tv.Click += OnMenuClick;
            }
            return view;
        }

        private LinearLayout[] pnMenuColl;
        void OnMenuClick(object sender, EventArgs e)
        {
            // Every stored row is reset before the tapped one is painted, so exactly one row ends
            // up highlighted.
            for (int i = 0; i < pnMenuColl.Length; i++)
            {
                pnMenuColl[i].SetBackgroundColor(Color.Transparent);
            }
            var position = (int)((TextView)sender).Tag;
            pnMenuColl[position].SetBackgroundColor(new Android.Graphics.Color(202, 81, 00));
            // The highlight is already applied when the subscriber runs.
            if (OnClick != null)
                OnClick(position);
        }

        /// <summary>
        /// Holds one contact row read by FillContacts.
        /// </summary>
        class Contact
        {
            public long Id { get; set; }
            public string DisplayName { get; set; }
            public string PhotoId { get; set; }
        }
    }
}
