using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BravaZo.Tests
{
    /// <summary>Drives the windows as a user would: shows them, reads their controls, answers the dialogs they open.</summary>
    internal static class Ui
    {
        public static T Get<T>(object form, string field) =>
            (T)form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

        public static T Show<T>(T form) where T : Form
        {
            form.Show();
            Pump();
            return form;
        }

        public static void Pump()
        {
            for (int i = 0; i < 10; i++) Application.DoEvents();
        }

        /// <summary>The text of a message box, or a dialog's title.</summary>
        public static string Message(Form box) =>
            box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(box) as string ?? box.Text;

        /// <summary>
        /// Runs an action that opens modal windows; each window that opens is handed in turn to
        /// the next answer, which reads it and gives the result it closes with. Returns the
        /// windows' messages.
        /// </summary>
        public static List<string> Modal(Action action, params Func<Form, DialogResult>[] answers)
        {
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var messages = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !seen.Contains(f) && f.Visible && f.Modal);
                if (box == null) return;
                seen.Add(box);
                messages.Add(Message(box));
                Pump();
                DialogResult answer = messages.Count <= answers.Length ? answers[messages.Count - 1](box) : DialogResult.Cancel;
                if (answer != DialogResult.None) box.DialogResult = answer;
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return messages;
        }

        /// <summary>Focuses a grid's row, as a click on it does.</summary>
        public static void Focus(Control grid, int row)
        {
            DataGridView table = All(grid).OfType<DataGridView>().First();
            table.CurrentCell = table.Rows[row].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
        }

        public static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }
}
