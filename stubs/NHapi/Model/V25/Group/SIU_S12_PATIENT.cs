// Stand-in for nHapi's NHapi.Model.V25.Group.SIU_S12_PATIENT: HL7 v2.5 group PATIENT of SIU_S12, with the children the plugin reads
// (others are kept as nonstandard segments).
using NHapi.Base.Model;
using NHapi.Model.V25.Segment;

namespace NHapi.Model.V25.Group
{
    public class SIU_S12_PATIENT : AbstractGroup
    {
        public SIU_S12_PATIENT()
        {
            Add(typeof(PID), true, false);
        }

        public PID PID => (PID)GetStructure("PID");
    }
}
