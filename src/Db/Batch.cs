/*
 * Order batch row from the Batch table. GetContnet parses the Content JSON into BatchContent with
 * default System.Text.Json options, so property names must match exactly, case included.
 */
using System.Text.Json;

namespace Com.Welrivex.Db
{
    /// <summary>
    /// 订单批次
    /// </summary>
    public class Batch
    {
        public long Id { get; set; }

        public int ProductLength { get; set; }

        public int ProductWidth { get; set; }

        public int State { get; set; }

        /// <summary>
        /// 批次内容，JSON 文本
        /// </summary>
        public string Content { get; set; }

        public BatchContent GetContnet()
        {
            return JsonSerializer.Deserialize<BatchContent>(Content);
        }
    }
}
