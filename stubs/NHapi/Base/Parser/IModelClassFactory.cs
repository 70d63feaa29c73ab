// Stand-in for nHapi's NHapi.Base.Parser.IModelClassFactory: finds the model class of a message structure.
namespace NHapi.Base.Parser
{
    public interface IModelClassFactory
    {
        /// <summary>
        /// The class of the message structure (e.g. SIU_S12), or null when no model class declares it.
        /// </summary>
        Type GetMessageClass(string name, string version);
    }
}
