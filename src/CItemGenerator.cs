/*
 * Keeps one object pool per item prefab, keyed by the prefab's array index, and hands out random
 * items for a level. load_items must run first because it creates the dictionary. random_generate
 * asks the level's table for a 1-based item number, pops from that pool, stamps the index on the
 * CItem and parents it at one of four fixed spots. push returns the object to its pool inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class CItemGenerator : MonoBehaviour
{
    [SerializeField] GameObject[] items_prefab;
    
    private Dictionary<short, CGameObjectpool<GameObject>> item_pool;

    public void load_items()
    {
        item_pool = new Dictionary<short, CGameObjectpool<GameObject>>();
        
        for (short n = 0; n < items_prefab.Length; ++n)
        {
            // The factory creates copies inactive, so pooled objects stay hidden until
            // random_generate activates them.
            var pool = new CGameObjectpool<GameObject>(5, items_prefab[n],
                (GameObject original) =>
                {
                    var obj = Instantiate(original);
                    obj.SetActive(false);
                    return obj;
                }
            );
            
            item_pool.Add(n, pool);
        }

    }
    
    public void push(CItem item)
    {
        short index = item.item_index;

        item_pool[index].push(item.gameObject);
        item.gameObject.SetActive(false);
    }

    GameObject pop(short item_index)
    {
        GameObject item = item_pool[item_index].pop();
        item.GetComponent<CItem>().update_item_index(item_index);

        return item;
    }

    public CItem random_generate(int level, GameObject parent)
    {
        if (!CSingleton<CGameReferences>.Instance.ref_item_generate.ContainsKey(level))
        {
            Debug.LogError("Cannot find item generate table. level : " + level);
            return null;
        }

        var item_gen = CSingleton<CGameReferences>.Instance.ref_item_generate[level];

        // Item numbers are 1-based: 0 or below means no item this time, and item 3 pops from pool
        // 2.
        short item = (short)item_gen.get_random_item_number();

        if (item <= 0) return null;

        Vector3[] dummy_pos = {
        new Vector3(-0.25f, 0.5f, -0.25f),
        new Vector3(-0.25f, 0.5f, 0.25f), 
        new Vector3(0.25f, 0.5f, -0.25f),
        new Vector3(0.25f, 0.5f, 0.25f)
        };

        int position_index = Random.Range(0, dummy_pos.Length);

        short i = (short)(item - 1);

        var item_object = pop(i);

        item_object.SetActive(true);
        item_object.transform.parent = parent.transform;
        item_object.transform.localPosition = dummy_pos[position_index];
        item_object.transform.localRotation = Quaternion.identity;

        return item_object.GetComponent<CItem>();
    }
}
