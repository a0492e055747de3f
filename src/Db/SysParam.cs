/*
 * Global settings that any thread can read and change. They come from the settings file at start.
 * BmBaseDevice writes BBmLength, BBmWidth and BBmHeight to the PLC and compares the PLC values
 * with them.
 */
namespace Com.Welrivex.Db
{
    /// <summary>
    /// 系统参数，启动时由 ParamJsonRepo 从配置文件的 SysParam 节读入，长度单位均为 mm
    /// </summary>
    public static class SysParam
    {
        public static bool BBmStart { get; set; }

        public static EmSysRunModel SysRunModel { get; set; }

        /// <summary>
        /// Program uses this to choose between the main-op loop (主线, 封片) and a board device: 面玻
        /// uses TBm, every other position uses BBm.
        /// </summary>
        public static EmSysPosition SysPosition { get; set; }

        public static int ProductLength { get; set; }

        public static int ProductWidth { get; set; }

        public static int ProductInterval { get; set; }

        public static int BBmLength { get; set; }

        public static int BBmWidth { get; set; }

        public static int BBmHeight { get; set; }

        /// <summary>
        /// 上次切割计划留下的余料长度
        /// </summary>
        public static int BBmRemainLength { get; set; }

        public static int RemainBmmMinLength { get; set; }

        public static int BBmCutMinLength { get; set; }

        public static int BBmCapMaxLength { get; set; }

        public static int CompentCapFirstMaxLength { get; set; }

        public static int BBmLostSuperLength { get; set; }
    }
}
