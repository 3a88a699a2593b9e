/*
 * Lets the player drag a building block onto a grid, rotate it and place it, and then turns it
 * into a physics body during play. While isMoving, the block follows the mouse on the x = 0 plane,
 * and marker B snaps to whole grid cells. A click places the block on the marker and stores the
 * pose for Restart. The Manager calls StartPlay to enable gravity and colliders, and Restart to
 * freeze the block and put it back in its build pose.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Block : MonoBehaviour
{
    public int typeBlock;
    public Inventory I;
    public bool isMoving;
    public Rigidbody rg;
    public bool canRotate;

    [Header("Resart")]
    public Vector3 PI, RI;
    [Header("Blocks")]
    public Collider[] C;
    public GameObject Canvas, B;
    public GameObject Previsualisation;

    void Start()
    {
        I = GameObject.FindGameObjectWithTag("Inventory").GetComponent<Inventory>();
    }

    void Update()
    {
           
        if (isMoving)
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // x is forced to 0 so all blocks stay on one plane, with only y and z following the
            // mouse.
            transform.position = new Vector3(0, mousePos.y, mousePos.z);

            // Turned blocks snap half a cell off in both y and z. Unturned ones snap to whole
            // numbers, so mouse (y 2.3, z 4.7) gives (0, 2.5, 5.5) when turned and (0, 2, 5) when
            // not.
            if (transform.eulerAngles.x == 90 || transform.eulerAngles.x == 270)
            {
                B.transform.position = new Vector3(0, (Mathf.RoundToInt(mousePos.y)) + 0.5f, (Mathf.RoundToInt(mousePos.z)) + 0.5f);
            }
            else
            {
                B.transform.position = new Vector3(0, Mathf.RoundToInt(mousePos.y), Mathf.RoundToInt(mousePos.z));
            }


            if (Input.GetKeyDown(KeyCode.Mouse1) && canRotate) 
            {
                // Each right click turns the block a quarter turn about x. This changes which
                // snapping branch applies on the next frame.
                transform.Rotate(90, 0, 0);
            }

            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                I.M.canStart = true;
                I.NbBlocks[typeBlock]++;
                I.UINbBlocks[typeBlock].text = I.NbBlocks[typeBlock].ToString();
                Destroy(gameObject);
            }

            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                I.M.canStart = true;
                Canvas.SetActive(true);
                transform.position = B.transform.position;
                B.transform.position = transform.position;
                // The marker was flattened to 0.1 on x while dragging and goes back to full size
                // once placed.
                B.transform.localScale = Vector3.one;
                isMoving = false;
                PI = transform.position;
                RI = transform.eulerAngles;
            }
        }
    }

    public void MoveBlock()
    {
        if (!I.M.isPlaying)
        {
            I.M.canStart = false;
            Canvas.SetActive(false);
            B.transform.localScale = new Vector3(0.1f, 1, 1);
            isMoving = true;
        }
    }

    public void StartPlay()
    {
        rg.useGravity = true;
        // Colliders stay off through build and are switched on only for play. Restart turns them
        // off again.
        foreach (Collider c in C)
        {
            c.enabled = true;
        }
        // The hover preview is hidden so it does not stay visible during play.
        MouseOut();
    }

    public IEnumerator Restart()
    {
        rg.isKinematic = true;
        rg.useGravity = false;
        foreach (Collider c in C)
        {
            c.enabled = false;
        }
        transform.position = PI;
        transform.eulerAngles = RI;
        yield return new WaitForSeconds(.1f);
        rg.isKinematic = false;
    }

    public void MouseIn()
    { 
        if (!I.M.isPlaying)
        {
            Previsualisation.SetActive(true);
        }
    }

    public void MouseOut()
    {
        Previsualisation.SetActive(false);
    }
}
