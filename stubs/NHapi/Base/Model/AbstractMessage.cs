// Stand-in for nHapi's NHapi.Base.Model.AbstractMessage: the top group of a message.
using NHapi.Base.Parser;

namespace NHapi.Base.Model
{
    public abstract class AbstractMessage : AbstractGroup, IMessage
    {
        protected AbstractMessage(IModelClassFactory factory)
        {
            Factory = factory;
        }

        public IModelClassFactory Factory { get; }

        public virtual string Version => "2.5";
    }
}
