namespace Module.Core.Models.User
{
    /// <summary>
    /// Phone and PIN handed to the sign-in page, with the return address the page asks for.
    /// </summary>
    public class LoginDeviceViewModel
    {
        public string Phone { get; set; }
        public string Pin { get; set; }
        public string ReturnUrl { get; set; }
    }
}
