// Stand-in for nHapi's NHapi.Model.V25.Segment.AIS: HL7 v2.5 segment AIS (Appointment Information - Service), typed up to the last field the
// plugin uses (fields typed null are held as ST).
using NHapi.Base.Model;
using NHapi.Model.V25.Datatype;

namespace NHapi.Model.V25.Segment
{
    public class AIS : AbstractSegment
    {
        public AIS() : base("AIS", null, null, null, null, null, null, null, null, null, typeof(CE))
        {
        }

        public CE FillerStatusCode => (CE)GetField(10, 0);
    }
}
