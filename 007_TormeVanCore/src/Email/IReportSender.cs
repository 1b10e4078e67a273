/*
 * Asynchronously sends a report to an address, using a data manager, a farm info filter and saved
 * properties, and also validates email addresses.
 */
using System.Threading.Tasks;
using TormeVan.Farm.FarmObjects;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;

namespace TormeVan.Core.Email
{
    public interface IReportSender
    {
        Task SendReport(string toAddress, IDataManager dataManager, FarmInfoFilter filter, IVelmezoSavedProperties savedProperties);
        bool ValidateEmail(string emailAddress);
    }
}
