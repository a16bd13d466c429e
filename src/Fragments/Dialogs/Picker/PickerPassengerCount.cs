/*
 * Lets the user set a passenger count for one type (adult, children or infants) in a full-screen
 * dialog with up and down buttons and a save button. NewInstance stores the starting count and the
 * type. OnViewCreated shows the type name, the count and a matching icon. Both arrow images share
 * IncPassenger, which tells them apart by sender. btnSave_Click parses the box, clamps the value
 * and raises OnSelect before closing. Both handlers keep the count from 0 to 3, and once the view
 * is made the text box is the only place the current count lives.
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
using System.Data.SqlClient;
using PELDERIX.Mobile.Adapter;
namespace PELDERIX.Mobile.Fragments.Dialogs.Picker
{
	public class PickerPassengerCount : Android.Support.V4.App.DialogFragment
	{
		View mView;
		Activity mActivity;
		/// <summary>
		/// The starting count, read only when the view is created. Later changes live in txtCount.
		/// </summary>
		int mCount;
		PassengerEnum mPassengerType;
		EditText txtCount;
		ImageView imgUp;
		ImageView imgDown;


		/// <summary>
		/// The member names double as the dialog title text, through ToString.
		/// </summary>
		public enum PassengerEnum
		{
			Adult, Children, Infants
		}

		/// <summary>
		/// Raised once per save with the clamped count.
		/// </summary>
		public event EventHandlerSelect OnSelect;
		public delegate void EventHandlerSelect(int count);

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}
		public static PickerPassengerCount NewInstance(int count, PassengerEnum passengerType)
		{
			var f = new PickerPassengerCount {
				RetainInstance = true,
				mCount=count,
				mPassengerType=passengerType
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
			mView = inflater.Inflate (Resource.Layout.DialogPassengerCount, container, false);
			return mView;
		}
		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{

			Dialog dialog = base.OnCreateDialog (savedInstanceState);		

			dialog.Window.RequestFeature(WindowFeatures.NoTitle);

			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop) {
				dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
				dialog.Window.SetStatusBarColor (Android.Graphics.Color.ParseColor("#1dc0dd"));
			}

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

			TextView txtType = view.FindViewById<TextView> (Resource.Id.txtTitle);
			txtType.Text = mPassengerType.ToString ().Trim ();

			txtCount = view.FindViewById<EditText> (Resource.Id.txtCount);
			txtCount.Text = mCount.ToString ().Trim ();

			imgUp = view.FindViewById<ImageView> (Resource.Id.imgUp);
			imgUp.Click += IncPassenger;

			imgDown = view.FindViewById<ImageView> (Resource.Id.imgDown);
			// The down arrow shares the up handler, which checks the sender to choose the step.
			imgDown.Click += IncPassenger;

			ImageView imgType = view.FindViewById<ImageView> (Resource.Id.imgType);
			// Adults is the starting icon, kept for Adult and for any value not matched below.
			int iconCount = Resource.Drawable.Adults;
			if (mPassengerType == PassengerEnum.Children) {
				iconCount = Resource.Drawable.Children;
			} else if (mPassengerType == PassengerEnum.Infants) {
				iconCount = Resource.Drawable.Infants;
			}
			imgType.SetImageResource (iconCount);

			TextView btnSave = view.FindViewById<TextView> (Resource.Id.btnSave);
			btnSave.Click += btnSave_Click;
		}
		private void IncPassenger(object sender, EventArgs e)
		{
			Engine.Vibrate (mActivity);
			// Text that is not a number, such as a cleared box, counts as 0.
			int count;
			int.TryParse (txtCount.Text.Trim (), out count);
			int unit = 1;
			// Only imgDown steps down. Any other sender, here imgUp, steps up.
			if (sender == imgDown)
				unit = -1;
			count += unit;

			// A step that would leave the 0 to 3 range is dropped, and the box keeps its text. At
			// 3, up gives 4 and nothing changes. At 0, down gives -1 and nothing changes.
			if (count < 0)
				return;
			if (count > 3)
				return;
			

			txtCount.Text = count.ToString ().Trim ();
		}
		private void btnSave_Click(object sender, EventArgs e)
		{
			Engine.Vibrate (mActivity);
			// The count is parsed from the text box. Text that is not a number counts as 0, and a
			// typed count is kept between 0 and 3.
			int count;
			int.TryParse (txtCount.Text.Trim (), out count);
			// For example, a typed 7 is saved as 3, and a typed -2 is saved as 0.
			count = Math.Max (0, Math.Min (3, count));

			if(OnSelect != null)
				OnSelect(count);

			Dismiss ();
		}
	}
}
