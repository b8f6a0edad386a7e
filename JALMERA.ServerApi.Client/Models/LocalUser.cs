/*
 * Holds the client-side copy of a logged-in user, built from a server UserLogin. A null login
 * yields null, which RestProvider stores as no user.
 */
using JALMERA.ServerApi.Data;

namespace JALMERA.ServerApi.Client.Models
{
    public class LocalUser
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }

        public static LocalUser FromLogin(UserLogin login)
        {
            if (login == null)
            {
                return null;
            }

            return new LocalUser()
            {
                Id = login.UserId,
                UserName = login.UserName,
                Email = login.Email,
                EmailConfirmed = login.EmailConfirmed,
            };
        }
    }
}
