// Stand-in for MvvmCross's log: IMvxLog written to the console.
using System;

namespace MvvmCross.Logging
{
    public enum MvxLogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public interface IMvxLog
    {
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    public class ConsoleMvxLog : IMvxLog
    {
        public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
        {
            if (messageFunc != null)
                Console.WriteLine($"[{logLevel}] {string.Format(messageFunc(), formatParameters)} {exception?.Message}");
            return true;
        }
    }
}
