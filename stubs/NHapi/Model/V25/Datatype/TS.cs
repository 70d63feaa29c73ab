// Stand-in for nHapi's NHapi.Model.V25.Datatype.TS: HL7 v2.5 composite TS (Time Stamp), its date/time component.
using NHapi.Base.Model;
using NHapi.Base.Model.Primitive;

namespace NHapi.Model.V25.Datatype
{
    public class TS : AbstractComposite
    {
        public TS() : base(new TSComponentOne())
        {
        }

        public TSComponentOne Time => (TSComponentOne)this[0];
    }
}
