using LitJson;
using System.Collections.Generic;

[UnityEngine.SerializeField]
public class ExamInfo
{
    //考级类型
    public int examTypeId { get; set; }
    public string examTypeName { get; set; }
    //考级级别
    public List<ExamLevelInfo> examLevelInfo { get; set; }
}
