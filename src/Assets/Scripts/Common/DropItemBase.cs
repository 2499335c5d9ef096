/*
 * Base for drop items; exposes their Rigidbody2D, fetched anew by GetComponent on every access.
 */
using UnityEngine;

/// <summary>
/// アイテムが出るシーンをここで
/// </summary>
public class DropItemBase : MonoBehaviour {

    // 継承先するならパブリックでアロー
    public virtual Rigidbody2D Rigidbody2D
    {
        get
        {
            return this.GetComponent<Rigidbody2D>();
        }
    }

}
