using System;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;

namespace SynoNo.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns false for a null or blank str. A null match throws, and an empty match returns
        /// true.
        /// </summary>
        public static bool ContainsCaseInsensitive(this string str, string match)
        {
            if (str.IsNullOrWhiteSpace())
            {
                return false;
            }

            return str.IndexOf(match, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Hashes the ASCII bytes, so characters outside ASCII become '?' first. The result is 32
        /// lowercase hex characters.
        /// </summary>
        public static string Md5Hash(this string input)
        {
            // Create a new MD5 instance.
            var md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            var data = Encoding.ASCII.GetBytes(input);
            var hashBytes = md5Hasher.ComputeHash(data);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            var sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // "x2" pads each byte to two digits, for example 10 becomes "0a".
                sBuilder.Append(hashBytes[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        public static bool IsNullOrWhiteSpace(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// Only FormatException maps to false. Other exceptions from MailAddress, such as for null
        /// input, reach the caller.
        /// </summary>
        public static bool IsValidEmail(this string str)
        {
            try
            {
                new MailAddress(str);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static string IosFixSingleQuote(this string str)
        {
            // Replaces the typographic right quote with an ASCII apostrophe. Null stays null.
            return str?.Replace("’", "'");
        }

        public static string RemoveLocalIfNeeded(this string str)
        {
            if (str.StartsWith("file://"))
            {
                return str.Replace("file://", "");
            }

            return str;
        }

        public static string ToLocalIfNeeded(this string str)
        {
            if (str.Contains("//"))
            {
                return str;
            }

            return "file://" + str;
        }

        /// <summary>
        /// Any read failure gives an empty array, so an empty result may mean a missing or an empty
        /// file.
        /// </summary>
        public static byte[] PathToBytes(this string str)
        {
            try
            {
                return File.ReadAllBytes(str);
            }
            catch
            {
                return new byte[0];
            }
        }
    }
}
