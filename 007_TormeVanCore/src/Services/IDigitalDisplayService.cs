/*
 * Declares one method that updates a digital display from a zero point value.
 */
namespace TormeVan.Core.Services;


public interface IDigitalDisplayService
{
    void UpdateDigitalDisplay(int zeroPointValue);
}
