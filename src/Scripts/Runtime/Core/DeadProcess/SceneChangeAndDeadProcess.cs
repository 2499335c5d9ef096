/*
 * Death process that, on start, creates a SceneChangeAndDead object under the DamageManager,
 * passes it the inspector-set `param` and calls Exection.
 */
using UnityEngine;

namespace DeadProcess
{
    public class SceneChangeAndDeadProcess : ProcessBase
    {
        public SceneChangeAndDead.Param param;

        protected override void OnStartProcess()
        {
            var scad = new GameObject("SceneChangeAndDead").AddComponent<SceneChangeAndDead>();
            scad.transform.parent = Finder.GetManager<DamageManager>().transform;
            scad.param = param;
            scad.Exection();
        }
    }
}
