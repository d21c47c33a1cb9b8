namespace Module.Identity.Models
{
    /// <summary>
    /// What an SMS code is requested for (VerifyDeviceViewModel.ActionType).
    /// </summary>
    public static class ActionType
    {
        public const string Register = "Register";
        public const string ChangePin = "ChangePin";
        public const string ResetPin = "ResetPin";
    }
}
