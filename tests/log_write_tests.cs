/*
 * Logs an exception with a unique message and expects that message in Log\yyyyMMdd.log under the
 * working directory, with month and day zero-padded to two digits.
 */
using System;
using System.IO;
using Xunit;

namespace 气体监测上位机.Tests
{
    public class log_write_tests
    {
        [Fact]
        public void LogWrite_puts_the_message_into_todays_zero_padded_file()
        {
            string message = "log test " + Guid.NewGuid();
            log_write.LogWrite(new InvalidOperationException(message));
            string path = "Log\\" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            Assert.Contains(message, File.ReadAllText(path));
        }
    }
}
