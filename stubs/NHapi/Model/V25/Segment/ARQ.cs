// Stand-in for nHapi's NHapi.Model.V25.Segment.ARQ: HL7 v2.5 segment ARQ (Appointment Request), typed up to the last field the
// plugin uses (fields typed null are held as ST).
using NHapi.Base.Model;
using NHapi.Model.V25.Datatype;

namespace NHapi.Model.V25.Segment
{
    public class ARQ : AbstractSegment
    {
        public ARQ() : base("ARQ", null, typeof(EI))
        {
        }

        public EI FillerAppointmentID => (EI)GetField(2, 0);
    }
}
