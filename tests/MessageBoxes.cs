using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace datamove.tests
{
    /// <summary>
    /// Message boxes block the thread that shows them: this closes each open one and keeps its
    /// text.
    /// </summary>
    public static class MessageBoxes
    {
        static readonly List<string> texts = new List<string>();
        static readonly FieldInfo textField = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

        static MessageBoxes()
        {
            new Thread(CloseLoop) { IsBackground = true }.Start();
        }

        static void CloseLoop()
        {
            var closing = new HashSet<Form>();
            while (true)
            {
                Thread.Sleep(100);
                try
                {
                    foreach (Form form in Application.OpenForms.OfType<Form>().ToList())
                    {
                        if (form.GetType().DeclaringType == typeof(MessageBox) && form.IsHandleCreated && closing.Add(form))
                        {
                            lock (texts) texts.Add((string)textField.GetValue(form));
                            form.BeginInvoke(new MethodInvoker(form.Close));
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                    // OpenForms changed while it was copied: look again.
                }
            }
        }

        /// <summary>Returns the texts closed since the last call.</summary>
        public static List<string> Take()
        {
            lock (texts)
            {
                var taken = new List<string>(texts);
                texts.Clear();
                return taken;
            }
        }
    }
}
