using System.Collections;
using UnityEngine;

/// <summary>
/// One particle effect: shown at a place for its play time, then hidden until played again.
/// </summary>
public class ParticleElt : MonoBehaviour
{
    public float fPlayTime = 1f;

    public void Play(Vector2 vPos)
    {
        gameObject.SetActive(true);
        transform.position = vPos;
        StopAllCoroutines();
        StartCoroutine(WaitAndHide());
    }

    IEnumerator WaitAndHide()
    {
        yield return new WaitForSeconds(fPlayTime);
        gameObject.SetActive(false);
    }
}
