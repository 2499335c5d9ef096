// Stand-in for Effekseer: imported by the game's scripts, none of its members called;
// this one small type keeps the namespace in being.
namespace Effekseer
{
    public static class EffekseerInfo
    {
    }
}
