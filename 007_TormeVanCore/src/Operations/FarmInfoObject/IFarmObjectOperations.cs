namespace TormeVan.Core.Operations.FarmInfoObject;

// The farm info operations of each kind of farm object, registered one by one and handed to the
// farm operation runner.

public interface IBinOperations : IFarmInfoOperations { }

public interface ICropOperations : IFarmInfoOperations { }

public interface IClientOperations : IFarmInfoOperations { }

public interface IFarmOperations : IFarmInfoOperations { }

public interface IFieldOperations : IFarmInfoOperations { }

public interface IOffsetOperations : IFarmInfoOperations { }

public interface ITruckOperations : IFarmInfoOperations { }
