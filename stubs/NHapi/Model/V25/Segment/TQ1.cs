// Stand-in for nHapi's NHapi.Model.V25.Segment.TQ1: HL7 v2.5 segment TQ1 (Timing/Quantity), typed up to the last field the
// plugin uses (fields typed null are held as ST).
using NHapi.Base.Model;
using NHapi.Model.V25.Datatype;

namespace NHapi.Model.V25.Segment
{
    public class TQ1 : AbstractSegment
    {
        public TQ1() : base("TQ1", typeof(SI), null, null, null, null, null, typeof(TS), typeof(TS), null, null, null, null, typeof(CQ))
        {
        }

        public SI SetIDTQ1 => (SI)GetField(1, 0);
        public TS StartDateTime => (TS)GetField(7, 0);
        public TS EndDateTime => (TS)GetField(8, 0);
        public CQ OccurrenceDuration => (CQ)GetField(13, 0);
    }
}
