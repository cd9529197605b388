namespace SelsaRen.Recover.Properties
{
    /// <summary>
    /// The help and web pages the program opens through Help.ShowHelp.
    /// </summary>
    internal static class HelpTopics
    {
        public const string HelpFileLink = "https://support.example/recover/help";
        public const string SupportCenter = "https://support.example/recover/support";
        public const string ProductPageLink = "https://support.example/recover";
        public const string ContactUs = "https://support.example/contact";
    }
}
