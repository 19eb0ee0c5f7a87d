/*
 * Switches the child Animator's Move flag on and off, and can jump it straight back to its Idle
 * state.
 */
using UnityEngine;

/// <summary>
/// Drives a character's animator: walking while it moves, idle otherwise.
/// </summary>
public class CharacterAnimControll : MonoBehaviour
{
    private Animator mAnimator;

    /// <summary>
    /// Finds the first Animator on this object or its children on first use, then reuses it.
    /// </summary>
    private Animator CharacterAnimator
    {
        get
        {
            if (mAnimator == null)
            {
                mAnimator = GetComponentInChildren<Animator>();
            }
            return mAnimator;
        }
    }

    public void StartMove()
    {
        CharacterAnimator.SetBool("Move", true);
    }

    public void EndMove()
    {
        CharacterAnimator.SetBool("Move", false);
    }

    public void ForceIdle()
    {
        CharacterAnimator.SetBool("Move", false);
        CharacterAnimator.Play("Idle", 0, 0.0f);
    }
}
