/*
 * Enemy that eases its x position toward the player each frame, but only while its body box would
 * stay inside a movement area. Until NotifyManagerSetupEnded finds the player, Update does
 * nothing.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;

namespace Enemy.Laboratory
{
    public class Kaodango : MonoBehaviour,ISequenceObserver
    {
        PlayerControler m_PlayerControler = null;

        [LabelText("移動可能範囲")]
        public Collider2D m_MovingArea;
        [LabelText("動ける判定")]
        public BoxCollider2D m_Body;
        [LabelText("移動速度係数")]
        public float m_MoveRate;

        public void NotifyManagerSetupEnded()
        {
            m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        }

        public void Update()
        {
            if(m_PlayerControler == null)
            {
                return;
            }

            //プレイヤーのx座標
            var player_x = m_PlayerControler.transform.position.x;

            //プレイヤーのx座標に向かってゆっくり落ち着いた移動をする
            var moved_x = Mathf.Lerp(transform.position.x, player_x, m_MoveRate * Time.deltaTime);

            var body_bounds = m_Body.bounds;

            //x座標だけ動かせば実質z座標の移動になる
            var moved_position = CommonUtillity.SetX(this.transform.position, moved_x);

            //移動したら中心座標もずらす(weaponごとにしょっちゅう行われる処理じゃないのでここで移動)
            body_bounds.center = moved_position;

            //移動可能範囲外ならその後の処理はしない
            if (!m_MovingArea.OverlapPoint(body_bounds.min))
            {
                return;
            }

            if (!m_MovingArea.OverlapPoint(body_bounds.max))
            {
                return;
            }

            //移動処理
            transform.position = moved_position;
        }
    }
}
