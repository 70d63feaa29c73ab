// Stand-in for nHapi's NHapi.Model.V25.Datatype.FN: HL7 v2.5 composite FN (Family Name), components up to the last one the plugin uses.
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class FN : AbstractComposite
    {
        public FN() : base(new ST())
        {
        }

        public ST Surname => (ST)this[0];
    }
}
