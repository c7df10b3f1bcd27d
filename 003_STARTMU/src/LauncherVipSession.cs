using System;

namespace START_MU
{
    /// <summary>
    /// Holds state for one launcher session; RegisteredAt and LastSeen carry no time kind, so the
    /// setter decides local or UTC.
    /// </summary>
    class LauncherVipSession
    {
        public string PID { get; set; }
        public string Mode { get; set; }
        public string SessionKind { get; set; }
        public string WanIp { get; set; }
        public string Hwid { get; set; }
        public string SocketIp { get; set; }
        public DateTime RegisteredAt { get; set; }
        public DateTime LastSeen { get; set; }
    }
}
