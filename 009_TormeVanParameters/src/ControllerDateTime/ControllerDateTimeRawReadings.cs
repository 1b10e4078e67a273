/*
 * Seven one-byte fields in declaration order: date and time parts followed by a Discard byte. A
 * byte tops out at 255, so Year cannot hold a four-digit year.
 */
using TormeVan.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.ControllerDateTime;

public struct ControllerDateTimeRawReadings
{
    public byte Year;

    public byte Month;

    public byte Day;

    public byte Hours;

    public byte Minutes;
    
    public byte Seconds;

    public byte Discard;
}
