// Stand-in for nHapi's NHapi.Model.V25.Datatype.IS: HL7 v2.5 primitive IS (Coded value for user-defined tables).
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class IS : AbstractPrimitive
    {
    }
}
