/*
 * Traps the target in a web. Start blocks hammer, shoot and sit through restriction components,
 * registers a movement rate, creates a GachaGachaSystem and may overlay a sprite on the target.
 * Update counts the time down and updates the GachaGachaSystem. The status ends when either the
 * time runs out or that system reports Success, removing the rate and the overlay before
 * DestroyStatus. Attaching again while one is present only refreshes its timer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 蜘蛛の巣
/// </summary>
public class Spider_Status : AdditiveStatus
{
    public enum AdditiveMode
    {
        None,
        RestrictAllAction,
    }

    public float               slowScaleMove;
    public float               time;
    public AdditiveMode        mode;
    public Sprite              addtiveSpriteOnPlayer;
    public GachaGachaSystem.Data  gachaGachaData;

    private float              _time;
    private GachaGachaSystem   _gachaGachaSystem { get; set; }
    
    public Rigidbody2D      _rigidbody2D        { get; private set; }
    public GroundChecker    groundChecker       { get; private set; }
    public MoveAction       moveAction          { get; private set; }

    private DeadAction      deadAction          { get; set; }
    private SpriteRenderer  additiveRenderer    { get; set; }

    public override bool EnableAttach(AttackTarget inAttackTarget)
    {
        var beforeAttached = inAttackTarget.GetComponentInChildren<Spider_Status>();
        if (beforeAttached == null)
        {
            // 常に付与.
            return true;
        }

        // 既に付与されている場合は時間を戻す.
        beforeAttached._Reset();
        return false;
    }

    private void _Reset()
    {
        _time = time;
    }

    public override void Start()
    {
        base.Start();

        _time = time;

        moveAction      = target.GetComponent<MoveAction>();
        groundChecker   = target.GetComponent<GroundChecker>();
        _rigidbody2D    = target.GetComponent<Rigidbody2D>();
        deadAction      = target.GetComponent<DeadAction>();

        // Each restriction is registered with this status as its owner and a condition that always
        // returns true.
        RestrictionBase.SetRestriction<HammerRestriction>(target, this, _ => true);
        RestrictionBase.SetRestriction<ShootRestriction> (target, this, _ => true);
        RestrictionBase.SetRestriction<SitRestriction>   (target, this, _ => true);

        // Created once per attach, so a refreshed status keeps its progress; _Reset only resets
        // _time.
        _gachaGachaSystem = new GachaGachaSystem(gachaGachaData);

        _SetSprite(target);

        if (moveAction.TrySetRate(statusName, _RateAction) == -1)
        {
            DestroyStatus();
        }
    }

    private void _SetSprite(GameObject target)
    {
        if (addtiveSpriteOnPlayer == null)
        {
            return;
        }

        // The overlay is a new GameObject under the target renderer's transform at zero offset. It
        // is drawn one sorting order above that renderer, in the same layer.
        additiveRenderer = new GameObject("AdditiveStatus: " + name).AddComponent<SpriteRenderer>();

        var renderer = target.GetComponent<SpriteRenderer>();
        additiveRenderer.sortingLayerName = renderer.sortingLayerName;
        additiveRenderer.sortingOrder = renderer.sortingOrder + 1;
        additiveRenderer.transform.parent = renderer.transform;
        additiveRenderer.transform.localPosition = Vector3.zero;
        additiveRenderer.sprite = addtiveSpriteOnPlayer;
    }

    float _RateAction()
    {
        return slowScaleMove;
    }

    void Update()
    {

        // The overlay is removed as soon as the target's DeadAction reports death, while the
        // status itself keeps counting.
        if (deadAction != null && deadAction.isDied && additiveRenderer != null)
        {
            Destroy(additiveRenderer.gameObject);
            additiveRenderer = null;
        }

        _time -= UnityEngine.Time.deltaTime;
        bool bDestroy = (_time < 0.0f);

        // Success ends the status even when time remains.
        if (_gachaGachaSystem.Update() == GachaGachaSystem.TypeStatus.Success)
        {
            bDestroy = true;
        }

        if (bDestroy)
        {
            moveAction.UnsetRate(statusName);
            if (additiveRenderer != null)
            {
                Destroy(additiveRenderer.gameObject);
                additiveRenderer = null;
            }
            DestroyStatus();
        }
    }
}
