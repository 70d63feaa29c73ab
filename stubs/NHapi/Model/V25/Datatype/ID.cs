// Stand-in for nHapi's NHapi.Model.V25.Datatype.ID: HL7 v2.5 primitive ID (Coded value for HL7 defined tables).
using NHapi.Base.Model;

namespace NHapi.Model.V25.Datatype
{
    public class ID : AbstractPrimitive
    {
    }
}
