/*
 * Disguises text by adding a fixed character key to each UTF-16 code unit, then encoding the
 * result as UTF-8 and Base64. Decrypt undoes these steps in reverse order, so both sides must use
 * the same key for each field.
 */
using System;
using System.Text;
using UnityEngine;

// Really simple crypto, to make it more difficult for people to view the communication packets
namespace Norvitia
{
    public class kEncryption
    {


        public static string Encrypt(string value, char key)
        {
            try
            {
                char[] valueChars = value.ToCharArray();
                for (int i = 0; i < valueChars.Length; i++)
                    valueChars[i] += key;

                value = new string(valueChars);
                byte[] valueBytes = System.Text.Encoding.UTF8.GetBytes(value);
                return System.Convert.ToBase64String(valueBytes);
            }
            catch (Exception ex) { 
                throw ex; 
            }
        }

        public static string Decrypt(string value, char key)
        {
            try
            {
                // Input that is not valid Base64 throws a FormatException, which reaches the
                // caller.
                byte[] valueBytes = System.Convert.FromBase64String(value);
                value = System.Text.Encoding.UTF8.GetString(valueBytes, 0, valueBytes.Length);
                char[] valueChars = value.ToCharArray();
                for (int i = 0; i < valueChars.Length; i++)
                    valueChars[i] -= key;

                return new string(valueChars);
            }
            catch (Exception ex) { 
                throw ex; 
            }
        }
    }
}
