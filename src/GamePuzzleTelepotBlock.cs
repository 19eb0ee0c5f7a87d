/*
 * A teleport block's visuals. Setup switches on the out portal effect when the block's teleport
 * state is Out and the in effect otherwise, and PlayTelepotingFX plays either the arriving or the
 * leaving particle system.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using BattleCombat;
using DG.Tweening;


public class GamePuzzleTelepotBlock : MonoBehaviourEx 
{
    [SerializeField]
    private GameObject FXIn;
    [SerializeField]
    private GameObject FXOut;
    [SerializeField]
    private ParticleSystem FXComing;
    [SerializeField]
    private ParticleSystem FXOuting;
    
    public void Setup(PuzzleBlockInstance BlockInstance)
    {
        // Any teleport state other than Out gets the in effect. Setup only activates effects and
        // never switches one off.
        if (BlockInstance.SceneBlock.TelepotState == GamePuzzleBlock.Telepot.Out)
        {
            this.FXOut.SetActive(true);
        }
        else
        {
            this.FXIn.SetActive(true);
        }
    }

    public void PlayTelepotingFX(bool coming)
    {
        if(coming)
        {
            FXComing.Play();
        }
        else
        {
            FXOuting.Play();
        }
        
    }
}
