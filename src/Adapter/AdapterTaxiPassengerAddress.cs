/*
 * Builds one address row per leg of a taxi trip, or two for a round trip, where the passenger's
 * pickup address, destination address and time are shown and edited. The constructor turns the
 * TaxiFind and TaxiPassenger into Data entries, each with its own layout, chosen by which end of
 * the leg carries the code AR-00000. GetView inflates a row per position and records its edit
 * fields in mDataHolder. Tapping the time preview opens PickerTime, whose result is written back
 * through SetTime.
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
    public class AdapterTaxiPassengerAddress : BaseAdapter
    {

        Android.App.Activity mActivity;
        TaxiFind mTaxiFind;
        TaxiPassenger mTaxiPassenger;
        public Data[] mDataColl;
        public DataHolder[] mDataHolder;
        public AdapterTaxiPassengerAddress(Android.App.Activity activity, TaxiFind taxiFind, TaxiPassenger taxiPassenger)
        {
            mActivity=activity;
            mTaxiFind=taxiFind;
            mTaxiPassenger=taxiPassenger;

            GetData();
        }
        /// <summary>
        /// For a one-way trip both arrays hold one entry. A round trip adds a second entry built
        /// from the reversed ids, names and codes, and from the passenger's second set of fields.
        /// </summary>
        private void GetData()
        {
            var totalData = mTaxiFind.IsRoundTrip ? 2:1;
            mDataColl = new Data[totalData];
            mDataHolder = new DataHolder[totalData];

            var data1 = GetData(mTaxiFind.Id_From, mTaxiFind.From, mTaxiFind.Id_To, mTaxiFind.To, mTaxiFind.Id_From_Kode + " - " + mTaxiFind.Id_To_Kode, mTaxiPassenger.JamBandara1, mTaxiPassenger.AlamatJemput1, mTaxiPassenger.AlamatTujuan1);
            // The route is reversed here: codes A and B give "A - B" in the first entry and "B -
            // A" in this one.
            var data2 = mTaxiFind.IsRoundTrip ? GetData(mTaxiFind.Id_To, mTaxiFind.To, mTaxiFind.Id_From, mTaxiFind.From, mTaxiFind.Id_To_Kode + " - " + mTaxiFind.Id_From_Kode, mTaxiPassenger.JamBandara2, mTaxiPassenger.AlamatJemput2, mTaxiPassenger.AlamatTujuan2) : null;
            mDataColl[0] = data1;
            if (data2!=null) mDataColl[1] = data2;
        }
        /// <summary>
        /// Picks the mode and layout from the ids. From AR-00000 uses TaxiAddressRow1 and fills an
        /// empty or null pickup with "Bandara". To AR-00000 uses TaxiAddressRow2 and does the same
        /// for the destination. Any other route uses TaxiAddressRow3. When both ids match, the from
        /// check wins.
        /// </summary>
        private Data GetData(string id_from, string from, string id_to, string to, string rute, DateTime jamBandara, string jemput, string tujuan)
        {
            var data = new Data();
            data.Rute = rute;
            data.From = from;
            data.To = to;
            data.JamBandara = jamBandara;
            data.Jemput = jemput;
            data.Tujuan = tujuan;
            if (id_from == "AR-00000")
            {
                data.Mode = Data.DataMode.FromBandara;
                data.ResId = Resource.Layout.TaxiAddressRow1;
                if (jemput == "" || jemput==null) data.Jemput = "Bandara";
            }

            else if (id_to == "AR-00000")
            {
                data.Mode=Data.DataMode.ToBandara;
                data.ResId=Resource.Layout.TaxiAddressRow2;
                if ( tujuan== "" || tujuan==null) data.Tujuan = "Bandara";
            }
            else
            {
                data.Mode = Data.DataMode.None;
                data.ResId =Resource.Layout.TaxiAddressRow3;
            } 
            return data;
        }
        public override int Count
        {
            get
            {
                return mDataColl.Length;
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
            var data = mDataColl[position];

            var view = convertView;
            // Each position has its own layout resource and holds what the user typed, so a
            // convertView is reused only when it was inflated for the same position, which its
            // Tag holds.
            if (view == null || (int)view.Tag != position)
            {
                view = mActivity.LayoutInflater.Inflate(data.ResId, parent, false);
                view.Tag = position;

                var txtRute = view.FindViewById<TextView>(Resource.Id.txtRute);
                var txtRuteInfo = view.FindViewById<TextView>(Resource.Id.txtRuteInfo);
                var txtJemput = view.FindViewById<EditText>(Resource.Id.txtJemput);
                var txtTujuan = view.FindViewById<EditText>(Resource.Id.txtTujuan);
                var txtFrom = view.FindViewById<TextView>(Resource.Id.txtFrom);
                var txtTo = view.FindViewById<TextView>(Resource.Id.txtTo);
                var txtJam = view.FindViewById<EditText>(Resource.Id.txtJam);
                var txtJamPrev = view.FindViewById<TextView>(Resource.Id.txtJamPrev);
                var imgLogo = view.FindViewById<ImageView>(Resource.Id.imgLogo);
                // The second row, the return leg, gets a different icon and caption.
                if (position > 0)
                {
                    imgLogo.SetImageResource(Resource.Mipmap.arrow_left_green);
                    txtRuteInfo.Text = "Kepulangan";
                }
                var dataHolder = new DataHolder();
                // FromBandara rows put the time line in the pickup field. All other modes, None
                // included, put it in the destination field.
                if (data.Mode == Data.DataMode.FromBandara)
                {
                    txtJamPrev.Tag = txtJemput;
                    dataHolder.txtFocus = txtJemput;
                }
                else
                {
                    txtJamPrev.Tag = txtTujuan;
                    dataHolder.txtFocus = txtTujuan;
                }

                dataHolder.txtJam = txtJam;
                dataHolder.txtJamPrev = txtJamPrev;
                dataHolder.txtJemput = txtJemput;
                dataHolder.txtTujuan = txtTujuan;
                mDataHolder[position] = dataHolder;
                var est = data.JamBandara;
                txtJam.Text = est.ToString().Trim();
                // txtJam keeps the full DateTime text, which SelectTime parses back; the preview
                // shows only HH:mm.
                SetTime(dataHolder, est.ToString("HH:mm"));
                // These lines run after SetTime, so a new row shows the stored addresses. The
                // "Bandara : " line replaces the chosen field only once a time is picked.
                txtJemput.Text = data.Jemput;
                txtTujuan.Text = data.Tujuan;
                txtFrom.Text = "From " + data.From;
                txtTo.Text = "To " + data.To;
                txtRute.Text = data.Rute;

                // The preview's Tag ends up holding the position, which SelectTime uses to find
                // the row's DataHolder.
                txtJamPrev.Tag = position;
                txtJamPrev.Click += SelectTime;
            }
            return view;
        }

       

        /// <summary>
        /// Opens a time picker seeded from the row's current txtJam. When a time is picked, it
        /// stores the full DateTime in txtJam. For 14:05, it writes "14:05" to the preview and
        /// "Bandara : 14:05" to the focus field.
        /// </summary>
        private void SelectTime(object sender, EventArgs e)
        {
            Engine.Vibrate(mActivity);
            var position = (int)((TextView)sender).Tag;
            var data = mDataHolder[position];
            var dateFormated = Engine.ToDateTime(data.txtJam.Text.Trim());
            PickerTime.NewInstance((DateTime date) => {
                data.txtJam.Text = date.ToString().Trim();
                var timeText = date.ToString("HH:mm");
                SetTime(data, timeText);
            }, dateFormated).Show(GetActivity().FragmentManager, PickerTime.TAG);
            Engine.SetProgress("#J5");
        }

        private void SetTime(DataHolder dataHolder, string datePrev)
        {
            dataHolder.txtJamPrev.Text = datePrev;
            dataHolder.txtFocus.Text = "Bandara : " + dataHolder.txtJamPrev.Text;
        }

        /// <summary>
        /// The activity given to the constructor must be a FragmentActivity, or this cast throws.
        /// </summary>
        private FragmentActivity GetActivity()
        {
            return (FragmentActivity)mActivity;
        }
        public class Data
        {
            public string Rute;
            public string From;
            public string To;
            public string Jemput;
            public string Tujuan;
            public DateTime JamBandara;
            public int ResId;
            public DataMode Mode = DataMode.None;
            public enum DataMode
            {
                FromBandara,ToBandara,None
            }
        }
        /// <summary>
        /// The edit fields of one inflated row. txtFocus is whichever of txtJemput or txtTujuan
        /// SetTime writes to.
        /// </summary>
        public class DataHolder
        {
            public EditText txtJam;
            public EditText txtJemput;
            public EditText txtTujuan;
            public EditText txtFocus;
            public TextView txtJamPrev;
        }
    }
}
