/*
 * Shows the item lines of an order. It reads the raw OrderItem list and the "isbuy" flag from
 * navigation parameters and converts every item with ToDTO using that flag. If no list is passed,
 * OrderItems is left as it was.
 */
using Module.Catalog.Models;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Module.Ordering.Models;
using Prism.Navigation;
using System.Collections.Generic;
using System.Linq;

namespace Module.Ordering.ViewModels.Orders
{
    public class OrderDetailsItemViewModel : ViewModelBase
    {
        private IEnumerable<OrderItemDTO> _orderItems;
        public OrderDetailsItemViewModel(
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {

        }

        public IEnumerable<OrderItemDTO> OrderItems
        {
            get => _orderItems;
            set
            {
                _orderItems = value;
                RaisePropertyChanged(() => OrderItems);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var data = parameters.GetValue<List<OrderItem>>("data");
            var isBuy = parameters.GetValue<bool>("isbuy");
            if (data != null)
                OrderItems = data.Select(x => x.ToDTO(isBuy, true));
        }


    }
}
