/*
 * Four step states in declaration order, implicitly numbered 0 through 3.
 */
namespace TormeVan.Maui;

public enum ReprogrammingStepState
{
	Init,
	Running,
	Success,
	Fail
}
