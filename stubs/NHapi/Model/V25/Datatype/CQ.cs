// Stand-in for nHapi's NHapi.Model.V25.Datatype.CQ: HL7 v2.5 composite CQ (Composite Quantity with Units), components up to the last one the plugin uses.
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class CQ : AbstractComposite
    {
        public CQ() : base(new NM(), new CE())
        {
        }

        public NM Quantity => (NM)this[0];
        public CE Units => (CE)this[1];
    }
}
