using System;
using Xamarin.Forms;

namespace Framework.Utils
{
    /// <summary>
    /// 定时器: 每隔 interval 在主线程执行一次 callback, 直到 Stop
    /// (基于 Device.StartTimer)
    /// </summary>
    public class Timer
    {
        readonly TimeSpan interval;
        readonly Action callback;
        bool isRunning;
        //每次 Start 换一个序号, 旧的定时回调看到序号变了就结束
        int generation;

        public Timer(TimeSpan interval, Action callback)
        {
            this.interval = interval;
            this.callback = callback;
        }

        /// <summary>
        /// 是否在运行
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning; }
        }

        /// <summary>
        /// 开始 (已在运行时不重复开始)
        /// </summary>
        public void Start()
        {
            if (isRunning)
                return;
            isRunning = true;
            var current = ++generation;
            Device.StartTimer(interval, () =>
            {
                if (!isRunning || current != generation)
                    return false;
                callback?.Invoke();
                return isRunning && current == generation;
            });
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            isRunning = false;
        }
    }
}
