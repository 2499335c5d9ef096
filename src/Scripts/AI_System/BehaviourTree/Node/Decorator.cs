/*
 * Wraps a single child: the sealed OnUpdate ticks that child and passes its status to _OnUpdate,
 * which subclasses override to turn it into their own result.
 */
namespace NORROVIO.BehaviourTree {
    /// <summary> デコレータのベースクラス。何かしたい時に継承 </summary>
    public class Decorator : NodeChild
    {
        /// <summary>
        /// isValid and enabledAtachChild together allow exactly one child: a childless decorator is
        /// invalid, and attaching is refused once one child exists.
        /// </summary>
        public override bool isValid => children.Count != 0;

        public override bool enabledAtachChild
        {
            get
            {
                return children.Count == 0;
            }
        }

        //-------------------------------------------------------------------------------------------
        protected sealed override TypeStatus OnUpdate()
        {
            // With zero or more than one child it fails without ticking anything.
            if (children.Count != 1)
            {
                return TypeStatus.Failure;
            }

            var status = children[0].Update();
            return _OnUpdate(status);
        }

        //-------------------------------------------------------------------------------------------
        protected virtual TypeStatus _OnUpdate(TypeStatus inChildStatus)
        {
            // The base ignores the child's status and always succeeds.
            return TypeStatus.Success;
        }

        //-------------------------------------------------------------------------------------------
        public override string GetDispText()
        {
            return base.GetDispText();
        }
    }
}
