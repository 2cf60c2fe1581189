/*
 * Checks the message list and logger from XFrame.Data. A JMessages list keeps at most 100 entries
 * and renders them joined by CRLF. Each entry shows its description, its exception message or
 * both, separated by a space. A JLogger records errors into EMessages and leaves debug output out.
 */
using System;
using System.Linq;
using XFrame.Data;
using Xunit;

namespace Security.Tests
{
    public class MessageTests
    {
        [Fact]
        public void AtMostHundredMessagesAreKeptOldestDropped()
        {
            var messages = new JMessages();
            for (var i = 0; i < 105; i++)
            {
                messages.Add("m" + i);
            }

            Assert.Equal(100, messages.Count);
            // 105 adds minus the 100 kept means m0 through m4 were dropped, so m5 is the oldest
            // entry left.
            Assert.Equal("m5", messages.First().ToString());
            Assert.StartsWith("m5\r\nm6\r\n", messages.ToString());
            Assert.EndsWith("\r\nm104", messages.ToString());

            // Adding the list to itself still stops at 100, so the cap holds for bulk adds too.
            messages.AddRange(messages);
            Assert.Equal(100, messages.Count);
            messages.Clear();
            Assert.Equal(string.Empty, messages.ToString());
        }

        [Fact]
        public void MessageShowsDescriptionAndExceptionEitherOfWhichMayBeMissing()
        {
            var messages = new JMessages();
            messages.Add("description");
            messages.Add(new Exception("failure"));
            messages.Add("description", new Exception("failure"));

            Assert.Equal("description\r\nfailure\r\ndescription failure", messages.ToString());
        }

        [Fact]
        public void LoggerKeepsErrorsButNotDebugMessages()
        {
            var logger = new JLogger(typeof(MessageTests));
            // Only the message and the exception text appear in the record; the source argument
            // does not show.
            logger.Error("source", "message", new Exception("one"));
            logger.Error(new Exception("two"));
            logger.Error("three", null);
            logger.Debug("source", "debug", null);

            Assert.Equal("message one\r\ntwo\r\nthree", logger.EMessages.ToString());
            logger.Clear();
            Assert.Empty(logger.EMessages);
            Assert.Same(JLogger.Current, JLogger.Current);
        }
    }
}
