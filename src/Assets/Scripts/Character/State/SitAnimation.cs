/*
 * Each frame, copies SitAction.isSitting into the Animator's "sit" bool. Both components are
 * required on the same object, so Awake finds them.
 */
using UnityEngine;

/// <summary>
/// 座り状態をアニメーターに反映する
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SitAction))]
public class SitAnimation : MonoBehaviour {

    // 変数
    public SitAction sitAction { get; private set; }
    public Animator animator { get; private set; }

    // 初期化
    private void Awake() {

        animator = GetComponent<Animator>();
        sitAction = GetComponent<SitAction>();

    }

    // 更新
    private void Update() {

        animator.SetBool("sit", sitAction.isSitting);
    }

}
