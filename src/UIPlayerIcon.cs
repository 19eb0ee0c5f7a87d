/*
 * The player's character on the map menu. InitCharacter spawns the pooled prefab of the last-used
 * character under anchor, and replaces the previous one only when the prefab name changes. GoTo
 * locks the screen and raises IconMoveStartEvent. After a 1 s delay it moves and turns CharaBase
 * toward the target, then calls back, ends the move animation and raises IconMoveFinishEvent.
 * Update shows a speech bubble with a random line at intervals.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using CitrusFramework;
using ES2Internal;

public class IconMoveFinishEvent : CitrusGameEvent
{
}

public class IconMoveStartEvent : CitrusGameEvent
{
}

public class UIPlayerIcon : MonoBehaviour {

    public Transform anchor;
    public Transform CharaBase;

    /// <summary>
    /// Holds the last spawned prefab name, so a repeat InitCharacter for the same character keeps
    /// the existing object.
    /// </summary>
    string currentChar = string.Empty;

    [SerializeField]
    private GameObject Bubble;
    bool mCanBubble = true;
    const float BubbleTimer = 10f;
    float mBubbleCD = 0;

    CharacterAnimControll controller;
    public const float defaultZ = -100;


    void Start ()
    {
        
	}
	
	void Update ()
    {
        // The bubble shows for 5 seconds after ten seconds; its timer then restarts the count.
        mBubbleCD += Time.deltaTime;

        // The counter keeps running while the bubble shows. Once past 10 s the bubble appears for
        // 5 s, and the counter is reset only when it hides, so the cycle is about 15 s.
        if(mBubbleCD > BubbleTimer && !Bubble.activeSelf)
        {
            Bubble.SetActive(true);
            UIUtility.SetText(Bubble.transform, GetBubbleText());
            UnityTimer.Start(this, 5f, ()=>
            {
                Bubble.SetActive(false);
                mBubbleCD = 0;
            });
        }
    }

    string GetBubbleText()
    {
        // Random.Range with ints excludes the upper bound, so val is 0, 1 or 2.
        int val = UnityEngine.Random.Range(0, 3);
        if(val == 0)
        {
            return "Hey Come on! Let's find more LOST POWER!";
        }
        if(val == 1)
        {
            return "Watching ADS gives you FREE gifts such as GEMs and LIFEs!";
        }
        if(val == 2)
        {
            return "This is NOVA, Nice to meet you!";
        }

        return "Hey you are my HERO!!!";
    }
        
    /// <summary>
    /// GoTo uses the controller set here, so this must run before the first GoTo.
    /// </summary>
    public void InitCharacter()
    {
        string name = GameSkillManager.Instance.GetCharPrefabNameById(
            UserStatusManager.Instance.GetLastUsedCharId());
        if (name != currentChar)
        {
            currentChar = name;

            if (anchor.childCount > 0)
            {
                PoolManager.Despawn(anchor.GetChild(0));
            }

            GameObject character = PoolManager.Spawn(name, Vector3.zero, Quaternion.identity).gameObject;
            character.transform.localScale = Vector3.one;

            controller = character.GetComponent<CharacterAnimControll>();
            controller.ForceIdle();

            character.transform.SetParent(anchor, false);
        }
    }

    public void GoTo(Vector3 position, Vector3 facingPosition, Callback<bool> cb)
    {
        mCanBubble = false;
        GameMenuMain.Instance.bLockScreen = true;

        // play start
        controller.StartMove();
        CitrusEventManager.instance.Raise(new IconMoveStartEvent());

        // The target is converted into the space of CharaBase's parent, and z is forced to
        // defaultZ.
        Vector3 local = CharaBase.parent.InverseTransformPoint(position);
        local = new Vector3(local.x, local.y, defaultZ);

        // The facing angle is the direction's angle in degrees plus 90. A target directly to the
        // right gives 0 + 90 = 90; one directly above gives 90 + 90 = 180.
        float angle = Mathf.Atan2(facingPosition.y - position.y, facingPosition.x - position.x) * Mathf.Rad2Deg + 90;

        // play the end
        Tweener tw1 = CharaBase.DOLocalMove(local, 0.6f)
        .OnComplete(()=>
        {
            cb(false);
            controller.EndMove();

            CitrusEventManager.instance.Raise(new IconMoveFinishEvent());
        });
        // Both tweens get a 1 s delay and last 0.6 s, so the move and the turn run together.
        tw1.SetDelay(1f);

        // do some face changing action
        
        Tweener tw2 = CharaBase.DOLocalRotate(new Vector3(
            70.0f, 0, angle) , 0.6f)
        .OnComplete(()=>
        {
            // Half a second after the turn, the tilt returns to z 0 over 0.5 s.
            UnityTimer.Start(this, 0.5f, ()=>
            {
                CharaBase.DOLocalRotate(new Vector3(70.0f,0,0) , 0.5f);
                mCanBubble = true;
            });
        });
        tw2.SetDelay(1f);
    }

}
