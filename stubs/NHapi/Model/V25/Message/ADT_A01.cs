// Stand-in for nHapi's NHapi.Model.V25.Message.ADT_A01: HL7 v2.5 message structure ADT_A01 (ADT A01, A04, A08, A13), with the children the plugin
// reads (others are kept as nonstandard segments).
using NHapi.Base.Model;
using NHapi.Base.Parser;
using NHapi.Model.V25.Segment;

namespace NHapi.Model.V25.Message
{
    public class ADT_A01 : AbstractMessage
    {
        public ADT_A01() : base(new DefaultModelClassFactory())
        {
            Add(typeof(MSH), true, false);
            Add(typeof(PID), true, false);
        }

        public MSH MSH => (MSH)GetStructure("MSH");
        public PID PID => (PID)GetStructure("PID");
    }
}
