/*
 * Creates and checks stored password hashes; both public methods route through the private
 * DeriveHash and UnsaltedHash helpers and the constants below, so the two must stay in step.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BellaTro.Infrastructure.Authentication
{
    public class AuthenticationUtils
    {
        private const int SaltSize = 16;
        /// <summary>
        /// Changing HashSize or Iterations makes every earlier salted value stop matching, because
        /// verification recomputes with the current values; SaltSize only affects new hashes, since
        /// the salt is read back from the stored string.
        /// </summary>
        private const int HashSize = 32;
        private const int Iterations = 100000;
        private const char SaltSeparator = ':';

        /// <summary>
        /// Gives "salt:hash" in Base64, the hash being PBKDF2 with SHA-256 over a new random salt.
        /// </summary>
        public static string HashPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return null;

            var salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            // 16 salt bytes give 24 Base64 characters and 32 hash bytes give 44, and Base64 never
            // contains ':', so the result splits into exactly two parts.
            return Convert.ToBase64String(salt) + SaltSeparator + DeriveHash(password, salt);
        }

        /// <summary>
        /// Checks a hash from HashPassword, or an unsalted SHA-256 hash stored before salts were
        /// used.
        /// </summary>
        public static bool IsPasswordValid(string hashedPassword, string password)
        {
            var parts = hashedPassword?.Split(SaltSeparator);
            if (parts == null || parts.Length != 2 || string.IsNullOrEmpty(password))
                return hashedPassword == UnsaltedHash(password);
            // A first part that is not valid Base64 makes FromBase64String throw FormatException.
            return parts[1] == DeriveHash(password, Convert.FromBase64String(parts[0]));
        }

        private static string DeriveHash(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations, HashAlgorithmName.SHA256))
                return Convert.ToBase64String(pbkdf2.GetBytes(HashSize));
        }

        private static string UnsaltedHash(string password)
        {
            if (string.IsNullOrEmpty(password))
                return null;

            var sha = new SHA256CryptoServiceProvider();
            var data = Encoding.UTF8.GetBytes(password);
            var hash = sha.ComputeHash(data);
            return Convert.ToBase64String(hash);
        }
    }
}
