// Stand-in for nHapi's NHapi.Base.Model.ISegment: a segment's fields by number (1-based) and repetition.
namespace NHapi.Base.Model
{
    public interface ISegment : IStructure
    {
        IType GetField(int number, int repetition);

        IType[] GetField(int number);
    }
}
