/*
 * Holds a logged-in user's numeric id, username and role as plain settable values with no checks;
 * Id is 0 and the strings are null until assigned.
 */
namespace BellaTro.Infrastructure.Authentication
{
    public class LoginUserModel
    {
        private int _id;
        private string _username;
        private string _role;


        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        public string Role
        {
            get { return _role; }
            set { _role = value; }
        }
    }
}
