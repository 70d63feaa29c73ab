// Stand-in for nHapi's NHapi.Base.Model.IType: an HL7 data type (primitive or composite).
namespace NHapi.Base.Model
{
    public interface IType
    {
    }
}
