using SelsaRen.Log.Forms;
using DevExpress.XtraSplashScreen;
using System.Windows.Forms;

namespace SelsaRen.Log.Classes
{
    /// <summary>
    /// Initialize must run before Show or Hide, since both use the manager without a null check.
    /// </summary>
    public static class PleaseWait
    {
        private static SplashScreenManager s_splashScreenManager;

        /// <summary>
        /// Hide wait form
        /// </summary>
        public static void Hide()
        {
            // Returns when no form is shown, so calling Hide twice is harmless.
            if (s_splashScreenManager.IsSplashFormVisible == false)
            {
                return;
            }

            s_splashScreenManager.CloseWaitForm();
        }

        /// <summary>
        /// Initialize please wait form
        /// </summary>
        /// <param name="parent">Parent form</param>
        public static void Initialize(Form parent)
        {
            s_splashScreenManager = new SplashScreenManager(parent, typeof(WaitDialog), false, false, 0);
        }

        /// <summary>
        /// Show wait form
        /// </summary>
        /// <param name="caption">Caption of the wait form</param>
        /// <param name="description">Description of the wait form</param>
        public static void Show(string caption = null, string description = null)
        {
            // Opens the form only when it is hidden, so repeated Show calls just replace the text;
            // a null argument clears the old text.
            if (s_splashScreenManager.IsSplashFormVisible == false)
            {
                s_splashScreenManager.ShowWaitForm();
            }

            // Set form caption
            s_splashScreenManager.SetWaitFormCaption(caption ?? "");

            // Set form description
            s_splashScreenManager.SetWaitFormDescription(description ?? "");
        }
    }
}
