// Stand-in for nHapi's NHapi.Base.Model.IGroup: named child structures of a message or group.
namespace NHapi.Base.Model
{
    public interface IGroup : IStructure
    {
        IStructure GetStructure(string name);

        IStructure GetStructure(string name, int repetition);

        IStructure[] GetAll(string name);
    }
}
