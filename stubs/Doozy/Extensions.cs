// Stand-in for Doozy UI (namespace Doozy.Engine.Extensions): imported by the game's scripts,
// none of its members called; this one small type keeps the namespace in being.
namespace Doozy.Engine.Extensions
{
    public static class DoozyExtensionsInfo
    {
    }
}
