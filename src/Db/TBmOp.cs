namespace Com.Welrivex.Db
{
    /// <summary>
    /// 面玻镁板送料数据，列同底玻，存于自己的表
    /// </summary>
    public class TBmOp : BBmOp
    {
    }
}
