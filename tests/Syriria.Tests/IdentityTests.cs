using Module.Identity.ViewModels;
using Xunit;

namespace Syriria.Tests
{
    /// <summary>
    /// The registration form's rules, run through RegisterViewModel's own commands.
    /// </summary>
    public class IdentityTests
    {
        private static RegisterViewModel NewRegisterViewModel() =>
            new RegisterViewModel(null, null, null, null, null);

        [Fact]
        public void Register_with_an_empty_form_flags_first_name_and_phone_as_required()
        {
            var vm = NewRegisterViewModel();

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

            vm.ValidateSurnameCommand.Execute(null);
            Assert.True(vm.Surname.IsValid);

            vm.Surname.Value = "S4ntoso";
            vm.ValidateSurnameCommand.Execute(null);
            Assert.Equal(new[] { "A surname should be letter only." }, vm.Surname.Errors);
        }
    }
}
