// Namespaces that gxLevelMode (PelraZo) and gxAiVehicle (RenviRen.Localization) import and use nothing from.
namespace PelraZo { }

namespace RenviRen.Localization { }
