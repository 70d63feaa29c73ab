// Stand-in for nHapi's NHapi.Base.Parser.DefaultModelClassFactory: looks the structure up among the loaded
// NHapi.Model.V25.Message classes (the stand-in has only the v2.5 model; other 2.x versions are read with it).
using NHapi.Base.Model;

namespace NHapi.Base.Parser
{
    public class DefaultModelClassFactory : IModelClassFactory
    {
        public Type GetMessageClass(string name, string version)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var fullName = "NHapi.Model.V25.Message." + name;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(x => x.GetType(fullName, false))
                .FirstOrDefault(x => x != null && typeof(IMessage).IsAssignableFrom(x));
        }
    }
}
