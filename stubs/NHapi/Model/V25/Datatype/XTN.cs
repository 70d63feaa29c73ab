// Stand-in for nHapi's NHapi.Model.V25.Datatype.XTN: HL7 v2.5 composite XTN (Extended Telecommunication Number), components up to the last one the plugin uses.
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class XTN : AbstractComposite
    {
        public XTN() : base(new ST(), new ID(), new ID())
        {
        }

        public ST TelephoneNumber => (ST)this[0];
        public ID TelecommunicationEquipmentType => (ID)this[2];
    }
}
