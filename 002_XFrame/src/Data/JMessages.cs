/*
 * Keeps a thread-safe first-in, first-out log of at most 100 JMessage entries, dropping the oldest
 * when full. Each overload wraps its input in a JMessage and goes through the single-message Add,
 * so the cap applies to every path, AddRange included; ToString renders the kept messages one per
 * line.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using XFrame.Json;
using XFrame.Util;

namespace XFrame.Data
{
    /// <summary>
    /// 消息列表
    /// </summary>
    public class JMessages : ConcurrentQueue<JMessage>
    {
        /// <summary>
        /// 追加一个消息
        /// </summary>
        /// <param name="message"></param>
        public void Add(JMessage message)
        {
            // Oldest entries are removed until fewer than 100 remain, so a full queue of 100 drops
            // one and is back at 100 after the Enqueue.
            while (Count >= 100)
            {
                JMessage dump;

                TryDequeue(out dump);
            }

            Enqueue(message);
        }

        /// <summary>
        /// 追加一个描述
        /// </summary>
        /// <param name="description"></param>
        public void Add(string description)
        {
            Add(new JMessage(description));
        }

        /// <summary>
        /// 追加一个异常
        /// </summary>
        /// <param name="exception"></param>
        public void Add(Exception exception)
        {
            Add(new JMessage(exception));
        }

        /// <summary>
        /// 追加一个描述及异常
        /// </summary>
        /// <param name="description"></param>
        /// <param name="exception"></param>
        public void Add(string description, Exception exception)
        {
            Add(new JMessage(description, exception));
        }

        /// <summary>
        /// 追加一组消息
        /// </summary>
        /// <param name="messages"></param>
        public void AddRange(JMessages messages)
        {
            if (messages == null || messages.Count == 0 || this == messages)
            {
                return;
            }

            // ToList takes a snapshot first, and every item goes through Add, so merging 150
            // messages leaves only the last 100 of them.
            messages.ToList().ForEach(message => Add(message));
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            JMessage dump;

            while (TryDequeue(out dump)) { }
        }
        
        /// <summary>
        /// 获取所有消息的描述
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each message is prefixed with CRLF, so messages a and b give "\r\na\r\nb"; the
            // leading separator is cut below to give "a\r\nb", while an empty queue yields an
            // empty string.
            var str = this.Aggregate(string.Empty, (current, message) => current + string.Format("{0}{1}", "\r\n", message));

            if (str.Length > 0)
            {
                str = str.Substring("\r\n".Length);
            }

            return str;
        }
    }
}
