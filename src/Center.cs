/*
 * Places centerObj at a chosen fraction of the way between obj1 and obj2 along one axis, once each
 * time the component is enabled. Awake records the starting local position, OnEnable starts the
 * coroutine by name and OnDisable stops it. The coroutine waits a frame, sets the world position,
 * then restores z and the untouched axis from the recorded local position.
 */
using UnityEngine;
using System.Collections;

public class Center : MonoBehaviour {

    public enum CENTER_TYPE
    {
        HORIZONTAL,
        VERTICAL
    }

    public GameObject obj1;
    public GameObject obj2;
    public GameObject centerObj;
    public CENTER_TYPE type;
    public bool isFromBanner = false;
    public Vector3 orgPos;

    [Range(0f, 1f)]
    public float distanceRateFromObj1 = 0.5f;

    void Awake()
    {
        orgPos = centerObj.transform.localPosition;
    }

    void OnEnable()
    {
        StartCoroutine("CoUpdatePosition");
    }

    void OnDisable()
    {
        StopCoroutine("CoUpdatePosition");
    }

    IEnumerator CoUpdatePosition()
    {
        // The positions are read one frame after enabling, so the move also happens one frame
        // late.
        yield return null;

        Vector3 obj1Pos = obj1.transform.position;
        Vector3 obj2Pos = obj2.transform.position;

        //을 확실히 하기 위해서.. Z축은 따로 안구한다..
        obj1Pos.z = 0;
        obj2Pos.z = 0;

        Vector3 newPos = obj1Pos;
        float distance;

        switch (type)
        {
            case CENTER_TYPE.HORIZONTAL:
                obj1Pos.y = 0;
                obj2Pos.y = 0;
                // The distance is unsigned, so centerObj always lands on the +x side of obj1. For
                // example, obj1 x 2, obj2 x 6 and rate 0.5 give distance 4 and a new x of 4.
                distance = Vector3.Distance(obj1Pos, obj2Pos);
                newPos.x += distance * distanceRateFromObj1;
                break;
            case CENTER_TYPE.VERTICAL:
                obj1Pos.x = 0;
                obj2Pos.x = 0;
                distance = Vector3.Distance(obj1Pos, obj2Pos);
                // Moves down from obj1 by the scaled distance, whichever side obj2 is on.
                newPos.y -= distance * distanceRateFromObj1;
                break;
        }

        centerObj.transform.position = newPos;   
        // Converting back to local space lets z and the untouched axis be reset to the Awake
        // values, so only one local coordinate changes.
        newPos = centerObj.transform.localPosition;
        newPos.z = orgPos.z;

        switch (type)
        {
            case CENTER_TYPE.HORIZONTAL:
                newPos.y = orgPos.y;
                break;
            case CENTER_TYPE.VERTICAL:
                newPos.x = orgPos.x;
                break;
        }

        centerObj.transform.localPosition = newPos;
    }
}
