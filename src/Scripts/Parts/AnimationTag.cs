/*
 * Stores animation tag names in a set so later code can ask whether a tag was recorded; duplicates
 * are stored once, and Reset clears the set.
 */
using System.Collections.Generic;
using UnityEngine;
public class AnimationTag : MonoBehaviour
{
    public HashSet<string> _hashSet;

    // Use this for initialization
    void Awake(){
        _hashSet = new HashSet<string>();
    }

    public void Start(){
        
    }

    public void SetAnimationTag( string name ){
        _hashSet.Add( name );
    }

    public void Reset() {
        _hashSet.Clear();
    }

    public bool PastAnimationTag( string name ){
        return _hashSet.Contains( name );
    }
}
