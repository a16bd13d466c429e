/*
 * Runs the taxi search screen: the user picks the two areas, the travel date or dates, the
 * passenger counts, the vehicle type and whether the trip is a round trip. The views themselves
 * hold the chosen values: hidden text views keep each area's id and code and the vehicle code, and
 * the date text views keep raw date text that is shown beside them in a formatted preview. Picker
 * dialogs write their choice back into these views through callbacks. Tapping Find checks the
 * input and copies it into a Taxi.Base.TaxiFind. It then queries SQL.FindTicket for the outbound
 * leg, and for round trips also for the reverse leg, and starts TaxiResult with everything
 * serialized to JSON.
 */
using System.Collections.Generic;
using PELDERIX.Mobile.Fragments.Dialogs.Progress;
using Android.Graphics;
using PELDERIX.Mobile.Fragments.Dialogs.Picker;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Fragments.Taxi.Base;
using Newtonsoft.Json;
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Text;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "Find Taxi", Icon = "@drawable/icon")]
    public class TaxiFind : FragmentActivity
    {
        string mFileFind;
        TimeLimit mLimitFind;

        /// <summary>
        /// txtID_* views hold the area id and code and txtFrom/txtTo show the area name; txtDate1/2
        /// hold raw date text, while txtDatePrev1/2 show it formatted and open the date picker when
        /// tapped.
        /// </summary>
        TextView txtFrom, txtTo, txtAdult, txtChildren, txtInfants
        , txtID_From, txtID_To, txtID_From_Kode, txtID_To_Kode
        , txtDatePrev1, txtDatePrev2, txtDate1, txtDate2;
        ImageView imgYaris, imgLivina, imgInnova, imgAll, imgRoundTrip, imgUpDown;
        /// <summary>
        /// txtID_Vehicle_Type holds the selected vehicle code, which FindTicket reads when it
        /// builds the search.
        /// </summary>
        TextView txtID_Vehicle_Type, txtStatusLimit;
        LinearLayout pnDate2;

        ProgressDlg progressDlg;
        /// <summary>
        /// IsRoundTrip is flipped only by SelectRoundTrip and controls whether the return date is
        /// shown, checked and searched.
        /// </summary>
        bool IsRoundTrip, IsFindEnd;
        /// <summary>
        /// A new mTaxiFind is built on each search and passed on as JSON, so it is not reused
        /// between searches.
        /// </summary>
        Taxi.Base.TaxiFind mTaxiFind;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.TaxiFind);

            // Status bar colouring needs API 21 (Lollipop), so older devices keep their default
            // bar.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Color.ParseColor("#1dc0dd"));
            }

            #region "DESIGN"
            txtID_From = FindViewById<TextView>(Resource.Id.txtID_From);
            txtID_To = FindViewById<TextView>(Resource.Id.txtID_To);
            txtID_From_Kode = FindViewById<TextView>(Resource.Id.txtID_From_Kode);
            txtID_To_Kode = FindViewById<TextView>(Resource.Id.txtID_To_Kode);
            txtFrom = FindViewById<TextView>(Resource.Id.txtFrom);
            // From and To share one handler, which tells them apart by comparing the sender with
            // txtTo.
            txtFrom.Click += PickerArea;
            txtTo = FindViewById<TextView>(Resource.Id.txtTo);
            txtTo.Click += PickerArea;
            imgUpDown = FindViewById<ImageView>(Resource.Id.imgUpDown);
            imgUpDown.Click += UpDownRute;

            txtDate1 = FindViewById<TextView>(Resource.Id.txtDate1);
            // These handlers refresh the formatted preview whenever the raw date text changes,
            // including when a picker callback writes to it.
            txtDate1.TextChanged += txtDate1_TextChanged;
            txtDate2 = FindViewById<TextView>(Resource.Id.txtDate2);
            txtDate2.TextChanged += txtDate2_TextChanged;
            txtDatePrev1 = FindViewById<TextView>(Resource.Id.txtDatePrev1);
            txtDatePrev1.Click += SelectDate1;
            txtDatePrev2 = FindViewById<TextView>(Resource.Id.txtDatePrev2);
            txtDatePrev2.Click += SelectDate2;
            pnDate2 = FindViewById<LinearLayout>(Resource.Id.pnDate2);

            txtAdult = FindViewById<TextView>(Resource.Id.txtAdult);
            txtAdult.Click += PickerPassengerCount;
            txtChildren = FindViewById<TextView>(Resource.Id.txtChildren);
            txtChildren.Click += PickerPassengerCount;
            txtInfants = FindViewById<TextView>(Resource.Id.txtInfants);
            txtInfants.Click += PickerPassengerCount;

            imgYaris = FindViewById<ImageView>(Resource.Id.imgYaris);
            // Each vehicle image keeps its vehicle type code in Tag, and SelectVehicle copies that
            // code into txtID_Vehicle_Type.
            imgYaris.Tag = "TV002";
            imgYaris.Click += SelectVehicle;
            imgLivina = FindViewById<ImageView>(Resource.Id.imgLivina);
            imgLivina.Tag = "TV003";
            imgLivina.Click += SelectVehicle;
            imgInnova = FindViewById<ImageView>(Resource.Id.imgInnova);
            imgInnova.Tag = "TV001";
            imgInnova.Click += SelectVehicle;
            imgAll = FindViewById<ImageView>(Resource.Id.imgAll);
            imgAll.Tag = "All";
            imgAll.Click += SelectVehicle;

            // The label and panel of each vehicle row keep their image as Tag, so a tap anywhere
            // on the row reaches the same image and code.
            TextView txtYaris = FindViewById<TextView>(Resource.Id.txtYaris);
            txtYaris.Tag = imgYaris;
            txtYaris.Click += SelectVehicle;
            TextView txtLivina = FindViewById<TextView>(Resource.Id.txtLivina);
            txtLivina.Tag = imgLivina;
            txtLivina.Click += SelectVehicle;
            TextView txtAll = FindViewById<TextView>(Resource.Id.txtAll);
            txtAll.Tag = imgAll;
            txtAll.Click += SelectVehicle;
            LinearLayout pnYaris = FindViewById<LinearLayout>(Resource.Id.pnYaris);
            pnYaris.Tag = imgYaris;
            pnYaris.Click += SelectVehicle;
            LinearLayout pnLivina = FindViewById<LinearLayout>(Resource.Id.pnLivina);
            pnLivina.Tag = imgLivina;
            pnLivina.Click += SelectVehicle;
            LinearLayout pnAll = FindViewById<LinearLayout>(Resource.Id.pnAll);
            pnAll.Tag = imgAll;
            pnAll.Click += SelectVehicle;
            txtID_Vehicle_Type = FindViewById<TextView>(Resource.Id.txtID_Vehicle_Type);
            txtStatusLimit = FindViewById<TextView>(Resource.Id.txtStatusLimit);

            imgRoundTrip = FindViewById<ImageView>(Resource.Id.imgRoundTrip);
            imgRoundTrip.Click += SelectRoundTrip;
            LinearLayout pnRoundTrip = FindViewById<LinearLayout>(Resource.Id.pnRoundTrip);
            pnRoundTrip.Click += SelectRoundTrip;
            TextView txtRoundTrip = FindViewById<TextView>(Resource.Id.txtRoundTrip);
            txtRoundTrip.Click += SelectRoundTrip;
            imgRoundTrip.Clickable = pnRoundTrip.Clickable = txtRoundTrip.Clickable = true;


            Button btnFind = FindViewById<Button>(Resource.Id.btnFind);
            btnFind.Click += btnFind_Click;

            // LoadData runs after every handler is attached, so filling the date views also fills
            // their previews through TextChanged.
            LoadData();
            #endregion


        }

        private void UpDownRute(object sender, EventArgs e)
        {
            Engine.Vibrate(this);
            // Both ids are read before either SetArea call, because the first call overwrites
            // txtID_From and the swap would otherwise copy one area into both fields.
            string area1 = txtID_From.Text.Trim();
            string area2 = txtID_To.Text.Trim();

            SetArea(txtID_From, txtID_From_Kode, txtFrom, area2);
            SetArea(txtID_To, txtID_To_Kode, txtTo, area1);
        }

        /// <summary>
        /// Fills in the defaults: today as the departure date, the next day as the return date, two
        /// fixed area ids and the vehicle code that matches imgYaris's tag.
        /// </summary>
        private void LoadData()
        {
            DateTime now = DateTime.Now;

            // Dates are stored as DateTime.ToString text and read back later through
            // Engine.ToDateTime.
            txtDate1.Text = now.ToString().Trim();
            txtDate2.Text = now.AddDays(1).ToString().Trim();

            SetDate(txtDate1, txtDatePrev1);
            SetDate(txtDate2, txtDatePrev2);

            SetArea(txtID_From, txtID_From_Kode, txtFrom, "AR-00002");
            SetArea(txtID_To, txtID_To_Kode, txtTo, "AR-00003");

            txtID_Vehicle_Type.Text = "TV002";
        }

        protected override void OnResume()
        {
            base.OnResume();
            IsFindEnd = false;
        }

        void SelectRoundTrip(object sender, EventArgs e)
        {
            Engine.Vibrate(this);
            // Each tap flips the flag, and the radio image and the visibility of the return date
            // panel follow it.
            IsRoundTrip = !IsRoundTrip;

            int nonRoundTrip = Resource.Drawable.radio_default;
            int roundTrip = Resource.Drawable.radio_active;
            int drawable = IsRoundTrip ? roundTrip : nonRoundTrip;

            imgRoundTrip.SetImageResource(drawable);
            // When the panel is hidden, txtDate2 keeps its value, but FindTicket ignores it for
            // one-way trips.
            pnDate2.Visibility = IsRoundTrip == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }

        void SelectVehicle(object sender, EventArgs e)
        {
            Engine.Vibrate(this);

            // The tapped view is resolved to its vehicle image. Images are used directly, while
            // labels and panels give their image through Tag.
            ImageView img = null;
            if (sender is ImageView)
            {
                img = (ImageView)sender;
            }
            else if (sender is TextView)
            {
                img = (ImageView)((TextView)sender).Tag;
            }
            else if (sender is LinearLayout)
            {
                img = (ImageView)((LinearLayout)sender).Tag;
            }

            txtID_Vehicle_Type.Text = img.Tag.ToString();

            int nonVehicle = Resource.Drawable.radio_default;
            int vehicle = Resource.Drawable.radio_active;


            // All four images are reset before the chosen one is marked, so exactly one radio
            // shows as active.
            imgYaris.SetImageResource(nonVehicle);
            imgLivina.SetImageResource(nonVehicle);
            imgInnova.SetImageResource(nonVehicle);
            imgAll.SetImageResource(nonVehicle);

            img.SetImageResource(vehicle);
        }

        void PickerPassengerCount(object sender, EventArgs e)
        {
            Engine.Vibrate(this);

            // Adult is the default. The sender is compared with txtChildren and txtInfants to pick
            // the other categories.
            PickerPassengerCount.PassengerEnum passenger = Dialogs.Picker.PickerPassengerCount.PassengerEnum.Adult;
            TextView txt = (TextView)sender;
            int countNow = Engine.ToInt(txt.Text.Trim());
            if (txt == txtChildren)
            {
                passenger = Dialogs.Picker.PickerPassengerCount.PassengerEnum.Children;
            }
            else if (txt == txtInfants)
            {
                passenger = Dialogs.Picker.PickerPassengerCount.PassengerEnum.Infants;
            }

            PickerPassengerCount pickerPassengerCountDlg = Dialogs.Picker.PickerPassengerCount.NewInstance(countNow, passenger);
            // The callback writes the chosen count back into the tapped view, which is the only
            // place the count is kept.
            pickerPassengerCountDlg.OnSelect += delegate (int count)
            {
                txt.Text = count.ToString().Trim();
            };
            pickerPassengerCountDlg.Show(this.SupportFragmentManager, "pickerPassengerCountDlg");
        }

        void PickerArea(object sender, EventArgs e)
        {
            Engine.Vibrate(this);
            string title = "From";
            TextView txt = (TextView)sender;
            // Starts out targeting the From fields and switches both targets and the dialog title
            // when the sender is txtTo.
            TextView txtID = txtID_From, txtID_Kode = txtID_From_Kode;
            if (txt == txtTo)
            {
                txtID = txtID_To;
                txtID_Kode = txtID_To_Kode;
                title = "Destination";
            }

            PickerArea pickerAreaDlg = Dialogs.Picker.PickerArea.NewInstance(title);
            pickerAreaDlg.OnSelected += delegate (DataArea dataArea)
            {
                txtID.Text = dataArea.Id_Area;
                txtID_Kode.Text = dataArea.Kode;
                txt.Text = dataArea.Area;
            };
            pickerAreaDlg.Show(this.SupportFragmentManager, "pickerAreaDlg");
        }

        /// <summary>
        /// Looks up the area with Engine.GetArea and fills the id, code and display name views from
        /// that single record.
        /// </summary>
        void SetArea(TextView txtID, TextView txtKode, TextView txtArea, string id_area)
        {
            DataArea dataArea = Engine.GetArea(id_area);
            txtID.Text = dataArea.Id_Area;
            txtKode.Text = dataArea.Kode;
            txtArea.Text = dataArea.Area;
        }

        void txtDate1_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDate(txtDate1, txtDatePrev1);
        }

        void txtDate2_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDate(txtDate2, txtDatePrev2);
        }

        void SelectDate1(object sender, EventArgs e)
        {
            SelectDate(txtDate1, txtDatePrev1);
        }

        void SelectDate2(object sender, EventArgs e)
        {
            SelectDate(txtDate2, txtDatePrev2);
        }

        void SelectDate(TextView txtDate, TextView txtDatePrev)
        {
            Engine.Vibrate(this);
            // The picker opens on the date currently in txtDate. Its callback stores the new text
            // and refreshes the preview.
            DateTime now = Engine.ToDateTime(txtDate.Text.Trim());
            PickerDate.NewInstance((date) =>
            {
                txtDate.Text = date.ToString().Trim();
                SetDate(txtDate, txtDatePrev);
            }, now).Show(this.FragmentManager, PickerDate.TAG);
        }

        void SetDate(TextView txtDate, TextView txtDatePrev)
        {
            DateTime date = Engine.ToDateTime(txtDate.Text.Trim());
            txtDatePrev.Text = Engine.GetDateFormat(date);
        }

        private void Progress(string title, string progress)
        {
            progressDlg = ProgressDlg.NewInstance(title, progress);
            progressDlg.Show(this.SupportFragmentManager, "progressDlg");
        }

        void btnFind_Click(object sender, EventArgs e)
        {
            FindTicket();
        }

        bool IsValid()
        {
            string id_from = txtID_From.Text.Trim();
            string id_to = txtID_To.Text.Trim();

            // Compares the trimmed area ids, so choosing the same area for both ends stops the
            // search with a message.
            if (id_from == id_to)
            {
                SetStatus("Maaf, area tidak boleh sama !");
                return false;
            }

            if (IsRoundTrip)
            {
                Engine.SetProgress("#C1");
                DateTime date1 = Engine.ToDateTime(txtDate1.Text.Trim());
                Engine.SetProgress("#C2 : " + date1.ToString("yy-MM-dd"));
                DateTime date2 = Engine.ToDateTime(txtDate2.Text.Trim());
                Engine.SetProgress("#C3 : " + date2.ToString("yy-MM-dd"));
                // Only calendar dates are compared, so a same-day return passes. For example,
                // departing on the 5th and returning on the 5th is accepted, but returning on the
                // 4th is rejected.
                if (date1.Date > date2.Date)
                {
                    Engine.SetProgress("#C4");
                    SetStatus("Maaf, tanggal pulang tidak bisa lebih kecil dari tanggal berangkat !");
                    return false;
                }
            }

            return true;
        }

        async void FindTicket()
        {
            Engine.SetProgress("#K1");
            Engine.Vibrate(this);
            if (!IsValid())
                return;

            Engine.SetProgress("#K2");
            string id_from = txtID_From.Text.Trim();
            string id_from_kode = txtID_From_Kode.Text.Trim();
            string id_to = txtID_To.Text.Trim();
            string id_to_kode = txtID_To_Kode.Text.Trim();
            string ar_from = txtFrom.Text.Trim();
            string ar_to = txtTo.Text.Trim();
            DateTime date1 = Engine.ToDateTime(txtDate1.Text.Trim());
            // For one-way trips, date2 and its preview copy the departure values, so the search
            // object never carries the unused return date.
            DateTime date2 = IsRoundTrip == true ? Engine.ToDateTime(txtDate2.Text.Trim()) : date1;
            string datePrev1 = txtDatePrev1.Text.Trim();
            string datePrev2 = IsRoundTrip == true ? txtDatePrev2.Text.Trim() : datePrev1;
            int totAdult = Engine.ToInt(txtAdult.Text.Trim());
            int totChildren = Engine.ToInt(txtChildren.Text.Trim());
            int totInfants = Engine.ToInt(txtInfants.Text.Trim());


            int totPassenger = GetTotPassenger(totAdult, totChildren, totInfants);
            string id_vehicle_type = txtID_Vehicle_Type.Text.Trim();

            mTaxiFind = new Taxi.Base.TaxiFind();
            mTaxiFind.IsRoundTrip = IsRoundTrip;
            mTaxiFind.Date1 = date1;
            mTaxiFind.Date2 = date2;
            mTaxiFind.DatePrev1 = datePrev1;
            mTaxiFind.DatePrev2 = datePrev2;
            mTaxiFind.From = ar_from;
            mTaxiFind.To = ar_to;
            mTaxiFind.Id_From = id_from;
            mTaxiFind.Id_To = id_to;
            // Area codes are sent upper-cased, whatever their case in the view.
            mTaxiFind.Id_From_Kode = id_from_kode.ToUpper();
            mTaxiFind.Id_To_Kode = id_to_kode.ToUpper();
            mTaxiFind.TotAdult = totAdult;
            mTaxiFind.TotChildren = totChildren;
            mTaxiFind.TotInfants = totInfants;
            mTaxiFind.TotPassenger = totPassenger;
            mTaxiFind.ID_Vehicle_Type = id_vehicle_type;

            List<Base.TaxiResult> taxiResult1 = new List<Base.TaxiResult>();
            // taxiResult2 stays an empty list for one-way trips, so TaxiResult receives an empty
            // JSON array instead of null.
            List<Base.TaxiResult> taxiResult2 = new List<Base.TaxiResult>();
            taxiResult1 = await SQL.FindTicket(id_from, id_to, date1, totPassenger, id_vehicle_type);
            if (IsRoundTrip)
            {
                // The return leg is searched with the two areas swapped and with date2, using the
                // same passenger total and vehicle code.
                taxiResult2 = await SQL.FindTicket(id_to, id_from, date2, totPassenger, id_vehicle_type);
            }

            // Mode '1' and an empty TaxiResultSelected are passed along with the search, so
            // TaxiResult starts with nothing selected.
            char mMode = '1';
            TaxiResultSelected mTaxiResultSelected = new TaxiResultSelected();
            Intent intent = new Intent(this, typeof(TaxiResult));
            intent.PutExtra("mMode", JsonConvert.SerializeObject(mMode));
            intent.PutExtra("mTaxiResultSelected", JsonConvert.SerializeObject(mTaxiResultSelected));
            intent.PutExtra("mTaxiResult1", JsonConvert.SerializeObject(taxiResult1));
            intent.PutExtra("mTaxiResult2", JsonConvert.SerializeObject(taxiResult2));
            intent.PutExtra("mTaxiFind", JsonConvert.SerializeObject(mTaxiFind));
            StartActivity(intent);
        }

        void SetStatus(string msg)
        {
            Engine.MessageBox("Find Taxi", msg, this);
        }

        /// <summary>
        /// Adults count in full, children count as half a seat rounded up, and infants are not
        /// counted. For example, 2 adults, 3 children and 1 infant give 2 + (3 + 1) / 2 = 4 with
        /// integer division.
        /// </summary>
        int GetTotPassenger(int totAdult, int totChildren, int totInfants)
        {
            int tot = 0;
            tot = tot + totAdult + ((totChildren + 1) / 2);
            return tot;
        }
    }
}
