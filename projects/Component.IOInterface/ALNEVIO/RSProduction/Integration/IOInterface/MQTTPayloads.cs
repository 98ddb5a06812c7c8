namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    // The JSON payloads an RSIoT unit publishes; field names are the JSON keys.

    /// <summary>
    /// Sent by a unit when it connects: its name, hardware version, the hashes of the settings it
    /// holds, and reset = 1 after a restart.
    /// </summary>
    public class MQTTConnectMessage
    {
        public int reset { get; set; }
        public string vibrationHash { get; set; }
        public string inputHash { get; set; }
        public string unitname { get; set; }
        public int hardwareVersion { get; set; }
    }

    /// <summary>
    /// One input event: input index, flank (1 = high), start as Unix seconds plus milliseconds,
    /// number of events and duration in milliseconds.
    /// </summary>
    public class MQTTEventMessage
    {
        public int inputID { get; set; }
        public int flank { get; set; }
        public long epoch { get; set; }
        public double milli { get; set; }
        public long amount { get; set; }
        public long duration { get; set; }
    }

    /// <summary>
    /// A numbered batch of input events, each "input,level,seconds,milliseconds[,edges,length]",
    /// separated by ';'.
    /// </summary>
    public class MQTTEventPackageMessage
    {
        public int id { get; set; }
        public string events { get; set; }
    }

    /// <summary>
    /// A unit's status: firmware version (v), input bits (io), time (t) and last start (s) in Unix
    /// seconds, calibration status (cal) and connection details (c); absent fields stay null.
    /// </summary>
    public class MQTTStatusMessage
    {
        public string v { get; set; }
        public long? io { get; set; }
        public long? t { get; set; }
        public long? s { get; set; }
        public string cal { get; set; }
        public string c { get; set; }
    }
}
