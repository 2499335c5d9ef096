/*
 * Blinks an animated element by alternating open and closed states for random durations. Awake
 * starts the timer, but nothing happens until SetBlinkMode(true). Update then counts down and
 * plays the close or open animation from its start only when the state flips. Turning the mode off
 * plays the open animation.
 */
using UnityEngine;
using NORROVIO_UI;

/// <summary>
///  瞬き処理を持つ
///  Editorのデフォルト状態はオープン状態のため、AnimationPlayで初期状態を再生すると確定的だが、ラグがあるので直接処理
/// </summary>
[RequireComponent(typeof(Animator))]
public class UI_Blink : MonoBehaviour
{
    public float openTimeMax;
    public float openTimeMin;
    public float closeTimeMax;
    public float closeTimeMin;

    /// <summary>
    /// アニメーター
    /// 使うならAnimationPlayで初期状態を着せる
    /// </summary>
    public Animator animator { get; private set; }
    /// <summary>
    /// ブリンク処理タイマー
    /// </summary>
    public float timer { get; private set; }
    /// <summary>
    /// 状態
    /// </summary>
    public bool isClosed { get; private set; }
    /// <summary>
    /// ブリンク処理を行うかどうか
    /// </summary>
    public bool isBlinkMode { get; private set; }

    //--- メソッドの定義 ---
    /// <summary>
    /// 初期設定
    /// </summary>
    private void Awake()
    {
        //初期設定
        animator = GetComponent<Animator>();
        // The first open period is chosen here, and it is replaced whenever blink mode is switched
        // on.
        timer = Random.Range(openTimeMin, openTimeMax);
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        if (isBlinkMode == false)
        {
            return;
        }

        // The timer stops at zero; only a timer at zero flips the state, so on every other frame
        // Update returns early below.
        timer = Mathf.Max(0, timer - Time.deltaTime);
        var isNextClosed = isClosed;
        //時間がが来たら, change開閉
        if (timer <= 0.0f)
        {
            isNextClosed = !isNextClosed;
            //状態次第時間変更
            if (isNextClosed == true)
            {
                // Example: a close range of 0.1 to 0.2 keeps the element closed for 0.1 to 0.2
                // seconds before it reopens.
                timer = Random.Range(closeTimeMin, closeTimeMax);
            }
            else
            {
                timer = Random.Range(openTimeMin, openTimeMax);
            }
        }
        
        if (isNextClosed == isClosed)
        {
            return;
        }

        //状態変更
        isClosed = isNextClosed;
        if (isClosed == true)
        {
            animator.Play("close", 0, 0.0f);
        }
        else
        {
            animator.Play("open", 0, 0.0f);
        }
    }

    /// <summary>
    /// ブリンク処理のセット
    /// </summary>
    /// <param name="isBlink">true にすると処理を行う, 閉じる処理はしないのでパーツから上書きする</param>
    public void SetBlinkMode(bool isBlink)
    {
        // A repeated call with the same value does nothing, so the timer is not reset and the open
        // animation is not replayed.
        if (isBlink == isBlinkMode)
        {
            return;
        }

        isBlinkMode = isBlink;

        //オフならオープンを正する
        if (isBlinkMode == false)
        {
            animator.Play("open", 0, 0.0f);
        }
        else //オンならタイマーをリセットする
        {
            timer = Random.Range(openTimeMin, openTimeMax);
        }
    }
}
