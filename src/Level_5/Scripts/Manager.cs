/*
 * Runs one level: it switches between build and play mode, moves the camera, counts arrivals at
 * the finish, saves unlocked levels and animates scene transitions. Space, allowed only while
 * canStart is true, runs StartGame. StartGame either starts play or resets every Vehicle, Block
 * and Object back to build mode. FixedUpdate eases the camera toward the pose for the current
 * mode. It also scales LoadPicture according to LoadEtape, which the load and unload coroutines
 * set. The finish trigger counts vehicles, and once all have arrived it writes progress to
 * PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Manager : MonoBehaviour
{
    [Header("CHANGE VALUES")]
    public int lvlToUnlock;
    public Vector3 CamPosPlaying;
    public Vector3 CamRotaPlaying;
    public Vector3 CamPosBuild;
    public Vector3 CamRotaBuild;

    [Header("CONTINUE VALUES")]
    public Inventory I;
    public bool canStart,isPlaying;
    GameObject[] GO;
    public int nbArrived;

    public Vehicle[] V;
    public List<Block> B;
    public Object[] O;

    public ParticleSystem partFinish;
    public GameObject Menu;
    public Transform LoadPicture;
    public GameObject PrevMenu,lvlComplete;
    int LoadEtape;

    void Start()
    {
        StartCoroutine(LoadScene());
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) && canStart)
        {
            TriggerStartGame();
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Menu.SetActive(!Menu.activeSelf);
            PrevMenu.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        if (isPlaying) //Start Game
        {
            // A lerp factor of 0.1 on each fixed step covers a tenth of the remaining gap, so the
            // camera eases in rather than moving at a constant speed.
            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, CamPosPlaying, .1f);
            Camera.main.transform.rotation = Quaternion.Lerp(Camera.main.transform.rotation, Quaternion.Euler(CamRotaPlaying), 0.1f);
        }
        else //Build
        {
            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, CamPosBuild, 0.1f);
            Camera.main.transform.rotation = Quaternion.Lerp(Camera.main.transform.rotation, Quaternion.Euler(CamRotaBuild), 0.1f);
        }

        // LoadEtape 1 grows the loading picture to cover the screen, -1 shrinks it away, and 0
        // leaves it alone.
        if (LoadEtape == 1)
        {
            LoadPicture.localScale = Vector3.Lerp(LoadPicture.localScale, Vector3.one, 0.1f);
        }
        else if (LoadEtape == -1)
        {
            LoadPicture.localScale = Vector3.Lerp(LoadPicture.localScale, Vector3.zero, 0.1f);
        }
    }

    public void TriggerStartGame()
    {
        StartCoroutine(StartGame());
    }
    public IEnumerator StartGame()
    {
        lvlComplete.SetActive(false);
        // The arrival count restarts on every toggle, so a new run needs all vehicles to arrive
        // again.
        nbArrived = 0;
        if (!isPlaying) // Build in Play
        {
            isPlaying = true;
        }
        else //Play in Build
        {
            isPlaying = false;
            foreach (Vehicle v in V)
            {
                StartCoroutine(v.Restart());
            }
            foreach (Block b in B)
            {
                StartCoroutine(b.Restart());
            }
            foreach (Object o in O)
            {
                StartCoroutine(o.Restart());
            }
        }
        // The inventory panel is closed only when it is resting in its open idle state.
        if (I.anim.GetCurrentAnimatorStateInfo(0).IsName("AnimInventoryOpenIdle")) { I.anim.SetTrigger("Close"); }
        // The one-second wait lets the restarts (0.1 s each) and the inventory animation finish
        // before mode-dependent work runs.
        yield return new WaitForSeconds(1);
        if (isPlaying)
        {
            // Blocks and objects are looked up again because the player may have placed or removed
            // some during build. V is not refreshed and stays as assigned.
            FindBlock();
            foreach (Vehicle v in V)
            {
                v.StartPlay();
            }
            foreach (Block b in B)
            {
                b.StartPlay();
            }
            foreach (Object o in O)
            {
                o.StartPlay();
            }
        }
    }

    public void FindBlock()
    {
        GO = GameObject.FindGameObjectsWithTag("Block");
        B = new List<Block>();
        for (int i = 0; i < GO.Length; i++)
        {
            B.Add(GO[i].GetComponent<Block>());
        }
        O = FindObjectsOfType<Object>();
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Vehicle"))
        {
            nbArrived++;
            // Completion needs as many trigger entries as there are vehicles in V.
            if (nbArrived == V.Length)
            {
                partFinish.Play();
                // Inserting "1" at lvlToUnlock and then removing the next character replaces that
                // one character. For example, "-10" with lvlToUnlock 2 becomes "-101" and then
                // "-11". lvlToUnlock must be below the string's length for the Remove to succeed.
                string s = PlayerPrefs.GetString("Lvl").Insert(lvlToUnlock, "1");
                s = s.Remove(lvlToUnlock + 1, 1);
                PlayerPrefs.SetString("Lvl", s);
                lvlComplete.SetActive(true);
            }
        }
    }
    //Pause Menu
    public void MouseInMenu(int position)
    {
        PrevMenu.SetActive(true);
        // The hover highlight moves to the y position passed by the hovered menu entry.
        PrevMenu.transform.localPosition = new Vector3(0, position, 0);
    }
    public void MouseOutMenu()
    {
        PrevMenu.SetActive(false);
    }

    public void Resume()
    {
        Menu.SetActive(false);
    }

    public void MainMenu()
    {
        StartCoroutine(DeloadScene("Main-Menu"));
    }
    public void LoadNextLevel()
    {
        // Scene names follow the "Lvl-" plus number pattern, so the next scene is the one just
        // unlocked.
        StartCoroutine(DeloadScene("Lvl-" + lvlToUnlock));
    }
    public void Exit()
    {
        Application.Quit();
    }

    //Load-Deload Scene
    public IEnumerator LoadScene()
    {
        LoadEtape = -1;
        yield return new WaitForSeconds(1.5f);
        LoadEtape = 0;
        LoadPicture.localScale = Vector3.zero;
    }
    public IEnumerator DeloadScene(string S)
    {
        LoadEtape = 1;
        yield return new WaitForSeconds(1.5f);
        LoadEtape = 0;
        SceneManager.LoadScene(S);
    }
}
