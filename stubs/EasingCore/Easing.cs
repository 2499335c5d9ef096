// Stand-in for EasingCore: imported by the game's scripts, none of its members called;
// this one small type keeps the namespace in being.
namespace EasingCore
{
    public static class Easing
    {
    }
}
