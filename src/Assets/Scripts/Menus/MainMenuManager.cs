using UnityEngine;

namespace Menus
{
    public class MainMenuManager : MonoBehaviour
    {
        public Animator mainMenuAnim; // the main menu animation - its "Skip" skips the rain
    }
}
