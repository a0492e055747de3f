// Stand-in for the outside Com.Common logging library, which cannot be had: one time-stamped
// console line per entry.
using System;

namespace Com.Common
{
    public static class LogHelper
    {
        public static void Info(string msg)
        {
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [信息] {msg}");
        }

        public static void Error(string msg)
        {
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [错误] {msg}");
        }
    }
}
