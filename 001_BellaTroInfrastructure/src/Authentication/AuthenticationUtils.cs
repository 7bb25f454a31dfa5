using System;
using System.Security.Cryptography;
using System.Text;

namespace BellaTro.Infrastructure.Authentication
{
    public class AuthenticationUtils
    {
        public static string HashPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return null;

            var sha = new SHA256CryptoServiceProvider();
            var data = Encoding.UTF8.GetBytes(password);
            var hash = sha.ComputeHash(data);
            return Convert.ToBase64String(hash);
        }

        public static bool IsPasswordValid(string hashedPassword, string password)
        {
            return hashedPassword == HashPassword(password);
        }
    }
}
