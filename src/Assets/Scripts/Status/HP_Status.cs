/*
 * Tracks hit points that start and reset at maxHP; rate is a percentage, for example hp 30 of 120
 * gives 25.
 */
using UnityEngine;

public class HP_Status : MonoBehaviour
{
    public int maxHP;
    public int hp { get; set; }
    public float rate { get { return ((float)hp / (float)maxHP) * 100.0f; } }

    private void Awake()
    {
        hp = maxHP;
    }

    public void ResetHP()
    {
        hp = maxHP;
    }
}
