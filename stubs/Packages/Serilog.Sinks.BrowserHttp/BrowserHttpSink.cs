// Stands in for the Serilog.Sinks.BrowserHttp package: batches log events and POSTs them as CLEF lines to an endpoint;
// the endpoint's answer {"MinimumLevelAccepted": "..."} sets the level switch. Failures never reach the caller
// (Serilog's batching sink retries, then drops the batch).
using System.Text;
using System.Text.Json;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Compact;

namespace Serilog.Sinks.BrowserHttp
{
    public static class BrowserHttpLoggerConfigurationExtensions
    {
        public static LoggerConfiguration BrowserHttp(this LoggerSinkConfiguration sinkConfiguration, string endpointUrl,
            LoggingLevelSwitch controlLevelSwitch = null) =>
            sinkConfiguration.Sink(new BrowserHttpSink(endpointUrl, controlLevelSwitch), new BatchingOptions());
    }

    internal sealed class BrowserHttpSink(string endpointUrl, LoggingLevelSwitch controlLevelSwitch) : IBatchedLogEventSink
    {
        private static readonly HttpClient Http = new();
        private readonly CompactJsonFormatter _formatter = new();

        public async Task EmitBatchAsync(IReadOnlyCollection<LogEvent> batch)
        {
            var payload = new StringWriter();
            foreach (var logEvent in batch)
                _formatter.Format(logEvent, payload);

            using var content = new StringContent(payload.ToString(), Encoding.UTF8, "application/vnd.serilog.clef");
            using var response = await Http.PostAsync(endpointUrl, content);
            response.EnsureSuccessStatusCode();

            var body = await response.Content.ReadAsStringAsync();
            if (controlLevelSwitch == null || string.IsNullOrWhiteSpace(body))
                return;
            using var answer = JsonDocument.Parse(body);
            if (answer.RootElement.ValueKind == JsonValueKind.Object
                && answer.RootElement.TryGetProperty("MinimumLevelAccepted", out var level)
                && Enum.TryParse<LogEventLevel>(level.GetString(), out var minimum))
                controlLevelSwitch.MinimumLevel = minimum;
        }

        public Task OnEmptyBatchAsync() => Task.CompletedTask;
    }
}
