/*
 * Writes log entries to text files, one file per day and per kind of entry. Each public Log method
 * passes a message kind to LogMessage, which takes the current time and hands the write to a
 * delegate run in the background, so the caller does not wait for file I/O. LogMessageAsync then
 * picks the daily file and builds one line of "##"-separated fields. Each line is appended under a
 * shared lock.
 */
using ABGeneral;
using System;
using System.Reflection;
using System.IO;
using SmartAssembly.Attributes;

namespace ABServer
{
    class ABLogger
    {
        /// <summary>
        /// The signature matches LogMessageAsync and adds a DateTime, so the timestamp is fixed
        /// when the caller logs, not when the write runs.
        /// </summary>
        private delegate void LogMessageAsyncDelegate(APIExtendedData apiData, MessageType messageType, MethodBase methodBase, String message, Exception ex, DateTime dateTime, String file_prefix);


        /// <summary>
        /// The kind picks both the target file and the label written into each line.
        /// </summary>
        [DoNotObfuscateType]
        [DoNotObfuscate]
        internal enum MessageType
        {
            Error,
            Info,
            Exception,
            Query
        }

        

        internal static void LogError(APIExtendedData apiData, MethodBase methodBase, String message, String file_prefix = "")
        {
            LogMessage(apiData, MessageType.Error, methodBase, message, null, file_prefix);
        }

        internal static void LogQuery(APIExtendedData apiData, MethodBase methodBase, String message, String file_prefix = "")
        {
            LogMessage(apiData, MessageType.Query, methodBase, message, null, file_prefix);
        }

        internal static void LogInfo(APIExtendedData apiData, MethodBase methodBase, String message, String file_prefix = "")
        {
            LogMessage(apiData, MessageType.Info, methodBase, message, null, file_prefix);
        }

        /// <summary>
        /// custom_message fills the message field, and the exception's Message gets its own field
        /// on the line.
        /// </summary>
        internal static void LogException(APIExtendedData extended_data, MethodBase methodbase, Exception exception, String custom_message = "", String file_prefix = "")
        {
            LogMessage(extended_data, MessageType.Exception, methodbase, custom_message, exception, file_prefix);
        }

        private static void LogMessage(APIExtendedData apiData, MessageType messageType, MethodBase methodBase, String message, Exception ex, String file_prefix = "")
        {
            switch (messageType)
            {
                case MessageType.Error:
                    break;
                case MessageType.Exception:
                    break;
                case MessageType.Info:
                    break;
            }
            // DateTime.Now is read here, before the hand-off. BeginInvoke is given no callback and
            // no state, and EndInvoke is never called, so the caller returns without waiting for
            // the write.
            LogMessageAsyncDelegate logDelegate = LogMessageAsync;
            logDelegate.BeginInvoke(apiData, messageType, methodBase, message, ex, DateTime.Now, file_prefix, null, null);
        }

        private static void LogMessageAsync(APIExtendedData apiData, MessageType messageType, MethodBase methodBase, String message, Exception ex, DateTime dateTime, String file_prefix)
        {
            String stringSessionId = "";

            // Built from the reflected type and method name, for example "ABLogger.LogInfo".
            String stringMethodSignature = methodBase.ReflectedType.Name + "." + methodBase.Name;

            // Null or whitespace-only messages become empty, so the last field is blank rather
            // than "   ".
            message = String.IsNullOrWhiteSpace(message) ? String.Empty : message;

            string path = "";

            // Query and Info entries get their own files, while Error and Exception share one.
            // With prefix "X", an Info entry goes to "XInfoLogFilePath" plus the day as ddMMyyyy
            // plus ".txt", so a new file starts each day.
            if (messageType == MessageType.Query)
                path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.ABMainServiceErrorLogFilePath) +
                                            "\\" + file_prefix + "QueryLogFilePath" +
                                            dateTime.ToString("ddMMyyyy") + ".txt";
            else if (messageType == MessageType.Info)
                path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.ABMainServiceErrorLogFilePath) +
                                            "\\" + file_prefix + "InfoLogFilePath" +
                                            dateTime.ToString("ddMMyyyy") + ".txt";
            else
                path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.ABMainServiceErrorLogFilePath) +
                                            "\\" + file_prefix + "LogFilePath" +
                                            dateTime.ToString("ddMMyyyy") + ".txt";

            String messageTypeMessage = "";
            // Query has no case here, so Query lines have an empty label field.
            switch (messageType)
            {
                case MessageType.Error:
                    messageTypeMessage = "Error";
                    break;
                case MessageType.Exception:
                    messageTypeMessage = "Exception";
                    break;
                case MessageType.Info:
                    messageTypeMessage = "Info";
                    break;
            }

            // The fields are timestamp, label, exception message, method, session id and message,
            // so an entry with no exception has an empty third field.
            String fileText = dateTime.ToString("dd-MM-yyyy HH:mm:ss") + " ## " +
                                        messageTypeMessage + " ## " +
                                        (ex == null ? String.Empty : ex.Message) +
                                        " ## " + stringMethodSignature + " ## " + stringSessionId + " ## " + message;

            if (apiData != null)
            {
                fileText = fileText + " ## ClientType: " + apiData.GetClientType().ToString();
            }

            // The literal is interned, so every call locks the same object, and appends from
            // concurrent background calls do not interleave within this process.
            lock ("ABServer.Logger.LockObject")
            {
                File.AppendAllLines(path, new String[] { fileText, });
            }
        }
    }

    
}
