// Stand-in for Reimers.Ihe: the namespace Reimers.Ihe.Communication.Hl7 that the HL7 plugin imports without
// using a type from it. A namespace of a referenced assembly exists only through a type in it, hence the empty
// internal class.
namespace Reimers.Ihe.Communication.Hl7
{
    internal static class NamespaceDoc
    {
    }
}
