/*
 * Shared extension helpers for Animator playback checks, mirroring a Rect horizontally, finding
 * child objects by path, and adding or fetching a Rigidbody2D_Controler on a MonoBehaviour's
 * GameObject.
 */
using UnityEngine;

namespace NORROVIO_Extension
{
    public static class NORROVIO_Extension
    {
        /// <summary>
        /// stateの正規化時間が1未満だったらtrue
        /// </summary>
        public static bool IsStatePlaying(this Animator anim,int state = 0)
        {
            // The int is passed as the layer index, not a state; normalizedTime counts
            // play-throughs, so this turns false at the end of the first one and stays false after
            // that for a looping state.
            return anim.GetCurrentAnimatorStateInfo(state).normalizedTime < 1;
        }

        /// <summary>
        /// 左右反転
        /// </summary>
        public static Rect Flip(this Rect rect)
        {
            // Mirrors across x = 0: x 2 with width 3 spans 2 to 5 and becomes x -5, spanning -5 to
            // -2.
            return new Rect(-rect.x - rect.width, rect.y, rect.width, rect.height);
        }

        /// <summary>
        /// GameObject
        /// </summary>
        public static GameObject FindChild(this GameObject obj,string inPath)
        {
            // Transform.Find takes a slash-separated path relative to obj and returns null when
            // nothing matches, which comes back here as a null GameObject.
            var tTrans = obj.transform.Find(inPath);
            if (tTrans == null) return null;
            var tRetObj = tTrans.gameObject;
            if (tRetObj == null) return null;
            return tRetObj;
        }
        /// <summary>
        /// T
        /// </summary>
        public static T FindChild<T>(this GameObject obj, string inPath) where T : Component
        {
            var tObj = FindChild(obj,inPath);
            // Returns null when the path is missing or when the child has no component of type T.
            if(tObj == null) return default(T);
            return tObj.GetComponent<T>();
        }


        /// <summary>ボディを作る</summary>
        public static void SetRigidbody2D_Controler(this MonoBehaviour me)
        {
            // Adds the component only when the GameObject has none, so this method never adds a
            // second one.
            if (me.gameObject.GetComponent<Rigidbody2D_Controler>() == null) {
                me.gameObject.AddComponent<Rigidbody2D_Controler>();
            }
        }
        /// <summary>ボディ</summary>
        public static Rigidbody2D_Controler GetRigidbody2D_Controler(this MonoBehaviour me)
        {
            // Makes sure the component exists before fetching it, so callers need not call
            // SetRigidbody2D_Controler first.
            NORROVIO_Extension.SetRigidbody2D_Controler(me);

            return me.gameObject.GetComponent<Rigidbody2D_Controler>();
        }
    }
}
