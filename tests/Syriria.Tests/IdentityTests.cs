/*
 * Checks registration and account flows in two ways. IdentityTests builds a RegisterViewModel with
 * all five constructor arguments null and runs its validation commands directly, reading each
 * field's Errors and IsValid. IdentityJobTests drives a fresh AppSession per test through the
 * screens, cutting the network where a test needs it, and checks both the dialogs raised and the
 * server store's accounts afterwards. Dialogs.Shown keeps growing across tests, so each test notes
 * its count before the action it checks and reads only the entries after it.
 */
using System.Linq;
using Module.Core.Services.Settings;
using Module.Core.Views;
using Module.Identity.ViewModels;
using Module.Identity.Views;
using Syriria.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Syriria.Tests
{
    /// <summary>
    /// The registration form's rules, run through RegisterViewModel's own commands.
    /// </summary>
    public class IdentityTests
    {
        /// <summary>
        /// The five nulls are the view model's dependencies; the tests of this class only run its
        /// validation commands.
        /// </summary>
        private static RegisterViewModel NewRegisterViewModel() =>
            new RegisterViewModel(null, null, null, null, null);

        [Fact]
        public void Register_with_an_empty_form_flags_first_name_and_phone_as_required()
        {
            var vm = NewRegisterViewModel();

            // With every field empty the command leaves the model invalid, with one required-field
            // error each on first name and phone, while the optional surname stays valid.
            vm.ValidateUserOnServerCommand.Execute(null);

            Assert.False(vm.IsValid);
            Assert.Equal(new[] { "A firstname is required." }, vm.FirstName.Errors);
            Assert.Equal(new[] { "phone number is required." }, vm.Phone.Errors);
            Assert.True(vm.Surname.IsValid);
        }

        [Theory]
        [InlineData("Budi", true)]
        [InlineData("Budi Santoso", true)]
        [InlineData("Budi2", false)]
        [InlineData("Budi!", false)]
        public void First_name_takes_letters_only(string firstName, bool valid)
        {
            var vm = NewRegisterViewModel();
            vm.FirstName.Value = firstName;

            vm.ValidateFirstNameCommand.Execute(null);

            Assert.Equal(valid, vm.FirstName.IsValid);
            if (!valid)
            {
                Assert.Equal(new[] { "A firstname should be letter only." }, vm.FirstName.Errors);
            }
        }

        [Fact]
        public void Surname_is_optional_but_letters_only()
        {
            var vm = NewRegisterViewModel();

            // Run first with the surname never set, to show an empty value passes.
            vm.ValidateSurnameCommand.Execute(null);
            Assert.True(vm.Surname.IsValid);

            vm.Surname.Value = "S4ntoso";
            vm.ValidateSurnameCommand.Execute(null);
            Assert.Equal(new[] { "A surname should be letter only." }, vm.Surname.Errors);
        }
    }

    /// <summary>The account jobs, each from where the app offers it.</summary>
    [Collection("App")]
    public class IdentityJobTests
    {
        [Fact]
        public void Register_refuses_a_known_phone_and_signs_a_new_user_in_after_the_PIN_and_the_SMS_code()
        {
            using var app = new AppSession();
            var screen = app.Screen;
            screen.TapText("Register");
            screen.TypeInto("First name", "Budi");
            screen.TypeInto("Surname", "Santoso");
            screen.TypeInto("Phone number", "081100000001");
            // Dialogs.Shown is shared by every test, so the count taken here limits the checks to
            // dialogs raised from this tap on.
            var shown = Dialogs.Shown.Count;
            // 081100000001 belongs to an existing account, so the server refuses it with one
            // dialog and the form stays open.
            screen.TapText("Register");
            Assert.Equal(new[] { "Nomor telepon sudah terdaftar." }, Dialogs.Shown.Skip(shown).Select(d => d.Message));
            Assert.IsType<RegisterView>(screen.CurrentPage);

            // Only the phone is retyped; the names entered above are kept.
            screen.TypeInto("Phone number", "081200000088");
            screen.TapText("Register");
            Assert.True(screen.Shows("Set PIN Code"), screen.Render());
            app.EnterPin("135790");
            Assert.IsType<DeviceVerificationView>(screen.CurrentPage);
            // Field 1 is the verification code box; the code typed is the last one the server sent
            // to that phone.
            screen.Type(1, app.LastCode("081200000088"));
            screen.TapText("Submit");

            Assert.Contains(Dialogs.Shown.Skip(shown), d => d.Message == "Registration Successful");
            Assert.IsType<HomeView>(screen.CurrentPage);
            Assert.True(screen.Shows("Budi Santoso"), screen.Render());
            // The store keeps phones in +62 form: 081200000088 is looked up as +6281200000088, its
            // leading 0 replaced.
            Assert.True(app.Server.Store.Accounts.Single(a => a.Phone == "+6281200000088").CheckPin("135790"));
        }

        [Fact]
        public void Register_with_the_network_down_says_so_and_does_not_stay_busy()
        {
            using var app = new AppSession();
            var screen = app.Screen;
            screen.TapText("Register");
            screen.TypeInto("First name", "Budi");
            screen.TypeInto("Phone number", "081200000088");
            // Cut after the form is filled, so the local rules pass and only the server call
            // fails.
            app.NetworkDown();
            var shown = Dialogs.Shown.Count;

            screen.TapText("Register");

            var vm = Assert.IsType<RegisterViewModel>(screen.CurrentPage.BindingContext);
            // Both must be false: the busy flag cleared after the failure and the form not counted
            // valid.
            Assert.False(vm.IsBusy || vm.IsValid);
            Assert.Equal(new[] { "Please check your internet connection." }, Dialogs.Shown.Skip(shown).Select(d => d.Message));
        }

        [Fact]
        public void The_SMS_with_the_code_fills_and_submits_the_code_screen_and_a_forgotten_PIN_is_replaced()
        {
            using var app = new AppSession();
            var screen = app.Screen;
            screen.TapText("Sign In");
            screen.TapText("Forgot PIN");
            screen.TypeInto("Phone number", "081100000001");
            screen.TapText("Next");
            // The new PIN is chosen before the SMS code is checked, and it is the PIN the account
            // ends with.
            app.EnterPin("975310");
            Assert.IsType<DeviceVerificationView>(screen.CurrentPage);

            // Sms returns true when the message is taken in; the code it carries fills the code
            // screen and submits it, so Home shows without a Submit tap.
            Assert.True(screen.Sms(app.Server.Store.SmsOutbox.Last().Message));

            Assert.IsType<HomeView>(screen.CurrentPage);
            Assert.True(app.Server.Store.Accounts.Single(a => a.Phone == "+6281100000001").CheckPin("975310"));
        }

        [Fact]
        public void Change_PIN_sends_a_wrong_old_PIN_back_to_the_form_and_then_changes_the_PIN()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var screen = app.Screen;
            screen.TapText("Account");
            screen.TapText("Change PIN");
            // 999999 is not this account's PIN; the server only refuses it at Submit, after the
            // SMS code.
            screen.TypeInto("Old PIN", "999999");
            screen.TypeInto("New PIN", "123456");
            screen.TapText("Change PIN");
            screen.Type(1, app.LastCode("081100000001"));
            // Counted before the first Submit, so the Contains check further down sees dialogs
            // from both attempts.
            var shown = Dialogs.Shown.Count;
            screen.TapText("Submit");
            Assert.Equal(new[] { "PIN lama salah." }, Dialogs.Shown.Skip(shown).Select(d => d.Message));
            Assert.IsType<ChangePinView>(screen.CurrentPage);

            // Only the old PIN is retyped; the new PIN entered above is kept.
            screen.TypeInto("Old PIN", "111111");
            screen.TapText("Change PIN");
            screen.Type(1, app.LastCode("081100000001"));
            screen.TapText("Submit");

            Assert.Contains(Dialogs.Shown.Skip(shown), d => d.Message == "PIN Changed");
            Assert.IsType<HomeView>(screen.CurrentPage);
            var account = app.Server.Store.Accounts.Single(a => a.Id == "u-0001");
            Assert.True(account.CheckPin("123456"));
            // The old PIN must stop working, not just the new one start.
            Assert.False(account.CheckPin("111111"));
        }

        [Fact]
        public void Change_PIN_with_the_network_down_says_so_and_does_not_stay_busy()
        {
            using var app = new AppSession().SignIn("081100000001", "111111");
            var screen = app.Screen;
            screen.TapText("Account");
            screen.TapText("Change PIN");
            screen.TypeInto("Old PIN", "111111");
            screen.TypeInto("New PIN", "123456");
            app.NetworkDown();
            var shown = Dialogs.Shown.Count;

            // The tap sends the request with the network down; the view model must come out of
            // busy and show the connection message once.
            screen.TapText("Change PIN");

            Assert.False(Assert.IsType<ChangePinViewModel>(screen.CurrentPage.BindingContext).IsBusy);
            Assert.Equal(new[] { "Please check your internet connection." }, Dialogs.Shown.Skip(shown).Select(d => d.Message));
        }

        [Fact]
        public void The_Account_tab_shows_the_profile_and_Sign_Out_returns_to_the_welcome_page()
        {
            using var app = new AppSession().SignIn("081100000002", "222222");
            var screen = app.Screen;

            screen.TapText("Account");
            Assert.IsType<AccountSettingView>(screen.CurrentPage);
            Assert.True(screen.Shows("Budi Mitra") && screen.Shows("+6281100000002") && screen.Shows("budi@example.com"), screen.Render());
            // Only row elements are compared, in order; this account gets three rows and no
            // upgrade entry.
            Assert.Equal(new[] { "Account Bank", "Change PIN", "Terms of Service" }, screen.Elements.Where(e => e.Kind == "row").Select(e => e.Text));

            screen.TapText("Sign Out");

            Assert.IsType<AuthView>(screen.CurrentPage);
            var settings = new SettingsService();
            // Sign Out must clear both tokens and the stored auth data, not only leave the page.
            Assert.True(string.IsNullOrEmpty(settings.AuthAccessToken) && string.IsNullOrEmpty(settings.AuthRefreshToken));
            Assert.Null(settings.AuthData);
        }

        [Fact]
        public void Upgrade_to_partner_lists_what_the_form_lacks_then_sends_the_request_and_the_new_role_asks_for_the_PIN()
        {
            using var app = new AppSession().SignIn("081100000005", "555555");
            var screen = app.Screen;
            screen.TapText("Account");
            screen.TapText("Tingkatkan Akun sebagai Mitra");
            screen.TapText("Pengepul");
            screen.TapText("Lanjut");
            // Fifteen digits, one short of the rule, so the first submit reports the KTP error
            // next to the missing vehicle number.
            screen.TypeInto("No KTP", "317123456789012");
            screen.TapText("Tambah Operasi Area");
            screen.TapText("Add Location");
            // Queues the answer for the choice dialog the next tap opens, so the image is added
            // without the test tapping inside the dialog.
            Dialogs.Enqueue("Ambil Photo");
            screen.TapText("Tambah Gambar");
            var shown = Dialogs.Shown.Count;

            screen.TapText("Kirim");
            // One summary dialog; the field errors are shown on the form itself.
            Assert.Equal(new[] { "Mohon lengkapi form ini" }, Dialogs.Shown.Skip(shown).Select(d => d.Message));
            Assert.True(screen.Shows("No KTP 16 digit.") && screen.Shows("Nomor Kendaraan harus diisi."), screen.Render());

            screen.TypeInto("No KTP", "3171234567890123");
            screen.TypeInto("Nomor Kendaraan", "B 4321 ZZ");
            screen.TapText("Kirim");

            Assert.Contains(Dialogs.Shown.Skip(shown), d => d.Message == "Permintaan anda akan kami proses dalam 1x24 jam kerja");
            var account = app.Server.Store.Accounts.Single(a => a.Id == "u-0005");
            // Choosing Pengepul gives the new role mcanonymous, and the area comes from the
            // location added before submitting.
            Assert.Equal(("mcanonymous", "3171234567890123", "B 4321 ZZ", "Menteng"), (account.Role, account.ICNumber, account.VehicleNo, account.AreaLevel3));
            // The role change leads straight to the PIN page.
            Assert.IsType<PinView>(screen.CurrentPage);
            Assert.True(screen.Shows("Verify PIN"), screen.Render());
        }
    }
}
