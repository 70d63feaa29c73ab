// Stand-in for nHapi's NHapi.Model.V25.Datatype.MSG: HL7 v2.5 composite MSG (Message Type), components up to the last one the plugin uses.
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class MSG : AbstractComposite
    {
        public MSG() : base(new ID(), new ID(), new ID())
        {
        }

        public ID MessageCode => (ID)this[0];
        public ID TriggerEvent => (ID)this[1];
        public ID MessageStructure => (ID)this[2];
    }
}
