using System;

namespace START_MU
{
    /// <summary>
    /// One connected game client as the connect page shows it.
    /// </summary>
    public class ClientMonitor
    {
        public string AccountName { get; set; }
        public string CharacterName { get; set; }
        public string IP { get; set; }
        public string HWID { get; set; }
        public string PID { get; set; }
    }

    /// <summary>
    /// One summary row of the violation log: the last time and the count per account, character,
    /// type and software.
    /// </summary>
    public class ViolationLogRecord
    {
        public string AccountName { get; set; }
        public string CharacterName { get; set; }
        public string ViolationType { get; set; }
        public string SoftwareName { get; set; }
        public DateTime DetectedAt { get; set; }
        public int Total { get; set; }
    }
}
