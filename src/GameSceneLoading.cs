using UnityEngine;

/// <summary>
/// Scene component for the loading scene; all behaviour comes from UnityScene.
/// </summary>
public class GameSceneLoading : UnityScene
{

     // Use this for initialization
     void Start()
     {
     }

     // Update is called once per frame
     void Update()
     {
     }

}
