/*
 * Registration payload for a new user: name, email, nickname and password, a Facebook id, and
 * profile details such as phone, years, sex, profession and a profile id.
 */
namespace JaldaVex.Models
{
    public class NewUser 
    {
        public NewUser()
        {
        }

        public string Name { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Nickname { get; set; }
        public string Password { get; set; }
        public long FacebookId { get; set; }

        public string Phone { get; set; }
        public int Years { get; set; }
        public string Sex { get; set; }
        public string Profession { get; set; }
        public long UserProfileId { get; set; }
    }
}
