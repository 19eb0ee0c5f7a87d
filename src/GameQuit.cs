using UnityEngine;

public class GameQuit : MonoBehaviour
{

     // Use this for initialization
     void Start()
     {
     }

     // Update is called once per frame
     void Update()
     {
          // Escape doubles as the Android back key; quitting only happens when no popup is open,
          // so back first closes popups elsewhere.
          if (Input.GetKeyDown(KeyCode.Escape) && GameInitLoading.Instance.HaveNoPopups())
          {
               Application.Quit();
          }
     }
}
