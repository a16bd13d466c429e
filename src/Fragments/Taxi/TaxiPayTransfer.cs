/*
 * Adapts the TaxiPayComplete confirmation screen to bank transfer. It supplies its own layout,
 * binds the bank detail fields and the sender field, and fills them from mDataBank and the booking
 * total on load. Tapping any bank field reopens PickerBank to replace mDataBank. On completion,
 * the sender name typed by the user replaces the argument the base passes in.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

using PELDERIX.Mobile;
using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Fragments.Taxi;
using PELDERIX.Mobile.Fragments.Dialogs.Picker;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "Confirm Payment", Icon = "@drawable/icon")]
    public class TaxiPayTransfer : TaxiPayComplete
    {
        TextView txtID_Bank, txtBank, txtNoRekening, txtPemilik;
        TextView txtTotal;
        EditText txtPengirim;
        
        protected override void LoadDesign(int resId)
        {
            // The incoming resId is ignored; the transfer layout is always passed to the base.
            resId = Resource.Layout.Fragments_Taxi_TaxiPayTransfer;
            base.LoadDesign(resId);
        }

        protected override void LoadDesign()
        {
            base.LoadDesign();

            txtID_Bank = FindViewById<TextView>(Resource.Id.txtID_Bank);
            txtBank = FindViewById<TextView>(Resource.Id.txtBank);
            txtNoRekening = FindViewById<TextView>(Resource.Id.txtNoRekening);
            txtPemilik = FindViewById<TextView>(Resource.Id.txtPemilik);
            txtPengirim = FindViewById<EditText>(Resource.Id.txtPengirim);
            txtPengirim.Tag = "...";
            txtTotal = FindViewById<TextView>(Resource.Id.txtTotal);

            // All four bank fields open the same picker, so the bank can be changed from any of
            // them.
            txtID_Bank.Clickable = txtBank.Clickable = txtNoRekening.Clickable = txtPemilik.Clickable = true;

            txtID_Bank.Click += new EventHandler(SelectBank);
            txtBank.Click += new EventHandler(SelectBank);
            txtNoRekening.Click += new EventHandler(SelectBank);
            txtPemilik.Click += new EventHandler(SelectBank);
            txtPengirim.FocusChange += Engine.OnFocus;
        }

        private void SelectBank(object sender, EventArgs e)
        {
            PickerBank pickerBankDlg = PickerBank.NewInstance();
            pickerBankDlg.OnSelected += new PickerBank.EventHandlerSelected(SelectBank);
            pickerBankDlg.Show(SupportFragmentManager, "pickerBankDlg");
        }

        private void SelectBank(DataBank dataBank)
        {
            txtID_Bank.Text = dataBank.Id_Bank;
            txtBank.Text = dataBank.Bank;
            txtNoRekening.Text = dataBank.NoRekening;
            txtPemilik.Text = dataBank.Pemilik;

            mDataBank = dataBank;
        }

        protected override void Load()
        {
            base.Load();
            // This runs after base.Load and reads mDataBank and mBooking; SelectBank copies the
            // bank record into the four fields.
            SelectBank(mDataBank);
            // Unlike the selection screen, the total here has no "Rp." prefix.
            txtTotal.Text = mBooking.TotalTarif.ToString("#,##0");
            txtPengirim.RequestFocus();
        }

        protected override Task OnComplete(string pengirim)
        {
            // The parameter is overwritten with the sender field's trimmed text, so the value
            // passed in by the caller is not used.
            pengirim = txtPengirim.Text.Trim();
            return base.OnComplete(pengirim);
        }

        public override void OnBackPressed()
        {
            Engine.SetProgress("#BackPress");
            // Once the complete button's text contains "Home", back goes home through
            // Engine.BackHome instead of the base back handling.
            if (btnComplete.Text.Contains("Home"))
                Engine.BackHome(this);
            else
                base.OnBackPressed();
        }
    }
}
