/*
 * Holds an item's score and type, plus the pool index that CItemGenerator stamps on it when
 * handing it out and that push uses to return it.
 */
using UnityEngine;

public class CItem : MonoBehaviour
{
    [SerializeField] private int score;
    [SerializeField] private ITEM_TYPE item_type;

    public int Score { get { return score; } }
    public ITEM_TYPE ItemType { get { return item_type; } }
    public short item_index { get; private set; }
 
    public void update_item_index(short index)
    {
        item_index = index;
    }
}
