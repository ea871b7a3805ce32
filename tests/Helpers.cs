using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using PSTConverterWizard;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Drives a MainWindow as a user would, reading its members by name.</summary>
    internal sealed class Window : IDisposable
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        public readonly MainWindow Form = new MainWindow();
        public readonly List<string> Messages = new List<string>();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "pstcw-" + Guid.NewGuid().ToString("N"));
        readonly System.Threading.Timer closer;
        readonly HashSet<Form> answered = new HashSet<Form>();

        public Window()
        {
            Directory.CreateDirectory(Folder);
            Set("strInstallationPath", Folder + "\\");
            Form.Show();
            // Message boxes are answered as a user would, and what they said is kept.
            closer = new System.Threading.Timer(_ =>
            {
                // A box still open at the next tick (a slow machine) is not counted twice.
                lock (Messages)
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && answered.Add(f)).ToList())
                    {
                        Messages.Add((string)box.GetType().GetField("msgbox_text", Any).GetValue(box));
                        box.BeginInvoke(new MethodInvoker(box.Close));
                    }
            }, null, 300, 300);
        }

        public object Get(string name)
        {
            var type = typeof(MainWindow);
            return type.GetField(name, Any)?.GetValue(Form) ?? type.GetProperty(name, Any)?.GetValue(Form);
        }

        public T Get<T>(string name) => (T)Get(name);

        public void Set(string name, object value) => typeof(MainWindow).GetField(name, Any).SetValue(Form, value);

        public object Call(string name, params object[] args)
        {
            try
            {
                return typeof(MainWindow).GetMethod(name, Any).Invoke(Form, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public void Click(string button) => Get<Button>(button).PerformClick();

        public void Type(int type) => Get<ComboBox>("conversionType").SelectedIndex = type;

        /// <summary>Pumps the window's messages until done() holds, for a minute at most.</summary>
        public void WaitFor(Func<bool> done)
        {
            var end = DateTime.Now.AddMinutes(1);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(done(), "timed out; messages: " + string.Join(" | ", Messages));
        }

        public bool Said(string text)
        {
            lock (Messages)
                return Messages.Any(m => m.Contains(text));
        }

        public void Dispose()
        {
            // A box of the worker or the migration thread is closed, and the thread done, before the next
            // test: under Mono a message loop left on another thread can take the next window's X events.
            WaitFor(() => !Get<System.ComponentModel.BackgroundWorker>("MigrationWorker").IsBusy && !(Get<Thread>("migrationThread")?.IsAlive ?? false)
                && !Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm"));
            closer.Dispose();
            Form.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    internal static class Pst
    {
        /// <summary>A source PST made with the stand-in's own API: Inbox (3), Inbox\Sub (2), Calendar (1).</summary>
        public static string Make(string folder, string name)
        {
            string path = Path.Combine(folder, name + ".pst");
            using (var pst = PersonalStorage.Create(path, FileFormatVersion.Unicode))
            {
                FolderInfo inbox = pst.RootFolder.AddSubFolder("Inbox");
                FolderInfo sub = inbox.AddSubFolder("Sub");
                FolderInfo calendar = pst.RootFolder.AddSubFolder("Calendar", "IPF.Appointment");
                for (int i = 1; i <= 3; i++)
                    inbox.AddMessage(Message(name + " inbox " + i));
                for (int i = 1; i <= 2; i++)
                    sub.AddMessage(Message(name + " sub " + i));
                calendar.AddMessage(Message(name + " meeting"));
            }
            return path;
        }

        public static MapiMessage Message(string subject) =>
            MapiMessage.FromMailMessage(new MailMessage("sender@example.org", "user@example.org", subject, "Body of " + subject));

        /// <summary>Each folder as "path [class]: subjects", in order, to compare trees.</summary>
        public static List<string> Tree(FolderInfo folder, string path = "")
        {
            var lines = new List<string> { path + " [" + folder.ContainerClass + "]: " + string.Join(", ", folder.GetContents().Select(m => m.Subject)) };
            foreach (FolderInfo sub in folder.GetSubFolders())
                lines.AddRange(Tree(sub, path + "\\" + sub.DisplayName));
            return lines;
        }

        public static List<string> Tree(string file)
        {
            using (var pst = PersonalStorage.FromFile(file))
                return Tree(pst.RootFolder);
        }
    }
}
