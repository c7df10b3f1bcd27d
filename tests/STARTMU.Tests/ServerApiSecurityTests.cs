using System;
using System.Collections.Concurrent;
using System.Text;
using START_MU;
using Xunit;

namespace STARTMU.Tests
{
    public class ServerApiSecurityTests
    {
        [Fact]
        public void RateLimit_FixedWindowPerIp()
        {
            var limits = new ConcurrentDictionary<string, ServerApiSecurity.RateLimitState>();
            // Limit 3 per window. Three calls pass, the fourth fails, and another IP keeps its own
            // count.
            for (int i = 0; i < 3; i++)
                Assert.True(ServerApiSecurity.TryConsumeRateLimit(limits, "1.2.3.4", 3, TimeSpan.FromMinutes(1)));
            Assert.False(ServerApiSecurity.TryConsumeRateLimit(limits, "1.2.3.4", 3, TimeSpan.FromMinutes(1)));
            Assert.True(ServerApiSecurity.TryConsumeRateLimit(limits, "5.6.7.8", 3, TimeSpan.FromMinutes(1)));

            // Moving the window start two minutes back, past the one-minute window, starts a fresh
            // count without waiting.
            limits["1.2.3.4"].WindowStartUtc = DateTime.UtcNow.AddMinutes(-2);
            Assert.True(ServerApiSecurity.TryConsumeRateLimit(limits, "1.2.3.4", 3, TimeSpan.FromMinutes(1)));
        }

        [Fact]
        public void PacketChecks_RefuseWhatTheRulesForbid()
        {
            byte[] line = Encoding.ASCII.GetBytes("HELLO|123\r\n");
            Assert.True(ServerApiSecurity.IsValidTcpPacketSize(line, 64));
            // "HELLO|123\r\n" is 11 bytes. It fits 64 but not 4, and an empty packet is refused at
            // any limit.
            Assert.False(ServerApiSecurity.IsValidTcpPacketSize(line, 4));
            Assert.False(ServerApiSecurity.IsValidTcpPacketSize(new byte[0], 64));
            Assert.True(ServerApiSecurity.IsSafeAsciiPacket(line));
            Assert.False(ServerApiSecurity.IsSafeAsciiPacket(new byte[] { 65, 0, 66 }));
            // "é" is two UTF-8 bytes above 0x7F, so it is not ASCII.
            Assert.False(ServerApiSecurity.IsSafeAsciiPacket(Encoding.UTF8.GetBytes("é")));

            Assert.True(ServerApiSecurity.IsValidHexPayload("0aFF", 8));
            // An odd digit count is refused. "0a0a0a0a0a" is 10 characters, over the 8 limit, so
            // the limit counts characters, not bytes.
            Assert.False(ServerApiSecurity.IsValidHexPayload("0aF", 8));
            Assert.False(ServerApiSecurity.IsValidHexPayload("zz", 8));
            Assert.False(ServerApiSecurity.IsValidHexPayload("0a0a0a0a0a", 8));

            Assert.True(ServerApiSecurity.IsValidPid("4242"));
            Assert.False(ServerApiSecurity.IsValidPid("12a"));
            // Surrounding spaces are accepted. 70000 is above the highest port, 65535.
            Assert.True(ServerApiSecurity.IsValidPortText(" 55901 "));
            Assert.False(ServerApiSecurity.IsValidPortText("70000"));
            // A pipe is refused, and 21 characters exceed the limit of 20.
            Assert.False(ServerApiSecurity.IsValidIdentity("acc|x", 20));
            Assert.False(ServerApiSecurity.IsValidIdentity(new string('a', 21), 20));

            // The tab becomes a space and the value after "token=" is masked. A 30-character run
            // is masked too.
            Assert.Equal("login token=*** ok", ServerApiSecurity.SanitizeForDisplay("login\ttoken=abc123 ok"));
            Assert.Equal("hash ***", ServerApiSecurity.SanitizeForDisplay("hash " + new string('a', 30)));
        }
    }
}
