// Stand-in for the maker's licence library, which can't be had: it always refuses, so the
// program runs as its unactivated version. It makes no activation key.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Functions
{
    public enum VerificationStrength
    {
        Normal,
        Strong
    }

    /// <summary>
    /// Registration code of this machine and program; no key is ever valid here.
    /// </summary>
    public class Verification
    {
        /// <summary>
        /// The strength changes nothing here, since no key is ever checked.
        /// </summary>
        public Verification(VerificationStrength strength)
        {
        }

        /// <summary>
        /// A code for this machine and program, shown in the Activation window.
        /// </summary>
        public string GetRegistrationCode(string programName)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + programName));
                return BitConverter.ToString(hash, 0, 10);
            }
        }

        /// <summary>
        /// The stand-in makes no key: null equals no typed or stored key.
        /// </summary>
        public string GetActivationKey(string registrationCode, string version, string programName)
        {
            return null;
        }

        public static bool IsValidKey(string key)
        {
            return false;
        }
    }
}
