// Stand-in for DOTween (namespace DG.Tweening): the game's scripts import the namespace but
// call none of its members, so this one small type only keeps the namespace in being.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
