using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using YtFaxWebService;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RENRILIA.Cargo.NetFax.Tests
{
    /// <summary>
    /// Reaches the dialog's private members, waits on its loops and answers the dialogs it opens.
    /// </summary>
    static class Ui
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// The port of the stand-in fax service that the tests start.
        /// </summary>
        public const int ServicePort = 8731;
        private static FaxServer service;
        private static volatile int round = 0;

        /// <summary>
        /// Starts the stand-in fax service once, and points the service URL setting at it: under
        /// Mono's test host, which has no entry assembly, the settings read no config file.
        /// </summary>
        public static void StartService()
        {
            if (service == null)
            {
                ServiceAt(ServicePort);
                FaxServer server = new FaxServer();
                server.Start(ServicePort);
                service = server;
            }
        }

        /// <summary>
        /// Points the service URL setting at a port of this machine.
        /// </summary>
        public static void ServiceAt(int port)
        {
            Type settings = typeof(NetFax).Assembly.GetType("RENRILIA.Cargo.NetFax.Properties.Settings");
            SettingsBase values = (SettingsBase)settings.GetProperty("Default").GetValue(null);
            values["RENRILIA_Cargo_NetFax_cn_tel99_service_YtFaxWebService"] = "http://localhost:" + port + "/YtFaxWebService.asmx";
        }

        public static T Get<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, Private).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, Private).Invoke(owner, args);
        }

        /// <summary>
        /// Waits without painting: the dialog's worker threads update its grid, and Mono's GDI+
        /// does not bear painting on two threads at once.
        /// </summary>
        public static bool WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Hands each form that opens from now on, in turn, to the next answer, on the form's own
        /// thread, and returns what the answers returned; until StopAnswering.
        /// </summary>
        public static List<string> Answer(params Func<Form, string>[] answers)
        {
            List<string> said = new List<string>();
            List<Form> seen = new List<Form>(OpenForms());
            int mine = round;
            Thread watcher = new Thread(delegate()
            {
                DateTime end = DateTime.Now.AddSeconds(30);
                while (said.Count < answers.Length && DateTime.Now < end && round == mine)
                {
                    foreach (Form form in OpenForms())
                    {
                        // Mono makes a form visible before its Load has run; Shown comes after it.
                        if (said.Count < answers.Length && !seen.Contains(form)
                            && (bool)typeof(Form).GetField("shown_raised", Private).GetValue(form))
                        {
                            seen.Add(form);
                            Func<Form, string> answer = answers[said.Count];
                            // Said on the form's thread, before its modal loop can return.
                            try
                            {
                                form.Invoke((MethodInvoker)delegate()
                                {
                                    try
                                    {
                                        said.Add(answer(form));
                                    }
                                    catch (Exception e)
                                    {
                                        said.Add(e.ToString());
                                        form.Close();
                                    }
                                });
                            }
                            catch (Exception e)
                            {
                                // Closed meanwhile.
                                said.Add(e.ToString());
                            }
                        }
                    }
                    Thread.Sleep(50);
                }
            });
            watcher.IsBackground = true;
            watcher.Start();
            return said;
        }

        public static void StopAnswering()
        {
            round++;
        }

        /// <summary>
        /// The text of a message box, after which the answer presses its button of that text.
        /// </summary>
        public static Func<Form, string> Press(string button)
        {
            return delegate(Form box)
            {
                string text = (string)box.GetType().GetField("msgbox_text", Private).GetValue(box);
                foreach (Control control in box.Controls)
                {
                    if (control is Button && control.Text == button)
                    {
                        ((Button)control).PerformClick();
                    }
                }
                return text;
            };
        }

        private static Form[] OpenForms()
        {
            ArrayList forms = new ArrayList();
            try
            {
                forms.AddRange(Application.OpenForms);
            }
            catch (InvalidOperationException)
            {
                // Opened or closed meanwhile: seen on the next round.
            }
            return (Form[])forms.ToArray(typeof(Form));
        }
    }
}
