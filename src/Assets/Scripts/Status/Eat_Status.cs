/*
 * Holds a sprite and a settable isEat flag for other components; it has no behavior.
 */
using UnityEngine;

/// <summary>
/// 「食う」したときの処理まとめ
/// </summary>
public class Eat_Status : MonoBehaviour
{
    public Sprite eatSprite;
    public bool isEat { get; set; }
}
