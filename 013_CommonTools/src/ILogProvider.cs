using Common.Logging;

namespace Common.Tools
{
    /// <summary>
    /// Hands out Common.Logging loggers; each app supplies its own provider (Serilog behind it).
    /// </summary>
    public interface ILogProvider
    {
        ILog GetLogger<T>();
    }
}
