// Stand-in for nHapi's NHapi.Model.V25.Segment.NTE: HL7 v2.5 segment NTE (Notes and Comments), typed up to the last field the
// plugin uses (fields typed null are held as ST).
using NHapi.Base.Model;
using NHapi.Model.V25.Datatype;

namespace NHapi.Model.V25.Segment
{
    public class NTE : AbstractSegment
    {
        public NTE() : base("NTE", null, null, typeof(FT))
        {
        }

        public FT[] GetComment() => GetField(3).Cast<FT>().ToArray();
    }
}
