/*
 * Death process whose start does nothing: no animation, UI or game over follows.
 */
using UnityEngine ;

namespace DeadProcess
{
    public class NoGameOver : ProcessBase
    {
        protected override void OnStartProcess()
        {
            // なにもしない
        }
    }
}
