// Stand-in for nHapi's NHapi.Model.V25.Datatype.HD: HL7 v2.5 composite HD (Hierarchic Designator), components up to the last one the plugin uses.
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class HD : AbstractComposite
    {
        public HD() : base(new IS())
        {
        }

        public IS NamespaceID => (IS)this[0];
    }
}
