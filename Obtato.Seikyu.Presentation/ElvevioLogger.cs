/*
 * Adapts the Slf ILogger interface to one log4net logger. Each level maps to the matching log4net
 * call, and Write maps to Info. A message is formatted only when arguments are present.
 */
using System;
using log4net;
using Slf;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// プログラムのログ。Slf の ILogger を log4net に書く(出力先は App.config の log4net 設定)。
    /// </summary>
    public class ElvevioLogger : ILogger
    {
        /// <summary>
        /// Static, so every ElvevioLogger instance writes through the same log4net logger, named
        /// "Seikyu".
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("Seikyu");

        public void Debug(string format, params object[] args)
        {
            Log.Debug(Format(format, args));
        }

        public void Info(string format, params object[] args)
        {
            Log.Info(Format(format, args));
        }

        public void Warn(Exception exception, string format, params object[] args)
        {
            Log.Warn(Format(format, args), exception);
        }

        public void Error(Exception exception)
        {
            // A null exception is logged with an empty message instead of throwing.
            Log.Error(exception != null ? exception.Message : string.Empty, exception);
        }

        public void Error(string format, params object[] args)
        {
            Log.Error(Format(format, args));
        }

        public void Error(Exception exception, string format, params object[] args)
        {
            Log.Error(Format(format, args), exception);
        }

        public void Write(string message)
        {
            Log.Info(message);
        }

        /// <summary>引数が無ければ書式をそのまま使う(書式に波括弧があっても例外にしない)。</summary>
        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }
            // When arguments are given, a format whose braces do not match them makes
            // string.Format throw a FormatException.
            return string.Format(format, args);
        }
    }
}
