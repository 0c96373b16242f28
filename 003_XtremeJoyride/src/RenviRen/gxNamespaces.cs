// A namespace that gxAiVehicle imports and uses nothing from.
namespace RenviRen.Localization { }
