// Stand-in for nHapi's NHapi.Model.V25.Datatype.FT: HL7 v2.5 primitive FT (Formatted Text Data).
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class FT : AbstractPrimitive
    {
    }
}
