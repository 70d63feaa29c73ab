// Stand-in for nHapi's NHapi.Model.V25.Segment.SCH: HL7 v2.5 segment SCH (Scheduling Activity Information), typed up to the last field the
// plugin uses (fields typed null are held as ST).
using NHapi.Base.Model;
using NHapi.Model.V25.Datatype;

namespace NHapi.Model.V25.Segment
{
    public class SCH : AbstractSegment
    {
        public SCH() : base("SCH", null, typeof(EI), null, null, null, typeof(CE), null, typeof(CE), typeof(NM), null, typeof(TQ), null, null, null, null, null, null, null, null, null, null, null, null, null, typeof(CE))
        {
        }

        public EI FillerAppointmentID => (EI)GetField(2, 0);
        public CE EventReason => (CE)GetField(6, 0);
        public CE AppointmentType => (CE)GetField(8, 0);
        public NM AppointmentDuration => (NM)GetField(9, 0);
        public TQ[] GetAppointmentTimingQuantity() => GetField(11).Cast<TQ>().ToArray();
        public CE FillerStatusCode => (CE)GetField(25, 0);
    }
}
