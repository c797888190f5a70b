using System;
using System.IO;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Writes debugging information to a log file, or to the console window if the log file can not be opened.
    /// <para />
    /// Logging only takes effect while running in development mode. Call close() once the application is done, to close the file handle and flush the output buffer.
    /// </summary>
    public static class Logger
    {
        #region Fields and Initialization
        private static bool isOpen = false;

        private static bool consoleMode = false;

        private static bool isRunningAsDevelopment = false;

        private static String LOG_FILE_PREFIX = "logFile";

        private static String LOG_FILE_SUFFIX = ".log";

        private static bool USE_SINGLE_FILE = true;

        private static bool APPEND_IF_SINGLE_FILE = false;

        private static LogLevel minLevelToLog = LogLevel.DEBUG;

        private static LogLevel minLevelToFlush = LogLevel.DEBUG;

        private static int LEVEL_COLUMN_WIDTH = 7;

        static StreamWriter textOut;

        /// <summary>
        /// Opens the log file. If USE_SINGLE_FILE is set, the file is named LOG_FILE_PREFIX + LOG_FILE_SUFFIX and is appended to if APPEND_IF_SINGLE_FILE is set, otherwise overwritten.
        /// If USE_SINGLE_FILE is not set, a new timestamped file is created having the format:<para />
        /// LOG_FILE_PREFIX + "_" + {yyyyMMdd_HHmmssff} + LOG_FILE_SUFFIX
        /// <para />
        /// If the file can not be opened, output goes to the console instead.
        /// </summary>
        public static void open()
        {
            // isRunningAsDevelopment is initialized to false and never assigned here, so
            // open() does nothing unless that field is set elsewhere.
            if (isRunningAsDevelopment)
            {
                try
                {
                    String _fileName;
                    if (USE_SINGLE_FILE)
                    {
                        _fileName = LOG_FILE_PREFIX + LOG_FILE_SUFFIX;
                        // Append keeps earlier runs' output in the single file; Create truncates
                        // it on every open.
                        FileMode fileMode = (APPEND_IF_SINGLE_FILE ? FileMode.Append : FileMode.Create);
                        textOut = new StreamWriter(new FileStream(_fileName, fileMode, FileAccess.Write));
                    }
                    else
                    {
                        // The hundredths-of-a-second stamp keeps two runs started in the same
                        // second from sharing a file name.
                        String TIMESTAMP = DateTime.Now.ToString("yyyyMMdd_HHmmssff");
                        _fileName = LOG_FILE_PREFIX + "_" + TIMESTAMP + LOG_FILE_SUFFIX;
                        textOut = new StreamWriter(new FileStream(_fileName, FileMode.Create, FileAccess.Write));
                    }
                    isOpen = true;
                }
                catch (IOException e)
                {
                    // Only IOException triggers the console fallback; any other exception from
                    // opening the file propagates to the caller.
                    Console.WriteLine(e);
                    consoleMode = true;
                    // isOpen is set here as well, so later log calls write to the console instead
                    // of retrying open() every time.
                    isOpen = true;
                }
            }
        }

        /// <summary>
        /// Writes the message to the log file (or to the console) if logIfTrue is set.
        /// </summary>
        /// <param name='message'>
        /// The contents of the log message
        /// </param>
        public static void log(Boolean logIfTrue, String message)
        {
            if (logIfTrue)
            {
                log(message);
            }
        }
        #endregion

        #region Practical Methods
        public static void setLoggingLevel(LogLevel minimumLevel)
        {
            minLevelToLog = minimumLevel;
        }

        public static void setFlushLevel(LogLevel minimumLevel)
        {
            minLevelToFlush = minimumLevel;
        }

        public static void close()
        {
            if (isOpen)
            {
                // In console mode textOut may never have been assigned, and there is no file to
                // close.
                if (!consoleMode)
                {
                    textOut.Close();
                }
                isOpen = false;
            }
        }

        public static void flush()
        {
            // Nothing is buffered in console mode, so there is nothing to flush.
            if (isOpen && (!consoleMode))
            {
                textOut.Flush();
            }
        }

        public static void log(LogLevel logLevel, String message)
        {
            // Levels compare by enum order, so a message is written only when its level is at or
            // above the configured minimum.
            if (logLevel >= minLevelToLog)
            {
                log(strWidth(logLevel.ToString(), LEVEL_COLUMN_WIDTH) + ": " + message);
            }
            // Flushing is checked separately, so a message below the log level can still force a
            // flush of earlier output.
            if (logLevel >= minLevelToFlush)
            {
                flush();
            }
        }

        private static void log(String message)
        {
            // Opens lazily on the first message, so callers need not call open() first.
            if (!isOpen && isRunningAsDevelopment)
            {
                open();
            }
            if (isOpen)
            {
                if (consoleMode)
                {
                    Console.WriteLine(DateTime.Now.ToString("yyyyMMdd_HH:mm:ss.fff") + " " + message);
                }
                else
                {
                    textOut.WriteLine(DateTime.Now.ToString("yyyyMMdd_HH:mm:ss.fff") + " " + message);
                }
            }
        }

        /// <summary>
        /// Given a string and a desired max or min width in chars, either crops or right-pads the string to the desired width.
        /// <para />
        /// Ex: "abcdef" cropped to 3-chars becomes "abc". "abcdef" cropped to 7-chars becomes "abcdef ". "abcdef" cropped to 0-chars becomes "".
        /// </summary>
        public static String strWidth(String input, int widthInChars)
        {
            // Longer level names are cut to the column width and shorter ones padded, so the ':'
            // separator lines up, e.g. "DEBUG" becomes "DEBUG  ".
            if (input.Length > widthInChars)
            {
                input = input.Substring(0, widthInChars);
            }
            while (input.Length < widthInChars)
            {
                input = input + " ";
            }
            return input;
        }
        #endregion
    }
}
