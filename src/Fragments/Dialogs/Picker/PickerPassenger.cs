/*
 * Edits one taxi passenger in a full-screen dialog: gender, name, phone, and the pick-up and
 * destination addresses for each leg. OnViewCreated fills the form from the passenger given to
 * NewInstance and binds an AdapterTaxiPassengerAddress built from the trip and the passenger.
 * Tapping the gender opens PickerGender. Tapping save runs IsValid, writes the form back into the
 * stored passenger, marks it valid and raises OnSave with it and its list position. The adapter's
 * row data and row holders are read by index: the first is the outward leg, and the second is the
 * return leg on a round trip.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using PELDERIX.Mobile.Fragments.Taxi.Base;
using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Adapter;

namespace PELDERIX.Mobile.Fragments.Dialogs.Picker
{
	public class PickerPassenger : Android.Support.V4.App.DialogFragment
	{
		View mView;
		Activity mActivity;
		string mConfirmText;


		/// <summary>
		/// The passenger being edited. Save writes the form back into this object before passing it
		/// to OnSave.
		/// </summary>
		TaxiPassenger mTaxiPassenger;
		TaxiFind mTaxiFind;
		int mPosition;

		/// <summary>
		/// Holds the gender id that Save stores, while txtGender shows the matching name.
		/// </summary>
		EditText txtID_Gender;
		EditText txtNama;
		EditText txtTlp;
		ListView listPassengerAddress;
		TextView txtGender;

		AdapterTaxiPassengerAddress adapterPassengerAddress;

		/// <summary>
		/// Raised only after validation passes, with the updated passenger and the position given
		/// to NewInstance, so the caller can tell which entry changed.
		/// </summary>
		public event EventHandlerSave OnSave;
		public delegate void EventHandlerSave(TaxiPassenger taxiPassenger, int position);

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}
		public static PickerPassenger NewInstance(string confirmText, TaxiFind taxiFind, TaxiPassenger taxiPassenger, int position)
		{
			// The fields and OnSave are held on the instance and not in a bundle, so the instance
			// is retained when the system recreates the activity.
			var f = new PickerPassenger {
				RetainInstance = true,
				mConfirmText = confirmText,
				mTaxiFind=taxiFind,
				mTaxiPassenger=taxiPassenger,
				mPosition=position

			};
			return f;
		}
		public override void OnAttach (Activity activity)
		{
			base.OnAttach (activity);
			mActivity = activity;
		}
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			mView = inflater.Inflate (Resource.Layout.DialogPassengerInfo, container, false);
			return mView;
		}
		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{

			Dialog dialog = base.OnCreateDialog (savedInstanceState);		

			dialog.Window.RequestFeature(WindowFeatures.NoTitle);
			dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);


			dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
			dialog.Window.Attributes.WindowAnimations = Resource.Style.PickerFade;
			return dialog;
		}
		public override void OnStart()
		{
			base.OnStart();

			var dialog = this.Dialog;
			if (dialog != null)
			{
				var width = ViewGroup.LayoutParams.MatchParent;
				var height = ViewGroup.LayoutParams.MatchParent;
				dialog.Window.SetLayout(width, height);
			}
		}
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			Engine.SetProgress ("#R1");

			TextView txtNo = view.FindViewById<TextView> (Resource.Id.txtNo);
			txtGender = view.FindViewById<TextView>(Resource.Id.txtGender);
			txtID_Gender = view.FindViewById<EditText> (Resource.Id.txtID_Gender);
			txtNama  = view.FindViewById<EditText> (Resource.Id.txtNama);
			txtTlp = view.FindViewById<EditText> (Resource.Id.txtTlp);
			listPassengerAddress = view.FindViewById<ListView> (Resource.Id.listPassengerAddress);

			TextView btnSave = view.FindViewById<TextView> (Resource.Id.btnSave);

			string id_Gender = mTaxiPassenger.ID_Gender;
			txtID_Gender.Text = id_Gender;
			// The visible gender name is looked up with Engine.GetGender from the stored id.
			txtGender.Text = Engine.GetGender (id_Gender).Gender;
			txtNo.Text = mTaxiPassenger.No.ToString().Trim();
			// The placeholder "Fill Passenger" for the name and "-" for the phone open as empty
			// boxes, so the user types into a blank field.
			txtNama.Text = mTaxiPassenger.Nama == "Fill Passenger" ? "" : mTaxiPassenger.Nama;
			txtTlp.Text = mTaxiPassenger.Tlp == "-" ? "" : mTaxiPassenger.Tlp;

			// Both views are marked clickable so that plain text views respond to taps.
			txtGender.Clickable = btnSave.Clickable = true;
			txtGender.Click += SelectGender;

			btnSave.Click += Save;
			SetAdapterPassengerAddress ();

		}
		private void SelectGender(object sender, EventArgs e)
		{
			Engine.Vibrate (mActivity);

			PickerGender pickerGender = PickerGender.NewInstance ("Select Gender");
			// The chosen gender updates both the hidden id box that Save reads and the visible
			// name.
			pickerGender.OnSelected +=(DataGender dataGender) =>
			{
				txtID_Gender.Text = dataGender.Id_Gender;
				txtGender.Text = dataGender.Gender;
			};
			// GetActivity casts the attached activity to FragmentActivity to reach its support
			// fragment manager, which this support-library picker needs.
			pickerGender.Show(this.GetActivity().SupportFragmentManager, "pickerGenderDlg");
		}
		private bool IsEmpty(EditText txt)
		{
			// Whitespace-only text counts as empty. The box gets focus so the user sees which
			// field to fill.
			if (txt.Text.Trim () == "")
			{
				txt.RequestFocus();
				return true;
			}
			return false;
		}
		private bool IsValid()
		{

			// Checks stop at the first empty field, so only that field gets focus. The order is
			// name, then phone, then each address row's pick-up and destination in list order.
			if (IsEmpty (txtNama))
				return false;
			if (IsEmpty (txtTlp))
				return false;

			foreach(AdapterTaxiPassengerAddress.DataHolder dataHolder in adapterPassengerAddress.mDataHolder)
			{
				if (IsEmpty (dataHolder.txtJemput))
					return false;
				if (IsEmpty (dataHolder.txtTujuan))
					return false;
			}

			return true;
		}
		private void Save(object sender, EventArgs e)
		{
			Engine.Vibrate (mActivity);

			if (IsValid () == false)
				return;
			

			// The gender id is stored as is, while name and phone are trimmed.
			mTaxiPassenger.ID_Gender = txtID_Gender.Text;
			mTaxiPassenger.Nama = txtNama.Text.Trim ();
			mTaxiPassenger.Tlp = txtTlp.Text.Trim ();

			AdapterTaxiPassengerAddress.Data data1 = adapterPassengerAddress.mDataColl [0];
			AdapterTaxiPassengerAddress.DataHolder dataHolder1 = adapterPassengerAddress.mDataHolder [0];

			// A time is parsed from the row only when the row's mode is not None. Otherwise
			// JamBandara1 keeps its earlier value.
			if (data1.Mode != AdapterTaxiPassengerAddress.Data.DataMode.None)
				mTaxiPassenger.JamBandara1 = Engine.ToDateTime(dataHolder1.txtJam.Text.Trim ());
			
			mTaxiPassenger.AlamatJemput1 = dataHolder1.txtJemput.Text.Trim ();
			mTaxiPassenger.AlamatTujuan1 = dataHolder1.txtTujuan.Text.Trim ();

			// The second row is read only on a round trip, so the return-leg fields are written
			// only then.
			if (mTaxiFind.IsRoundTrip) {
				AdapterTaxiPassengerAddress.Data data2 = adapterPassengerAddress.mDataColl [1];
				AdapterTaxiPassengerAddress.DataHolder dataHolder2 = adapterPassengerAddress.mDataHolder [1];
				if (data2.Mode != AdapterTaxiPassengerAddress.Data.DataMode.None)
					mTaxiPassenger.JamBandara2 = Engine.ToDateTime(dataHolder2.txtJam.Text.Trim ());
			
				mTaxiPassenger.AlamatJemput2 = dataHolder2.txtJemput.Text.Trim ();
				mTaxiPassenger.AlamatTujuan2 = dataHolder2.txtTujuan.Text.Trim ();
			}


			Engine.SetProgress ("Jemput1 : " + mTaxiPassenger.AlamatJemput1);


			// The passenger is flagged valid before OnSave runs, and the dialog closes only after
			// the handler returns.
			mTaxiPassenger.IsValid = true;
			OnSave(mTaxiPassenger,mPosition);
			Dismiss();



		}

		private FragmentActivity GetActivity()
		{
			return (FragmentActivity)mActivity;
		}

		private void SetAdapterPassengerAddress()
		{
			listPassengerAddress.DividerHeight = 0;

			// The adapter gets the trip and the passenger to build its rows. Save later reads
			// those rows through mDataColl and mDataHolder.
			adapterPassengerAddress = new AdapterTaxiPassengerAddress (mActivity, mTaxiFind, mTaxiPassenger);
			listPassengerAddress.Adapter = adapterPassengerAddress;
			Engine.SetListViewHeightBasedOnChildren (listPassengerAddress);
		}
	}
}
