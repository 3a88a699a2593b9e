/*
 * Lets the player drag a special object (bumper, boost or teleport entry) from the inventory onto
 * a grid, then acts on vehicles that touch it during play. While isMoving, Update makes the object
 * follow the mouse and keeps the snap marker B on the nearest grid cell. A left click drops the
 * object onto that cell and records the pose that Restart later returns to. Backspace puts the
 * object back into the Inventory count instead. The Manager toggles the shared canStart and
 * isPlaying flags and calls StartPlay and Restart on every Object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Object : MonoBehaviour
{
    public int typeBlock;
    public Inventory I;
    public bool isMoving;
    public Rigidbody rg;
    [Header("Resart")]
    public Vector3 PI, RI;
    [Header("Blocks")]
    public GameObject Canvas, B;
    public typeOfBlock type;
    public GameObject Previsualisation;

    void Start()
    {
        I = GameObject.FindGameObjectWithTag("Inventory").GetComponent<Inventory>();
    }

    void Update()
    {
        if (isMoving)
        {
            // The z of 10 is the distance in front of the camera at which the screen point is
            // turned into a world point.
            Vector3 pos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(pos);
            transform.position = mousePos;
            // When the object is turned to 90 or 270 degrees about x, the marker shifts half a
            // cell along z as well. For example, mouse (y 2.3, z 4.7) gives a marker at (0, 2.5,
            // 5.5) when turned and (0, 2.5, 5) when not.
            if (transform.eulerAngles.x == 90 || transform.eulerAngles.x == 270)
            {
                B.transform.position = new Vector3(0, (Mathf.RoundToInt(mousePos.y) + 0.5f), (Mathf.RoundToInt(mousePos.z) + .5f));
            }
            else
            {
                B.transform.position = new Vector3(0, (Mathf.RoundToInt(mousePos.y) + 0.5f), Mathf.RoundToInt(mousePos.z));
            }

            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                I.M.canStart = true;
                // Cancelling the placement returns the item to its inventory slot, so the count
                // and its label go back up before the object is destroyed.
                I.NbObject[typeBlock]++;
                I.UINbObject[typeBlock].text = I.NbObject[typeBlock].ToString();
                Destroy(gameObject);
            }

            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                I.M.canStart = true;
                Canvas.SetActive(true);
                transform.position = B.transform.position;
                // PI and RI store the placed pose that Restart goes back to when play stops.
                B.transform.position = transform.position;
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
            // Clearing canStart stops the Manager from starting play with Space while an object is
            // still being dragged.
            I.M.canStart = false;
            Canvas.SetActive(false);
            isMoving = true;
        }
    }
    public void StartPlay()
    {
        rg.useGravity = true;
    }

    public IEnumerator Restart()
    {
        // The body stays kinematic for 0.1 s, so the teleport back to the stored pose is not
        // carried on by leftover velocity.
        rg.isKinematic = true;
        rg.useGravity = false;
        transform.position = PI;
        transform.eulerAngles = RI;
        yield return new WaitForSeconds(.1f);
        rg.isKinematic = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Vehicle"))
        {
            if(type == typeOfBlock.Bumper)
            {
                other.GetComponent<Rigidbody>().AddForce(transform.up * 20000, ForceMode.Impulse);
            }
            else if (type == typeOfBlock.Boost)
            {
                other.GetComponent<Rigidbody>().AddForce(transform.forward * 20000, ForceMode.Impulse);
            }
            else if (type== typeOfBlock.TeleportIn)
            {
                // Only the first object tagged TeleportOut is used. Without one, the vehicle is
                // not moved.
                if(GameObject.FindGameObjectWithTag("TeleportOut"))
                {
                    other.transform.position = GameObject.FindGameObjectWithTag("TeleportOut").transform.position;
                }
            }
        }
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

    public enum typeOfBlock
    {
        Bumper,
        Boost,
        TeleportIn,
        TeleportOut
    }
}
