// Stand-in for nHapi's NHapi.Base.Model.GenericSegment: a segment the message structure doesn't declare.
namespace NHapi.Base.Model
{
    public class GenericSegment : AbstractSegment
    {
        public GenericSegment(string name) : base(name)
        {
        }
    }
}
