/*
 * Three tab choices, clients, farms and fields, numbered 0 to 2 explicitly.
 */
namespace TormeVan.Maui.Features.FieldOperations.Enums;

public enum FieldsTabEnum
{
	Clients = 0,
	Farms = 1,
	Fields = 2
}
