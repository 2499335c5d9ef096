/*
 * While the zombie's search area touches the player's body, the test waits, mirrors the player
 * across x = 0 (x 3 becomes -3) and waits again. It stops at the first check that finds no
 * contact, which means it ends at once if there is none at the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TI_Zombie_WhyHandsUp : TI_TestBase
{
    public GameObject zombie;
    public float changeTime;
    public float checkTime;

    protected override IEnumerator _ExecCoroutineGround()
    {
        var colZombie = zombie.transform.Find("search_area").gameObject.GetComponent<Collider2D>();
        var colPlyBody = playerControler.transform.Find("body").gameObject.GetComponent<Collider2D>();

        while (colZombie.IsTouching(colPlyBody))
        {
            yield return new WaitForSeconds(changeTime);
            playerControler.transform.position = Vector3.Scale(playerControler.transform.position, new Vector3(-1.0f, 1.0f, 1.0f));
            yield return new WaitForSeconds(checkTime);
        }
    }
}
