// Stand-in for nHapi's NHapi.Model.V25.Group.SIU_S12_GENERAL_RESOURCE: HL7 v2.5 group GENERAL_RESOURCE of SIU_S12, with the children the plugin reads
// (others are kept as nonstandard segments).
using NHapi.Base.Model;
using NHapi.Model.V25.Segment;

namespace NHapi.Model.V25.Group
{
    public class SIU_S12_GENERAL_RESOURCE : AbstractGroup
    {
        public SIU_S12_GENERAL_RESOURCE()
        {
            Add(typeof(AIG), true, false);
        }

        public AIG AIG => (AIG)GetStructure("AIG");
    }
}
