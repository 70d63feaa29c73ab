// Stand-in for nHapi: namespaces the HL7 plugin imports without using a type from them. A namespace of a
// referenced assembly exists only through a type in it, hence the empty internal classes.
namespace NHapi.Base.Util
{
    internal static class NamespaceDoc
    {
    }
}

namespace NHapi.Base.Validation
{
    internal static class NamespaceDoc
    {
    }
}

namespace NHapi.Base.Validation.Impl
{
    internal static class NamespaceDoc
    {
    }
}
