/*
 * Entry point. It loads settings from the first argument, or from appsettings.json beside the
 * program, sets up the database from the ConnectionString key and starts the console that plays
 * the PLC. It then loops forever: each pass wakes either the main-op thread or the board-length
 * thread, depending on the position, and prints the device's log and data texts when they change.
 */
using System;
using System.IO;
using System.Threading;
using Com.Common;
using Com.Toolkit.Plc;
using Com.Welrivex.Db;
using Com.Welrivex.Device;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 启动：读配置，建表，开 PLC 控制台，约每 200 ms 唤醒本机位的线程并显示状态
    /// </summary>
    internal class Program
    {
        private static void Main(string[] args)
        {
            var settingsPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            ParamJsonRepo.Load(settingsPath);
            DbManager.Init(ParamJsonRepo.GetValue<string>("ConnectionString"));
            PlcStandIn.StartConsole();
            LogHelper.Info($"{SysParam.SysPosition}机位已启动，运行模式：{SysParam.SysRunModel}");

            var isMainOp = SysParam.SysPosition == EmSysPosition.主线 || SysParam.SysPosition == EmSysPosition.封片;
            // Every position except 面玻, including 主线 and 封片, uses BBm for the displayed texts.
            var device = SysParam.SysPosition == EmSysPosition.面玻 ? DeviceManager.Instance.TBm : DeviceManager.Instance.BBm;
            // Last printed text for each slot: feed log, feed data, pick log, pick data. Face
            // glass has no Cap, so its two pick slots stay null.
            var shownTexts = new string[4];
            while (true)
            {
                if (isMainOp)
                {
                    ThreadManager.AwakeMainOpThread();
                }
                else
                {
                    ThreadManager.AwakeBbmLengthThread();
                }

                var texts = new[] { device.SL.CurSlLog, device.SL.CurSlData, device.Cap?.CurCapLog, device.Cap?.CurCapData };
                for (var i = 0; i < texts.Length; i++)
                {
                    // 只显示变化后的非空内容
                    if (!string.IsNullOrEmpty(texts[i]) && texts[i] != shownTexts[i])
                    {
                        shownTexts[i] = texts[i];
                        LogHelper.Info(texts[i]);
                    }
                }
                Thread.Sleep(200);
            }
        }
    }
}
