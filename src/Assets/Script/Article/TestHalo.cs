/*
 * Five seconds after Awake, follows a point two units above the player's body, closing a
 * Time.deltaTime fraction of the remaining gap each frame. It slows as it approaches and never
 * quite reaches the point. Update adds nothing beyond the base update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestHalo : EnemyBase
{
    public override void Awake()
    {
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();

        StartCoroutine(_Start());
    }

    public override void Update()
    {
        base.Update();
        if(IsSetupComplete == false)
        {
            return;
       }
    }

    IEnumerator _Start()
    {
        yield return new WaitForSeconds(5);

        while(true)
        {
            transform.position = Vector3.Lerp(transform.position, m_PlayerBody.transform.position + Vector3.up * 2, Time.deltaTime);
            yield return null;
        }
    }
}
