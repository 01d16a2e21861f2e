/*
 * Dresses the player's costume parts. Ids 0, 1 and 2 hide the part's target object; any other id
 * shows it and then either replaces the cloth texture or rebuilds the hat or bell from a prefab
 * loaded from Resources by id. Targets are looked up with the part's enum value as an index into
 * CostumeTargetObjectList, so the list order must follow COSTUME_PARTS_TYPE.
 */
using UnityEngine;
using System;

public class CPlayerCostume : MonoBehaviour
{
    public GameObject[] CostumeTargetObjectList;
    public GameObject ScarfObject;

    void Awake()
    {
    }


    public void SetCostume(COSTUME_PARTS_TYPE parts, string costumeId)
    {
        // A part without a target object is ignored entirely, including the hide step.
        if (CostumeTargetObjectList[(int)parts] == null)
        {
            return;
        }

        // Ids are compared as exact strings, so "00" or " 1" count as custom ids.
        if (costumeId.CompareTo("0")==0 || costumeId.CompareTo("1")==0 || costumeId.CompareTo("2")==0)
        {
            CostumeTargetObjectList[(int)parts].SetActive(false);
            return;  // 기본 의상의 경우는, 따로 세팅해주지 않습니다.
        }
        else
        {
            CostumeTargetObjectList[(int)parts].SetActive(true);
        }
        var targetGameObject = CostumeTargetObjectList[(int)parts];        

        switch (parts)
        {
            case COSTUME_PARTS_TYPE.CLOTH:
                if (targetGameObject != null)
                {
                    // 프리팹을 불러와서 해당 텍스쳐를 입히는 한단계 복잡한 과정을 거칩니다.
                    // 왜냐하면, 해당 오브젝트 메쉬가 BODY라는 이름을 가져 다른 파츠와의 동일성 문제가 발생하기 때문입니다.
                    SkinnedMeshRenderer targetMesh = targetGameObject.GetComponent<SkinnedMeshRenderer>();
                    if (targetMesh != null)
                    {
                        // Setting the texture through material gives this renderer its own
                        // material copy; an id with no texture in Resources leaves mainTexture
                        // null.
                        targetMesh.material.mainTexture = Resources.Load("Models/costume/cloth/Textures/Goat_Cloth_" + costumeId) as Texture;
                    }                
                }
                break;
            case COSTUME_PARTS_TYPE.HAT:
                if (targetGameObject != null && targetGameObject.transform.childCount>0)
                {
                    // Destroys the object of every active MeshRenderer under the target so the old
                    // hat is removed before the new one is added; Destroy takes effect at the end
                    // of the frame.
                    MeshRenderer[] childMeshRenderers = targetGameObject.GetComponentsInChildren<MeshRenderer>();
                    int meshCount = childMeshRenderers.Length;
                    for (int childMeshIndex = meshCount - 1; childMeshIndex >= 0; childMeshIndex--)
                    {
                        GameObject.Destroy(childMeshRenderers[childMeshIndex].gameObject);
                    }
                }
                GameObject hatGameObject = GameObject.Instantiate(Resources.Load("Models/costume/hat/Goat_Hat_" + costumeId)) as GameObject;
                if (hatGameObject != null)
                {
                    // Copying the target's layer keeps the hat under the same camera culling.
                    // Resetting the local transform puts it at the target's origin and
                    // orientation.
                    hatGameObject.layer = targetGameObject.layer;
                    hatGameObject.transform.parent = targetGameObject.transform;
                    hatGameObject.transform.localPosition = Vector3.zero;
                    hatGameObject.transform.localRotation = Quaternion.identity;
                    hatGameObject.transform.localScale = Vector3.one;
                }
                break;
            case COSTUME_PARTS_TYPE.BELL:
                if (targetGameObject != null && targetGameObject.transform.childCount > 0)
                {
                    MeshRenderer[] childMeshRenderers = targetGameObject.GetComponentsInChildren<MeshRenderer>();
                    int meshCount = childMeshRenderers.Length;
                    for (int childMeshIndex = meshCount - 1; childMeshIndex >= 0; childMeshIndex--)
                    {
                        GameObject.Destroy(childMeshRenderers[childMeshIndex].gameObject);
                    }
                }
                // Same steps as for the hat, except for the rotation set below.
                GameObject bellGameObject = GameObject.Instantiate(Resources.Load("Models/costume/bell/Goat_Bell_" + costumeId)) as GameObject;
                if (bellGameObject != null)
                {
                    bellGameObject.layer = targetGameObject.layer;
                    bellGameObject.transform.parent = targetGameObject.transform;
                    bellGameObject.transform.localPosition = Vector3.zero;
                    bellGameObject.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0)); // 모델링상 좌표가 틀어져 있어, 수정해줍니다.
                    bellGameObject.transform.localScale = Vector3.one;
                }
                break;

            default:
                break;
            
        }
    }

    /// <summary>
    /// Has no effect when no scarf object is assigned.
    /// </summary>
    public void SetScarf(Boolean isVisible)
    {
        if (ScarfObject != null)
        {
            ScarfObject.SetActive(isVisible);
        }
    }
}
