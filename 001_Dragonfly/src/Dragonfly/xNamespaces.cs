// Namespaces the framework's and the game's files import but take no type from. A namespace reaches
// another assembly only through a type declared in it, hence the empty internal classes.
namespace Dragonfly.Utilities
{
	/// <summary>
	/// Removing one of these classes breaks every using directive for that namespace in the files
	/// that import it.
	/// </summary>
	internal class xNamespace { }
}

namespace Dragonfly.NetComm
{
	internal class xNamespace { }
}

namespace Dragonfly.Physics
{
	internal class xNamespace { }
}

namespace Dragonfly.ParticleSystemTypes
{
	internal class xNamespace { }
}

namespace Dragonfly.GamerServicesComponent
{
	internal class xNamespace { }
}
