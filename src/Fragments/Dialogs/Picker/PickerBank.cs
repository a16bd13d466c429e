/*
 * Shows a full-screen list of banks in a dialog and hands back the one tapped. It works like the
 * area picker but has no title. OnViewCreated binds an AdapterBank whose OnSelected leads to
 * SelectBank, which raises OnSelected with the bank and then dismisses. The activity from OnAttach
 * is the adapter's context, and RetainInstance keeps the fields on this instance across activity
 * recreation.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;

using PELDERIX.Mobile.Adapter;
using PELDERIX.Mobile.Base;
using PELDERIX.Mobile.Fragments.Base;

namespace PELDERIX.Mobile.Fragments.Dialogs.Picker
{
	public class PickerBank : Android.Support.V4.App.DialogFragment
	{
		View mView;
		Activity mActivity;
		ListView listViewBank;

		public event EventHandlerSelected OnSelected;
		public delegate void EventHandlerSelected(DataBank dataBank);
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}
		public static PickerBank NewInstance()
		{
			var f = new PickerBank {
				RetainInstance = true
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
			mView = inflater.Inflate (Resource.Layout.DialogPickerBank, container, false);
			return mView;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{

			Dialog dialog = base.OnCreateDialog (savedInstanceState);		

			dialog.Window.RequestFeature(WindowFeatures.NoTitle);
			// On Lollipop and later, the flag to draw system bar backgrounds is set first, because
			// SetStatusBarColor has no visible effect without it.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop) {
				dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
				dialog.Window.SetStatusBarColor (Color.ParseColor("#1dc0dd"));
			}

			dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

			  
			dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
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
				// Repeats the full-screen size after the dialog has started, once its content is
				// in place.
				dialog.Window.SetLayout(width, height);
			}
		}
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			listViewBank = view.FindViewById<ListView> (Resource.Id.listViewBank);
			SetAdapterBank ();

		}
		private void SetAdapterBank()
		{
			listViewBank.DividerHeight = 0;
			var adapter = new AdapterBank (mActivity);
			adapter.OnSelected += SelectBank;
			listViewBank.Adapter = adapter;
			// Runs after the adapter is attached, so the height is measured from the rows it
			// holds.
			Engine.SetListViewHeightBasedOnChildren (listViewBank);
		}
		private void SelectBank(DataBank dataBank)
		{
			// Subscribers run before Dismiss, so they receive the chosen bank while the dialog is
			// still showing.
			if (OnSelected != null)
				OnSelected (dataBank);
			Dismiss ();
		}

	}
}
