/*
 * Enemy that adds nothing to the behaviour inherited from EnemyBase.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

namespace Enemy.Laboratory
{
    public class HolySlug : EnemyBase
    {
    }
}
