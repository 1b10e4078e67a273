/*
 * An exception that wraps an inner exception with a message and adds no members of its own.
 */
using System;

namespace TormeVan.Common.DataModels
{
    public class VelmezoDeserializationException : Exception
    {
        public VelmezoDeserializationException(string message, Exception innerException)
      : base(message, innerException)
    {
        }
    }
}
