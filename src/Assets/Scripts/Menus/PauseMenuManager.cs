/*
 * Registers itself as GameManager.pauseMenu in Awake, and each frame toggles between Pause and
 * UnPause when Cancel is pressed. Pause frees the cursor, shows the menu, opens menu 0 through
 * MenuManager and then freezes time. UnPause restores a time scale of 1, hides the menu and calls
 * ChangeMenu(-1). Save and Reload call GameManager and then unpause. MainMenu and GoToScene start
 * GameManager's GoToScene coroutine.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Menus
{
    public class PauseMenuManager : MonoBehaviour
    {
        public GameObject PauseMenu;
        public bool IsPaused = false;

        void Awake()
        {
            GameManager.pauseMenu = this;
        }
        public void Pause()
        {
            Time.timeScale = 1;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            PauseMenu.SetActive(true);
            GetComponent<MenuManager>().ChangeMenu(0);

            Debug.Log("Player has paused the game");

            // stops everything in scene
            IsPaused = true;
            // The time scale drops to 0 only after the menu is set up.
            Time.timeScale = 0f;
        }

        public void UnPause()
        {
            Time.timeScale = 1;
            Cursor.lockState = CursorLockMode.None;

            Time.timeScale = 1f;
            IsPaused = false;

            PauseMenu.SetActive(false);
            GetComponent<MenuManager>().ChangeMenu(-1);

            Debug.Log("Player has unpaused the game");
        }

        public void MainMenu()
        {
            Time.timeScale = 1;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            StartCoroutine(GameManager.control.GoToScene("MainMenu", 0));
        }

        void Update()
        {
            // Both branches need Cancel pressed on this frame; IsPaused decides which one runs.
            if (IsPaused == false && Input.GetButtonDown("Cancel"))
            {
                Pause();
            }
            else if (IsPaused == true && Input.GetButtonDown("Cancel"))
            {
                UnPause();
            }
        }

        public void Save(bool json)
        {
            Debug.Log("Started save from Pause Menu.");
            GameManager.control.Save(json);
            // Unpausing afterwards puts the time scale back to 1 and hides the menu.
            UnPause();
        }

        public void Reload()
        {
            GameManager.control.ReloadLevel();
            UnPause();
        }

        public void GoToScene(string scene)
        {
            // Running the coroutine on GameManager.control ties it to that object, so it keeps
            // running if this menu's object is disabled or destroyed.
            GameManager.control.StartCoroutine(GameManager.control.GoToScene(scene, 0));
        }
    }
}
