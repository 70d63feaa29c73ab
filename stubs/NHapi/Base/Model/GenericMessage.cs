// Stand-in for nHapi's NHapi.Base.Model.GenericMessage: a message whose structure no model class declares;
// every segment after MSH is kept in the order received.
using NHapi.Base.Parser;
using NHapi.Model.V25.Segment;

namespace NHapi.Base.Model
{
    public class GenericMessage : AbstractMessage
    {
        public GenericMessage() : base(new DefaultModelClassFactory())
        {
            Add(typeof(MSH), true, false);
        }
    }
}
