// Stand-in for nHapi's NHapi.Base.Model.IStructure: a segment or a group.
namespace NHapi.Base.Model
{
    public interface IStructure
    {
        string GetStructureName();
    }
}
