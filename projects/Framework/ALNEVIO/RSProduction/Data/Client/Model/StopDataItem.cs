using System;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// Serializable summary of one stop: its time span, duration, energy in kWh, emission, cost,
    /// stop code name and colour, and a count.
    /// </summary>
    [Serializable()]
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true)]
    public class StopDataItem
    {
        #region Properties
        [ProtoBuf.ProtoMember(10)]
        public DateTime Start { get; set; }
        [ProtoBuf.ProtoMember(11)]
        public DateTime End { get; set; }
        /// <summary>
        /// Duration is stored as its own value and is not computed from Start and End here.
        /// </summary>
        [ProtoBuf.ProtoMember(12)]
        public double Duration { get; set; }
        [ProtoBuf.ProtoMember(13)]
        public double kWh { get; set; }
        [ProtoBuf.ProtoMember(14)]
        public double Emisson { get; set; }
        [ProtoBuf.ProtoMember(15)]
        public double Cost { get; set; }
        [ProtoBuf.ProtoMember(16)]
        public string StopCodeName { get; set; }
        /// <summary>
        /// A WPF Color value from System.Windows.Media.
        /// </summary>
        [ProtoBuf.ProtoMember(17)]
        public Color StopCodeColor { get; set; }
        [ProtoBuf.ProtoMember(18)]
        public int Count { get; set; }
        #endregion Properties
    }
}
