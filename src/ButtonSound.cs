/*
 * Hooks a click sound onto the Button on the same object at start-up. The CloseButton flag picks
 * either the close sound or the default button sound from the shared sound manager, and an object
 * without a Button gets no listener.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
     public bool CloseButton = false;
     // Use this for initialization
     void Start()
     {
          UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();
          if (button)
          {
               if (!CloseButton)
               {
                    button.onClick.AddListener(() => {
                         GameSoundManager.Instance.Play(GameSoundManager.Instance.defaultButtonSound);
                    });
               }
               else
               {
                    button.onClick.AddListener(() => {
                         GameSoundManager.Instance.Play(GameSoundManager.Instance.defaultButtonCloseSound);
                    });
               }
          }
     }

     // Update is called once per frame
     void Update()
     {

     }
}
