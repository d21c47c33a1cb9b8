/*
 * Runs a two-step form that upgrades the signed-in account to a partner role. Step 1 picks a role.
 * Step 2 collects an ID number, an ID photo, a location and, for the mcanonymous role, a vehicle
 * number, then sends them through IIdentityService.UpgradeAccount. The chosen role sets the
 * displayed labels and which fields are checked, and changing it clears any picked location. The
 * location comes back from SelectLocationView through a callback passed as navigation data, and
 * the photo comes from the gallery or camera through the media plugin.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Module.Core.Exceptions;
using Module.Core.Models;
using Module.Core.Models.GoogleMaps;
using Module.Core.Models.Maps;
using Module.Core.Services.Dialog;
using Module.Core.Services.Settings;
using Module.Core.Services.User;
using Module.Core.Validations;
using Module.Core.ViewModels.Base;
using Module.Identity.Models;
using Module.Identity.Services;
using Prism.Navigation;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using FFImageLoading;

namespace Module.Identity.ViewModels
{
    public class UpgradePartnerAccountViewModel : ViewModelBase
    {
        private int _step;
        /// <summary>
        /// Set only by LocationAdded and cleared by ClearLocation; Upgrade reads its Address,
        /// Latitude and Longitude only after ValidateLocation has checked that it is non-null.
        /// </summary>
        private GoogleReverseGeocoding _selectedLocation;
        /// <summary>
        /// Holds the ID photo bytes and file name that Upgrade sends as ICAttachment;
        /// ValidateICImage only checks that it is non-null.
        /// </summary>
        private ImageBase _icFile;
        private ImageSource _icImgSource;
        private string _selectedRole;
        /// <summary>
        /// Display name for the role; a role string other than the three handled in SelectedRole
        /// leaves the previous alias in place.
        /// </summary>
        private string _aliasRole;
        private string _selectedAddress;
        private ValidatableObject<string> _vehicleNo;
        private ValidatableObject<string> _email;
        private ValidatableObject<string> _icNumber;

        private readonly IIdentityService _identityService;
        private bool _isValid;

        public UpgradePartnerAccountViewModel(
            INavigationService navigationService,
            IIdentityService identityService,
            IDialogService dialogService,
            ISettingsService settingsService,
            IUserService userService) : base(navigationService, dialogService, userService, settingsService)
        {
            _email = new ValidatableObject<string>();
            _icNumber = new ValidatableObject<string>();
            _vehicleNo = new ValidatableObject<string>();
            // Goes through the property so AliasRole and the location labels have values and
            // notifications before the user picks a role.
            SelectedRole = "mpanonymous";
            // Assigned to the field directly, so no change notification is raised for the starting
            // step.
            _step = 1;

            _identityService = identityService;
            // AddValidations needs the three ValidatableObject instances created above; called
            // earlier, it would dereference null fields.
            AddValidations();
        }

        #region -- Public Properties --

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        public int Step
        {
            get => _step;
            set
            {
                _step = value;
                RaisePropertyChanged(() => Step);
            }
        }

        public ImageSource IcImgSource
        {
            get => _icImgSource;
            set
            {
                _icImgSource = value;
                RaisePropertyChanged(() => IcImgSource);
                RaisePropertyChanged(() => ICButtonLabel);
            }
        }

        public ImageBase ICFile
        {
            get => _icFile;
            set
            {
                _icFile = value;
                RaisePropertyChanged(() => ICFile);
            }
        }

        public string CurrentEmail => SettingsService.AuthData.Email;

        public bool IsMCRole => _selectedRole == "mcanonymous";

        /// <summary>
        /// Besides setting the alias, the setter raises notifications for every property derived
        /// from the role, so the location title and button text switch with it.
        /// </summary>
        public string SelectedRole 
        { 
            get => _selectedRole;
            set
            {
                _selectedRole = value;
                if (_selectedRole == "mpanonymous")
                {
                    _aliasRole = "Bank Sampah";
                }
                else if (_selectedRole == "mcpanonymous")
                {
                    _aliasRole = "Pabrik";
                }
                else if (_selectedRole == "mcanonymous")
                {
                    _aliasRole = "Pengepul";
                }

                RaisePropertyChanged(() => AliasRole);
                RaisePropertyChanged(() => SelectedRole);
                RaisePropertyChanged(() => IsMCRole);
                RaisePropertyChanged(() => LocationTitleLabel);
                RaisePropertyChanged(() => LocationButtonLabel);
            }
        }

        public bool IsMCEnabled => true;

        public string AliasRole => _aliasRole;

        public string SelectedAddress
        {
            get => _selectedAddress;
            set
            {
                _selectedAddress = value;
                RaisePropertyChanged(() => SelectedAddress);
                RaisePropertyChanged(() => LocationButtonLabel);
            }
        }

        public string ICButtonLabel => _icImgSource == null ? "Tambah Gambar" : "Ubah Gambar";

        public string LocationTitleLabel => IsMCRole ? "Operasi Area" : "Lokasi";

        /// <summary>
        /// Four texts come from two facts: whether the role is mcanonymous and whether an address
        /// is set. Example: role mcanonymous with SelectedAddress "" gives "Tambah Operasi Area";
        /// any other role with an address gives "Ubah Lokasi".
        /// </summary>
        public string LocationButtonLabel
        {
            get
            {
                if (IsMCRole)
                {
                    if (!string.IsNullOrEmpty(_selectedAddress))
                    {
                        return "Ubah Operasi Area";
                    }

                    return "Tambah Operasi Area";
                }
                else
                {
                    if (!string.IsNullOrEmpty(_selectedAddress))
                    {
                        return "Ubah Lokasi";
                    }

                    return "Tambah Lokasi";
                }
            }
        }

        public ValidatableObject<string> IcNumber
        {
            get => _icNumber;
            set
            {
                _icNumber = value;
                RaisePropertyChanged(() => IcNumber);
            }
        }

        public ValidatableObject<string> Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        public ValidatableObject<string> VehicleNo
        {
            get => _vehicleNo;
            set
            {
                _vehicleNo = value;
                RaisePropertyChanged(() => VehicleNo);
            }
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        #endregion

        /// <summary>
        /// Returns to the role page without clearing the entered fields; the location is cleared
        /// only once a role is actually selected.
        /// </summary>
        public ICommand ChangeRoleCommand => new Command(() => {
            Step = 1; 
        });

        public ICommand SelectCommand => new Command<string>((string role) => {
            SelectRole(role);
        });

        public ICommand ValidateEmailCommand => new Command(() => {
            ValidateEmail();
        });

        public ICommand ValidateVehicleNoCommand => new Command(() => {
            ValidateVehicleNo();
        });

        public ICommand AddLocationCommand => new Command(async () => {
            await AddLocation();
        });

        public ICommand AddImageCommand => new Command(async () => {
            await AddImage();
        });

        public ICommand ValidateIcNumberCommand => new Command(() => {
            ValidateICNumber();
        });

        public ICommand NextCommand => new Command(async () => {
            await Next();
        });

        /// <summary>
        /// Each check is stored before combining, so all of them run and each ValidatableObject
        /// updates its own error state even when an earlier one fails; a chained &amp;&amp; would
        /// stop at the first false.
        /// </summary>
        private bool Validate()
        {
            var validEmail = ValidateEmail();
            var validVehicle = ValidateVehicleNo();
            var validKTP = ValidateICNumber();
            var validRole = ValidateRole();
            var validLocation = ValidateLocation();
            var validICFile = ValidateICImage();

            return validEmail && validKTP && validRole && validLocation && validICFile && validVehicle;
        }

        public void SelectRole(string role)
        {
            SelectedRole = role; 
            // The kind of location depends on the role (an area for mcanonymous, a point address
            // otherwise), so a location picked under one role is discarded when the role changes.
            ClearLocation();
        }

        private void ClearLocation()
        {
            _selectedLocation = null;
            SelectedAddress = "";
        }

        private bool ValidateICNumber()
        {
            return _icNumber.Validate("16|16");
        }

        private bool ValidateEmail()
        {
            // An email already in the auth data takes precedence, so the form field is required
            // only for accounts without one; Upgrade makes the same choice when building the
            // request.
            if (!string.IsNullOrEmpty(CurrentEmail))
            {
                return true;
            }

            return _email.Validate();
        }

        private bool ValidateRole()
        {
            return !string.IsNullOrEmpty(_selectedRole);
        }

        /// <summary>
        /// Both are needed: SelectedAddress is the text shown, and _selectedLocation carries the
        /// coordinates that are sent.
        /// </summary>
        private bool ValidateLocation()
        {
            return !string.IsNullOrEmpty(SelectedAddress) && _selectedLocation != null;
        }

        private bool ValidateVehicleNo()
        {
            // Only the mcanonymous role must give a vehicle number; other roles pass whatever the
            // field holds.
            if (_selectedRole != "mcanonymous")
            {
                return true;
            }

            return _vehicleNo.Validate();
        }

        private bool ValidateICImage()
        {
            return _icFile != null;
        }

        private async Task Next()
        {
            // The first press only advances to step 2 and the second press submits; any other step
            // value does nothing.
            if (_step == 1)
            {
                Step = 2;
                return;
            }

            if (_step == 2)
            {
                await Upgrade();
            }
        }

        private async Task Upgrade()
        {
            try
            {
                IsBusy = true;
                // Recomputed on every attempt, so a form that fails validation sets it false
                // before any request is made.
                IsValid = Validate();
                if (IsValid)
                {

                    string email = !string.IsNullOrEmpty(CurrentEmail) ? CurrentEmail : _email.Value;
                    // A null or empty field becomes "", so the model never carries null for
                    // VehicleNo.
                    string vehicleNo = !string.IsNullOrEmpty(_vehicleNo.Value) ? _vehicleNo.Value : "";
                    var model = new UpgradeAccountViewModel()
                    {
                        Phone = SettingsService.AuthData.PhoneNumber,
                        Email = email,
                        ICNumber = _icNumber.Value,
                        Role = _selectedRole,
                        ICAttachment = _icFile,
                        LabelLocation = SettingsService.AuthData.FullName,
                        Address = _selectedLocation.Address,
                        Latitude = _selectedLocation.Latitude,
                        Longitude = _selectedLocation.Longitude,
                        VehicleNo = vehicleNo,
                    };

                    // A non-null result is treated as failure and its Message is shown; null is
                    // treated as success.
                    var result = await _identityService.UpgradeAccount(model);
                  
                    if (result != null)
                    {
                        await DialogService.ShowAlertAsync(result.Message, "Error", "OK");
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync("Permintaan anda akan kami proses dalam 1x24 jam kerja", "Info", "OK");
                        // The leading '/' makes this an absolute Prism navigation that replaces
                        // the navigation stack with the main view.
                        await NavigationService.NavigateAsync("/CustomNavigationView/MainView");
                    }
                    // After a failure reported by the service, IsValid ends false even though the
                    // form passed validation.
                    IsValid = result == null;
                }
                else
                {
                    await DialogService.ShowAlertAsync("Mohon lengkapi form ini", "Info", "OK");
                }
            }
            catch (Exception e)
            {
                // The request did not go through, so IsValid is cleared and the user told.
                Crashes.TrackError(e);
                IsValid = false;
                await DialogService.ShowAlertAsync("Please check your internet connection.", "Error", "OK");
            }
            finally
            {
                // Runs after every path, including both alerts and the exception handler, so the
                // busy state is cleared each time.
                IsBusy = false;
            }
        }

        private async Task AddLocation()
        {
            // The selection page receives whether an area or a point is wanted, its title and a
            // callback; the callback is how the chosen placemark reaches this view model.
            var parameter = new SelectLocationModel()
            {
                IsArea = IsMCRole,
                TitleLabel = IsMCRole ? "Operasi Area" : "Lokasi Lapak / Gudang",
                NextCommand = async (placemark) =>
                {
                    await AddLocationAsync(placemark);
                }
            };
            var param = new NavigationParameters
            {
                { "data", parameter }
            };
            await NavigationService.NavigateAsync("SelectLocationView", param);
        }

        async Task AddLocationAsync(GoogleReverseGeocoding placemark)
        {
            if (placemark != null)
            {
                var param = new NavigationParameters
                {
                    { "data",  placemark}
                };

                // Navigates back before LocationAdded updates the form; the placemark also travels
                // as the "data" parameter of the back navigation.
                await NavigationService.GoBackAsync(param);
                LocationAdded(placemark);
            }
            else
            {
                // With no placemark, an alert is shown, no navigation happens and the stored
                // location is unchanged.
                await DialogService.ShowAlertAsync("Mohon Masukkan Lokasi anda.", "Info", "OK");
            }
        }

        private void LocationAdded(GoogleReverseGeocoding map)
        {
            _selectedLocation = map;

            if (IsMCRole)
            {
                // For mcanonymous the AreaLevel3 field is shown, otherwise the Address; if the
                // chosen field is null or empty, ValidateLocation fails even though a placemark is
                // stored.
                SelectedAddress = map.AreaLevel3;
            }
            else
            {
                SelectedAddress = map.Address;
            }
        }

        async Task AddImage()
        {
            try
            {
                MediaFile selectedFile = null;
  
                // The action sheet returns the tapped text, so the branches compare against the
                // same button strings; Cancel or any other result leaves selectedFile null.
                var option = await DialogService.DisplayActionSheetAsync("Pilih Methode", "Cancel", "", new string[] { "Pilih dari Galeri", "Ambil Photo" });
                
                if (option == "Pilih dari Galeri")
                {
                    var f = await SelectPicture();
                    selectedFile = f;
                }
                else if (option == "Ambil Photo")
                {
                    var f = await TakePicture();
                    selectedFile = f;
                }

                // Returning here keeps the earlier photo and ICFile when the user cancels or
                // permission is refused.
                if(selectedFile == null)
                {
                    return;
                }

                IcImgSource = null;
                using var icStream = selectedFile.GetStream();
                // ImageName is the last '/'-separated segment of the path; for example,
                // "a/Pictures/ic.jpg" gives "ic.jpg", and a path with no '/' is used whole.
                _icFile = new ImageBase()
                {
                    DataArray = icStream.ToByteArray(),
                    ImageName = selectedFile.Path.Split('/').LastOrDefault()
                };

                // FromStream takes a factory, so the stream is opened when the image is loaded
                // rather than at this point.
                IcImgSource = ImageSource.FromStream(() =>
                {
                    var stream = selectedFile.GetStream();
                    selectedFile.Dispose();
                    return stream;
                });
            }
            catch (Exception e)
            {
                // Any failure while choosing or reading the photo is reported to App Center and
                // swallowed, with no alert shown.
                Crashes.TrackError(e);
            }
        }

        async Task<MediaFile> SelectPicture()
        {
            // The permission is requested when not yet granted; when it is still not granted an
            // alert is shown and null returned, so AddImage keeps the previous image.
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos) != PermissionStatus.Granted
                && (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Photos))[Permission.Photos] != PermissionStatus.Granted)
            {
                await DialogService.ShowAlertAsync("Not Supported", "Your device does not currently support this functionality", "OK");
                return null;
            }

            MediaFile file;
            // PhotoSize.Medium asks the plugin for a downscaled copy rather than the full-size
            // image.
            var pickMediaOptions = new PickMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
            };
            // PickPhotoAsync returns null when the user leaves the picker, which AddImage treats
            // as no change.
            file = await CrossMedia.Current.PickPhotoAsync(pickMediaOptions);

            return file;
        }

        async Task<MediaFile> TakePicture()
        {
            // Same permission flow as SelectPicture, applied to the camera.
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted
                && (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera))[Permission.Camera] != PermissionStatus.Granted)
            {
                await DialogService.ShowAlertAsync("Not Supported", "Your device does not currently support this functionality", "OK");
                return null;
            }

            MediaFile file; 
            // Cropping and rotation are left to the camera plugin, and the photo is downscaled in
            // the same way as a gallery pick.
            var options = new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                AllowCropping = true,
                RotateImage = true
            };
            file = await CrossMedia.Current.TakePhotoAsync(options);
            
            return file;
        }

        /// <summary>
        /// These rules are what each object's Validate checks: the ID number has two rules, and the
        /// email and vehicle number have one each.
        /// </summary>
        private void AddValidations()
        {
            _email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Email harus di isi." });

            _icNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "No KTP harus di isi." });
            _icNumber.Validations.Add(new LengthFromToDigitRule { ValidationMessage = "No KTP 16 digit."});

            _vehicleNo.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Nomor Kendaraan harus diisi."});
        }
    }
}
