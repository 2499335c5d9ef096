using UnityEngine;
using UnityEngine.SceneManagement;

namespace NORROVIO.Start
{
    public static partial class GameScenes
    {
        static void RegisterGameScenes()
        {
        }
    }
}
