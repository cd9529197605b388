/*
 * Drives the recovery application's main window with Windows Forms and checks what the window, its
 * wizard model or the files it writes show afterwards. Each test calls Gui.Run to show the window
 * and reaches controls by field name through Gui.Get, Gui.Find and Gui.Click. Gui.Dialogs wraps an
 * action, returns the texts of the dialogs that action opens, and lets a callback pick each
 * dialog's result, so modal boxes do not stall the test. The window shares process-wide state with
 * the other window tests: open forms, options under Gui.Home, the log folder and the outbox.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelsaRen.Activation.UI;
using SelsaRen.Recover.Classes;
using SelsaRen.Recover.Controls;
using SelsaRen.Recover.Forms;
using Xunit;

namespace SelsaRen.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these never show a window at
    /// the same time as the other tests in the gui collection.
    /// </summary>
    [Collection("gui")]
    public class RecoverGuiTests
    {
        [Fact]
        public void MainWindowShowsItsRibbonAndStatusBar()
        {
            // With a null recovery type the window opens with no wizard started, which is why the
            // wizard model below is still null.
            Gui.Run(null, form =>
            {
                // The page titles are compared in order, so adding or reordering a ribbon page
                // fails this check.
                Assert.Equal(new[] { "Home", "Resources" }, form.Ribbon.Pages.Cast<DevExpress.XtraBars.Ribbon.RibbonPage>().Select(p => p.Text));
                Assert.True(form.StatusBar.Visible);
                Assert.Null(Gui.Get<Wizard>(form, "wizardControl").Model);
            });
        }

        [Fact]
        public void ApplicationOptionsAreKeptInOptionsXml()
        {
            // A GUID in the folder name makes the value unique, so finding it in Options.xml
            // proves this run wrote it.
            string folder = Path.Combine(Instance.Root, "scripts" + Guid.NewGuid().ToString("N"));
            Gui.Run(null, form => Gui.Dialogs(() => Gui.Click(form, "btnApplicationOptions"), dialog =>
            {
                Gui.Find(dialog, "txtScriptFolder").Text = folder;
                return DialogResult.OK;
            }));
            Assert.Contains(folder, File.ReadAllText(Path.Combine(Gui.Home, "SelsaRen", "DrasaNia", "Options.xml")));
            // Clearing the in-memory value before LoadOptions proves the folder is read back from
            // the file and not kept from the dialog.
            RecoverCommon.RootOptions.OutputScriptPath = null;
            RecoverCommon.LoadOptions();
            Assert.Equal(folder, RecoverCommon.RootOptions.OutputScriptPath);
        }

        [Fact]
        public void AboutShowsTheEvaluationAndActivateIsRefused()
        {
            Gui.Run(null, form =>
            {
                // Single requires the About click to open exactly one dialog, and its text must
                // name the evaluation licence.
                Assert.Contains("Licence: evaluation", Gui.Dialogs(() => Gui.Click(form, "btnAbout")).Single());

                // keyGiven lets the activation form be filled only once: the first time it appears
                // a key is typed and its button clicked, and if it comes back it is cancelled so
                // the click ends.
                bool keyGiven = false;
                var texts = Gui.Dialogs(() => Gui.Click(form, "btnActivate"), dialog =>
                {
                    // Every other dialog, such as the refusal message, is closed with OK so that
                    // its text is still collected.
                    if (!(dialog is ServerActivationForm))
                        return DialogResult.OK;
                    if (keyGiven)
                        return DialogResult.Cancel;
                    keyGiven = true;
                    dialog.Controls.OfType<TextBox>().First().Text = "ANY-KEY-1234";
                    Button activate = dialog.Controls.OfType<Button>().Single();
                    // The click is posted with BeginInvoke so it runs once the form is in its
                    // modal loop; returning None leaves the form open until that posted click has
                    // run.
                    dialog.BeginInvoke((Action)activate.PerformClick);
                    return DialogResult.None;
                });
                Assert.Contains(texts, t => t.Contains("The activation was refused"));
            });
        }

        [Fact]
        public void HelpButtonsHandTheirTopicsToTheHelpViewer()
        {
            // Deleting the record first means every line read later comes from the four clicks of
            // this run.
            File.Delete(Gui.Opened);
            Gui.Run(null, form =>
            {
                foreach (string button in new[] { "btnHelp", "btnSupportCenter", "btnProductPage", "btnContactUs" })
                    Gui.Click(form, button);
            });
            var topics = new[] { "https://support.example/recover/help", "https://support.example/recover/support", "https://support.example/recover", "https://support.example/contact" };
            // The topics reach the file apart from the window, so the test polls until four lines
            // are there and then compares both lists sorted, ignoring the order they were written
            // in.
            Assert.True(Gui.WaitFor(() => File.Exists(Gui.Opened) && File.ReadAllLines(Gui.Opened).Length >= 4));
            Assert.Equal(topics.OrderBy(t => t), File.ReadAllText(Gui.Opened).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(t => t));
        }

        [Fact]
        public void SendLogsMailsTheZippedLogsOrOpensAnEmptyLogFolder()
        {
            // With no log folder at all, Send Logs has no log to mail; the exception from opening
            // the folder arrives wrapped in TargetInvocationException, as reflection wraps what an
            // invoked handler throws.
            if (Directory.Exists(Gui.LogFolder))
                Directory.Delete(Gui.LogFolder, true);
            // Mono can open a folder only through a desktop's file manager, which Xvfb lacks.
            Gui.Run(null, form => Assert.IsType<System.ComponentModel.Win32Exception>(Assert.Throws<System.Reflection.TargetInvocationException>(() => Gui.Click(form, "btnSendLogs")).InnerException));
            // No outbox folder means the empty case produced no mail.
            Assert.False(Directory.Exists(Gui.Outbox));

            // One log file in a fresh folder makes the second click take the mailing path.
            Directory.CreateDirectory(Gui.LogFolder);
            File.WriteAllText(Path.Combine(Gui.LogFolder, "SelsaRenRecover.log"), "a log line");
            Gui.Run(null, form => Gui.Click(form, "btnSendLogs"));
            // Each mail is a folder in the outbox, and the last one in name order is taken as this
            // run's.
            string mail = Directory.GetDirectories(Gui.Outbox).OrderBy(d => d).Last();
            Assert.Contains("To: bugs@support.example", File.ReadAllText(Path.Combine(mail, "message.txt")));
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(mail, "DrasaNiaClientLogs.zip")))
                Assert.Equal("SelsaRenRecover.log", zip[0].Name);
        }

        [Fact]
        public void GetUpdatesAnswersFromTheUpdateSource()
        {
            // The variable points the update check at a plain file; the file is rewritten between
            // the two clicks, so a higher version must be reported as available and a lower one as
            // up to date.
            string source = Path.Combine(Instance.Root, "latest.txt");
            Environment.SetEnvironmentVariable("SELSAREN_UPDATE_SOURCE", source);
            Gui.Run(null, form =>
            {
                File.WriteAllText(source, "99.0.0");
                Assert.Contains("99.0.0 is available", Gui.Dialogs(() => Gui.Click(form, "btnGetUpdates")).Single());
                File.WriteAllText(source, "0.1");
                Assert.Contains("is up to date", Gui.Dialogs(() => Gui.Click(form, "btnGetUpdates")).Single());
            });
        }

        [Fact]
        public void EachRecoveryButtonOpensItsWizardOnItsFirstPage()
        {
            // The two arrays are paired by index: the button at position i must open the wizard
            // for the recovery type at position i.
            var buttons = new[] { "btnDataRecoveryDelete", "btnDataRecoveryTruncate", "btnDataRecoveryDrop", "btnDropBlob", "btnActiveBlob", "btnOtherDatabaseBackup" };
            var types = new[] { RecoverType.DataDelete, RecoverType.DataTruncate, RecoverType.DataDrop, RecoverType.LostBlobs, RecoverType.ActiveBlobs, RecoverType.DataFromBackup };
            for (int i = 0; i < buttons.Length; i++)
                Gui.Run(null, form =>
                {
                    // Forgetting earlier notices before each click makes the notice count depend
                    // on this button alone.
                    Gui.ForgetEvaluationNotices();
                    var notices = Gui.Dialogs(() => Gui.Click(form, buttons[i]));
                    WizardModel model = Gui.Get<Wizard>(form, "wizardControl").Model;
                    Assert.Equal(types[i], model.Project.RecoveryType);
                    // The backup recovery has no login page and starts on Datasources, and it is
                    // the only type that shows the evaluation notice when it opens; the others
                    // show it when leaving the login page, as the next test checks.
                    Assert.Equal(types[i] == RecoverType.DataFromBackup ? WizardStep.Datasources : WizardStep.Login, model.CurrentStep);
                    Assert.Equal(types[i] == RecoverType.DataFromBackup ? 1 : 0, notices.Count(n => n.Contains("evaluation mode")));
                });
        }

        [Fact]
        public void NextAndBackMoveThroughThePages()
        {
            string name = "Shop" + Guid.NewGuid().ToString("N");
            Instance.CreateShop(name);
            Gui.Run(RecoverType.DataTruncate, form =>
            {
                var wizard = Gui.Get<Wizard>(form, "wizardControl");
                Control login = Gui.Get<Control>(wizard, "usrLogin");
                Gui.Find(login, "txtServer").Text = Instance.Server;
                Gui.Find(login, "txtDatabase").Text = name;
                // The notices are cleared just before Next, so the evaluation notice found below
                // must come from leaving the login page.
                Gui.ForgetEvaluationNotices();
                var notices = Gui.Dialogs(() => Gui.Get<Button>(wizard, "btnNext").PerformClick());
                Assert.Contains(notices, n => n.Contains("evaluation mode"));
                Assert.Equal(WizardStep.TableSelection, wizard.Model.CurrentStep);
                Assert.True(wizard.Model.Project.IsTrial);
                // Tables are listed by schema-qualified, bracketed names, and the order is part of
                // the check.
                Assert.Equal(new[] { "[dbo].[Orders]", "[sales].[Notes]" }, wizard.Model.TableNames.Select(t => t.ToString()));
                Gui.Get<Button>(wizard, "btnPrev").PerformClick();
                Assert.Equal(WizardStep.Login, wizard.Model.CurrentStep);
            });
        }

        [Fact]
        public void UacArgumentOpensThatRecovery()
        {
            // The entry point is called on this thread and the asserts come after it returns, so a
            // 200 ms timer polls for the main form, copies its wizard step and type into these
            // variables and closes the form.
            WizardStep? step = null;
            RecoverType? type = null;
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                var form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                if (form == null)
                    return;
                timer.Stop();
                WizardModel model = Gui.Get<Wizard>(form, "wizardControl").Model;
                step = model.CurrentStep;
                type = model.Project.RecoveryType;
                form.Close();
            };
            timer.Start();
            // The /uac: argument names the recovery type on the command line; it must open that
            // wizard on its login page.
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "/uac:DataTruncate" } });
            Assert.Equal(RecoverType.DataTruncate, type);
            Assert.Equal(WizardStep.Login, step);
        }
    }
}
