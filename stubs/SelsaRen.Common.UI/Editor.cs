// Stand-in for the maker's SelsaRen.Common.Editor and theming pieces, written from this
// repository's callers over plain WinForms.
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SelsaRen.Common.Db;

namespace SelsaRen.Common.Editor
{
    public enum EditorType
    {
        BuiltIn,
        Other
    }

    public interface IEditorOptions
    {
        EditorType CurrentEditorType { get; set; }
        string OtherEditorString { get; set; }
        string OtherEditorArguments { get; set; }
        void SetDefaults();
    }

    public static class AxEditors
    {
        public const string DefaultOtherEditorString = "xdg-open";
        public const string DefaultOtherEditorArgsString = "";
    }

    public static class Editors
    {
        /// <summary>
        /// Shows the script: in a read-only window of its own, or in the other editor, whose
        /// command line (quoted program and arguments) is customArguments followed by the file.
        /// </summary>
        public static void ShowEditor(IWin32Window owner, IDatabaseInfo database, string file, string title, bool readOnly, EditorType type, string customArguments)
        {
            if (type == EditorType.Other)
            {
                string program = customArguments.Substring(1, customArguments.IndexOf('"', 1) - 1);
                string arguments = customArguments.Substring(program.Length + 2).Trim();
                Process.Start(program, (arguments + " \"" + file + "\"").Trim());
                return;
            }
            var text = new TextBox { Multiline = true, ReadOnly = readOnly, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Text = File.ReadAllText(file), Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9) };
            var form = new Form { Text = database == null ? title : title + " - " + database.ServerName, Width = 800, Height = 600 };
            form.Controls.Add(text);
            form.Show(owner);
        }
    }
}

namespace SelsaRen.Common.UI
{
    public interface IThemeOptions
    {
        string Theme { get; set; }
    }

    public static class Theming
    {
        public static string GetDefaultTheme()
        {
            return "Light";
        }
    }
}
