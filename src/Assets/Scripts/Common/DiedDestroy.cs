/*
 * Destroys its own game object once a DeadAction on deadActionRoot reports death, and once any
 * DeadAnimation there reports that its action has ended.
 */
using UnityEngine;

public class DiedDestroy : MonoBehaviour
{
    public DeadAction deadAction { get; private set; }
    public DeadAnimation deadAnimation { get; private set; }

    public GameObject deadActionRoot;

    void Awake()
    {
        // Falls back to this object when no root is assigned.
        if (deadActionRoot == null)
        {
            deadActionRoot = gameObject;
        }

        deadAction = this.deadActionRoot.GetComponent<DeadAction>();
        deadAnimation = this.deadActionRoot.GetComponent<DeadAnimation>();

        return;
    }

    void Update()
    {
        // Without a DeadAction the object is never destroyed.
        if(deadAction == null){return;}
        if(!deadAction.isDied){return;}
        if(deadAnimation != null && !deadAnimation.actionEnd)
        {
            return;
        }

        Destroy(this.gameObject);
    }
}
