/*
 * Immutable pair of an optional description and an optional exception, rendered by ToString as one
 * line of text.
 */
using System;
using XFrame.Util;

namespace XFrame.Data
{
    /// <summary>
    /// 消息 (描述及异常)
    /// </summary>
    public class JMessage
    {
        private readonly string _description;
        private readonly Exception _exception;

        public JMessage(string description) : this(description, null)
        {
        }

        public JMessage(Exception exception) : this(null, exception)
        {
        }

        public JMessage(string description, Exception exception)
        {
            _description = description;
            _exception = exception;
        }

        /// <summary>
        /// 描述及异常信息, 任一可为空
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // With both present they are space-joined, e.g. description "Save failed" and
            // exception message "timeout" give "Save failed timeout"; with neither, the result is
            // an empty string.
            if (_exception == null)
            {
                return _v.IsEmpty(_description) ? string.Empty : _description;
            }
            return _v.IsEmpty(_description) ? _exception.Message : _description + " " + _exception.Message;
        }
    }
}
