/*
 * Each frame moves straight toward the player's body collider, which it finds by the "Player" tag
 * in Awake, at one world unit per second.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class TestGhost : MonoBehaviour
{
    protected Collider2D m_PlayerBody;
    protected PlayerControler m_PlayerControler;
    void Awake()
    {
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();
    }
    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, m_PlayerBody.transform.position, Time.deltaTime);
    }
}
