/*
 * Behaviour tree leaf node for an action: it reports that no child can be attached and keeps
 * NodeChild's display text unchanged.
 */
namespace NORROVIO.BehaviourTree
{
    /// <summary>
    /// 行動ノード
    /// 次に伸ばすことはできない
    /// </summary>
    public class Action : NodeChild
    {
        //■プロパティ
        public override bool enabledAtachChild {
            get { return false; }
        }
        //■メソッド
        public override string GetDispText()
        {
            return base.GetDispText();
        }
    }
}
