/*
 * Tracks what occupies each of the 16 slots of a 4 by 4 grid in a flat list. initialize must run
 * before any other call, and an index outside 0 to 15 throws.
 */
using UnityEngine;
using System.Collections.Generic;

// 현재 위치(slot)에 대한 정보를 관리합니다. 
public class CMapManager : CSingletonMonobehaviour<CMapManager>
{
    public enum SLOT_STATE : byte
    { 
       BLANK = 0   // 아무 것도 없음        
     , PLAYER_IS_IN// 플레이어가 잇음
     , CHEESE_IS_IN// 치즈가 잇음
     , TRAP_IS_IN  // 덫치즈가 잇음
    };
    
    List<SLOT_STATE> slot_states;

    int max_column = 4;
    
    // Use this for initialization
    public void initialize()
    {
        slot_states = new List<SLOT_STATE>();
        for(int n = 0; n < max_column * max_column; ++n)
        {
            slot_states.Add(SLOT_STATE.BLANK);    
        }
    }


    public void update_slot(int slot_index, SLOT_STATE state)
    {
        slot_states[slot_index] = state;
    }


    public SLOT_STATE get_slot_state(int slot_index)
    {
        return slot_states[slot_index];
    }


    /// <summary>
    /// Resets every slot holding the given state to BLANK, for example clearing all cheese at once.
    /// </summary>
    public void clear_states(SLOT_STATE state)
    {
        for(int n = 0; n < slot_states.Count; ++n)
        {
            if (slot_states[n] == state)
            {
                slot_states[n] = SLOT_STATE.BLANK;
            }
        }
    }
    
    /// <summary>
    /// Returns the indices of empty slots in ascending order, or an empty list when the grid is
    /// full.
    /// </summary>
    public List<int> get_blank_slots()
    {
        List<int> result = new List<int>();
        for (int n = 0; n < slot_states.Count; ++n)
        {
            if (slot_states[n] == SLOT_STATE.BLANK)
            {
               result.Add(n);
            }
        }

        return result;
    }
}
