using LitJson;

[UnityEngine.SerializeField]
public class ExamLevelInfo
{
    //考级级别
    public int examLevelId { get; set; }
    public string examLevelName { get; set; }
}
