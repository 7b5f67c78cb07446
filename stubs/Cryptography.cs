// Stand-in for the CRM's cryptography library (Act.Security.Cryptography). Its cipher is not
// available here: this plain stand-in hands the stored text back as it is. See the README.
namespace Act.Security.Cryptography
{
    public class Security
    {
        public string Decrypt(string text) => text;
    }

    public static class DebugHelper
    {
        public static void InitDebugSession(ref Security security) { }
    }
}
