// Stand-in for nHapi's NHapi.Model.V25.Datatype.TQ: HL7 v2.5 composite TQ (Timing Quantity), components up to the last one the plugin uses.
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class TQ : AbstractComposite
    {
        public TQ() : base(new CQ(), new ST(), new ST(), new TS(), new TS())
        {
        }

        public TS StartDateTime => (TS)this[3];
        public TS EndDateTime => (TS)this[4];
    }
}
