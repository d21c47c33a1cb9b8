using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.Content;
using Android.Content.PM;

namespace Syriria.Droid.Helpers
{
    /// <summary>
    /// The 11-character app hash that an SMS must end with for the SMS Retriever to hand it to
    /// this app: SHA-256 of "package signature", first 9 bytes, Base64.
    /// </summary>
    public static class AppHashKeyHelper
    {
        private const int NumHashedBytes = 9;
        private const int NumBase64Chars = 11;

        public static string GetAppHashKey(Context context)
        {
            var packageName = context.PackageName;
            var signature = context.PackageManager.GetPackageInfo(packageName, PackageInfoFlags.Signatures).Signatures.First().ToCharsString();

            var appInfo = packageName + " " + signature;
            using (var sha256 = SHA256.Create())
            {
                var hashSignature = sha256.ComputeHash(Encoding.UTF8.GetBytes(appInfo)).Take(NumHashedBytes).ToArray();
                return Convert.ToBase64String(hashSignature).Substring(0, NumBase64Chars);
            }
        }
    }
}
