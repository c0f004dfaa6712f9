namespace NordaLix.Api
{
    /// <summary>
    /// A signed in user. Raw holds what the service answered at login.
    /// </summary>
    public class User : Item
    {
        public string Email { get; set; }
        public string Username { get; set; }
        public string Token { get; set; }

        public User(string id, string prefix, object raw) : base(id, prefix, "user")
        {
            Raw = raw;
        }
    }
}
