// Stand-in for nHapi's NHapi.Base.Log.HapiLogFactory: hands out a log that writes to System.Diagnostics.Trace.
namespace NHapi.Base.Log
{
    public static class HapiLogFactory
    {
        public static IHapiLog GetHapiLog(Type type) => new TraceHapiLog(type);
    }
}
