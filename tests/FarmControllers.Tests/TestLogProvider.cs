using Common.Logging;
using Common.Tools;

namespace FarmControllers.Tests;

/// <summary>Common.Logging's own default (no-op) loggers, for code under test that asks for one.</summary>
public class TestLogProvider : ILogProvider
{
    public ILog GetLogger<T>() => LogManager.GetLogger<T>();
}
