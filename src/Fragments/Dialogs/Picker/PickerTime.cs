/*
 * Shows a 24-hour TimePickerDialog that opens at the hour and minute of a given DateTime, and
 * passes the chosen time to a callback as a DateTime on today's date. NewInstance sets both the
 * callback and the start time. RetainInstance keeps the fragment and these fields across
 * configuration changes.
 */
using System;

using Android.App;
using Android.Widget;
using Android.OS;

namespace PELDERIX.Mobile.Fragments.Dialogs.Picker
{
    public class PickerTime : DialogFragment, TimePickerDialog.IOnTimeSetListener
    {

        /// <summary>
        /// Evaluates to "X:" followed by the upper-cased class name, "X:PICKERTIME".
        /// </summary>
        public static readonly string TAG = "X:" + typeof(PickerTime).Name.ToUpper();

        /// <summary>
        /// The empty default lets OnTimeSet call the handler even when none was supplied.
        /// </summary>
        Action<DateTime> _timeSelectedHandler = delegate { };

        DateTime timeSelected = DateTime.Now;

        public static PickerTime NewInstance(Action<DateTime> onTimeSelected, DateTime timeSelected)
        {
            var frag = new PickerTime { RetainInstance = true, timeSelected = timeSelected, _timeSelectedHandler = onTimeSelected };
            return frag;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Only the hour and minute of timeSelected are used; the final true selects 24-hour
            // mode.
            TimePickerDialog dialog = new TimePickerDialog(Activity, this, timeSelected.Hour, timeSelected.Minute, true);
            return dialog;
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // The date comes from today, not from timeSelected, and seconds are zero, so choosing
            // 14:05 yields today at 14:05:00.
            DateTime selectedTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hourOfDay, minute, 0);
            _timeSelectedHandler(selectedTime);
        }
    }
}
