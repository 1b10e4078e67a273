/*
 * Wraps IRestClient calls to the cloud's auth and sync endpoints. Login writes the bearer token,
 * the private channel name and the user email into IVelmezoSavedProperties. The sync and checksum
 * methods serialize their input, call a relative endpoint and deserialize the JSON on success. On
 * failure they raise UnsuccessfulResponseReceived and return null, so callers must check for null.
 * SyncStatus and ClearTruck return failure objects instead, and only Register catches
 * HttpRequestException.
 */
using TormeVan.Cloud.Models;
using TormeVan.Cloud.Responses;
using TormeVan.Common.SavedProperties;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TormeVan.Cloud.RestClient;
using TormeVan.Common;

namespace TormeVan.Cloud.Services;

public class SyvofenCloudRestService : ICloudRestService
{
    private readonly IVelmezoSavedProperties _velmezoSavedProperties;
    private readonly IRestClient _restClient;
    private readonly IOptions<CloudSettings> _cloudSettings;
        
    /// <summary>
    /// Raised with the failed response by GetRestoreFarmData, CartSync, CartParameterSync and both
    /// Checksums overloads. It is not raised by Login, Register, SyncStatus or ClearTruck.
    /// </summary>
    public event EventHandler<SyvofenCloudResponse> UnsuccessfulResponseReceived;

    public const string LoginEndpoint = "/api/auth/login";
    public const string RegisterEndpoint = "/api/register";
    public const string RestoreEndpoint = "/sync/farm-objects/restore";
    public const string ControllerSyncEndpoint = "/sync/controller";
    /// <summary>
    /// Format template: {0} is filled with the sortable timestamp built in Checksums(DateTime).
    /// </summary>
    public const string ChecksumsEndpoint = "/sync/checksums/{0}";
    public const string AllChecksumsEndpoint = "/sync/checksums";
    public const string SyncStatusEndpoint = "/sync/status";
    public const string ParameterSyncEndpoint = "/sync/parameters";
    /// <summary>
    /// Ends with a slash because ClearTruck appends the truck Guid directly.
    /// </summary>
    public const string ClearTruckEndpoint = "/api/truck-management/clear/truck/";

    public Guid ConnectedCartId { get; private set; }

    public SyvofenCloudRestService(IVelmezoSavedProperties velmezoSavedProperties,
        IRestClient restClient, IOptions<CloudSettings> cloudSettings)
    {
        _velmezoSavedProperties = velmezoSavedProperties;
        _restClient = restClient;
        _cloudSettings = cloudSettings;
    }

    /// <summary>
    /// The status checks run in order: 403 means the email is not verified, 401 means the login is
    /// unauthorized, and any other non-200 code, 201 included, gets the generic message. Only a 200
    /// body is deserialized.
    /// </summary>
    public async Task<ResponseStatus> Login(string email, string password)
    {
        var credentials = new { email, password };
        var serializedCredentials = JsonConvert.SerializeObject(credentials);

        SyvofenCloudResponse tokenResponse = await _restClient.PostAsync(LoginEndpoint, serializedCredentials);

        // Handle email not verified
        if (tokenResponse.StatusCode == HttpStatusCode.Forbidden)
            return new ResponseStatus { Success = false, Message = ResourceStrings.CloudEmailNotVerified };

        // Handle unauthorized
        if (tokenResponse.StatusCode == HttpStatusCode.Unauthorized)
            return new ResponseStatus { Success = false, Message = ResourceStrings.CloudLoginUnauthorized };

        if (tokenResponse.StatusCode != HttpStatusCode.OK)
            return new ResponseStatus { Success = false, Message = "Not allowed, check with administrator" };

        LoginResponse loginResponse = JsonConvert.DeserializeObject<LoginResponse>(tokenResponse.JsonResponse);

        // ApiToken is preferred, and Token is used only when ApiToken is null.
        _velmezoSavedProperties.CloudBearerToken = loginResponse.ApiToken ?? loginResponse.Token;
        // Pusher treats channels prefixed "private-" as private, which need an authorizer, for
        // example "private-" followed by the profile id.
        _velmezoSavedProperties.CloudPrivateChannelName = $"private-{loginResponse.User.UserProfileId}";
        _velmezoSavedProperties.CloudUserEmail = loginResponse.User.Email;

        return new ResponseStatus { Success = true };
    }

    public async Task<ResponseStatus> Register(Register registerModel)
    {
        var serializedRegisterModel = JsonConvert.SerializeObject(registerModel);

        try
        {
            SyvofenCloudResponse registerResponse = await _restClient.PostAsync(RegisterEndpoint, serializedRegisterModel);

            if (!registerResponse.Success)
            {
                // Only a 422 body is parsed for a server error message; every other failure gets
                // the generic cloud error text.
                if (registerResponse.StatusCode != HttpStatusCode.UnprocessableEntity)
                    return new ResponseStatus { Success = false, Message = ResourceStrings.CloudErrorResponse };

                ErrorResponse errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(registerResponse.JsonResponse);
                return new ResponseStatus { Success = false, Message = errorResponse.ErrorMessage };
            }

            return new ResponseStatus { Success = registerResponse.Success, Message = ResourceStrings.CloudRegisterSuccess };
        }
        catch (HttpRequestException)
        {
            return new ResponseStatus
            {
                Success = false,
                Message = ResourceStrings.CloudUnableToEstablishConnection
            };
        }
    }

