// Stand-in for nHapi's NHapi.Model.V25.Message.ACK: HL7 v2.5 message structure ACK (general acknowledgment), with the children the plugin
// reads (others are kept as nonstandard segments).
using NHapi.Base.Model;
using NHapi.Base.Parser;
using NHapi.Model.V25.Segment;

namespace NHapi.Model.V25.Message
{
    public class ACK : AbstractMessage
    {
        public ACK() : base(new DefaultModelClassFactory())
        {
            Add(typeof(MSH), true, false);
            Add(typeof(MSA), true, false);
        }

        public MSH MSH => (MSH)GetStructure("MSH");
        public MSA MSA => (MSA)GetStructure("MSA");
    }
}
