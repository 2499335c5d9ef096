// Stand-in for Sirenix Odin Inspector: the game imports the namespaces Sirenix and
// Sirenix.Utilities without using anything from them; these small types keep them in being.
namespace Sirenix
{
    public static class OdinInfo
    {
    }
}

namespace Sirenix.Utilities
{
    public static class UtilitiesInfo
    {
    }
}
