/*
 * Keeps a static log file path with a built-in default and can truncate that file.
 */
using System.IO;


namespace FenmeFen.Logger
{
    class BIT_Logger
    {
        private static string __log_file_path = @"c:\MileStoneLog\2016_logs.txt";

        public static string filePath
        {
            get { return __log_file_path; }
            // Empty strings are ignored, so setting "" keeps the previous path. A null value
            // throws a NullReferenceException when .Length is read.
            set 
            { 
              if(value.Length > 0)
              {
                __log_file_path = value;
              }
            }
        }


        public static void flush()
        {
            // WriteAllText with an empty string creates the file or overwrites it, leaving it
            // empty. It throws if the folder in the path does not exist.
            System.IO.File.WriteAllText(filePath, string.Empty);
        }

        public static void Log(string msg)
        {
        }

    }
}
