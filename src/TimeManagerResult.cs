/*
 * Holds one DateTime, set in the constructor and returned unchanged by AsDateTime.
 */
using System;

public struct TimeManagerResult
{
    private readonly DateTime dateTime;

    public TimeManagerResult(DateTime dateTime)
    {
        this.dateTime = dateTime;
    }

    public DateTime AsDateTime
    {
        get { return dateTime; }
    }
}
