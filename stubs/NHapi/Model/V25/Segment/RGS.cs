// Stand-in for nHapi's NHapi.Model.V25.Segment.RGS: HL7 v2.5 segment RGS (Resource Group), typed up to the last field the
// plugin uses (fields typed null are held as ST).
using NHapi.Base.Model;
using NHapi.Model.V25.Datatype;

namespace NHapi.Model.V25.Segment
{
    public class RGS : AbstractSegment
    {
        public RGS() : base("RGS", typeof(SI), typeof(ID))
        {
        }

        public SI SetIDRGS => (SI)GetField(1, 0);
        public ID SegmentActionCode => (ID)GetField(2, 0);
    }
}
