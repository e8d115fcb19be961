/*
 * Tests verify_machine against the shared activation path. With no file it must give the
 * not-activated message, neither empty nor "cannot verify". With a plain-text file it must give
 * "cannot verify". The test requires that no activation file already exists and deletes its own
 * file afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace 气体监测上位机.Tests
{
    public class active_tests
    {
        private static readonly string activation_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString() + "\\home-json.json";

        [Fact]
        public void verify_machine_refuses_without_activation_file_and_cannot_verify_garbage()
        {
            Assert.False(File.Exists(activation_path), "an activation file is already present: " + activation_path);
            Assert.NotEqual("", new active().verify_machine());
            Assert.NotEqual("无法验证,请尝试重新激活！", new active().verify_machine());
            try
            {
                // This text is not Base64, so DecryptDES throws and verify_machine's catch returns
                // the message.
                File.WriteAllText(activation_path, "not an activation file");
                Assert.Equal("无法验证,请尝试重新激活！", new active().verify_machine());
            }
            finally
            {
                File.Delete(activation_path);
            }
        }
    }
}
