/*
 * Generic stream serialization that also provides data log reading; Deserialize accepts only
 * reference types.
 */
using System.IO;

namespace TormeVan.Common.Services
{
    public interface IVelmezoSerializer : IDataLogDeserializer
    {
        T Deserialize<T>(Stream stream) where T : class;

        void Serialize<T>(Stream stream, T data);
    }
}
