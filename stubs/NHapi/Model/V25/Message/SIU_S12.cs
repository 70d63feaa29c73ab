// Stand-in for nHapi's NHapi.Model.V25.Message.SIU_S12: HL7 v2.5 message structure SIU_S12 (scheduling notifications S12 to S26), with the children the plugin
// reads (others are kept as nonstandard segments).
using NHapi.Base.Model;
using NHapi.Base.Parser;
using NHapi.Model.V25.Group;
using NHapi.Model.V25.Segment;

namespace NHapi.Model.V25.Message
{
    public class SIU_S12 : AbstractMessage
    {
        public SIU_S12() : base(new DefaultModelClassFactory())
        {
            Add(typeof(MSH), true, false);
            Add(typeof(SCH), true, false);
            Add(typeof(TQ1), false, true);
            Add(typeof(NTE), false, true);
            Add(typeof(SIU_S12_PATIENT), false, true);
            Add(typeof(SIU_S12_RESOURCES), true, true);
        }

        public MSH MSH => (MSH)GetStructure("MSH");
        public SCH SCH => (SCH)GetStructure("SCH");
        public IEnumerable<TQ1> TQ1s => GetAll("TQ1").Cast<TQ1>();
        public IEnumerable<NTE> NTEs => GetAll("NTE").Cast<NTE>();
        public IEnumerable<SIU_S12_PATIENT> PATIENTs => GetAll("PATIENT").Cast<SIU_S12_PATIENT>();
        public IEnumerable<SIU_S12_RESOURCES> RESOURCESs => GetAll("RESOURCES").Cast<SIU_S12_RESOURCES>();
        public TQ1 AddTQ1() => (TQ1)AddRepetition("TQ1");
        public SIU_S12_PATIENT AddPATIENT() => (SIU_S12_PATIENT)AddRepetition("PATIENT");
        public SIU_S12_RESOURCES AddRESOURCES() => (SIU_S12_RESOURCES)AddRepetition("RESOURCES");
    }
}
