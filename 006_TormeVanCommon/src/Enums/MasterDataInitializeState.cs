namespace TormeVan.Common.Enums
{
    public enum MasterDataInitializeState : byte
    {
        /// <summary>
        /// Byte-backed; the default value is Uninitialized.
        /// </summary>
        Uninitialized,
        Initialized,
        Required = Uninitialized,
        NoFarmInfo = Uninitialized,
        // The shell corrects the controller's clock only once master data is initialized.
        Walk = Initialized
    }
}
