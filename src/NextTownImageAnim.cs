/*
 * Bobs this UI image up and down forever: it eases 60 units down in world y, pauses briefly, then
 * rises at a steady speed back to its starting height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NextTownImageAnim : MonoBehaviour
{
    private RectTransform rect;
    private Vector3 startPos, localPos;

    // Start is called before the first frame update
    void Start()
    {
        rect = gameObject.GetComponent<RectTransform>();
        startPos = transform.position;
        localPos = transform.localPosition;

        StartCoroutine(_Anim());
    }

    // LateUpdate is called once per frame
    void LateUpdate()
    {
        // Pins local x and z to their start values each frame, so the tween only changes the
        // height.
        transform.localPosition = new Vector3(localPos.x, transform.localPosition.y, localPos.z);
    }

    IEnumerator _Anim()
    {
        while (true)
        {
            iTween.MoveTo(gameObject, iTween.Hash("y", startPos.y - 60f, "easetype", iTween.EaseType.easeOutCubic, "time", 0.8f));
            // The extra 0.1 s holds the image at the bottom before it rises.
            yield return new WaitForSeconds(0.9f);

            iTween.MoveTo(gameObject, iTween.Hash("y", startPos.y, "easetype", iTween.EaseType.linear, "time", 0.6f));
            yield return new WaitForSeconds(0.6f);
        }
    }
}
