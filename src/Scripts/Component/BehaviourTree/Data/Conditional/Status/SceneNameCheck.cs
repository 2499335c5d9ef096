/*
 * Succeeds when the string parameter named by data.label equals the scene name reported by
 * SequenceManager; both are read on every update, so a parameter or scene change shows on the next
 * tick.
 */
using UnityEngine;

namespace Conditional.Status
{
    /// <summary>パラメータのシーン名に一致しているかどうかチェック</summary>
    public class SceneNameCheck : StatusCheckerBase
    {
        //■変数
        public string sceneName;

        //■プロパティ
        public override string explain {
            get { return "BT_ParamのタイプがBoolのものの値を返します"; }
        }
        //■メソッド
        public override void Init() { }
        //■メソッド
        public override NORROVIO.BehaviourTree.TypeStatus OnUpdate()
        {
            sceneName = paramsControler.GetObject<string>(data.label);

            var currentSceneName = Finder.GetManager<SequenceManager>().GetCurrentSceneName();

            // C# string equality compares content ordinally and case-sensitively, so the names
            // must match exactly.
            if (sceneName == currentSceneName) {
                return NORROVIO.BehaviourTree.TypeStatus.Success;
            }
            return NORROVIO.BehaviourTree.TypeStatus.Failure;
        }
    }
}
