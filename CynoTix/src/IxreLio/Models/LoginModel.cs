/*
 * Carries an email, a password and an Int32 company id as one login object.
 */
namespace IxreLio.Models
{
    public class LoginModel
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public int CompaniesLogID { get; set; }
    }
}
