// Stand-in for nHapi's NHapi.Model.V25.Datatype.XPN: HL7 v2.5 composite XPN (Extended Person Name), components up to the last one the plugin uses.
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class XPN : AbstractComposite
    {
        public XPN() : base(new FN(), new ST())
        {
        }

        public FN FamilyName => (FN)this[0];
        public ST GivenName => (ST)this[1];
    }
}
