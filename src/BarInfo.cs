/// <summary>
/// Holds a bar's start time, speed and index as public fields.
/// </summary>
public class BarInfo {

    public  double beginTime;
    public  float speed;
    public int index;
}
