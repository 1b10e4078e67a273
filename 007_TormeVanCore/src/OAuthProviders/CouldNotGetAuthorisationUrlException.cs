/*
 * Separate exception type holding just a message, catchable apart from others.
 */
using System;
namespace TormeVan.Core.OAuthProviders
{
    public class CouldNotGetAuthorisationUrlException : Exception
    {
        public CouldNotGetAuthorisationUrlException(string message) : base(message)
        {
        }
    }
}
