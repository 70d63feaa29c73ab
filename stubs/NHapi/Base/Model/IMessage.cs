// Stand-in for nHapi's NHapi.Base.Model.IMessage: a whole HL7 v2 message.
namespace NHapi.Base.Model
{
    public interface IMessage : IGroup
    {
        string Version { get; }
    }
}
