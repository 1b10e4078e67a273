/*
 * Message-only exception type, distinct so catch blocks can single it out.
 */
using System;
namespace TormeVan.Core.OAuthProviders
{
    public class CouldNotRetrieveAccessTokenException : Exception
    {
        public CouldNotRetrieveAccessTokenException(string message) : base(message)
        {
        }
    }
}
