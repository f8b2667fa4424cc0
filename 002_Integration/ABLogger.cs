using System;
using System.IO;
using System.Reflection;

namespace Integration
{
    /// <summary>
    /// Integration's own log: one line per call, appended to a daily file in the service log
    /// folder (ServiceSupport/mllogs). Info lines go to "&lt;prefix&gt;InfoLogFilePath&lt;ddMMyyyy&gt;.txt",
    /// exceptions to "&lt;prefix&gt;LogFilePath&lt;ddMMyyyy&gt;.txt"; fields are separated by " ## ".
    /// </summary>
    internal static class ABLogger
    {
        private static readonly object LockObject = new object();

        internal static void LogInfo(MethodBase methodBase, string message, string file_prefix = "")
        {
            LogMessage("Info", "InfoLogFilePath", methodBase, message, null, file_prefix);
        }

        internal static void LogException(MethodBase methodBase, Exception ex, string message = "", string file_prefix = "")
        {
            LogMessage("Exception", "LogFilePath", methodBase, message, ex, file_prefix);
        }

        private static void LogMessage(string messageType, string fileKind, MethodBase methodBase, string message, Exception ex, string file_prefix)
        {
            DateTime dateTime = DateTime.Now;
            string methodSignature = methodBase == null ? "" : (methodBase.ReflectedType == null ? "" : methodBase.ReflectedType.Name + ".") + methodBase.Name;
            string fileText = dateTime.ToString("dd-MM-yyyy HH:mm:ss") + " ## " + messageType + " ## " +
                (ex == null ? string.Empty : ex.Message) + " ## " + methodSignature + " ## " +
                (string.IsNullOrWhiteSpace(message) ? string.Empty : message);

            // The folder helper builds Windows paths; turn them into this system's.
            string dir = IntegrationConvert.GetServiceExecutionDirectory(AbFilePath.ServiceLog).Replace('\\', Path.DirectorySeparatorChar);
            string path = Path.Combine(dir, (file_prefix ?? "") + fileKind + dateTime.ToString("ddMMyyyy") + ".txt");

            // A log that can't be written must not fail the call being logged.
            try
            {
                lock (LockObject)
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllLines(path, new string[] { fileText });
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
