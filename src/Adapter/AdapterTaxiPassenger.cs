/*
 * Lists a trip's passengers, one row each. Unless the list is read-only, a tap on a row opens a
 * PickerPassenger dialog to edit that passenger. GetView refreshes the row text on every call and,
 * in edit mode, records each row's text views by position. OnSave writes the edited passenger back
 * into the shared array and redraws that row through the recorded views, without rebuilding the
 * list.
 */
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Fragments.Dialogs.Picker;
using PELDERIX.Mobile.Fragments.Taxi.Base;
using System;

namespace PELDERIX.Mobile.Adapter
{
    public class AdapterTaxiPassenger : BaseAdapter
    {
        FragmentActivity mActivity;
        TaxiFind mTaxiFind;
        TaxiPassenger[] mTaxiPassengerColl;
        /// <summary>
        /// One slot per passenger, filled by GetView in edit mode. OnSave reads the slot for the
        /// edited position, so that row must have been drawn first.
        /// </summary>
        TextViewHolder[] mTextViewHolder;
        bool IsReadOnly;
        public AdapterTaxiPassenger(FragmentActivity activity, TaxiFind taxiFind, TaxiPassenger[] taxiPassengerColl, bool isReadOnly)
        {
            mActivity=activity;
            mTaxiFind=taxiFind;
            mTaxiPassengerColl=taxiPassengerColl;
            IsReadOnly=isReadOnly;
            mTextViewHolder = new TextViewHolder[mTaxiPassengerColl.Length];
        }
        public override int Count
        {
            get
            {
                return mTaxiPassengerColl.Length;
            }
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
            var view = convertView;
            var isNew = view == null;
            // A recycled convertView is filled again for this position; only a newly inflated row
            // gets the click handlers, so a tap edits once.
            if (isNew)
            {
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.TaxiPassengerRow, parent, false);
            }
            var txtNo = view.FindViewById<TextView>(Resource.Id.txtNo);
            var txtPassenger = view.FindViewById<TextView>(Resource.Id.txtPassenger);
            var txtPassRute = view.FindViewById<TextView>(Resource.Id.txtPassRute);
            var imgEdit = view.FindViewById<ImageView>(Resource.Id.imgEdit);
            var item = mTaxiPassengerColl[position];
            SetPassengerInfo(txtNo, txtPassenger, txtPassRute, item);
            if (IsReadOnly) imgEdit.Visibility = ViewStates.Gone;
            else
            {
                // Tags are set on every call because a recycled row may now show another position,
                // and the click handlers read the position from them.
                txtPassenger.Tag = txtPassRute.Tag = imgEdit.Tag = txtNo.Tag = position;
                txtPassenger.Clickable = txtPassRute.Clickable = imgEdit.Clickable = txtNo.Clickable = true;
                if (isNew)
                {
                    imgEdit.Click += EditPassengerFromImage;
                    txtNo.Click += EditPassengerFromText; txtPassenger.Click += EditPassengerFromText; txtPassRute.Click += EditPassengerFromText;
                }
                // Stores the views under the position they now show, replacing any earlier entry
                // for that position.
                var textViewHolder = new TextViewHolder();
                textViewHolder.txtNo = txtNo; textViewHolder.txtPassenger = txtPassenger; textViewHolder.txtTlp = txtPassRute;
                mTextViewHolder[position] = textViewHolder;
            }
            return view;
        }
        private void EditPassengerFromText(object sender, EventArgs e)
        {
            var position = (int)((TextView)sender).Tag;
            EditPassenger(position);
        }
        private void EditPassengerFromImage(object sender, EventArgs e)
        {
            var position = (int)((ImageView)sender).Tag;
            EditPassenger(position);
        }
        private void EditPassenger(int position)
        {
            Engine.Vibrate(mActivity);
            var taxiPassenger = mTaxiPassengerColl[position];
            // The dialog receives the passenger and its position; OnSave takes a passenger and a
            // position back.
            var picker = PickerPassenger.NewInstance("Edit Passenger detail...", mTaxiFind, taxiPassenger, position);
            picker.OnSave += OnSave;
            picker.Show(mActivity.SupportFragmentManager, "pickerPassengerDlg");
        }
        private void OnSave(TaxiPassenger taxiPassenger, int position)
        {
            // This is the same array that was passed to the constructor, so the caller sees the
            // edited passenger too.
            mTaxiPassengerColl[position] = taxiPassenger;
            var textViewHolder = mTextViewHolder[position];
            SetPassengerInfo(textViewHolder.txtNo, textViewHolder.txtPassenger, textViewHolder.txtTlp, taxiPassenger);
        }
        /// <summary>
        /// Writes the number followed by a dot (passenger 2 shows "2."), then the gender text with
        /// the trimmed name, then the trimmed phone number.
        /// </summary>
        private void SetPassengerInfo(TextView txtNo, TextView txtPassenger, TextView txtTlp, TaxiPassenger taxiPassenger)
        {
            var gender = Engine.GetGender(taxiPassenger.ID_Gender);
            var genderText = gender.Gender;
            txtNo.Text = taxiPassenger.No.ToString().Trim() + ".";
            txtPassenger.Text = genderText + " " + taxiPassenger.Nama.Trim();
            txtTlp.Text = taxiPassenger.Tlp.Trim();
        }
        class TextViewHolder
        {
            public TextView txtNo;
            public TextView txtPassenger;
            public TextView txtTlp;
        }

    }
}
