// Stand-in for UnityEngine (Unity engine): UnityEngine.Assertions, which the game imports;
// none of its checks is called.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
