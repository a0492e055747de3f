using System.Collections.Generic;
using Com.Welrivex.Db;

namespace Com.Welrivex.Handler
{
    internal interface IBBmSlRepo
    {
        /// <summary>
        /// CreateSlData compares this with the PLC product count to decide whether a new feed row
        /// is due.
        /// </summary>
        int HaveProductCount();

        bool HaveNotFinishTask();

        bool IsNeedCreateData();


        /// <summary>
        /// 抓板请求查询待抓板，过滤条件，0=待抓板 ，状态加上抓板批次Id，考虑是否有IsCutLine为true的数据，有的话只读一条，没有的则读20条
        /// </summary>
        /// <returns></returns>
        List<WriteSlVm> GetSlVmByWaitCap();


        /// <summary>
        /// 送料前请求查询单行数据，状态过滤：1=送料请求
        /// </summary>
        /// <returns></returns>
        WriteSlVm GetSlVmByInit();

        /// <summary>
        /// 送料中的状态读一条
        /// </summary>
        /// <returns></returns>
        WriteSlVm GetSlVmBySlIng();
        /// <summary>
        /// 历史的写法，由于之前plc没有区分三块切割的玻璃，所以需要批量同步
        /// 批量同步批次号，用的SlStateEnum,InitState 的状态，存储到对应Bm_SlInfoVm的CapBatchId属性
        /// 现在Bm_SlInfoVm的CapBatchId属性没在用
        /// 这个Batch 是否关联Db.Bm_SlInfoVm的Id
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        bool UpdateInitById(List<long> ids);

        /// <summary>
        /// Moves a row from waiting-for-feed to feeding; called after the feed data is written, and
        /// the request reply is set only when this returns true.
        /// </summary>
        bool UpdateSlIngById(long id);

        /// <summary>
        /// Marks the feeding row finished; the finish step acknowledges only when this returns
        /// true.
        /// </summary>
        bool UpdateSlFinishById(long id);

        /// <summary>
        /// 构建送料数据
        /// </summary>
        void AddSlData();
    }
}
