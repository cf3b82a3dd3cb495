/*
 * Converts a level name to an NLog level and applies a level to every rule of the active NLog
 * configuration.
 */
using NLog;
using NLog.Config;
using LogLevel = NLog.LogLevel;

namespace BRIMERIO.Extensions;

public static class NLogLoggerExtension
{
    public static LogLevel FromString(this string level)
    {
        // Matching is exact and case-sensitive; "Warning" maps to Warn, and anything else, such as
        // "warning" or "Fatal", falls back to Info.
        return level switch
        {
            "Trace" => LogLevel.Trace,
            "Debug" => LogLevel.Debug,
            "Info" => LogLevel.Info,
            "Warning" => LogLevel.Warn,
            "Error" => LogLevel.Error,
            _ => LogLevel.Info
        };
    }

    public static void UpdateLogLevel(this LogLevel logLevel)
    {
        var loggingConfig = LogManager.Configuration;
        if (loggingConfig is not null)
        {
            foreach (var rule in loggingConfig.LoggingRules)
            {
                // Each rule is enabled from the given level up to Fatal, so Warn keeps Warn, Error
                // and Fatal on. The reconfig call below then applies this to loggers already
                // created.
                rule.SetLoggingLevels(logLevel, LogLevel.Fatal);
            }
        }

        LogManager.ReconfigExistingLoggers();
    }
}
