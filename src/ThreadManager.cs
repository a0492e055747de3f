/*
 * Creates the branch-line thread and the main-op thread lazily, once each, and registers them by
 * name. Each awake call queues a state change only when the thread's queue is empty, so repeated
 * calls do not stack up passes.
 */
using Com.Welrivex.Db;
using Com.Welrivex.Device;

namespace Com.Welrivex.Handler
{
    public class ThreadManager
    {
        private static BBmOpThread _bbmLength;
        private static MainOpThread _mainOp;

        public static void AwakeBbmLengthThread()
        {
            if (_bbmLength == null)
            {
                // 面玻 binds the thread to the TBm device; any other position binds it to BBm. The
                // choice is made only on first creation.
                if (SysParam.SysPosition == EmSysPosition.面玻)
                {
                    _bbmLength = new BBmOpThread(DeviceManager.Instance.TBm);
                    _bbmLength.Register("面玻镁板支线线程");
                }
                else
                {
                    _bbmLength = new BBmOpThread(DeviceManager.Instance.BBm);
                    _bbmLength.Register("底玻镁板支线线程");
                }
            }

            // A new pass is queued only when none is waiting.
            if (_bbmLength.SyncQueue.Count == 0)
            {
                _bbmLength.ChangeState(new object());
            }
        }

        public static void AwakeMainOpThread()
        {
            if (_mainOp == null)
            {
                _mainOp = new MainOpThread();
                _mainOp.Register("主线成型板记录线程");
            }

            if (_mainOp.SyncQueue.Count == 0)
            {
                _mainOp.ChangeState(new object());
            }
        }
    }
}
