// Stand-in for nHapi's logging: an IHapiLog that writes to System.Diagnostics.Trace.
using System.Diagnostics;

namespace NHapi.Base.Log
{
    internal class TraceHapiLog : IHapiLog
    {
        private readonly Type mType;

        public TraceHapiLog(Type type)
        {
            mType = type;
        }

        public void Error(object message, Exception exception)
        {
            Trace.TraceError($"{mType?.Name}: {message} {exception}");
        }
    }
}
