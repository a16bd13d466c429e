/*
 * Shows a full-screen, transparent progress dialog with a message and an animated image loaded
 * into a WebView. NewInstance stores the title, the message and whether cancelling is allowed.
 * OnViewCreated sets the message, and SetViewProgress scales the image and loads it from the app
 * assets. OnDismiss raises OnDismissClick when the dialog closes, but only for a dialog that
 * allows cancelling. The activity from OnAttach supplies the screen width used for the scale.
 */
using System;
using Android.App;
using Android.Content;
using Android.Text;
using Android.OS;
using Android.Support.V4.App;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using Android.Content.Res;
using Android.Graphics;
using PELDERIX.Mobile.Adapter;
using PELDERIX.Mobile.Base;
using Android.Graphics.Drawables;
using Android.Webkit;

namespace PELDERIX.Mobile.Fragments.Dialogs.Progress
{
	public class ProgressDlg : Android.Support.V4.App.DialogFragment
	{
		View mView;
		Activity mActivity;

		string mTitle;
		string mProgress;

		WebView wv;
		TextView txtProgress;
		public event EventHandler OnDismissClick;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}
		public static ProgressDlg NewInstance(string title, string progress)
		{
			// Cancelling is allowed by default.
			return NewInstance (title, progress, true);
				
		}
		public static ProgressDlg NewInstance(string title, string progress, bool isAllowCancel)
		{
			// The values are set as fields on the instance and are not put into the arguments
			// bundle, so the instance is retained when the system recreates the activity. Back
			// and a tap outside close the dialog only when cancelling is allowed.
			var f = new ProgressDlg {
				RetainInstance = true,
				Cancelable = isAllowCancel,
				mTitle = title,
				mProgress = progress,
				IsAllowCancel=isAllowCancel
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
			mView = inflater.Inflate (Resource.Layout.DialogProgress, container, false);
			return mView;
		}
		/// <summary>
		/// Also read by OnDismiss, separately from Cancelable, to decide whether a dismissal is
		/// handled.
		/// </summary>
		private bool IsAllowCancel = true;
		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			Dialog dialog = base.OnCreateDialog (savedInstanceState);		

			dialog.Window.RequestFeature(WindowFeatures.NoTitle);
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
				dialog.Window.SetLayout(width, height);
			}
		}
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			txtProgress = view.FindViewById<TextView> (Resource.Id.txtProgress);
			wv = mView.FindViewById <WebView> (Resource.Id.webView1);
		
			txtProgress.Text = mProgress;

			SetViewProgress ();

		}
		private void SetViewProgress()
		{
			DisplayMetrics metrics = new DisplayMetrics ();
			mActivity.WindowManager.DefaultDisplay.GetMetrics (metrics);
			// The scale is the screen width as a percentage of 1500 pixels, floored. A
			// 1080-pixel-wide screen gives 1080 / 1500 * 100 = 72, so the image is shown at 72
			// percent.
			float scale = ((float)metrics.WidthPixels / 1500) * 100;
			scale = (int)System.Math.Floor(scale);

			wv.SetInitialScale ((int)scale);
			wv.SetBackgroundColor (Color.Transparent);
			// The path points into the app's assets folder, so the WebView loads the image from
			// the package itself.
			wv.LoadUrl ("file:///android_asset/Progress.gif");
		}
		public override void OnDismiss(IDialogInterface dialog)
		{
			// When cancelling is not allowed, this returns before raising OnDismissClick or
			// calling the base handler.
			if (IsAllowCancel == false)
				return;

			// The event is raised with a null sender and null arguments, so handlers must not rely
			// on either.
			if (OnDismissClick != null)
				OnDismissClick (null, null);

			base.OnDismiss(dialog);		
		}
	}
}
