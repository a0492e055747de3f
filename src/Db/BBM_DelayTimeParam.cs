namespace Com.Welrivex.Db
{
    /// <summary>
    /// 配置项 BBM_DelayTime_Key：主线出板后到支线生成数据、封片放行的延时
    /// </summary>
    public class BBM_DelayTimeParam
    {
        /// <summary>
        /// 延时，秒
        /// </summary>
        public double DelayTime { get; set; }
    }
}
