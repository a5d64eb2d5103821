/*
 * Static helpers for MD5 hashing, Base64 encoding and checking sign-up input with regular
 * expressions; they keep no state.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

public class MixGoUtils
{
    public static string GetMD5(string myString)
    {
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(myString);
        bytes = md5.ComputeHash(bytes);
        System.Text.StringBuilder hex = new System.Text.StringBuilder();
        foreach (byte b in bytes)
        {
            // x2 gives two hex digits per byte, so the result is always 32 lowercase characters.
            hex.Append(b.ToString("x2").ToLower());
        }
        return hex.ToString();
    }

    public static string Base64Enc(string myString)
    {

        // Uses Encoding.Default rather than the UTF-8 that GetMD5 uses.
        byte[] bytes = Encoding.Default.GetBytes(myString);

        string result = Convert.ToBase64String(bytes);

        return result;
    }


    public static bool IsValidUserName(string name)
    {
        return true;
    }

    public static bool IsValidPassword(string name)
    {
        // Accepts 6 to 15 characters with no space anywhere: "abc123" passes, "abc 123" fails.
        return Regex.IsMatch(name, @"^(?!.* ).{6,15}$");
    }

    public static bool IsValidEmailAddress(string email)
    {
        return Regex.IsMatch(email, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
    }

    public static bool IsValidPhoneNumber(string phone)
    {
        // Accepts exactly eleven digits, the first of which is 1.
        return Regex.IsMatch(phone, @"^1[0-9]{10}$");
    }
    public static void DebugLog(string msg)
    {
    }
}
