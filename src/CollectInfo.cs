using LitJson;
using System;

[System.Serializable]
public class CollectInfo
{
    public int state;
    public string songName;
    public int upLevelId;
    public int songId;
    public string songKey;
    public int type;
}
