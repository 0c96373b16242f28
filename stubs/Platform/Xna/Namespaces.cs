// Stand-ins for namespaces that the project imports and uses nothing from: XNA's
// Microsoft.Xna.Framework.Storage and Microsoft.Xna.Framework.Net (removed in MonoGame) and Silverlight's System.Json.
namespace Microsoft.Xna.Framework.Storage
{
    internal static class StorageNamespace
    {
    }
}

namespace Microsoft.Xna.Framework.Net
{
    internal static class NetNamespace
    {
    }
}

namespace System.Json
{
    internal static class JsonNamespace
    {
    }
}
