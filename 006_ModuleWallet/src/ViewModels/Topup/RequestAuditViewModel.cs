/*
 * Lets the user ask for a top-up transaction to be audited by giving the account they transferred
 * from and a picture of the transfer. The transaction id arrives as the "data" navigation
 * parameter. The picture comes from the gallery or camera through the media plugin and is kept as
 * bytes in SelectedFile, with a preview in ImgSource. ConfirmCommand checks the account number and
 * sends everything with the user id and access token. A successful request resets navigation to
 * the main view; a failed one shows an alert and stays on the page.
 */
using Module.Core.Exceptions;
using Module.Core.Extensions;
using Module.Core.Models;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.Validations;
using Module.Core.ViewModels.Base;
using Module.Identity.Services;
using Module.Wallet.Models;
using Module.Wallet.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Navigation;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Wallet.ViewModels.Topup
{
    public class RequestAuditViewModel : ViewModelBase
    {
        private bool _isValid;
        /// <summary>
        /// Set only from the navigation parameter.
        /// </summary>
        private string _trxId;
        private ValidatableObject<string> _accNum;
        private readonly IWalletService _walletService;
        private Core.Models.User.UserInfo _userInfo;
        /// <summary>
        /// Null until a picture is picked. Confirm checks only the account number, so this may
        /// still be null when the request is sent.
        /// </summary>
        private ImageBase _selectedFile;
        private ImageSource _imgSource;
        public Core.Models.User.UserInfo UserInfos
        {
            get { return _userInfo; }
            set { _userInfo = value; RaisePropertyChanged(() => UserInfos); }
        }
        public ImageBase SelectedFile
        {
            get { return _selectedFile; }
            set { _selectedFile = value; RaisePropertyChanged(() => SelectedFile); }
        }
        public ImageSource ImgSource
        {
            get { return _imgSource; }
            set { _imgSource = value; RaisePropertyChanged(() => ImgSource); }
        }
        public ValidatableObject<string> AccNum
        {
            get { return _accNum; }
            set { _accNum = value; RaisePropertyChanged(() => AccNum); }
        }

        public RequestAuditViewModel(IWalletService walletService, INavigationService navigationService, ISettingsService settingsService, IDialogService dialogService, IUserService userService)
            : base(navigationService, dialogService, userService, settingsService)
        {
            _walletService = walletService;
            _accNum = new ValidatableObject<string>();
            AddValidations();
        }

        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; RaisePropertyChanged(() => IsValid); }
        }
        public string TrxId
        {
            get { return _trxId; }
            set { _trxId = value; RaisePropertyChanged(() => TrxId); }
        }

        #region -----Commands-----

        public ICommand ConfirmCommand => new Command(async () => await Confirm());
        /// <summary>
        /// Runs the full Validate, so besides checking the field it also updates IsValid.
        /// </summary>
        public ICommand ValidateAccNumCommand => new Command(() => Validate());
        public ICommand SelectPictureCommand => new Command(async () => await AddImage());

        #endregion

        #region -----Overrides-----

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            UserInfos = SettingsService.AuthData;
            // When "data" is missing or empty, TrxId keeps whatever value it had before.
            var parameter = parameters.GetValue<string>("data");
            if (!string.IsNullOrEmpty(parameter))
            {
                this.TrxId = parameter;
            }
        }
        #endregion
        private bool Validate()
        {
            IsValid = ValidateAccNum();
            return IsValid;
        }
        private bool ValidateAccNum()
        {
            return _accNum.Validate();
        }
        private async Task AddImage()
        {
            try
            {
                MediaFile selectedFile = null;
                // The result is compared with the exact button texts. Cancel, dismissing the sheet
                // or any other result leaves selectedFile null, and the early return then leaves
                // the current picture in place; changing a button's text means changing the
                // matching comparison too.
                var methodePicture = await DialogService.DisplayActionSheetAsync("Pilih Methode", "Cancel", "", "Pilih dari Galeri", "Ambil Photo");
                if (methodePicture == "Pilih dari Galeri")
                {
                    selectedFile = await SelectPicture();
                }
                else if (methodePicture == "Ambil Photo")
                {
                    selectedFile = await TakePicture();
                }
                if (selectedFile is null)
                {
                    return;
                }
                ImgSource = null;
                // The bytes are copied out now, so the upload does not depend on the media file
                // staying open; the stream they are read from is closed once they are copied.
                using (var picked = selectedFile.GetStream())
                {
                    SelectedFile = new ImageBase
                    {
                        DataArray = FFImageLoading.StreamExtensions.ToByteArray(picked),
                        ImageName = selectedFile.Path
                    };
                }
                // Each time the image source calls this factory, it opens a new stream from the
                // media file and disposes the media file after opening it; that stream is handed
                // to the image.
                ImgSource = ImageSource.FromStream(() =>
                {
                    var stream = selectedFile.GetStream();
                    selectedFile.Dispose();
                    return stream;
                });
            }
            catch (Exception e)
            {
                // The error is written to the console and logged; rethrown from the async command
                // it would end the app.
                Console.WriteLine(e);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }
        
        private async Task<MediaFile> SelectPicture()
        {
            // When picking is not supported, an alert is shown and null is returned, which
            // AddImage treats like a cancel; TakePicture does the same for the camera.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {

                await DialogService.ShowAlertAsync("Not Supported",
                    "Your device does not currently support this functionality", "OK");
                return null;
            }
            // Asks the plugin for its Medium photo size instead of the full-size picture.
            var option = new PickMediaOptions
            {
                PhotoSize = PhotoSize.Medium
            };
            return await CrossMedia.Current.PickPhotoAsync(option);
        }
        private async Task<MediaFile> TakePicture()
        {
            if (!CrossMedia.Current.IsTakePhotoSupported)
            {
                 await DialogService.ShowAlertAsync("Not Supported",
                     "Your device does not currently support this functionality", "OK");
                return null;
            }
            // Medium size as for the gallery; the user may crop, and the plugin may rotate the
            // photo before it is returned.
            var option = new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                AllowCropping = true,
                RotateImage = true
            };
            return await CrossMedia.Current.TakePhotoAsync(option);
        }
        private async Task Confirm()
        {
            // Both catch blocks swallow their exceptions, so the line that clears IsBusy at the
            // end always runs.
            IsBusy = true;
            try
            {
                // Validate stores its result in IsValid, which is read on the next line.
                Validate();
                if (IsValid)
                {
                    // The account number goes into fixed text, e.g. account 12345 gives
                    // "Transfered From Account Number: 12345".
                    var model = new WalletRequestTopupAuditCommand()
                    {
                        UserId = UserInfos.UserId,
                        TrxId = TrxId,
                        TrxDetails = $"Transfered From Account Number: {AccNum.Value}",
                        Image = SelectedFile
                    };
                    var dataResult = await _walletService.RequestAuditTopup(model, SettingsService.AuthAccessToken);
                    // The service answers with a bool; false shows a generic alert and keeps the
                    // user on this page to retry.
                    if (dataResult)
                    {
                        await DialogService.ShowAlertAsync("Request Audit Berhasil.", null, null);
                        await NavigationService.NavigateAsync("/CustomNavigationView/MainView");
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync("Something goes wrong. Please Try again.", null, null);
                    }
                }
            }
            catch (ServiceAuthenticationException)
            {
                // An expired or rejected login is handled by the base class's CheckAuthentication.
                await CheckAuthentication();
            }
            catch (Exception e)
            {
                // Other errors are only logged; the user gets no alert.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
            IsBusy = false;
        }
        private void AddValidations()
        {
            // The account number's only rule is that it is not empty; its format is not checked.
            this._accNum.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Account number is required." });
        }
    }
}
