/*
 * Arrival marker for scene changes: SetupPosition moves a target to this marker's x and y while
 * keeping the target's z, and turns it to face defaultDirection when it has a DirectionHandler.
 */
using NORROVIO;
using UnityEngine;
using NORROVIO.Common;
using Object = UnityEngine.Object;

public class ScenePosition : MonoBehaviour {
    public     bool     isDefault;
    public     string   positionName;

    public     TypeDirection    defaultDirection;

    // シーン遷移後の座標を作る
    public void SetupPosition( Transform tgtTransform )
    {
        var pos = tgtTransform.position;
        pos.x = transform.position.x;
        pos.y = transform.position.y;
        tgtTransform.position = pos;

        var directionHandler = tgtTransform.GetComponent<DirectionHandler>();

        // プレイヤーの向いている方向を変更する
        if( null != directionHandler ) {
            // Any value other than Left makes the target face right.
            if( TypeDirection.Left == defaultDirection ) {
                directionHandler.Left();
            } else {
                directionHandler.Right();
            }
        }
    }

}
