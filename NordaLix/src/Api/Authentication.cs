using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace NordaLix.Api
{
    /// <summary>
    /// A service's accounts: sign up, log in and out, and the remembered session.
    /// </summary>
    public abstract class Authentication
    {
        public abstract Task<bool> UserExists(string username);

        /// <summary>
        /// The remembered user, or null when nobody is signed in.
        /// </summary>
        public abstract Task<User> IsLoggedIn();

        public abstract Task<bool> Logout();

        public abstract Task<User> Login(string username, string password);

        public abstract Task<User> Signup(string username, string password, InAppBillingPurchase purchase);

        public abstract Task<User> Authenticate();

        public Task<User> Signup(string username, string password)
        {
            return Signup(username, password, null);
        }
    }
}
