// Stand-in for the PLC and its OPC UA connection, a device that cannot be had here: node values
// are kept in memory, each write the program makes is printed, and the console plays the PLC.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;

namespace Com.Toolkit.Plc
{
    public static class PlcStandIn
    {
        private static readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// While false every write fails, as over a dropped connection.
        /// </summary>
        public static bool Connected { get; set; } = true;

        /// <summary>
        /// A node never written reads as the type's default.
        /// </summary>
        public static T Read<T>(string nodeId)
        {
            if (!_values.TryGetValue(nodeId, out var value))
            {
                return default;
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A write of the program, printed as NODE = VALUE.
        /// </summary>
        public static bool Write(string nodeId, object value)
        {
            if (!Connected)
            {
                return false;
            }
            _values[nodeId] = value;
            Console.WriteLine($"{nodeId} = {value}");
            return true;
        }

        /// <summary>
        /// Sets a node as the PLC would, from a line NODE=VALUE split at the last '='.
        /// </summary>
        public static bool SetFromLine(string line)
        {
            var at = line.LastIndexOf('=');
            if (at <= 0)
            {
                return false;
            }
            _values[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
            return true;
        }

        /// <summary>
        /// Reads NODE=VALUE lines from the console on a background thread.
        /// </summary>
        public static void StartConsole()
        {
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (!SetFromLine(line))
                    {
                        Console.WriteLine("格式：NODE=VALUE");
                    }
                }
            }) { Name = "PLC控制台", IsBackground = true }.Start();
        }
    }
}
