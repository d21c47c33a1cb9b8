/*
 * A list-item template that republishes its tap as the "SelectBillerCompany" message, with the
 * tap's arguments attached.
 */
using System;
using Xamarin.Forms;

namespace Module.Biller.Views.Templates
{
    public partial class BillerCompanyTemplate : ContentView
    {
        public BillerCompanyTemplate()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The cast assumes the handler is wired to a tap gesture, whose TappedEventArgs carry
            // the CommandParameter.
            var eventt = (TappedEventArgs)e;
            MessagingCenter.Send(this, "SelectBillerCompany", eventt);
        }

    }
}
