/*
 * Records errors into a JMessages list and writes errors and debug lines to
 * System.Diagnostics.Trace, each line prefixed by the owner type's full name. Errors go to both
 * places, while Debug only writes to Trace.
 */
using System;
using System.Diagnostics;

namespace XFrame.Data
{
    /// <summary>
    /// 日志: 错误记入消息列表, 错误及调试信息写入 Trace
    /// </summary>
    public class JLogger
    {
        /// <summary>
        /// Shared logger whose owner is JLogger itself, so its Trace lines start with
        /// XFrame.Data.JLogger.
        /// </summary>
        private static readonly JLogger _current = new JLogger(typeof(JLogger));

        /// <summary>
        /// 共用的日志对象
        /// </summary>
        public static JLogger Current
        {
            get { return _current; }
        }

        private readonly Type _owner;
        /// <summary>
        /// Messages accumulate until Clear is called; the list belongs to this logger, so the
        /// shared Current instance collects errors from every caller.
        /// </summary>
        private readonly JMessages _eMessages = new JMessages();

        public JLogger(Type owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// 错误消息列表
        /// </summary>
        public JMessages EMessages
        {
            get { return _eMessages; }
        }

        public void Clear()
        {
            _eMessages.Clear();
        }

        public void Error(string source, string message, Exception exception)
        {
            _eMessages.Add(message, exception);
            Write("Error", source, message, exception);
        }

        public void Error(Exception exception)
        {
            _eMessages.Add(exception);
            Write("Error", string.Empty, string.Empty, exception);
        }

        public void Error(string message, Exception exception)
        {
            Error(string.Empty, message, exception);
        }

        public void Debug(string source, string message, Exception exception)
        {
            Write("Debug", source, message, exception);
        }

        private void Write(string category, string source, string message, Exception exception)
        {
            // Fields are space-joined with only the exception's Message, e.g. Error("Save",
            // "failed", ex) on Current writes "XFrame.Data.JLogger Save failed " followed by
            // ex.Message under category Error.
            Trace.WriteLine(string.Format("{0} {1} {2} {3}", _owner.FullName, source, message,
                                          exception == null ? string.Empty : exception.Message), category);
        }
    }
}
