// Stand-in for the phone OS: the attribute by which the picked file's built type overrides Essentials' internal open
// (see PickedFile in Platform.cs); the runtime reads it by name.
namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
sealed class IgnoresAccessChecksToAttribute(string assemblyName) : Attribute
{
    public string AssemblyName { get; } = assemblyName;
}
