// Stand-in for the PusherClient package (not served here): IAuthorizer, which 005's
// CustomHttpAuthorizer implements. Nothing here connects anywhere.
namespace PusherClient;

public interface IAuthorizer
{
    /// <summary>Gives the auth signature JSON for a private channel subscription.</summary>
    string Authorize(string channelName, string socketId);
}
