/*
 * Target type for Batch.GetContnet. The use flags are ints, not bools, and the sizes are doubles,
 * unlike the int sizes in SysParam.
 */
namespace Com.Welrivex.Db
{
    /// <summary>
    /// 批次内容：是否使用底玻、面玻支线，以及两种镁板的尺寸
    /// </summary>
    public class BatchContent
    {
        public int UseBBmFlag { get; set; }

        public int UseTBmFlag { get; set; }

        public double BBmLength { get; set; }

        public double BBmWidth { get; set; }

        public double BBmHeight { get; set; }

        public double TBmLength { get; set; }

        public double TBmWidth { get; set; }

        public double TBmHeight { get; set; }
    }
}
