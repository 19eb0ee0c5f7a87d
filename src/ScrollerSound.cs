using UnityEngine;

public class ScrollerSound : MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler
{
     public AudioClip clip = null;

     // Use this for initialization
     void Start()
     {
     }

     #region IBeginDragHandler implementation

     /// <summary>
     /// A null clip is ignored by Play.
     /// </summary>
     public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData data)
     {
          GameSoundManager.Instance.Play(clip);
     }

     #endregion

     // Update is called once per frame
     void Update()
     {

     }
}
