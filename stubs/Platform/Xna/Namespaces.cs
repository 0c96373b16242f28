// Stand-ins for namespaces that Dragonfly imports and uses nothing from:
// XNA's Microsoft.Xna.Framework.Storage (removed in MonoGame) and Silverlight's System.Json.
namespace Microsoft.Xna.Framework.Storage
{
    internal static class StorageNamespace
    {
    }
}

namespace System.Json
{
    internal static class JsonNamespace
    {
    }
}
