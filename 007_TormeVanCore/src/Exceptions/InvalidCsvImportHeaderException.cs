namespace TormeVan.Core.Exceptions;

/// <summary>
/// An import file lacks a column that the import needs; the message names it.
/// </summary>
public class InvalidCsvImportHeaderException : Exception
{
    public InvalidCsvImportHeaderException(string message) : base(message)
    {
    }
}
