// Stand-in for nHapi's NHapi.Model.V25.Datatype.SI: HL7 v2.5 primitive SI (Sequence ID).
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class SI : AbstractPrimitive
    {
    }
}
