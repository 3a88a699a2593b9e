/*
 * Holds the per-type counts of blocks and objects the player may still place, shows them in UI
 * text, and spawns prefabs on request. PrefabsBlocks, NbBlocks and UINbBlocks are parallel arrays
 * indexed by block type, and the three Object arrays work the same way. Block and Object use their
 * typeBlock as that index when handing an item back. Spawning clears the Manager's canStart, and
 * placing or cancelling sets it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Inventory : MonoBehaviour
{
    public Manager M;
    public GameObject Inv;
    public Animator anim;
    [Header("Blocks")]
    public GameObject[] PrefabsBlocks;
    public int[] NbBlocks;
    public Text[] UINbBlocks;

    [Header("Object")]
    public GameObject[] PrefabsObject;
    public int[] NbObject;
    public Text[] UINbObject;

    void Start()
    {
        for (int i = 0; i < UINbBlocks.Length; i++)
        {
            // Only as many counts as there are labels are shown, so NbBlocks needs at least
            // UINbBlocks.Length entries.
            UINbBlocks[i].text = NbBlocks[i].ToString();
        }
        for (int i = 0; i < UINbObject.Length; i++)
        {
            UINbObject[i].text = NbObject[i].ToString();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab) && !M.isPlaying)
        {
            // Tab only toggles the panel when the animator is resting in one of its idle states,
            // so a press during a transition is ignored.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("AnimInventoryCloseIdle")) { anim.SetTrigger("Open"); }
            else if (anim.GetCurrentAnimatorStateInfo(0).IsName("AnimInventoryOpenIdle")) { anim.SetTrigger("Close"); }
        }
    }

    public void InstantiateBlock(int block)
    {
        // A count of zero makes the request do nothing, so nothing is spawned and the count never
        // goes below zero.
        if (NbBlocks[block] > 0) 
        {
            M.canStart = false;
            Instantiate(PrefabsBlocks[block], Vector3.zero, Quaternion.identity); 
            NbBlocks[block]--;
            UINbBlocks[block].text = NbBlocks[block].ToString();
        }
    }

    public void InstantiateObject(int obj)
    {
        if (NbObject[obj] > 0)
        {
            M.canStart = false;
            Instantiate(PrefabsObject[obj], Vector3.zero, Quaternion.identity);
            NbObject[obj]--;
            UINbObject[obj].text = NbObject[obj].ToString();
        }
    }
}
