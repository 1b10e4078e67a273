/*
 * Serilog enricher that tags each log event with the current managed thread id as ThreadId, unless
 * that property is already set.
 */
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Velmezo.SD7.App.Maui
{
    public class ThreadIdEnricher: ILogEventEnricher
    {

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("ThreadId", Environment.CurrentManagedThreadId));
        }
    }
}
