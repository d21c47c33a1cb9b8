namespace Module.Identity.Models
{
    /// <summary>
    /// Input to VerifyPhone: the number a new account would be registered under.
    /// </summary>
    public class VerifyPhoneViewModel
    {
        public string Phone { get; set; }
    }
}
