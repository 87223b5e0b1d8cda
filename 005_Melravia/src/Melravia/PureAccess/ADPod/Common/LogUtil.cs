/*
 * Sends every log message to two log4net loggers, named FileLogger and ConsoleLogger, which are
 * fetched once when the type loads. The one-argument Error overload also raises the static
 * AppExceptionThrown event with the message as sender, so other components can react to errors.
 * The Error overload that takes an exception does not raise it.
 */
using System;
using log4net;

namespace Melravia.PureAccess.ADPod.Common
{
    public static class LogUtil
    {
        private static readonly ILog _fileLogger = log4net.LogManager.GetLogger("FileLogger");
        private static readonly ILog _consoleLogger = log4net.LogManager.GetLogger("ConsoleLogger");

        /// <summary>
        /// Raised only from Error(string). The sender is the message string prefixed with "
        /// ADException: ", and the args are always EventArgs.Empty.
        /// </summary>
        public static event EventHandler AppExceptionThrown;

        public static void Debug(string message)
        {
            _fileLogger.Debug(message);
            _consoleLogger.Debug(message);
        }

        public static void Debug(string message, Exception exception)
        {
            _fileLogger.Debug(message, exception);
            _consoleLogger.Debug(message, exception);
        }

        public static void Info(string message)
        {
            _fileLogger.Info(message);
            _consoleLogger.Info(message);
        }

        public static void Info(string message, Exception exception)
        {
            _fileLogger.Info(message, exception);
            _consoleLogger.Info(message, exception);
        }

        public static void Error(string message)
        {
            _fileLogger.Error(message);
            _consoleLogger.Error(message);
            // Any exception from raising the event is caught and logged to both loggers instead of
            // propagating to the caller. That includes the case where no handler is attached or a
            // handler throws.
            try
            {
               AppExceptionThrown(" ADException: " + message, EventArgs.Empty);
            }
            catch(Exception e)
            {
                _fileLogger.Error("Logger Couldn't Send Event", e);
                _consoleLogger.Error("Logger Couldn't Send Event", e);
            }
        }

        public static void Error(string message, Exception exception)
        {
            _fileLogger.Error(message, exception);
            _consoleLogger.Error(message, exception);
        }
    }
}
