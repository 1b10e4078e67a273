using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TormeVan.Cloud.Models;

/// <summary>
/// A record as the cloud keeps it. Objects built from local data with computeChecksum true work
/// out their checksum from their own values; objects read from the cloud keep the checksum it sent.
/// </summary>
public abstract class CloudObjectBase
{
    private static readonly JsonSerializerSettings WithoutChecksum = new() { ContractResolver = new WithoutChecksumResolver() };
    private readonly bool _computeChecksum;
    private string _checksum;

    protected CloudObjectBase() { }

    protected CloudObjectBase(bool computeChecksum) => _computeChecksum = computeChecksum;

    public Guid Id { get; set; }
    public DateTime LastModifiedDate { get; set; }

    public string Checksum
    {
        get => _computeChecksum ? Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this, WithoutChecksum)))) : _checksum;
        set => _checksum = value;
    }

    private class WithoutChecksumResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            property.Ignored |= property.PropertyName == nameof(Checksum);
            return property;
        }
    }
}
