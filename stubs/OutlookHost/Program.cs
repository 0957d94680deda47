// The Outlook stand-in host's console program: Outlook's UI thread (an STA thread with a message
// loop, so the windows the add-in shows are live) runs the Host; standard input is read on another
// thread and each line is run on the UI thread. End of input is taken as quit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace OutlookHost
{
    public static class Program
    {
        [STAThread]
        public static int Main()
        {
            var host = new Host(Console.Out);
            var ui = new Control();
            _ = ui.Handle; // the window that commands are sent to
            host.Start();
            bool echo = Console.IsInputRedirected;
            var reader = new Thread(() =>
            {
                bool running = true;
                var pending = new List<IAsyncResult>();
                var announced = new HashSet<Form>();
                while (running)
                {
                    if (!echo) Console.Write("> ");
                    string line = Console.ReadLine() ?? "quit";
                    if (echo) Console.WriteLine("> " + line);
                    IAsyncResult command = ui.BeginInvoke(new Func<bool>(() => host.Execute(line)));
                    pending.Add(command);
                    // A window shown with ShowDialog runs its own message loop: the next commands run
                    // inside it (dismiss closes it), and the command that showed it goes on when it
                    // closes, perhaps to show another. Wait until the commands end or wait for a window.
                    while (pending.Count > 0)
                    {
                        bool ended = WaitHandle.WaitAny(pending.Select(c => c.AsyncWaitHandle).ToArray(), 300) != WaitHandle.WaitTimeout;
                        pending.RemoveAll(c => c.IsCompleted);
                        if (ended) continue;
                        Form modal = (Form)ui.Invoke(new Func<Form>(host.ModalWindow));
                        if (modal == null) continue;
                        if (announced.Add(modal)) Console.WriteLine("(" + ui.Invoke(new Func<string>(() => Host.Describe(modal))) + " is open with ShowDialog: the command goes on when it closes; dismiss closes it)");
                        break;
                    }
                    running = !command.IsCompleted || (bool)ui.EndInvoke(command);
                }
                foreach (IAsyncResult command in pending) command.AsyncWaitHandle.WaitOne(10000);
                ui.BeginInvoke(new Action(Application.ExitThread));
            }) { IsBackground = true };
            reader.Start();
            Application.Run();
            // Outlook's process ends with every thread of its add-ins, windows they show later included.
            Environment.Exit(0);
            return 0;
        }
    }
}
