/*
 * Xamarin.Forms page with no navigation bar that, each time it appears, listens for "PickupPlace"
 * messages from SearchLocationViewModel and passes the GooglePlace to its
 * SchedulePickupViewModel's ChangeMapPositionCommand.
 */
using System;
using Module.Core.Models.GoogleMaps;
using Module.Core.ViewModels.Maps;
using Module.Ordering.ViewModels.Orders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Module.Ordering.Views.Orders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePickupView : ContentPage
    {
        public SchedulePickupView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Dropping any earlier subscription first keeps repeated appearances from stacking
            // handlers that would run the command several times per message.
            MessagingCenter.Unsubscribe<SearchLocationViewModel, GooglePlace>(this, "PickupPlace");
            // The cast throws if BindingContext is not a SchedulePickupViewModel.
            MessagingCenter.Subscribe<SearchLocationViewModel, GooglePlace>(this, "PickupPlace",
                (sender, arg) =>
                {
                    ((SchedulePickupViewModel)BindingContext).ChangeMapPositionCommand.Execute(arg);
                });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }

}
