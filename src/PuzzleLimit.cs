/*
 * Each frame, shows the level's remaining count for this limit type, with values below 0 shown as
 * 0. It writes to both text fields when both are assigned, and otherwise to this transform through
 * UIUtility.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;


public class PuzzleLimit : MonoBehaviourEx
{
    public Text backEffect;
    public Text realNumber;

    public GameMain.LimitType Type = GameMain.LimitType.None;

    Animator anim;
    // Use this for initialization
    void Start()
    {
        anim = this.GetComponent<Animator>();
    }
    // Update is called once per frame
    void Update()
    {
        if (GameMain.Instance.Level != null)
        {
            int count = GameMain.Instance.Level.GetLimitCounter(Type);

            if(count<=0 )
            {
                count = 0;
            }

            if (backEffect && realNumber)
            {
                backEffect.text = count.ToString();
                realNumber.text = count.ToString();
            }
            else
            {
                UIUtility.SetText(transform, count.ToString());
            }

            if (anim)
            {
                // bLeftFive is true only for 1 to 5. For example, 3 gives true, while 0 and 6 give
                // false.
                anim.SetBool("bLeftFive", ((count >= 1) && (count <= 5)));
            }
           
        }
    }
}
