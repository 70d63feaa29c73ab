// Stand-in for nHapi's NHapi.Model.V25.Datatype.ST: HL7 v2.5 primitive ST (String Data).
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class ST : AbstractPrimitive
    {
    }
}
