/*
 * Keeps one timeout entry per message name and advances every entry by the milliseconds passed to
 * update each frame. When an entry's accumulated time reaches its interval, its handler runs and
 * then either removes the entry or starts counting again. Since handlers may change the
 * dictionary, update walks a copy and checks that each entry is still the one registered under its
 * name.
 */
using System.Collections.Generic;

namespace GameBase
{
    // 网络计时器：按消息名登记超时处理，每帧由 update 推进。
    // 处理函数可以在回调中 clear/unregisterMsg/registerMsg。
    public class TNetTimer
    {
        // 超时处理。mustRemove 设为 true 则只触发一次，false 则每隔 ms 毫秒再触发。
        public delegate void TTimeOutProc(string msgId, out bool mustRemove);

        private class TTimerItem
        {
            public string msgId;
            public TTimeOutProc proc;
            public int msInterval;
            public long msElapsed;
        }

        private Dictionary<string, TTimerItem> m_Items = new Dictionary<string, TTimerItem>();

        public TNetTimer()
        {
        }

        // 登记（或重新登记）一个超时处理。
        public void registerMsg(string msgId, TTimeOutProc proc, int ms)
        {
            if (null == msgId || null == proc)
            {
                return;
            }
            TTimerItem item = new TTimerItem();
            item.msgId = msgId;
            item.proc = proc;
            item.msInterval = ms;
            item.msElapsed = 0;
            // Registering a name that already exists replaces its entry and restarts its count
            // from zero.
            m_Items[msgId] = item;
        }

        public void unregisterMsg(string msgId)
        {
            if (null != msgId)
            {
                m_Items.Remove(msgId);
            }
        }

        public void clear()
        {
            m_Items.Clear();
        }

        public void update(long msElapsed)
        {
            if (m_Items.Count == 0)
            {
                return;
            }
            // Iterating over a snapshot lets handlers add or remove entries without breaking the
            // loop.
            List<TTimerItem> items = new List<TTimerItem>(m_Items.Values);
            foreach (TTimerItem item in items)
            {
                TTimerItem curItem;
                // 前面的回调可能已清除或替换了这一项。
                if (!m_Items.TryGetValue(item.msgId, out curItem) || !object.ReferenceEquals(curItem, item))
                {
                    continue;
                }
                item.msElapsed += msElapsed;
                if (item.msElapsed >= item.msInterval)
                {
                    // The count is reset rather than reduced, so any overshoot is dropped: with an
                    // interval of 100 and steps of 60, it fires at 120 and again at 240.
                    item.msElapsed = 0;
                    bool mustRemove = true;
                    item.proc(item.msgId, out mustRemove);
                    // The entry is removed only if it is still the one registered, so an entry the
                    // handler registered again under the same name survives.
                    if (mustRemove &&
                        m_Items.TryGetValue(item.msgId, out curItem) && object.ReferenceEquals(curItem, item))
                    {
                        m_Items.Remove(item.msgId);
                    }
                }
            }
        }
    }
}
