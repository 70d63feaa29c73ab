// Stand-in for nHapi's NHapi.Base.Log.IHapiLog: the log the generated model classes write to.
namespace NHapi.Base.Log
{
    public interface IHapiLog
    {
        void Error(object message, Exception exception);
    }
}
