// Stand-in for the maker's SelsaRen.Common desktop helpers (product info, password encryption,
// UAC, mail, updates, zip), written from this repository's callers. The mail client and the
// update server are settings: SELSAREN_MAIL_OUTBOX and SELSAREN_UPDATE_SOURCE.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace SelsaRen.Common
{
    public sealed class ProductInfo
    {
        public static ProductInfo Instance { get; } = new ProductInfo();

        private static Assembly Product { get { return Assembly.GetEntryAssembly() ?? typeof(ProductInfo).Assembly; } }

        public string ProductName
        {
            get { return Product.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? Product.GetName().Name; }
        }

        public Version Version { get { return Product.GetName().Version; } }

        public string FormatVersion { get { return Version.ToString(3); } }
    }
}

namespace SelsaRen.Common.Misc
{
    /// <summary>
    /// Reversible encryption of stored passwords with a key of this user on this machine.
    /// </summary>
    public static class Crypto
    {
        private static byte[] Key()
        {
            using (var derive = new Rfc2898DeriveBytes(Environment.UserName + "@" + Environment.MachineName, Encoding.UTF8.GetBytes("SelsaRen.Common.Misc.Crypto"), 1000))
                return derive.GetBytes(32);
        }

        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(result, 0);
                    cipher.CopyTo(result, aes.IV.Length);
                    return Convert.ToBase64String(result);
                }
            }
        }

        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            byte[] data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }
    }
}

namespace SelsaRen.Common.Win32
{
    public static class UAC
    {
        public static Icon GetShieldIcon()
        {
            return SystemIcons.Shield;
        }
    }
}

namespace SelsaRen.Common.Win32.Mapi2
{
    /// <summary>
    /// The mail client: a message is recorded in the outbox folder that SELSAREN_MAIL_OUTBOX names
    /// (default: SelsaRen/Outbox in the local application data), with copies of its attachments.
    /// </summary>
    public static class Mapi2
    {
        public const string OUTBOX_VARIABLE = "SELSAREN_MAIL_OUTBOX";

        /// <summary>
        /// Returns an empty string when the message was handed on, else the error.
        /// </summary>
        public static string ShowMail(string to, string subject, string body, string[] attachments)
        {
            try
            {
                string outbox = Environment.GetEnvironmentVariable(OUTBOX_VARIABLE) ??
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelsaRen", "Outbox");
                string folder = Directory.CreateDirectory(Path.Combine(outbox, DateTime.Now.ToString("yyyyMMddHHmmssfff"))).FullName;
                var message = new StringBuilder();
                message.AppendLine("To: " + to).AppendLine("Subject: " + subject);
                foreach (string attachment in attachments)
                {
                    File.Copy(attachment, Path.Combine(folder, Path.GetFileName(attachment)));
                    message.AppendLine("Attachment: " + Path.GetFileName(attachment));
                }
                message.AppendLine().Append(body);
                File.WriteAllText(Path.Combine(folder, "message.txt"), message.ToString());
                return string.Empty;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }
}

namespace SelsaRen.Common.UpdaterService
{
    /// <summary>
    /// Compares this product's version with the one its update source offers: the file or URL
    /// that SELSAREN_UPDATE_SOURCE names, whose text is the newest version.
    /// </summary>
    public static class AutoUpdater
    {
        public const string SOURCE_VARIABLE = "SELSAREN_UPDATE_SOURCE";

        public static void CheckForUpdates(Form owner)
        {
            string name = ProductInfo.Instance.ProductName;
            string text;
            try
            {
                string source = Environment.GetEnvironmentVariable(SOURCE_VARIABLE);
                if (string.IsNullOrEmpty(source))
                    throw new InvalidOperationException("No update source is set (" + SOURCE_VARIABLE + ").");
                using (var client = new WebClient())
                {
                    Version offered = new Version(client.DownloadString(new Uri(Path.IsPathRooted(source) ? "file://" + source : source)).Trim());
                    text = offered > ProductInfo.Instance.Version
                        ? string.Format("{0} {1} is available; you have {2}.", name, offered, ProductInfo.Instance.FormatVersion)
                        : string.Format("{0} {1} is up to date.", name, ProductInfo.Instance.FormatVersion);
                }
            }
            catch (Exception e)
            {
                text = "Could not check for updates: " + e.Message;
            }
            MessageBox.Show(owner, text, name, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}

namespace SelsaRen.Common.Compress.Zip
{
    /// <summary>
    /// Hands on to SharpZipLib.
    /// </summary>
    public class ZipOutputStream : ICSharpCode.SharpZipLib.Zip.ZipOutputStream
    {
        public ZipOutputStream(Stream output) : base(output) { }
    }

    public class ZipEntry : ICSharpCode.SharpZipLib.Zip.ZipEntry
    {
        public ZipEntry(string name) : base(name) { }
    }
}
