using UnityEngine;

///IPA上位机显示数据
public class IPAInfo
{
    //文字坐标
    public Vector3 name { get; set; }
    public Vector3 ename { get; set; }
    public Vector3 gender { get; set; }
    public Vector3 engender { get; set; }
    public Vector3 time { get; set; }
    public Vector3 number { get; set; }
    public Vector3 seal { get; set; }
    //颜色
    public Color time_Color { get; set; }
    public Color number_Color { get; set; }   
}
///读谱架格式数据
public class IPABookPos
{
    public Vector3 name { get; set; }
    public Vector3 ename { get; set; }
    public Vector3 sex { get; set; }
    public Vector3 esex { get; set; }
    public Vector3 time { get; set; }
    public Vector3 bookNumber { get; set; }
    public Vector3 seal { get; set; }
    //颜色
    public Color time_Color { get; set; }
    public Color bookNumber_Color { get; set; }
}
