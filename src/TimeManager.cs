using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Answers the current time on the next frame. The time is this machine's clock.
/// </summary>
public class TimeManager : MonoBehaviour
{
    public event Action<TimeManagerResult> OnTimeRetrieved = (TimeManagerResult a) => { };

    public void RequestTime()
    {
        StartCoroutine(RetrieveTime(result => OnTimeRetrieved(result)));
    }

    public void RequestTimeWithCallback(Action<TimeManagerResult> callback)
    {
        StartCoroutine(RetrieveTime(callback));
    }

    private IEnumerator RetrieveTime(Action<TimeManagerResult> callback)
    {
        yield return null;
        callback(new TimeManagerResult(DateTime.UtcNow));
    }
}
