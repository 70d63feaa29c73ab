/*
 * Exercises the JSON enum converter and the logger that PluginFactory.Create returns. Two ILogger
 * doubles serve as extra targets: one records each formatted message, and the other throws on
 * every call. The second one shows that a failing target neither keeps a message from the targets
 * after it nor passes its exception to the caller.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using syriRia.eTerminalService.ExternalAPI;
using syriRia.eTerminalService.ExternalAPI.Converter;
using syriRia.eTerminalService.ExternalAPI.Core;
using Xunit;

namespace Sdk.Tests
{
    public class SdkTests
    {
        private class Patient
        {
            [JsonConverter(typeof(DefaultStringEnumConverter<extSex>))]
            public extSex PatientSex { get; set; }
        }

        private class RecordingLogger : ILogger
        {
            public List<string> Lines { get; } = new List<string>();
            public IDisposable BeginScope<TState>(TState state) => null;
            public bool IsEnabled(LogLevel logLevel) => true;
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
                => Lines.Add(formatter(state, exception));
        }

        private class FailingLogger : ILogger
        {
            public IDisposable BeginScope<TState>(TState state) => null;
            public bool IsEnabled(LogLevel logLevel) => true;
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
                => throw new IOException("disk full");
        }

        [Fact]
        public void DefaultStringEnumConverter_ReadsNamesIgnoringCaseAndUnknownAsDefault()
        {
            // Lower-case "female" still reads as FEMALE, and an unmatched name falls back to
            // Unknown rather than throwing.
            Assert.Equal(extSex.FEMALE, JsonConvert.DeserializeObject<Patient>("{\"PatientSex\":\"female\"}").PatientSex);
            Assert.Equal(extSex.Unknown, JsonConvert.DeserializeObject<Patient>("{\"PatientSex\":\"robot\"}").PatientSex);
        }

        [Fact]
        public void PluginFactory_KeepsOneExtraLoggerPerType()
        {
            var first = new RecordingLogger();
            var second = new RecordingLogger();
            var logger = PluginFactory.Create(NullLogger.Instance, null, null, "Dummy");

            Assert.True(logger.AddAdditionalLogger(first));
            // Adding a second logger of the same type still returns true, yet GetLogTargets below
            // keeps only the first one; null is refused with false.
            Assert.True(logger.AddAdditionalLogger(second));
            Assert.False(logger.AddAdditionalLogger(null));

            // The base logger passed to Create comes first among the targets, followed by the
            // extra one.
            Assert.Equal(new ILogger[] { NullLogger.Instance, first }, logger.GetLogTargets(LogLevel.Information));
        }

        [Fact]
        public void PluginFactory_AFailingExtraLoggerDoesNotStopTheOthers()
        {
            var recording = new RecordingLogger();
            var logger = PluginFactory.Create(NullLogger.Instance, null, null, "Dummy");
            // Order matters here: the throwing logger is added before the recording one, so a
            // message has to get past it to be recorded.
            logger.AddAdditionalLogger(new FailingLogger());
            logger.AddAdditionalLogger(recording);

            ((ILogger)logger).LogInformation("URL: {Url}", "http://x/");

            // The recorded text shows that the {Url} placeholder was filled, and reaching this
            // assert shows the IOException did not escape LogInformation.
            Assert.Equal(new[] { "URL: http://x/" }, recording.Lines);
        }
    }
}
