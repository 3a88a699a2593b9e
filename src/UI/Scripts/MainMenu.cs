/*
 * Runs the main menu. It unlocks level buttons from the progress string in PlayerPrefs, slides a
 * transform between two heights, and plays the same grow and shrink transition used by the level
 * Manager. Each character of the "Lvl" string after the first marks a level, and '1' makes button
 * i-1 clickable. The Manager writes these characters when a level is completed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public Transform C;
    public bool inPlay;
    public int LoadEtape;
    public Transform LoadPicture;
    public Rigidbody rg1, rg2;
    public Button[] btLvl;

    void Start()
    {
        if (!PlayerPrefs.HasKey("Lvl"))
        {
            PlayerPrefs.SetString("Lvl", "-100000000000000000000000000000");
        }

        string s = PlayerPrefs.GetString("Lvl");
        // The loop starts at 1, so the first character never unlocks a button. Character i maps to
        // btLvl[i-1], so btLvl needs at least s.Length - 1 buttons.
        for (int i = 1; i < s.Length; i++)
        {
            if (s[i] == '1')
            {
                btLvl[i-1].interactable = true;
            }
        }
        StartCoroutine(LoadScene());
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            // Backspace puts back the starting progress string. Buttons already enabled stay as
            // they are until Start runs again.
            PlayerPrefs.SetString("Lvl", "-100000000000000000000000000000");
        }
    }

    void FixedUpdate()
    {
        if (!inPlay)
        {
            // inPlay picks between the two target heights, 5.7 and 17.7. The transform eases
            // toward the chosen one by a tenth of the gap each fixed step.
            C.position = Vector3.Lerp(C.position, new Vector3(9, 5.7f, 5), .1f);
        }
        else
        {
            C.position = Vector3.Lerp(C.position, new Vector3(9, 17.7f, 5), .1f);
        }

        if (LoadEtape == 1)
        {
            LoadPicture.localScale = Vector3.Lerp(LoadPicture.localScale, Vector3.one, 0.1f);
        }
        else if (LoadEtape == -1)
        {
            LoadPicture.localScale = Vector3.Lerp(LoadPicture.localScale, Vector3.zero, 0.1f);
        }
    }

    public void Play()
    {
        inPlay = true;
    }

    public void Retour()
    {
        inPlay = false;
    }

    public void Exit()
    {
        Application.Quit();
    }

    public IEnumerator LoadScene()
    {
        // After a one-second pause, gravity is turned on for the two bodies and the loading
        // picture begins to shrink.
        yield return new WaitForSeconds(1);
        LoadEtape = -1;
        rg1.useGravity = true;
        rg2.useGravity = true;
        yield return new WaitForSeconds(1.5f);
        LoadEtape = 0;
        LoadPicture.localScale = Vector3.zero;
    }
    public void TriggerDeloadScene(string S)
    {
        StartCoroutine(DeloadScene(S));
    }
    public IEnumerator DeloadScene(string S)
    {
        LoadEtape = 1;
        yield return new WaitForSeconds(1.5f);
        LoadEtape = 0;
        // The argument is only the suffix, so "3" loads the scene "Lvl-3".
        SceneManager.LoadScene("Lvl-" + S);
    }
}
