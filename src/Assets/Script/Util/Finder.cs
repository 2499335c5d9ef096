/*
 * Static helpers for finding components: walking up a transform's parents, scanning tagged objects
 * (the "Manager" tag serves manager lookups), and listing components on an object, its children or
 * the "Root"-tagged hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;



public static class Finder
{
    // 親を見つける。主に自分の親を見つけるのに使う
    public static T SearchOwner<T>(Component inBehaviour) where T : Component
    {
        var trans = inBehaviour.transform;
        string name = inBehaviour.name;
        var behavior = trans.gameObject.GetComponent<T>();

        while (trans != null)
        {
            behavior = trans.gameObject.GetComponent<T>();
            if (behavior != null)
            {
                return behavior;
            }
            trans = trans.parent;
        }


        // Reached only when no object up to the root has a T, so behavior holds the root's null
        // result.
        return behavior;
    }

    // 全シーンから指定タグのついたGameObjectから検索
    public static T GetScriptWithTag<T>(string tagName) where T : MonoBehaviour
    {
        // The first match in the array wins, so when several tagged objects hold a T, only one is
        // ever returned.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag(tagName))
        {
            var behavior = go.GetComponent<T>();
            if (behavior != null)
            {
                return behavior;
            }
        }

        return null;
    }

    public static T GetManager<T>() where T : MonoBehaviour
    {
        return GetScriptWithTag<T>("Manager");
    }

    public static IEnumerable<GameObject> GetMyAllObject(GameObject inObject)
    {
        yield return inObject;
        // Iterating a Transform visits direct children only, so deeper descendants are not
        // yielded.
        foreach (Transform child in inObject.transform)
        {
            yield return child.gameObject;
        }
    }

    public static IEnumerable<T> GetAllObjectsInChidren<T>(GameObject inObject, bool includeInactive = true) where T : class
    {
        var mons = inObject.GetComponentsInChildren<MonoBehaviour>(includeInactive);
        foreach (var mon in mons)
        {
            // The `is` filter lets T be an interface; components that are not MonoBehaviours are
            // never yielded.
            if (mon is T)
            {
                yield return mon as T;
            }
        }
    }

    public static IEnumerable<T> GetAllObjects<T>(GameObject inObject) where T : class
    {
        var mons = inObject.GetComponents<MonoBehaviour>();
        foreach (var mon in mons)
        {
            if (mon is T)
            {
                yield return mon as T;
            }
        }
    }

    public static IEnumerable<T> GetComponentsFromRoot<T>() where T : Component
    {
        var root = GameObject.FindGameObjectWithTag("Root");
        foreach (var component in root.GetComponentsInChildren<T>())
        {
            yield return component;
        }
    }
}
