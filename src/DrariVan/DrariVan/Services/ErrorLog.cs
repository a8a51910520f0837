using System;
using System.IO;
using Microsoft.AspNetCore.Hosting;

namespace DrariVan.Services
{
    public static class ErrorLog
    {
        private static readonly object fileLock = new object();

        //Append the time, the function and the error to ErrorLogs/ErrorLog.txt under the content root
        public static void LogErrorToLogFile(IHostingEnvironment env, string function, string error)
        {
            string folder = Path.Combine(env.ContentRootPath, "ErrorLogs");
            lock (fileLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "ErrorLog.txt"), DateTime.Now + " " + function + Environment.NewLine + error + Environment.NewLine);
            }
        }
    }
}
