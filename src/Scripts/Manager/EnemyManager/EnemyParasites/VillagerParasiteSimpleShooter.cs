/*
 * Execution plays the given animation on this object and destroys the object once that animation's
 * normalized time reaches 1. Each "OutParasite" animation event launches the given parasite from
 * this object's position toward the player's position at that moment.
 */
using UniRx;
using UnityEngine;

public class VillagerParasiteSimpleShooter : MonoBehaviour
{
    Animator Animator { get; set; }
    /// <summary>
    /// AddComponent runs Awake immediately, so Animator is already set when VillagerParasite calls
    /// Execution right after adding this component.
    /// </summary>
    void Awake()
    {
        Animator = GetComponent<Animator>();
    }

    public void Execution(VillagerParasite parasite, string infAnimationName, PlayerControler playerController, float attackTime)
    {
        Animator.Play(infAnimationName);

        // 消滅宣言
        Animator
            .ObserveEveryValueChanged(_ => Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            .Where(isPlaying => isPlaying == false)
            .Subscribe(isPlaying =>
            {
                Destroy(Animator.gameObject);
            })
            .AddTo(gameObject);

        // 触手発射訳
        Animator.GetComponent<VariousAnimEvent>().vaeStringFuncProp
            .Where(eventName => eventName == "OutParasite")
            .Subscribe(_ =>
            {
                // Position and parent are read when the event fires, not when Execution is called.
                var parasitePos = transform;
                CommonUtillity.OutParasite(parasite
                            , parasitePos.position
                            , playerController.transform.position
                            , parasitePos.parent
                            , attackTime
                            , CommonUtillity.OutParasiteTurnType.RightInverse);
            })
            .AddTo(gameObject);
    }
}
