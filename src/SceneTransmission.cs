/*
 * Start-up scene that loads the "Game" scene after 3.5 seconds. Meanwhile, a tap sequence toggles
 * the stored admin value between 55 and 12.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTransmission : MonoBehaviour
{
    public GameObject adminIndicator;

    private int _pressCount;

    private void Start()
    {
        // A stored rate status of 1 is reset to 0 each time this scene starts.
        if (SaveLoadManager.getRateStatus() == 1)
            SaveLoadManager.setRateStatus(0);

        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        yield return new WaitForSeconds(3.5f);
        SceneManager.LoadScene("Game");
    }

    public void OnThreeTapButton()
    {
        _pressCount++;
    }

    public void OnOneTapButton()
    {
        // Toggling needs at least four OnThreeTapButton presses first. Fewer presses reset the
        // count to zero.
        if (_pressCount < 4)
        {   
            _pressCount = 0;
            return;
        } 

        SaveLoadManager.setAdminRights(SaveLoadManager.isAdmin() ? 12 : 55);
        adminIndicator.SetActive(true);
        // White means admin is now on and red means it is off.
        adminIndicator.GetComponent<SpriteRenderer>().color = SaveLoadManager.isAdmin() ? Color.white : Color.red;
    }
}
