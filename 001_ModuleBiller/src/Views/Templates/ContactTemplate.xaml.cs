/*
 * A contact list-item template that sends the tapped parameter, as a string, in a
 * "SelectPhoneNumber" message.
 */
using System;
using Xamarin.Forms;

namespace Module.Biller.Views.Templates
{
    public partial class ContactTemplate : ContentView
    {
        public ContactTemplate()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // ToString turns the CommandParameter into the phone-number text that ContactView
            // passes to SelectContactCommand.
            var contact = ((TappedEventArgs)e).Parameter.ToString();
            MessagingCenter.Send(this, "SelectPhoneNumber", contact);
        }
    }
}
