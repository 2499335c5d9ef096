/*
 * Holds an integer stamina that Awake sets to defaultStamina. Spending clamps at zero and
 * supplying clamps at defaultStamina; ResumeStamina restores defaultStamina but never above 99.
 */
using UnityEngine;

public class Stamina_Status : MonoBehaviour
{
    public int defaultStamina;
    public int stamina { get; set; }
    public float rate { get { return 0.0f; } }
    
    private void Awake()
    {
        stamina = defaultStamina;
    }

    public void UseStamina(int inUseStamina)
    {
        stamina = Mathf.Max(0, stamina - inUseStamina);
    }

    public void SupplyStamina(int num)
    {
        stamina = Mathf.Min(defaultStamina, stamina + num);
    }

    public void ResumeStamina()
    {
        stamina = Mathf.Min(99, defaultStamina);
    }

    private void Update()
    {
    }
}
