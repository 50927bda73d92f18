/*
 * Holds one bar's timing, meter and layout values, with its beats in infoList; meterX, speedX and
 * barLine start at -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class BarMidiInfo
{
    public bool isDisplayMeter;
    public Vector3 pos;
    public float basicPos;
    public double beginTime;
    public float speed;
    public int unitPat;
    public int unitNumber;
    public int index;
    public float basicLength;
    public List<BeatMidiInfo> infoList = new List<BeatMidiInfo>();

    public float meterX = -1 ;
    public float speedX = -1;
    public float barLine = -1;
}
