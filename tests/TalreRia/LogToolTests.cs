using System;
using System.IO;
using System.Linq;
using TalreRia;
using Xunit;

namespace Security.Tests.TalreRia
{
    // LogTool's log.
    [Collection("TalreRia")]
    public class LogToolTests
    {
        [Fact]
        public void LogTool_AppendsMessagesAndInnerExceptions()
        {
            string marker = Guid.NewGuid().ToString("N");

            Assert.True(LogTool.Log("message " + marker));
            LogTool.Log(new InvalidOperationException("outer " + marker, new IOException("inner " + marker)));

            string[] log = File.ReadAllLines(LogTool.GetCurrLogFile()).Where(l => l.Contains(marker)).ToArray();
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\]\[LogTool_AppendsMessagesAndInnerExceptions\]\[\d+\]: message ", log[0]);
            Assert.EndsWith("ERROR: [outer " + marker + "] ", log[1]);
            Assert.EndsWith("ERROR: [inner " + marker + "] ", log[2]);
        }
    }
}
