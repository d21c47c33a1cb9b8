/*
 * Loads the water-company list from the biller service and hands the chosen company to the bill
 * screen. OnNavigatedTo sets the vendor first and then starts the load, because GetCompanies reads
 * _vendor. SelectCommand finds the tapped code in the loaded list and passes the whole company
 * object as "data", which BillerPDAMViewModel takes as its Company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Module.Biller.Models;
using Module.Biller.Services;
using Module.Core.Exceptions;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Forms;

namespace Module.Biller.ViewModels
{
    /// <summary>
    /// Lists the water companies. A tapped company (by its code) opens BillerPDAMView with that
    /// company as "data".
    /// </summary>
    public class BillerPDAMListViewModel : ViewModelBase
    {
        string _vendor;
        IEnumerable<BillerCompanyViewModel> _companies;
        /// <summary>
        /// The only source of the company list.
        /// </summary>
        readonly IBillerService _billerService;

        public string Vendor
        {
            set
            {
                _vendor = value;
                RaisePropertyChanged(() => Vendor);
            }
            get
            {
                return _vendor;
            }
        }

        public IEnumerable<BillerCompanyViewModel> Companies
        {
            set
            {
                _companies = value;
                RaisePropertyChanged(() => Companies);
            }
            get
            {
                return _companies;
            }
        }

        public BillerPDAMListViewModel(
            IBillerService billerService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IDialogService dialogService,
            IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _billerService = billerService;
        }

        /// <summary>
        /// First throws if the code is not in the list; if the list has not loaded yet, LINQ throws
        /// on the null source.
        /// </summary>
        public ICommand SelectCommand => new Command<string>(async (companyCode) =>
        {
            await NavigationService.NavigateAsync("BillerPDAMView", new NavigationParameters
            {
                {
                    "data",
                    _companies.First(x => x.CompanyCode == companyCode)
                }
            });
        });

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Must come before GetCompanies, which sends _vendor with the request.
            Vendor = "e2pay";

            // Loaded once; a return from the bill screen keeps the list.
            if (_companies == null)
            {
                // Not awaited, so the page shows while the list loads.
                GetCompanies();
            }
        }

        async Task GetCompanies()
        {
            try
            {
                IsBusy = true;
                // If the call throws, Companies stays null, so the next navigation here starts the
                // load again.
                Companies = await _billerService.GetPostpaidPDAMList(_vendor, SettingsService.AuthAccessToken);
                IsBusy = false;
            }
            catch (ServiceAuthenticationException)
            {
                // A rejected session is passed to the shared authentication check.
                await CheckAuthentication();
            }
            catch (Exception ex)
            {
                // Other failures are reported to App Center without an alert.
                Crashes.TrackError(ex);
            }
        }
    }
}
