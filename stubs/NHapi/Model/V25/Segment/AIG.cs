// Stand-in for nHapi's NHapi.Model.V25.Segment.AIG: HL7 v2.5 segment AIG (Appointment Information - General Resource), typed up to the last field the
// plugin uses (fields typed null are held as ST).
using NHapi.Base.Model;
using NHapi.Model.V25.Datatype;

namespace NHapi.Model.V25.Segment
{
    public class AIG : AbstractSegment
    {
        public AIG() : base("AIG", typeof(SI), typeof(ID), typeof(CE), null, null, null, null, typeof(TS), null, null, typeof(NM), typeof(CE))
        {
        }

        public SI SetIDAIG => (SI)GetField(1, 0);
        public ID SegmentActionCode => (ID)GetField(2, 0);
        public CE ResourceID => (CE)GetField(3, 0);
        public TS StartDateTime => (TS)GetField(8, 0);
        public NM Duration => (NM)GetField(11, 0);
        public CE DurationUnits => (CE)GetField(12, 0);
    }
}
