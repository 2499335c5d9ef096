/*
 * Pickup that gives stamina and removes itself when any collider under a Player-tagged object
 * enters its trigger.
 */
using UnityEngine;

public class SupplyArrow : DropItemBase {

    public int supplyValue;

    void OnTriggerEnter2D(Collider2D colider)
    {
        if (colider == null) { return; }

        var tmp = colider.transform;
        if (tmp == null) { return; }

        // Walks up the parents so that a hit on any child of the player counts.
        while (tmp != null)
        {
            if (tmp.gameObject.tag == "Player")
            {
                Finder.GetManager<PlayerManager>().SupplyStamina(this.supplyValue);
                Destroy(base.gameObject);
                break;
            }

            tmp = tmp.parent;
        }
    }
}
