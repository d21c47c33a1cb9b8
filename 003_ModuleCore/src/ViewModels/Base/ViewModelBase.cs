/*
 * Base view model holding the shared navigation, dialog, user and settings services, busy and
 * title state, and empty lifecycle hooks for subclasses. CheckAuthentication compares freshly
 * fetched user info with the stored auth data. On a mismatch or an authentication failure it calls
 * Relogin, which opens the PIN page at most once per short window. The PIN page calls back into
 * PinAction, which forwards the entered PIN with the stored phone number to the logging-in page.
 * PinAction relies on Relogin having set _viewmodel first.
 */
namespace Module.Core.ViewModels.Base
{
    using Module.Core.Exceptions;
    using Module.Core.Helpers;
    using Module.Core.Models.User;
    using Module.Core.Services.Dialog;
    using Module.Core.Services.Settings;
    using Module.Core.Services.User;
    using Prism.Navigation;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AppCenter.Crashes;

    public abstract class ViewModelBase : ExtendedBindableObject, IInitialize, INavigationAware, IDestructible
    {
        #region Private members
        protected readonly INavigationService NavigationService;
        protected readonly ISettingsService SettingsService;
        protected readonly IUserService UserService;
        protected readonly IDialogService DialogService;
        /// <summary>
        /// Counts Relogin calls on this instance in the current one-second window; only the first
        /// one navigates.
        /// </summary>
        private int _calledCount = 0;
        private bool _isBusy;
        private string _title;
        /// <summary>
        /// Set by Relogin with the phone number; PinAction later adds the PIN.
        /// </summary>
        private LoginDeviceViewModel _viewmodel = null;
        #endregion Private members

        #region Constructors
        public ViewModelBase(INavigationService navigationService, IDialogService dialogService, IUserService userService, ISettingsService settingsService)
        {
            NavigationService = navigationService;
            UserService = userService;
            SettingsService = settingsService;
            DialogService = dialogService;
        }
        #endregion Constructors


        #region Public properties
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value;  RaisePropertyChanged(() => IsBusy); }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; RaisePropertyChanged(() => Title); }
        }
        #endregion Public properties


        #region Interface methods Implementation
        public virtual void Initialize(INavigationParameters parameters)
        {

        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        { }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        { }

        /// <summary>
        /// Re-reads user info with the stored access token. A name or first-role mismatch forces
        /// PIN re-entry. Otherwise the fresh info replaces the stored auth data. A failed read is
        /// tried once more after the token check, then only reported.
        /// </summary>
        public async Task CheckAuthentication(bool retry = true)
        {
            try
            {
                var roleChanged = false;
                
                var userinfo = await this.UserService.GetUserInfoAsync(SettingsService.AuthAccessToken);

                // Only the name and the first role are compared. An empty role list on either side
                // throws from First and takes the general catch path.
                if(SettingsService.AuthData.Name != userinfo.Name || SettingsService.AuthData.Roles.First() != userinfo.Roles.First())
                {
                    roleChanged = true;
                }

                if (roleChanged)
                {
                    await Relogin();
                }
                else
                {
                    SettingsService.AuthData = userinfo;
                }
                
            }
            catch (ServiceAuthenticationException)
            {
                await Relogin();
            }
            catch (Exception ex)
            {
                // This is an exact text match. A lost connection only shows an alert, with no
                // token check or retry.
                if (ex.Message == "The network connection was lost")
                {
                    await DialogService.ShowAlertAsync("The network connection was lost", "Error", "OK");
                }
                else
                {
                    // False means the refresh failed and the tokens cannot be renewed, so PIN
                    // entry is forced.
                    if (await this.UserService.CheckAccessToken() == false)
                    {
                        await Relogin();
                    }
                    else
                    {
                        // The tokens are valid or were just refreshed, so the check is retried
                        // once; retry false stops any further recursion. The first error is still
                        // reported afterwards, even when the retry succeeds.
                        if (retry)
                            await CheckAuthentication(false);
                        Crashes.TrackError(ex);
                    }
                }

            }
        }

        private async Task Relogin()
        {
            _calledCount++;
            if (_calledCount == 1)
            {
                // The phone number is captured now because PinAction needs it alongside the PIN.
                _viewmodel = new LoginDeviceViewModel
                {
                    Phone = this.SettingsService.AuthData.PhoneNumber
                };
                var model = new PinModel
                {
                    IsLogoutEnabled = true,
                    Title="Verify PIN",
                    NextCommand = async (pin) =>
                    {
                        return await PinAction(pin);
                    }
                };

                NavigationParameters navigationParameters = new NavigationParameters();
                navigationParameters.Add("data", model);

                // An absolute URI replaces the whole navigation stack with the PIN page.
                await NavigationService.NavigateAsync("/PinView", navigationParameters);
            }
            // Every call, not only the first, schedules a reset one second later. A reset
            // scheduled by an earlier call can therefore reopen the window sooner.
            _ = Task.Run(async () =>
            {
                await Task.Delay(1000);
                _calledCount = 0;
            });
        }

        private async Task<bool> PinAction(string pin)
        {
            if (_viewmodel == null)
            {
                await DialogService.ShowAlertAsync("User is Null", "Error Occurred", "OK");
                return false;
            }

            // Puts the entered PIN into the view model that Relogin created.
            _viewmodel.Pin = pin;

            NavigationParameters nav = new NavigationParameters { { "data", _viewmodel } };

            await NavigationService.NavigateAsync("/CustomNavigationView/LoggingInView", nav);

            // Returns false in every case, including after navigating.
            return false;
        }

        public virtual void Destroy()
        { }
        #endregion Interface methods Implementation
    }
}
