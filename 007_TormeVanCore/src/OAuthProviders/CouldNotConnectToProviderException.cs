/*
 * Exception type that carries only a caller-supplied message and nothing else.
 */
using System;
namespace TormeVan.Core.OAuthProviders
{
    public class CouldNotConnectToProviderException : Exception
    {
        public CouldNotConnectToProviderException(string message) : base(message)
        {
        }
    }
}
