/*
 * Sets an Animator trigger when this object's 2D collider meets something on the EnemyBody, Arrow,
 * Ground or Weapon layer. collideType picks whether collision or trigger callbacks react, and
 * triggerName names the trigger to set. Awake finds the Animator on this object or, failing that,
 * on the nearest parent that has one.
 */
using UnityEngine;

namespace NORROVIO.AnimationSupport
{
    public class ColliderProperty : MonoBehaviour
    {
        public enum CollideType
        {
            CollisionEnter,
            TriggerEnter
        }

        public Animator animator { get; private set; }
        public string triggerName;
        public CollideType collideType;

        /// <summary>
        /// The two flags are exclusive views of collideType, and each callback returns at once
        /// unless its own flag is set.
        /// </summary>
        public bool useCollisionEnter { get { return collideType == CollideType.CollisionEnter; } }

        public bool useTriggerEnter { get { return collideType == CollideType.TriggerEnter; } }

        // Use this for initialization
        void Awake()
        {
            // Walks up one parent at a time and stops at the first Animator found. If no ancestor
            // has one, animator stays null.
            animator = GetComponent<Animator>();
            if (animator == null) {
                Transform tmpParent = transform.parent;
                while (tmpParent != null && animator == null) {
                    animator = tmpParent.gameObject.GetComponent<Animator>();
                    tmpParent = tmpParent.parent;
                }
            }
        }

        void OnCollisionEnter2D(Collision2D incColl)
        {
            if (!useCollisionEnter) {
                return;
            }

            // An object named exactly "EnemyManager" is skipped even when its layer would pass the
            // filter below.
            if (incColl.gameObject.name == "EnemyManager") {
                return;
            }
            // Any layer other than the four named ones is ignored. NameToLayer gives -1 for a
            // layer name the project does not define, and -1 matches no object.
            if (incColl.gameObject.layer != LayerMask.NameToLayer("EnemyBody") &&
                incColl.gameObject.layer != LayerMask.NameToLayer("Arrow") &&
                incColl.gameObject.layer != LayerMask.NameToLayer("Ground") &&
                incColl.gameObject.layer != LayerMask.NameToLayer("Weapon")) {
                return;
            }

            animator.SetTrigger(triggerName);
        }

        void OnTriggerEnter2D(Collider2D inCollider)
        {
            if (!useTriggerEnter) {
                return;
            }

            // Same name and layer filter as the collision callback, so both modes react to the
            // same objects.
            if (inCollider.gameObject.name == "EnemyManager") {
                return;
            }
            if (inCollider.gameObject.layer != LayerMask.NameToLayer("EnemyBody") &&
                inCollider.gameObject.layer != LayerMask.NameToLayer("Arrow") &&
                inCollider.gameObject.layer != LayerMask.NameToLayer("Ground") &&
                inCollider.gameObject.layer != LayerMask.NameToLayer("Weapon")) {
                return;
            }

            animator.SetTrigger(triggerName);
        }
    }
}
