namespace JaltaLio.HL7
{
    /// <summary>
    /// Names of the HL7 segments, for use as the segment argument of <see cref="HL7DataAttribute"/>.
    /// </summary>
    public static class Segment
    {
        public const string MSH = "MSH";
        public const string EVN = "EVN";
        public const string PID = "PID";
        public const string PD1 = "PD1";
        public const string PV1 = "PV1";
        public const string NK1 = "NK1";
        public const string GT1 = "GT1";
        public const string IN1 = "IN1";
        public const string IN2 = "IN2";
        public const string ZBA = "ZBA";
        public const string ZIN = "ZIN";
    }
}
