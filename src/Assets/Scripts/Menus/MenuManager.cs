using UnityEngine;

namespace Menus
{
    public class MenuManager : MonoBehaviour
    {
        public GameObject[] menus;

        // shows the menu at the given index and hides the others - -1 hides them all
        public void ChangeMenu(int menu)
        {
            for (int i = 0; i < menus.Length; i++)
            {
                menus[i].SetActive(i == menu);
            }
        }
    }
}
