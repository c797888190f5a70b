/*
 * Six ordered severities, from DEBUG to FATAL. The remaining names are aliases that share those
 * values.
 */
namespace AlreVan.GameCommon {
    public enum LogLevel {
        DEBUG,
        INFO,
        FEATURE_SPECIFIC,
        WARNING,
        ERROR,
        FATAL,
        Verbose = DEBUG, Full = DEBUG, Info = INFO, Information = INFO,
        DebugWarning = WARNING, Error = ERROR, Fatal = FATAL
    }
}
