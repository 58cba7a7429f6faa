/*
 * Username and password pair, empty when Username is null or empty.
 */
namespace PatchWizard.Data.ServiceAccount
{
    internal class ServiceAccount
    {
        public string Username { get; set; }
        public string Password { get; set; }

        public bool IsEmpty => string.IsNullOrEmpty(Username);
    }
}
