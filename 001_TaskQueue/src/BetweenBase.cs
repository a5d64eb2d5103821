/*
 * Base of the BetweenUI tweens: PlayForward runs a factor from 0 to 1 over Duration seconds (and
 * PlayReverse from 1 to 0), hands it to OnUpdate each frame and raises OnFinish at the end.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class BetweenBase : MonoBehaviour
{
    public float Duration = 0.3f;
    public bool isMoveUI = true;
    public UnityEvent OnFinish = new UnityEvent();

    private float mFactor;
    private float mDirection;

    protected virtual void OnUpdate(float factor, bool isFinished) { }

    public virtual void PlayForward()
    {
        Play(0f, 1f);
    }

    public virtual void PlayReverse()
    {
        Play(1f, -1f);
    }

    private void Play(float from, float direction)
    {
        mFactor = from;
        mDirection = direction;
        OnUpdate(mFactor, false);
    }

    void Update()
    {
        if (mDirection == 0f)
            return;
        mFactor += mDirection * (Duration > 0f ? Time.deltaTime / Duration : 1f);
        bool finished = mFactor >= 1f || mFactor <= 0f;
        mFactor = Mathf.Clamp01(mFactor);
        OnUpdate(mFactor, finished);
        if (finished)
        {
            mDirection = 0f;
            OnFinish.Invoke();
        }
    }
}
