// Stand-in for nHapi's NHapi.Model.V25.Datatype.EI: HL7 v2.5 composite EI (Entity Identifier), components up to the last one the plugin uses.
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class EI : AbstractComposite
    {
        public EI() : base(new ST(), new IS())
        {
        }

        public ST EntityIdentifier => (ST)this[0];
        public IS NamespaceID => (IS)this[1];
    }
}
