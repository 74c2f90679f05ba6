/*
 * Keeps a growing list of instances of one prefab under a parent and hands out inactive ones for
 * reuse. Objects are created inactive, either up front or on demand. A caller takes an object by
 * activating it and returns it by deactivating it, and ClearPooledObject returns all of them at
 * once. Nothing here destroys an object or removes it from the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewObjectPoolerScript
    {
        GameObject parentObject;
        List<GameObject> pooledObjects;
        int maxAmount;
        GameObject pooledObject;
        /// <summary>
        /// The constructor replaces this value; it is the count that populatePooler creates.
        /// </summary>
        int pooledAmount = 20;



        public NewObjectPoolerScript(GameObject parentObject, GameObject pooledObject, int maxAmount, int pooledAmount, bool populate = false)
        {
            this.maxAmount = maxAmount;
            this.pooledAmount = pooledAmount;
            this.parentObject = parentObject;
            this.pooledObject = pooledObject;
            pooledObjects = new List<GameObject>();

            if (populate)
                populatePooler();

        }

        public int MaxAmount { get => maxAmount; set => maxAmount = value; }
        public int PooledAmount { get => pooledAmount; set => pooledAmount = value; }

        public GameObject addObject()
        {
            GameObject temp = GameObject.Instantiate(pooledObject);
            temp.SetActive(false);
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // parent instead of its world values.
            temp.transform.SetParent(parentObject.transform, false);
            pooledObjects.Add(temp);

            return temp;
        }


        public void populatePooler()
        {
            for (int i = 0; i < pooledAmount; i++)
            {
                addObject();
            }
        }

        /// <summary>
        /// Returns the first object that is not active in the hierarchy. Because that is the only
        /// mark of use, the caller must activate the result, or the next call returns the same
        /// object. If the parent itself is inactive, every object counts as free. With none free, a
        /// new object is made when maxAmount is 0 (no cap) or the list is below maxAmount.
        /// Otherwise the result is null, e.g. maxAmount 5 with 5 active objects.
        /// </summary>
        public GameObject GetPooledObject()
        {

            for (int i = 0; i < pooledObjects.Count; i++)
            {
                if (pooledObjects[i].activeInHierarchy == false)
                {
                    return pooledObjects[i];
                }
            }

            if (maxAmount == 0)
            {
                return addObject();

            }
            else if (pooledObjects.Count < maxAmount)
            {
                return addObject();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Deactivates the objects but keeps them in the list for reuse.
        /// </summary>
        public void ClearPooledObject()
        {
            for (int i = 0; i < pooledObjects.Count; i++)
            {
                if (pooledObjects[i].activeInHierarchy == true)
                {
                    pooledObjects[i].SetActive(false);
                }
            }
        }



    }
