// Stand-in for nHapi's NHapi.Model.V25.Segment.MSA: HL7 v2.5 segment MSA (Message Acknowledgment), typed up to the last field the
// plugin uses (fields typed null are held as ST).
using NHapi.Base.Model;
using NHapi.Model.V25.Datatype;

namespace NHapi.Model.V25.Segment
{
    public class MSA : AbstractSegment
    {
        public MSA() : base("MSA", typeof(ID), typeof(ST), typeof(ST))
        {
        }

        public ID AcknowledgmentCode => (ID)GetField(1, 0);
        public ST MessageControlID => (ST)GetField(2, 0);
        public ST TextMessage => (ST)GetField(3, 0);
    }
}
