/*
 * Wraps the platform DatePickerDialog in a retained fragment that opens on a given date and passes
 * the picked date to a callback. NewInstance sets the start date and the handler. OnCreateDialog
 * builds the dialog, and OnDateSet converts the result back to a DateTime.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;

namespace PELDERIX.Mobile.Fragments.Dialogs.Picker
{
	public class PickerDate : DialogFragment, DatePickerDialog.IOnDateSetListener
	{
		public static readonly string TAG = "X:" + typeof(PickerDate).Name.ToUpper();

		Action<DateTime> _dateSelectedHandler = delegate { };

		// date reference used to populate the dialog's date display
		DateTime dateSelected = System.DateTime.Now;

		// Create new DateFragments containing the dateSelected value
		public static PickerDate NewInstance(Action<DateTime> onDateSelected, DateTime dateSelected)
		{
			return new PickerDate() { RetainInstance = true, dateSelected = dateSelected, _dateSelectedHandler = onDateSelected };
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{

			// DatePickerDialog counts months from 0, so March, which is 3 in DateTime, is passed
			// as 2.
			return new DatePickerDialog(Activity, this, dateSelected.Year, dateSelected.Month - 1, dateSelected.Day);

		}

		public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
		{
			// Adds 1 back to the month, so 2 from the picker becomes March. The resulting time of
			// day is midnight.
			DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
			_dateSelectedHandler(selectedDate);
		}
	}
}
