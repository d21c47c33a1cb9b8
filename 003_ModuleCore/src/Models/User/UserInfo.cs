namespace Module.Core.Models.User
{
    /// <summary>
    /// The signed-in user as the identity server's user-info endpoint describes them. Roles holds
    /// the user's role name, e.g. "tp", "mpverified", "mcverified", "mcpverified" or "tester".
    /// </summary>
    public class UserInfo
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Roles { get; set; }
    }
}
