// Stand-in for nHapi's NHapi.Model.V25.Segment.MSH: HL7 v2.5 segment MSH (Message Header), typed up to the last field the
// plugin uses (fields typed null are held as ST).
using NHapi.Base.Model;
using NHapi.Model.V25.Datatype;

namespace NHapi.Model.V25.Segment
{
    public class MSH : AbstractSegment
    {
        public MSH() : base("MSH", typeof(ST), typeof(ST), typeof(HD), typeof(HD), typeof(HD), typeof(HD), typeof(TS), null, typeof(MSG), typeof(ST), typeof(ID), typeof(ID))
        {
        }

        public ST FieldSeparator => (ST)GetField(1, 0);
        public ST EncodingCharacters => (ST)GetField(2, 0);
        public HD SendingApplication => (HD)GetField(3, 0);
        public HD SendingFacility => (HD)GetField(4, 0);
        public HD ReceivingApplication => (HD)GetField(5, 0);
        public HD ReceivingFacility => (HD)GetField(6, 0);
        public TS DateTimeOfMessage => (TS)GetField(7, 0);
        public MSG MessageType => (MSG)GetField(9, 0);
        public ST MessageControlID => (ST)GetField(10, 0);
        public ID ProcessingID => (ID)GetField(11, 0);
        public ID VersionID => (ID)GetField(12, 0);
    }
}
