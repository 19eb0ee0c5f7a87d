using UnityEngine;

/// <summary>
/// A number that counts up (or down) to its target over GrowTime seconds, one step per frame.
/// GetLast is the value before this frame's step.
/// </summary>
public class GrowingNumber : MonoBehaviour
{
    public float GrowTime = 0.5f;

    int mCurrent;
    int mLast;
    int mStart;
    int mTarget;
    float mTimer;

    public void Set(int value)
    {
        mCurrent = value;
        mLast = value;
        mStart = value;
        mTarget = value;
    }

    /// <summary>
    /// Starts growing to a new target; asking again for the target it already grows to (as a view
    /// does each frame) keeps the growth going.
    /// </summary>
    public void AddTo(int target)
    {
        if (target == mTarget)
        {
            return;
        }
        mStart = mCurrent;
        mTarget = target;
        mTimer = 0f;
    }

    public int GetCurrent()
    {
        return mCurrent;
    }

    public int GetLast()
    {
        return mLast;
    }

    public bool IsGrowing()
    {
        return mCurrent != mTarget;
    }

    void Update()
    {
        mLast = mCurrent;
        if (mCurrent == mTarget)
        {
            return;
        }
        mTimer += Time.deltaTime;
        float t = GrowTime > 0f ? Mathf.Clamp(mTimer / GrowTime, 0f, 1f) : 1f;
        mCurrent = t >= 1f ? mTarget : mStart + (int)((mTarget - mStart) * t);
    }
}
