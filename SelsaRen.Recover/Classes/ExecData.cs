/*
 * Holds a user name, password and remote machine, and formats them into argument strings for
 * running a command on that machine. The domain accessors split the user name at its first
 * backslash. Both argument builders add credentials only when a user name is set, quoting each one
 * through QuoteArgument.
 */
using System;
using System.Text.RegularExpressions;

namespace SelsaRen.Recover.Classes
{
    public class ExecData
    {
        public ExecData(
            string username,
            string password,
            string remoteMachine)
        {
            this.Username = username;
            this.Password = password;
            this.RemoteMachine = remoteMachine;
        }

        public string Domain
        {
            get
            {
                int backslash = this.Username.IndexOf('\\');
                return backslash >= 0 ? this.Username.Substring(0, backslash) : String.Empty;
            }
        }

        public string Password { get; set; }
        public string RemoteMachine { get; set; }

        public string Username { get; set; }

        public string UsernameWithoutDomain
        {
            get
            {
                int backslash = this.Username.IndexOf('\\');
                return backslash >= 0 ? this.Username.Substring(backslash + 1) : this.Username;
            }
        }

        public string GetCompiledArguments(string installerFilePath, string arguments)
        {
            string credentials = "";

            // A null, empty or whitespace user name leaves out both -u and -p, including the
            // password.
            if (!string.IsNullOrWhiteSpace(Username))
            {
                credentials = String.Format(" -u {0} -p {1}", QuoteArgument(Username), QuoteArgument(Password));
            }

            // For RemoteMachine srv1, no user name, path C:\x\setup.exe and arguments /q, this
            // gives \\srv1 -to 30 -i -h -c -f -csrc "C:\x\setup.exe" "setup.exe" /q. The path and
            // file name get plain quotes with no escaping.
            return String.Format("\\\\{0}{1} -to 30 -i -h -c -f -csrc \"{2}\" \"{3}\" {4}",
                                    RemoteMachine,
                                    credentials,
                                    installerFilePath,
                                    System.IO.Path.GetFileName(installerFilePath),
                                    arguments);
        }

        public string GetCompiledArgumentsCredentialTest()
        {
            string credentials = "";

            if (!string.IsNullOrWhiteSpace(Username))
            {
                credentials = String.Format(" -u {0} -p {1}", QuoteArgument(Username), QuoteArgument(Password));
            }

            // Uses the same target and credentials as GetCompiledArguments, but a fixed ipconfig
            // command takes the place of the installer part.
            return String.Format("\\\\{0}{1} ipconfig",
                                    RemoteMachine,
                                    credentials);
        }

        /// <summary>
        /// Wraps the value in double quotes and escapes inner quotes as \", doubling the
        /// backslashes before them and at the end; null becomes an empty quoted argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
            {
                return "\"\"";
            }

            return "\"" + Regex.Replace(value, @"(\\*)(""|$)", m => m.Groups[1].Value + m.Groups[1].Value + (m.Groups[2].Length > 0 ? "\\\"" : "")) + "\"";
        }
    }
}
