/*
 * Shows a titled, full-screen list of genders in a dialog and returns the chosen one to its
 * subscribers. NewInstance stores the title. OnViewCreated writes the title to the header and
 * binds an AdapterGender whose OnSelected leads to SelectGender. The passenger dialog opens this
 * picker and copies the chosen id and name into its own fields. The activity saved in OnAttach is
 * the context for the adapter.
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
	public class PickerGender : Android.Support.V4.App.DialogFragment
	{
		View mView;
		Activity mActivity;
		ListView listViewGender;

		public string mTitle;
		/// <summary>
		/// Receives the DataGender that the adapter reports. The picker closes right after the
		/// handlers return.
		/// </summary>
		public event EventHandlerSelected OnSelected;
		public delegate void EventHandlerSelected(DataGender dataGender);
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}
		public static PickerGender NewInstance(string title)
		{
			// The title is kept only in a field, and the instance is retained when the activity is
			// recreated, so the title stays.
			var f = new PickerGender {
				RetainInstance = true,
				mTitle=title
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
			mView = inflater.Inflate (Resource.Layout.DialogPickerGender, container, false);
			return mView;
		}
		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{

			Dialog dialog = base.OnCreateDialog (savedInstanceState);		

			// The title feature is turned off before the dialog has content, because after that
			// point a window feature can no longer be requested.
			dialog.Window.RequestFeature(WindowFeatures.NoTitle);
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop) {
				// SetStatusBarColor needs this flag before the colour shows, which is why the flag
				// is added first.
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
				// OnStart repeats the size once the dialog is started and its content is in place,
				// keeping it full screen.
				dialog.Window.SetLayout(width, height);
			}
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			TextView txtTitle = view.FindViewById<TextView> (Resource.Id.txtTitle);
			listViewGender = view.FindViewById<ListView> (Resource.Id.listViewGender);

			// mTitle is set through NewInstance before this runs, so the header shows the caller's
			// text.
			txtTitle.Text = mTitle;
			SetAdapterGender ();

		}
		private void SetAdapterGender()
		{
			listViewGender.DividerHeight = 0;
			var adapter = new AdapterGender (mActivity);
			adapter.OnSelected += SelectGender;
			listViewGender.Adapter = adapter;
			// Measured after the adapter is attached, since the height comes from the rows.
			Engine.SetListViewHeightBasedOnChildren (listViewGender);
		}
		/// <summary>
		/// Notifies subscribers of the gender choice and then closes.
		/// </summary>
		private void SelectGender(DataGender dataGender)
		{
			if (OnSelected != null)
				OnSelected (dataGender);
			Dismiss ();
		}

	}
}