    public async Task<FarmDataSyncContainer> GetRestoreFarmData()
    {
        SyvofenCloudResponse farmDataResponse = await _restClient.GetAsync(RestoreEndpoint);
            
        if (farmDataResponse.Success)
            return JsonConvert.DeserializeObject<FarmDataSyncContainer>(farmDataResponse.JsonResponse);

        UnsuccessfulResponseReceived?.Invoke(this, farmDataResponse);

        return null;
    }

    public async Task<FarmDataSyncContainer> CartSync(DataSyncContainer dataSyncContainer)
    {
        // The request is logged to the console before it is sent and the response after it
        // returns, including the full JSON bodies.
        var dataSyncContainerJson = dataSyncContainer.ToJson();

        System.Console.WriteLine("[PusherService] CartSync Request to " + dataSyncContainerJson);
        SyvofenCloudResponse syncResponse = await _restClient.PostAsync(ControllerSyncEndpoint, dataSyncContainerJson);
        System.Console.WriteLine("[PusherService] CartSync Response to " + syncResponse.JsonResponse);
            
        if (syncResponse.Success)
            return JsonConvert.DeserializeObject<FarmDataSyncContainer>(syncResponse.JsonResponse);
            
        UnsuccessfulResponseReceived?.Invoke(this, syncResponse);

        return null;
    }

    public async Task<ParameterSyncContainer> CartParameterSync(ParameterSyncContainer parameterSyncContainer)
    {
        var parameterSyncContainerJson = parameterSyncContainer.ToJson();
            
        SyvofenCloudResponse syncResponse = await _restClient.PostAsync(ParameterSyncEndpoint, parameterSyncContainerJson);
            
        if (syncResponse.Success)
            return JsonConvert.DeserializeObject<ParameterSyncContainer>(syncResponse.JsonResponse);
            
        UnsuccessfulResponseReceived?.Invoke(this, syncResponse);

        return null;
    }

    public async Task<ChecksumResponse> Checksums(DateTime lastSyncDateTime)
    {
        // The "s" format gives yyyy-MM-ddTHH:mm:ss with no offset, so DateTime.Kind is not
        // reflected in the path.
        string lastSyncReference = lastSyncDateTime.ToString("s");
            
        SyvofenCloudResponse checksumsResponse = await _restClient.GetAsync(String.Format(ChecksumsEndpoint, lastSyncReference));

        if (checksumsResponse.Success)
            return checksumsResponse.JsonResponse.Equals("[]") ? new ChecksumResponse() : JsonConvert.DeserializeObject<ChecksumResponse>(checksumsResponse.JsonResponse);
            
        UnsuccessfulResponseReceived?.Invoke(this, checksumsResponse);

        return null;
    }

    public async Task<ChecksumResponse> Checksums()
    {
        SyvofenCloudResponse checksumsResponse = await _restClient.GetAsync(AllChecksumsEndpoint);

        if (checksumsResponse.Success)
            return checksumsResponse.JsonResponse.Equals("[]") ? new ChecksumResponse() : JsonConvert.DeserializeObject<ChecksumResponse>(checksumsResponse.JsonResponse);
            
        UnsuccessfulResponseReceived?.Invoke(this, checksumsResponse);

        return null;
    }

    public async Task<SyncStatusResponse> SyncStatus()
    {
        SyvofenCloudResponse syncStatusResponse = await _restClient.GetAsync(SyncStatusEndpoint);
            
        // A failed call yields Status "Failed" stamped with local time rather than null, and no
        // event is raised.
        if (!syncStatusResponse.Success)
            return new SyncStatusResponse() { Status = "Failed", StatusDate = DateTime.Now };

        // JObject.Parse throws if the body is not a JSON object. The result is read from the
        // "data" property, and a missing "data" gives the same "Failed" status.
        var jsonObject = JObject.Parse(syncStatusResponse.JsonResponse);
        
        return jsonObject.ContainsKey("data") ? 
            jsonObject["data"]?.ToObject<SyncStatusResponse>() : 
            new SyncStatusResponse() { Status = "Failed", StatusDate = DateTime.Now };
    }

    public async Task<ResponseStatus> ClearTruck(Guid truckId)
    {
        // Posts an empty body to the endpoint followed by the Guid in its default hyphenated
        // 36-character form. Only the response's Success flag is used.
        return (await _restClient.PostAsync(ClearTruckEndpoint + truckId.ToString(), string.Empty)).Success ? 
            new ResponseStatus() { Success = true } : 
            new ResponseStatus() { Success = false, Message = "Could not clear truck" };
    }
}
