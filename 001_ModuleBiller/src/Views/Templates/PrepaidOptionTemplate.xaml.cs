/*
 * A prepaid option template that publishes the tapped BillerItemViewModel as
 * "SelectPrepaidOption", but only for active options.
 */
using System;
using Module.Biller.Models;
using Xamarin.Forms;

namespace Module.Biller.Views.Templates
{
    public partial class PrepaidOptionTemplate : ContentView
    {
        public PrepaidOptionTemplate()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var eventt = ((TappedEventArgs)e).Parameter;
            var item = (BillerItemViewModel)eventt;
            // Taps on inactive options send no message, so the listening pages never see them.
            if (item.IsActive)
            {
                MessagingCenter.Send(this, "SelectPrepaidOption", item);
            }
        }

    }
}
