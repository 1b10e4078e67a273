/*
 * Authorizes Pusher private-channel subscriptions. Authorize posts the channel name and socket id,
 * form-encoded, to a fixed endpoint with a bearer token, and returns the response body as the auth
 * string.
 */
using Common.Logging;
using Common.Tools;
using PusherClient;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace TormeVan.Cloud.Services;

public class CustomHttpAuthorizer : IAuthorizer
{
    private readonly string _authEndpoint;
    private readonly string _token;
    private readonly ILog _logger;

    public CustomHttpAuthorizer(string authEndpoint, string token, ILogProvider logProvider)
    {
        _authEndpoint = authEndpoint;
        _token = token;
        _logger = logProvider.GetLogger<CustomHttpAuthorizer>();
    }

    /// <summary>
    /// Blocks on the asynchronous HTTP calls with .Result because IAuthorizer.Authorize is
    /// synchronous. A fresh HttpClient is created and disposed on each call.
    /// </summary>
    public string Authorize(string channelName, string socketId)
    {
        using HttpClient client = new HttpClient();

        var authorization = new AuthenticationHeaderValue("Bearer", _token);
            client.DefaultRequestHeaders.Authorization = authorization;
        client.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");

        var body = new Dictionary<string, string>
            {
                { "channel_name", channelName },
                { "socket_id", socketId }
            };

        var response = client.PostAsync(_authEndpoint, new FormUrlEncodedContent(body)).Result;
        // The body is read before the status check, but it is returned only on success.
        var content = response.Content.ReadAsStringAsync().Result;

        if (!response.IsSuccessStatusCode)
        {
            // Any non-success status becomes a plain Exception carrying the status code, which the
            // Pusher client receives from Authorize.
            throw new Exception($"Authorization failed: {response.StatusCode}");
        }

        return content;
    }
}
