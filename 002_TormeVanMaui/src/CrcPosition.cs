/*
 * Two CRC placements, before or after, with explicit values 0 and 1.
 */
namespace TormeVan.Maui;

public enum CrcPosition
{
	Prepend = 0,
	Append = 1
}
