/*
 * Builds the stage-level parameter dictionary for the Stage passed to Start.
 */
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
    public class Stage_ParamsControler : ParamsControler_Base
    {
        public Stage stage { get; private set; }

        public void Start(Stage inStage)
        {
            stage = inStage;
            CreateDict();
        }
    }
}
