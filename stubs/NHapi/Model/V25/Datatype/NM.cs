// Stand-in for nHapi's NHapi.Model.V25.Datatype.NM: HL7 v2.5 primitive NM (Numeric).
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class NM : AbstractPrimitive
    {
    }
}
