// Stand-in for the Slf (Simple Logging Facade) library's ILogger, which is not served.
// Only the members the program calls; the program's own ElvevioLogger implements it over log4net.
using System;

namespace Slf
{
    /// <summary>
    /// A logger the program writes its messages to.
    /// </summary>
    public interface ILogger
    {
        void Debug(string format, params object[] args);

        void Info(string format, params object[] args);

        void Warn(Exception exception, string format, params object[] args);

        void Error(Exception exception);

        void Error(string format, params object[] args);

        void Error(Exception exception, string format, params object[] args);

        void Write(string message);
    }
}
