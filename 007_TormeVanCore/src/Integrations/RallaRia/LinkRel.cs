/*
 * Lists link relation kinds as an enum with implicit values in declaration order, Self being 0 and
 * NextPage 27, so inserting a member renumbers every later one.
 */
namespace TormeVan.Core.Integrations.RallaRia;

public enum LinkRel
{
    Self,
    Organizations,
    Addresses,
    Staff,
    Operators,
    Clients,
    Farms,
    Fields,
    AddField,
    Boundaries,
    FieldOperation,
    Files,
    TransferableFiles,
    UploadFile,
    SendFileToMachine,
    Machines,
    AddMachine,
    WdtCapableMachines,
    OrganizationMaintenancePlans,
    Job,
    Tasks,
    Chemicals,
    AddChemical,
    Varieties,
    AddVariety,
    Assets,
    Notifications,
    NextPage
}
