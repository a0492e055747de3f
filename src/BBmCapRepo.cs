/*
 * Reads and updates the BBmOp rows that make up picks, keyed by CapId, for BBmCapHandle. A pick is
 * offered to the PLC only when all its rows have finished feeding. Rows then move to Cinging
 * (picking) and on to Cfinish, and these updates only ever raise a row's state. Inconsistent data,
 * such as several picking CapIds, is written to the device's CurCapLog and gives null.
 */
using Com.Welrivex.Db;
using Com.Welrivex.Device;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 底玻镁板支线，数据管理
    /// </summary>
    internal class BBmCapRepo
    {


        public WriteCapVm GetCapVmByInit()
        {
            // A pick already in picking state is chosen before any fed rows, so a pick whose reply
            // was never set is sent again.
            int state = Convert.ToInt32(EmDbState.Cinging);
            var cInitList = DbManager.BBmOp.GetByState(state);
            if (cInitList == null || cInitList.Count == 0)
            {
                state = Convert.ToInt32(EmDbState.Sfinish);
                cInitList = DbManager.BBmOp.GetByState(state);
                if (cInitList == null || cInitList.Count == 0)
                {
                    return null;
                }
            }
            if (state == Convert.ToInt32(EmDbState.Cinging))
            {
                var capIDs = cInitList.Select(x => x.CapId).Distinct().ToList();
                // Two picking CapIds at once cannot be resolved here, so nothing is sent until the
                // data is corrected.
                if (capIDs.Count > 1)
                {
                    DeviceManager.Instance.BBm.Cap.CurCapLog = "已收到抓取请求数据，但存在多条capId不同,状态为抓取中的数据，请确认其中是否有已抓取完成的数据。";
                    return null;
                }
            }
            var first = cInitList.First();
            var allList = DbManager.BBmOp.GetListByCapId(first.CapId);
            // States are compared as ints, so every row of the chosen CapId must be at or past
            // Sfinish; a single row still feeding blocks the whole pick.
            if (!allList.All(x => x.State >= Convert.ToInt32(EmDbState.Sfinish)))
            {
                DeviceManager.Instance.BBm.Cap.CurCapLog = $"已收到抓取请求数据，但capId:{first.CapId}的板料为全部送料完成。";
                return null;
            }
            // Convert.ToInt16 throws OverflowException for values above 32767; the caller catches
            // it and logs it.
            return new WriteCapVm
            {
                CapId = Convert.ToInt16(first.CapId),
                Count = Convert.ToInt16(first.CapCount),
                Length = first.CompentLength,
                State = first.State
            };
        }





        /// <summary>
        /// Used for the finish flag, so only CapId is filled, taken from the single picking pick.
        /// </summary>
        public WriteCapVm GetCapVmByCapIng()
        {
            int state = Convert.ToInt32(EmDbState.Cinging);
            var cIngList = DbManager.BBmOp.GetByState(state);
            if (cIngList == null || cIngList.Count == 0)
            {
                return null;
            }
            var capIDs = cIngList.Select(x => x.CapId).Distinct().ToList();
            if (capIDs.Count > 1)
            {
                DeviceManager.Instance.BBm.Cap.CurCapLog = "已收到抓取完成标志，但存在多条capId不同,状态为抓取中的数据，请确认其中是否有已抓取完成的数据。";
                return null;
            }
            var first = cIngList.First();
            return new WriteCapVm
            {
                CapId = Convert.ToInt16(first.CapId)
            };
        }

        /// <summary>
        /// Raises to Cinging only the rows below that state and leaves later rows alone; returns
        /// false when the CapId has no rows, true when nothing needs changing, otherwise the result
        /// of the batch update.
        /// </summary>
        public bool UpdateCapIng(int capId)
        {
            var capList = DbManager.BBmOp.GetListByCapId(capId);
            if (capList == null || capList.Count == 0)
            {
                return false;
            }

            List<long> ids = new List<long>(capList.Count);
            int state = Convert.ToInt32(EmDbState.Cinging);
            foreach (var item in capList)
            {
                if (item.State < state)
                {
                    ids.Add(item.Id);
                }
            }
            if (ids.Count <= 0)
            {
                return true;
            }

            return DbManager.BBmOp.UpdateStateByIds(ids, state);
        }


        /// <summary>
        /// Follows the same rule as UpdateCapIng, with Cfinish as the target state.
        /// </summary>
        public bool UpdateCapFinish(int capId)
        {
            var capList = DbManager.BBmOp.GetListByCapId(capId);
            if (capList == null || capList.Count == 0)
            {
                return false;
            }
            
            List<long> ids = new List<long>(capList.Count);
            int state = Convert.ToInt32(EmDbState.Cfinish);
            foreach (var item in capList)
            {
                if (item.State < state)
                {
                    ids.Add(item.Id);
                }
            }
            if (ids.Count <= 0)
            {
                return true;
            }
            return DbManager.BBmOp.UpdateStateByIds(ids, state);
        }
    }
}
