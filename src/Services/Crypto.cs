/*
 * Reads sign-on settings from the current user's registry and returns them as a dynamic object,
 * decrypting the stored password on the way.
 */
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace DalviDor.Services;

internal static class Crypto
{
    internal static string Decrypt(string inPassword)
    {
        var s = new Act.Security.Cryptography.Security();
        // InitDebugSession takes the Security object by ref, so it can set up or replace the
        // instance before Decrypt runs.
        Act.Security.Cryptography.DebugHelper.InitDebugSession(ref s);
        return s.Decrypt(inPassword);
    }

    internal static dynamic GetAuthBundle()
    {
        dynamic signOnNode = new ExpandoObject();
        using var signOnKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ACT\APFWOutlookAddressBooks\1");
        // When the key is missing, the returned object has none of the five properties, so callers
        // must not assume User or Password exist.
        if (signOnKey is null)
            return signOnNode;

        object t = signOnKey.GetValue("user");
        // A missing value becomes an empty string, so every property exists whenever the key does.
        string user = t is not null ? t.ToString() : string.Empty;
        t = signOnKey.GetValue("password");
        string password = t is not null ? t.ToString() : string.Empty;
        // Decrypt runs even when no password is stored, receiving an empty string in that case.
        password = Crypto.Decrypt(password);
        t = signOnKey.GetValue("host");
        string host = t is not null ? t.ToString() : string.Empty;
        t = signOnKey.GetValue("database");
        string database = t is not null ? t.ToString() : string.Empty;
        t = signOnKey.GetValue("WebAPIURL");
        string uri = t is not null ? t.ToString() : string.Empty;
        signOnNode.User = user;
        signOnNode.Password = password;
        signOnNode.Host = host;
        signOnNode.Database = database;
        signOnNode.WebAPIUrl = uri;

        return signOnNode;
    }
}
