/*
 * Moves and resizes a character from touch input every frame, but only after InitHero has found or
 * added its CharacterController. One touch casts a ray onto a horizontal plane through the
 * character to set a destination, and two touches scale the character by pinching. Update then
 * turns and walks the character toward that point, switches between run and idle animations, and
 * raises the matching events. RevertHero restores the pose that InitHero saved.
 */
using DG.Tweening;
using UnityEngine;

public class HeroControl : MonoBehaviour
{
    string debugStr = "distance";
    CharacterController hero;
    /// <summary>
    /// check turns animation lookup and switching on or off, scale allows pinch resizing, and turn
    /// smooths facing instead of snapping it.
    /// </summary>
    bool check = true;
    bool scale = true;
    bool turn = true;
    /// <summary>
    /// A value of Vector3.zero means there is no target, so the character stays where it is.
    /// </summary>
    public Vector3 dstPositon;
    public int moveSpeed = 10;

    private Vector2 oldPosition1;
    private Vector2 oldPosition2;

    /// <summary>
    /// This is the pinch change from the last two-finger frame.
    /// </summary>
    private float lastOffset;
    /// <summary>
    /// Once set, the idle animation and OnStopEvent fire on every frame in which the character is
    /// not moving.
    /// </summary>
    bool hasMoved = false;

    Vector3 mInitPosition;
    private Vector3 mInitScale;
    private Quaternion mInitRotate;
    private BoxCollider mCollider;
    private Animation ani;
    private Animator mAnimator;

    public System.Action OnRunEvent;
    public System.Action OnStopEvent;

    #region Mono

    void Start()
    {

    }

    void Update()
    {
        // Nothing runs until InitHero has assigned the controller.
        if (hero == null)
            return;

        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            // Touches within 88 pixels of the bottom edge or 100 pixels of the top edge are
            // ignored.
            if (touch.position.y > 88)
                if (touch.position.y < Screen.height - 100)
                {
                    Plane testPlane = new Plane(Vector3.up, hero.transform.position);
                    Ray ray = Camera.main.ScreenPointToRay(touch.position);
                    float distanceToPlane;
                    // A miss or a hit behind the camera gives a distance of zero or less, so the
                    // 0.1 threshold keeps the old target.
                    testPlane.Raycast(ray, out distanceToPlane);
                    if (distanceToPlane > 0.1f)
                    {
                        dstPositon = ray.GetPoint(distanceToPlane);
                    }
                }
        }
        else if (Input.touchCount == 2 && scale)
        {
            Touch touch1 = Input.GetTouch(0);
            Touch touch2 = Input.GetTouch(1);

            float distance = Vector2.Distance(touch1.position, touch2.position);
            // On the first frame of a pinch, the old positions are left over from an earlier pinch
            // or are still zero.
            float oldDistance = Vector2.Distance(oldPosition1, oldPosition2);
            float offset = Mathf.Abs(distance - oldDistance);

            MixDebug.Log("delta: " + offset + "  " + distance + "  " + oldDistance + "  " + offset / oldDistance);
            float delta = distance - oldDistance;

            // Scale changes only when two frames in a row pinch in the same direction, which skips
            // the jump caused by stale positions. For example, spreading the fingers 40 pixels
            // wider adds 0.1 to each axis.
            if (lastOffset * delta > 0)
            {
                var modifier = delta / 400;
                var oldScale = hero.transform.localScale;
                Vector3 scaleDst = new Vector3(oldScale.x + modifier, oldScale.y + modifier, oldScale.z + modifier);

                // Shrinking stops once any axis would drop to 0.2 or below.
                if (scaleDst.x > 0.2f && scaleDst.y > 0.2f && scaleDst.z > 0.2f)
                    hero.transform.localScale = scaleDst;
            }
            lastOffset = delta;
            oldPosition1 = touch1.position;
            oldPosition2 = touch2.position;
        }
        // Height is dropped, so only horizontal distance counts.
        float flatDistance = Vector3.Distance(
        ignoreY(dstPositon),
        ignoreY(hero.transform.position));
        if (flatDistance > 0.15f && dstPositon != Vector3.zero)
        {
            Vector3 moveDir = (ignoreY(dstPositon) - ignoreY(hero.transform.position)).normalized;
            if (turn)
                hero.transform.forward = Vector3.Lerp(
                    hero.transform.forward,
                    moveDir,
                    0.1f);
            else
                hero.transform.forward = moveDir;

            bool isGrounded = false;
            // SimpleMove takes a speed in units per second and applies gravity, so using the
            // remaining distance slows the final approach.
            if (flatDistance > moveSpeed)
                isGrounded = hero.SimpleMove(hero.transform.forward * moveSpeed);
            else
                isGrounded = hero.SimpleMove(hero.transform.forward * flatDistance);
            // SimpleMove returns whether the controller is grounded. When it is not, the target
            // becomes the current spot, which halts the walk.
            if (!isGrounded)
                dstPositon = hero.transform.position;

            if (check)
            {
                if (ani != null)
                    ani.CrossFade("Run");

                // Animator state 1 means running and state 2 means idle.
                if (mAnimator != null)
                    mAnimator.SetInteger("state", 1);
            }

            if (OnRunEvent != null)
                OnRunEvent();

            hasMoved = true;
        }
        else if (hasMoved)
        {
            if (check)
            {
                if (ani != null)
                    ani.CrossFade("Idle");

                if (mAnimator != null)
                    mAnimator.SetInteger("state", 2);
            }
            if (OnStopEvent != null)
                OnStopEvent();
        }
    }

    Vector3 ignoreY(Vector3 v3)
    {
        return new Vector3(v3.x, 0, v3.z);
    }

    #endregion

    public void InitHero(bool isScale = true, bool isCheckAnim = true, bool isTurn = true)
    {
        check = isCheckAnim;
        scale = isScale;
        turn = isTurn;

        // The search includes inactive children. If no controller is found, one is added to this
        // object.
        hero = GetComponentInChildren<CharacterController>(true);
        if (hero == null)
            hero=gameObject.AddComponent<CharacterController>();
        dstPositon = Vector3.zero;
        // These saved local values are what RevertHero restores.
        mInitPosition = hero.transform.localPosition;
        mInitScale = hero.transform.localScale;
        mInitRotate = hero.transform.localRotation;

        if (check)
        {
            ani = GetComponentInChildren<Animation>();
            mAnimator = GetComponentInChildren<Animator>();
        }

    }

    public void RevertHero()
    {
        if (hero == null)
            return;
        // Clearing the target stops Update from walking back toward the old point.
        dstPositon = Vector3.zero;
        hero.transform.localPosition = mInitPosition;
        hero.transform.localScale = mInitScale;
        hero.transform.localRotation = mInitRotate;
    }
}
