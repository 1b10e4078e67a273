/*
 * Runs every dispatched action at once on the calling thread, and installs itself as the current
 * provider when the test module loads, before any test runs.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Dispatching;

namespace Stubs.Tests;

/// <summary>Runs dispatched work at once; MAUI bindable objects need some dispatcher.</summary>
internal sealed class TestDispatcher : IDispatcher, IDispatcherProvider
{
    [ModuleInitializer]
    internal static void Install() => DispatcherProvider.SetCurrent(new TestDispatcher());

    public bool IsDispatchRequired => false;
    public bool Dispatch(Action action) { action(); return true; }
    /// <summary>
    /// The delay is ignored, so delayed work also runs at once.
    /// </summary>
    public bool DispatchDelayed(TimeSpan delay, Action action) => Dispatch(action);
    /// <summary>
    /// No test may start a timer; asking for one throws.
    /// </summary>
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    public IDispatcher GetForCurrentThread() => this;
}
