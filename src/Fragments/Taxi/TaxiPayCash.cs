/*
 * Cash version of the payment confirmation screen: it reuses TaxiPayComplete's confirm and
 * approval flow, loads its own layout and shows the payment type from the mDataPayment extra as a
 * one-row list.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Newtonsoft.Json;
using PELDERIX.Mobile.Fragments.Dialogs.Progress;
using Newtonsoft.Json.Linq;
using PELDERIX.Mobile.Fragments.Base;
using PELDERIX.Mobile.Fragments.Taxi.Base;
using System.Net.Http;
using PELDERIX.Mobile.Fragments.Dialogs;
using Android.Support.V4.App;
using PELDERIX.Mobile.Adapter;
using Android.Graphics;
using System.Collections.Generic;

namespace PELDERIX.Mobile.Fragments.Taxi
{
    [Activity(Label = "Confirm Payment", Icon = "@drawable/icon")]
    public class TaxiPayCash : TaxiPayComplete
    {
        ListView listViewPaymentType;

        protected override void LoadDesign(int resId)
        {
            // The incoming resId is replaced by this screen's layout. The base's parameterless
            // LoadDesign still looks up its views after this runs, so this layout has to contain
            // those ids.
            resId = Resource.Layout.TaxiPayCash;
            base.LoadDesign(resId);
            listViewPaymentType = FindViewById<ListView>(Resource.Id.listViewPaymentType);
            SetAdapterPaymentType();
        }

        void SetAdapterPaymentType()
        {
            DataPaymentType dataPaymentType = JsonConvert.DeserializeObject<DataPaymentType>(Intent.GetStringExtra("mDataPayment"));
            // The single payment type is wrapped in a one-element list because AdapterPaymentType
            // takes a list.
            List<DataPaymentType> data = new List<DataPaymentType>(1);
            data.Add(dataPaymentType);

            listViewPaymentType.DividerHeight = 0;
            AdapterPaymentType adapter = new AdapterPaymentType(this, data);
            listViewPaymentType.Adapter = adapter;
            Engine.SetListViewHeightBasedOnChildren(listViewPaymentType);
        }

        public override void OnBackPressed()
        {
            Engine.SetProgress("#BackPress");
            // After a successful confirmation the button reads "Back Home", so Back returns to
            // home instead of to the previous screen.
            if (btnComplete.Text.Contains("Home"))
            {
                Engine.BackHome(this);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
