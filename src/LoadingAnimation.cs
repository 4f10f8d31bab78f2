/*
 * Animation pops the object from zero to full scale in half a second.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour
{
    public void Animation()
    {
        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeInOutSine);
    }
}
