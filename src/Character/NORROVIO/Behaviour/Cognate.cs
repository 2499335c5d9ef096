/*
 * Spawns the assigned BehaviourPlayer prefab at this placeholder's world placement, then
 * re-parents so the spawn takes this object's place in the hierarchy and this object becomes its
 * child. Optionally it copies a Rigidbody2D_Controler mode and this object's sorting layer onto
 * the spawn. Finally it removes this object's SpriteRenderer.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

/// <summary>
/// プレハブ
/// シーンに敵 キャラクターを配置する場合に、どのキャラクターか指定する時に利用する
/// </summary>
public class Cognate : MonoBehaviour {
    public NORROVIO.BehaviourTree.BehaviourPlayer behaviourPlayer = default;
    public BT_Param[] paramArray;

    // Cognate自身のSortingLayerを全ての、behaviourPlayerにコピーする
    public bool overwriteSortingLayer;

    // behaviourPlayer.Rigidbody2D_Controler.Rigidbody2Dモードの上書き
    public bool overwriteRigidBodyMode;
    public Rigidbody2D_Controler.Mode rigidBodyMode;


    // 初期化
    public BehaviourPlayer instPlayer { get; private set; }
    void Awake() {

        // 敵、キャラクタープレハブを複製する
        instPlayer = Instantiate(behaviourPlayer);


        // 複製した敵の親に自分を登録
        instPlayer.transform.parent = transform;

        // 敵のTransformを自分と挿げる
        instPlayer.transform.localPosition = Vector3.zero;
        // With this object as temporary parent, zero local position, identity rotation and unit
        // scale give the spawn this object's world placement, which later parent changes keep.
        instPlayer.transform.localRotation = Quaternion.identity;
        instPlayer.transform.localScale = Vector3.one;

        // 複製した敵の親に登録
        instPlayer.transform.parent = this.transform.parent;


        // 自分の親に複製プレイヤーを登録
        this.transform.parent = instPlayer.transform;

        // Links the spawn back to its placeholder.
        instPlayer.cognate = this;

        instPlayer.name = this.name;

        // 複製プレイヤーのRigidbody2Dモードを上書きする
        if (overwriteRigidBodyMode) {
            // The mode is overwritten only when the spawn's root has a Rigidbody2D_Controler.
            var rigidbody = instPlayer.GetComponent<Rigidbody2D_Controler>();
            if (rigidbody != null) {
                rigidbody.mode = rigidBodyMode;
            }
        }

        // The spawn takes this object's former name, and this object is renamed around it; for
        // example, "Slime" becomes "cognate(Slime)".
        this.name = string.Format("cognate({0})", instPlayer.name);
        {
            // 自身のSortingLayerを、インスタンスオブジェクト以下の子供に同期させる
            SpriteRenderer sortingSpriteRenderer = this.GetComponent<SpriteRenderer>();
            if (overwriteSortingLayer) {
                // Passing true includes inactive children, so hidden parts also receive the layer.
                foreach (SpriteRenderer renderer in instPlayer.GetComponentsInChildren<SpriteRenderer>(true)) {
                    renderer.sortingLayerID = sortingSpriteRenderer.sortingLayerID;
                }
            }

            // 存在してはいけないので消す
            Destroy(sortingSpriteRenderer);
        }
    }
}
