namespace Com.Welrivex.Db
{
    /// <summary>
    /// 送料数据状态，仓储按数值大小比较状态
    /// </summary>
    public enum EmDbState
    {
        Wcinit = 0,
        Init = 1,
        Inging = 2,
        Sfinish = 3,
        Cinging = 4,
        Cfinish = 5
    }

    /// <summary>
    /// 订单批次状态
    /// </summary>
    public enum EmBatchState
    {
        Plan,
        ProdIng,
        Complete
    }

    /// <summary>
    /// 运行模式，Model2 按数据库批次和PLC生产数量运行
    /// </summary>
    public enum EmSysRunModel
    {
        Model1,
        Model2
    }

    /// <summary>
    /// 抓取方式
    /// </summary>
    public enum EmUseJqrCap
    {
        OnlyBBmCap,
        BBmAndTbmCap
    }

    /// <summary>
    /// 机位，Above 即底玻
    /// </summary>
    public enum EmSysPosition
    {
        主线,
        底玻,
        面玻,
        封片,
        Above = 底玻
    }
}
