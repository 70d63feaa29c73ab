// Stand-in for nHapi's NHapi.Model.V25.Group.SIU_S12_RESOURCES: HL7 v2.5 group RESOURCES of SIU_S12, with the children the plugin reads
// (others are kept as nonstandard segments).
using NHapi.Base.Model;
using NHapi.Model.V25.Segment;

namespace NHapi.Model.V25.Group
{
    public class SIU_S12_RESOURCES : AbstractGroup
    {
        public SIU_S12_RESOURCES()
        {
            Add(typeof(RGS), true, false);
            Add(typeof(SIU_S12_SERVICE), false, true);
            Add(typeof(SIU_S12_GENERAL_RESOURCE), false, true);
        }

        public RGS RGS => (RGS)GetStructure("RGS");
        public IEnumerable<SIU_S12_SERVICE> SERVICEs => GetAll("SERVICE").Cast<SIU_S12_SERVICE>();
        public IEnumerable<SIU_S12_GENERAL_RESOURCE> GENERAL_RESOURCEs => GetAll("GENERAL_RESOURCE").Cast<SIU_S12_GENERAL_RESOURCE>();
        public SIU_S12_GENERAL_RESOURCE AddGENERAL_RESOURCE() => (SIU_S12_GENERAL_RESOURCE)AddRepetition("GENERAL_RESOURCE");
    }
}
