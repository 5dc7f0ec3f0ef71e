// Stand-in for UnityEngine.Debug (Unity engine), for building and running off-engine.
using System;

namespace UnityEngine
{
    // Writes each message to the console (warnings prefixed "[Warning] ", errors and exceptions
    // "[Error] ") and reports it through Application.logMessageReceived.
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, Text(message), null);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Text(message), null);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Text(message), null);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), null);
        }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Write(LogType.Exception, condition, exception.StackTrace ?? "");
        }

        private static string Text(object message)
        {
            return message != null ? message.ToString() : "Null";
        }

        private static void Write(LogType type, string condition, string stackTrace)
        {
            string prefix;
            switch (type)
            {
                case LogType.Warning:
                    prefix = "[Warning] ";
                    break;
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    prefix = "[Error] ";
                    break;
                default:
                    prefix = "";
                    break;
            }
            Console.Out.WriteLine(prefix + condition);
            if (type == LogType.Exception && stackTrace.Length > 0)
            {
                Console.Out.WriteLine(stackTrace);
            }
            // Only exceptions carry a stack trace in this stub: messages from Log, LogWarning and
            // LogError reach logMessageReceived with a null stack trace, whereas Unity passes a
            // string.
            Application.RaiseLogMessage(condition, stackTrace, type);
        }
    }
}
