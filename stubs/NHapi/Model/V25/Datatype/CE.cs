// Stand-in for nHapi's NHapi.Model.V25.Datatype.CE: HL7 v2.5 composite CE (Coded Element), components up to the last one the plugin uses.
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class CE : AbstractComposite
    {
        public CE() : base(new ST(), new ST(), new ID(), new ST())
        {
        }

        public ST Identifier => (ST)this[0];
        public ST Text => (ST)this[1];
        public ST AlternateIdentifier => (ST)this[3];
    }
}
