using System;
using System.Text;
using System.Security.Cryptography;

namespace FeatureTrack.AI
{
    // Helper class for getting the user identifiers.
    public class UserInfo
    {
        // Returns a unique SHA1 hashed user tag based on the username and the BIOS serial number
        public static string HashedUserID()
        {
            using (SHA1Cng sha1 = new SHA1Cng())
            {
                // Lower-casing before hashing makes the ID ignore case. Changing the parts, their
                // order or casing changes every user's ID.
                string tag = (Environment.UserDomainName + Environment.UserName + HardWareIDs.GetBIOSSerialNumber()).ToLower();
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(tag));

                var sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // Two hex digits per byte give 40 characters for the 20-byte hash.
                    sb.Append(b.ToString("x2"));
                }

                return sb.ToString();
            }
        }

        // Checks if the user is internal
        public static bool IsNordenoUser()
        {
            return Environment.UserDomainName.Equals("CORPDOMAIN", StringComparison.OrdinalIgnoreCase);
        }
    }
}
