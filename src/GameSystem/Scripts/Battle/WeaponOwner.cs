using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// 武器の持ち主
/// </summary>
public class WeaponOwner : MonoBehaviour
{
    // Subject
    public Subject<Weapon> m_SubjectKilled = new Subject<Weapon>();
    /// <summary>
    /// UniRx subjects call their subscribers synchronously inside OnNext, so those actions run
    /// before KilledAction or SendDamageAction returns.
    /// </summary>
    public Subject<Weapon> m_SubjectSendDamage = new Subject<Weapon>();

    /// <summary>
    /// 殺せた(驚け)
    /// </summary>
    /// <param name="weapon"></param>
    public void KilledAction( Weapon weapon )
    {
        m_SubjectKilled.OnNext(weapon);
    }

    /// <summary>
    /// ダメージを送った(だからアクションしろ)
    /// </summary>
    /// <param name="weapon"></param>
    public void SendDamageAction( Weapon weapon )
    {
        m_SubjectSendDamage.OnNext( weapon );
    }
}
