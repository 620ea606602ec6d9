/*
 * Holds the local record of the signed-in user and the data version stamped on this copy; ID is
 * the key that insert-or-replace matches on.
 */
using SQLite;

namespace WellaZo.Models
{
    public class UserInfo
    {
        [PrimaryKey]
        public int ID { get; set; }
        public string Email { get; set; }
        public bool HasLoggedIn { get; set; }
        public string DBVersion { get; set; }
    }
}
