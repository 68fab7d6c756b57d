/*
 * Node of a pool's linked list; Return hands it back to the pool that created it.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour 
{	
    public PoolObject next;
    public PoolObject prev;
    public PoolManager parent;
    public PoolManager current;

    internal void Return()
    {
        parent.AddToPool(this);
    }
}
