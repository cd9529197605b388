using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SelsaRen.Recover.Classes;
using SelsaRen.Recover.Forms;

namespace SelsaRen.Tests
{
    /// <summary>
    /// Runs SelsaRen Recover's windows in the test process under Xvfb: its application data, the
    /// help viewer, the shell's file opener and the mail outbox are folders of the test run.
    /// </summary>
    static class Gui
    {
        public static readonly string Home = Path.Combine(Instance.Root, "home");
        public static readonly string Outbox = Path.Combine(Instance.Root, "outbox");
        public static readonly string Opened = Path.Combine(Instance.Root, "opened.txt");
        private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static Gui()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Home).FullName);
            string bin = Directory.CreateDirectory(Path.Combine(Instance.Root, "bin")).FullName;
            string opener = Path.Combine(bin, "xdg-open");
            File.WriteAllText(opener, "#!/bin/sh\necho \"$@\" >> '" + Opened + "'\n");
            Process.Start("chmod", "+x " + opener).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", opener);
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("SELSAREN_MAIL_OUTBOX", Outbox);
            System.Threading.ThreadPool.SetMinThreads(16, 16);
        }

        public static string LogFolder
        {
            get { return Path.Combine(Home, "SelsaRen", "DrasaNia", "LOG"); }
        }

        /// <summary>
        /// Shows the main window as Main opens it and hands it to the test.
        /// </summary>
        public static void Run(RecoverType? type, Action<MainForm> test)
        {
            using (var form = new MainForm(type))
            {
                form.Show();
                Application.DoEvents();
                test(form);
                form.Close();
            }
        }

        /// <summary>
        /// The evaluation notice shows once per server instance and process; this forgets them.
        /// </summary>
        public static void ForgetEvaluationNotices()
        {
            ((System.Collections.ArrayList)typeof(RecoverCommon).GetField("s_serverInstancesUnderEvaluation", ANY).GetValue(null)).Clear();
        }

        public static T Get<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, ANY).GetValue(owner);
        }

        public static void Call(object owner, string method, params object[] arguments)
        {
            owner.GetType().GetMethods(ANY).Single(m => m.Name == method && m.GetParameters().Length == arguments.Length).Invoke(owner, arguments);
        }

        /// <summary>
        /// Clicks a ribbon button of the main window.
        /// </summary>
        public static void Click(MainForm form, string button)
        {
            Call(Get<DevExpress.XtraBars.BarItem>(form, button), "PerformClick", form);
        }

        /// <summary>
        /// Runs the action and answers each dialog it opens: answer sees the dialog and gives its
        /// result. Returns the texts the dialogs showed.
        /// </summary>
        public static List<string> Dialogs(Action action, Func<Form, DialogResult> answer = null)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    texts.Add(dialog.Text + ": " + dialog.GetType().GetField("msgbox_text", ANY)?.GetValue(dialog) + string.Join(" ", Texts(dialog)));
                    dialog.DialogResult = answer == null ? DialogResult.OK : answer(dialog);
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
            }
            return texts;
        }

        /// <summary>
        /// Runs the window's message loop, as the program does, until the condition holds, for a
        /// minute at most.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            var loop = new ApplicationContext();
            var timer = new Timer { Interval = 50 };
            var limit = DateTime.Now.AddMinutes(1);
            timer.Tick += delegate
            {
                if (condition() || DateTime.Now > limit)
                    loop.ExitThread();
            };
            timer.Start();
            Application.Run(loop);
            timer.Stop();
            return condition();
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        private static IEnumerable<string> Texts(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c.Text }.Concat(Texts(c))).Where(t => !string.IsNullOrEmpty(t));
        }
    }
}
