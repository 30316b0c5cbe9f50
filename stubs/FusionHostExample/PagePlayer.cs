// A stand-in for the designers' web pages and for the user at the screen, while a plug-in runs
// under the host example: message boxes are read and answered OK, a dialog asking for text gets
// the user's name, and a designer form (one with a public Utilize* callback, which its page calls
// through window.external) gets the call its page would make, or is closed by the user when there
// is no payload.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FusionHostExample
{
    public sealed class PagePlayer : IDisposable
    {
        private readonly Timer fTimer;
        private readonly HashSet<Form> fDone = new HashSet<Form>();
        private readonly DateTime fDeadline;

        /// <param name="payload">The arguments of the page's callback; null: the user closes the designer.</param>
        public PagePlayer(object[] payload, string userName = "esimerkki", int timeoutSeconds = 60)
        {
            Payload = payload;
            UserName = userName;
            Messages = new List<string>();
            Errors = new List<string>();
            Callbacks = new List<string>();
            fDeadline = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            fTimer = new Timer { Interval = 100 };
            fTimer.Tick += OnTick;
            fTimer.Start();
        }

        public object[] Payload { get; private set; }
        public string UserName { get; private set; }
        /// <summary>The message boxes shown, as "caption: text".</summary>
        public List<string> Messages { get; private set; }
        /// <summary>The callbacks made, as "Form.Method".</summary>
        public List<string> Callbacks { get; private set; }
        /// <summary>What a callback threw back at the page, and forms closed at the deadline.</summary>
        public List<string> Errors { get; private set; }

        private void OnTick(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible || form.IsDisposed || fDone.Contains(form))
                    continue;
                if (DateTime.UtcNow > fDeadline)
                {
                    fDone.Add(form);
                    Errors.Add("Closed at the deadline: " + form.Text);
                    form.Close();
                    continue;
                }
                if (form.GetType().Name == "MessageBoxForm")
                {
                    fDone.Add(form);
                    Messages.Add(form.Text + ": " + MessageText(form));
                    form.DialogResult = DialogResult.OK;
                    continue;
                }
                MethodInfo callback = form.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name.StartsWith("Utilize"));
                if (callback != null)
                {
                    // The page calls from the form's message loop, as a browser's script would, so
                    // the timer goes on answering the message boxes the callback shows.
                    fDone.Add(form);
                    form.BeginInvoke(new Action(() => PlayPage(form, callback)));
                    continue;
                }
                TextBox box = form.Controls.OfType<TextBox>().FirstOrDefault();
                if (box != null && form.Modal)
                {
                    fDone.Add(form);
                    box.Text = UserName;
                    form.DialogResult = DialogResult.OK;
                }
            }
        }

        private void PlayPage(Form form, MethodInfo callback)
        {
            if (Payload == null)
            {
                form.Close();
                return;
            }
            Callbacks.Add(form.GetType().Name + "." + callback.Name);
            try
            {
                callback.Invoke(form, Payload);
            }
            catch (TargetInvocationException e)
            {
                // The page gets the script error; the user then closes the designer.
                Errors.Add(e.InnerException.Message);
                if (!form.IsDisposed)
                    form.Close();
            }
        }

        /// <summary>Mono's message box form keeps its text in a field of its own.</summary>
        private static string MessageText(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field == null ? "" : field.GetValue(form) as string;
        }

        public void Dispose()
        {
            fTimer.Stop();
            fTimer.Dispose();
        }
    }
}
