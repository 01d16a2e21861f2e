/*
 * Handles the player's trigger contacts: a wall ends the game once and turns off the player's
 * colliders, an item is applied and hidden, and a cube scores one point. On cubes it also steers
 * in auto-move test mode, and in tutorial mode it pauses movement when the current direction
 * disagrees with the next block. test_ignore_collision_flag skips all of this.
 */
using UnityEngine;

public class CPlayerCollision : MonoBehaviour
{
    private const string TAG_WALL   = "wall";
    private const string TAG_ITEM   = "item";
    private const string TAG_CUBE   = "cube";

    private Collider[] colliders;
    private CPlayerMovement movement;
    private CScrollObject scroll_object;

    private GameObject item_object;

    // Use this for initialization
    void Awake()
    {
        // Only colliders on objects that are active at Awake are collected, so enable_colliders
        // never touches the others.
        colliders = GetComponentsInChildren<Collider>();
        movement = gameObject.GetComponent<CPlayerMovement>();
        scroll_object = gameObject.GetComponent<CScrollObject>();
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (CSingletonMonobehaviour<CGameManager>.Instance.test_ignore_collision_flag) return;

        if (other.tag.CompareTo(TAG_WALL) == 0)
        {
            // Returning when the game is already over keeps a second wall contact from calling
            // gameover again.
            if (CSingletonMonobehaviour<CGameManager>.Instance.is_gameover()) return;

            enable_colliders(false);
            CSingletonMonobehaviour<CGameManager>.Instance.gameover(GAMEOVER_REASON.PLAYER_FALL_DOWN);
        }
        else if (other.tag.CompareTo(TAG_ITEM) == 0)
        {
            CItem _item = other.gameObject.GetComponent<CItem>();
            // A magnet starts its timed effect and gives no score; other items are reported and
            // add their own score.
            if (_item.ItemType == ITEM_TYPE.MAGNET)
            {
                CSingletonMonobehaviour<CGameManager>.Instance.player_item.StartItem(_item.ItemType);
            }
            else
            {
                CSingletonMonobehaviour<CGameManager>.Instance.on_obtain_item(_item.ItemType);
                CSingletonMonobehaviour<CGameManager>.Instance.add_score(_item.Score);
            }

            other.gameObject.SetActive(false);
        }
        
        if (other.tag.CompareTo(TAG_CUBE) == 0)
        {
            // 큐브 위치에 진입하므로 점수 1를 획득한다.
            CSingletonMonobehaviour<CGameManager>.Instance.add_score(1);



            // for test
            if (CSingletonMonobehaviour<CGameManager>.Instance.test_auto_move)
            {
                // A next block on Z forces direction 1, otherwise -1, and each forced turn is
                // counted.
                if (other.gameObject.GetComponent<CBlock>().next_block.coords == BLOCK_COORD.Z)
                {
                    scroll_object.force_change_direction(1);
                    movement.plus_turn_count();
                }
                else
                {
                    scroll_object.force_change_direction(-1);
                    movement.plus_turn_count();
                }
            }
        }

        // Pauses exactly when the direction differs from the one auto-move would pick for the same
        // next block: Z wants 1, and anything else wants -1.
        if (CSingletonMonobehaviour<CGameManager>.Instance.bTutorialMode && other.tag.CompareTo(TAG_CUBE) == 0)
        {
            if (other.gameObject.GetComponent<CBlock>().next_block.coords == BLOCK_COORD.Z)
            {
                if (scroll_object.get_direction() == -1)
                    movement.PauseMovementTutorial();
            }
            else
            {
                if (scroll_object.get_direction() == 1)
                    movement.PauseMovementTutorial();
            }
        }
    }

    private void on_item_move_complete()
    {
        item_object.SetActive(false);
        item_object = null;
    }
    
    public void enable_colliders(bool flag)
    {
        for (int n = 0; n < colliders.Length; ++n)
        {
            colliders[n].enabled = flag;
        }
    }
}
