/*
 * Runs each recovery end to end through the main window, checking both the wizard pages and, after
 * the window has closed, the files the run wrote. Start shows the window, presses a ribbon button
 * and runs a walk callback; inside that walk the helpers fill pages by control name, press Next
 * and finally wait on the results page. m_form and m_wizard are set in Start and read by every
 * helper, so the helpers work only inside a walk. The constructor gives each test its own Shop
 * database, whose folder receives the scripts and blob files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.Engine;
using SelsaRen.Recover.Classes;
using SelsaRen.Recover.Controls;
using SelsaRen.Recover.Forms;
using Xunit;

namespace SelsaRen.Tests
{
    /// <summary>
    /// Each recovery started from its ribbon button and walked page by page to its results.
    /// </summary>
    [Collection("gui")]
    public class RecoveryJobTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own database name.
        /// </summary>
        private readonly string m_name = "Shop" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// The folder CreateShop returns for this database; scripts and blob output folders are
        /// placed inside it.
        /// </summary>
        private readonly string m_folder;
        private MainForm m_form;
        private Wizard m_wizard;

        public RecoveryJobTests()
        {
            m_folder = Instance.CreateShop(m_name);
            Directory.CreateDirectory(Gui.LogFolder);
        }

        private WizardModel Model { get { return m_wizard.Model; } }

        private T Page<T>(string field) where T : Control
        {
            // Fields are looked up on the current wizard, so this works only after Start has set
            // m_wizard.
            return Gui.Get<T>(m_wizard, field);
        }

        private void Start(string button, Action walk)
        {
            // The walk runs inside the same Gui.Run as the button click, so the window is still
            // open while the pages are filled.
            Gui.Run(null, form =>
            {
                m_form = form;
                m_wizard = Gui.Get<Wizard>(form, "wizardControl");
                Gui.Dialogs(() => Gui.Click(form, button));
                walk();
            });
        }

        /// <summary>
        /// Presses Next, answers OK to what it shows, and returns the texts of its dialogs.
        /// </summary>
        private List<string> Next()
        {
            // Every dialog that Next opens is closed with OK, so a refusal message leaves the
            // wizard on the same page and its text can be asserted.
            return Gui.Dialogs(() => Page<Button>("btnNext").PerformClick());
        }

        private void Login(string database, string password = null)
        {
            Control login = Page<Control>("usrLogin");
            Gui.Find(login, "txtServer").Text = Instance.Server;
            Gui.Find(login, "txtDatabase").Text = database;
            // A password switches the authentication combo to its second entry and signs in as sa;
            // with none, the default entry is kept.
            if (password != null)
            {
                ((ComboBox)Gui.Find(login, "cbAuthentication")).SelectedIndex = 1;
                Gui.Find(login, "txtLogin").Text = "sa";
                Gui.Find(login, "txtPassword").Text = password;
            }
            Next();
            // Each recovery here runs as a trial, so a successful login must leave the login page
            // and mark the project as a trial.
            Assert.NotEqual(WizardStep.Login, Model.CurrentStep);
            Assert.True(Model.Project.IsTrial);
        }

        private void SelectTables(params string[] names)
        {
            // Checks exactly the named tables and unchecks all others, matching each item by its
            // text, such as [dbo].[Orders].
            var list = (CheckedListBox)Gui.Find(Page<Control>("tables"), "lstTables");
            for (int i = 0; i < list.Items.Count; i++)
                list.SetItemChecked(i, names.Contains(list.Items[i].ToString()));
        }

        private string SaveScript()
        {
            // Picks the save-to-script action and points it at recovered.sql in this database's
            // folder; the path is returned so the script can be read after the run.
            var action = Page<Control>("recoveryAction");
            Gui.Get<CheckEdit>(action, "rbtSaveScript").Checked = true;
            string script = Path.Combine(m_folder, "recovered.sql");
            Gui.Get<Control>(action, "txtFile").Text = script;
            return script;
        }

        private void AnswerStructureData(bool structure, bool data)
        {
            // Sets whether the table structure, its data or both are recovered.
            Control page = Page<Control>("structureData");
            ((CheckBox)Gui.Find(page, "chkStructure")).Checked = structure;
            ((CheckBox)Gui.Find(page, "chkData")).Checked = data;
        }

        /// <summary>
        /// Goes to the results page and waits until the recovery ran.
        /// </summary>
        private void Finish()
        {
            // The test takes the home ribbon group becoming enabled again as the sign that the
            // recovery has ended, and polls for it.
            Next();
            Assert.Equal(WizardStep.RecoveryResults, Model.CurrentStep);
            var home = Gui.Get<DevExpress.XtraBars.Ribbon.RibbonPageGroup>(m_form, "rpgHome");
            Assert.True(Gui.WaitFor(() => home.Enabled));
        }

        private static string Script(string file)
        {
            // The scripts are written as UTF-16 text, so they are read with Encoding.Unicode.
            return File.ReadAllText(file, Encoding.Unicode);
        }

        [Fact]
        public void TruncatedData()
        {
            string script = null;
            Start("btnDataRecoveryTruncate", () =>
            {
                Login(m_name);
                // With no table checked, Next must show the warning and stay; the second Next
                // passes once Notes is checked.
                Assert.Contains(Next(), t => t.Contains("Select at least one table."));
                SelectTables("[sales].[Notes]");
                Next();
                script = SaveScript();
                Finish();
                // One row is counted, and the script says only every tenth row was recovered,
                // because the login made this project a trial.
                Assert.Equal(1ul, Model.Project.RowsRecovered);
                Control results = Page<Control>("processRecovery");
                Assert.Equal("1", Gui.Get<Control>(results, "lblDataCount").Text);
                // The link handler is called directly with null sender and arguments; it opens a
                // viewer form whose title starts with the script path.
                Gui.Call(results, "llblFile_HyperlinkClick", null, null);
                Form viewer = Application.OpenForms.Cast<Form>().Single(f => f.Text.StartsWith(script));
                Assert.Contains("VALUES ('gone')", viewer.Controls.OfType<TextBox>().Single().Text);
                viewer.Close();
            });
            Assert.Contains("INSERT INTO [sales].[Notes] ([Text]) VALUES ('gone')", Script(script));
            Assert.Contains("only every 10th row has been recovered", Script(script));
            Assert.DoesNotContain("[dbo].[Orders]", Script(script));
        }

        [Fact]
        public void DeletedDataIntoANewDatabase()
        {
            // The new database the deleted rows are recovered into.
            string target = m_name + "_recovered";
            Start("btnDataRecoveryDelete", () =>
            {
                Login(m_name);
                // Answering yes to the extra-sources prompt leads to the datasource page, whose
                // scan must end, with its progress panel hidden, before Next.
                Gui.Call(Page<Control>("additionalSourcesPrompt"), "SelectOption", true);
                Assert.Equal(WizardStep.Datasources, Model.CurrentStep);
                Control sources = Page<Control>("datasourceSelection");
                Assert.True(Gui.WaitFor(() => !Gui.Get<Control>(sources, "tlpProgress").Visible));
                Next();

                Control range = Page<Control>("timeRange");
                Gui.Get<CheckEdit>(range, "rbtPeriod").Checked = true;
                Gui.Get<CheckEdit>(range, "chkFrom").Checked = Gui.Get<CheckEdit>(range, "chkTo").Checked = true;
                Gui.Get<DateEdit>(range, "calendarFrom").DateTime = new DateTime(2026, 12, 4, 12, 0, 0);
                Gui.Get<DateEdit>(range, "calendarTo").DateTime = new DateTime(2026, 12, 1);
                // A start after the end is refused with a message, and the same two fields are
                // then set the right way round.
                Assert.Contains(Next(), t => t.Contains("The start of the period must not be after its end."));
                Gui.Get<DateEdit>(range, "calendarFrom").DateTime = new DateTime(2026, 12, 1);
                Gui.Get<DateEdit>(range, "calendarTo").DateTime = new DateTime(2026, 12, 4, 12, 0, 0);
                Next();

                SelectTables("[dbo].[Orders]");
                Next();
                var action = Page<Control>("recoveryAction");
                Gui.Get<CheckEdit>(action, "rbtRecoverToNew").Checked = true;
                Gui.Find(Gui.Get<Control>(action, "usrLogin"), "txtServer").Text = Instance.Server;
                Gui.Get<Control>(action, "txtDatabase").Text = m_name;
                // Recovering into the source database's own name is refused because it exists, and
                // the wizard stays on the action page.
                Assert.Contains(Next(), t => t.Contains("A database of this name already exists"));
                Assert.Equal(WizardStep.RecoveryAction, Model.CurrentStep);
                Gui.Get<Control>(action, "txtDatabase").Text = target;
                Finish();
                Assert.False(Model.Project.HasExecutionErrors);
            });
            // The server writes each batch the new database receives to batches.sql in that
            // database's folder, so the inserts sent can be checked there.
            string batches = File.ReadAllText(Path.Combine(Instance.Folder, target, "batches.sql"));
            Assert.Contains("INSERT INTO [dbo].[Orders] ([Id], [Customer], [Note], [Paid]) VALUES (5, N'Eve', NULL, 1)", batches);
            Assert.DoesNotContain("Fay", batches);
            Assert.DoesNotContain("logged note", batches);
        }

        [Fact]
        public void DroppedTableStructureWithoutTransactionLogs()
        {
            string script = null;
            Start("btnDataRecoveryDrop", () =>
            {
                Login(m_name);
                // Declining extra sources skips the datasource page and goes straight to the time
                // range.
                Gui.Call(Page<Control>("additionalSourcesPrompt"), "SelectOption", false);
                Assert.Equal(WizardStep.TimeRange, Model.CurrentStep);
                Next();
                script = SaveScript();
                Next();
                // Structure without data: one object is recovered, and the script must create the
                // table with no INSERT.
                AnswerStructureData(true, false);
                Finish();
                Assert.Equal(1u, Model.Project.ObjectsRecovered);
            });
            Assert.Contains("CREATE TABLE [dbo].[Old] /* ID = 3 */", Script(script));
            Assert.DoesNotContain("INSERT", Script(script));
        }

        [Fact]
        public void DeletedBlobsAndBlobs()
        {
            // Both blob recoveries run in turn, each into a folder named after its button; they
            // write the same file name with different contents, deleted blobs giving DEF and live
            // ones ABC.
            foreach (string button in new[] { "btnDropBlob", "btnActiveBlob" })
            {
                string folder = Path.Combine(m_folder, button);
                Start(button, () =>
                {
                    Login(m_name);
                    Gui.Find(Page<Control>("outputFile"), "txtFolder").Text = folder;
                    Finish();
                    Assert.Equal(1ul, Model.Project.RowsRecovered);
                });
                Assert.Equal(button == "btnDropBlob" ? "DEF" : "ABC", File.ReadAllText(Path.Combine(folder, "Blob_Orders_0.blob")));
            }
        }

        [Fact]
        public void DataFromBackup()
        {
            string script = null;
            Start("btnOtherDatabaseBackup", () =>
            {
                // The backup recovery has no login, yet its project must already be a trial.
                Assert.True(Model.Project.IsTrial);
                Control sources = Page<Control>("datasourceSelection");
                var backup = new SourceProperties(SourceType.BackupFile, Path.Combine(m_folder, m_name + ".bak"));
                // Position 2 alone holds no full backup set, so the first Next must be refused.
                backup.BackupSetPositions.Add(2);
                Gui.Call(sources, "AddSource", new SelectedItem<SourceProperties>(true, backup));
                // AddSource and FinishProgress are called directly, putting the prepared source on
                // the page as if it had been picked and scanned.
                Gui.Call(sources, "FinishProgress");
                Assert.Contains(Next(), t => t.Contains("Select at least one full database backup set."));

                // The full set ticked alone leaves its file's node indeterminate.
                backup.BackupSetPositions[0] = 1;
                // The list is reset before the same object, now at position 1, is added again.
                Gui.Call(sources, "InitDataSources");
                Gui.Call(sources, "AddSource", new SelectedItem<SourceProperties>(true, backup));
                Gui.Call(sources, "FinishProgress");
                Next();
                SelectTables("[dbo].[Orders]");
                Next();
                script = SaveScript();
                Next();
                AnswerStructureData(true, true);
                Finish();
            });
            Assert.Contains("CREATE TABLE [dbo].[Orders] /* ID = 1 */", Script(script));
            Assert.Contains("VALUES (9, N'Zoe', NULL, 1)", Script(script));
        }

        [Fact]
        public void LoginsTheServerRefusesStayOnTheLoginPage()
        {
            Start("btnDataRecoveryTruncate", () =>
            {
                // A wrong database and then a wrong sa password are each refused with the server's
                // own message, and the wizard must stay on the login page.
                Control login = Page<Control>("usrLogin");
                Gui.Find(login, "txtServer").Text = Instance.Server;
                Gui.Find(login, "txtDatabase").Text = "NoSuchDatabase";
                Assert.Contains(Next(), t => t.Contains("Cannot open database \"NoSuchDatabase\""));
                Gui.Find(login, "txtDatabase").Text = m_name;
                ((ComboBox)Gui.Find(login, "cbAuthentication")).SelectedIndex = 1;
                Gui.Find(login, "txtLogin").Text = "sa";
                Gui.Find(login, "txtPassword").Text = "wrong";
                Assert.Contains(Next(), t => t.Contains("Login failed for user 'sa'."));
                Assert.Equal(WizardStep.Login, Model.CurrentStep);
            });
        }
    }
}
