using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace PdmsVersionControl
{
    public class UserList
    {
        public UserList()
        {
            users = new List<string>();
        }


        private string userListFile;
        private List<string> users;
        public List<string> getUsers
        {
            get { return users; }
            set { users = value; }
        }

        public string GetUserListFile
        {
            get { return userListFile; }
            set { userListFile = value; }
        }

        public object ReadUsers()
        {
            // Encoding.Default reads the file in the system ANSI code page. Each line becomes one
            // user, and empty lines are kept.
            users = File.ReadAllLines(userListFile, Encoding.Default).ToList();
            return null;
        }
    }
}
