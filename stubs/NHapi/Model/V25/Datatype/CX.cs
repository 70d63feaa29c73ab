// Stand-in for nHapi's NHapi.Model.V25.Datatype.CX: HL7 v2.5 composite CX (Extended Composite ID with Check Digit), components up to the last one the plugin uses.
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class CX : AbstractComposite
    {
        public CX() : base(new ST())
        {
        }

        public ST IDNumber => (ST)this[0];
    }
}
