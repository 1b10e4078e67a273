using TormeVan.Farm.FarmObjects;



namespace TormeVan.Core.DataModels;

// Filtering criteria for farm info used on workflow pages, including transfer and load start.
public class FarmInfoFilter
{
    public FarmInfoFilter () { }
    public FarmInfoFilter (Client selectedClient, Farm.FarmObjects.Farm selectedFarm, Field selectedField, Crop selectedCrop)
    {
        SelectedClient = selectedClient;
        SelectedFarm = selectedFarm;
        SelectedField = selectedField;
        SelectedCrop = selectedCrop;
    }
    // additional properties that should help with pre-selecting location or commodity info.
    public Client SelectedClient { get; set; }
    public Farm.FarmObjects.Farm SelectedFarm { get; set; }
    public Field SelectedField { get; set; }
    /// <summary>
    /// Unlike the other selections, this one has no setter, so only the four-argument constructor
    /// can set it. With the empty constructor it stays null.
    /// </summary>
    public Crop SelectedCrop { get; }
}
