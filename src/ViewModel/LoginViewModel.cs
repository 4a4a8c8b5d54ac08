/*
 * Holds a login's domain, user name, password and app as plain, unvalidated strings.
 */
namespace Procurement.ViewModel
{
    public class LoginViewModel
    {
        public string Domain { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string App { get; set; }
    }
}
