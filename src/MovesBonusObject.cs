/*
 * Flies a pooled object from a start point to a target, then reports the hit and plays its exit
 * animation. MoveToTarget places and activates the object, stores the speed and the symbol to
 * report, and starts the coroutine. Each frame, the coroutine moves the transform. Once the object
 * is within one unit of the target, the coroutine fires targetHitEvent with that symbol and sets
 * the "exit" trigger.
 */
using System.Collections;
using UnityEngine;

public class MovesBonusObject : MonoBehaviour
{
    [SerializeField] private Animator anim;
    SymbolController symbolController;
    float xSpeed;
    public Animator Anim { get => anim; }

    private void Start()
    {

    }

    public void MoveToTarget(Vector3 startPos, Vector3 target, float xSpeed, SymbolController symbolController)
    {
        this.symbolController = symbolController;
        transform.position = startPos;
        gameObject.SetActive(true);
        this.xSpeed = xSpeed;
        // The coroutine is started by name, which allows only one argument, so the object and the
        // target travel packed in an ArrayList. Renaming the coroutine method breaks this call
        // without a compile error.
        StartCoroutine("MoveToTargetCoroutine", new ArrayList { gameObject, target });
    }
    private IEnumerator MoveToTargetCoroutine(ArrayList args)
    {
        GameObject fromObject = (GameObject)args[0];
        Vector3 endPos = (Vector3)args[1];
        Vector3 startPos = fromObject.transform.position;
        float startTime = Time.time;
        fromObject.transform.position = endPos;
        while (Vector3.Distance(startPos, endPos) > 1f)
        {
            // Lerps from the current position with a factor that grows with elapsed time, so each
            // frame covers a growing share of the remaining gap. With xSpeed 20 the factor is 0.1
            // after 0.5 s and reaches 1 after 5 s. xSpeed must be positive, or the factor stays 0
            // and the loop never ends.
            startPos = Vector3.Lerp(startPos, endPos, (Time.time - startTime) * 0.01f * xSpeed);
            fromObject.transform.position = startPos;
            yield return null;
        }
        // The hit is reported before the exit animation, to the handlers of this flight only: the
        // pooled object drops them so that its next flight does not call them again.
        if(targetHitEvent != null)
        {
            TargetHit handlers = targetHitEvent;
            targetHitEvent = null;
            handlers.Invoke(symbolController);
        }
        anim.SetTrigger("exit");
    }
    private void Update()
    {

    }

    public delegate void TargetHit(SymbolController symbolController);

    public event TargetHit targetHitEvent;
}
