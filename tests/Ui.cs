/*
 * Test helpers that use reflection to call, read and write non-public members of a form, walk its
 * control tree, and answer modal dialogs. AnswerModal polls the open forms on a timer while the
 * action runs, so that a dialog's own message loop runs the tick that answers it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Reaches a form's private members, and answers the modal dialogs it opens.</summary>
    internal static class Ui
    {
        public static object Call(object target, string method, params object[] args)
        {
            // The lookup uses only the name, so overloaded methods make it throw.
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // The method's own exception is rethrown instead of the reflection wrapper.
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static T Field<T>(object target, string name)
        {
            // The search walks up the base types because private fields of a base class are not
            // returned for a derived type.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new MissingFieldException(name);
        }

        public static void SetField(object target, string name, object value)
        {
            // Unlike Field, only the runtime type is searched.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        public static IEnumerable<Control> All(Control parent)
        {
            // Depth-first, with each control listed before its children.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>Runs action; the first modal form it opens is answered by clicking the button with buttonText
        /// (or closed when null). Returns the texts of that form's controls.</summary>
        public static string AnswerModal(Action action, string buttonText = null, Action<Form> fill = null)
        {
            string seen = null;
            // This snapshot lets the tick skip forms that were already open.
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            var timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible);
                if (modal == null) return;
                // Stopping first means only the first new form is answered.
                timer.Stop();
                if (fill != null) fill(modal);
                // Mono's message box draws its text itself, so its string fields are read too.
                seen = modal.Text + "\n" + string.Join("\n", modal.Controls.Cast<Control>().Select(c => c.Text)
                    .Concat(modal.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(modal))));
                // Mnemonic ampersands are removed, so "&Yes" matches "Yes".
                Button button = All(modal).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == buttonText);
                if (button != null) button.PerformClick(); else modal.Close();
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            // Stays null when no new visible form appeared.
            return seen;
        }
    }
}
