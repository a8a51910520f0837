/*
 * Extension method that runs a command string through /bin/bash -c and returns everything it wrote
 * to standard output.
 */
using System.Diagnostics;

namespace DrariVan.Models
{
    public static class ShellHelper
    {
        public static string Bash(this string cmd)
        {
            // Only double quotes are escaped, so the command can sit inside the quoted -c
            // argument. Other characters reach bash unchanged.
            var escapedArgs = cmd.Replace("\"", "\\\"");

            using var process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "/bin/bash",
                    Arguments = $"-c \"{escapedArgs}\"",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                }
            };
            process.Start();
            // Output is read to the end before waiting, so a full pipe cannot stall the child.
            // Standard error is not captured.
            string result = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return result;
        }
    }
}
