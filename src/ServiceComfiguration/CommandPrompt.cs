using System.Diagnostics;

namespace ServiceComfiguration
{
    /// <summary>
    /// Runs a command line through the Windows command prompt, without a window.
    /// </summary>
    public class CommandPrompt
    {
        public void commandtorun(string command)
        {
            Process process = new Process();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.Arguments = "/c " + command;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
        }
    }
}
