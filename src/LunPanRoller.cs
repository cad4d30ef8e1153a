/*
 * Spins this object about its z axis. It first turns at normalSpeed through normalCircle turns
 * plus destAngle. It then eases through downCircle more turns over downTime along downCurve.
 * Finally it disables itself and calls onFinished.
 */
using UnityEngine;
namespace Jalledex {
public class LunPanRoller : MonoBehaviour
{
    public float destAngle = 80;
	public float normalSpeed = 800f;
	public int normalCircle = 4;
	public float downTime = 3.5f;
	public int downCircle = 2;
	public float offsetAngle;
    public AnimationCurve downCurve;
    float curLen;
    float rollLen;
    float downLen;
    float downPassedTime;
    public System.Action onFinished;

    public void SetDestAngle(float len)
    {
        // OnEnable calls this with destAngle, so a value set before enabling is overwritten.
        rollLen = 360 * normalCircle + len;
    }

    void OnEnable()
    {
        curLen = downPassedTime = 0;
        SetDestAngle(destAngle);
        downLen = 360 * downCircle;
    }

    void Update()
    {
        float offsetLen = 0;
        if (curLen >= rollLen){
            downPassedTime += Time.deltaTime;
            // offsetAngle is subtracted here and added back when z is set, so it does not change
            // the final angle. With the defaults, 1520 + 720 = 2240, so z ends at -2240, which is
            // the same as -80, provided the curve ends at 1.
            float maxLen = rollLen + downLen-offsetAngle;
            float rate = downCurve.Evaluate(Mathf.Clamp01(downPassedTime/downTime));
            offsetLen = Mathf.Lerp(curLen, maxLen,rate);
            if (downPassedTime >= downTime)
            {
                enabled = false;
                if (onFinished != null)
                {
                    onFinished();
                }
            }
        }else{
            curLen += normalSpeed * Time.deltaTime;
            // The clamp stops the first phase exactly at rollLen, so the ease phase starts from
            // there.
            curLen = Mathf.Min(rollLen, curLen);
            offsetLen = curLen;
        }
        var euler = transform.localEulerAngles;
        euler.z = -(offsetLen+offsetAngle);
        transform.localEulerAngles = euler;
    }
}
}
