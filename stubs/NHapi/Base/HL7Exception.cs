// Stand-in for nHapi's NHapi.Base.HL7Exception: thrown when a message can't be parsed or a structure isn't found.
namespace NHapi.Base
{
    public class HL7Exception : Exception
    {
        public HL7Exception(string message) : base(message)
        {
        }

        public HL7Exception(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
