namespace Module.Identity.Models
{
    /// <summary>
    /// Input to ChangePin: the old PIN, the new one (ConfirmPin), and the SMS code (Token) with the
    /// Sid and Hash of the request that sent it.
    /// </summary>
    public class ChangePinViewModel
    {
        public string Phone { get; set; }
        public string OldPin { get; set; }
        public string ConfirmPin { get; set; }
        public string Sid { get; set; }
        public string Hash { get; set; }
        public string Token { get; set; }
    }
}
