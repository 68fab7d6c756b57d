/*
 * Keeps idle pooled objects in an intrusive doubly linked list headed by poolRoot, with
 * __poolCount tracking its length. Get pops the head and grows the pool from prefabs when it is
 * empty. AddToPool pushes an object back, first unlinking it from whichever pool holds it.
 * AddListToPool moves a whole tail of another pool's list onto the front of this one. A
 * PoolObject's current names the pool it sits in, or null while handed out; parent names the pool
 * that created it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PoolManager
{
    public GameObject[] prefabs;
    public GameObject poolParent;
    public int poolIncrements = 4;

    public int __poolCount;

    public PoolObject poolRoot;

    public PoolManager(GameObject[] poolPrefabs, GameObject parent)
    {
        this.prefabs = poolPrefabs;
        this.poolParent = parent;
    }

    public PoolManager()
    {
        this.prefabs = null;
        this.poolParent = null;
    }

    public void AddToPool()
    {
        AddToPool((PoolObject)null);
    }

    public void AddToPool(GameObject poolObj)
    {
        AddToPool(poolObj.GetComponent<PoolObject>());
    }

    public void AddToPool(PoolObject poolObj)
    {
        if (poolObj != null)//Add back to pool
        {
            // An object still listed in a pool is unlinked there first, fixing that pool's head
            // and count, so it does not end up in two lists.
            if (poolObj.current != null)//Currently in use, remove
            {
                if (poolObj.prev)
                    poolObj.prev.next = poolObj.next;
                else
                    poolObj.current.poolRoot = poolObj.next;
                if (poolObj.next)
                    poolObj.next.prev = poolObj.prev;
                poolObj.current.__poolCount--;
                poolObj.current = null;
            }

            //Reset pool obj
            poolObj.current = this;
            poolObj.next = poolRoot;
            if (poolRoot != null)
                poolRoot.prev = poolObj;

            poolObj.prev = null;
            if (poolParent)
                poolObj.gameObject.transform.parent = poolParent.transform;

            poolRoot = poolObj;
            __poolCount++;
        }
        else if(prefabs != null && prefabs.Length > 0)//Create more instances
        {
            for (int i = 0; i < poolIncrements; i++)
            {
                // Instances cycle through the prefabs by count: with 2 prefabs, count 5 and
                // increments 4, prefabs 1, 0, 1, 0 are made and named _5 to _8.
                GameObject newObj = (GameObject.Instantiate(prefabs[__poolCount % prefabs.Length]) as GameObject);
                newObj.name = newObj.name + "_" + __poolCount;
                PoolObject newPoolObj = newObj.GetComponent<PoolObject>();
                Global.Assert(newPoolObj != null, "Must have component PoolObject added to: " + newObj);

                if (poolParent != null)
                    newObj.transform.parent = poolParent.transform;
                newObj.SetActive(true);

                newPoolObj.next = poolRoot;
                newPoolObj.prev = null;
                if (poolRoot != null)
                    poolRoot.prev = newPoolObj;

                // Only newly made objects get parent, which Return later uses.
                newPoolObj.parent = this;
                newPoolObj.current = this;

                poolRoot = newPoolObj;
                __poolCount++;
            }
        }
        else
        {
            Global.DebugLogError("Unhandled pool state: No prefabs to propogate pool");
        }
    }

    public void MoveListToPool(PoolManager pool)
    {
        AddListToPool(pool.poolRoot);
    }

    public void AddListToPool(PoolObject poolList)
    {
        PoolObject poolCount = poolList;

        if (poolList == null)
        {
            return;
        }

        PoolObject itr = poolList;
        int safetyDropper = 0;
        // Walks to the list's end, checking each node's next against earlier nodes to report a
        // cycle.
        while (itr.next != null)
        {
            itr = itr.next;
            PoolObject itr1 = poolList;
            if (itr.next != null)
            {
                while (itr1 != itr)
                {
                    if (itr.next == itr1)
                    {
                        Global.DebugLogError("Loop found in pool list: " + poolList.gameObject.name);
                    }
                    itr1 = itr1.next;
                }
            }
            safetyDropper++;
            if (safetyDropper > 10000)
            {
                Global.DebugLogError("Safety dropout for poolList: " + poolList.gameObject.name);
            }
        }

        // Cuts the source list just before poolList, or empties the source pool when poolList was
        // its head; everything from poolList to the end moves.
        if (poolList.prev != null)
        {
            poolList.prev.next = null;
            poolList.prev = null;
        }
        else
        {
            poolList.current.poolRoot = null;
        }

        // Each moved node is reparented and its count shifted from the source pool to this one;
        // the last node is handled after the loop, so poolCount ends on the tail.
        while (poolCount.next != null)
        {
            if (poolParent)
                poolCount.gameObject.transform.parent = poolParent.transform;
            poolCount.current.__poolCount--;
            poolCount.current = this;
            __poolCount++;

            poolCount = poolCount.next;
        }

        if (poolParent)
            poolCount.gameObject.transform.parent = poolParent.transform;
        poolCount.current.__poolCount--;
        poolCount.current = this;
        __poolCount++;

        // Links the moved segment's tail to the old head, which puts the whole segment in front.
        poolCount.next = poolRoot;
        if (poolRoot != null)
            poolRoot.prev = poolCount;

        poolRoot = poolList;
    }

    public PoolObject Get()
    {
        if (poolRoot == null)
        {
            // An empty pool grows by poolIncrements before popping.
            this.AddToPool();
        }
        
        PoolObject r = poolRoot;
        poolRoot = poolRoot.next;
        if (poolRoot != null)
            poolRoot.prev = null;
        r.next = null;
        r.prev = null;
        // A null current marks the object as handed out, so a later AddToPool does not try to
        // unlink it.
        r.current = null;
        __poolCount--;

        Global.Assert(__poolCount >= 0, "Negative pool Count");
        return r;
    }
}
